/*
 * Extracts reviews from a page's markup into ProductReview objects on a 5-point scale. Each block
 * runs from an infoCli marker through the author span to data-url, and every field is matched
 * within that block. The inherited ReviewFound check decides whether each review is added to the
 * list that is returned.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.FR
{
    class CdiscountFr : AbstractReviewCrawler
    {
        public CdiscountFr(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
        {
        }

        public override System.Collections.Generic.List<ProductReview> Parse()
        {
            // The block ends right after the data-review attribute, which is why the id pattern
            // anchors on the data-url that follows it.
            var matches = Regex.Matches(webData,
                "infoCli.+?author.+?data-url",
                RegexOptions.IgnoreCase | RegexOptions.Singleline);
            foreach (Match match in matches)
            {
                var html = match.Value;
                // Several patterns here run without IgnoreCase, so their markup must match case
                // exactly. The body is the first text run after a closing div and an opening
                // paragraph, up to the next tag. The date is the text after the first space
                // following ratingPublishDetails, up to a comma, parsed with fr-FR. The rating is
                // decimal.Parse of the digits in the stN class, so "stN4" gives 4. A missing
                // rating element or date leaves an empty string, which throws a FormatException
                // and ends Parse.
                var productReview = new ProductReview()
                {
                    SellerId = seller.RetailerID,
                    ProductId = plpId,
                    ProductReviewType = ProductReviewTypes.MerchantReview,
                    ReviewDetailLink = url,
                    ReviewRatingPointsPossible = 5,
                    UniqueReviewId = Regex.Match(html, "data-review=\"(?<result>[^\"]+)\" data-url")
                        .Groups["result"].Value,
                    ReviewBodyHtml = Regex.Match(html, "</div><p>\\s*(?<result>[^<]+)")
                        .Groups["result"].Value.Trim(),
                    ReviewDate = DateTime.Parse(Regex
                        .Match(html, "ratingPublishDetails\">.+? (?<result>[^,]+)",
                            RegexOptions.IgnoreCase | RegexOptions.Singleline)
                        .Groups["result"].Value, new CultureInfo("fr-FR")),
                    ReviewerName = Regex.Match(html, "author\">(?<result>[^<]+)</span>")
                        .Groups["result"].Value.Trim(),
                    ReviewTitle = Regex
                        .Match(html, "title\"><span class=\"bold\">(?<result>[^<]+)</span>",
                            RegexOptions.IgnoreCase | RegexOptions.Singleline)
                        .Groups["result"].Value,
                    ReviewRatingPoints = decimal.Parse(Regex.Match(html,
                        "<div class=\" sta N stN(?<result>\\d+) ratingPosition\"><img").Groups["result"].Value)
                };

                // ReviewFound, which is defined outside this class, decides whether the review is
                // already in the list.
                if (!ReviewFound(productReview, _productReviews))
                {
                    _productReviews.Add(productReview);
                }
            }

            return _productReviews;
        }
    }
}
