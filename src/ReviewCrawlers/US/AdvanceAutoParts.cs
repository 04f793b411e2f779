/*
 * Turns JSON review records in the page into ProductReview objects. Each run from an "id" field
 * followed by "rating" up to the next "helpfulScore" is one review. Regexes read its id, title,
 * body, date, rating and like/dislike counts. Reviews are appended to the inherited
 * _productReviews list unless ReviewFound reports a match there, and the list is returned.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;


namespace WeldeMex.WelleRix.ReviewCrawlers.US
{
    class AdvanceAutoParts : AbstractReviewCrawler
    {

        public AdvanceAutoParts(string webData, WeldeMex.WelleRix.Types.Retailer seller, string url, int plpId)
            : base(webData, seller, url, plpId)
        { }


        public override List<WeldeMex.PSCommonLib.Types.ProductReview> Parse()
        {


            foreach (Match m in Regex.Matches(webData, "\"id\":\"[^\"]+\",\"rating.+?\"helpfulScore",
                RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                string block = m.Value;

                WeldeMex.PSCommonLib.Types.ProductReview review = new PSCommonLib.Types.ProductReview()
                {
                    SellerId = seller.RetailerID,
                    ProductId = plpId,
                    ProductReviewType = PSCommonLib.Types.ProductReviewTypes.Site,
                    ReviewDetailLink = url,
                    ReviewRatingPointsPossible = 5,
                    UniqueReviewId = Regex.Match(block, "\"id\":\"(?<result>[^\"]+)\",")
                        .Groups["result"].Value,
                    ReviewTitle = Regex.Match(block, "\"title\":\"(?<result>(?:[^\"\\\\]|\\\\.)+)\",")
                        .Groups["result"].Value.Trim(),
                    ReviewBodyHtml = Regex.Match(block, "\"body\":\"(?<result>.+?)\",\"media")
                        .Groups["result"].Value.Trim(),
                    ReviewDate = DateTime.Parse(Regex.Match(block, "\"createTime\":\"(?<result>[^\"]+)\",")
                        .Groups["result"].Value),
                    ReviewRatingPoints = decimal.Parse(Regex.Match(block, "\"rating\":(?<result>\\d+),")
                        .Groups["result"].Value),
                    UsersFoundReviewHelpfulCount = int.TryParse(Regex.Match(block, "\"likes\":(?<result>\\d+),",
                    RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out int likesCount)
                    ? likesCount
                    : 0,
                    UsersFoundReviewHelpfulSampleCount = int.TryParse(Regex.Match(block, "\"dislikes\":(?<result>\\d+),",
                    RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out int dislikesCount)
                    ? likesCount + dislikesCount
                    : likesCount
                };




                if (!ReviewFound(review, this._productReviews))
                {
                    this._productReviews.Add(review);
                }
            }

            return _productReviews;
        }
    }
}
