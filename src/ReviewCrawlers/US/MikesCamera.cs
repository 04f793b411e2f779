/*
 * Scrapes reviews from a syndicated review widget embedded in a camera store page and maps each
 * onto a ProductReview scored out of 100. Parse cuts webData into one block per review, reads the
 * name and date first because the id is built from them, fills the other fields, sets the rating
 * only when the width percentage parses, and appends reviews whose id is new to the inherited
 * _productReviews list, which it returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using AngleSharp;
using WeldeMex.PSCommonLib.Types;
using WeldeMex.WelleRix.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.US
{
    class MikesCamera : AbstractReviewCrawler
    {
        public MikesCamera(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
        {

        }

        public override List<ProductReview> Parse()
        {
            // A block ends after the div holding the body that follows the date div and two more
            // closing divs, so a review with a different nesting is not matched.
            foreach (Match m in Regex.Matches(webData, "<div class=\"ccs-cc-bazaar-review\">.+?<div class=\"ccs-cc-bazaar-review-date\">[^<]+</div>\\s*<div>.+?</div>\\s*</div>\\s*</div>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                var mValue = m.Value;
                var reviewerName = Regex.Match(mValue, @"<div class=""ccs-cc-bazaar-reviewer-name"">(?<result>[^<]+)</div>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
                var reviewDate = Regex.Match(mValue, @"<div class=""ccs-cc-bazaar-review-date"">(?<result>[^<]+)</div>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;

                var productReview = new ProductReview
                {
                    ProductId = plpId,
                    SellerId = seller.RetailerID,
                    ReviewDetailLink = url,
                    ReviewTitle = Regex.Match(mValue, @"<h2 tabindex=""0"">(?<result>[^<]+)</h2>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewerName = reviewerName,
                    ReviewDate = Convert.ToDateTime(reviewDate),
                    ReviewerLocation = Regex.Match(mValue, @"<div>From:&nbsp;(?<result>[^<]+)</div>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    UniqueReviewId = Regex.Replace($"{reviewerName}{reviewDate}", "[\\W\\s]+", ""),
                    ReviewBodyHtml = Regex.Match(mValue, @"ccs-cc-bazaar-review-date"">[^<]+</div>\s*<div>(\s*<span>)?(?<result>.+?)(</span>.+?)?</div>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewRatingPointsPossible = 100.0M,
                    ProductReviewType = ProductReviewTypes.RetailWebsite
                };

                // The bar width is the score on the 0 to 100 scale, for example width: 80% gives
                // 80 of 100; if it does not parse the rating is left unset.
                if (decimal.TryParse(Regex.Match(mValue, "<div class=\"ccs-cc-bazaar-rating-score\" style=\"width: (?<result>[\\d +\\.]+)%;\">", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out var ratingPoints))
                {
                    productReview.ReviewRatingPoints = ratingPoints;
                }

                if (_productReviews.All(x => x.UniqueReviewId != productReview.UniqueReviewId))
                {
                    _productReviews.Add(productReview);
                }
            }

            return _productReviews;
        }

    }
}
