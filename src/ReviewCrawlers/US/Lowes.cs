/*
 * Reads Lowes reviews out of JSON-like text embedded in the page using regular expressions,
 * without a JSON parser. Each review object is matched as a whole, its fields are read into a
 * ProductReview along with seller, link and type, and the review is added when ReviewFound returns
 * false.
 */
namespace WeldeMex.WelleRix.ReviewCrawlers.US
{
    using WeldeMex.WelleRix.Types;
    using WeldeMex.PSCommonLib.Types;
    using System.Collections.Generic;
    using System.Text.RegularExpressions;

    /// <summary>
    /// This is Lowes.com specific structured
    /// for parsing the product review websites.
    /// </summary>
    internal class Lowes : AbstractReviewCrawler
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Lowes"/> class.
        /// </summary>
        /// <param name="webData">product review websites of the seller.</param>
        /// <param name="seller">name of the seller.</param>
        /// <param name="url">url of the review website.</param>
        /// <param name="plpId">id of the product.</param>
        public Lowes(string webData, Retailer seller, string url, int plpId)
            : base(webData, seller, url, plpId)
        {
        }

        /// <summary>
        /// Generic parse method.
        /// </summary>
        /// <returns>The list of parsed product reviews.</returns>
        public override List<ProductReview> Parse()
        {
            // A match starts at an object whose "Id" is a quoted number and ends at the first
            // following IsRecievedProductForFree key, spelled exactly as it appears in the page.
            foreach (Match n in Regex.Matches(webData,
                "{\"Id\":\"\\d+\".+?IsRecievedProductForFree",
                RegexOptions.Singleline | RegexOptions.IgnoreCase))
            {
                // Only text inside this span is searched, so the field patterns below cannot pick
                // up values from a neighbouring review.
                string reviewData = n.Value;

                // The body is captured up to the following "Title" key, so it relies on ReviewText
                // coming just before Title. The title stops at the first quote followed by a
                // comma. Only the part of SubmissionTime before "T" is parsed, and DateTime.Parse
                // throws on an empty capture. A rating that is missing or non-numeric becomes 0.
                var productReview = new ProductReview
                {
                    ProductId = plpId,
                    SellerId = seller.RetailerID,
                    ReviewDetailLink = url,
                    ProductReviewType = ProductReviewTypes.ReviewDetailPage,
                    ReviewRatingPointsPossible = 5,
                    UniqueReviewId = Regex.Match(reviewData,
                        @"""Id"":""(?<result>\d+)"",""SourceClient"":",
                        RegexOptions.Singleline | RegexOptions.IgnoreCase)
                            .Groups["result"].Value,
                    ReviewTitle = Regex.Match(reviewData,
                        @"""Title"":""(?<result>.+?)"",",
                        RegexOptions.Singleline | RegexOptions.IgnoreCase)
                            .Groups["result"].Value,
                    ReviewBodyHtml = Regex.Match(reviewData,
                        @"""ReviewText"":""(?<result>.+?)"",""Title""",
                        RegexOptions.Singleline | RegexOptions.IgnoreCase)
                            .Groups["result"].Value,
                    ReviewDate = System.DateTime.Parse(Regex.Match(reviewData,
                        @"""SubmissionTime"":""(?<result>[^T]+)T.+?"",",
                        RegexOptions.Singleline | RegexOptions.IgnoreCase)
                            .Groups["result"].Value),
                    ReviewerName = Regex.Match(reviewData,
                        @"""UserNickname"":""(?<result>[^""]+)"",",
                        RegexOptions.Singleline | RegexOptions.IgnoreCase)
                            .Groups["result"].Value,
                    ReviewRatingPoints = int.TryParse(Regex.Match(reviewData,
                        @"""Rating"":(?<result>\d+),""",
                        RegexOptions.Singleline | RegexOptions.IgnoreCase)
                            .Groups["result"].Value, out var rating) ? rating : 0,
                };

                // Unlike some other crawlers, seller, link and type are already set before this
                // check.
                if (!ReviewFound(productReview, _productReviews))
                {
                    _productReviews.Add(productReview);
                }
            }

            // Returns the inherited list, including entries added before this call.
            return _productReviews;
        }
    }
}
