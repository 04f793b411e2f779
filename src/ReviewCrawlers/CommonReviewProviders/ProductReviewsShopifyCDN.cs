/*
 * Parses reviews written in the markup of a hosted review widget. The constructor puts the block
 * pattern into _genericRegexMatchCollection, and Parse gets its blocks from the inherited
 * ExecuteSellerGenericMatchCollectionRegexes. Each block is unescaped into the shared dataSample
 * field before its fields are read. The date goes through parseManager.ConvertTextToDate, and the
 * body is decoded and stripped of tags. Each review goes through CheckParsedReviewData before the
 * duplicate check, and only new reviews receive seller, type and link.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Web;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.CommonReviewProviders
{
    internal class ProductReviewsShopifyCDN : AbstractReviewCrawler
    {
        public ProductReviewsShopifyCDN(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
        {
            // Each block runs from a spr-review div to its footer div, and the lazy match keeps
            // neighbouring reviews apart.
            _genericRegexMatchCollection = new List<string>
            {
                "<div class=\"spr-review\".+?<div class=\"spr-review-footer\">"
            };
        }

        public override List<ProductReview> Parse()
        {
            var arrMatches = ExecuteSellerGenericMatchCollectionRegexes();

            foreach (Match match in arrMatches)
            {
                dataSample = Regex.Unescape(match.Value);
                // Name and date come from one byline match of the form "<strong>name</strong> on
                // <strong>date</strong>". Without that match, both are empty.
                var reviewerBlock = Regex.Match(dataSample, "<span class=\"spr-review-header-byline\"><strong>(?<name>[^<]+)</strong>\\s*on\\s*<strong>(?<date>[^<]+)");
                // The rating counts the exact full-star icon tags, so four of them give 4. Icons
                // with any other class text add nothing.
                var review = new ProductReview()
                {
                    ReviewerName = reviewerBlock.Groups["name"].Value,
                    ReviewDate = parseManager.ConvertTextToDate(reviewerBlock.Groups["date"].Value),
                    ReviewTitle = Regex.Match(dataSample, "<h3 class=\"spr-review-header-title\">(?<result>.+?)</h3>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value,
                    ReviewBodyHtml = parseManager.CleanRemoveHtmlTags(HttpUtility.HtmlDecode(Regex.Match(dataSample, "<p class=\"spr-review-content-body\">(?<result>.+?)</p>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value.Trim())),
                    UniqueReviewId = Regex.Match(dataSample, "spr-review-(?<result>[^\"]+)", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value,
                    ReviewRatingPoints = Regex.Matches(dataSample, "<i class=\"spr-icon spr-icon-star\"></i>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Count,
                    ReviewRatingPointsPossible = 5,
                    ReviewerLocation = Regex.Match(dataSample, "<em>from&nbsp;(?<result>[^<]+)", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value,
                    ProductId = plpId
                };
                
                CheckParsedReviewData(review);

                if (!ReviewFound(review, _productReviews))
                {
                    // Seller, review type and link are set only on reviews being added, after the
                    // duplicate check.
                    review.SellerId = seller.RetailerID;
                    review.ProductReviewType = ProductReviewTypes.CommonProvider;
                    review.ReviewDetailLink = url;
                    _productReviews.Add(review);
                }
            }

            return _productReviews;
        }
    }
}
