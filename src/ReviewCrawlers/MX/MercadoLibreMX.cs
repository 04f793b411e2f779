/*
 * Parses MercadoLibre reviews from article elements. The rating is the number of fully filled star
 * gradients, and the id is the review's first gradient id ending in "_0". The title and body are
 * read from its label and the paragraph after it, and the helpful count from the like button.
 * Reviews pass through ReviewFound before joining the inherited _productReviews list.
 */
using System;
using System.Text.RegularExpressions;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;
using System.Collections.Generic;

namespace WeldeMex.WelleRix.ReviewCrawlers.MX
{
    internal class MercadoLibreMX : AbstractReviewCrawler
    {
        #region Constructor	
        public MercadoLibreMX(string webData, Retailer seller, string url, int plpId)
            : base(webData, seller, url, plpId)
        {
        }
        #endregion

        #region Public methods
        public override List<ProductReview> Parse()
        {
            foreach (Match m in Regex.Matches(webData, "<article class=\"review-element\">.+?<\\/article>", RegexOptions.Singleline | RegexOptions.IgnoreCase))
            {
                string reviewContent = m.Value;

                // Each fully filled star has a gradient stop at offset 100%, so three such stops
                // give 3 points and none gives 0.
                MatchCollection c = Regex.Matches(reviewContent, "offset=\"100%\"", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                int ratingPoints = 0;
                if (c.Count > 0)
                {
                    ratingPoints = c.Count;
                }

                // The body is the first paragraph after the first label. The review date is set to
                // the current UTC time when parsing runs. The helpful count is the number inside
                // the like button and is 0 when absent.
                ProductReview review = new ProductReview
                {
                    ProductId = plpId,
                    SellerId = seller.RetailerID,
                    ReviewDetailLink = url,
                    ProductReviewType = ProductReviewTypes.SellerReview,

                    ReviewRatingPointsPossible = 5,
                    UniqueReviewId = Regex.Match(reviewContent, "linearGradient id=\"(?<result>\\w+_0)\"", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value,
                    ReviewTitle = Regex.Match(reviewContent, "<label>(?<result>[^<]+)<\\/label>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value,
                    ReviewBodyHtml = Regex.Match(reviewContent, "<label>.+?<\\/label>\\s*<p>\\s*(?<result>.+?)\\s*<\\/p>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value,

                    ReviewDate = DateTime.UtcNow,
                    ReviewRatingPoints = ratingPoints,

                    UsersFoundReviewHelpfulCount = int.TryParse(Regex.Match(reviewContent, "<button type=\"button\" class=\"review-tooltip-vote\" name=\"voteType\" value=\"like\">.+?<span>(?<result>\\d+)<\\/span>\\s*<\\/button>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value, out int val) ? val : 0
                };

                // The review is added only when ReviewFound returns false for it against the
                // current list.
                if (!ReviewFound(review, this._productReviews))
                    this._productReviews.Add(review);
            }

            return this._productReviews;
        }
        #endregion
    }
}
