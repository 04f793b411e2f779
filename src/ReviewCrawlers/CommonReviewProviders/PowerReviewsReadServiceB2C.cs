/*
 * Reads every "reviews" array in a PowerReviews read service answer, wherever it sits in the text,
 * into the Review type of the US read service crawler, and turns each entry into a ProductReview.
 * An array that raises a Json.NET error while it is read or converted is skipped. Entries without
 * details or metrics are skipped too, as are reviews whose id is already listed. Seller, review
 * type and link are set only on reviews that get added.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;
using Review = WeldeMex.WelleRix.ReviewCrawlers.US.PowerReviewsReadService.Review;

namespace WeldeMex.WelleRix.ReviewCrawlers.CommonReviewProviders
{
    /// <summary>
    /// The PowerReviews read service answer ({"paging":…,"results":[{"rollup":…,"reviews":[…]}]}):
    /// every "reviews" array in it.
    /// </summary>
    internal class PowerReviewsReadServiceB2C : AbstractReviewCrawler
    {
        public PowerReviewsReadServiceB2C(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId) { }

        public override List<ProductReview> Parse()
        {
            string data = webData ?? string.Empty;

            // The lookahead leaves the [ outside the match, so m.Index + m.Length is where the
            // array starts; for "reviews": [{…}], reading begins at the [.
            foreach (Match m in Regex.Matches(data, "\"reviews\"\\s*:\\s*(?=\\[)", RegexOptions.IgnoreCase))
            {
                List<Review> reviews;
                try
                {
                    // Reads the one array that starts here and nothing after it.
                    reviews = JArray.Load(new JsonTextReader(new StringReader(data.Substring(m.Index + m.Length)))).ToObject<List<Review>>();
                }
                catch (JsonException)
                {
                    // On an unreadable or unconvertible array, the search moves on to the next
                    // "reviews" key.
                    continue;
                }

                foreach (Review reviewEntry in reviews)
                {
                    // Null entries and entries missing details or metrics are skipped, because the
                    // fields below are read from them without null checks.
                    if (reviewEntry?.details == null || reviewEntry.metrics == null)
                    {
                        continue;
                    }

                    var productReview = new ProductReview
                    {
                        ProductId = plpId,
                        UniqueReviewId = reviewEntry.review_id,
                        ReviewRatingPoints = reviewEntry.metrics.rating,
                        ReviewRatingPointsPossible = 5,
                        ReviewTitle = reviewEntry.details.headline?.Trim(),
                        ReviewDate = ParseManager.ConvertFromMillisecondsToDate(reviewEntry.details.created_date),
                        ReviewBodyHtml = reviewEntry.details.comments?.Trim(),
                        ReviewerName = reviewEntry.details.nickname?.Trim(),
                        UsersFoundReviewHelpfulCount = reviewEntry.metrics.helpful_votes,
                        UsersFoundReviewHelpfulSampleCount = reviewEntry.metrics.helpful_votes + reviewEntry.metrics.not_helpful_votes
                    };

                    // A location of "undisclosed", in any letter case, is left unset and then
                    // becomes empty in CheckParsedReviewData.
                    if (!string.Equals(reviewEntry.details.location, "undisclosed", StringComparison.OrdinalIgnoreCase))
                    {
                        productReview.ReviewerLocation = reviewEntry.details.location;
                    }

                    // A null review_id becomes "", so only the first review with no id passes the
                    // check below.
                    CheckParsedReviewData(productReview);

                    // These three fields are set only on reviews that get added; the type here is
                    // ReviewDetailPage, not Site.
                    if (!ReviewFound(productReview, _productReviews))
                    {
                        productReview.SellerId = seller.RetailerID;
                        productReview.ProductReviewType = ProductReviewTypes.ReviewDetailPage;
                        productReview.ReviewDetailLink = url;

                        _productReviews.Add(productReview);
                    }
                }
            }

            // Returns the shared list, which also holds any reviews added before this call.
            return _productReviews;
        }
    }
}
