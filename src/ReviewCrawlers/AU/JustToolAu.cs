/*
 * Extracts reviews from a product page into ProductReview objects for the product, retailer and
 * URL passed to the constructor. Each review block is located by its rating number and closing
 * article tag. Reviewer, title, body and rating are read from the block, and the date is rebuilt
 * from day, month and year parts found in it. Reviews that ReviewFound does not report are
 * appended to the inherited _productReviews list, which Parse returns.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.AU
{
    internal class JustToolAu : AbstractReviewCrawler
    {
        public JustToolAu(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
        {
        }

        public override List<ProductReview> Parse()
        {
            // The ending needs literal newline characters after </article> and </li>, so a page
            // served on a single line yields no matches.
            var matches = Regex.Matches(webData, "productReview-ratingNumber.+?<\\/article>\\n\\s*<\\/li>\\n",
                RegexOptions.IgnoreCase | RegexOptions.Singleline);

            foreach (Match match in matches)
            {
                var html = match.Value;
                // The name comes from the author meta content that appears before the
                // productReview-author marker.
                var reviewer = Regex.Match(html, "author\" content=\"(?<result>[^\"]+)\">.+?productReview-author",
                    RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
                var rawDate = Regex.Match(html, "Posted by.+? on (?<result>[^<]+)\\n\\s*<",
                    RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;

                var data = new ProductReview
                {
                    SellerId = seller.RetailerID,
                    ProductId = plpId,
                    ProductReviewType = ProductReviewTypes.UserStore,
                    ReviewDetailLink = url,
                    ReviewRatingPointsPossible = 5,
                    ReviewerName = reviewer,
                    UniqueReviewId = string.Format("{0}{1}", reviewer, rawDate),
                    ReviewTitle = Regex.Match(html, "productReview-title.+?>(?<result>[^<]+).+?author",
                        RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewBodyHtml = Regex.Match(html, "productReview-body.+?>(?<result>[^<]+).+?article",
                        RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewRatingPoints =
                        decimal.TryParse(Regex.Match(html,
                            "productReview-ratingNumber.+?ratingValue\">(?<result>[^<]+).+?name",
                            RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out var a)
                            ? a
                            : 0
                };

                // Any two characters may sit between day and month, such as an ordinal suffix.
                // "12th March" gives day 12 and month March, and they are reordered into "month
                // day year" below.
                var dateInfo = Regex.Match(html, "(?<day>\\d+)..\\s*(?<month>\\w+)\\s*(?<year>\\d{4})",
                    RegexOptions.IgnoreCase | RegexOptions.Singleline);

                // If the parts do not form a date, TryParse leaves date at DateTime.MinValue.
                DateTime.TryParse(string.Format("{0} {1} {2}", dateInfo.Groups["month"].Value,
                    dateInfo.Groups["day"].Value, dateInfo.Groups["year"].Value), out var date);

                data.ReviewDate = date;

                if (!ReviewFound(data, _productReviews)) _productReviews.Add(data);
            }

            return _productReviews;
        }
    }
}
