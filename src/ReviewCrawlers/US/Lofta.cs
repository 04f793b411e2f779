/*
 * Reads reviews from JSON-like text embedded in a retailer page and maps each review object onto a
 * ProductReview for this product and seller. Parse cuts webData into one chunk per review, runs
 * field patterns over each chunk, and appends chunks that ReviewFound does not report to the
 * inherited _productReviews list, which it returns.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Text.RegularExpressions;
using AngleSharp;
using WeldeMex.PSCommonLib.Types;
using WeldeMex.WelleRix.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.US
{
    class Lofta : AbstractReviewCrawler
    {
        public Lofta(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
        {
            
        }

        public override List<ProductReview> Parse()
        {
            // A chunk starts at "id":N,"score" and ends at the first display_name string after it,
            // so the id, score and the other fields must fall in that span.
            foreach (Match m in Regex.Matches(webData,
             @"""id"":\d+,""score"".+?""display_name"":""[^""]+""", RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                var mValue = m.Value;
                var productReview = new ProductReview
                {
                    SellerId = seller.RetailerID,
                    ProductId = plpId,
                    ProductReviewType = ProductReviewTypes.RetailWebsite,
                    ReviewDetailLink = url,
                    ReviewRatingPointsPossible = 5.0M,

                    UniqueReviewId = Regex.Match(mValue, "\"id\":(?<result>\\d+),\"score").Groups["result"].Value,
                    ReviewTitle = Regex.Match(mValue, @"""title"":""(?<result>(?:[^""\\]|\\.)+)"",").Groups["result"].Value.Trim(),
                    ReviewBodyHtml = HttpUtility.HtmlDecode(Regex.Match(mValue, @"""content"":""(?<result>.+?)"",""title""").Groups["result"].Value.Trim()),
                    ReviewDate = DateTime.Parse(Regex.Match(mValue, @"""created_at"":""(?<result>[^""]+)"",").Groups["result"].Value),
                    ReviewerName = Regex.Match(mValue, "\"display_name\":\"(?<result>[^\"]+)\"").Groups["result"].Value.Trim(),
                    ReviewRatingPoints = decimal.Parse(Regex.Match(mValue, "\"id\":\\d+,\"score\":(?<result>\\d+),").Groups["result"].Value),

                    UsersFoundReviewHelpfulCount = int.TryParse(Regex.Match(mValue, @"""votes_up"":(?<result>\d+),", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out var votesUp) 
                        ? votesUp
                        : 0,
                    UsersFoundReviewHelpfulSampleCount = int.TryParse(Regex.Match(mValue, @"""votes_down"":(?<result>\d+),", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out var votesDown)
                        ? votesUp + votesDown 
                        : votesUp
                };

                if (!ReviewFound(productReview, _productReviews))
                {
                    _productReviews.Add(productReview);
                }
            }

            return _productReviews;
        }
    }
}
