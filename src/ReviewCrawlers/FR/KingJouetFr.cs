/*
 * Reads schema-style Review objects from JSON in the page and maps them to 5-point ProductReview
 * objects. Author and date are read first because they form the key. A review whose key is already
 * in the inherited list is not added.
 */
using System.Linq;
using System.Text.RegularExpressions;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.FR
{
    class KingJouetFr : AbstractReviewCrawler
    {
        public KingJouetFr(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
        {
        }

        public override System.Collections.Generic.List<ProductReview> Parse()
        {
            // Each object ends at the first closing brace after ratingValue, so only fields that
            // come before that brace fall inside the block.
            var matches = Regex.Matches(webData,
                "\\{\"\\@type\":\"Review\".+?\"ratingValue[^\\}]+\\}",
                RegexOptions.IgnoreCase | RegexOptions.Singleline);
            foreach (Match match in matches)
            {
                var json = match.Value;
                // The first "name" value in the object is taken as the author, which also becomes
                // the title and the first half of the key.
                var author = Regex.Match(json,
                    "\"name\":\"(?<result>[^\"]+)\"",
                    RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
                var date = Regex.Match(json,
                    "\"datePublished\":\"(?<result>[^\"]+)\"",
                    RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
                // Convert.ToDateTime parses with the current culture, so an empty date throws and
                // ends Parse. The body capture accepts escaped characters, and Regex.Unescape then
                // turns escapes such as \n and \" into their characters. The key strips non-word
                // characters, e.g. "Ana B." becomes "AnaB" before the date's digits.
                var productReview = new ProductReview()
                {
                    ProductId = plpId,
                    SellerId = seller.RetailerID,
                    ReviewDetailLink = url,
                    ProductReviewType = ProductReviewTypes.MerchantReview,
                    ReviewRatingPointsPossible = 5,
                    UniqueReviewId = Regex.Replace($"{author}{date}", @"[\W\s]+", ""),
                    ReviewerName = author,
                    ReviewDate = System.Convert.ToDateTime(date),
                    ReviewBodyHtml = Regex.Unescape(Regex.Match(json,
                        "\"reviewBody\":\"(?<result>(?:[^\"\\\\]|\\\\.)+)\"",
                        RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value),
                    ReviewTitle = author
                };
                // ratingValue is a quoted string parsed with the current culture. If it does not
                // parse, the points keep their default.
                if (decimal.TryParse(Regex.Match(json, "\"ratingValue\":\"(?<result>[^\"]+)\"",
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
