/*
 * Reads seller reviews out of an AgriEuro page payload. The text is decoded, then cut into blocks
 * that each run from an "id" key to the nearest following "translated" key. Each block's fields
 * are read with their own patterns into a ProductReview linked to the crawler's product, seller
 * and url. Parse fills and returns the inherited _productReviews list and skips any review whose
 * UniqueReviewId is already in it.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;
using System.Web;
using System.Linq;

namespace WeldeMex.WelleRix.ReviewCrawlers.IT
{
    internal class AgriEuroIt : AbstractReviewCrawler
    {
        #region Constructor	
        public AgriEuroIt(string webData, Retailer seller, string url, int plpId)
            : base(webData, seller, url, plpId)
        {
        }
        #endregion

        #region Public methods
        public override System.Collections.Generic.List<ProductReview> Parse()
        {
            // HTML entities are decoded first and backslash escapes second, so quoted values reach
            // the field patterns as plain text; those patterns stop at the next double quote.
            webData = Regex.Unescape(HttpUtility.HtmlDecode(webData));
            foreach (Match m in Regex.Matches(this.webData, "\"id\".+?\"translated\"", RegexOptions.Singleline | RegexOptions.IgnoreCase))
            {
                string reviewContent = m.Value;
                // Each of pros and cons takes only the first quoted value after its key, and a
                // missing key gives an empty string. For example, no pros and cons "x" produce the
                // body "PROS: : CONS:x".
                string pros = Regex.Match(reviewContent, "\"pros\":\\s*\"(?<result>[^\"]+)", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value;
                string cons = Regex.Match(reviewContent, "\"cons\":\\s*\"(?<result>[^\"]+)", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value;

                // A missing or non-numeric avgScore gives a rating of 0. The created value is
                // parsed with the it-IT culture, and DateTime.Parse throws when it is absent,
                // which ends the whole parse. The helpful sample count reuses count, which
                // TryParse leaves at 0 when parsing fails.
                ProductReview review = new ProductReview
                {
                    ProductId = plpId,
                    SellerId = seller.RetailerID,
                    ProductReviewType = ProductReviewTypes.SellerReview,
                    ReviewDetailLink = url,
                    UniqueReviewId = Regex.Match(reviewContent, "\"id\":\\s*(?<result>[^,]+)", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value,
                    ReviewRatingPointsPossible = 5,
                    ReviewRatingPoints = decimal.TryParse(Regex.Match(reviewContent, "\"avgScore\":\\s*(?<result>[^,]+)", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value, out decimal revpoint) ? revpoint : 0,
                    ReviewTitle = Regex.Match(reviewContent, "\"created\":\\s*\"(?<result>[^\"]+)", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value,
                    ReviewBodyHtml = string.Format("PROS:{0} : CONS:{1}", pros, cons),
                    ReviewerName = Regex.Match(reviewContent, "\"name\":\\s*\"(?<result>[^\"]+)", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value,
                    ReviewDate = DateTime.Parse(Regex.Match(reviewContent, "\"created\":\\s*\"(?<result>[^\"]+)", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value, new CultureInfo("it-IT")),
                    UsersFoundReviewHelpfulCount = int.TryParse(Regex.Match(reviewContent, "\"votes\":\\s*(?<result>[^,]+)", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value, out int count) ? count : 0,
                    UsersFoundReviewHelpfulSampleCount = count
                };

                // All returns true on an empty list, so the first review is always added. A later
                // review is dropped when its id equals an earlier one, and two empty ids count as
                // equal.
                if (this._productReviews.All(x => x.UniqueReviewId != review.UniqueReviewId))
                    this._productReviews.Add(review);
            }

            return this._productReviews;
        }
        #endregion
    }
}
