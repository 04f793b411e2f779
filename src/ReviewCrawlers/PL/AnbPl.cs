/*
 * Scrapes reviews from HTML blocks that run from a user_author_title element to the text of the
 * following user_author_desc_one span, with ratings out of 5. Each block yields the reviewer name
 * from the user_author_desc span, the body from the desc_one span, and a rating. The review is
 * added to the inherited _productReviews list unless its id is already present.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.PL
{
    //<div class="user_author_title">
    //<span class="user_author_rate">
    //<span class="rates_stars"  >
    //<span class="rates_star_small_on_color"></span>
    //<span class="rates_star_small_on_color"></span>
    //<span class="rates_star_small_on_color"></span>
    //<span class="rates_star_small_on" id="star_1.0"></span>
    //<span class="rates_star_small_on" id="star_2.0"></span>
    //</span>
    //</span>
    //<span class="user_author_desc">...</span>
    //</div>
    //<div class="user_author_desc_two">
    //<span class="user_author_desc_one">OK</span>
    //</div>
    internal class AnbPl : AbstractReviewCrawler
    {
        public AnbPl(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
        {
        }

        public override List<ProductReview> Parse()
        {
            var ratings = System.Text.RegularExpressions.Regex.Matches(webData, @"_author_title"">.+?_desc_one"">.+?</span>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            foreach (Match m in ratings)
            {
                var rating = m.Value;
                // The name is the text up to the first tag inside the user_author_desc span; it is
                // also the only input to the id, so two reviews under the same name keep only the
                // first.
                var reviewerName = Regex.Match(rating, @"_author_desc"">(?<result>[^<]+)<", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
                // The body pattern skips one optional opening <p> and stops at the next tag, so
                // only the first run of text in the review is kept.
                var review = new ProductReview
                {
                    ProductId = plpId,
                    SellerId = seller.RetailerID,
                    ReviewDetailLink = url,
                    UniqueReviewId = Regex.Replace(reviewerName, @"[\W\s]+", ""),
                    ReviewTitle = "",
                    ReviewerName = reviewerName,
                    ReviewBodyHtml = Regex.Match(rating, @"_desc_one"">(<p>)?(?<result>[^<]+)<", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewRatingPointsPossible = 5,
                    ProductReviewType = ProductReviewTypes.IsInternetWeb
                };
                // A star_N id on the stars element is tried first, parsed with invariant culture
                // so a dot is the decimal mark.
                if (decimal.TryParse(Regex.Match(rating, @"_stars"" id=""star_(?<result>[\d+\.]+)""", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal points))
                {
                    review.ReviewRatingPoints = points;
                }
                else
                {
                    // Otherwise the rating is the count of filled star spans; with three
                    // rates_star_small_on_color spans and two plain ones, as in the markup above,
                    // it is 3.
                    review.ReviewRatingPoints = Regex.Matches(rating, @"_star_small_on_color""", RegexOptions.IgnoreCase | RegexOptions.Singleline).Count;
                }
                if (_productReviews.All(x => x.UniqueReviewId != review.UniqueReviewId))
                {
                    _productReviews.Add(review);
                }
            }
            return _productReviews;
        }
    }
}
