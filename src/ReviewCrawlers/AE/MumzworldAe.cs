/*
 * Pulls product reviews out of a retailer's HTML by regex. Each `<dl class="prod_rvew_dl">` block,
 * up to its first `</dd>`, becomes one ProductReview tagged with the crawler's product id, seller
 * and URL. Parse appends each new review to the inherited _productReviews list, skipping any for
 * which ReviewFound reports a match, and returns that same list.
 */
using AngleSharp;
using System;
using System.Collections.Generic;

namespace WeldeMex.WelleRix.ReviewCrawlers.AE
{
    class MumzworldAe : AbstractReviewCrawler
    {
        public MumzworldAe(string webData, WeldeMex.WelleRix.Types.Retailer seller, string url, int plpId)
            : base(webData, seller, url, plpId)
            {}

        public override List<PSCommonLib.Types.ProductReview> Parse()
        {
            // Singleline lets the lazy .+? span line breaks, so each match runs from a review's
            // opening dl tag to the nearest closing dd.
            foreach (System.Text.RegularExpressions.Match m in System.Text.RegularExpressions.Regex.Matches(webData, "<dl class=\\\"prod_rvew_dl\\\">.+?</dd>",
                System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline))
            {
                string reviewerName = System.Text.RegularExpressions.Regex.Match(m.Value, "javascript:;\">(?<result>[^<]+)<", 
                    System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline).Groups["result"].Value.Trim();
                // The id is the reviewer name followed by the first non-whitespace run of the body
                // in quotes. A reviewer named Reviewer1 whose body starts "Very good" gets the id
                // Reviewer1 "Very". Two reviews by one person that start with the same word get
                // the same id.
                string uniqueReviewId = $"{reviewerName} \"" + System.Text.RegularExpressions.Regex.Match(m.Value, "<p class=\"mbot0\">(?<result>\\S+)",
                    System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline).Groups["result"].Value + "\"";

                PSCommonLib.Types.ProductReview review = new PSCommonLib.Types.ProductReview()
                {
                    ProductId = plpId,
                    SellerId = seller.RetailerID,
                    ProductReviewType = PSCommonLib.Types.ProductReviewTypes.Site,
                    ReviewDetailLink=url,
                    ReviewRatingPointsPossible=5,
                    ReviewRatingPoints = Decimal.TryParse(System.Text.RegularExpressions.Regex.Match(m.Value, "rating\" style=\"width:(?<result>\\d+)%",
                System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline).Groups["result"].Value, out decimal ratingPoints)
                    ? ratingPoints / 20
                    : 0,
                    UniqueReviewId = uniqueReviewId,
                    ReviewBodyHtml = System.Text.RegularExpressions.Regex.Match(m.Value, "<p class=\"mbot0\">(?<result>[^<]+)<",
                System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline).Groups["result"].Value.Trim(),
                    ReviewTitle = uniqueReviewId,
                    ReviewerName = reviewerName,
                    ReviewDate = new DateTime(2021, 7, 22)
                };

                if (!ReviewFound(review, this._productReviews))
                {
                    this._productReviews.Add(review);
                }
            }

            return _productReviews;
        }
    }
}
