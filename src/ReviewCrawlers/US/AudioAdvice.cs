/*
 * Extracts reviews from product-page HTML. Each block runs from the text "Quality" to the next
 * </time>, is cleaned, and is then read by regex for body, date, author, title and a percentage
 * rating. Each review gets an id made from reviewer and date. It is added to the inherited
 * _productReviews list unless ReviewFound reports a match, and the list is returned.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using AngleSharp;

namespace WeldeMex.WelleRix.ReviewCrawlers.US
{
    internal class AudioAdvice : AbstractReviewCrawler
    {
        public AudioAdvice(string webData, WeldeMex.WelleRix.Types.Retailer seller, string url, int plpId)
            : base(webData, seller, url, plpId)
        { }

        public override List<WeldeMex.PSCommonLib.Types.ProductReview> Parse()
        {
            // With IgnoreCase, any "quality" in the page can open a block, and the block ends at
            // the first closing time tag after it.
            foreach (Match m in Regex.Matches(webData, "Quality.+?</time>",
                RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                // The body pattern runs without Singleline, so its . stops at a newline. Removing
                // \r\n and <br /> before unescaping lets it reach the closing div. Lone \n
                // characters are left in place.
                string block = Regex.Unescape(m.Value.Trim().Replace("<br />", "").Replace("\r\n", string.Empty));

                PSCommonLib.Types.ProductReview review = new PSCommonLib.Types.ProductReview()
                {
                    SellerId = seller.RetailerID,
                    ProductId = plpId,
                    ProductReviewType = PSCommonLib.Types.ProductReviewTypes.Site,
                    ReviewDetailLink = url,
                    ReviewRatingPointsPossible = 5,
                    ReviewBodyHtml = Regex.Match(block, "review-content\" itemprop=\"description\">(?<result>.+?)</div>")
                        .Groups["result"].Value.Trim().Replace("&#039;", "'"),
                    ReviewDate = DateTime.Parse(Regex.Match(block, "datePublished\" datetime=\".+?\">(?<result>[^<]+)</time")
                        .Groups["result"].Value),
                    ReviewerName = Regex.Match(block, "itemprop=\"author\">(?<result>[^<]+)<")
                        .Groups["result"].Value.Trim(),
                    ReviewTitle = Regex.Match(block, "review-title\" itemprop=\"name\">(?<result>[^<]+)<",
                    RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewRatingPoints = decimal.TryParse(Regex.Match(m.Value, "ratingValue.+?ratingValue\">(?<result>[^%]+)%<",
                    RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out decimal reviewPoints)
                    ? reviewPoints / 20
                    : 0
                };

                // Two reviews by the same author on the same date share this id, so only the first
                // is kept.
                review.UniqueReviewId = $"{review.ReviewerName} - {review.ReviewDate}";

                if (!ReviewFound(review, this._productReviews))
                {
                    this._productReviews.Add(review);
                }
            }

            return _productReviews;
        }
    }
}
