/*
 * Parses reviews from an HTML list. The constructor replaces the generic match-pattern list with
 * one pattern per review <li>. Parse runs that pattern through
 * ExecuteSellerGenericMatchCollectionRegexes and reads title, text, star image, author and date
 * from each match. Reviews that pass CheckParsedReviewData and are not already in _productReviews
 * are added.
 */
namespace WeldeMex.WelleRix.ReviewCrawlers.US
{
    using InternetDataAccess;
    using WelleRix.Types;
    using WeldeMex.PSCommonLib.Types;
    using System.Collections.Generic;
    using System.Text.RegularExpressions;

    class DriveInAutosound : AbstractReviewCrawler
    {
        public DriveInAutosound(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
        {
            // Assigning a new list discards any patterns the base constructor placed there.
            _genericRegexMatchCollection = new List<string>()
            {
                "<li class=\"\">\\s*<h4 class=\"ReviewTitle\">.+?</li>"
            };
        }


        public override List<ProductReview> Parse()
        {
            var genericRegexMatches = ExecuteSellerGenericMatchCollectionRegexes();

            foreach (Match match in genericRegexMatches)
            {
                dataSample = match.Value.Trim();

                ProductReview prodReview = new ProductReview()
                {
                    ProductId = plpId,
                    ReviewTitle = Regex.Match(dataSample, "<h4 class=\"ReviewTitle\">\\s*(?<result>[^<]+)\\s*<", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim(),
                    ReviewBodyHtml = Regex.Match(dataSample, "<p>(?<result>[^<]+)</p>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewRatingPointsPossible = 5,
                    SellerId = seller.RetailerID
                };

                int reviewRating;
                // The star count is the single digit in the IcoRating image name, so
                // /IcoRating4.png gives 4; a missing image leaves 0.
                int.TryParse(Regex.Match(dataSample, "/IcoRating(?<result>\\d)\\.png").Groups["result"].Value, out reviewRating);
                prodReview.ReviewRatingPoints = reviewRating;

                // Only letters, digits, underscores and spaces are captured before " on", so a
                // name containing other characters yields an empty string.
                prodReview.ReviewerName = Regex.Match(dataSample, "Posted by (?<result>[\\w\\s]+) on").Groups["result"].Value;

                string dateCleanup = Regex.Match(dataSample, "<p class=\"Meta\">[\\w\\s]+on (?<result>[^<]+)</p>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim();
                // Ordinal suffixes are stripped before conversion, so January 22nd, 2015 becomes
                // January 22, 2015.
                prodReview.ReviewDate = parseManager.ConvertTextToDate(Regex.Replace(dateCleanup, @"(\d)(nd|th|st)", "$1"));

                CheckParsedReviewData(prodReview);
                if (!ReviewFound(prodReview, _productReviews))
                {
                    prodReview.ProductReviewType = ProductReviewTypes.RETAILER;
                    prodReview.ProductId = plpId;
                    prodReview.ReviewDetailLink = url;
                    _productReviews.Add(prodReview);
                }
            }
            return _productReviews;
        }
    }
}
