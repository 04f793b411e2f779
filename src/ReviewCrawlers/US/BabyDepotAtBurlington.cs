/*
 * Scans embedded JSON-like text for review objects and reads fields from each slice with per-field
 * patterns rather than a JSON parser. Each slice starts at an "Id" with digits followed directly
 * by "CID" and ends at the next "RatingRange" value. Reviews carry the retailer id, product id and
 * page url. A review is added to _productReviews only when no earlier one has the same id.
 */
using WeldeMex.PSCommonLib.Types;
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace WeldeMex.WelleRix.ReviewCrawlers.US
{
    internal class BabyDepotAtBurlington : AbstractReviewCrawler
    {
        public BabyDepotAtBurlington(string webData, WeldeMex.WelleRix.Types.Retailer seller, string url, int plpId) : base(webData, seller, url, plpId) { }

        public override System.Collections.Generic.List<ProductReview> Parse()
        {
            // The match is non-greedy, so each slice stops at the first "RatingRange" key after
            // its start. That keeps one review's fields from running into the next review.
            foreach (Match itemInfoInfo in Regex.Matches(webData, @"(?<result>""Id"":""\d+"",""CID"".+?""RatingRange"":\w+)", RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                // The title and body patterns skip over backslash escapes, so an escaped quote
                // such as \" stays inside the value, still in its escaped form. For SubmissionTime
                // only the text before the first T is captured, which drops the time and offset
                // before Convert.ToDateTime; that call throws if the text is empty.
                ProductReview productReview = new ProductReview
                {
                    ProductId = plpId,
                    SellerId = seller.RetailerID,
                    UniqueReviewId = Regex.Match(itemInfoInfo.Value, @"""Id"":""(?<result>[^""]+)""", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewTitle = Regex.Match(itemInfoInfo.Value, @"""Title"":""(?<result>(?:[^""\\]|\\.)+)""", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewBodyHtml = Regex.Match(itemInfoInfo.Value, @"""ReviewText"":""(?<result>(?:[^""\\]|\\.)+)""", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewDate = Convert.ToDateTime(Regex.Match(itemInfoInfo.Value, @"""SubmissionTime"":""(?<result>[^T]+)[^""]+""", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value),
                    ReviewerName = Regex.Match(itemInfoInfo.Value, @"""UserNickname"":""(?<result>[^""]+)""", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewRatingPointsPossible = 5M,
                    ReviewDetailLink = url,
                };

                decimal reviewRatingPoints;
                // Only a single digit followed directly by a comma is read here, so a value such
                // as 4.5 does not match this pattern.
                if (decimal.TryParse(Regex.Match(itemInfoInfo.Value, @"""Rating"":(?<result>\d{1}),", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out reviewRatingPoints))
                {
                    productReview.ReviewRatingPoints = reviewRatingPoints;
                }

                int usersFoundHelpfulCount;
                // The count must be followed by a comma. That holds when it is not the last key of
                // its object.
                if (int.TryParse(Regex.Match(itemInfoInfo.Value, @"""TotalPositiveFeedbackCount"":(?<result>\d+),", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out usersFoundHelpfulCount))
                {
                    productReview.UsersFoundReviewHelpfulCount = usersFoundHelpfulCount;
                }

                if (_productReviews.All(x => x.UniqueReviewId != productReview.UniqueReviewId))
                {
                    _productReviews.Add(productReview);
                }
            }

            return _productReviews;
        }
    }
}
