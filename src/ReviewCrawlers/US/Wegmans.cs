/*
 * Extracts Wegmans client reviews by matching each review record from its id key to its username
 * key. Its fields are read with regexes that expect the keys in a fixed order with ", " between
 * them. Reviews that ReviewFound does not report as already present are added to the inherited
 * list, which is returned.
 */
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace WeldeMex.WelleRix.ReviewCrawlers.US
{
    class Wegmans : AbstractReviewCrawler
    {
        public Wegmans(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
        {
        }

        public override System.Collections.Generic.List<PSCommonLib.Types.ProductReview> Parse()
        {
            // The lazy match makes each record stop at the first username after its id.
            var reviewMatches = Regex.Matches(webData, "\"id\": \"[^\"]+\", \"item_id\":.+?\"username\": \"[^\"]+\"", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            foreach (Match reviewMatch in reviewMatches)
            {
                var review = reviewMatch.Value;
                // The rating is used as-is, out of 5, and the message runs lazily up to the rating
                // key. A missing rating or date makes decimal.Parse or DateTime.Parse throw, which
                // ends the whole parse.
                var productReview = new ProductReview
                {
                    SellerId = seller.RetailerID,
                    ProductId = plpId,
                    ProductReviewType = PSCommonLib.Types.ProductReviewTypes.ClientReview,
                    ReviewDetailLink = url,
                    ReviewRatingPointsPossible = 5,
                    UniqueReviewId = Regex.Match(review, "\"id\": \"(?<result>[^\"]+)\", \"item_id\":").Groups["result"].Value,
                    ReviewTitle = Regex.Match(review, "\"title\": \"(?<result>[^\"]+)\", \"total_reviews\":").Groups["result"].Value.Trim(),
                    ReviewBodyHtml = Regex.Match(review, "\"message\": \"(?<result>.+?)\", \"rating\":").Groups["result"].Value.Trim(),
                    ReviewDate = DateTime.Parse(Regex.Match(review, "\"submission_time\": \"(?<result>[^\"]+)\", \"syndication_source\":").Groups["result"].Value),
                    ReviewerName = Regex.Match(review, "\"username\": \"(?<result>[^\"]+)\"").Groups["result"].Value.Trim(),
                    ReviewRatingPoints = decimal.Parse(Regex.Match(review, "\"rating\": (?<result>\\d+), \"submission_time\":").Groups["result"].Value)
                };
                // Duplicate detection is left to ReviewFound, checked against the reviews gathered
                // so far.
                if (!ReviewFound(productReview, _productReviews))
                {
                    _productReviews.Add(productReview);
                }
            }
            return _productReviews;
        }
    }
}
