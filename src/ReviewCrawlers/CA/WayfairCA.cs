/*
 * Finds review objects embedded as JSON-like text, each from a reviewId field through the
 * productUrl field and its closing brace. Each object is HTML-decoded, and id, date, headline,
 * comments, reviewer and location go into a verified ProductReview. The star count is halved, and
 * the count of users who found the review helpful is recorded. Only the first review per id joins
 * the inherited _productReviews list, which is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using Newtonsoft.Json;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.CA
{
    class WayfairCA : AbstractReviewCrawler
    {
        public WayfairCA(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
        {
        }

        public override List<ProductReview> Parse()
        {
            // Since [^\}]+ cannot cross a closing brace, an object that nests braces before
            // productUrl does not match and is passed over.
            foreach (Match reviewMatches in Regex.Matches(webData, "\\{\\s*\"reviewId\":[^,]+,[^\\}]+\"productUrl\":\\s*\"[^\"]*\"\\s*\\}", RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                // Entities are decoded before matching so the patterns see literal quotes.
                string review = HttpUtility.HtmlDecode(reviewMatches.Value);
                
                // The id is the raw text before the first comma, quotes included if it is a
                // string. Regex.Unescape turns escapes in the date, such as \/, back into plain
                // characters before Convert.ToDateTime, which throws on an empty date. The
                // headline is decoded a second time, and the comments pattern accepts
                // backslash-escaped characters.
                var productReview = new ProductReview
                {
                    UniqueReviewId = Regex
                                     .Match(review, "\"reviewId\":(?<result>[^,]+),", RegexOptions.IgnoreCase | RegexOptions.Singleline)
                                     .Groups["result"].Value,
                    ReviewDate =
                        Convert
                            .ToDateTime(Regex.Unescape(Regex
                                                       .Match(review, "\"date\":\"(?<result>[^\"]+)\"",
                                                              RegexOptions.IgnoreCase | RegexOptions.Singleline)
                                                       .Groups["result"].Value)),
                    ReviewTitle      = HttpUtility.HtmlDecode(Regex.Match(review, "\"headline\":\"(?<result>[^\"]+)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value),
                    ReviewBodyHtml   = Regex.Match(review, "\"productComments\":\"(?<result>(?:[^\"\\\\]|\\\\.)+)\",", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ProductId  = plpId,
                    ReviewRatingPointsPossible = 5,
                    ReviewerName     = Regex.Match(review, "\"reviewerName\":\"(?<result>[^\"]+)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewerLocation = Regex.Match(review, "\"reviewerLocation\":\"(?<result>[^\"]+)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    SellerId         = seller.RetailerID,
                    ProductReviewType = ProductReviewTypes.Verified,
                    ReviewDetailLink = url
                };

                decimal ratingPoints;

                // If the ratingStars field is missing or does not parse, TryParse leaves
                // ratingPoints at zero.
                decimal.TryParse(Regex
                                 .Match(review, "\"ratingStars\":(?<result>\\d+),", RegexOptions.IgnoreCase | RegexOptions.Singleline)
                                 .Groups["result"].Value, out ratingPoints);

                // Example: ratingStars 9 gives 4.5 out of 5.
                productReview.ReviewRatingPoints = ratingPoints/2; //The rating is a whole and a half star, so we need to half it.

                int helpfulOk;

                // A missing or non-numeric helpful count leaves helpfulOk at zero.
                int.TryParse(Regex
                             .Match(review, "\"reviewHelpful\":(?<result>\\d+),", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out helpfulOk);

                productReview.UsersFoundReviewHelpfulCount = helpfulOk;
                
                // The duplicate test runs after all fields are read, and only the first object per
                // id is kept.
                if (_productReviews.All(x => x.UniqueReviewId != productReview.UniqueReviewId))
                {
                    _productReviews.Add(productReview);
                }
            }

            return _productReviews;

        }
    }
}
