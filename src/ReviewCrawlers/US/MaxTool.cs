/*
 * Scrapes review widgets out of a store's product page and turns each into a ProductReview for
 * this product and seller. Parse first unescapes the whole page, then cuts it into one block per
 * review, reads attributes and markup inside each block, and appends reviews whose id is new to
 * the inherited _productReviews list, which it returns. The helpful counts are parsed before the
 * object is built because both ReviewFound-style fields below depend on whether each count was
 * found.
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
    class MaxTool : AbstractReviewCrawler
    {
        public MaxTool(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
        {

        }

        public override List<ProductReview> Parse()
        {
            // The page is unescaped before matching so that escaped characters become plain ones
            // for the attribute patterns; this overwrites the webData field itself.
            webData = Regex.Unescape(webData);

            // A block runs from a review container's class list to the first reply marker after
            // it.
            foreach (Match m in Regex.Matches(webData, @"jdgm-rev\s*jdgm-divider-top.+?jdgm-rev__reply", RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                var mValue = m.Value;
                var ratingPoints = 0.0M;
                var thumbUpCount = 0;
                // upCountFound and downCountFound record whether each count was present, so the
                // sample count below can tell a missing down count from zero.
                var upCountFound = int.TryParse(Regex.Match(mValue, @"data-thumb-up-count='(?<result>\d+)'", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out thumbUpCount);
                var downCountFound = int.TryParse(Regex.Match(mValue, @"data-thumb-down-count='(?<result>\d+)'", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out var thumbDownCount);

                var productReview = new ProductReview
                {
                    ProductId = plpId,
                    SellerId = seller.RetailerID,
                    ReviewDetailLink = url,
                    ProductReviewType = ProductReviewTypes.RetailWebsite,
                    ReviewRatingPointsPossible = 5.0M,
                    UniqueReviewId = Regex.Match(mValue, "data-review-id='(?<result>[^']+)'", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewTitle = Regex.Match(mValue, @"jdgm-rev__title'>(?<result>[^<]+)</b>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewBodyHtml = parseManager.CleanRemoveHtmlTags(Regex.Match(mValue, @"jdgm-rev__body'><p>(?<result>.+?)</div>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value),
                    ReviewDate = DateTime.Parse(Regex.Match(mValue, @"data-content='(?<result>.+?)UTC", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value),
                    ReviewerName = Regex.Match(mValue, @"data-last-initial='(?<result>[^']+)'", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewRatingPoints = decimal.TryParse(Regex.Match(mValue, @"data-score='(?<result>\d+)'", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out ratingPoints) ? ratingPoints : 0.0M,
                    UsersFoundReviewHelpfulCount = upCountFound ? thumbUpCount : 0,
                    UsersFoundReviewHelpfulSampleCount = downCountFound ? thumbUpCount + thumbDownCount : thumbUpCount
                };

                if (_productReviews.All(x => x.UniqueReviewId != productReview.UniqueReviewId))
                {
                    _productReviews.Add(productReview);
                }
            }

            return _productReviews;
        }

    }
}
