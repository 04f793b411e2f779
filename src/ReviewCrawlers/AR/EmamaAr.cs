/*
 * Reads reviews from a page whose ratings are labelled in Spanish. The page is cut into blocks
 * that each run from a comment id to the first description paragraph. Every block yields one
 * ProductReview tagged with the constructor's product, retailer and URL. It is added to the
 * inherited _productReviews list only when ReviewFound returns false, and that list is returned.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.AR
{
    internal class EmamaAr : AbstractReviewCrawler
    {
        public EmamaAr(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
        {
        }

        public override List<ProductReview> Parse()
        {
            // The block ends at the first description paragraph, so a body containing a tag does
            // not fit [^<]+ and the lazy match runs on into the next comment.
            var matches = Regex.Matches(webData, "id=\"comment-.+?description\"><p>[^<]+</p>",
                RegexOptions.IgnoreCase | RegexOptions.Singleline);

            foreach (Match match in matches)
            {
                var rawData = match.Value;
                // This match is case-sensitive, unlike most others here; when it fails the rating
                // falls back to 0.
                var ratingMatch = Regex.Match(rawData,
                    "comment-text\">\\s*<div class=\"star-rating\" title=\"Calificado (?<result>\\d+) sobre 5");
                var data = new ProductReview
                {
                    SellerId = seller.RetailerID,
                    ProductId = plpId,
                    ProductReviewType = ProductReviewTypes.UserStore,
                    ReviewDetailLink = url,
                    ReviewRatingPointsPossible = 5,
                    UniqueReviewId = Regex.Match(rawData, "id=\"comment-(?<result>\\d+)").Groups["result"].Value,
                    ReviewBodyHtml = Regex.Match(rawData, "class=\"description\"><p>(?<result>[^<]+)</p>")
                        .Groups["result"].Value.Trim(),
                    ReviewDate = DateTime.Parse(
                        Regex.Match(rawData, "published-date\" datetime=\"(?<result>[^\"]+)").Groups["result"]
                            .Value),
                    ReviewerName = Regex.Match(rawData, "woocommerce-review__author\">(?<result>[^<]+)</strong>")
                        .Groups["result"].Value.Trim(),
                    ReviewRatingPoints =
                        ratingMatch.Success ? decimal.Parse(ratingMatch.Groups["result"].Value) : 0m
                };

                // The title combines the name with the date rendered by the current culture's
                // default DateTime format.
                data.ReviewTitle = string.Format("{0} - {1}", data.ReviewerName, data.ReviewDate);

                if (!ReviewFound(data, _productReviews)) _productReviews.Add(data);
            }

            return _productReviews;
        }
    }
}
