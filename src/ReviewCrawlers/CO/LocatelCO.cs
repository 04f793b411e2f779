/*
 * Pulls product reviews out of raw JSON-like page text with regular expressions rather than a JSON
 * parser. Parse finds each review object that starts at a "rate" key and reads its fields with one
 * regex per key. It fills a ProductReview using the product id, seller and url given to the
 * constructor. The review is appended to the inherited _productReviews list unless ReviewFound
 * reports it as already present.
 */
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace WeldeMex.WelleRix.ReviewCrawlers.CO
{
    internal class LocatelCO : AbstractReviewCrawler
    {
        public LocatelCO(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId) { }

        public override List<ProductReview> Parse()
        {
            // Lazy match from {"rate" to the first colon followed by digits, a quote and a closing
            // brace, so each match covers one review object whose last value is a quoted number.
            var _pattern = "{\"rate\".+?:\\d+\"}";
            var dataCollection = Regex.Matches(webData, _pattern ,RegexOptions.Singleline | RegexOptions.IgnoreCase);

            foreach (var data in dataCollection)
            {
                var current = data.ToString();

                var reviewerName = Regex.Match(current, ",\"firstname\":\"(?<result>[^\"]+)\",",RegexOptions.Singleline|RegexOptions.IgnoreCase).Groups["result"].Value;
                var reviewDate = Regex.Match(current, ",\"review_date\":\"(?<result>[^\"]+)\",",RegexOptions.Singleline|RegexOptions.IgnoreCase).Groups["result"].Value;

                int reviewPoints, helpfulCount;				

                // The title is the name and short date joined with no separator, e.g. "Ana" and
                // "2021-03-05" give "Ana3/5/2021" under an en-US culture. DateTime.Parse throws
                // FormatException when review_date is absent, because the group value is then
                // empty. Rating and helpful count fall back to 0 when absent or not an integer,
                // e.g. "4.5".
                ProductReview productReview = new ProductReview
                {
                    ProductId = plpId,
                    SellerId = seller.RetailerID,
                    ReviewDetailLink = url,
                    ProductReviewType = ProductReviewTypes.VendorStore,
                    ReviewRatingPointsPossible = 5,
                    UniqueReviewId = Regex.Match(current, ",\"id_review\":\"(?<result>[^\"]+)\",",RegexOptions.Singleline|RegexOptions.IgnoreCase).Groups["result"].Value,
                    ReviewTitle = reviewerName + DateTime.Parse(reviewDate).ToShortDateString(),
                    ReviewBodyHtml = Regex.Match(current, ",\"review\":\"(?<result>.+?)\",",RegexOptions.Singleline|RegexOptions.IgnoreCase).Groups["result"].Value,
                    ReviewDate = DateTime.Parse(reviewDate),
                    ReviewerName = reviewerName,
                    ReviewRatingPoints = (int.TryParse(Regex.Match(current, "\"rate\":\"(?<result>[^\"]+)\",",RegexOptions.Singleline|RegexOptions.IgnoreCase).Groups["result"].Value, out reviewPoints) ? reviewPoints : 0),
                    UsersFoundReviewHelpfulCount = (int.TryParse(Regex.Match(current, ",\"count_helpful_yes\":\"(?<result>[^\"]+)\",",RegexOptions.Singleline|RegexOptions.IgnoreCase).Groups["result"].Value, out helpfulCount) ? helpfulCount : 0)				
                };

                if (!ReviewFound(productReview, _productReviews))
                    _productReviews.Add(productReview);
            }

            return _productReviews;
        }
    }
}
