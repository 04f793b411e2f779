/*
 * Parses reviews out of page content whose quotes are escaped with backslashes, as inside a JSON
 * string. Each review block runs from a data-review-id attribute to the footer-additional-actions
 * marker. Fields are read from the block with regular expressions, and the review is tagged with
 * the constructor's product, retailer and URL. Reviews not reported by ReviewFound are appended to
 * the inherited _productReviews list, which is returned.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.AU
{
    internal class KmartAU : AbstractReviewCrawler
    {
        public KmartAU(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
        {
        }

        public override List<ProductReview> Parse()
        {
            var matches = Regex.Matches(webData, "data-review-id=.+?footer-additional-actions",
                RegexOptions.IgnoreCase | RegexOptions.Singleline);

            foreach (Match match in matches)
            {
                var review = new ProductReview
                {
                    ProductId = plpId,
                    SellerId = seller.RetailerID,
                    ProductReviewType = ProductReviewTypes.UserStore,
                    ReviewDetailLink = url,
                    ReviewRatingPointsPossible = 5,
                    ReviewRatingPoints =
                        decimal.TryParse(
                            Regex.Match(match.Value, ">(?<result>\\d+) star rating",
                                RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                            out var a)
                            ? a
                            : 0,
                    UsersFoundReviewHelpfulCount =
                        int.TryParse(
                            Regex.Match(match.Value, "data-type=\\\\\"up\\\\\">(?<result>[^<]+)<",
                                RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                            out var isHelpful)
                            ? isHelpful
                            : 0,
                    UsersFoundReviewHelpfulSampleCount =
                        int.TryParse(
                            Regex.Match(match.Value, "data-type=\\\\\"down\\\\\">(?<result>[^<]+)<",
                                RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                            out var notHelpful)
                            ? isHelpful + notHelpful
                            : isHelpful,
                    UniqueReviewId = Regex.Match(match.Value, "data-review-id=\\\\\"(?<result>[^\\\\]+)",
                        RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim(),
                    ReviewBodyHtml = Regex.Match(match.Value, "content-review[^>]+>\\s*(?<result>[^<]+)<",
                        RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim(),
                    ReviewTitle = Regex.Match(match.Value, "content-title[^>]+>\\s*(?<result>[^<]+)<",
                        RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim(),
                    ReviewerName = Regex.Match(match.Value, "user-name[^>]+>(?<result>[^<]+)<",
                        RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim(),
                    ReviewDate = DateTime.Parse(
                        Regex.Match(match.Value, "review-date\\\\\">(?<result>[^<]+)<",
                            RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim(),
                        new CultureInfo("en-AU"))
                };

                if (!ReviewFound(review, _productReviews)) _productReviews.Add(review);
            }

            return _productReviews;
        }
    }
}
