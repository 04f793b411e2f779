/*
 * Turns PetCareRx review data into ProductReview objects by deserializing JSON instead of reading
 * fields with regular expressions. The constructor adds one pattern to the inherited regex
 * collection, Parse deserializes the text returned by ExecuteSellerGenericRegexes into Review
 * objects, and each review is mapped, checked, then added if ReviewFound returns false.
 */
namespace WeldeMex.WelleRix.ReviewCrawlers.US
{
    using Newtonsoft.Json;
    using WeldeMex.WelleRix.Types;
    using WeldeMex.PSCommonLib.Types;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// This is PetCareRx.com specific structured
    /// for parsing the product review websites.
    /// </summary>
    internal class PetCareRx : AbstractReviewCrawler
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PetCareRx"/> class.
        /// </summary>
        /// <param name="webData">product review websites of the seller.</param>
        /// <param name="seller">name of the seller.</param>
        /// <param name="url">url of the review website.</param>
        /// <param name="plpId">id of the product.</param>
        public PetCareRx(string webData, Retailer seller, string url, int plpId)
            : base(webData, seller, url, plpId)
        {
            // Captures as result the JSON array that follows a "result" key and ends at the first
            // }] directly followed by }.
            _genericRegexCollection.Add(@"""result\""\s*:\s*(?<result>\[.*?\}\])\}");
        }

        /// <summary>
        /// Generic parse method.
        /// </summary>
        /// <returns>The list of parsed product reviews.</returns>
        public override List<ProductReview> Parse()
        {
            // The returned text is treated as a JSON array of Review objects.
            string sellerResult = ExecuteSellerGenericRegexes();

            // When nothing was captured, the list is returned unchanged.
            if (!string.IsNullOrWhiteSpace(sellerResult))
            {
                IEnumerable<Review> reviews = new List<Review>();

                try
                {
                    // Any deserialization failure is rethrown as InvalidOperationException naming
                    // the url, with the original exception kept as inner.
                    reviews = JsonConvert.DeserializeObject<List<Review>>(sellerResult);
                }
                catch (Exception ex)
                {
                    throw new InvalidOperationException("Failed to parse review data from " + url + ".", ex);
                }

                foreach (Review reviewEntry in reviews)
                {
                    // ParsedVendorProductId keeps the site's own product id next to the internal
                    // plpId.
                    var productReview = new ProductReview
                    {
                        UniqueReviewId = reviewEntry.Id,
                        ReviewRatingPoints = reviewEntry.Rating_overall,
                        ReviewRatingPointsPossible = 5,
                        ReviewTitle = reviewEntry.Review_title,
                        ReviewerName = reviewEntry.User_nickname,
                        ReviewerLocation = reviewEntry.User_location,
                        UsersFoundReviewHelpfulCount = reviewEntry.Upvotes,
                        ReviewDate = reviewEntry.Date_submitted,
                        ReviewBodyHtml = reviewEntry.Review_text,
                        ParsedVendorProductId = reviewEntry.Product_id,
                        ProductId = plpId,
                        SellerId = seller.RetailerID
                    };

                    // CheckParsedReviewData runs on every mapped review before the duplicate
                    // check.
                    CheckParsedReviewData(productReview);

                    if (!ReviewFound(productReview, _productReviews))
                    {
                        productReview.SellerId = seller.RetailerID;
                        productReview.ProductReviewType = ProductReviewTypes.ReviewDetailPage;
                        productReview.ReviewDetailLink = url;

                        _productReviews.Add(productReview);
                    }
                }
            }

            return _productReviews;
        }
    }

    /// <summary>
    /// JSON shape of one review; Newtonsoft matches property names without regard to case, so
    /// Date_submitted binds to a date_submitted key. Parse reads only some of these properties.
    /// </summary>
    public class Review
    {
        public string Id { get; set; }
        public DateTime Date_submitted { get; set; }
        public string Moderation_status { get; set; }
        public string Product_id { get; set; }
        public bool Verified { get; set; }
        /// <summary>
        /// Nullable so that a JSON null deserializes without error.
        /// </summary>
        public bool? Recommended { get; set; }
        public string Review_title { get; set; }
        public string User_nickname { get; set; }
        public string User_location { get; set; }
        public object User_age_range { get; set; }
        public int Image_count { get; set; }
        public string Review_text { get; set; }
        public int Rating_overall { get; set; }
        /// <summary>
        /// The sub-ratings are nullable for the same reason, while Rating_overall must be present
        /// as a number.
        /// </summary>
        public int? Rating_ease_of_use { get; set; }
        public int? Rating_effectiveness { get; set; }
        public int? Rating_value { get; set; }
        public string Pros { get; set; }
        public string Cons { get; set; }
        public string Pet_breed { get; set; }
        public string Pet_gender { get; set; }
        public string Pet_type { get; set; }
        public string Pet_life_stage { get; set; }
        public int Upvotes { get; set; }
        public int Downvotes { get; set; }
        public List<object> Comments { get; set; }
    }
}
