/*
 * Reads reviews from JSON-like text embedded in a page. The data is unescaped first, and then each
 * object from `{"date"` to the first `"}` is read by regex for author, title, date, body and
 * scores. A review is added to the inherited _productReviews list unless one with the same
 * UniqueReviewId is already there, and that list is returned.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Linq;
using WeldeMex.PSCommonLib.Types;
using AngleSharp;

namespace WeldeMex.WelleRix.ReviewCrawlers.AE
{
    internal class SharafDGAe : AbstractReviewCrawler
    {
        public SharafDGAe(string webData, WeldeMex.WelleRix.Types.Retailer seller, string url, int plpId)
            : base(webData, seller, url, plpId)
        { }

        public override List<WeldeMex.PSCommonLib.Types.ProductReview> Parse()
        {
            webData = Regex.Unescape(webData);

            foreach (Match m in Regex.Matches(webData, "{\"date\".+?\"}",
                RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                string reviewerName = Regex.Match(m.Value, "author\":\"(?<result>[^\"]+)",
                    RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
                string reviewTitle = Regex.Match(m.Value, "title\":\"(?<result>[^\"]+)",
                    RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
                string dateString = Regex.Match(m.Value, "date\":\"(?<result>[^\"]+)",
                    RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;

                ProductReview review = new ProductReview()
                {
                    ProductId = plpId,
                    SellerId = seller.RetailerID,
                    ReviewBodyHtml = Regex.Replace(parseManager.CleanRemoveHtmlTags(Regex.Match(m.Value, "extract\":\"(?<result>.+?)\",\"author",
                    RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value), @"\s+", " "),
                    ReviewDate = Convert.ToDateTime(dateString),
                    ReviewerName = reviewerName,
                    ReviewTitle = reviewTitle,

                    ReviewRatingPointsPossible = decimal.Parse(Regex.Match(m.Value, "score_max\":(?<result>[^,]+)")
                    .Groups["result"].Value),
                    ReviewRatingPoints = decimal.Parse(Regex.Match(m.Value, "score\":(?<result>[^,]+)")
                    .Groups["result"].Value),
                    UniqueReviewId = $"{reviewerName}:{dateString}:{reviewTitle}",
                    ProductReviewType = ProductReviewTypes.Site,
                    ReviewDetailLink = url
                };

                if (_productReviews.All(x => x.UniqueReviewId != review.UniqueReviewId))
                {
                    _productReviews.Add(review);
                }
            }

            return this._productReviews;
        }
    }
}
