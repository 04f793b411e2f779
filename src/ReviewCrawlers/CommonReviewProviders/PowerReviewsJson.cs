/*
 * Finds PowerReviews review objects anywhere in the page text by their opening {"ugc_id": and
 * reads each one with Json.NET into a ProductReview. When the objects sit inside an escaped script
 * string, one level of escaping is undone first, so the same search finds them. Objects that fail
 * to parse are skipped, as are reviews whose id is already listed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.CommonReviewProviders
{
    /// <summary>
    /// PowerReviews review objects (ugc_id, review_id, details, metrics) carried as JSON in the
    /// page, also when the page holds them inside an escaped script string.
    /// </summary>
    internal class PowerReviewsJson : AbstractReviewCrawler
    {
        public PowerReviewsJson(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId) { }

        public override List<ProductReview> Parse()
        {
            string data = webData ?? string.Empty;
            // The check looks for the escaped key; for example {\"ugc_id\":1} becomes
            // {"ugc_id":1}. The replacement covers the whole page, not just the review objects.
            if (data.Contains("\\\"ugc_id\\\""))
            {
                // One level of string escaping removed: \" and \\ and \/.
                data = Regex.Replace(data, @"\\([\\""/])", "$1");
            }

            // Each match marks where one review object starts; the search runs on the possibly
            // unescaped text, so m.Index is a valid offset into data.
            foreach (Match m in Regex.Matches(data, "\\{\\s*\"ugc_id\"\\s*:", RegexOptions.IgnoreCase))
            {
                JObject reviewEntry;
                try
                {
                    // Reads the one review object that starts here and nothing after it.
                    reviewEntry = JObject.Load(new JsonTextReader(new StringReader(data.Substring(m.Index))));
                }
                catch (JsonException)
                {
                    // A truncated or malformed object is skipped, and the later matches are still
                    // tried.
                    continue;
                }

                // Missing or non-object details and metrics become empty objects, so reading their
                // fields gives null instead of throwing.
                JToken details = reviewEntry["details"] as JObject ?? new JObject();
                JToken metrics = reviewEntry["metrics"] as JObject ?? new JObject();
                string location = (string)details["location"];
                // Missing vote counts count as 0; for example, 3 helpful and 1 not helpful votes
                // give a helpful count of 3 out of a sample of 4.
                int helpfulVotes = (int?)metrics["helpful_votes"] ?? 0;

                // A location of "undisclosed", in any letter case, is stored as empty;
                // created_date is read as milliseconds, and the rating defaults to 0 out of 5.
                var productReview = new ProductReview
                {
                    ProductId = plpId,
                    SellerId = seller.RetailerID,
                    ProductReviewType = ProductReviewTypes.Site,
                    ReviewDetailLink = url,
                    UniqueReviewId = (string)reviewEntry["review_id"],
                    ReviewRatingPoints = (decimal?)metrics["rating"] ?? 0,
                    ReviewRatingPointsPossible = 5,
                    ReviewTitle = ((string)details["headline"])?.Trim(),
                    ReviewBodyHtml = ((string)details["comments"])?.Trim(),
                    ReviewerName = ((string)details["nickname"])?.Trim(),
                    ReviewerLocation = string.Equals(location, "undisclosed", StringComparison.OrdinalIgnoreCase) ? string.Empty : location,
                    ReviewDate = details["created_date"] != null ? ParseManager.ConvertFromMillisecondsToDate((double)details["created_date"]) : DateTime.MinValue,
                    UsersFoundReviewHelpfulCount = helpfulVotes,
                    UsersFoundReviewHelpfulSampleCount = helpfulVotes + ((int?)metrics["not_helpful_votes"] ?? 0)
                };

                // A null review_id becomes "", so only the first review with no id is kept by the
                // check below.
                CheckParsedReviewData(productReview);

                if (!ReviewFound(productReview, _productReviews))
                {
                    _productReviews.Add(productReview);
                }
            }

            return _productReviews;
        }
    }
}
