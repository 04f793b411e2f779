/*
 * Reads reviews from JSON text by slicing out each review object with a regex and pulling every
 * field with its own pattern, without deserializing. Each slice becomes a ProductReview in a list
 * local to the call, and that list is returned instead of the inherited _productReviews. Missing
 * numeric fields get -1 through SafeCast, while missing string fields stay empty.
 */
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Lib;
using WeldeMex.PSCommonLib.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
namespace WeldeMex.WelleRix.ReviewCrawlers.CommonReviewProviders
{
    internal class BazaarVoiceJSONMatchCollection : AbstractReviewCrawler
    {
        public BazaarVoiceJSONMatchCollection(string webData, Retailer seller, string url, int plpId) 
            : base(webData, seller, url, plpId)
        {

        }

        public override List<ProductReview> Parse()
        {
            var reviews = new List<ProductReview>();
            // Each slice runs lazily from "TagDimensions" to the next "LastModeratedTime", so a
            // field is found only if it sits between those two keys in the object.
            var _genericPattern = "\"TagDimensions\":.+?\"LastModeratedTime\"";
            var _genericDataReviewCollection = Regex.Matches(webData, _genericPattern, RegexOptions.Singleline | RegexOptions.IgnoreCase);

            foreach (Match dataReview in _genericDataReviewCollection)
            {
                var dataReviewValue = dataReview.Value;
                // String fields stop at the first quote, while ReviewText runs to the first quote
                // followed by a comma. Convert.ToDateTime throws FormatException when
                // SubmissionTime is absent, because the group value is then an empty string.
                var review = new ProductReview()
                {
                    ProductId = plpId,
                    SellerId = seller.RetailerID,
                    UniqueReviewId = Regex.Match(dataReviewValue, "\"SubmissionId\":\"(?<m>[^\"]+)", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["m"].Value,
                    ReviewTitle = Regex.Match(dataReviewValue, "\"Title\":\"(?<m>[^\"]+)", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["m"].Value,
                    ReviewBodyHtml = Regex.Match(dataReviewValue, "\"ReviewText\":\"(?<m>.+?)\",", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["m"].Value,
                    ReviewDate = Convert.ToDateTime(Regex.Match(dataReviewValue, "\"SubmissionTime\":\"(?<m>[^\"]+)", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["m"].Value),
                    ReviewerName = Regex.Match(dataReviewValue, "\"UserNickname\":\"(?<m>[^\"]+)", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["m"].Value,
                    ReviewerLocation = Regex.Match(dataReviewValue, "\"UserLocation\":\"(?<m>[^\"]+)", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["m"].Value
                };

                // Gender text is upper-cased before a case-sensitive Enum.Parse, so "Male" becomes
                // "MALE". That value must equal a UserGenderTypes member name, or Enum.Parse
                // throws ArgumentException. An absent gender leaves ReviewerGender unchanged.
                var socialGender = Regex.Match(dataReviewValue, "\"Gender\":\\s*{\\s*\"Value\":\"(?<m>[^\"]+)", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["m"].Value.ToUpper();
                if (!String.IsNullOrEmpty(socialGender))
                    review.ReviewerGender = (UserGenderTypes)Enum.Parse(typeof(UserGenderTypes), socialGender);

                // The decimal -1 gives the decimal rating fields a decimal fallback, marking a
                // rating or range that wasn't found as distinct from a real 0.
                var defaultValue = Convert.ToDecimal(-1);
                review.ReviewRatingPoints = SafeCast.GetValue(Regex.Match(dataReviewValue, "\"Rating\":(?<m>\\d+)", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["m"].Value, defaultValue);
                review.ReviewRatingPointsPossible = SafeCast.GetValue(Regex.Match(dataReviewValue, "\"RatingRange\":(?<m>\\d+)", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["m"].Value, defaultValue);
                // The helpful counts use an int -1 fallback for the same purpose.
                review.UsersFoundReviewHelpfulCount = SafeCast.GetValue(Regex.Match(dataReviewValue, "\"TotalPositiveFeedbackCount\":(?<m>\\d+)", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["m"].Value, -1);
                review.UsersFoundReviewHelpfulSampleCount = SafeCast.GetValue(Regex.Match(dataReviewValue, "\"TotalFeedbackCount\":(?<m>\\d+)", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["m"].Value, -1);
                // Only an all-digit quoted id is taken: "12345" gives "12345", while "AB12" gives
                // an empty string.
                review.ParsedVendorProductId = Regex.Match(dataReviewValue, "\"ProductId\":\"(?<m>\\d+)", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["m"].Value;
                review.ProductReviewType = ProductReviewTypes.VendorStore;
                review.ReviewDetailLink = url;

                // Within this call, the first review per UniqueReviewId wins.
                if (reviews.All(x => x.UniqueReviewId != review.UniqueReviewId))
                    reviews.Add(review);

            }
            return reviews;
        }

        private bool validateReview(ProductReview e)
        {
            return !String.IsNullOrEmpty(e.SellerId.ToString()) && !String.IsNullOrEmpty(e.UniqueReviewId) &&
                 !String.IsNullOrEmpty(e.ReviewTitle) && !String.IsNullOrEmpty(e.ReviewBodyHtml) && !String.IsNullOrEmpty(e.ReviewDate.ToString()) &&
                 !String.IsNullOrEmpty(e.ReviewerName) && !String.IsNullOrEmpty(e.ReviewerLocation) && !String.IsNullOrEmpty(e.ReviewRatingPoints.ToString()) &&
                 !String.IsNullOrEmpty(e.ReviewRatingPointsPossible.ToString()) && !String.IsNullOrEmpty(e.UsersFoundReviewHelpfulCount.ToString()) &&
                 !String.IsNullOrEmpty(e.UsersFoundReviewHelpfulSampleCount.ToString()) && !String.IsNullOrEmpty(e.ParsedVendorProductId);
        }
    }
}
