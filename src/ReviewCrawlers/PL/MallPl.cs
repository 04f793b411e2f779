/*
 * Scrapes reviews from HTML review panels, each running from a panel-review__content div to the
 * closing article and div, with ratings out of 5. The reviewer name and the header date build the
 * unique id. The panel also supplies the body paragraph and an Ocena rating. Reviews are added to
 * the inherited _productReviews list only when that id is new.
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
    class MallPl : AbstractReviewCrawler
    {
        public MallPl(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
        {
        }

        public override List<ProductReview> Parse()
        {
            // retrieve reviews
            MatchCollection reviews = Regex.Matches(webData,
                                                    @"<div class=""panel-review__content"">.+?</article>\s*</div>",
                                                    RegexOptions.IgnoreCase | RegexOptions.Singleline);

            foreach (Match m in reviews)
            {
                // get unique content of single review
                var review = m.Value;
                // The name comes from the review-user list item and is used as both title and
                // reviewer name.
                var reviewerName =
                    Regex.Match(review, @"<li class=""review-user"">(?<result>[^<]+)</li>",
                                RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim(); 
                // The date is the last list item before the header closes, passed through
                // parseManager.RemoveKnownWhiteSpaces before it reaches the exact parse.
                var date =
                    parseManager.RemoveKnownWhiteSpaces(
                        Regex.Match(review, @"</li>\s*<li>(?<result>[^<]+)</li>\s*</ul>\s*</header>", 
                            RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value);
                // ParseExact needs two-digit day and month and a four-digit year separated by
                // dots, and throws on anything else, ending the whole Parse call. A rating without
                // an Ocena number becomes 0. The id drops the dots and spaces, so name and date
                // run together as letters and digits.
                var productReview = new ProductReview
                {
                    SellerId = seller.RetailerID,
                    UniqueReviewId = Regex.Replace($"{reviewerName}{date}", @"[\W\s]+", ""),
                    ReviewTitle = reviewerName,
                    ReviewBodyHtml =
                        Regex.Match(review, @"<p class=""con-emphasize mb-0"">(?<result>[^<]+)</p>",
                                    RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewDate = DateTime.ParseExact(date, @"dd.MM.yyyy", CultureInfo.InvariantCulture),
                    ReviewerName = reviewerName,
                    ReviewRatingPoints =
                        decimal.TryParse(Regex.Match(review,
                                                          @"<span class=""con-reader"">Ocena: (?<result>\d+)</span>",
                                                          RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out decimal points)
                            ? points
                            : 0,
                    ProductId = plpId,
                    ReviewRatingPointsPossible = 5,
                    ReviewDetailLink = url,
                    ProductReviewType = ProductReviewTypes.IsInternetWeb
                };
                if (_productReviews.All(x => x.UniqueReviewId != productReview.UniqueReviewId))
                {
                    _productReviews.Add(productReview);
                }
            }

            return _productReviews;
        }
    }
}
