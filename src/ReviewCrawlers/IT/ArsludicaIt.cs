/*
 * Pulls seller reviews from Arsludica product HTML. Each list item marked as a review is matched,
 * and its author, date, title and body are read from itemprop-tagged elements. The author and date
 * together also form the review's id. Each result goes into the inherited _productReviews list
 * unless that id is already present.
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
    internal class ArsludicaIt : AbstractReviewCrawler
    {
        #region Constructor	
        public ArsludicaIt(string webData, Retailer seller, string url, int plpId)
            : base(webData, seller, url, plpId)
        {
        }
        #endregion

        #region Public methods
        public override System.Collections.Generic.List<ProductReview> Parse()
        {
            // The lazy match ends at the first closing li after a review starts, so a list item
            // nested inside a review would cut the block short.
            foreach (Match m in Regex.Matches(this.webData, "<li class=\"item review-item\" itemscope itemprop=\"review\".+?<\\/li>", RegexOptions.Singleline | RegexOptions.IgnoreCase))
            {
                string reviewContent = m.Value;

                string author = Regex.Match(reviewContent, "<strong class=\"review-details-value\" itemprop=\"author\">(?<result>[^<]+)<\\/strong>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value;
                // Only the visible text of the time element is kept, not its datetime attribute.
                // That text is parsed below with the it-IT culture, which throws on an empty
                // value.
                string date = Regex.Match(reviewContent, "<time class=\"review-details-value\" itemprop=\"datePublished\" datetime=\"[^\"]+\">(?<result>[^<]+)<\\/time>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value;
                // The id is the author and the visible date joined together with every non-word
                // character removed. For example, "ab c" and "05/06/2021" become "abc05062021", so
                // two reviews by the same author on the same day share an id and the second is
                // dropped.
                ProductReview review = new ProductReview
                {
                    ProductId = plpId,
                    SellerId = seller.RetailerID,
                    ProductReviewType = ProductReviewTypes.SellerReview,
                    ReviewDetailLink = url,
                    UniqueReviewId = Regex.Replace(string.Format("{0}{1}", author, date), "[\\W\\s]+", ""),
                    ReviewTitle = Regex.Match(reviewContent, "<div class=\"review-title\" itemprop=\"name\">(?<result>[^<]+)<\\/div>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value,
                    ReviewBodyHtml = Regex.Match(reviewContent, "<div class=\"review-content\" itemprop=\"description\">(?<result>[^<]+)<\\/div>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value.Trim(),
                    ReviewerName = author,
                    ReviewDate = DateTime.Parse(date, new CultureInfo("it-IT"))
                };

                // A review is added only when no earlier review has the same id, and the first
                // review always goes in.
                if (this._productReviews.All(x => x.UniqueReviewId != review.UniqueReviewId))
                    this._productReviews.Add(review);
            }

            return this._productReviews;
        }
        #endregion
    }
}
