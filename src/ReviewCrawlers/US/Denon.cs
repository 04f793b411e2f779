/*
 * Pulls reviews out of a JSON payload embedded in the page. It first isolates the Results array
 * that follows the "q2" key, then splits that array into per-review objects and reads each field
 * with its own regex. Numeric fields fall back to zero through TryIntParseRegexValue. Reviews that
 * ReviewFound does not report as present are stamped with seller, type and link and added.
 */
namespace WeldeMex.WelleRix.ReviewCrawlers.US
{
    using InternetDataAccess;
    using WelleRix.Types;
    using WeldeMex.PSCommonLib.Types;
    using System.Collections.Generic;
    using System.Text.RegularExpressions;
    using System.Web;

    class Denon : AbstractReviewCrawler
    {
        public Denon(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId) {}

        public override List<ProductReview> Parse()
        {
            // RightToLeft starts matching at the end of the array, so reviews are enumerated
            // last-first; each match ends at a ]} and extends back to an {"Id": before it. An
            // absent Results array yields empty input and no reviews.
            MatchCollection reviewsJson = Regex.Matches(Regex.Match(webData, "\"q2\":[^\\[]+\"Results\":(?<result>\\[\\s*\\{\\s*\"Id\":.+?\\]\\s*\\}\\s*\\])", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, "\\{\"Id\":.+?\\]\\}", RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.RightToLeft);
            ProductReview prodReview;

            foreach (Match review in reviewsJson)
            {
                // The author id becomes the unique id. The helpful figures come from the object's
                // feedback totals, so TotalPositiveFeedbackCount 5 and TotalFeedbackCount 8 record
                // 5 of 8. The body is HTML-decoded and stripped of unneeded markup, then unescaped
                // so sequences such as \n become real characters.
                prodReview = new ProductReview() {
                    ProductId = plpId,
                    UniqueReviewId = Regex.Match(review.Value, "\"AuthorId\":\"(?<result>[^\"]+)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewRatingPoints = TryIntParseRegexValue(Regex.Match(review.Value, "\"Rating\":(?<result>\\d+)").Groups["result"].Value),
                    ReviewRatingPointsPossible = 5,
                    ReviewTitle = HttpUtility.HtmlDecode(Regex.Match(review.Value, "\"Title\":\"(?<result>[^\"]+)").Groups["result"].Value),
                    ReviewerName = Regex.Match(review.Value, "\"UserNickname\":\"(?<result>[^\"]+)").Groups["result"].Value,
                    ReviewerLocation = Regex.Unescape(Regex.Match(review.Value, "\"UserLocation\":\"(?<result>[^\"]+)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value),
                    UsersFoundReviewHelpfulCount = TryIntParseRegexValue(Regex.Match(review.Value, "TotalPositiveFeedbackCount\":(?<result>\\d+)").Groups["result"].Value),
                    UsersFoundReviewHelpfulSampleCount = TryIntParseRegexValue(Regex.Match(review.Value, "TotalFeedbackCount\":(?<result>\\d+)").Groups["result"].Value),
                    ReviewDate = parseManager.ConvertTextToDate(Regex.Match(review.Value, "LastModificationTime\":\"(?<result>[^\"]+)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value),
                    ReviewBodyHtml = Regex.Unescape(parseManager.RemoveNonNeededHtml(HttpUtility.HtmlDecode(Regex.Match(review.Value, "\"ReviewText\":\"(?<result>[^\"]+)").Groups["result"].Value)))
                };

                if (string.IsNullOrEmpty(prodReview.ReviewTitle))
                {
                    prodReview.ReviewTitle = string.Empty;
                }

                if (!ReviewFound(prodReview, _productReviews))
                {
                    prodReview.SellerId = seller.RetailerID;
                    prodReview.ProductReviewType = ProductReviewTypes.RETAILER;
                    prodReview.ReviewDetailLink = url;
                    _productReviews.Add(prodReview);
                }
            }

            return _productReviews;
        }

        /// <summary>
        /// Returns 0 for empty, non-numeric or out-of-range text, because TryParse sets result to 0
        /// whenever it fails; a missing value and a real zero look the same to callers.
        /// </summary>
        private int TryIntParseRegexValue(string parsedValue)
        {
            int result;
            int.TryParse(parsedValue, out result);

            return result;
        }
    }
}
