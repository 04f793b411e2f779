/*
 * Reads seller reviews from Giochiamo pages that use netreviews markup. Each review block yields
 * an author, an it-IT date, a body, a rating out of 5 and a helpful count. The id comes from the
 * review's "Si" vote link. Every review passes through ReviewFound against the inherited
 * _productReviews list before it is added, and that list is returned.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.IT
{
    internal class GiochiamoIT : AbstractReviewCrawler
    {
        #region Constructor	
        public GiochiamoIT(string webData, Retailer seller, string url, int plpId)
            : base(webData, seller, url, plpId)
        {
        }
        #endregion

        #region Public methods
        public override System.Collections.Generic.List<ProductReview> Parse()
        {
            // Each block runs lazily from a review part div to the next clear div, so each
            // review's fields are read only from its own markup.
            foreach (Match m in Regex.Matches(this.webData, "<div class=\"netreviews_review_part\">.+?<div class=\"netreviews_clear\">", RegexOptions.Singleline | RegexOptions.IgnoreCase))
            {
                string reviewContent = m.Value;
                
                // The author is the trimmed text between the customer-name paragraph and the span
                // that holds the date.
                string author = Regex.Match(reviewContent, "<p class=\"netreviews_customer_name\">\\s*(?<result>.+?)\\s*<span>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value;
                // The date follows the words "pubblicato il". DateTime.Parse throws when that text
                // is missing, which stops the parse before any later block is read.
                DateTime date = DateTime.Parse(Regex.Match(reviewContent, "<span>\\s*pubblicato\\s*il\\s*(?<result>.+?)<\\/span>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value, new CultureInfo("it-IT"));
                // The id is the id attribute of the "Si" vote link. The rating is the digit before
                // "/5" in the stars title, or 0 when absent, and the helpful count is the number
                // inside that same link's span. The title puts the author directly before the
                // date's short form in the current culture, with no separator.
                ProductReview review = new ProductReview
                {
                    ProductId = plpId,
                    SellerId = seller.RetailerID,
                    ReviewDetailLink = url,
                    ProductReviewType = ProductReviewTypes.SellerReview,
                    ReviewRatingPointsPossible = 5,
                    UniqueReviewId = Regex.Match(reviewContent, "\"\\s*id=\"(?<result>[^\"]+)\">\\s*Si\\s*<span>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value,
                    ReviewTitle = author + date.ToShortDateString(),
                    ReviewBodyHtml = Regex.Match(reviewContent, "<p class=\"netreviews_customer_review\">(?<result>[^<]+)<\\/p>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value,
                    ReviewDate = date,
                    ReviewerName = author,
                    ReviewRatingPoints = int.TryParse(Regex.Match(reviewContent, "<div class=\"netreviews_bg_stars_normal headerStars\" title=\"(?<result>\\d+)\\/5\">", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value, out int val) ? val : 0,
                    UsersFoundReviewHelpfulCount = int.TryParse(Regex.Match(reviewContent, "id=\"[^\"]+\">\\s*Si\\s*<span>\\s*(?<result>\\d+)\\s*<\\/span>\\s*<\\/a>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value, out int count) ? count : 0,
                };

                // ReviewFound receives the review and the current list, and the review is added
                // only when that call returns false.
                if (!ReviewFound(review, this._productReviews))
                    this._productReviews.Add(review);
            }

            return this._productReviews;
        }
        #endregion
    }
}
