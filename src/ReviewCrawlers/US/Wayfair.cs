/*
 * Extracts Wayfair client reviews by finding each review JSON object embedded in the page with a
 * regex and reading its fields with further regexes. Reviews whose id is new are added to the
 * inherited _productReviews list, which is returned.
 */
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace WeldeMex.WelleRix.ReviewCrawlers.US
{
    class Wayfair : AbstractReviewCrawler
    {
        public Wayfair(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
        {
        }

        public override System.Collections.Generic.List<PSCommonLib.Types.ProductReview> Parse()
        {
            // Each object must begin at a reviewId key and end with an empty productUrl; the lazy
            // match keeps neighbouring objects apart.
            var jsonMatch = Regex.Matches(webData, "{\\s*\"reviewId\":[^,]+,.+?\"productUrl\":\\s*\"\"\\s*}", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            ProductReview productReview;
            foreach (Match match in jsonMatch)
            {
                // Entities are decoded first so that quotes written as entities become literal
                // before the field patterns run.
                var decodedMatch = System.Web.HttpUtility.HtmlDecode(match.Value);
                // A missing or unparsable date makes Convert.ToDateTime throw, which ends the
                // whole parse. The body pattern accepts backslash escapes, so an escaped quote
                // does not end it, and the body is stored still escaped. The title is HTML-decoded
                // a second time.
                productReview = new ProductReview
                {
                    UniqueReviewId = Regex.Match(decodedMatch, "\"reviewId\":(?<result>[^,]+),", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewDate = Convert.ToDateTime(Regex.Unescape(Regex.Match(decodedMatch, "\"date\":\"(?<result>[^\"]+)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value)),
                    ReviewTitle = System.Web.HttpUtility.HtmlDecode(Regex.Match(decodedMatch, "\"headline\":\"(?<result>[^\"]+)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value),
                    ReviewBodyHtml = Regex.Match(decodedMatch, "\"productComments\":\"(?<result>(?:[^\"\\\\]|\\\\.)+)\",", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ProductId = plpId,
                    ReviewRatingPointsPossible = 5,
                    ReviewerName = Regex.Match(decodedMatch, "\"reviewerName\":\"(?<result>[^\"]+)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewerLocation = Regex.Match(decodedMatch, "\"reviewerLocation\":\"(?<result>[^\"]+)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    SellerId = seller.RetailerID,
                    ProductReviewType = PSCommonLib.Types.ProductReviewTypes.ClientReview,
                    ReviewDetailLink = url
                };
                decimal doubleRating;
                // Halved to fit the 5-point maximum: ratingStars 10 gives 5 and 7 gives 3.5. A
                // missing value gives 0, since a failed TryParse leaves 0.
                decimal.TryParse(Regex.Match(decodedMatch, "\"ratingStars\":(?<result>\\d+),", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out doubleRating);
                productReview.ReviewRatingPoints = doubleRating / 2;
                int helpfulCount;
                // A missing helpful count becomes 0 in the same way.
                int.TryParse(Regex.Match(decodedMatch, "\"reviewHelpful\":(?<result>\\d+),", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out helpfulCount);
                productReview.UsersFoundReviewHelpfulCount = helpfulCount;
                // A review repeated in the page is kept once, keyed by UniqueReviewId.
                if (_productReviews.All(x => x.UniqueReviewId != productReview.UniqueReviewId)) { _productReviews.Add(productReview); }
            }
            return _productReviews;
        }
    }
}
