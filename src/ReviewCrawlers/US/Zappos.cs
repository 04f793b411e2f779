/*
 * Extracts Zappos client reviews from JSON objects that run from a summary key to a numeric
 * comfortRating. It converts the review time, given in Unix milliseconds, and reads the other
 * fields with regexes. Reviews with a new id are added to the inherited list, which is returned.
 */
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace WeldeMex.WelleRix.ReviewCrawlers.US
{
    class Zappos : AbstractReviewCrawler
    {
        public Zappos(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
        {
        }
        public override System.Collections.Generic.List<PSCommonLib.Types.ProductReview> Parse()
        {
            // The lazy match makes each object end at its own comfortRating.
            var jsonMatch = Regex.Matches(webData, "{\"summary\":.+?comfortRating\":\\d+}", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            ProductReview productReview;
            DateTimeOffset reviewDate;
            foreach (Match match in jsonMatch)
            {
                // A missing reviewDate makes Int64.Parse throw and ends the parse. The offset from
                // FromUnixTimeMilliseconds is zero, so ReviewDate holds UTC clock time.
                reviewDate = DateTimeOffset.FromUnixTimeMilliseconds(Int64.Parse(Regex.Match(match.Value, "reviewDate\":(?<result>\\d+)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value));
                // Key patterns start without the key's opening quote, so each one reads the first
                // key in the object whose name ends in that text. A missing upVotes or
                // overallRating makes the parse throw.
                productReview = new ProductReview
                {
                    SellerId = seller.RetailerID,
                    ProductId = plpId,
                    ReviewRatingPointsPossible = 5,
                    ReviewDetailLink = url,
                    ProductReviewType = PSCommonLib.Types.ProductReviewTypes.ClientReview,
                    ReviewDate = reviewDate.DateTime,
                    UniqueReviewId = Regex.Match(match.Value, "id\":\"(?<result>[^\"]+)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim(),
                    ReviewerName = Regex.Match(match.Value, "name\":\"(?<result>[^\"]+)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewBodyHtml = Regex.Match(match.Value, "summary\":\"(?<result>.+?)\",\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    UsersFoundReviewHelpfulCount = Int32.Parse(Regex.Match(match.Value, "upVotes\":(?<result>\\d+)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value),
                    ReviewerLocation = Regex.Match(match.Value, "location\":\"(?<result>[^\"]+)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim(),
                    ReviewRatingPoints = decimal.Parse(Regex.Match(match.Value,"overallRating\":(?<result>\\d+)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value)
                };
                // No title is read, so one is built from name and date. It is set before the
                // Anonymous default, so an empty name gives a title that starts with " - ".
                productReview.ReviewTitle = $"{productReview.ReviewerName} - {productReview.ReviewDate}";
                if (productReview.ReviewerName == "") { productReview.ReviewerName = "Anonymous"; }
                // A review repeated in the page is kept once, keyed by UniqueReviewId.
                if (_productReviews.All(x => x.UniqueReviewId != productReview.UniqueReviewId)) { _productReviews.Add(productReview); }
            }

            return _productReviews;


        }

    }
}
