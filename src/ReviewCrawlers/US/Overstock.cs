/*
 * Reads Overstock reviews from JSON objects embedded in the page using regular expressions, and
 * fills every ProductReview field in one initializer. Counts and rating fall back to 0 when they
 * cannot be parsed, the body is unescaped and HTML-decoded, and a review is added only when its
 * reviewId is not already in the list.
 */
namespace WeldeMex.WelleRix.ReviewCrawlers.US
{
    using WeldeMex.WelleRix.Types;
    using WeldeMex.PSCommonLib.Types;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Web;

    /// <summary>
    /// This is Overstock.com specific structured
    /// for parsing the product review websites.
    /// </summary>
    internal class Overstock : AbstractReviewCrawler
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Overstock"/> class.
        /// </summary>
        /// <param name="webData">product review websites of the seller.</param>
        /// <param name="seller">name of the seller.</param>
        /// <param name="url">url of the review website.</param>
        /// <param name="plpId">id of the product.</param>
        public Overstock(string webData, Retailer seller, string url, int plpId)
            : base(webData, seller, url, plpId)
        {
        }

        /// <summary>
        /// Generic parse method.
        /// </summary>
        /// <returns>The list of parsed product reviews.</returns>
        public override List<ProductReview> Parse()
        {
            // A match runs from {"reviewId": lazily through the clubOTotalRewardedDate key to the
            // next closing brace.
            foreach (Match n in Regex.Matches(webData,
                "{\"reviewId\":.+?clubOTotalRewardedDate.+?}",
                RegexOptions.Singleline | RegexOptions.IgnoreCase))
            {
                // The reviewText pattern accepts any backslash-escaped character, so an escaped
                // quote does not end the capture; \" is then turned into a plain quote before
                // HtmlDecode, e.g. &amp; becomes &. The helpful count must be assigned before the
                // sample count, because the out variable positive it declares is reused there;
                // with 5 positive and 1 negative the sample is 6, and with no negative count it is
                // just the positive count. Convert.ToDateTime throws on an empty submittedOn
                // capture.
                var productReview = new ProductReview
                {
                    SellerId = seller.RetailerID,
                    UniqueReviewId = Regex.Match(n.Value,
                    @"""reviewId"":(?<result>\d+),",
                    RegexOptions.Singleline | RegexOptions.IgnoreCase)
                        .Groups["result"].Value,
                    ReviewerName = Regex.Match(n.Value,
                        @"""screenName"":""(?<result>[^""]+)""",
                        RegexOptions.Singleline | RegexOptions.IgnoreCase)
                            .Groups["result"].Value.Trim(),
                    ReviewTitle = Regex.Match(n.Value,
                        @"""reviewTitle"":""(?<result>[^""]+)"",",
                        RegexOptions.Singleline | RegexOptions.IgnoreCase)
                            .Groups["result"].Value,
                    ReviewBodyHtml = HttpUtility.HtmlDecode(Regex.Match(n.Value,
                        @"""reviewText"":""(?<result>(?:\\.|[^""\\])+)""",
                        RegexOptions.Singleline | RegexOptions.IgnoreCase)
                            .Groups["result"].Value.Replace("\\\"", "\"")),
                    ReviewDate = Convert.ToDateTime(Regex.Match(n.Value,
                        @"""submittedOn"":""(?<result>[^""]+)""",
                        RegexOptions.Singleline | RegexOptions.IgnoreCase)
                            .Groups["result"].Value.Trim()),
                    ReviewRatingPoints = decimal.TryParse(Regex.Match(n.Value,
                        @"""rating"":(?<result>\d+),",
                        RegexOptions.Singleline | RegexOptions.IgnoreCase)
                            .Groups["result"].Value, out var rating) ? rating : 0,
                    UsersFoundReviewHelpfulCount = int.TryParse(Regex.Match(n.Value,
                        @"""numPositiveFeedback"":(?<result>\d+),",
                        RegexOptions.Singleline | RegexOptions.IgnoreCase)
                            .Groups["result"].Value, out var positive) ? positive : 0,
                    UsersFoundReviewHelpfulSampleCount = int.TryParse(Regex.Match(n.Value,
                        @"""numNegativeFeedback"":(?<result>\d+),",
                        RegexOptions.Singleline | RegexOptions.IgnoreCase)
                            .Groups["result"].Value, out var negative) ? negative + positive : positive,
                    ProductId = plpId,
                    ReviewRatingPointsPossible = 5,
                    ReviewDetailLink = url,
                };

                // Duplicates are judged by reviewId alone.
                if (_productReviews.All(x => x.UniqueReviewId != productReview.UniqueReviewId))
                    _productReviews.Add(productReview);
            }

            // Returns the inherited list.
            return _productReviews;
        }
    }
}
