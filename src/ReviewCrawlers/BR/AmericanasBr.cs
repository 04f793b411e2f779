/*
 * Extracts customer reviews for one product from a page that embeds its reviews as JSON-like
 * objects, using regular expressions rather than a JSON parser. The constructor only passes the
 * page text, seller, URL and product id to AbstractReviewCrawler. Parse cuts the text into one
 * slice per review and reads each field from that slice. It appends new reviews to the inherited
 * _productReviews list and returns that list.
 */
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace WeldeMex.WelleRix.ReviewCrawlers.BR
{
    internal class AmericanasBr : AbstractReviewCrawler
    {
        public AmericanasBr(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
        {
        }

        public override List<ProductReview> Parse()
        {
            // Each match runs from an object that starts with Id and CID keys up to the first
            // ContextDataValues key after it. The lazy .+? with Singleline keeps a slice to one
            // review even across line breaks, so every field pattern below searches only inside
            // it.
            foreach (var groups in Regex.Matches(webData, @"{""Id"":""[^""]+"",""CID"":.+?ContextDataValues"":", RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                string matchit = groups.ToString().Trim();

                // A field missing from the slice becomes an empty string, and a missing number
                // becomes 0. SubmissionTime is read only up to its T, so DateTime.Parse gets just
                // the date part under the current culture. A slice without SubmissionTime makes
                // that call throw. The sample count adds positive and negative feedback: 7
                // positive and 2 negative give 7 helpful out of 9. With no negative count, the
                // sample count equals the positive count.
                ProductReview pr = new ProductReview
                {
                    SellerId = seller.RetailerID,
                    UniqueReviewId = Regex.Match(matchit, @"""CID"":""(?<result>[^""]+)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewTitle = Regex.Match(matchit, @"""Title"":""(?<result>(?:[^""\\]|\\.)+)""", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim(),
                    ReviewBodyHtml = Regex.Match(matchit, @"""ReviewText"":""(?<result>(?:[^""\\]|\\.)+)""", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewDate = DateTime.Parse(Regex.Match(matchit, @"""SubmissionTime"":""(?<result>[^T]+)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value),
                    ReviewerName = Regex.Match(matchit, @"""UserNickname"":""(?<result>[^""]+)""", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim(),
                    UsersFoundReviewHelpfulCount = int.TryParse(Regex.Match(matchit, @"TotalPositiveFeedbackCount"":(?<result>\d+)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out int count) ? count : 0,
                    UsersFoundReviewHelpfulSampleCount = int.TryParse(Regex.Match(matchit, @"TotalNegativeFeedbackCount"":(?<result>\d+)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out int total_count) ? count + total_count : count,
                    ReviewRatingPoints = decimal.TryParse(Regex.Match(matchit, @"""Rating"":(?<result>[\d\.]+)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out decimal rating_points) ? rating_points : 0,
                    ProductId = plpId,
                    ReviewRatingPointsPossible = 5,
                    ReviewDetailLink = url,
                    ProductReviewType = ProductReviewTypes.CustomerReview
                };

                // ReviewFound in the base class checks the review against the list, and a review
                // is added only when it is not reported as found.
                if (!ReviewFound(pr, _productReviews))
                {
                    _productReviews.Add(pr);
                }
            }

            // The returned list is the inherited _productReviews field that the loop appended to.
            return _productReviews;
        }
    }
}
