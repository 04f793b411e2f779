/*
 * Pulls customer reviews from a page that carries them as JSON objects with a numeric id, an
 * opinion and vote fields, matched with regular expressions. Parse slices the page into one chunk
 * per review and builds a ProductReview from each chunk. It adds the review to the inherited
 * _productReviews list when ReviewFound does not report it, then returns that list.
 */
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace WeldeMex.WelleRix.ReviewCrawlers.BR
{
    internal class RiHappyBr : AbstractReviewCrawler
    {
        public RiHappyBr(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
        {
        }

        public override List<ProductReview> Parse()
        {
            // A chunk starts at an id key with a number followed by an opinion key, and ends at
            // the first }] after it.
            foreach (var groups in Regex.Matches(webData, @"id"":\d+,""opinion.+?}]", RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                string matchit = groups.ToString();

                // created_at is parsed with pt-BR rules, so day-first dates are read as day, then
                // month. The id is the text up to the first comma after the first id key in the
                // chunk. Votes form a helpful/total pair: 4 upvotes and 1 downvote give 4 helpful
                // out of 5. A missing upvote count gives 0, and a missing downvote count leaves
                // the total equal to the upvote count. A missing rate gives 0 on the 5-point
                // scale.
                ProductReview pr = new ProductReview
                {
                    ProductId = plpId,
                    SellerId = seller.RetailerID,
                    ReviewDetailLink = url,

                    ReviewTitle = Regex.Match(matchit, @"name"":""(?<result>(?:[^""\\]|\\.)+)""", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewerName = Regex.Match(matchit, @"name"":""(?<result>[^""]+)""", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewDate = DateTime.Parse(Regex.Match(matchit, @"""created_at"":""(?<result>[^""]+)""", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, new CultureInfo("pt-BR")),
                    UniqueReviewId = Regex.Match(matchit, @"id"":(?<result>[^,]+),", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewBodyHtml = Regex.Match(matchit, @"opinion"":""(?<result>(?:[^""\\]|\\.)+)""", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    UsersFoundReviewHelpfulCount = int.TryParse(Regex.Match(matchit, @"upvotes_count"":(?<result>\d+)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out int count) ? count : 0,
                    UsersFoundReviewHelpfulSampleCount = int.TryParse(Regex.Match(matchit, @"downvotes_count"":(?<result>\d+)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out int total_count) ? count + total_count : count,
                    ReviewRatingPoints = decimal.TryParse(Regex.Match(matchit, @"""rate"":(?<result>[\d\.]+)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out decimal rating_points) ? rating_points : 0,
                    ReviewRatingPointsPossible = 5,
                    ProductReviewType = ProductReviewTypes.CustomerReview
                };

                // Only reviews that ReviewFound does not report are added to the shared list.
                if (!ReviewFound(pr, _productReviews))
                {
                    _productReviews.Add(pr);
                }
            }

            return _productReviews;
        }
    }
}
