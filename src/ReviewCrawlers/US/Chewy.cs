/*
 * Reads reviews from schema-style JSON text, taking each slice from an "author" key up to the next
 * type "Rating" marker. Author, date, title, body and rating are pulled out with patterns that
 * expect one space after each colon. The id is the author name followed directly by the date text.
 * A review is added to _productReviews unless ReviewFound reports it as already there.
 */
using WeldeMex.PSCommonLib.Types;
using System;
using System.Text.RegularExpressions;

namespace WeldeMex.WelleRix.ReviewCrawlers.US
{
    internal class Chewy : AbstractReviewCrawler
    {
        public Chewy(string webData, WeldeMex.WelleRix.Types.Retailer seller, string url, int plpId) : base(webData, seller, url, plpId) { }

        public override System.Collections.Generic.List<ProductReview> Parse()
        {
            // The match is non-greedy, so each slice ends at the first "Rating" type marker after
            // its author key.
            foreach (Match reviewMatch in Regex.Matches(webData, @"""author"":.+?type"": ""Rating""", RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                string html = reviewMatch.Value;
                string reviewerName = Regex.Match(html, @"""author"": ""(?<result>[^""]+)"",", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
                string date = Regex.Match(html, @"""datePublished"": ""(?<result>[^""]+)"",", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;

                // DateTime.Parse throws FormatException when no datePublished was found. A missing
                // or non-numeric rating becomes 0 instead of throwing. The title and body patterns
                // stop at the first quote character, so a value containing an escaped quote is cut
                // at that point.
                ProductReview productReview = new ProductReview
                {
                    SellerId = seller.RetailerID,
                    UniqueReviewId = reviewerName + date,
                    ReviewTitle = Regex.Match(html, @"""name"": ""(?<result>[^""]+)"",", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim(),
                    ReviewBodyHtml = Regex.Match(html, @"""reviewBody"": ""(?<result>[^""]+)"",", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim(),
                    ReviewDate = DateTime.Parse(date),
                    ReviewerName = reviewerName,
                    ReviewRatingPoints = decimal.TryParse(Regex.Match(html, @"""ratingValue"": ""(?<result>[^""]+)"",", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out decimal ratingValue) ? ratingValue : 0,
                    ProductId = plpId,
                    ReviewRatingPointsPossible = 5M,
                    ReviewDetailLink = url,
                    ProductReviewType = ProductReviewTypes.Merchant
                };

                if (!ReviewFound(productReview, _productReviews))
                {
                    _productReviews.Add(productReview);
                }
            }

            return _productReviews;
        }
    }
}
