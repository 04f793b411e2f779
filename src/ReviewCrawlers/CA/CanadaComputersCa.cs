/*
 * Reads reviews from HTML table rows that contain both a reviewer cell and a body cell, and builds
 * a verified ProductReview from each. The site shows no review id, so the key is the reviewer name
 * with spaces removed joined to the published date with spaces removed. The body has its tags
 * stripped and entities decoded. Each review goes to AddReviewKeepingSharedIds instead of a
 * duplicate check here, and the inherited _productReviews list is returned.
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
    class CanadaComputersCa : AbstractReviewCrawler
    {
        public CanadaComputersCa(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
        {
        }

        public override List<ProductReview> Parse()
        {
            foreach (Match reviewMatches in Regex.Matches(webData, "<tr>.+?\"pi-customerreview-reviewer\".+?\"pi-customerreview-body\".+?</tr>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                var review       = reviewMatches.Value;
                // Example: the name "John D" and the date "Mar 3, 2021" give the key
                // "JohnDMar3,2021".
                var reviewerName = Regex.Match(review, "\"name\"><strong>(?<result>[^<]+)(\\s)?<", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Replace(" ", "");
                reviewerName += Regex.Match(review, "\"datepublished\">(?<result>[^<]+)(\\s)?<", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Replace(" ", "");
                
                // The body is the text up to the first closing div, trimmed, with anything between
                // angle brackets removed and then decoded. The date text is matched again for
                // Convert.ToDateTime, which throws if it is empty. ReviewerName keeps its spaces,
                // unlike the key.
                var productReview = new ProductReview
                {
                    SellerId           = seller.RetailerID,
                    UniqueReviewId     = reviewerName,
                    ReviewTitle        = Regex.Match(review, "\"pi-customerreview-title\"[^>]+>(?<result>[^<]+)<", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewBodyHtml     = HttpUtility.HtmlDecode(Regex.Replace(Regex.Match(review, "\"pi-customerreview-body\"[^>]+>(?<result>.+?)</div>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim(), "<.*?>", String.Empty)),
                    ReviewDate         = Convert.ToDateTime(Regex.Match(review, "\"datepublished\">(?<result>[^<]+)(\\s)?<", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value),
                    ReviewerName       = Regex.Match(review, "\"name\"><strong>(?<result>[^<]+)(\\s)?<", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ProductId          = plpId,
                    ReviewRatingPointsPossible = 5,
                    ReviewDetailLink   = url,
                    ProductReviewType  = ProductReviewTypes.Verified
                };

                // The pattern skips exactly ten tags after the rating div and then reads the
                // digits before a slash, so "4/5" gives 4.
                if (decimal.TryParse(Regex.Match(review, "\"pi-reviews-rating\"><[^>]+><[^>]+><[^>]+><[^>]+><[^>]+><[^>]+><[^>]+><[^>]+><[^>]+><[^>]+>(\\s*)?(?<result>\\d+)/",
                                                 RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"]
                                          .Value, out decimal ratingPoints))
                {
                    productReview.ReviewRatingPoints = ratingPoints;
                }

                AddReviewKeepingSharedIds(productReview);
            }

            return _productReviews;
        }
    }
}
