/*
 * Pulls seller reviews from an HTML table in which each review is one row with a
 * review_description cell. Line breaks in the page are flattened first. For each row, the name,
 * the body and a Polish-format date are read, and the number of highlighted star icons gives the
 * score. Rows whose name-and-date key is already in _productReviews are skipped, and that list is
 * returned.
 */
using WeldeMex.PSCommonLib.Types;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using WeldeMex.WelleRix.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.PL
{
    class CzasZabawyPl : AbstractReviewCrawler
    {
        public CzasZabawyPl(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
        {
        }

        public override List<ProductReview> Parse()
        {
            // This reassigns the inherited webData field itself, not a local copy. Captured text
            // then holds spaces where the page had line breaks.
            webData = Regex.Replace(webData, "\\n", " ");
            // Each match runs from a row's review_description cell to the closing </tr> of that
            // row.
            MatchCollection mc = Regex.Matches(webData,
                @"<tr>\s*<td class=""review_description""\s*>.+?</tr>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            foreach (Match m in mc)
            {
                string rawValue = m.Value;
                // The date is parsed with pl-PL rules. A row without a review_create cell gives an
                // empty string, and DateTime.Parse throws on it.
                ProductReview productReview = new ProductReview()
                {
                    ProductId = plpId,
                    SellerId = seller.RetailerID,
                    ReviewDetailLink = url,
                    ProductReviewType = ProductReviewTypes.Seller,
                    ReviewRatingPointsPossible = 5,
                    ReviewBodyHtml = Regex.Match(rawValue,
                        @"</em>\s*<br/>\s*(?<result>[^<]+)\s*</td>",
                        RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim(),

                    ReviewDate = DateTime.Parse(Regex.Match(rawValue,
                            @"<td class=""review_create"">(?<result>[^<]+)</td>",
                            RegexOptions.IgnoreCase | RegexOptions.Singleline)
                        .Groups["result"].Value, new System.Globalization.CultureInfo("pl-PL")),

                    ReviewerName = Regex.Match(rawValue,
                        @"</svg>\s*<em>(?<result>[^<]+)</em>", RegexOptions.IgnoreCase | RegexOptions.Singleline)
                        .Groups["result"].Value.Trim()
                };
                // The reviewer name is reused as the title.
                productReview.ReviewTitle = productReview.ReviewerName;

                // Stars
                productReview.ReviewRatingPoints =
                    Regex.Matches(rawValue, @"<svg baseProfile='tiny' class=""star-rating-hover"".+?</svg>",
                        RegexOptions.IgnoreCase | RegexOptions.Singleline).Count;

                // The score set just above is a count of star-rating-hover icons, so four such
                // icons give 4 out of 5. The key is the name followed by the date in
                // current-culture form, with all non-word characters removed.
                productReview.UniqueReviewId = Regex.Replace(
                    $"{productReview.ReviewerName}{productReview.ReviewDate}",
                    "[\\W\\s]+", "");

                // A row whose key is already in the list is skipped, so the first of any
                // duplicates is kept.
                if (_productReviews.TrueForAll(x => x.UniqueReviewId != productReview.UniqueReviewId))
                    _productReviews.Add(productReview);
            }

            return _productReviews;
        }
    }
}
