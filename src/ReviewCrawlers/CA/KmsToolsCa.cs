/*
 * Splits the page HTML into reviews marked off by SELVERIA START and END comment markers. From
 * each it builds a verified ProductReview: the id from an alternate link, the date and name from
 * the Date Added line, the body, and a detail link found between URLin: and URLout. The star
 * rating is read from a star image file name. A review whose id is already collected is dropped,
 * and the inherited _productReviews list is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.CA
{
    class KmsToolsCa : AbstractReviewCrawler
    {
        public KmsToolsCa(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
        {
        }

        public override List<ProductReview> Parse()
        {
            // The lazy match stops at the first END marker, so each block holds exactly one
            // review.
            foreach (Match reviewMatches in Regex.Matches(webData, "<!-- SELVERIA START PRODUCT REVIEW.+?SELVERIA END PRODUCT REVIEW -->", RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                string review = reviewMatches.Value;

                // The date and name share one line; the date may hold only digits and slashes, and
                // the name runs to the next tag.
                Match dateAndNameGroup = Regex.Match(review,
                                                     "<div id=\"reviewsInfoDefaultDate\" class=\"bold\">Date Added: (?<date>[\\d\\/]+)&nbsp;by (?<name>[^<]+)</div>",
                                                     RegexOptions.IgnoreCase | RegexOptions.Singleline);


                // The id is the digits after customers-review- in the mobile-site alternate link.
                // The body ends at the first closing div, so nested markup shortens it. No title
                // is set. An empty date makes Convert.ToDateTime throw and ends Parse.
                ProductReview productReview = new ProductReview
                                              {
                                                  ProductId          = plpId,
                                                  SellerId           = seller.RetailerID, 
                                                  ReviewRatingPointsPossible = 5,
                                                  ProductReviewType  = ProductReviewTypes.Verified,
                                                  UniqueReviewId     = Regex.Match(review, 
                                                                                   "<link rel=\"alternate\" href=\"https://m\\.kmstools\\.com/reviews/.+?/customers-review-(?<result>\\d+)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline)
                                                                            .Groups["result"].Value,
                                                  ReviewBodyHtml = Regex.Match(review, "<div id=\"reviewsInfoDefaultMainContent\" class=\"content\">(?<result>.+?)</div", RegexOptions.IgnoreCase | RegexOptions.Singleline)
                                                                        .Groups["result"].Value,
                                                  ReviewerName = dateAndNameGroup.Groups["name"].Value,
                                                  ReviewDate = Convert.ToDateTime(dateAndNameGroup.Groups["date"].Value),
                                                  ReviewDetailLink = Regex.Match(review, "URLin:(?<result>https://www\\.kmstools\\.com/reviews/[^\\s]+)\\s*URLout", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value
                                              };

                // The rating may contain a decimal point; for example stars_4.5.gif gives 4.5 out
                // of 5.
                if (decimal.TryParse(Regex.Match(review, "<h3 class=\"rating\"><img src=\"[^\"]+stars_(?<result>[\\d\\.]+)\\.gif\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                                     out decimal ratingPoints))
                {
                    productReview.ReviewRatingPoints = ratingPoints;
                }

                // Every field, the rating included, is filled in before this duplicate test, and
                // only the first review per id is kept.
                if (_productReviews.All(x => x.UniqueReviewId != productReview.UniqueReviewId))
                {
                    _productReviews.Add(productReview);
                }
            }

            return _productReviews;
        }
    }
}
