/*
 * Extracts reviews from JSON feedback data. Each run from a quoted "id, through wbUserId, to the
 * next defectType is one review. Regexes read the id, text, creation date, author name and product
 * rating, and a title is then composed from author and date. Reviews are added to the inherited
 * _productReviews list unless ReviewFound reports a match, and the list is returned.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace WeldeMex.WelleRix.ReviewCrawlers.US
{
    internal class WildberriesRu : AbstractReviewCrawler
    {
        public WildberriesRu(string webData, WeldeMex.WelleRix.Types.Retailer seller, string url, int plpId)
            : base(webData, seller, url, plpId) { }

        public override List<WeldeMex.PSCommonLib.Types.ProductReview> Parse()
        {
            foreach (Match m in Regex.Matches(webData, "\"id.+?wbUserId.+?defectType",
                RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                string block = m.Value;

                PSCommonLib.Types.ProductReview review = new PSCommonLib.Types.ProductReview()
                {
                    SellerId = seller.RetailerID,
                    ProductId = plpId,
                    ProductReviewType = PSCommonLib.Types.ProductReviewTypes.Site,
                    ReviewDetailLink = url,
                    ReviewRatingPointsPossible = 5,
                    UniqueReviewId = Regex.Match(block, "id\":\"(?<result>[^\"]+)\",\"wbUserId")
                        .Groups["result"].Value,                    
                    ReviewBodyHtml = Regex.Match(block, "subjectId\":\\d+,\"text\":\"(?<result>.+?)\",\"pros")
                        .Groups["result"].Value.Trim(),
                    ReviewDate = DateTime.Parse(Regex.Match(block, "\"size\":\"\\d+\",\"createdDate\":\"(?<result>\\d+-\\d+-\\d+)")
                        .Groups["result"].Value),
                    ReviewerName = Regex.Match(block, "id\":\"[^\"]+\",\"wbUserId\":\\d+,\"wbUserDetails\":{\"name\":\"(?<result>[^\"]+)\"")
                       .Groups["result"].Value.Trim(),
                    ReviewRatingPoints = decimal.Parse(Regex.Match(block, "productValuation\":(?<result>\\d+),")
                        .Groups["result"].Value)
                };

                // This is set after the initializer because it uses the parsed name and date. The
                // date is formatted by the current culture.
                review.ReviewTitle = $"{review.ReviewerName} - {review.ReviewDate}";

                if (!ReviewFound(review, this._productReviews))
                {
                    this._productReviews.Add(review);
                }
            }

            return _productReviews;
        }
    }
}
