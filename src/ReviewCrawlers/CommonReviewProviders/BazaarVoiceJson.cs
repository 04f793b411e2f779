/*
 * Deserializes a JSON array of review records with Newtonsoft.Json after cutting that array out of
 * the page with a regex. The constructor loads seven candidate array patterns into the inherited
 * generic regex list. Parse takes the inherited generic result, lets a seller-specific pattern
 * override it for listed sellers, and maps each ReviewResult into a ProductReview. Each mapped
 * review goes through CheckParsedReviewData and is added to _productReviews only if its id is not
 * already there.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Web;
using System.Linq;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;
using Newtonsoft.Json;

namespace WeldeMex.WelleRix.ReviewCrawlers.CommonReviewProviders
{
    internal class BazaarVoiceJson : AbstractReviewCrawler
    {
        #region classes
        /// <summary>
        /// Shape of one review record. Json.NET maps JSON keys to these properties by name, and
        /// Pros and Cons are typed object so any JSON value fits.
        /// </summary>
        public class ReviewResult
        {
            public string Id { get; set; }
            public string Cid { get; set; }
            public string SourceClient { get; set; }
            public string LastModificationTime { get; set; }
            public string LastModeratedTime { get; set; }
            public string ProductId { get; set; }
            public string CampaignId { get; set; }
            public string UserLocation { get; set; }
            public string AuthorId { get; set; }
            public string ContentLocale { get; set; }
            public bool IsFeatured { get; set; }
            public int TotalCommentCount { get; set; }
            public int Rating { get; set; }
            public int TotalFeedbackCount { get; set; }
            public int TotalNegativeFeedbackCount { get; set; }
            public int TotalPositiveFeedbackCount { get; set; }
            public string ModerationStatus { get; set; }
            public string SubmissionId { get; set; }
            public string SubmissionTime { get; set; }
            public string ReviewText { get; set; }
            public string Title { get; set; }
            public string UserNickname { get; set; }
            public object Pros { get; set; }
            public object Cons { get; set; }
            public int RatingRange { get; set; }
            public bool IsSyndicated { get; set; }
            public List<string> BadgesOrder { get; set; }
        }
        #endregion

        public BazaarVoiceJson(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
        {
            // Each pattern captures a JSON array in the result group. They vary in the key name
            // ("Results" or "result"), in allowed whitespace and in what must follow the closing
            // bracket.
            _genericRegexCollection = new List<string>() { "\"Results\":(?<result>\\[.*?\\]\\}\\])",
                "\"Results\":(?<result>[^\"]+\"Id.+?),\"Includes\"",
                "\"result\"\\s*:\\s*(?<result>\\[.*?\"RatingRange\":[^\\}]+\\}\\])",
                "\"Results\"\\s*:\\s*(?<result>\\[.*?\\}\\s*\\}\\s*\\])\\s*,\\s*\"",
                "\"Results\":(?<result>\\[.*?\\}\\]),\"Limit\":",
                "\"result\"\\s*:\\s*(?<result>\\[.*?\\}\\])\\}",
                "\"Results\":(?<result>\\[\\{.*?\"\\}\\]),\"" };
        }

        public override List<ProductReview> Parse()
        {
            var jsonObject = ExecuteSellerGenericRegexes();

            var specificRegex = RetrieveSellerSpecificMatchCollectionRegex(seller.RetailerID);

            // For a listed seller, the specific pattern's result replaces the generic one even
            // when it is empty, and in that case no reviews are parsed.
            if (!String.IsNullOrWhiteSpace(specificRegex))
                jsonObject = Regex.Match(webData, specificRegex, RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value;

            if (!String.IsNullOrWhiteSpace(jsonObject))
            {
                // Malformed JSON, or a null in one of the int fields, makes the deserializer
                // throw.
                var reviewResult = JsonConvert.DeserializeObject<List<ReviewResult>>(jsonObject);
                foreach (var result in reviewResult)
                {
                    // The id falls back to Cid and then to SubmissionId when the earlier values
                    // are null. Title and body are HTML-decoded, and the body also passes through
                    // RemoveNonNeededHtml.
                    ProductReview review = new ProductReview
                    {
                        UniqueReviewId = result.Id ?? result.Cid ?? result.SubmissionId,
                        ReviewRatingPoints = result.Rating,
                        ReviewRatingPointsPossible = result.RatingRange,
                        ReviewTitle = HttpUtility.HtmlDecode(result.Title),
                        ReviewerName = result.UserNickname,
                        ReviewerLocation = result.UserLocation,
                        UsersFoundReviewHelpfulCount = result.TotalPositiveFeedbackCount,
                        UsersFoundReviewHelpfulSampleCount = result.TotalFeedbackCount,
                        ReviewDate = parseManager.ConvertTextToDate(result.SubmissionTime),
                        ReviewBodyHtml = parseManager.RemoveNonNeededHtml(HttpUtility.HtmlDecode(result.ReviewText)),
                        ReviewTag = result.BadgesOrder,
                        ProductId = plpId,
                        SellerId = seller.RetailerID,
                        ProductReviewType = ProductReviewTypes.VendorStore,
                        ReviewDetailLink = url,
                        IsSyndicated = result.IsSyndicated
                    };

                    CheckParsedReviewData(review);

                    if (_productReviews.All(x => x.UniqueReviewId != review.UniqueReviewId))
                        _productReviews.Add(review);

                }
            }
            return _productReviews;
        }
        /// <summary>
        /// Returns an empty string for any seller without an entry, which Parse treats as no
        /// override.
        /// </summary>
        private string RetrieveSellerSpecificMatchCollectionRegex(int sellerId)
        {
            string regex = String.Empty;
            switch (sellerId)
            {
                case 7058:
                    // The array must open with an object whose first key is "Id", and the lazy
                    // match ends at the first ] followed by , "Includes". For example,
                    // "Results":[{"Id":"1","BadgesOrder":["x"]}],"Includes" captures
                    // [{"Id":"1","BadgesOrder":["x"]}].
                    regex = "\"Results\":\\s*(?<result>\\[\\s*\\{\\s*\"Id\".*?\\]),\\s*\"Includes\"";
                    break;
                case 888191:
                    regex = "\"Results\":(?<result>\\[.*?\\}\\]),\"Includes\":\\{";
                    break;

            }
            return regex;
        }
    }
}
