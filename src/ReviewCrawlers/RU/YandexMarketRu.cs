/*
 * Reads seller reviews from JSON-like page state in which each review object has an entity value
 * of review and ends after a userUid field. Votes, a Unix creation timestamp, the grade and the
 * comment are taken with regexes. The timestamp is turned into a date by the base class helper.
 * Reviews are deduplicated by their numeric id against _productReviews, and that list is returned.
 */
using WeldeMex.PSCommonLib.Types;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using WeldeMex.WelleRix.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.RU
{
    class YandexMarketRu : AbstractReviewCrawler
    {
        public YandexMarketRu(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
        {
        }

        public override List<ProductReview> Parse()
        {
            // A block runs from an entity review marker to the first closing brace after userUid.
            MatchCollection mc = Regex.Matches(webData, @"""entity"":""review"".+?""userUid"":.+?}",
                RegexOptions.IgnoreCase | RegexOptions.Singleline);

            foreach (Match m in mc)
            {
                string rawValue = m.Value.Trim();
                // The agree count needs a comma after it. If it is missing, the count stays 0.
                if (int.TryParse(Regex.Match(rawValue, @"""agree"":(?<result>\d+),",
                        RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    out int userFoundReviewHelpful))
                    ;

                // This is true only when a reject count is present, and then rejects join the
                // sample size.
                bool notHelpfulFound = int.TryParse(Regex.Match(rawValue, @"""reject"":(?<result>\d+),",
                        RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    out int userFoundReviewNotHelpful);

                double createdDate = Convert.ToDouble(Regex.Match(rawValue,
                    @"""created"":(?<result>\d+),", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"]
                    .Value);

                // Only a whole-number grade followed by a comma parses. Otherwise the rating stays
                // 0.
                if (decimal.TryParse(Regex.Match(rawValue, @"""averageGrade"":(?<result>\d+),",
                        RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    out decimal reviewRatingPoints))
                    ;

                // The title is the same numeric id as the key. The comment capture stops at the
                // first comma after the key, leaving out one closing quote if there is one. The
                // reviewer name is the raw userUid text up to the brace, quotes included if
                // present. Example sample size: agree 3 and reject 1 give 4.
                ProductReview productReview = new ProductReview()
                {
                    SellerId = seller.RetailerID,
                    UniqueReviewId = Regex.Match(rawValue, @"""id"":""(?<result>\d+)""",
                        RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewTitle = Regex.Match(rawValue, @"""id"":""(?<result>\d+)""",
                        RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewBodyHtml = Regex.Match(rawValue, @"""comment"":(""|\s*)(?<result>.+?)(""|\s*),",
                        RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewDate = AbstractReviewCrawler.UnixTimeStampToDateTime(createdDate, true),
                    ReviewerName = Regex.Match(rawValue, @"""userUid"":(?<result>.+?)}",
                        RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    UsersFoundReviewHelpfulCount = userFoundReviewHelpful,
                    UsersFoundReviewHelpfulSampleCount = notHelpfulFound
                        ? userFoundReviewHelpful + userFoundReviewNotHelpful
                        : userFoundReviewHelpful,
                    ReviewRatingPoints = reviewRatingPoints,
                    ProductId = plpId,
                    ReviewRatingPointsPossible = 5,
                    ReviewDetailLink = url,
                    ProductReviewType = ProductReviewTypes.Seller
                };

                // If several blocks share an id, only the first is kept.
                if (_productReviews.TrueForAll(x => x.UniqueReviewId != productReview.UniqueReviewId))
                {
                    _productReviews.Add(productReview);
                }
            }

            return _productReviews;
        }
    }
}
