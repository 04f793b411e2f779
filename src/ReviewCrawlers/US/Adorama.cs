/*
 * Cuts each review block out of the page markup with one pattern, then reads the id, title, body,
 * date, reviewer name and rating from that block with smaller patterns. Each result becomes a
 * ProductReview tied to the crawler's retailer, product id and page url. It is appended to the
 * shared _productReviews list unless a review with the same id is already there.
 */
using WeldeMex.PSCommonLib.Types;
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace WeldeMex.WelleRix.ReviewCrawlers.US
{
    internal class Adorama : AbstractReviewCrawler
    {
        public Adorama(string webData, WeldeMex.WelleRix.Types.Retailer seller, string url, int plpId) : base(webData, seller, url, plpId) { }

        public override System.Collections.Generic.List<ProductReview> Parse()
        {
            // A block runs non-greedily from a pr-review-wrap div whose first child is the rating
            // wrapper up to the next pr-review-helpful-response text. Singleline lets it span line
            // breaks.
            foreach (Match reviewMatch in Regex.Matches(webData, "<div class=\"pr-review-wrap\"[^>]+>\\s*<div class=\"pr-review-rating-wrapper\">.+?pr-review-helpful-response", RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                // A field whose pattern finds nothing is set to an empty string. The date is
                // different: Convert.ToDateTime throws FormatException on empty text, and that
                // ends the whole parse.
                ProductReview productReview = new ProductReview
                {
                    SellerId = seller.RetailerID,
                    UniqueReviewId = Regex.Match(reviewMatch.Value, @"data-reviewId=""(?<result>[^""]+)""", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewTitle = Regex.Match(reviewMatch.Value, @"headline"" itemprop=""itemReviewed"">(?<result>.+?)</p>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewBodyHtml = Regex.Match(reviewMatch.Value, @"itemprop=""description"">(?<result>.+?)</p>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewDate = Convert.ToDateTime(Regex.Match(reviewMatch.Value, @"datePublished"" content=""(?<result>[^""]+)""", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value),
                    ReviewerName = Regex.Match(reviewMatch.Value, @"<span itemprop=""author"">(?<result>[^<]+)<", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ProductId = plpId,
                    ReviewRatingPointsPossible = 5M,
                    ReviewDetailLink = url,
                };

                decimal rating;
                // If the rating text is missing or not a number, ReviewRatingPoints keeps its
                // default.
                if (decimal.TryParse(Regex.Match(reviewMatch.Value, @"<span itemprop=""ratingValue"">(?<result>[^<]+)<", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out rating))
                {
                    productReview.ReviewRatingPoints = rating;
                }


                // Duplicates are judged by UniqueReviewId alone. Two blocks that both lack
                // data-reviewId share the same empty id, so only the first of them is kept.
                if (_productReviews.All(x => x.UniqueReviewId != productReview.UniqueReviewId))
                {
                    _productReviews.Add(productReview);
                }
            }

            return _productReviews;
        }
    }
}
