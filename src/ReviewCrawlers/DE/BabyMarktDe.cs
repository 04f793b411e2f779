/*
 * Reads seller reviews from a page whose markup uses schema.org Review microdata, producing one
 * ProductReview per review block. Each match runs from the review div carrying id="review-..." to
 * the two closing divs after reviewBody. The suffix of that id becomes UniqueReviewId directly.
 * Fields are taken from the block by separate regexes, and the review is appended to the inherited
 * _productReviews list unless one with the same id is already there.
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
    internal class BabyMarktDe : AbstractReviewCrawler
    {
        public BabyMarktDe(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId) { }
        public override List<ProductReview> Parse()
        {
            foreach (Match m in Regex.Matches(webData, "<div class=\"reviews-item\" itemprop=\"review\" itemscope itemtype=\"https://schema\\.org/Review\" id=\"review-(?<id>[^\"]+)\">.+?itemprop=\"reviewBody\">.+?</div>\\s*</div>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                string data = m.Value.Trim();
                int positiveCnt;
                int negativeCnt;
                decimal rating;
                // The same <b itemprop="name"> capture feeds both title and reviewer name. The
                // body stops at the first '<', so only its leading text run is kept. datePublished
                // must be exactly yyyy-MM-dd or ParseExact throws. Rating and vote counts fall
                // back to 0 when absent or non-numeric.
                var review = new ProductReview()
                {
                    SellerId = this.seller.RetailerID,
                    UniqueReviewId = m.Groups["id"].Value,
                    ReviewTitle = Regex.Match(data, "<b itemprop=\"name\">(?<result>[^<]+)</b>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim(),
                    ReviewBodyHtml = Regex.Match(data, "itemprop=\"reviewBody\">\\s*(?<result>[^<]+)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim(),
                    ReviewDate = DateTime.ParseExact(Regex.Match(data, "datePublished\"\\s*content=\"(?<result>[^\"]+)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, "yyyy-MM-dd",CultureInfo.InvariantCulture),
                    ReviewerName = Regex.Match(data, "<b itemprop=\"name\">(?<result>[^<]+)</b>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim(),
                    UsersFoundReviewHelpfulCount = int.TryParse(Regex.Match(data, "<b class=\"js-review-upvotes\">(?<result>\\d+)</b>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out positiveCnt) ? positiveCnt : 0,
                    UsersFoundReviewHelpfulSampleCount = int.TryParse(Regex.Match(data, "<b><span class=\"js-review-votes-count\">(?<result>\\d+)</span>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out negativeCnt) ? negativeCnt : 0,
                    ReviewRatingPoints = decimal.TryParse(Regex.Match(data, "<span class=\"product-rating\" itemprop=\"ratingValue\" content=\"(?<result>[^>]+)\">", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out rating) ? rating : 0.00m,
                    ProductId = this.plpId,
                    ReviewRatingPointsPossible = 5.00m,
                    ReviewDetailLink = this.url,
                    ProductReviewType = ProductReviewTypes.Seller
                };

                // Only the first review for each id is kept; later ones with the same id are
                // ignored.
                if (_productReviews.All(x => x.UniqueReviewId != review.UniqueReviewId))
                {
                    _productReviews.Add(review);
                }
            }

            return _productReviews;
        }
    }
}
