/*
 * Extracts seller reviews from JSON-like data that holds review text, date, username, country and
 * numeric rating. Each text span from an id marker to the next gallery marker is treated as one
 * review. The review key is built from name and date, and reviews for which ReviewFound returns
 * true are skipped. The inherited _productReviews list is returned.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using WeldeMex.PSCommonLib.Types;
using WeldeMex.WelleRix.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.RU
{
    class TmallRu : AbstractReviewCrawler
    {
        public TmallRu(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
        {
        }

        public override List<ProductReview> Parse()
        {
            // With IgnoreCase, the span starts at any "id" in the text, even inside a longer word,
            // and ends at the nearest following "gallery".
            MatchCollection mc = Regex.Matches(webData,
                @"id.+?gallery", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            // The culture is created once and reused by every review's date parse.
            CultureInfo reviewCulture = new CultureInfo("ru-RU");
            foreach (Match m in mc)
            {
                string rawValue = m.Value;

                // The title and text patterns step over backslash escapes, so \" stays inside the
                // value. The escapes are kept in the stored text. RoundtripKind keeps the time
                // zone information written in the date. The rating is everything up to the next
                // comma, and decimal.Parse throws if it is empty or not a number.
                ProductReview productReview = new ProductReview()
                {
                    SellerId = seller.RetailerID,
                    ProductId = plpId,
                    ProductReviewType = ProductReviewTypes.Seller,
                    ReviewDetailLink = url,
                    ReviewRatingPointsPossible = 5,

                    ReviewTitle = Regex.Match(rawValue, @"title"":""(?<result>(?:[^""\\]|\\.)+)").Groups["result"].Value.Trim(),

                    ReviewBodyHtml = Regex.Match(rawValue, @"""text"":""(?<result>(?:[^""\\]|\\.)+)""")
                        .Groups["result"].Value.Trim(),

                    ReviewDate = DateTime.Parse(Regex.Match(rawValue, @"""date"":""(?<result>[^""]+)""")
                        .Groups["result"].Value.ToString(), reviewCulture, DateTimeStyles.RoundtripKind),

                    ReviewerName = Regex.Match(rawValue, @"""username"":""(?<result>[^""]+)""")
                        .Groups["result"].Value.Trim(),

                    ReviewerLocation = Regex.Match(rawValue, @"""country"":""(?<result>[^""]+)""")
                        .Groups["result"].Value,

                    ReviewRatingPoints = decimal.Parse(Regex.Match(rawValue, @"""rating"":(?<result>[^,]+),")
                        .Groups["result"].Value),
                    
                };
                // The key is the reviewer name and the parsed date joined by " - ". The date is
                // formatted in the current culture.
                productReview.UniqueReviewId = $"{productReview.ReviewerName} - {productReview.ReviewDate}";

                // ReviewFound decides whether the review is already in the list. Only unseen
                // reviews are added.
                if (!ReviewFound(productReview, _productReviews))
                {
                    _productReviews.Add(productReview);
                }
            }

            return _productReviews;
        }
    }
}
