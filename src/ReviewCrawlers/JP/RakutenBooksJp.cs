/*
 * Extracts Rakuten Books reviews from HTML. Each block spans one reviewer list up to the comment
 * that closes the review's main div. The reviewer name comes from one of two markup variants. The
 * reviewer and entry date together form the id, the date is parsed with the ja-JP culture, and the
 * rating is out of 5. Reviews pass through ReviewFound before joining the inherited
 * _productReviews list.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.JP
{
    internal class RakutenBooksJp : AbstractReviewCrawler
    {
        #region Constructor	
        public RakutenBooksJp(string webData, Retailer seller, string url, int plpId)
            : base(webData, seller, url, plpId)
        {
        }
        #endregion

        #region Public methods
        public override System.Collections.Generic.List<ProductReview> Parse()
        {
            foreach (Match m in Regex.Matches(this.webData, "<ul class=\"revUserRvwer\">.+?</div><!-- /.revRvwUserMain -->", RegexOptions.Singleline | RegexOptions.IgnoreCase))
            {
                string reviewContent = m.Value;

                // The first pattern reads a name held in a styled span.
                string reviewer = Regex.Match(reviewContent, "<dt class=\"revUserFaceName\">\\s*<span style=\"[^\"]+\">(?<result>[^<]+)<", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value;
                // When the first pattern finds nothing, the name is taken from a reviewer link
                // instead, and it stays empty if neither form is present.
                if(string.IsNullOrWhiteSpace(reviewer))
                {
                    reviewer = Regex.Match(reviewContent, "<dt class=\"revUserFaceName reviewer\"><a l2id_linkName=\"[^\"]+\" href=\"[^\"]+\">(?<result>[^<]+)<", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value;
                }

                // The date must be followed by a closing span and then a closing paragraph. If it
                // is missing, the ja-JP parse below throws.
                string date = Regex.Match(reviewContent, "<span class=\"revUserEntryDate dtreviewed\">(?<result>[^<]+)</span>\\s*</p>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value;
                // The id is the reviewer and the date with non-word characters removed. The body
                // stops at the first '<', so only the comment's opening text run is kept. The
                // rating accepts digits and commas, is parsed in the current culture, and becomes
                // 0 on failure.
                ProductReview review = new ProductReview
                {
                    SellerId = seller.RetailerID,
                    UniqueReviewId = Regex.Replace(string.Format("{0}{1}", reviewer, date), @"[\W\s]+", ""),
                    ReviewTitle = Regex.Match(reviewContent, "<dt class=\"revRvwUserEntryTtl summary\">(?<result>[^<]+)</dt>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value,
                    ReviewBodyHtml = Regex.Match(reviewContent, "<dd class=\"revRvwUserEntryCmt description\">(?<result>.+?)<", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value,
                    ReviewDate = DateTime.Parse(date, new CultureInfo("ja-JP")),
                    ReviewerName = reviewer,
                    ReviewRatingPoints = decimal.TryParse(Regex.Match(reviewContent, "<span class=\"revUserRvwerNum value\">(?<result>[\\d\\,]+)</span>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value, out decimal val) ? val : 0,
                    ProductId = plpId,
                    ReviewRatingPointsPossible = 5,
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
