/*
 * Scrapes reviews from an appliance retailer's HTML and maps each onto a ProductReview for this
 * product and seller. Parse cuts webData into one block per review, reads the reviewer name and
 * date first because the id joins them, fills the other fields, and appends reviews that
 * ReviewFound does not report to the inherited _productReviews list, which it returns.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using AngleSharp;
using WeldeMex.PSCommonLib.Types;
using WeldeMex.WelleRix.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.US
{
    class NationalApplianceWharehouse : AbstractReviewCrawler
    {
        public NationalApplianceWharehouse(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
        {
            
        }

        public override List<ProductReview> Parse()
        {
            // A block runs from the review-content class to the first review-aspects class after
            // it.
            foreach (Match m in Regex.Matches(webData, "class=\"review-content\">.+?class=\"review-aspects", RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                // The date is the text after the first strong element up to the closing span; the
                // name is the first strong element's text.
                var reviewDateStr = Regex.Match(m.Value, "<strong>[^<]+</strong>(?<result>[^<]+)</span>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim();
                var reviewerName = Regex.Match(m.Value, "<strong>(?<result>[^<]+)</strong>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim();

                var productReview = new ProductReview
                {
                    ProductId = plpId,
                    SellerId = seller.RetailerID,
                    ProductReviewType = ProductReviewTypes.RetailWebsite,
                    ReviewDetailLink = url,
                    ReviewRatingPointsPossible = 5.0M,
                    ReviewRatingPoints =
                        decimal.TryParse(Regex.Match(m.Value, @"alt=""(?<result>\d) Stars", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out var ratingPoints) ?
                            ratingPoints : 0.0M,
                    UniqueReviewId = reviewerName + reviewDateStr,
                    ReviewBodyHtml = Regex.Match(m.Value, @"<p>(?<result>[^<]+)<br>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim(),
                    ReviewTitle = Regex.Match(m.Value, @"class=""review-title[^""]+"">(?<result>[^<]+)<", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim(),
                    ReviewDate = DateTime.Parse(reviewDateStr),
                    ReviewerName = reviewerName,
                };

                if (!ReviewFound(productReview, _productReviews))
                {
                    _productReviews.Add(productReview);
                }
            }

            return _productReviews;
        }

    }
}
