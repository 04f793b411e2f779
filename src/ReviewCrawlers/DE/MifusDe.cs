/*
 * Parses reviews from HTML panels on a retailer page. Each match spans a panel-default div with an
 * id through the following itemprop="description" div. Carriage returns and newlines are removed
 * from webData first, overwriting it, so captured values are single-line. The page carries no
 * review id, so one is built from reviewer name and date, and reviews whose id is already present
 * are not added to _productReviews.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;
using System.Globalization;

namespace WeldeMex.WelleRix.ReviewCrawlers.DE
{
    internal class MifusDe : AbstractReviewCrawler
    {
        public MifusDe(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId) { }

        public override List<ProductReview> Parse()
        {
            webData = Regex.Replace(this.webData, "\\n|\\r", "");
            foreach (Match m in Regex.Matches(webData, "<div class=\"panel panel-default\" id=\"[^\"]+\".+?</div>\\s*</div>\\s*.+?itemprop=\"description\".+?</div>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                string data = m.Value;
                decimal rating;
                // The author text serves as both title and reviewer name. The date is read from
                // the element's visible text, not its datetime attribute, and parsed as de-DE; it
                // throws if absent. The rating falls back to 0 when missing, and the body passes
                // through parseManager.CleanRemoveHtmlTags.
                var review = new ProductReview()
                {
                    ProductId = plpId,
                    SellerId = seller.RetailerID,
                    ProductReviewType = ProductReviewTypes.Seller,
                    ReviewDetailLink = url,
                    ReviewRatingPointsPossible = 5.00m,
                    ReviewRatingPoints = decimal.TryParse(
                        Regex.Match(data, "itemprop=\"ratingValue\">(?<result>\\d+)</span>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                        out rating) ? rating : 0.00m,
                    ReviewBodyHtml = parseManager.CleanRemoveHtmlTags(
                        Regex.Match(data, "itemprop=\"description\">(?<result>.+?)</div>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value),
                    ReviewerName = Regex.Match(data, "itemprop=\"author\">(?<result>[^<]+)</span>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewTitle = Regex.Match(data, "itemprop=\"author\">(?<result>[^<]+)</span>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewDate = DateTime.Parse(Regex.Match(data, "itemprop=\"datePublished\" datetime=\"[^\"]+\">(?<result>[^<]+)<", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, new CultureInfo("de-DE"))
                };
                // The id is the name plus the date's current-culture text, with non-word
                // characters removed. The same name on the same day collapses to one review.
                review.UniqueReviewId = Regex.Replace(string.Format("{0}{1}", review.ReviewerName, review.ReviewDate), "[\\W\\s]+", "");
                if (_productReviews.All(x => x.UniqueReviewId != review.UniqueReviewId))
                {
                    _productReviews.Add(review);
                }
            }

            return _productReviews;
        }
    }
}
