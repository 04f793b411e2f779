/*
 * Reads reviews from page content that arrives with escape sequences. The whole page is unescaped
 * first, then split into article elements with role="article". Each article yields a ProductReview
 * with id, headline, text, submit time, author, helpful votes and a star rating, tagged with the
 * constructor's product, retailer and URL. Articles not reported by ReviewFound are appended to
 * the inherited _productReviews list, which Parse returns.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.AU
{
    internal class VideoguysAu : AbstractReviewCrawler
    {
        public VideoguysAu(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
        {
        }

        public override List<ProductReview> Parse()
        {
            // Regex.Unescape turns sequences such as \" and \n into real characters, so later
            // patterns can match plain quotes. The inline (?s) repeats the Singleline option.
            var matches = Regex.Matches(Regex.Unescape(webData.Trim()), "<article role=\"article\"(?s).+?</article>",
                RegexOptions.IgnoreCase | RegexOptions.Singleline);

            foreach (Match match in matches)
            {
                var rawData = match.Value;
                // The "<.span>" in several patterns below lets any single character stand where
                // the slash of a closing span tag sits.
                var data = new ProductReview
                {
                    SellerId = seller.RetailerID,
                    UniqueReviewId = Regex.Match(rawData, "id=\"review_(?<result>[^\"]+)\"",
                        RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewTitle = Regex.Match(rawData, "<h2 class=\"review-rd-review-headline\">(?<result>[^<]+)</h2>",
                        RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim(),
                    ReviewBodyHtml = Regex.Match(rawData,
                        "<p class=\"review-rd-description-text\">(?<result>.+?)</p>",
                        RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewDate = DateTime.Parse(Regex.Match(rawData,
                        "Submitted <.span>\\s*<time datetime=\"(?<result>[^\"]+)\">",
                        RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value),
                    ReviewerName = Regex.Match(rawData,
                        "<span class=\"review-rd-bold\">\\s*By\\s*<.span>\\s*<span>(?<result>[^<]+)<.span>",
                        RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim(),
                    UsersFoundReviewHelpfulCount =
                        int.TryParse(
                            Regex.Match(rawData,
                                "<span class=\"review-helpful-count\" id=\"helpful_[^\"]+\">(?<result>[^<]+)<.span>",
                                RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                            out var helpfulCount)
                            ? helpfulCount
                            : 0,
                    UsersFoundReviewHelpfulSampleCount =
                        int.TryParse(
                            Regex.Match(rawData,
                                "<span class=\"review-helpful-count\" id=\"nothelpful_[^\"]+\">(?<result>[^<]+)<.span>",
                                RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                            out var notHelpfulCount)
                            ? helpfulCount + notHelpfulCount
                            : helpfulCount,
                    ReviewRatingPoints =
                        decimal.TryParse(
                            Regex.Match(rawData,
                                "<span class=\"review-accessible-text\">Rated (?<result>.+?) out of 5 stars<",
                                RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out var a)
                            ? a
                            : 0,
                    ProductId = plpId,
                    ReviewRatingPointsPossible = 5,
                    ReviewDetailLink = url,
                    ProductReviewType = ProductReviewTypes.UserStore
                };

                // The helpful count parsed earlier stays in scope here, because out variables
                // declared inside the initializer belong to the enclosing block.
                if (!ReviewFound(data, _productReviews)) _productReviews.Add(data);
            }

            return _productReviews;
        }
    }
}
