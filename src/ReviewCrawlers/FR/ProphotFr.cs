/*
 * Reads reviews from JSON in the page, taking each span from a lastname key to the first
 * fingerPrints array closed by two braces. It builds the name from the first and last names and
 * converts a Unix timestamp into the date. It adds the helpful and not-helpful counts together to
 * form a sample size. The inherited ReviewFound check decides which reviews are added to the list
 * that is returned.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.FR
{
    class ProphotFr : AbstractReviewCrawler
    {
        public ProphotFr(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
        {
        }

        public override List<ProductReview> Parse()
        {
            // Every field below is matched only inside this span, which ends at the first "}}"
            // after the fingerPrints array opens.
            var matches = Regex.Matches(webData,
                "lastname.+?fingerPrints\":\\[[^}]+}}",
                RegexOptions.IgnoreCase | RegexOptions.Singleline);
            foreach (Match match in matches)
            {
                var firstname = Regex
                    .Match(match.Value, "firstname\":\"(?<result>[^\"]+)",
                        RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim();
                var lastname = Regex
                    .Match(match.Value, "lastname\":\"(?<result>[^\"]+)",
                        RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim();
                // The names are joined with a single space, so a missing first name leaves a
                // leading space, as in " Martin".
                var reviewerName = $"{firstname} {lastname}";
                var reviewdate = UnixTimeStampToDateTime(Convert.ToDouble(Regex
                        .Match(match.Value, "timestamp\":\"(?<result>[^\"]+)",
                            RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value),
                    false);
                // The key is the idProduit value, and the body runs to the first double quote with
                // no escape handling. The title joins the name and the date as DateTime.ToString
                // renders it. The sample count reads helpfulCount from the assignment above it, so
                // their order matters; it is helpful plus not-helpful votes, e.g. 5 and 1 give 6.
                // Missing counts and a rate that does not parse each give 0.
                var productReviews = new ProductReview()
                {
                    SellerId = seller.RetailerID,
                    UniqueReviewId = Regex
                        .Match(match.Value, "idProduit\":\"(?<result>[^\"]+)",
                            RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewBodyHtml = Regex
                        .Match(match.Value, "review\":\"(?<result>[^\"]+)",
                            RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewDate = reviewdate,
                    ReviewerName = reviewerName,
                    ReviewTitle = $"{reviewerName} {reviewdate}",
                    UsersFoundReviewHelpfulCount = int.TryParse(Regex
                        .Match(match.Value, "helpful\":{\"count\":\"(?<result>[^\"]+)",
                            RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                        out var helpfulCount)
                        ? helpfulCount
                        : 0,
                    UsersFoundReviewHelpfulSampleCount = int.TryParse(Regex
                        .Match(match.Value, "notHelpful\":{\"count\":\"(?<result>[^\"]+)",
                            RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out var notHelpful)
                        ? helpfulCount + notHelpful
                        : helpfulCount,
                    ReviewRatingPoints = decimal.TryParse(
                        Regex.Match(match.Value, "rate\":\"(?<result>[^\"]+)",
                                RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"]
                            .Value,
                        out var reviewRatingPoints)
                        ? reviewRatingPoints
                        : 0,
                    ProductId = plpId,
                    ReviewRatingPointsPossible = 5,
                    ReviewDetailLink = url,
                    ProductReviewType = ProductReviewTypes.MerchantReview
                };
                // ReviewFound, which is defined outside this class, decides whether the review is
                // already in the list.
                if (!ReviewFound(productReviews, _productReviews))
                {
                    _productReviews.Add(productReviews);
                }
            }

            return _productReviews;
        }
    }
}
