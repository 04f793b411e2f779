/*
 * Extracts reviews from a page that carries review data as escaped JSON. The data is unescaped and
 * split into blocks, each running from a ugc_id/legacy_id pair to the next "helpful_score". Each
 * block's fields are read by regex into a ProductReview. A review joins the inherited
 * _productReviews list only when no entry there already has its review_id, and the list is
 * returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace WeldeMex.WelleRix.ReviewCrawlers.US
{
    class AceHardware : AbstractReviewCrawler
    {

        public AceHardware(string webData, WeldeMex.WelleRix.Types.Retailer seller, string url, int plpId)
            : base(webData, seller, url, plpId)
        { }


        public override List<WeldeMex.PSCommonLib.Types.ProductReview> Parse()
        {
            // Matching runs on an unescaped copy, so webData itself keeps its original text.
            foreach (Match m in Regex.Matches(Regex.Unescape(webData), "ugc_id\":\\d+,\"legacy_id\":\\d+,.+?\"helpful_score\"",
                RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                // created_date holds epoch milliseconds. When it can't be read, TryParse leaves
                // date at 0 and the review gets the Unix epoch.
                long.TryParse(
                    Regex.Match(m.Value, "\"created_date\":(?<result>.+?),\"updated_date\":",
                    RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out long date);

                // LocalDateTime converts from UTC to the time zone of the machine running the
                // crawler, so the same review can get different ReviewDate values on different
                // hosts.
                DateTime dateTime = DateTimeOffset.FromUnixTimeMilliseconds(date).LocalDateTime;


                PSCommonLib.Types.ProductReview review = new PSCommonLib.Types.ProductReview()
                {
                    ProductId = plpId,
                    SellerId = seller.RetailerID,
                    ReviewRatingPointsPossible = 5,
                    ReviewDetailLink = url,
                    UniqueReviewId = Regex.Match(m.Value, "\"review_id\":(?<result>\\d+),\"internal_review_id\"",
                    RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewTitle = Regex.Match(m.Value, "\"headline\":\"(?<result>.+?)\"",
                    RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim(),
                    ReviewBodyHtml = Regex.Match(m.Value, "\"comments\":\"(?<result>.+?)\",\"headline\":",
                   RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewDate = dateTime,
                    ReviewerName = Regex.Match(m.Value, "\"nickname\":\"(?<result>.+?)\",\"properties\":",
                    RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewRatingPoints = decimal.TryParse(
                    Regex.Match(m.Value, "\"rating\":(?<result>\\d+),\"helpful_score\"",
                    RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out decimal ratingPoint)
                    ? ratingPoint
                    : 0,
                    UsersFoundReviewHelpfulCount = int.TryParse(
                    Regex.Match(m.Value, "\"helpful_votes\":(?<result>\\d+),",
                    RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out int helpfulCount)
                    ? helpfulCount
                    : 0
                };


                // All returns true on an empty list, so the first review of a fresh list is added.
                if (this._productReviews.All(x => x.UniqueReviewId != review.UniqueReviewId))
                {
                    this._productReviews.Add(review);
                }
            }

            return _productReviews;
        }
    }
}
