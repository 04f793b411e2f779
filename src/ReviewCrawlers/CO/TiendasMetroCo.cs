/*
 * Extracts reviews from a JSON blob in which each review is an object keyed by its id, using
 * regexes rather than a parser. Each match runs from that key through the review's "date" value.
 * Fields are then read from within the match, and a new review goes into the inherited
 * _productReviews list unless ReviewFound reports it.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;
using System.Globalization;

namespace WeldeMex.WelleRix.ReviewCrawlers.CO
{
    internal class TiendasMetroCo : AbstractReviewCrawler
    {
        public TiendasMetroCo(string webData, Retailer seller, string url, int plpId) : base (webData, seller, url, plpId) {}

        public override List<ProductReview> Parse()
        {
            var _pattern = "\"[^\"]+\":{\"helpfull\":.+?\"date\":\"[^\"]+\"";
            var dataCollection = Regex.Matches(webData, _pattern, RegexOptions.Singleline | RegexOptions.IgnoreCase);

            foreach (var data in dataCollection)
            {
                var reviewData = data.ToString();

                // Keeps only the part before T and requires a dot after the time, e.g.
                // "2021-03-05T10:20:30.000Z" gives "2021-03-05". A date without fractional seconds
                // yields an empty string, which DateTime.Parse rejects with FormatException.
                var dateString = Regex.Match(reviewData, "\"date\":\"(?<result>.+?)T[^\\.]+\\.[^\"]+\"", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value;
                var provider = new CultureInfo("es-CO");

                // The object key becomes UniqueReviewId. The title pattern accepts
                // backslash-escaped quotes and keeps the backslashes. Name and body only match
                // when they are directly followed by the "rating" and "active" keys.
                ProductReview productReview = new ProductReview
                {
                    ProductId = plpId,
                    SellerId = seller.RetailerID,
                    ReviewDetailLink = url,
                    ProductReviewType = ProductReviewTypes.VendorStore,
                    ReviewRatingPointsPossible = 5,
                    UniqueReviewId = Regex.Match(reviewData, "\"(?<result>[^\"]+)\":{\"helpfull\":", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value,
                    ReviewTitle = Regex.Match(reviewData, "\"title\":\"(?<result>(?:[^\"\\\\]|\\\\.)+)\",\"body\"", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value,
                    ReviewBodyHtml = Regex.Match(reviewData, "\"body\":\"(?<result>.+?)\",\"active\"", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value,
                    ReviewDate = DateTime.Parse(dateString, provider),
                    ReviewerName = Regex.Match(reviewData, "\"name\":\"(?<result>[^\"]+)\",\"rating", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value
                };
                
                int rating;
                // A rating counts only when a quoted integer is directly followed by the "title"
                // key; otherwise it is 0.
                productReview.ReviewRatingPoints = (int.TryParse(Regex.Match(reviewData, "\"rating\":\"(?<result>\\d+)\",\"title\"", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value, out rating) ? rating : 0);

                if (!ReviewFound(productReview, _productReviews))
                    _productReviews.Add(productReview);
            }

            return _productReviews;
        }

    }
}
