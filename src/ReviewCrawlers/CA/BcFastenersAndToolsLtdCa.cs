/*
 * Cuts review blocks out of the page HTML in webData and turns each into a ProductReview for
 * product plpId and this seller. Each block runs from a comment-<digits> div to the first
 * paragraph of its description. A review whose comment id is already in the inherited
 * _productReviews list is skipped, so the first block per id wins. The same list is returned,
 * holding every review collected so far.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.CA
{
    class BcFastenersAndToolsLtdCa : AbstractReviewCrawler
    {
        public BcFastenersAndToolsLtdCa(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
        {
        }

        public override List<ProductReview> Parse()
        {
            // The lazy .+? with Singleline lets a block span line breaks but stop at the first
            // description paragraph after its comment div.
            foreach (Match reviewMatches in Regex.Matches(webData, "<div id=\"comment-.+?class=\"description\"><p>.+?</p>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                var review   = reviewMatches.Value;
                // A failed match yields an empty id, so every block without a numeric id shares
                // that key and only the first of them is kept.
                var reviewId = Regex.Match(review, "div id=\"comment-(?<result>\\d+)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
                var title    = Regex.Match(review, "review__author\">(?<result>[^<]+)<", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;

                var productReview = new ProductReview
                                 {
                                     ProductId          = plpId,
                                     SellerId           = seller.RetailerID,
                                     UniqueReviewId = reviewId
                                 };
                
                // The duplicate test comes before the remaining fields are read, so a skipped
                // block costs no further matching.
                if (_productReviews.All(x => x.UniqueReviewId != productReview.UniqueReviewId))
                {
                    productReview.ReviewTitle = title;
                    productReview.ReviewBodyHtml = Regex.Match(review,
                                                               "<div class=\"description\"><p>(?<result>.+?)</p>", RegexOptions.IgnoreCase | RegexOptions.Singleline)
                                                        .Groups["result"].Value;

                    // An empty or unparsable datetime attribute makes Convert.ToDateTime throw,
                    // which ends the whole Parse call.
                    productReview.ReviewDate =
                        Convert.ToDateTime(Regex.Match(review, "datetime=\"(?<result>[^\"]+)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline)
                                                .Groups["result"].Value);

                    productReview.ReviewerName            = title;
                    productReview.ReviewRatingPointsPossible = 5;

                    // Example: class="rating">4< gives 4 out of 5; with no match TryParse fails
                    // and the points are left unset.
                    if (decimal.TryParse(Regex.Match(reviewMatches.Value,
                                                     "class=\"rating\">(?<result>\\d+)<",
                                                     RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"]
                                              .Value,
                                         out decimal ratingPoints))
                    {
                        productReview.ReviewRatingPoints = ratingPoints;
                    }

                    // Example: id 123 on page url P gives P#comment-123, pointing at that review's
                    // anchor.
                    productReview.ReviewDetailLink = $"{url}#comment-{reviewId}";

                    _productReviews.Add(productReview);
                }
            }

            return _productReviews;
        }
    }
}
