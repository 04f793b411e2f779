/*
 * Parses a review page's HTML into ProductReview objects on a 10-point scale and appends new ones
 * to the inherited _productReviews list, which Parse returns. Each review block runs up to the
 * down-vote span, and every field is matched inside that block. Label text in either English or
 * Dutch is accepted for the body and the vote counts. The review id comes from the block's
 * comments link, and a review whose id is already listed is skipped.
 */
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.EU
{
    class CoolBlue : AbstractReviewCrawler
    {
        public CoolBlue(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
        {
        }

        public override System.Collections.Generic.List<ProductReview> Parse()
        {
            // A block runs from the js-review grid div to the first down-vote span after it, so a
            // review without that span is not matched.
            var matches = Regex.Matches(webData,
                "<div class=\"grid-section-xs--gap-6 js-review\">.+?<span class='js-review-vote-down'>[^<]+</span></div>",
                RegexOptions.IgnoreCase | RegexOptions.Singleline);
            // Inside the initializer, the helpful count must be assigned before the sample count,
            // because the sample-count expression reads helpfulCount. The sample is the helpful
            // votes plus the not-helpful votes, e.g. 7 and 2 give 9. It equals the helpful count
            // alone when no not-helpful number is found, and a missing helpful number gives 0.
            foreach (Match match in matches)
            {
                var html = match.Value.Trim();
                // The id is the path segment between "/review/" and "/comments" in the block's
                // comments link, e.g. ".../review/abc123/comments" gives "abc123"; without that
                // link the id is empty. The body is captured after the English or Dutch "read
                // less" label and passed through parseManager.CleanRemoveHtmlTags. The datetime
                // attribute is parsed with the fr-FR culture, and an empty value throws and ends
                // Parse. The rating is the number before "/10", so "8/10" yields 8, and
                // non-numeric text yields 0.
                var productReview = new ProductReview()
                {
                    SellerId = seller.RetailerID,
                    UniqueReviewId = Regex.Match(html,
                            "/product-reviews\\/[^/]+\\/review\\/(?<result>[^\\/]+)\\/comments\\\"",
                            RegexOptions.IgnoreCase | RegexOptions.Singleline)
                        .Groups["result"].Value,
                    ReviewTitle = Regex.Match(html,
                            "<h3 class=\"no-margin-bottom\">&ldquo;(?<result>[^\\&]+)&rdquo;</h3>",
                            RegexOptions.IgnoreCase | RegexOptions.Singleline)
                        .Groups["result"].Value.Trim(),
                    ReviewBodyHtml = parseManager.CleanRemoveHtmlTags(
                        Regex.Match(html,
                                "data-curtain-label-up=\"(Read less|Lees minder)\"\\s*>\\s*(?<result>.+?)\\s*</div>",
                                RegexOptions.IgnoreCase | RegexOptions.Singleline)
                            .Groups["result"].Value),
                    ReviewDate = System.DateTime.Parse(
                        Regex.Match(html, "<time datetime=\"(?<result>[^\"]+)\">",
                                RegexOptions.IgnoreCase | RegexOptions.Singleline)
                            .Groups["result"].Value, new CultureInfo("fr-FR")),
                    ReviewerName = Regex
                        .Match(html, "<span class=\"additional-text\">(?<result>[^\\|]+)\\|",
                            RegexOptions.IgnoreCase | RegexOptions.Singleline)
                        .Groups["result"].Value.Trim(),
                    UsersFoundReviewHelpfulCount = int.TryParse(
                        Regex.Match(html,
                                "title=\"(Yes, this review is useful|Ja, ik vind deze review nuttig)\\s*\\((?<result>\\d+)",
                                RegexOptions.IgnoreCase | RegexOptions.Singleline)
                            .Groups["result"].Value, out var helpfulCount)
                        ? helpfulCount
                        : 0,
                    UsersFoundReviewHelpfulSampleCount = int.TryParse(Regex.Match(html,
                                "title=\"(No, I don't find this review useful|Nee, ik vind deze review niet nuttig)\\s*\\((?<result>\\d+)",
                                RegexOptions.IgnoreCase | RegexOptions.Singleline)
                            .Groups["result"].Value, out var notHelpful)
                        ? helpfulCount + notHelpful
                        : helpfulCount,
                    ReviewRatingPoints = decimal.TryParse(Regex.Match(html,
                                "<span class=\"review-rating__reviews\">\\s*(?<result>[^<]+)\\/10\\s*</span>",
                                RegexOptions.IgnoreCase | RegexOptions.Singleline)
                            .Groups["result"].Value,
                        out var productRatingPoints)
                        ? productRatingPoints
                        : 0,
                    ProductId = plpId,
                    ReviewRatingPointsPossible = 10,
                    ReviewDetailLink = url,
                    ProductReviewType = ProductReviewTypes.MerchantReview
                };
                // A review whose id is already listed is not added again, and this includes the
                // empty id.
                if (_productReviews.All(x => x.UniqueReviewId != productReview.UniqueReviewId))
                {
                    _productReviews.Add(productReview);
                }
            }

            return _productReviews;
        }
    }
}
