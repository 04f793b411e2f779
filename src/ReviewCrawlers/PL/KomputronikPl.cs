/*
 * Reads reviews out of JSON objects that begin with an Id key followed by CommentableModel, with
 * scores out of 5 and no reviewer name or title. Each object is unescaped and its Id becomes the
 * unique review id. Text, creation time and score are then read from it, and the review joins the
 * inherited _productReviews list if that id is new.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.PL
{
    class KomputronikPl : AbstractReviewCrawler
    {
        public KomputronikPl(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
        {
        }

        public override List<ProductReview> Parse()
        {
            // The lazy match stops at the first closing brace after CommentableModel, so the
            // fields read below are found only if they come before it.
            var ratings = System.Text.RegularExpressions.Regex.Matches(webData, @"\{""Id"":[^,]+,""CommentableModel"".+?}", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            foreach (Match m in ratings)
            {
                // Unescaping happens per match, after the objects have been found in the
                // still-escaped page.
                var rating = Regex.Unescape(m.Value);
                // CreatedAt goes through DateTime.Parse with the current culture and throws if
                // unreadable; a Score that does not parse becomes 0. The Text capture accepts
                // backslash escapes so an escaped quote does not end it.
                var review = new ProductReview
                {
                    SellerId = seller.RetailerID,
                    UniqueReviewId = Regex.Match(rating, @"\{""Id"":(?<result>[^,]+),""CommentableModel""", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewTitle = "",
                    ReviewBodyHtml = Regex.Match(rating, @"""Text"":""(?<result>(?:[^""\\]|\\.)+)""", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewDate = DateTime.Parse(Regex.Match(rating, @"""CreatedAt"":""(?<result>[^""]+)"",", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value),
                    ReviewerName = "",
                    ReviewRatingPoints = decimal.TryParse(Regex.Match(rating, @"""Score"":(?<result>[^""]+),", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out decimal d)
                        ? d
                        : 0,
                    ProductId = plpId,
                    ReviewRatingPointsPossible = 5,
                    ReviewDetailLink = url,
                    ProductReviewType = ProductReviewTypes.IsInternetWeb,
                };
                if (_productReviews.All(x => x.UniqueReviewId != review.UniqueReviewId))
                {
                    _productReviews.Add(review);
                }
            }
            return _productReviews;
        }
    }
}
