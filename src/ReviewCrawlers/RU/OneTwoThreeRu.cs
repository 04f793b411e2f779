/*
 * Extracts seller reviews from HTML in which each review sits between a Header comment and a Right
 * aside comment. Besides the rating, title, body, date and author, it reads like and dislike
 * counters to fill the helpfulness counts. The body has its tags removed through parseManager
 * before it is stored. Reviews whose id is already in _productReviews are skipped, and that list
 * is returned.
 */
using WeldeMex.PSCommonLib.Types;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using WeldeMex.WelleRix.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.RU
{
    class OneTwoThreeRu : AbstractReviewCrawler
    {
        public OneTwoThreeRu(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
        {
        }

        public override List<ProductReview> Parse()
        {
            // The lazy match ends each block at the first Right aside comment after its Header
            // comment.
            MatchCollection mc = Regex.Matches(webData,
                @"<!-- Header -->.+?<!-- Right aside -->",
                RegexOptions.IgnoreCase | RegexOptions.Singleline);

            foreach (Match m in mc)
            {
                string rawValue = m.Value.Trim();

                // If the like counter is missing, the helpful count stays 0; the if has an empty
                // body.
                if (int.TryParse(Regex.Match(rawValue,
                        @"data-sp-vote-like-counter=""(?<result>\d+)""",
                        RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    out int usersFoundReviewHelpfulCount))
                    ;

                // The flag records whether a dislike counter was found, and so decides how the
                // sample size is computed below.
                bool notHelpfulFound = int.TryParse(Regex.Match(rawValue,
                        @"data-sp-vote-dislike-counter=""(?<result>\d+)""",
                        RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    out int usersFoundReviewNotHelpfulCount);

                // The rating pattern accepts digits and dots, and TryParse reads them with the
                // current culture. If parsing fails, the rating stays 0.
                if (decimal.TryParse(Regex.Match(rawValue,
                        @"<meta itemprop=""ratingValue"" content=""(?<result>[\d\.]+)"">",
                        RegexOptions.IgnoreCase |
                        RegexOptions.Singleline).Groups["result"].Value,
                    out decimal reviewRatingPoints))
                    ;

                // The title is the first title attribute that ends with ">. The sample size adds
                // the dislikes only when a dislike counter was found: 7 likes and 2 dislikes give
                // 9, and 7 likes with no dislike counter give 7. A missing datePublished makes
                // DateTime.Parse throw even with ru-RU rules.
                ProductReview productReview = new ProductReview()
                {
                    SellerId = seller.RetailerID,
                    UniqueReviewId = Regex.Match(rawValue,
                        @"data-sp-vote data-sp-review-id=""(?<result>[^""]+)"">",
                        RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewTitle = Regex.Match(rawValue,
                            @"title=""(?<result>[^""]+)"">",
                            RegexOptions.IgnoreCase | RegexOptions.Singleline)
                        .Groups["result"].Value.Trim(),
                    ReviewBodyHtml = parseManager.CleanRemoveHtmlTags(Regex.Match(rawValue,
                            @"<div class=""sp-review-body-content sp-review-text-content"">(?<result>.+?)</div>",
                            RegexOptions.IgnoreCase | RegexOptions.Singleline)
                        .Groups["result"].Value.Trim()),
                    ReviewDate = DateTime.Parse(Regex.Match(rawValue,
                            @"<meta itemprop=""datePublished"" content=""(?<result>[^""]+)"">",
                            RegexOptions.IgnoreCase | RegexOptions.Singleline)
                        .Groups["result"].Value, new CultureInfo("ru-RU")),
                    ReviewerName = Regex.Match(rawValue,
                        @"""author"">(?<result>[^<]+)</div>",
                        RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,

                    UsersFoundReviewHelpfulCount = usersFoundReviewHelpfulCount,
                    UsersFoundReviewHelpfulSampleCount = notHelpfulFound
                        ? usersFoundReviewHelpfulCount + usersFoundReviewNotHelpfulCount
                        : usersFoundReviewHelpfulCount,
                    ReviewRatingPoints = reviewRatingPoints,
                    ProductId = plpId,
                    ReviewRatingPointsPossible = 5,
                    ReviewDetailLink = url,
                    ProductReviewType = ProductReviewTypes.Seller
                };

                // Reviews with no vote review id share the empty string, so only the first of them
                // is added.
                if (_productReviews.TrueForAll(x => x.UniqueReviewId != productReview.UniqueReviewId))
                {
                    _productReviews.Add(productReview);
                }
            }

            return _productReviews;
        }
    }
}
