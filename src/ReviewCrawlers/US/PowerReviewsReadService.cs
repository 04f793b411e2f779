/*
 * Maps reviews in PowerReviews read-service JSON to ProductReview objects. The constructor
 * replaces the inherited regex collection with patterns that capture either a "results" or a
 * "reviews" array. Parse wraps the captured text in braces to form a JSON object, deserializes it
 * into the nested classes below, and maps each review. Checked reviews are then added when
 * ReviewFound returns false.
 */
namespace WeldeMex.WelleRix.ReviewCrawlers.US
{
    using Newtonsoft.Json;
    using WeldeMex.WelleRix.Types;
    using WeldeMex.PSCommonLib.Types;
    using System.Collections.Generic;

    /// <summary>
    /// This is PowerReviews read service specific
    /// structured for parsing the product review websites.
    /// </summary>
    internal class PowerReviewsReadService : AbstractReviewCrawler
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PowerReviewsReadService"/> class.
        /// </summary>
        /// <param name="webData">product review websites of the seller.</param>
        /// <param name="seller">name of the seller.</param>
        /// <param name="url">url of the review website.</param>
        /// <param name="plpId">id of the product.</param>
        public PowerReviewsReadService(string webData, Retailer seller, string url, int plpId)
            : base(webData, seller, url, plpId)
        {
            // Replaces any inherited patterns. The first two capture a "results" array that ends
            // before ,"paging" and differ in how strict the closing brackets must be, while the
            // third captures a bare "reviews" array.
            _genericRegexCollection = new List<string>()
            {
                @"""name"":""reviews"",""total"":[^,]+,(?<result>""results"":\[\{.+?\[\]\}\]\}\]),""paging""",
                @"""name"":""reviews"",""total"":[^,]+,(?<result>""results"":\[\{.+?(\[\])?\}(\])?\}\]),""paging""",
                @"(?<result>""reviews"":\s*\[\s*\{.+?\s*\}\s*\}\s*\])"
            };
        }

        /// <summary>
        /// The parse method.
        /// </summary>
        /// <returns>List of product review objects.</returns>
        public override List<ProductReview> Parse()
        {
            // A fragment such as "reviews":[...] becomes {"reviews":[...]}; an empty or null
            // result gives "{}".
            string jsonData = string.Format("{{{0}}}", ExecuteSellerGenericRegexes());

            // "{}" means no pattern matched, and the inherited list is then returned unchanged.
            if (!jsonData.Equals("{}"))
            {
                RootObject reviewData = JsonConvert.DeserializeObject<RootObject>(jsonData);

                // A top-level reviews array is preferred; otherwise the reviews of the first
                // element of results are used.
                foreach (Review reviewEntry in reviewData.reviews ?? reviewData.results[0].reviews)
                {
                    // created_date is a millisecond count held as a double and converted by
                    // ParseManager.ConvertFromMillisecondsToDate.
                    var productReview = new ProductReview
                    {
                        ProductId = plpId,
                        UniqueReviewId = reviewEntry.review_id,
                        ReviewRatingPoints = reviewEntry.metrics.rating,
                        ReviewRatingPointsPossible = 5,
                        ReviewTitle = reviewEntry.details.headline,
                        ReviewDate = ParseManager.ConvertFromMillisecondsToDate(reviewEntry.details.created_date),
                        ReviewBodyHtml = reviewEntry.details.comments,
                        ReviewerName = reviewEntry.details.nickname,
                    };

                    // An "undisclosed" location, in any letter case, leaves ReviewerLocation
                    // unset.
                    if (!string.Equals(reviewEntry.details.location, "undisclosed", System.StringComparison.OrdinalIgnoreCase))
                    {
                        productReview.ReviewerLocation = reviewEntry.details.location;
                    }

                    productReview.UsersFoundReviewHelpfulCount = reviewEntry.metrics.helpful_votes;
                    // Sample size is helpful plus not-helpful votes, e.g. 3 plus 1 gives 4.
                    productReview.UsersFoundReviewHelpfulSampleCount = reviewEntry.metrics.helpful_votes + reviewEntry.metrics.not_helpful_votes;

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

            // Returns the inherited list.
            return _productReviews;
        }

        #region Classes

        /// <summary>
        /// A labelled review property whose value can hold several strings.
        /// </summary>
        public class Property
        {
            public string key { get; set; }
            public string label { get; set; }
            public string type { get; set; }
            public List<string> value { get; set; }
        }

        /// <summary>
        /// Review text fields; comments becomes the body and headline the title.
        /// </summary>
        public class Details
        {
            public string comments { get; set; }
            public string headline { get; set; }
            public string nickname { get; set; }
            public List<Property> properties { get; set; }
            public string location { get; set; }
            public double created_date { get; set; }
            public string bottom_line { get; set; }
        }

        public class Badges
        {
            public bool is_staff_reviewer { get; set; }
            public bool is_verified_buyer { get; set; }
            public bool is_verified_reviewer { get; set; }
        }

        public class Metrics
        {
            public int helpful_votes { get; set; }
            public int not_helpful_votes { get; set; }
            public int rating { get; set; }
            public int helpful_score { get; set; }
        }

        /// <summary>
        /// One review; Parse reads review_id, details and metrics.
        /// </summary>
        public class Review
        {
            public string review_id { get; set; }
            public string internal_review_id { get; set; }
            public Details details { get; set; }
            public Badges badges { get; set; }
            public List<object> media { get; set; }
            public Metrics metrics { get; set; }
        }

        /// <summary>
        /// The same type serves both shapes: a top-level reviews list, or results whose first
        /// element carries the reviews.
        /// </summary>
        public class RootObject
        {
            public List<Review> reviews { get; set; }
            public List<RootObject> results { get; set; }
        }

        #endregion
    }
}
