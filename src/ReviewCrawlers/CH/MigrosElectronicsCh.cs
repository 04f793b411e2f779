/*
 * Extracts the REVIEW-type entries from a page's embedded JSON. Each match starts at an id
 * followed by "type":"REVIEW" and ends at the reviewer object's profile entry. The profile and
 * alias values may be quoted or unquoted, which is why the patterns make the quotes optional. The
 * alias serves as both title and reviewer name, and the like count is stored as the helpful sample
 * count. Duplicates are filtered by comparing UniqueReviewId directly with the reviews already
 * collected.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.CH
{
    internal class MigrosElectronicsCh : AbstractReviewCrawler
    {
        public MigrosElectronicsCh(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
        {
        }

        public override List<ProductReview> Parse()
        {
            var arrMatches = Regex.Matches(webData, "\"id\":\"[^\"]+\",\"type\":\"REVIEW\".+?\"profile\":(\")?([^\"]+)\"(,)?(\")?__typename\":\"MigrosUser\"", RegexOptions.IgnoreCase | RegexOptions.Singleline);

            foreach (Match match in arrMatches)
            {
                int reviewHelpfulSampleCount;
                decimal reviewRatingPoints;

                var matchedReview = match.Value.Trim();
                // The first "id" in the block becomes the review id. The date is read with the
                // de-CH culture and throws when missing, while rating and like count fall back to
                // 0. The body is HTML-decoded, then trimmed. UsersFoundReviewHelpfulCount is not
                // set here.
                var review = new ProductReview()
                {
                    SellerId = seller.RetailerID,
                    UniqueReviewId = Regex.Match(matchedReview, "\"id\":\"(?<result>[^\"]+)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewTitle = Regex.Match(matchedReview, "\"alias\":(\")?(?<result>[^\"]+)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewBodyHtml = HttpUtility.HtmlDecode(Regex.Match(matchedReview, "\"content\":\"(?<result>.+?)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value).Trim(),
                    ReviewDate = DateTime.Parse(Regex.Match(matchedReview, "\"updated\":\"(?<result>[^\"]+)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, new CultureInfo("de-CH")),
                    ReviewerName = Regex.Match(matchedReview, "\"alias\":(\")?(?<result>[^\"]+)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    UsersFoundReviewHelpfulSampleCount = int.TryParse(Regex.Match(matchedReview, "\"aggregated\":{\"likes\":{\"count\":(?<result>\\d+)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out reviewHelpfulSampleCount) ? reviewHelpfulSampleCount : 0,
                    ReviewRatingPoints = decimal.TryParse(Regex.Match(matchedReview, "\"rating\":(?<result>[\\d\\.]+)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out reviewRatingPoints) ? reviewRatingPoints : 0,
                    ProductId = plpId,
                    ReviewRatingPointsPossible = 5,
                    ReviewDetailLink = url,
                    ProductReviewType = ProductReviewTypes.CommonProvider
                };

                // All returns true on an empty list, so the first review is always added. Each
                // later one is added only when no collected review has the same id, and two empty
                // ids count as equal.
                if (_productReviews.All(x =>
                    x.UniqueReviewId != review.UniqueReviewId))
                {
                    _productReviews.Add(review);
                }
            }

            return _productReviews;
        }
    }
}
