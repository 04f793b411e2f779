/*
 * Finds reviews embedded as JSON-like text in the page, each a run from a quoted numeric id
 * followed by reviewSource up to reviewerLocation. Each run is HTML-decoded and its fields are
 * pulled out with one pattern apiece into a verified ProductReview. It is added to the inherited
 * _productReviews list only when ReviewFound reports no match against what is already there, and
 * that list is returned.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Web;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.CA
{
    class BestBuyCA : AbstractReviewCrawler
    {
        public BestBuyCA(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
        {
        }

        public override List<ProductReview> Parse()
        {
            // Requiring reviewSource right after the numeric id keeps other id fields from
            // starting a match; the lazy .+? ends each run at the first reviewerLocation.
            string pattern = "id\":\"\\d+\",\"reviewSource.+?reviewerLocation";

            foreach (Match matches in Regex.Matches(webData, pattern, RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                // Double newlines are removed and entities decoded before any field is matched, so
                // the field patterns see plain quote characters.
                string review = HttpUtility.HtmlDecode(matches.Value.Replace("\n\n",""));

                var reviewerName      = Regex.Match(review, "reviewerName\":\"(?<result>[^\"]+)\",", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
                var productDate       = Regex.Match(review, "submissionTime\":\"(?<result>[^\"]+)\",", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
                // Only whole digits directly followed by ,"title count as the rating.
                var reviewRatingPoints = Regex.Match(review, "rating\":(?<result>\\d+),\"title", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;

                // UniqueReviewId comes from the first id field in the run. The title and comment
                // patterns accept backslash-escaped characters, so an escaped quote does not end
                // the value, and the escapes are kept as they are. A missing submissionTime makes
                // Convert.ToDateTime throw, and a rating that does not parse becomes zero.
                ProductReview productReview = new ProductReview
                                              {
                                                  SellerId           = seller.RetailerID,
                                                  ProductId          = plpId,
                                                  ProductReviewType  = ProductReviewTypes.Verified,
                                                  ReviewDetailLink   = url,
                                                  ReviewRatingPointsPossible = 5,
                                                  UniqueReviewId             = Regex.Match(review, "id\":\"(?<result>[^\"]+)\",", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                                                  ReviewTitle                = Regex.Match(review, "title\":\"(?<result>(?:[^\"\\\\]|\\\\.)+)\",", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                                                  ReviewBodyHtml             = Regex.Match(review, "comment\":\"(?<result>(?:[^\"\\\\]|\\\\.)+)\",", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                                                  ReviewerName = reviewerName,
                                                  ReviewDate   = Convert.ToDateTime(productDate),
                                                  ReviewRatingPoints = decimal.TryParse(reviewRatingPoints, out decimal ratingPoints) ? ratingPoints : decimal.Zero
                                              };
                
                // Duplicate detection is left to ReviewFound, which is given both the new review
                // and the list collected so far.
                if (!ReviewFound(productReview, _productReviews))
                {
                    _productReviews.Add(productReview);
                }
            }

            return _productReviews;
            
        }
    }
}
