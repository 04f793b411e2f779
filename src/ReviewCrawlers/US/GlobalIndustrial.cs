/*
 * Reads reviews from JSON-like text in the page. It cuts the page into chunks that start at
 * errorCode and end at the next sku, then pulls each field with a pattern anchored on the key that
 * follows it. Reviews that ReviewFound reports as new are added to _productReviews with seller,
 * link and type already set.
 */
namespace WeldeMex.WelleRix.ReviewCrawlers.US
{
    using WelleRix.Types;
    using WeldeMex.PSCommonLib.Types;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Text.RegularExpressions;

    class GlobalIndustrial : AbstractReviewCrawler
    {

        public GlobalIndustrial(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
        {

        }

        public override List<ProductReview> Parse()
        {
            // Each lazy match ends at the first sku after its errorCode, so one chunk is taken per
            // errorCode occurrence.
            MatchCollection reviews = Regex.Matches(webData, "errorCode.+?sku", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            foreach (Match m in reviews)
            {
                string reviewData = m.Value;
                decimal val;
                // Title and body captures accept backslash-escaped characters, so an escaped quote
                // does not end them; they rely on location and reviewProsComment being the next
                // keys. The productReviewKey number is the unique id. DateTime.Parse with en-US
                // throws when dateDisplay is missing, while a missing rating falls back to 0.
                ProductReview prodReview = new ProductReview()
                {
                    ProductId = plpId,
                    SellerId = seller.RetailerID,
                    ReviewDetailLink = url,
                    ReviewRatingPointsPossible = 5,
                    ReviewerName = Regex.Match(reviewData, "name\":\"(?<result>[^\"]+)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim(),
                    UniqueReviewId = Regex.Match(reviewData, "productReviewKey\":(?<result>\\d+),\"name", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewTitle = Regex.Match(reviewData, "title\\\":\\\"(?<result>(?:[^\"\\\\]|\\\\.)+)\\\",\\\"location", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim(),
                    ReviewDate = DateTime.Parse(Regex.Match(reviewData, "dateDisplay\":\"(?<result>.+?)\",\"avgRatingImageUrl", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, new CultureInfo("en-US")),
                    ReviewBodyHtml = parseManager.CleanRemoveHtmlTags(Regex.Match(reviewData, "review\":\"(?<result>(?:[^\"\\\\]|\\\\.)+)\",\"reviewProsComment", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value).Trim(),
                    ReviewRatingPoints = decimal.TryParse(Regex.Match(reviewData, "rating\":(?<result>\\d+),\"review", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out val)? val : 0,
                    ProductReviewType = ProductReviewTypes.RETAILER
                };

                if (!ReviewFound(prodReview, _productReviews))
                {
                    _productReviews.Add(prodReview);
                }
            }
            return _productReviews;
        }
    }
}
