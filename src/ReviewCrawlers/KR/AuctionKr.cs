/*
 * Parses Auction reviews from a page that is decoded first. Each list item yields a writer, a date
 * parsed with the ko-KR culture, a body, a helpful count and a rating derived from the width of
 * the star bar. The title joins writer and date. Reviews are added to the inherited
 * _productReviews list unless ReviewFound reports a match.
 */
using System;
using System.Text.RegularExpressions;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;
using System.Web;
using System.Globalization;

namespace WeldeMex.WelleRix.ReviewCrawlers.KR
{
    internal class AuctionKr : AbstractReviewCrawler
    {
        #region Constructor	
        public AuctionKr(string webData, Retailer seller, string url, int plpId)
            :base (webData, seller, url, plpId)
        {
        }
        #endregion

        #region Public methods
        public override System.Collections.Generic.List<ProductReview> Parse()
        {
            // Entities are decoded first and backslash escapes second, so the markup patterns
            // below see plain tags and quotes.
            webData = Regex.Unescape(HttpUtility.HtmlDecode(webData));
            // Each block starts at a list item carrying an id and ends at the first closing div
            // that is followed by text and a closing li.
            foreach (Match m in Regex.Matches(webData, "list-item\"\\s*id.+?</div>[^<]+</li>", RegexOptions.Singleline | RegexOptions.IgnoreCase))
            {
                var user = Regex.Match(m.Value, "text__writer\">(?<result>[^<]+)<", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value.Trim();
                var date = Regex.Match(m.Value, "text__date\">(?<result>[^<]+)<", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value.Trim();

                // The star bar width is a percentage turned into points by dividing by 20, so 80
                // gives 4 and 100 gives 5. The id is the first id attribute in the block, which is
                // the list item's own. A missing date makes DateTime.Parse throw.
                ProductReview review = new ProductReview
                {
                    ProductId = plpId,
                    SellerId = seller.RetailerID,
                    ProductReviewType = ProductReviewTypes.SellerReview,
                    ReviewDetailLink = url,
                    ReviewRatingPointsPossible = 5,
                    ReviewRatingPoints = decimal.TryParse(Regex.Match(m.Value, "star-fill\" style=\"width:(?<result>[^%]+)", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value, out decimal res) ? res / 20 : 0,
                    UsersFoundReviewHelpfulCount = int.TryParse(Regex.Match(m.Value, "text__count\">(?<result>[^<]+)<", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value, out int cnt) ? cnt : 0,
                    UniqueReviewId = Regex.Match(m.Value, "id=\"(?<result>[^\"]+)", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value.Trim(),
                    ReviewBodyHtml = Regex.Match(m.Value, "<p class=\"text\">(?<result>.+?)</p>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value.Trim(),
                    ReviewTitle = string.Format("{0} {1}", user, date),
                    ReviewerName = user,
                    ReviewDate = DateTime.Parse(date, new CultureInfo("ko-KR"))
                };

                // The review is added only when ReviewFound returns false for it against the
                // current list.
                if (!ReviewFound(review, this._productReviews))
                    this._productReviews.Add(review);
            }

            return _productReviews;
        }
        #endregion
    }
}
