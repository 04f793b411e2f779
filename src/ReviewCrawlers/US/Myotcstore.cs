/*
 * Scrapes reviews from an online pharmacy page's review items and maps each onto a ProductReview
 * for this product and seller. Parse cuts webData into one item per review, takes the reviewer
 * name and date first to build the id, fills the other fields, then sets the rating by counting
 * star images, and appends reviews that ReviewFound does not report to the inherited
 * _productReviews list, which it returns.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Web;
using AngleSharp;
using AngleSharp.Dom;
using WeldeMex.PSCommonLib.Types;
using WeldeMex.WelleRix.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.US
{
    class Myotcstore : AbstractReviewCrawler
    {
        public Myotcstore(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
        {
            
        }

        public override List<ProductReview> Parse()
        {
            // An item runs from its meta div to the first hr tag after it.
            foreach (Match m in Regex.Matches(webData, "<div class=\"ProductReviewItemMeta\">.+?<hr>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {                
                var mValue = m.Value.Trim();
                // The name may sit inside an optional link, so the pattern skips that anchor tag
                // when present.
                var reviewerName = Regex.Match(mValue, "<span itemprop=\"author\"><span id=\"[^\"]+\">(<a href='[^']+' rel='[^']+'>)?(?<result>[^<]+)<", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
                var reviewDate = Regex.Match(mValue, "<div itemprop=\"datePublished\".+?ReviewDate\">(?<result>[^<]+)<", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;

                var productReview = new ProductReview
                {
                    SellerId = seller.RetailerID,
                    UniqueReviewId = Regex.Replace($"{reviewerName}{reviewDate}", "[\\W\\s]+", ""),
                    ReviewTitle = reviewerName,
                    ReviewBodyHtml = HttpUtility.HtmlDecode(Regex.Match(mValue, @"<blockquote itemprop=""description"">(?<result>[^<]+)</blockquote>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value).Trim(),
                    ReviewDate = DateTime.Parse(reviewDate),
                    ReviewerName = reviewerName,
                    ReviewRatingPoints = decimal.TryParse(Regex.Match(mValue, "", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out var ratingPoints) ? ratingPoints : 0.0M,
                    ProductId = plpId,
                    ReviewRatingPointsPossible = 5.0M,
                    ReviewDetailLink = url,
                    ProductReviewType = ProductReviewTypes.RetailWebsite
                };

                var ratingPointsMatches = Regex.Matches(mValue,
                    "<td><img id=\"[^\"]+\" src=\"/images/yellow-star\\.gif\" alt=\"\" style=\"[^\"]+\" /></td>", RegexOptions.IgnoreCase | RegexOptions.Singleline);

                // The rating is the number of yellow star image cells in the item, for example
                // four such cells give 4 out of 5.
                productReview.ReviewRatingPoints = ratingPointsMatches.Count;

                if (!ReviewFound(productReview, _productReviews))
                {
                    _productReviews.Add(productReview);
                }
            }

            return _productReviews;
        }

    }
}
