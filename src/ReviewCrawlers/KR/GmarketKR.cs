/*
 * Reads Gmarket reviews from comment table cells. The writer and registration date come from
 * Korean-labelled definition lists, and the date is parsed with the ko-KR culture. The title falls
 * back to the writer and date when the page shows none. Writer and date also form the id used with
 * ReviewFound before a review joins the inherited _productReviews list.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.KR
{
    internal class GmarketKR : AbstractReviewCrawler
    {
        #region Constructor	
        public GmarketKR(string webData, Retailer seller, string url, int plpId)
            : base(webData, seller, url, plpId)
        {
        }
        #endregion

        #region Public methods
        public override System.Collections.Generic.List<ProductReview> Parse()
        {
            foreach (Match m in Regex.Matches(webData, "<td class=\"comment-content\">.+?<\\/td>\\s*<\\/tr>", RegexOptions.Singleline | RegexOptions.IgnoreCase))
            {
                string reviewContent = m.Value;
                
                // The two labels mean writer and registration date. Each value is the dd text that
                // follows its label.
                string author = Regex.Match(reviewContent, "<dt>작성자\\s*:<\\/dt>\\s*<dd>(?<result>[^<]+)<\\/dd>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value;
                // DateTime.Parse throws when the date label or its value is missing, which ends
                // the whole parse.
                DateTime date = DateTime.Parse(Regex.Match(reviewContent, "<dt>등록일\\s*:<\\/dt>\\s*<dd>(?<result>[^<]+)<\\/dd>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value, new CultureInfo("ko-KR"));
                string title = Regex.Match(reviewContent, "<p class=\"comment-tit\">(?<result>[^<]+)<\\/p>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value;
                // An empty or blank title is replaced by the writer, a space and the short date in
                // the current culture.
                if (string.IsNullOrWhiteSpace(title))
                {
                    title = string.Format("{0} {1}", author, date.ToShortDateString());
                }

                // The id is the writer followed by the date's default string in the current
                // culture, so two reviews by the same writer at the same time share one id.
                ProductReview review = new ProductReview
                {
                    ProductId = plpId,
                    SellerId = seller.RetailerID,
                    ReviewDetailLink = url,
                    ProductReviewType = ProductReviewTypes.SellerReview,
                    UniqueReviewId = string.Concat(author, date),
                    ReviewTitle = title,
                    ReviewBodyHtml = Regex.Match(reviewContent, "<p class=\"con\">\\s*(?<result>.+?)\\s*<\\/p>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value,
                    ReviewDate = date,
                    ReviewerName = author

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
