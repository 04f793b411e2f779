/*
 * Turns review article elements on a French page into 5-point ProductReview objects. Each article
 * is matched whole, and its fields are read from inside it. The article's data-id attribute serves
 * as the key, and the rating is the count of full-star items. An article whose id is already in
 * the inherited list is skipped.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.FR
{
    class LeroyMerlinFr : AbstractReviewCrawler
    {
        public LeroyMerlinFr(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
        {
        }

        public override System.Collections.Generic.List<ProductReview> Parse()
        {
            // Each match is one whole article element, because the lazy match ends at its first
            // closing tag.
            var matches = Regex.Matches(webData,
                "<article class=\"review\".+?</article>",
                RegexOptions.IgnoreCase | RegexOptions.Singleline);
            foreach (Match match in matches)
            {
                var html = match.Value;

                // The id is found only when data-id directly follows the class attribute. The body
                // capture allows no tags, so a body with inline markup gives an empty string. The
                // date is the text after "Avis déposé le" below the title, parsed with fr-FR; if
                // the title or date is missing, the empty string throws and ends Parse. The name
                // is the paragraph right after the avatar image.
                var productReview = new ProductReview()
                {
                    SellerId = seller.RetailerID,
                    UniqueReviewId = Regex.Match(html, "<article class=\"review\" data-id=\"(?<result>[^\"]+)\"",
                        RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewTitle = Regex
                        .Match(html,
                            "<div class=\"review-content-title-group\">\\s*<h3>(?<result>[^<]+)</h3>",
                            RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value
                        .Trim(),
                    ReviewBodyHtml = Regex
                        .Match(html, "<p class=\"review-text\"><span>(?<result>[^<]+)</span></p>",
                            RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim(),
                    ReviewDate = DateTime.Parse(Regex.Match(html,
                            "<div class=\"review-content-title-group\">\\s*<h3>[^<]+</h3>\\s*<p>Avis déposé le (?<result>[^<]+)</p>",
                            RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                        new CultureInfo("fr-FR")),
                    ReviewerName = Regex.Match(html,
                        "<span class=\"community-profile-avatar-wrapper\">\\s*<img src=\"[^>]+>\\s*</span>\\s*<p>(?<result>[^<]+)</p>",
                        RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ProductId = plpId,
                    ReviewRatingPointsPossible = 5,
                    ReviewDetailLink = url,
                    ProductReviewType = ProductReviewTypes.MerchantReview
                };
                // Counts list items whose class ends in the full-star modifiers, and the leading
                // space is part of the pattern. Three such items give 3 of 5.
                var ratings = Regex.Matches(html, " <li class=\"[^-]+-a-fullReviewStar -a-reviewStar\">",
                    RegexOptions.IgnoreCase | RegexOptions.Singleline);
                productReview.ReviewRatingPoints = ratings.Count;

                if (_productReviews.All(x => x.UniqueReviewId != productReview.UniqueReviewId))
                {
                    _productReviews.Add(productReview);
                }
            }

            return _productReviews;
        }
    }
}
