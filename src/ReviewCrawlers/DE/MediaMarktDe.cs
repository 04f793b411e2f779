/*
 * Extracts reviews from JSON records in the page that begin with "review_date" and end at the
 * closing brace after "total_negative_feedback_count". Each record is matched as one block and its
 * fields are read by regex. reviewer_id serves as UniqueReviewId, so only one review per reviewer
 * is kept in _productReviews.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.DE
{
    internal class MediaMarktDe : AbstractReviewCrawler
    {
        public MediaMarktDe(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId) { }

        public override List<ProductReview> Parse()
        {
            foreach (Match m in Regex.Matches(webData, "\\{\"review_date\":\"[^\"]+\".+?\"total_negative_feedback_count\":[^\\}]+\\}", RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                string data = m.Value.Trim();
                int positiveCnt;
                int negativeCnt;
                decimal rating;
                // Initializers run in order, so positiveCnt is already set by the helpful count
                // when the sample count uses it. The sample count is negative plus positive votes:
                // 7 positive and 2 negative give 7 helpful out of 9. Missing counts or a missing
                // rating become 0, but an unparseable review_date throws. A rating with a decimal
                // part does not match \d+ and also falls back to 0, and the title is found only
                // when a comma follows it.
                var review = new ProductReview()
                {
                    SellerId = this.seller.RetailerID,
                    UniqueReviewId = Regex.Match(data, "\"reviewer_id\":\"(?<result>\\d+)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewTitle = Regex.Match(data, "\"title\":\"(?<result>(?:[^\"\\\\]|\\\\.)+)\",", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewBodyHtml = Regex.Match(data, "\"text\":\"(?<result>[^\"]+)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewDate = DateTime.Parse(Regex.Match(data, "\"review_date\":\"(?<result>[^\"]+)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value),
                    ReviewerName = Regex.Match(data, "\"display_name\":\"(?<result>[^\"]+)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    UsersFoundReviewHelpfulCount = int.TryParse(Regex.Match(data, "\"total_positive_feedback_count\":(?<result>\\d+),", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out positiveCnt) ? positiveCnt : 0,
                    UsersFoundReviewHelpfulSampleCount = (int.TryParse(Regex.Match(data, "\"total_negative_feedback_count\":(?<result>\\d+)\\}", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out negativeCnt) ? negativeCnt : 0) + positiveCnt,
                    ReviewRatingPoints = decimal.TryParse(Regex.Match(data, "\"rating\":(?<result>\\d+),", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out rating) ? rating : 0.00m,
                    ProductId = this.plpId,
                    ReviewRatingPointsPossible = 5.00m,
                    ReviewDetailLink = this.url,
                    ProductReviewType = ProductReviewTypes.Seller
                };

                if (_productReviews.All(x => x.UniqueReviewId != review.UniqueReviewId))
                {
                    _productReviews.Add(review);
                }
            }

            return _productReviews;
        }
    }
}
