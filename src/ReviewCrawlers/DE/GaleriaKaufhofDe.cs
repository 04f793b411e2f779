/*
 * Builds reviews from JSON objects embedded in the page that start with a "variantId" key and end
 * with a one-entry "dimensions" object. Each object yields date, star-count and description
 * strings. These fill the review and also form its id, because the objects expose no reviewer or
 * review id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.DE
{
    internal class GaleriaKaufhofDe : AbstractReviewCrawler
    {
        public GaleriaKaufhofDe(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId) { }
        public override List<ProductReview> Parse()
        {
            foreach (Match m in Regex.Matches(webData, "\\{\"variantId\":\"[^\"]+\".+?\"dimensions\":\\{\"[^\"]+\":\"[^\"]+\"\\}\\}", RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                string data = m.Value.Trim();
                string date = Regex.Match(data, "\"date\":\"(?<result>[^\"]+)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
                string rating = Regex.Match(data, "\"numberOfStars\":(?<result>[^,]+),", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
                string desc = Regex.Match(data, "\"description\":\"(?<result>[^\"]+)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
                decimal ratingVal;
                // The id joins date, description and rating and strips non-word characters, so the
                // same text with the same date and stars counts as one review. The date string
                // doubles as the title, and the reviewer name is left empty. The description stops
                // at the first quote, whether escaped or not. DateTime.Parse uses the current
                // culture and throws on an empty date.
                var review = new ProductReview()
                {
                    SellerId = this.seller.RetailerID,
                    UniqueReviewId = Regex.Replace(string.Format("{0}{1}{2}", date, desc, rating), "[\\W\\s]+", ""),
                    ReviewTitle = date,
                    ReviewBodyHtml = desc,
                    ReviewDate = DateTime.Parse(date),
                    ReviewerName = "",
                    ReviewRatingPoints = decimal.TryParse(rating, out ratingVal) ? ratingVal : 0.00m,
                    ProductId = this.plpId,
                    ReviewRatingPointsPossible = 5.00m,
                    ReviewDetailLink = this.url,
                    ProductReviewType = ProductReviewTypes.Seller
                };

                if (_productReviews.All(x => x.UniqueReviewId != review.UniqueReviewId))
                {
                    _productReviews.Add(review);
                }
            }

            return _productReviews;
        }
    }
}
