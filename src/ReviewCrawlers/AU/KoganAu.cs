/*
 * Reads reviews embedded as JSON-like fields in a page, each block running from a comment key to
 * the next disclaimer key. The reviewer name doubles as the title. The id is built from that name
 * and the review date, and ratings are out of 10. A review is added to the inherited
 * _productReviews list only when no earlier entry has the same UniqueReviewId, and that list is
 * returned.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.AU
{
    internal class KoganAu : AbstractReviewCrawler
    {
        public KoganAu(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
        {
        }

        public override List<ProductReview> Parse()
        {
            var matches = Regex.Matches(webData, "comment\".+?\"disclaimer",
                RegexOptions.IgnoreCase | RegexOptions.Singleline);

            foreach (Match ma in matches)
            {
                var rawData = ma.Value;
                // (?:[^"\\]|\\.)+ reads a JSON string value and lets escaped quotes pass without
                // ending it.
                var title = Regex.Match(rawData, "name\":\"(?<result>(?:[^\"\\\\]|\\\\.)+)\"",
                    RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
                var rawDate = Regex.Match(rawData, "review_date\":\"(?<result>[^\"]+)\"",
                    RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;

                var data = new ProductReview
                {
                    ProductId = plpId,
                    SellerId = seller.RetailerID,
                    ReviewDetailLink = url,
                    UniqueReviewId = Regex.Replace(string.Format("{0}{1}", title, rawDate), "[\\W\\s]+", ""),
                    ReviewerName = title,
                    ReviewTitle = title,
                    ReviewDate = DateTime.ParseExact(rawDate, "yyyy-MM-dd", CultureInfo.InvariantCulture),
                    ReviewBodyHtml = Regex.Match(rawData, "comment\":\"(?<result>(?:[^\"\\\\]|\\\\.)+)\"",
                        RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewRatingPointsPossible = 10,
                    ProductReviewType = ProductReviewTypes.UserStore
                };

                // The rating is set only when the number before the next comma parses; otherwise
                // ReviewRatingPoints is left as initialized.
                if (decimal.TryParse(Regex.Match(rawData, "rating\":(?<result>[^,]+),",
                    RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out var point))
                    data.ReviewRatingPoints = point;

                if (_productReviews.All(x => x.UniqueReviewId != data.UniqueReviewId)) _productReviews.Add(data);
            }

            return _productReviews;
        }
    }
}
