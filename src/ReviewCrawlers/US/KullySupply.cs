/*
 * Pulls customer reviews out of a retailer's HTML page with regular expressions and turns each one
 * into a ProductReview tagged with this product, seller and page URL. Parse cuts webData into one
 * block per review, runs a pattern per field inside each block, and appends each review whose id
 * is new to the inherited _productReviews list, which it then returns.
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
    internal class KullySupply : AbstractReviewCrawler
    {
        public KullySupply(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
        {
        }

        public override List<ProductReview> Parse()
        {
            // Each block runs from a reviews/.../id link to the first closing dd tag after it, so
            // the field patterns below only see one review.
            foreach (Match m in Regex.Matches(webData, @"reviews/[^>]+/id(?s).+?<.dd>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                var mValue = m.Value;
                var dblRatingPoints = 0.0M;

                var productReview = new ProductReview
                {
                    ProductId = plpId,
                    SellerId = seller.RetailerID,
                    ReviewDetailLink = url,
                    UniqueReviewId = Regex.Match(mValue, @"reviews..+?.id.(?<result>\d+)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewTitle = Regex.Match(mValue, @"reviews/[^>]+/id[^>]+>(?<result>[^<]+)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewerName = Regex.Match(mValue, @"Review by <span>(?<result>[^<]+)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewDate = DateTime.Parse(Regex.Match(mValue, @"Posted on\s*(?<result>[^)]+)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value),
                    ReviewBodyHtml = parseManager.CleanRemoveHtmlTags(Regex.Match(mValue, @"</table>(?<result>.+?)<small class=""date", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim()),
                    ReviewRatingPoints =
                        decimal.TryParse(Regex.Match(mValue, @"<div class=""rating"" style=""width:(?<result>\d+)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out dblRatingPoints) ?
                        dblRatingPoints / 20.0M : 0,
                    ReviewRatingPointsPossible = 5.0M,
                    ProductReviewType = ProductReviewTypes.RetailWebsite
                };

                // The id check keeps a review that appears twice in the page, or again on a later
                // Parse call over the same list, from being added twice.
                if (_productReviews.All(x => x.UniqueReviewId != productReview.UniqueReviewId))
                {
                    _productReviews.Add(productReview);
                }
            }
            return _productReviews;
        }

    }
}
