/*
 * Extracts seller reviews for one product from retailer page HTML held in webData and turns each
 * review block into a ProductReview. Parse first strips newlines and decodes HTML entities in
 * place. It then scans for blocks that run from a div marked itemprop="review" to a button-bg span
 * reading "nein", and reads each field with its own regex. The blocks carry no review id, so one
 * is built from reviewer name and date. Only the first review for each such id is added to the
 * inherited _productReviews list, which is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;
using System.Globalization;
using System.Web;

namespace WeldeMex.WelleRix.ReviewCrawlers.DE
{
    internal class AlternateDe : AbstractReviewCrawler
    {
        public AlternateDe(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId) { }
        public override List<ProductReview> Parse()
        {
            // Newlines are removed before decoding so captures come out on one line. webData
            // itself is overwritten, so a second call works on already decoded text.
            this.webData = HttpUtility.HtmlDecode(Regex.Replace(this.webData, "\\n", ""));
            foreach (Match m in Regex.Matches(webData, "<div class=\"rating\\s*\" itemprop=\"review\".+?<span class=\"button-bg\">nein</span>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                string data = m.Value;
                decimal rating;
                int usersFoundReviewHelpfulCount;
                int usersFoundReviewSampleCount;
                // A missing or non-numeric rating or vote count falls back to 0, but a missing
                // dateCreated makes DateTime.Parse throw and ends the whole parse. Title and
                // reviewer name share the same "von ..." capture. The line "3 von 5 Kunden fanden
                // ..." yields 3 helpful out of a sample of 5.
                var review = new ProductReview()
                {
                    ProductId = plpId,
                    SellerId = seller.RetailerID,
                    ProductReviewType = ProductReviewTypes.Seller,
                    ReviewDetailLink = url,
                    ReviewRatingPointsPossible = 5.00m,
                    ReviewRatingPoints = decimal.TryParse(
                        Regex.Match(data, "itemprop=\"ratingValue\">(?<result>\\d+)<", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                        out rating) ? rating : 0.00m,
                    ReviewBodyHtml = parseManager.CleanRemoveHtmlTags(
                        Regex.Match(data, "itemprop=\"description\">(?<result>.+?)</div>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value),
                    ReviewerName = Regex.Match(data, "<strong>von (?<result>[^<]+)</strong>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewTitle = Regex.Match(data, "<strong>von (?<result>[^<]+)</strong>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewDate = DateTime.Parse(Regex.Match(data, "itemprop=\"dateCreated\">(?<result>[^<]+)</strong>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, new CultureInfo("de-DE")),
                    UsersFoundReviewHelpfulCount = int.TryParse(
                        Regex.Match(data, "<div class=\"reviewGoodBad\">(?<result>\\d+) von \\d+ Kunden fanden die folgende Bewertung hilfreich:</div>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                        out usersFoundReviewHelpfulCount) ? usersFoundReviewHelpfulCount : 0,
                    UsersFoundReviewHelpfulSampleCount = int.TryParse(
                        Regex.Match(data, "<div class=\"reviewGoodBad\">\\d+ von (?<result>\\d+) Kunden fanden die folgende Bewertung hilfreich:</div>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                        out usersFoundReviewSampleCount) ? usersFoundReviewSampleCount : 0
                };
                // The id is the reviewer name followed by the date's current-culture text, with
                // every non-word character removed. Two reviews by the same name on the same day
                // therefore share an id, and the later one is dropped.
                review.UniqueReviewId = Regex.Replace(string.Format("{0}{1}", review.ReviewerName, review.ReviewDate), "[\\W\\s]+", "");

                if (_productReviews.All(x => x.UniqueReviewId != review.UniqueReviewId))
                {
                    _productReviews.Add(review);
                }
            }

            return _productReviews;
        }
    }
}
