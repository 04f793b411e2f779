/*
 * Pulls reviews out of JSON-like text in the page, treating each stretch from a reviewer" key to
 * the next "locale key as one review. Fields come from regexes over that stretch. Title and
 * description allow backslash-escaped characters, so an escaped quote does not end the value, but
 * the escapes are kept as written. UniqueReviewId is the first id": value in the stretch, and
 * reviews whose id is already in _productReviews are skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;
using System.Globalization;

namespace WeldeMex.WelleRix.ReviewCrawlers.DE
{
    internal class BaurDe : AbstractReviewCrawler
    {
        public BaurDe(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId) { }
        public override List<ProductReview> Parse()
        {
            foreach (Match m in Regex.Matches(webData, "reviewer\".+?\"locale", RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                string data = m.Value;
                // created must parse as a date under de-DE, or DateTime.Parse throws and aborts
                // the page. Because the regexes are unanchored, each field takes its first
                // occurrence inside the stretch.
                var prodRev = new ProductReview()
                {
                    ProductId = this.plpId,
                    SellerId = this.seller.RetailerID,
                    ReviewDetailLink = this.url,
                    UniqueReviewId = Regex.Match(data, "id\":(?<result>[^,]+),", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewTitle = Regex.Match(data, "title\":\"(?<result>(?:[^\"\\\\]|\\\\.)+)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewerName = Regex.Match(data, "nickname\":\"(?<result>[^\"]+)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewerLocation = Regex.Match(data, "location\":\"(?<result>[^\"]+)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewDate = DateTime.Parse(Regex.Match(data, "created\":\"(?<result>[^\"]+)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, new CultureInfo("de-DE")),
                    ReviewBodyHtml = Regex.Match(data, "description\":\"(?<result>(?:[^\"\\\\]|\\\\.)+)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewRatingPointsPossible = 5.00m,
                    ProductReviewType = ProductReviewTypes.Seller,
                };

                decimal rating;
                // Rating accepts digits and dots, for example 4 or 4.0. If parsing fails,
                // ReviewRatingPoints keeps whatever default ProductReview gives it.
                if (decimal.TryParse(Regex.Match(data, "rating\":(?<result>[\\d\\.]+),", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out rating)) 
                { 
                    prodRev.ReviewRatingPoints = rating; 
                }

                if (_productReviews.All(x => x.UniqueReviewId != prodRev.UniqueReviewId)) 
                { 
                    _productReviews.Add(prodRev); 
                }
            }
            return _productReviews;
        }
    }
}
