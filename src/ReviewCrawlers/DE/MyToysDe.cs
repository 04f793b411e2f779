/*
 * Reads reviews from the HTML testimonial list on a retailer page, one per
 * prod-review__testimonials-item li up to its closing article tag. The data-id attribute gives
 * UniqueReviewId. The other fields come from the itemprop attributes in the block, and reviews
 * whose id is already in _productReviews are skipped.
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
    internal class MyToysDe : AbstractReviewCrawler
    {
        public MyToysDe(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId) { }
        public override List<ProductReview> Parse()
        {
            foreach (Match m in Regex.Matches(webData, "<li class=\"prod-review__testimonials-item.+?</article", RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                string data = m.Value;
                // The title, name and body captures stop at the next '<' and keep any trailing
                // whitespace, because the greedy [^<]+ absorbs it before the final \s* is tried.
                // The datePublished content must be yyyy-MM-dd or ParseExact throws.
                var prodRev = new ProductReview()
                {
                    ProductId = this.plpId,
                    SellerId = this.seller.RetailerID,
                    ReviewDetailLink = this.url,
                    UniqueReviewId = Regex.Match(data, "data-id=\"(?<result>[^\"]+)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewTitle = Regex.Match(data, "h4 class=\"prod-review__testimonials-title\" itemprop=\"name\">\\s*(?<result>[^<]+)\\s*<", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewerName = Regex.Match(data, "address class=\"prod-review__testimonials-author\" itemprop=\"author\">\\s*(?<result>[^<]+)\\s*<", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewDate = DateTime.ParseExact(Regex.Match(data, "itemprop=\"datePublished\" content=\"(?<result>[^\"]+)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,"yyyy-MM-dd",CultureInfo.InvariantCulture),
                    ReviewBodyHtml = Regex.Match(data, "<p class=\"prod-review__testimonials-text\" itemprop=\"reviewBody\">\\s*(?<result>[^<]+)\\s*<", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewRatingPointsPossible = 5.00m,
                    ProductReviewType = ProductReviewTypes.Seller
                };

                decimal rating;
                // data-stars is parsed as the rating, so 4 gives 4 out of 5. If it is missing or
                // non-numeric, ReviewRatingPoints is left at its default.
                if (decimal.TryParse(Regex.Match(data, "data-stars=\"(?<result>[^\"]+)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out rating))
                {
                    prodRev.ReviewRatingPoints = rating;
                }

                if (_productReviews.All(x => x.UniqueReviewId != prodRev.UniqueReviewId))
                {
                    _productReviews.Add(prodRev);
                }
            }
            return _productReviews;
        }
    }
}
