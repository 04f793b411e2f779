/*
 * Finds each review as a JSON object and deserialises it with Json.NET into the nested
 * BandHPhotoReview class. Each object starts at "is_syndicated" and ends at the first closing
 * brace after a "helpful key. The typed fields map straight onto ProductReview, and the helpful
 * sample count is helpful plus not_helpful. New ids are appended to _productReviews, and a
 * non-blank reviewer type becomes the review's single tag.
 */
using Newtonsoft.Json;
using WeldeMex.PSCommonLib.Types;
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace WeldeMex.WelleRix.ReviewCrawlers.US
{
    internal class BandHPhoto : AbstractReviewCrawler
    {
        public BandHPhoto(string webData, WeldeMex.WelleRix.Types.Retailer seller, string url, int plpId) : base(webData, seller, url, plpId) { }

        public override System.Collections.Generic.List<ProductReview> Parse()
        {
            // For DeserializeObject to succeed the slice must be complete JSON. The pattern ends
            // at the first } after the helpful key, so the fields after that key must not contain
            // a closing brace.
            foreach (Match reviewMatch in Regex.Matches(webData, @"\{""is_syndicated"".+?""helpful[^\}]+\}", RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                BandHPhotoReview bestBuyReviewResult = JsonConvert.DeserializeObject<BandHPhotoReview>(reviewMatch.Value);

                // For example, helpful 7 and not_helpful 2 give a helpful count of 7 out of a
                // sample of 9.
                ProductReview productReview = new ProductReview
                {
                    SellerId = seller.RetailerID,
                    UniqueReviewId = bestBuyReviewResult.shared_review_id,
                    ProductId = plpId,
                    ReviewTitle = bestBuyReviewResult.title,
                    ReviewBodyHtml = bestBuyReviewResult.review,
                    ReviewDate = bestBuyReviewResult.created_date,
                    ReviewerName = bestBuyReviewResult.name,
                    ReviewerLocation = bestBuyReviewResult.location,
                    ReviewRatingPoints = bestBuyReviewResult.rating,
                    ReviewRatingPointsPossible = 5M,
                    UsersFoundReviewHelpfulCount = bestBuyReviewResult.helpful,
                    UsersFoundReviewHelpfulSampleCount = bestBuyReviewResult.helpful + bestBuyReviewResult.not_helpful,
                    ReviewDetailLink = url,
                    IsSyndicated = bestBuyReviewResult.is_syndicated,
                };

                if (_productReviews.All(x => x.UniqueReviewId != productReview.UniqueReviewId))
                {
                    // The tag is set only on reviews that are kept, and only when reviewer_type is
                    // not blank; otherwise ReviewTag is left untouched.
                    string reviewTag = bestBuyReviewResult.reviewer_type;

                    if (!string.IsNullOrWhiteSpace(reviewTag))
                    {
                        productReview.ReviewTag = new System.Collections.Generic.List<string> { reviewTag };
                    }

                    _productReviews.Add(productReview);
                }
            }

            return _productReviews;
        }

        /// <summary>
        /// The property names match the JSON keys, so Json.NET binds them without attributes. A key
        /// missing from the object leaves its property at the default value, such as 0 for the
        /// counts or false for is_syndicated.
        /// </summary>
        public class BandHPhotoReview
        {
            public DateTime created_date { get; set; }
            public decimal rating { get; set; }
            public int helpful { get; set; }
            public int not_helpful { get; set; }
            public string reviewer_type { get; set; }
            public string location { get; set; }
            public string name { get; set; }
            public string review { get; set; }
            public string shared_review_id { get; set; }
            public string title { get; set; }
            public bool is_syndicated { get; set; }
        }
    }
}
