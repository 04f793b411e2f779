/*
 * Locates each review object in embedded JSON by its "id" and "topicType":"review" prefix. Rating,
 * id, title, author, text and submission time are read with patterns, and badge names are
 * collected as tags. Each review is marked as a merchant review and appended to _productReviews
 * unless its id is already present.
 */
using Newtonsoft.Json;
using WeldeMex.PSCommonLib.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace WeldeMex.WelleRix.ReviewCrawlers.US
{
    internal class BestBuy : AbstractReviewCrawler
    {
        public BestBuy(string webData, WeldeMex.WelleRix.Types.Retailer seller, string url, int plpId) : base(webData, seller, url, plpId) { }

        public override System.Collections.Generic.List<ProductReview> Parse()
        {
            // A match ends at the photos array, which may be empty, then runs through at least one
            // character that is not ] and stops at the next ]. That boundary keeps each slice to
            // one review.
            foreach (Match reviewMatch in Regex.Matches(webData, @"\{""id"":""[\w-]+"",""topicType"":""review"",.+?""photos"":\[([^\]]+)?\][^\]]+\]", RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                List<string> reviewTags = new List<string>();

                // Tags are gathered first so the list can go straight into the initializer. A
                // review without badges gets an empty list, not null.
                AddReviewTags(reviewMatch.Value, ref reviewTags);

                // decimal.Parse throws FormatException when no rating is found, and
                // Convert.ToDateTime does the same when submissionTime is missing; either one ends
                // the parse. The title pattern skips over backslash escapes, so escaped quotes
                // stay inside it.
                ProductReview productReview = new ProductReview
                {
                    SellerId = seller.RetailerID,
                    ProductId = plpId,
                    ReviewDetailLink = url,
                    ProductReviewType = ProductReviewTypes.Merchant,
                    ReviewRatingPointsPossible = 5M,
                    ReviewRatingPoints = decimal.Parse(Regex.Match(reviewMatch.Value, @"""rating"":(?<result>\d+),", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim()),
                    UniqueReviewId = Regex.Match(reviewMatch.Value, @"""id"":""(?<result>[^""]+)""", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim(),
                    ReviewTitle = Regex.Match(reviewMatch.Value, @"""title"":""(?<result>(?:[^""\\]|\\.)+)"",", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim(),
                    ReviewerName = Regex.Match(reviewMatch.Value, @"""author"":""(?<result>[^""]+)"",", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewBodyHtml = Regex.Match(reviewMatch.Value, @"""text"":""(?<result>.+?)"",", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewDate = Convert.ToDateTime(Regex.Match(reviewMatch.Value, @"""submissionTime"":""(?<result>[^""]+)"",", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value),
                    ReviewTag = reviewTags
                };

                if (_productReviews.All(x => x.UniqueReviewId != productReview.UniqueReviewId))
                {
                    _productReviews.Add(productReview);
                }
            }

            return _productReviews;
        }

        /// <summary>
        /// Adds every non-blank badgeName found in the review slice, in the order found. Repeated
        /// names are kept.
        /// </summary>
        private void AddReviewTags(string reviewContent, ref List<string> reviewTags)
        {
            foreach (Match tagsMatch in Regex.Matches(reviewContent, @"""badgeName"":""(?<result>[^""]+)""", RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                string tag = tagsMatch.Groups["result"].Value.Replace(@"\u00ae", "");

                if (!string.IsNullOrWhiteSpace(tag))
                {
                    reviewTags.Add(tag.Trim());
                }
            }
        }

        public class BestBuyReview
        {
            public DateTime submissionTime { get; set; }
            public decimal rating { get; set; }
            public int positiveFeedbackCount { get; set; }
            public int negativeFeedbackCount { get; set; }
            public string id { get; set; }
            public string title { get; set; }
            public string text { get; set; }
            public string author { get; set; }
        }
    }
}
