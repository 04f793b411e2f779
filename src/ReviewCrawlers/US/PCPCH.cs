/*
 * Extracts reviews from German-language HTML review blocks with regular expressions. Each block
 * gives id, title, body and reviewer name directly, while date, rating and helpful count are
 * assigned only when they parse. A review is added when its id is not already in the list.
 */
namespace WeldeMex.WelleRix.ReviewCrawlers.US
{
    using WeldeMex.WelleRix.Types;
    using WeldeMex.PSCommonLib.Types;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Text.RegularExpressions;

    /// <summary>
    /// This is PCPCH specific structured
    /// for parsing the product review websites.
    /// </summary>
    internal class PCPCH : AbstractReviewCrawler
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PCPCH"/> class.
        /// </summary>
        /// <param name="webData">product review websites of the seller.</param>
        /// <param name="seller">name of the seller.</param>
        /// <param name="url">url of the review website.</param>
        /// <param name="plpId">id of the product.</param>
        public PCPCH(string webData, Retailer seller, string url, int plpId)
            : base(webData, seller, url, plpId)
        {
        }

        /// <summary>
        /// Generic parse method.
        /// </summary>
        /// <returns>The list of parsed product reviews.</returns>
        public override List<ProductReview> Parse()
        {
            // A block runs from a div of class review to the first span that follows a clear div
            // and is followed by a closing div, so the body span is the block's last part.
            foreach (Match n in Regex.Matches(webData,
                @"<div class=""review"">.+?<div class=""clear""></div>\s*<span>.+?</span></div>",
                RegexOptions.Singleline | RegexOptions.IgnoreCase))
            {
                // The id comes from a revid input value. The reviewer name follows "von" inside
                // the h4, and <br/> tags in the body become spaces.
                var productReview = new ProductReview
                {
                    ProductId = plpId,
                    SellerId = seller.RetailerID,
                    UniqueReviewId = Regex.Match(n.Value,
                        @"name=""revid""\s*value=""(?<result>[^""]+)""",
                        RegexOptions.Singleline | RegexOptions.IgnoreCase)
                            .Groups["result"].Value,
                    ReviewTitle = Regex.Match(n.Value,
                        @"<h3>(?<result>[^<]+)</h3>",
                        RegexOptions.Singleline | RegexOptions.IgnoreCase)
                            .Groups["result"].Value,
                    ReviewBodyHtml = Regex.Match(n.Value,
                        @"<div class=""clear""></div>\s*<span>(?<result>.+?)</span>",
                        RegexOptions.Singleline | RegexOptions.IgnoreCase)
                            .Groups["result"].Value
                            .Replace("<br/>", " "),
                    ReviewerName = Regex.Match(n.Value,
                        @"<h4>.+?von\s*(?<result>[^<]+)</h4>",
                        RegexOptions.Singleline | RegexOptions.IgnoreCase)
                            .Groups["result"].Value,
                    ReviewRatingPointsPossible = 5,
                    ReviewDetailLink = url,
                };

                // The h4 is expected to begin with day.month.year followed by a comma.
                Match reviewDate = Regex.Match(n.Value,
                    @"<h4>(?<day>\d+)\.(?<month>\d+)\.(?<year>\d+),",
                    RegexOptions.Singleline | RegexOptions.IgnoreCase);

                // The parts are reordered to month/day/year so that the invariant M/d/yyyy or
                // M/d/yy patterns accept either a four- or a two-digit year; if the h4 does not
                // match, the string is just "//" and parsing fails.
                if (DateTime.TryParseExact(string.Format("{0}/{1}/{2}",
                    reviewDate.Groups["month"].Value,
                    reviewDate.Groups["day"].Value,
                    reviewDate.Groups["year"].Value),
                    new[] { "M/d/yyyy", "M/d/yy" }, CultureInfo.InvariantCulture,
                    DateTimeStyles.None, out DateTime parsedReviewDate))
                {
                    // When parsing fails, ReviewDate keeps whatever value ProductReview gives it
                    // by default.
                    productReview.ReviewDate = parsedReviewDate;
                }

                // The rating is the numeric suffix of a CSS class, e.g. class="rating4" gives 4.
                if (decimal.TryParse(Regex.Match(n.Value,
                    @"<div class=""rating(?<result>\d+)"">",
                    RegexOptions.Singleline | RegexOptions.IgnoreCase)
                        .Groups["result"].Value, out decimal reviewRating))
                {
                    productReview.ReviewRatingPoints = reviewRating;
                }

                // Reads the count in the likeValue span after the "Hilfreich" label; no sample
                // count is set for this seller.
                if (int.TryParse(Regex.Match(n.Value,
                    @"Hilfreich</span>\s*\(<span class=""likeValue"">(?<result>\d+)<",
                    RegexOptions.Singleline | RegexOptions.IgnoreCase)
                        .Groups["result"].Value, out int helpfulCount))
                {
                    productReview.UsersFoundReviewHelpfulCount = helpfulCount;
                }

                // Duplicates are judged by UniqueReviewId alone.
                if (_productReviews.All(x => x.UniqueReviewId != productReview.UniqueReviewId))
                    _productReviews.Add(productReview);
            }

            // Returns the inherited list.
            return _productReviews;
        }
    }
}
