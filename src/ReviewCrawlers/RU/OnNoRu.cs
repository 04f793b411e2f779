/*
 * Reads seller reviews from the review tab of an HTML product page. Only review list items inside
 * the cardReviews panel and before the page's post form are taken. Dates use a fixed Russian
 * day-and-time format. The rating is the width percentage of a star bar, scored out of 100. Each
 * review id comes from the reply link's data-id, and items whose id is already in _productReviews
 * are skipped.
 */
using WeldeMex.PSCommonLib.Types;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using WeldeMex.WelleRix.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.RU
{
    class OnNoRu : AbstractReviewCrawler
    {
        public OnNoRu(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
        {
        }

        public override List<ProductReview> Parse()
        {
            // A match must start at a div whose class begins with "reviewListItem" followed by a
            // quote or a space, so names like reviewListItemTime do not start one. The lookbehind
            // requires the cardReviews panel opening earlier, with no post form between it and the
            // match. Each item ends just before the next item start or the form.
            MatchCollection mc = Regex.Matches(webData,
                @"<div class=""reviewListItem[""\s](?<=<div id=""cardReviews"" class=""cardTabsPanel"">(?:(?!<form method=""post"").)*).+?(?=<div class=""reviewListItem[""\s]|<form method=""post"")",
                RegexOptions.IgnoreCase | RegexOptions.Singleline);

            foreach (Match m in mc)
            {
                // Trim removes the whitespace that the lookahead leaves between items.
                string rawValue = m.Value.Trim();

                // The date text is kept raw here, because ParseExact below needs its exact shape.
                string reviewDate = Regex.Match(rawValue,
                    @"<div class=""reviewListItemTime"">(?<result>[^<]+)</div>",
                    RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;

                // style width: 80% gives 80, matching the 100 points possible set below. If
                // nothing parses, the value stays 0.
                if (decimal.TryParse(Regex.Match(rawValue,
                        @"<div class=""defRating"">\s*<span style=""width: (?<result>\d+)%;""",
                        RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    out decimal reviewRatingPoints))
                    ;

                // The title and reviewer name come from the same element, so they are equal. The
                // body is found only when the date div is followed by two opening <p> tags.
                // ParseExact throws if the date text differs from "dd.MM.yyyy в HH:mm", including
                // the Cyrillic letter and the spaces.
                ProductReview productReview = new ProductReview()
                {
                    SellerId = seller.RetailerID,
                    UniqueReviewId = Regex.Match(rawValue,
                        @"class=""reviewListItemReply"" data-id=""(?<result>\d+)""",
                        RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewTitle = Regex.Match(rawValue,
                        @"<div class=""reviewListItemName"">(?<result>[^<]+)</div>",
                        RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewBodyHtml = Regex.Match(rawValue,
                        @"<div class=""reviewListItemTime"">[^<]+</div>\s*<p>\s*<p>(?<result>[^<]+)</p>",
                        RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewDate = DateTime.ParseExact(reviewDate,
                        "dd.MM.yyyy в HH:mm",
                        System.Globalization.CultureInfo.InvariantCulture),
                    ReviewerName = Regex.Match(rawValue,
                        @"<div class=""reviewListItemName"">(?<result>[^<]+)</div>",
                        RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewRatingPoints = reviewRatingPoints,
                    ProductId = plpId,
                    ReviewRatingPointsPossible = 100,
                    ReviewDetailLink = url,
                    ProductReviewType = ProductReviewTypes.Seller
                };

                // Items without a reply data-id all share the empty id, so only the first of them
                // is kept.
                if (_productReviews.TrueForAll(x => x.UniqueReviewId != productReview.UniqueReviewId))
                {
                    _productReviews.Add(productReview);
                }
            }

            return _productReviews;
        }
    }
}
