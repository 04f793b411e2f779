/*
 * Reads review rows from a Greek-language comments table into ProductReview objects rated out of
 * 10. Each match spans a header row, whose bold text carries the name, date and score, and the
 * comment row after it, which holds the body. Reviews are keyed by name plus date, and only new
 * keys are added to the inherited list.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.FR
{
    class EShopGr : AbstractReviewCrawler
    {
        public EShopGr(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
        {
        }

        /// <summary>
        /// Dates must be day-month-year with dashes, because ParseExact uses dd-MM-yyyy and throws
        /// on anything else, which ends Parse. The score is the digits after the rating label, and
        /// a missing score gives 0 of the 10 possible.
        /// </summary>
        public override System.Collections.Generic.List<WeldeMex.PSCommonLib.Types.ProductReview> Parse()
        {
            //matching html block with review
            var matches = Regex.Matches(webData,
                "<tr><td class=comments_table_comment1>.+?<td class=comments_table_comment2>.+?</td></tr>",
                RegexOptions.IgnoreCase | RegexOptions.Singleline);

            // In the bold header, the name skips the first two space-separated words and runs up
            // to " - ". The date is the text after the word "στις" up to the closing bold tag. The
            // name is also stored as the title.
            foreach (Match match in matches)
            {
                // Regex.Unescape turns backslash escapes in the block into their characters before
                // any matching, and an escape it does not recognise makes it throw.
                var htmlBlock = Regex.Unescape(match.Value);
                //matching reviewer name
                var reviewerName = Regex
                    .Match(htmlBlock,
                        "<tr><td class=comments_table_comment1><b>[^ ]+ [^ ]+ (?<result>[^-]+) - [^<]+</b></td></tr>",
                        RegexOptions.IgnoreCase | RegexOptions.Singleline)
                    .Groups["result"]
                    .Value;
                //matching review date
                var reviewDate = Regex.Match(htmlBlock,
                        "<tr><td class=comments_table_comment1><b>.+?στις (?<result>[^<]+)</b>",
                        RegexOptions.IgnoreCase | RegexOptions.Singleline)
                    .Groups["result"]
                    .Value;
                //creating product review object and storing matched values
                var productReview = new ProductReview()
                {
                    SellerId = seller.RetailerID,
                    UniqueReviewId = Regex.Replace($"{reviewerName}{reviewDate}", @"[\W\s]+", ""),
                    ReviewTitle = reviewerName,
                    ReviewBodyHtml = Regex
                        .Match(htmlBlock,
                            "<tr><td class=comments_table_comment2>(?<result>.+?)</td></tr>",
                            RegexOptions.IgnoreCase | RegexOptions.Singleline)
                        .Groups["result"]
                        .Value.Trim(),
                    ReviewDate = DateTime.ParseExact(reviewDate, "dd-MM-yyyy", CultureInfo.InvariantCulture),
                    ReviewerName = reviewerName,
                    ReviewRatingPoints = decimal.TryParse(Regex
                        .Match(htmlBlock,
                            "<tr><td class=comments_table_comment1><b>[^-]+- Βαθμολογία (?<result>\\d+) ",
                            RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                        out var reviewRatingPoints)
                        ? reviewRatingPoints
                        : 0,
                    ProductId = plpId,
                    ReviewRatingPointsPossible = 10,
                    ReviewDetailLink = url,
                    ProductReviewType = ProductReviewTypes.MerchantReview
                };
                // The same name and date yield the same key, so a second such review is dropped.
                if (_productReviews.All(x => x.UniqueReviewId != productReview.UniqueReviewId))
                {
                    _productReviews.Add(productReview);
                }
            }

            return _productReviews;
        }
    }
}
