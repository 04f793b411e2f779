/*
 * Reads reviews from JSON-style data in the page. Each run from "ugc_id" to the next
 * "helpful_score" is one review. Regexes pull its id, body, timestamp, nickname, rating and
 * headline. Reviews are added to the inherited _productReviews list unless ReviewFound reports a
 * match, and the list is returned.
 */
using WeldeMex.WelleRix;
using System;
using System.Collections.Generic;

using System.Text.RegularExpressions;

namespace WeldeMex.WelleRix.ReviewCrawlers.US
{
    class QantasStoreAu : AbstractReviewCrawler
    {

        public QantasStoreAu(string webData, WeldeMex.WelleRix.Types.Retailer seller, string url, int plpId)
            : base(webData, seller, url, plpId) { }


        public override List<WeldeMex.PSCommonLib.Types.ProductReview> Parse()
        {
            foreach (Match m in Regex.Matches(webData, "ugc_id.+?helpful_score",
                RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                string jsonBlock = m.Value;

                // The date comes from updated_date in epoch milliseconds, and long.Parse throws
                // when it is missing. The \\\" in these patterns is a regex-escaped quote and
                // matches a plain quote character.
                DateTimeOffset dateTimeOffset = DateTimeOffset.FromUnixTimeMilliseconds(long.Parse(
                    Regex.Match(jsonBlock, "updated_date\\\":(?<result>[^,]+),").Groups["result"].Value));

                PSCommonLib.Types.ProductReview review = new PSCommonLib.Types.ProductReview()
                {
                    SellerId = seller.RetailerID,
                    ProductId = plpId,
                    ProductReviewType = PSCommonLib.Types.ProductReviewTypes.Site,
                    ReviewDetailLink = url,
                    ReviewRatingPointsPossible = 5,
                    UniqueReviewId = Regex.Match(jsonBlock, "\"review_id\\\":(?<result>[^,]+),")
                        .Groups["result"].Value.Trim(),
                    ReviewBodyHtml = Regex.Match(jsonBlock, "\"comments\\\":\"(?<result>[^\"]+)\"")
                        .Groups["result"].Value.Trim(),                    
                    ReviewDate = dateTimeOffset.DateTime,
                    ReviewerName = Regex.Match(jsonBlock, "\"nickname\\\":\"(?<result>[^\"]+)\"")
                        .Groups["result"].Value.Trim(),
                    ReviewRatingPoints = decimal.Parse(Regex.Match(jsonBlock, "\"rating\\\":(?<result>[^,]+),").Groups["result"].Value), 
                    ReviewTitle = Regex.Match(jsonBlock, "\"headline\\\":\"(?<result>[^\"]+)\"")
                        .Groups["result"].Value.Trim()
                };

                if (!ReviewFound(review, this._productReviews))
                {
                    this._productReviews.Add(review);
                }
            }

            return _productReviews;
        }
    }
}
