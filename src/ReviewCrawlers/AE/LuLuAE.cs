/*
 * Pulls store reviews for one product out of a downloaded page. A regular expression splits the
 * markup into review blocks, and further expressions read each field from a block. Each block
 * becomes a ProductReview carrying the product id, retailer and URL given to the constructor. It
 * is appended to the inherited _productReviews list unless ReviewFound reports it as already
 * there, and that list is what Parse returns.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.AE
{
    internal class LuLuAe : AbstractReviewCrawler
    {
        public LuLuAe(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
        {
        }

        public override List<ProductReview> Parse()
        {
            // A block runs from the review-container div to a closing form followed by three
            // closing divs. Singleline lets .+? cross line breaks, and the lazy match stops at the
            // first such ending, so each review is captured on its own.
            var matches = Regex.Matches(webData,
                "<div class=\"review-container\">.+?</form>\\s*</div>\\s*</div>\\s*</div>",
                RegexOptions.IgnoreCase | RegexOptions.Singleline);

            foreach (Match match in matches)
            {
                var reviewer = Regex.Match(match.Value, "username\">\\s*(?<result>[^<]+)<",
                    RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
                var reviewId = Regex.Match(match.Value, "hand-review\">.+?name=\"reviewId\" value=\"(?<result>[^\"]+)",
                    RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
                // If the date is missing or unparsable, TryParse leaves reviewDate at
                // DateTime.MinValue and the review is still kept.
                DateTime.TryParse(
                        Regex.Match(match.Value, "<h6\\s*><span>(?<result>[^<]+)",
                                RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"]
                            .Value, out var reviewDate);

                var data = new ProductReview
                {
                    ProductId = plpId,
                    SellerId = seller.RetailerID,
                    ProductReviewType = ProductReviewTypes.UserStore,
                    ReviewDetailLink = url,
                    ReviewerName = reviewer,
                    ReviewRatingPointsPossible = 5,
                    ReviewRatingPoints =
                        decimal.TryParse(
                            Regex.Match(match.Value, "star-rating\">\\s*<span style=\"width:\\s*(?<result>[^%]+)%",
                                RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out var a)
                            ? a / 20
                            : 0,
                    ReviewDate = reviewDate,
                    ReviewBodyHtml = Regex.Match(match.Value, "</h6>\\s*(?<result>.+?)</div>",
                        RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim(),
                    UniqueReviewId = reviewId,
                    UsersFoundReviewHelpfulCount = int.Parse(Regex.Match(match.Value,
                        "thumbs up\">.+?class=\"count\">\\((?<result>\\d+)\\)",
                        RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value),
                    ReviewTitle = string.Format("{0}-{1}", reviewer, reviewId)
                };

                if (!ReviewFound(data, _productReviews)) _productReviews.Add(data);
            }

            return _productReviews;
        }
    }
}
