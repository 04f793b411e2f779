/*
 * Scrapes reviews from HTML that arrives inside an escaped string, with ratings read as
 * percentages out of 100. Parse removes literal backslash-n sequences and unescapes the payload.
 * It then cuts each review from a rec__item div to its first closing table and reads title, body,
 * date, reviewer name and the Jakość rating bar. The id is built afterwards from reviewer name and
 * parsed date, and reviews whose id is already in the inherited _productReviews list are skipped.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.PL
{
    class SmykPl : AbstractReviewCrawler
    {
        public SmykPl(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
        {
        }
        

        public override List<ProductReview> Parse()
        {
            // The two-character \n sequences are removed before unescaping, so they never become
            // real newlines; other escapes such as \" turn into the plain characters the HTML
            // patterns expect.
            webData = Regex.Unescape(Regex.Replace(webData, @"\\n", ""));
            // retrieve reviews
            MatchCollection reviews =
                Regex.Matches(
                              webData,
                              @"<div class=""rec__item"">.+?</table>",
                              RegexOptions.IgnoreCase | RegexOptions.Singleline);

            foreach (Match m in reviews)
            {
                // get unique content of single review
                var review = m.Value;

                // Title and reviewer name use the same span class: the title is the first such
                // span, and the name is the first one directly after another closing span. The
                // date is parsed with Polish culture rules and throws if unreadable. The rating is
                // the bar width in the Jakość row, matched case-sensitively, so width:80% stores
                // 80 of 100, or 0 when that row is absent.
                var productReview = new ProductReview
                    {
                        ProductId = plpId,
                        SellerId = seller.RetailerID,
                        ReviewDetailLink = url,
                        ProductReviewType = ProductReviewTypes.IsInternetWeb,
                        ReviewRatingPointsPossible = 100,
                        ReviewTitle =
                            Regex.Match(review,
                                        @"<span class=""product__reviews--title"">(?<result>[^<]+)</span>",
                                        RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim(),
                        ReviewBodyHtml =
                            Regex.Match(review,
                                        @"<div class=""product__reviews--desc"">(?<result>[^<]+)</div>",
                                        RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                        ReviewDate =
                            DateTime.Parse(
                                           Regex.Match(review,
                                                       @"<span class=""product__reviews--date"">(?<result>[^<]+)</span>",
                                                       RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                                           new CultureInfo("pl-PL")),
                        ReviewerName =
                            Regex.Match(review,
                                        @"</span>\s*<span class=""product__reviews--title"">(?<result>[^<]+)</span>",
                                        RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                        ReviewRatingPoints =
                            decimal.TryParse(Regex.Match(review,
                                                            @"Jakość:</td>\s*<td class=""product__table--cell product__table--cell-review"">\s*<div class=""rating-box"">\s*<div class=""rating"" style=""width:(?<result>\d+)%;""></div>").Groups[
                                                            "result"].Value, out decimal ratingPoints)
                                ? ratingPoints
                                : 0,
                    };
                // The id joins the name with the DateTime's default string form, which follows the
                // current culture, then strips non-word characters, leaving only letters, digits
                // and underscores.
                productReview.UniqueReviewId =
                    Regex.Replace($"{productReview.ReviewerName}{productReview.ReviewDate}", @"[\W\s]+", "");
                if (_productReviews.All(x => x.UniqueReviewId != productReview.UniqueReviewId))
                {
                    _productReviews.Add(productReview);
                }
            }

            return _productReviews;
        }
    }
}
