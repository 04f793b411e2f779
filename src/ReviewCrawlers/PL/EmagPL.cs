/*
 * Reads reviews from an unescaped JSON feed, with ratings out of 5, and gives each review its own
 * detail link. Parse first unescapes the whole payload and takes the product segment from the
 * request URL. It then cuts each review object out by regex and reads rating, title, content,
 * creation date, nickname and vote count from it. The numeric id in each object is the unique
 * review id, used both to check the inherited _productReviews list for duplicates and to build the
 * per-review link.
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
    class EmagPL : AbstractReviewCrawler
    {
        public EmagPL(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
        {
        }

        public override List<ProductReview> Parse()
        {
            // Unescaping before any match turns JSON escapes into plain characters, so every later
            // pattern looks for literal quotes and braces.
            webData = Regex.Unescape(webData);
            // The captured segment is the path between product-feedback/ and /reviews/list; the
            // trailing ? only makes the final t optional. If the URL has another shape, the
            // segment is empty and the links rebuilt below lack it.
            var uniquePartOfUrl = Regex.Match(url, @"https://www.emag.pl/product-feedback/(?<result>[^\?]+)/reviews/list?", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
            // retrieve reviews
            MatchCollection reviews =
                Regex.Matches(
                              webData,
                              @"\{""rating"":.+?""id"":(?<id>\d+),""content"".+?mobile_base.+?mobile_base.+?\}\}",
                              RegexOptions.IgnoreCase | RegexOptions.Singleline);

            // Each match starts at a rating key, captures the numeric id that comes before
            // content, and runs lazily past two mobile_base occurrences to the next double closing
            // brace.
            foreach (Match m in reviews)
            {
                // get unique content of single review
                var review = m.Value.Trim();

                // A missing rating or vote count becomes 0. A failed TryParse also leaves its out
                // variable at 0, so the helpful count and the sample count always hold the same
                // number. Only the part of created before T is parsed, with Polish culture rules,
                // so the time of day is dropped.
                var productReview = new ProductReview
                    {
                        ProductId = plpId,
                        ReviewDetailLink = url,
                        ProductReviewType = ProductReviewTypes.IsInternetWeb,
                        SellerId = seller.RetailerID,
                        ReviewRatingPointsPossible = 5,
                        UniqueReviewId = m.Groups["id"].Value,
                        ReviewRatingPoints = decimal.TryParse(Regex.Match(review,
                                                                          @"""rating"":(?<result>\d+),",
                                                                          RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out decimal score)
                                                 ? score
                                                 : 0,
                        ReviewTitle =
                            Regex.Match(review, @"""title"":""(?<result>[^""]+)"",",
                                        RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                        ReviewBodyHtml =
                            parseManager.CleanRemoveHtmlTags(
                                                             Regex.Match(review, @"""content"":""(?<result>[^""]+)"",",
                                                                         RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value),
                        ReviewDate =
                            DateTime.Parse(Regex.Match(review, @"""created"":""(?<result>[^T]+)T",
                                                       RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                                           new CultureInfo("pl-PL")),
                        ReviewerName =
                            Regex.Match(review, @"""nickname"":""(?<result>[^""]+)""",
                                        RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                        UsersFoundReviewHelpfulCount =
                            int.TryParse(
                                         Regex.Match(review, @"""votes"":(?<result>\d+),",
                                                     RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out int result2)
                                ? result2
                                : 0,
                        UsersFoundReviewHelpfulSampleCount = result2
                    };

                // The link set in the initializer is replaced with a per-review URL built from the
                // product segment and the review id.
                productReview.ReviewDetailLink =
                    $"https://www.emag.pl/product-feedback/{uniquePartOfUrl}/review/{productReview.UniqueReviewId}";
                if (_productReviews.All(x => x.UniqueReviewId != productReview.UniqueReviewId))
                {
                    _productReviews.Add(productReview);
                }
            }

            return _productReviews;
        }
    }
}
