/*
 * Parses Microsoft.com reviews from escaped JSON fragments in the page. Each fragment is unescaped
 * and then searched field by field with regular expressions. Rating and helpful votes are parsed
 * leniently into ProductReview, and a review is added only when no review already in the list has
 * the same id.
 */
namespace WeldeMex.WelleRix.ReviewCrawlers.US
{
    using WeldeMex.WelleRix.Types;
    using WeldeMex.PSCommonLib.Lib;
    using WeldeMex.PSCommonLib.Types;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;

    /// <summary>
    /// This is Microsoft.com specific structured
    /// for parsing the product review websites.
    /// </summary>
    internal class MicrosoftDotCom : AbstractReviewCrawler
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MicrosoftDotCom"/> class.
        /// </summary>
        /// <param name="webData">product review websites of the seller.</param>
        /// <param name="seller">name of the seller.</param>
        /// <param name="url">url of the review website.</param>
        /// <param name="plpId">id of the product.</param>
        public MicrosoftDotCom(string webData, Retailer seller, string url, int plpId)
            : base(webData, seller, url, plpId)
        {
        }

        /// <summary>
        /// Generic parse method.
        /// </summary>
        /// <returns>The list of parsed product reviews.</returns>
        public override List<ProductReview> Parse()
        {
            // A fragment runs from {"ReviewId": to the first BestRating key and then on to the
            // next closing brace.
            foreach (Match n in Regex.Matches(webData,
                @"{""ReviewId"":.+?BestRating[^}]+}",
                RegexOptions.Singleline | RegexOptions.IgnoreCase))
            {
                // Regex.Unescape turns backslash escapes into plain characters, so \" becomes a
                // literal quote that the [^"]+ captures below stop at.
                string reviewData = Regex.Unescape(n.Value);

                // Convert.ToDateTime throws when SubmittedDateTimeFormatted is missing, because
                // the group then yields an empty string.
                var productReview = new ProductReview
                {
                    SellerId = seller.RetailerID,
                    UniqueReviewId = Regex.Match(reviewData,
                        @"ReviewId"":""(?<result>[^""]+)"",",
                        RegexOptions.Singleline | RegexOptions.IgnoreCase)
                            .Groups["result"].Value,
                    ReviewTitle = Regex.Match(reviewData,
                        @"""Title"":""(?<result>[^""]+)""",
                        RegexOptions.Singleline | RegexOptions.IgnoreCase)
                            .Groups["result"].Value,
                    ReviewBodyHtml = Regex.Match(reviewData,
                        @"""ReviewText"":""(?<result>[^""]+)""",
                        RegexOptions.Singleline | RegexOptions.IgnoreCase)
                            .Groups["result"].Value.Trim(),
                    ReviewDate = Convert.ToDateTime(Regex.Match(reviewData,
                        @"""SubmittedDateTimeFormatted"":""(?<result>[^""]+)""",
                        RegexOptions.Singleline | RegexOptions.IgnoreCase)
                            .Groups["result"].Value),
                    ReviewerName = Regex.Match(reviewData,
                        @"""UserName"":""(?<result>[^""]+)""",
                        RegexOptions.Singleline | RegexOptions.IgnoreCase)
                            .Groups["result"].Value.Trim(),
                    ProductId = plpId,
                    ProductReviewType = ProductReviewTypes.ReviewDetailPage,
                    ReviewDetailLink = url,
                    ReviewRatingPointsPossible = 5,
                };

                // Only the leading digits are captured, so an AverageRating of 4.5 gives 4; if
                // nothing matches, TryParse fails and rating stays 0.
                decimal.TryParse(Regex.Match(reviewData,
                    @"""AverageRating"":(?<result>\d+)",
                    RegexOptions.Singleline | RegexOptions.IgnoreCase)
                        .Groups["result"].Value, out decimal rating);
                productReview.ReviewRatingPoints = rating;

                // The helpful counts appear as quoted strings, which is why the patterns include
                // the quotes; a missing count is treated as 0.
                int.TryParse(Regex.Match(reviewData,
                    @"""HelpfulPositive"":""(?<result>\d+)""",
                    RegexOptions.Singleline | RegexOptions.IgnoreCase)
                        .Groups["result"].Value, out var helpfulPositive);
                productReview.UsersFoundReviewHelpfulCount = helpfulPositive;

                int.TryParse(Regex.Match(reviewData,
                    @"""HelpfulNegative"":""(?<result>\d+)""",
                    RegexOptions.Singleline | RegexOptions.IgnoreCase)
                        .Groups["result"].Value, out var helpfulNegative);
                // Sample size is positive plus negative votes, e.g. 7 plus 2 gives 9.
                productReview.UsersFoundReviewHelpfulSampleCount = helpfulNegative + helpfulPositive;

                // Duplicates are judged by UniqueReviewId alone, so once a review with an empty id
                // is in the list, every later review with an empty id is dropped.
                if (_productReviews.All(x => x.UniqueReviewId != productReview.UniqueReviewId))
                {
                    _productReviews.Add(productReview);
                }
            }

            // Returns the inherited list.
            return _productReviews;
        }
    }
}
