/*
 * Turns review records embedded as JSON in a product page into ProductReview objects. Each record
 * is matched from {"data":{"id":"..." to the closing braces after "customerLocation", so a record
 * without a location is not picked up. The id group becomes UniqueReviewId, and the other fields,
 * including gender, are read by regex. The review joins the inherited _productReviews list unless
 * its id is already present.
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
    internal class OttoDe : AbstractReviewCrawler
    {
        public OttoDe(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId) { }
        public override List<ProductReview> Parse()
        {
            foreach (Match m in Regex.Matches(webData, "\\{\"data\":\\{\"id\":\"(?<id>[^\"]+)\",.+?\"customerLocation\":\".+?\"\\}\\}", RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                string data = m.Value;
                decimal rating;
                int usersFoundReviewHelpfulCount;
                int usersFoundReviewHelpfulSampleCount;
                // creationDate is cut at the T, so only the date part is parsed, under de-DE; a
                // missing value throws. The body goes through parseManager.CleanRemoveHtmlTags,
                // while the title keeps its escapes as written. The sample count adds helpful
                // votes to nrOfVotes: 3 helpful and nrOfVotes 2 give 3 out of 5. If nrOfVotes is
                // missing, the sample is 0 even when helpful votes exist.
                var review = new ProductReview()
                {
                    ProductId = plpId,
                    SellerId = seller.RetailerID,
                    ProductReviewType = ProductReviewTypes.Seller,
                    ReviewDetailLink = url,
                    ReviewRatingPointsPossible = 5.00m,
                    ReviewRatingPoints = decimal.TryParse(
                        Regex.Match(data, "\"rating\":(?<result>\\d+),", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                        out rating)? rating : 0.00m,
                    UniqueReviewId = m.Groups["id"].Value,
                    ReviewBodyHtml = parseManager.CleanRemoveHtmlTags(
                        Regex.Match(data, "\"text\":\"(?<result>(?:[^\"\\\\]|\\\\.)+)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value),
                    ReviewTitle = Regex.Match(data, "\"title\":\"(?<result>(?:[^\"\\\\]|\\\\.)+)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewerName = Regex.Match(data, "\"customerDisplayName\":\"(?<result>[^\"]+)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewerLocation = Regex.Match(data, "\"customerLocation\":\"(?<result>[^\"]+)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewDate = DateTime.Parse(Regex.Match(data, "\"creationDate\":\"(?<result>[^T]+)T", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, new CultureInfo("de-DE")),
                    UsersFoundReviewHelpfulCount = int.TryParse(
                        Regex.Match(data, "\"nrOfHelpfulVotes\":(?<result>\\d+),", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                        out usersFoundReviewHelpfulCount) ? usersFoundReviewHelpfulCount : 0,
                    UsersFoundReviewHelpfulSampleCount = int.TryParse(
                        Regex.Match(data, "\"nrOfVotes\":(?<result>\\d+),", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                        out usersFoundReviewHelpfulSampleCount) ? usersFoundReviewHelpfulSampleCount + usersFoundReviewHelpfulCount : 0
                };
                string gender = Regex.Match(data, "\"customerGender\":\"(?<result>[^\"]+)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
                // FEMALE must be tested first, because the text FEMALE also contains MALE and
                // would otherwise be classed as male. Anything else, including an absent field,
                // becomes Unknown. Contains is case-sensitive, so lower-case values also end up as
                // Unknown.
                if (gender.Contains("FEMALE"))
                {
                    review.ReviewerGender = UserGenderTypes.Female;
                }
                else if (gender.Contains("MALE"))
                {
                    review.ReviewerGender = UserGenderTypes.Male;
                }
                else
                {
                    review.ReviewerGender = UserGenderTypes.Unknown;
                }
                if (_productReviews.All(x => x.UniqueReviewId != review.UniqueReviewId))
                {
                    _productReviews.Add(review);
                }
            }

            return _productReviews;
        }
    }
}
