/*
 * Reads Heathcotes reviews held as JSON objects whose first key is "date". Each object gives a
 * title, extract, author, score out of 10 and a review id taken from a track_review_id parameter.
 * Each review is added to the inherited _productReviews list unless ReviewFound reports a match.
 */
using System;
using System.Text.RegularExpressions;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.JP
{
    internal class HeathcotesNz : AbstractReviewCrawler
    {
        #region Constructor	
        public HeathcotesNz(string webData, Retailer seller, string url, int plpId)
            : base(webData, seller, url, plpId)
        {
        }
        #endregion

        #region Public methods
        public override System.Collections.Generic.List<ProductReview> Parse()
        {
            // Each block ends at the first closing brace after the date key, so one review's
            // fields cannot be read from the next object.
            foreach (Match m in Regex.Matches(this.webData, "\\{\"date\":.+?\\}", RegexOptions.Singleline | RegexOptions.IgnoreCase))
            {

                string reviewContent = m.Value;
                // The date string is converted below with Convert.ToDateTime in the current
                // culture, which throws on an empty or unrecognised value.
                string date = Regex.Match(reviewContent, "date\":\"(?<result>[^\"]+)", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value;
                // The id is the run of digits after track_review_id=. The score accepts digits and
                // dots and falls back to 0, and since 10 points are possible, a score of 8.5 means
                // 8.5 out of 10.
                ProductReview review = new ProductReview
                {
                    SellerId = seller.RetailerID,
                    UniqueReviewId = Regex.Match(reviewContent, "track_review_id=(?<result>\\d+)", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value,
                    ReviewTitle = Regex.Match(reviewContent, "title\":\"(?<result>[^\"]+)", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value,
                    ReviewBodyHtml = Regex.Match(reviewContent, "extract\":\"(?<result>[^\"]+)", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value,
                    ReviewDate = Convert.ToDateTime(date),
                    ReviewerName = Regex.Match(reviewContent, "author\":\"(?<result>[^\"]+)", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value,
                    ReviewRatingPoints = decimal.TryParse(Regex.Match(reviewContent, "score\":(?<result>[\\d\\.]+)", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value, out decimal val) ? val : 0,
                    ProductId = plpId,
                    ReviewRatingPointsPossible = 10,
                    ReviewDetailLink = url,
                    ProductReviewType = ProductReviewTypes.SellerReview
                };

                // The review is added only when ReviewFound returns false for it against the
                // current list.
                if (!ReviewFound(review, this._productReviews))
                    this._productReviews.Add(review);
            }

            return this._productReviews;
        }
        #endregion
    }
}
