/*
 * Reads reviews out of JSON embedded in a product page. Each match runs from an "id" field
 * followed by "title" to the next "CommunityRating" text, and the fields are read from that slice
 * with small patterns. The helpful count is the up-vote count, and the sample count adds the
 * down-votes to it. Reviews that ReviewFound does not report go into the inherited list, which is
 * returned.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.CH
{
    internal class GalaxusCh : AbstractReviewCrawler
    {
        public GalaxusCh(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
        {
        }

        public override List<ProductReview> Parse()
        {
            var arrMatches = Regex.Matches(webData, "\"id\":\"[^\"]+\",\"title.+?\"CommunityRating\"", RegexOptions.IgnoreCase | RegexOptions.Singleline);

            foreach (Match match in arrMatches)
            {
                var strResult = match.Value;

                int reviewHelpfulCount;
                int reviewHelpfulSampleCount;

                // The body pattern steps over backslash escapes, so an escaped quote does not end
                // the text, and the text is stored still escaped. Rating and date use Parse, so a
                // block without them throws. Worked case: upVoteCount 7 and downVoteCount 2 give 7
                // helpful out of 9. If the down count is missing, the sample equals the up count.
                // The sum reads reviewHelpfulCount, which the initializer above fills, and object
                // initializers run in written order, so these two lines must keep their order.
                var obj = new ProductReview
                {
                    SellerId = seller.RetailerID,
                    ProductId = plpId,
                    ProductReviewType = ProductReviewTypes.CommonProvider,
                    ReviewDetailLink = url,
                    ReviewRatingPointsPossible = 5,
                    UniqueReviewId = Regex.Match(strResult, "\"id\":\"(?<result>[^\"]+)\",\"title").Groups["result"].Value,
                    ReviewTitle = Regex.Match(strResult, "\"id\":\"[^\"]+\",\"title\":\"(?<result>[^\"]+)").Groups["result"].Value,
                    ReviewBodyHtml = Regex.Match(strResult, "\"title\":\"(?:[^\"\\\\]|\\\\.)+\",\"text\":\"(?<result>(?:[^\"\\\\]|\\\\.)+)\",").Groups["result"].Value.Trim(),
                    ReviewDate = DateTime.Parse(Regex.Match(strResult, "downVoteCount\":\\d+,\"insertDate\":\"(?<result>[^\"]+)").Groups["result"].Value),
                    ReviewerName = Regex.Match(strResult, "userName\":\"(?<result>[^\"]+)").Groups["result"].Value,
                    ReviewRatingPoints = decimal.Parse(Regex.Match(strResult, "\"rating\":(?<result>\\d+),\"upVoteCount\"").Groups["result"].Value),
                    UsersFoundReviewHelpfulCount = int.TryParse(Regex.Match(strResult, "upVoteCount\":(?<result>\\d+),", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value, out reviewHelpfulCount) ? reviewHelpfulCount : 0,
                    UsersFoundReviewHelpfulSampleCount = int.TryParse(Regex.Match(strResult, "downVoteCount\":(?<result>\\d+),", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value, out reviewHelpfulSampleCount) ? reviewHelpfulCount + reviewHelpfulSampleCount : reviewHelpfulCount
                };

                // A review is added only when ReviewFound does not report it among those already
                // collected.
                if (!ReviewFound(obj, _productReviews))
                {
                    _productReviews.Add(obj);
                }
            }

            return _productReviews;
        }
    }
}
