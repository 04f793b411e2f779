/*
 * Parses Paladintrue review data written as JSON-like objects that start with a Review_Comment
 * key. For each object it reads the user, date, comment and Reviewby value and counts star
 * entities to get a rating out of 5. Each review is added to the inherited _productReviews list
 * unless ReviewFound reports a match.
 */
using System;
using System.Text.RegularExpressions;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;
using System.Web;
using System.Globalization;

namespace WeldeMex.WelleRix.ReviewCrawlers.IT
{
    internal class PaladintrueIt : AbstractReviewCrawler
    {
        #region Constructor	
        public PaladintrueIt(string webData, Retailer seller, string url, int plpId)
            : base(webData, seller, url, plpId)
        {
        }
        #endregion

        #region Public methods
        public override System.Collections.Generic.List<ProductReview> Parse()
        {
            // The block stops at the first closing brace, so any field written after a brace
            // inside a value is not seen.
            foreach (Match m in Regex.Matches(webData, "{\"Review_Comment.+?}", RegexOptions.Singleline | RegexOptions.IgnoreCase))
            {
                var user = Regex.Match(m.Value, "ReviewBy_UserName\":\"(?<result>[^\"]+)", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value.Trim();
                var date = Regex.Match(m.Value, "Review_Date\":\"(?<result>[^\"]+)", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value.Trim();
                // The raw page is not decoded here, so star entities are matched exactly as
                // written. Their count goes to text and is parsed back below, so four stars become
                // "4" and then 4, and no stars give 0.
                var starCount = Regex.Matches(m.Value, "&#9733;", RegexOptions.Singleline | RegexOptions.IgnoreCase).Count.ToString();

                // The id is the Reviewby value up to the next comma, trimmed. The title is the
                // user, a space and the date. The date is parsed with the it-IT culture and throws
                // when empty.
                ProductReview review = new ProductReview
                {
                    ProductId = plpId,
                    SellerId = seller.RetailerID,
                    ProductReviewType = ProductReviewTypes.SellerReview,
                    ReviewDetailLink = url,
                    ReviewRatingPointsPossible = 5,
                    ReviewRatingPoints = decimal.TryParse(starCount, out decimal res) ? res : 0,
                    UniqueReviewId = Regex.Match(m.Value, "Reviewby\":(?<result>[^,]+)", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value.Trim(),
                    ReviewBodyHtml = Regex.Match(m.Value, "Review_Comment\":\"(?<result>[^\"]+)", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value.Trim(),
                    ReviewTitle = user + " " + date,
                    ReviewerName = user,
                    ReviewDate = DateTime.Parse(date, new CultureInfo("it-IT"))
                };

                // The review is added only when ReviewFound, given the review and the current
                // list, returns false.
                if (!ReviewFound(review, this._productReviews))
                    this._productReviews.Add(review);
            }

            return this._productReviews;
        }
        #endregion
    }
}
