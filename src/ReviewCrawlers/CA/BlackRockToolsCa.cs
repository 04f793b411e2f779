/*
 * Takes review blocks from the page HTML, each starting at an h3 link to a review-view URL and
 * ending at the first review-meta span. The link supplies the review id, the detail URL and the
 * title. A block whose id is already collected is skipped before its other fields are read.
 * Ratings are kept as percentages out of 100, and all reviews gather in the inherited
 * _productReviews list, which is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.CA
{
    class BlackRockToolsCa : AbstractReviewCrawler
    {
        public BlackRockToolsCa(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
        {
        }

        public override List<ProductReview> Parse()
        {
            // The host and path in this pattern must match the link exactly, so only links to
            // review pages start a block.
            foreach (Match reviewMatches in Regex.Matches(webData, "<h3 class=\"[^\"]+\" href=\"https://www\\.blackrocktools\\.com/review/product/view/id/[^\"]+\">.+?<span class=\"review-meta\">[^<]+<", RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                string review = reviewMatches.Value;

                //"https://www.blackrocktools.com/review/product/view/id/50168/s/impact-socket-3-8-x-19mm"
                Match titleGroup = Regex.Match(review, "<h3 class=\"[^\"]+\" href=\"(?<url>https://www\\.blackrocktools\\.com/review/product/view/id/(?<id>\\d+)[^\"]+)\">(?<title>[^<]+)<", RegexOptions.IgnoreCase | RegexOptions.Singleline);

                // The id is the run of digits after /id/ in the review link.
                var productReview = new ProductReview
                                 {
                                     ProductId          = plpId,
                                     SellerId           = seller.RetailerID,
                                     UniqueReviewId     = titleGroup.Groups["id"].Value
                                 };
                
                if (_productReviews.All(x => x.UniqueReviewId != productReview.UniqueReviewId))
                {
                    productReview.ReviewTitle = titleGroup.Groups["title"].Value.Trim();
                    // The body keeps any inner HTML between the first dd tag and the ratings
                    // table, trimmed at both ends.
                    productReview.ReviewBodyHtml = Regex.Match(review, "<dd[^>]+>(?<result>.+?)<table class=\"ratings-table", RegexOptions.IgnoreCase | RegexOptions.Singleline)
                                                        .Groups["result"].Value.Trim();

                    // Only letters, digits, underscores and whitespace are taken after "Review
                    // by", so the first other character ends the name.
                    productReview.ReviewerName = Regex.Match(review, "Review by (?<result>[\\w\\s]+)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim();
                    productReview.ReviewDetailLink = titleGroup.Groups["url"].Value;
                    // Only digits and hyphens after "Posted on" are passed to Convert.ToDateTime,
                    // which throws when nothing is found.
                    productReview.ReviewDate = Convert.ToDateTime(Regex.Match(review, "Posted\\s*on\\s*(?<result>[\\d-]+)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value);
                    // Stars are drawn as a width percentage, so the possible score is 100.
                    productReview.ReviewRatingPointsPossible = 100;

                    // Only the rating box in the Value row is read; for example style="width:80%"
                    // gives 80 out of 100.
                    if (decimal.TryParse(Regex.Match(review, "Value</th>.+?rating-box\">[^<]+<div class=\"rating\" style=\"width:(?<result>\\d+)[^>]+>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out decimal ratingPoints))
                    {
                        productReview.ReviewRatingPoints = ratingPoints;
                    }

                    _productReviews.Add(productReview);
                }
            }

            return _productReviews;
        }
    }
}
