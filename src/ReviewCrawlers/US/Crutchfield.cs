/*
 * Reads the review list that the page embeds as a JSON array, deserializes it into ReviewObject
 * records and maps each onto a ProductReview. The constructor registers the array-extracting
 * pattern, which ExecuteSellerGenericRegexes runs to fill dataSample. Blank output returns the
 * existing list unchanged. Each review passes CheckParsedReviewData and the ReviewFound duplicate
 * test before seller, type and link are set and it joins _productReviews.
 */
namespace WeldeMex.WelleRix.ReviewCrawlers.US
{
    using InternetDataAccess;
    using Newtonsoft.Json;
    using WelleRix.Types;
    using WeldeMex.PSCommonLib.Types;
    using System.Collections.Generic;
    using System.Data.SqlClient;

    class Crutchfield : AbstractReviewCrawler
    {
        public Crutchfield(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
        {
            // The lazy capture ends at the first }] after the opening [{, so it yields the whole
            // array only when no nested array of objects closes before the array's own end.
            _genericRegexCollection.Add("\"ReviewList\":\\s*(?<result>\\[\\{.+?\\}\\])");
        }

        public override List<ProductReview> Parse()
        {
            dataSample = ExecuteSellerGenericRegexes();
            if (!string.IsNullOrWhiteSpace(dataSample))
            {
                // Json.NET pairs JSON properties with ReviewObject properties by name and by
                // default ignores JSON properties that have no counterpart.
                var reviewList = JsonConvert.DeserializeObject<List<ReviewObject>>(dataSample);
                foreach (ReviewObject review in reviewList)
                {
                    // The date string is converted with the culture tied to this retailer's id.
                    // The unique id is derived from the raw date string together with the comment
                    // text. TotalHelpfulCount, not NoCount, supplies the sample size, so YesCount
                    // 4 with TotalHelpfulCount 6 records 4 of 6 found helpful.
                    ProductReview prodReview = new ProductReview()
                    {
                        ProductId = plpId,
                        ReviewBodyHtml = review.Comment,
                        ReviewDate = parseManager.ConvertTextToDateBySellerIdUsingCultureInfo(review.ReviewDateTime, seller.RetailerID),
                        ReviewRatingPointsPossible = 5,
                        ReviewRatingPoints = review.Rating,
                        ReviewTitle = review.Title,
                        ReviewerName = review.Name,
                        ReviewerLocation = review.Location,
                        UsersFoundReviewHelpfulCount = review.YesCount,
                        UsersFoundReviewHelpfulSampleCount = review.TotalHelpfulCount,
                        UniqueReviewId = parseManager.GenerateUniqueReviewIDFromDateAndReviewText(review.ReviewDateTime, review.Comment)
                    };
                    CheckParsedReviewData(prodReview);
                    if (!ReviewFound(prodReview, _productReviews))
                    {
                        prodReview.SellerId = seller.RetailerID;
                        prodReview.ProductReviewType = ProductReviewTypes.RETAILER;
                        prodReview.ReviewDetailLink = url;
                        _productReviews.Add(prodReview);
                    }
                }
            }

            return _productReviews;
        }
    }

    /// <summary>
    /// Mirrors one element of the embedded ReviewList array. Parse reads only Name, Title, Rating,
    /// ReviewDateTime, Location, Comment, YesCount and TotalHelpfulCount; the other properties just
    /// receive the remaining JSON fields.
    /// </summary>
    public class ReviewObject
    {
        public string ItemNo { get; set; }
        public object ItemName { get; set; }
        public int SeqNo { get; set; }
        public int UserId { get; set; }
        public string Name { get; set; }
        public string Title { get; set; }
        public int Rating { get; set; }
        public string ReviewDateTime { get; set; }
        public string Location { get; set; }
        public object InquiryCode { get; set; }
        public object InquiryVersion { get; set; }
        public string Comment { get; set; }
        public object StaffNTLogin { get; set; }
        public int YesCount { get; set; }
        public int NoCount { get; set; }
        public int TotalHelpfulCount { get; set; }
        public string HelpfulCountDisplay { get; set; }
        public bool IsLoggedIn { get; set; }
        public bool IsHelpfulReview { get; set; }
        public int State { get; set; }
        public string UserType { get; set; }
        public string UserName { get; set; }
        public string Pros { get; set; }
        public string Cons { get; set; }
        public bool IsVerifiedPurchase { get; set; }
        public int VehicleId { get; set; }
        public string VehicleDescription { get; set; }
        /// <summary>
        /// Typed as lists of object, so array elements of any shape deserialize without a matching
        /// class.
        /// </summary>
        public List<object> Attributes { get; set; }
        public object EditorLockedBy { get; set; }
        public string EditorLockDate { get; set; }
        public int EditorState { get; set; }
        public string YouTubeReviewId { get; set; }
        public int YouTubeReviewFlag { get; set; }
        public object Email { get; set; }
        /// <summary>
        /// Typed like Attributes, so photo entries of any shape deserialize without a class.
        /// </summary>
        public List<object> ItemPhotos { get; set; }
        public object CrutchfieldResponse { get; set; }
        public bool ShowCrutchfieldResponse { get; set; }
        public object AdvisorName { get; set; }
        public int AdvisorBioNumber { get; set; }
        public int ProdviewPublishedReviewsId { get; set; }
        public string ReviewStarsMarkup { get; set; }
        public string WrittenBy { get; set; }
        public bool ShowIsReviewHelpful { get; set; }
        public bool IsEmployee { get; set; }
        public object AdvisorBio { get; set; }
        public bool IsEmployeeWithBio { get; set; }
    }
}
