/*
 * Reads seller reviews from HTML in which each review block starts at a data-review-id attribute.
 * Most fields come from itemprop meta values, and the like and dislike numbers come from the
 * voting widget. Dislikes are added into the sample size only when their counter is present.
 * Reviews are deduplicated by the data-review-id value against _productReviews, and that list is
 * returned.
 */
using WeldeMex.PSCommonLib.Types;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using WeldeMex.WelleRix.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.RU
{
    class PozitronicaRu : AbstractReviewCrawler
    {
        public PozitronicaRu(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
        {
        }

        public override List<ProductReview> Parse()
        {
            // Each block runs from data-review-id to the next initialHeight, which bounds the
            // regexes below to one review.
            MatchCollection mc = Regex.Matches(webData,
                @"data-review-id="".+?initialHeight", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            foreach (Match m in mc)
            {
                string rawValue = m.Value.Trim();

                // The like count needs the plus widget markup exactly as written, with no
                // whitespace between the tags. Otherwise the count stays 0.
                if (int.TryParse(Regex.Match(rawValue,
                        @"<div class=""n-review-voting__plus""><span class=""image""></span><span class=""n-review-voting__num"">(?<result>\d+)",
                        RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    out int usersFoundReviewHelpfulCount))
                    ;

                // This is true only when the minus widget's number is found, and it decides
                // whether dislikes join the sample size.
                bool notHelpfulFound = int.TryParse(Regex.Match(rawValue,
                        @"<div class=""n-review-voting__minus""><span class=""image""></span><span class=""n-review-voting__num"">(?<result>\d+)",
                        RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    out int usersFoundReviewNotHelpfulCount);

                // Only an integer rating directly followed by "/> parses. Otherwise the rating
                // stays 0.
                if (decimal.TryParse(Regex.Match(rawValue,
                        @"itemprop=""ratingValue"" content=""(?<result>\d+)""/>",
                        RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    out decimal reviewRatingPoints))
                    ;

                // The title and reviewer name both come from the author meta, so they are the
                // same. The description ends at its first double quote. The datePublished text is
                // parsed with ru-RU rules, and DateTime.Parse throws if it is missing. Example: 5
                // likes and 1 dislike give a sample size of 6.
                ProductReview productReview = new ProductReview()
                {
                    SellerId = seller.RetailerID,
                    UniqueReviewId = Regex.Match(rawValue, @"data-review-id=""(?<result>[^""]+)""",
                        RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewTitle = Regex.Match(rawValue, @"<meta itemprop=""author"" content=""(?<result>[^""]+)""",
                        RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewBodyHtml = Regex.Match(rawValue, @"itemprop=""description"" content=""(?<result>.+?)""",
                        RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewDate = DateTime.Parse(
                        Regex.Match(rawValue, @"itemprop=""datePublished"" content=""(?<result>[^""]+)""",
                            RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                        new CultureInfo("ru-RU")),
                    ReviewerName = Regex.Match(rawValue, @"<meta itemprop=""author"" content=""(?<result>[^""]+)""",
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

                // The first review seen with a given id is kept.
                if (_productReviews.TrueForAll(x => x.UniqueReviewId != productReview.UniqueReviewId))
                {
                    _productReviews.Add(productReview);
                }
            }

            return _productReviews;
        }
    }
}
