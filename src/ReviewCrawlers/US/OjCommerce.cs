/*
 * Reads reviews from JSON-like text in a retailer page and maps each onto a ProductReview for this
 * product and seller. Parse cuts webData into one chunk per review, fills fields from patterns,
 * then builds the id from the parsed name and date, and appends reviews that ReviewFound does not
 * report to the inherited _productReviews list, which it returns.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using AngleSharp;
using AngleSharp.Html.Parser;
using WeldeMex.PSCommonLib.Types;
using WeldeMex.WelleRix.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.US
{
    class OjCommerce : AbstractReviewCrawler
    {
        public OjCommerce(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
        {
            
        }

        public override List<ProductReview> Parse()
        {
            // In these verbatim strings each backslash-quote pair becomes an escaped quote in the
            // pattern, so it matches a plain double quote in the text.
            foreach (Match m in Regex.Matches(webData,
                @"title\"":\""[^\""]+\"",\""review\"":.+?\""name\"":\""[^\""]+\""",
                RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                var mValue = m.Value;

                var productReview = new ProductReview
                {
                    SellerId = seller.RetailerID,
                    ProductId = plpId,
                    ProductReviewType = ProductReviewTypes.RetailWebsite,
                    ReviewDetailLink = url,
                    ReviewRatingPointsPossible = 5.0M,
                    ReviewTitle = Regex.Match(mValue, @"title\"":\""(?<result>[^\""]+)").Groups["result"].Value.Trim(),
                    ReviewBodyHtml = Regex.Match(mValue, @"review\"":\""(?<result>.+?)\"",\""rating").Groups["result"].Value.Trim(),
                    ReviewDate = DateTime.Parse(Regex.Match(mValue, @"created\"":\""(?<result>[^\""]+)").Groups["result"].Value),
                    ReviewerName = Regex.Match(mValue, @"name\"":\""(?<result>[^\""]+)").Groups["result"].Value.Trim(),
                    ReviewerLocation = Regex.Match(mValue, @"location\"":\""(?<result>[^\""]+)").Groups["result"].Value,
                    ReviewRatingPoints = decimal.Parse(Regex.Match(mValue, "rating\":(?<result>\\d+),\"location").Groups["result"].Value)
                };

                // The id is set after construction because it needs the parsed name and date; the
                // date is formatted by DateTime.ToString under the current culture.
                productReview.UniqueReviewId = $"{productReview.ReviewerName} - {productReview.ReviewDate}";

                if (!ReviewFound(productReview, _productReviews))
                {
                    _productReviews.Add(productReview);
                }
            }

            return _productReviews;
        }

    }
}
