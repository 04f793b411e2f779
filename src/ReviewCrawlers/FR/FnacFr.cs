/*
 * Pulls reviews out of JSON embedded in a page and treats the text from each "Id": key to the next
 * HelpfulReviewTitle as one review. Fields are read with key-specific patterns inside that span,
 * and the Id value becomes the review key. A review whose Id is already in the inherited list is
 * skipped.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.FR
{
    class FnacFr : AbstractReviewCrawler
    {
        public FnacFr(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
        {
        }

        public override System.Collections.Generic.List<ProductReview> Parse()
        {
            // With IgnoreCase, any key ending in "Id" can start a block, and the lazy match stops
            // at the first HelpfulReviewTitle after it.
            var matches = Regex.Matches(webData,
                "Id\":.+?\"HelpfulReviewTitle",
                RegexOptions.IgnoreCase | RegexOptions.Singleline);
            foreach (Match match in matches)
            {
                var html = match.Value;
                // The id is the raw text up to the next comma, so a quoted value keeps its quotes.
                // The title and description patterns accept backslash escapes, so an escaped quote
                // does not end them, but the escapes stay in the stored text, e.g. Tr\"es is kept
                // as written. The date is parsed with fr-FR, and an empty capture throws and ends
                // Parse.
                var productReview = new ProductReview()
                {
                    ProductId = plpId,
                    SellerId = seller.RetailerID,
                    ReviewDetailLink = url,
                    UniqueReviewId = Regex.Match(html, "Id\":(?<result>[^,]+),",
                        RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewTitle = Regex
                        .Match(html, "Title\":\"(?<result>(?:[^\"\\\\]|\\\\.)+)\"",
                            RegexOptions.IgnoreCase | RegexOptions.Singleline)
                        .Groups["result"].Value,
                    ReviewerName = Regex
                        .Match(html, "Reviewer\":\"(?<result>[^\"]+)\"",
                            RegexOptions.IgnoreCase | RegexOptions.Singleline)
                        .Groups["result"].Value,
                    ReviewDate = DateTime.Parse(Regex
                        .Match(html, "ReviewDate\":\"(?<result>[^\"]+)\"",
                            RegexOptions.IgnoreCase | RegexOptions.Singleline)
                        .Groups["result"].Value, new CultureInfo("fr-FR")),
                    ReviewBodyHtml = Regex
                        .Match(html, "Description\":\"(?<result>(?:[^\"\\\\]|\\\\.)+)\"",
                            RegexOptions.IgnoreCase | RegexOptions.Singleline)
                        .Groups["result"].Value,
                    ReviewRatingPointsPossible = 5,
                    ProductReviewType = ProductReviewTypes.MerchantReview
                };
                // The score may hold digits and dots. If it does not parse, ReviewRatingPoints
                // keeps its default.
                if (decimal.TryParse(Regex.Match(html, "Score\":(?<result>[\\d\\.]+)",
                        RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out var points))
                {
                    productReview.ReviewRatingPoints = points;
                }

                if (_productReviews.All(x => x.UniqueReviewId != productReview.UniqueReviewId))
                {
                    _productReviews.Add(productReview);
                }
            }

            return _productReviews;
        }
    }
}
