/*
 * Extracts reviews from a product page whose text may carry escape sequences. The trimmed page
 * goes through Regex.Unescape and is then split into blocks that run from each "rating bold" div
 * to the next "Bottom" text. In each block, the reviewer line of the form "name - date" supplies
 * the name and the date, and its full text also serves as id and title. Helpful votes, body and
 * star image supply the remaining fields. New reviews go into the inherited _productReviews list,
 * which is returned.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.CA
{
    internal class AvShopCa : AbstractReviewCrawler
    {
        public AvShopCa(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
        {
        }

        public override List<ProductReview> Parse()
        {
            // Unescaping first lets the patterns below use plain quotes. The lazy .*? ends each
            // block at the first "Bottom" that follows.
            var arrMatches = Regex.Matches(Regex.Unescape(webData.Trim()), "<div class=\"rating bold\">(?s).*?Bottom", RegexOptions.Singleline | RegexOptions.IgnoreCase);

            foreach (Match match in arrMatches)
            {
                var matchedReview = match.Value;

                int useful;
                int notuseful;
                decimal reviewrating;

                // The name is the text before the first hyphen of the reviewer line. The date is
                // the text after that hyphen and any spaces, parsed in the current culture, so a
                // missing or unreadable date throws. The helpful text "3 out of 5" gives 3 helpful
                // votes out of a sample of 5. The rating comes from the star image name, so
                // stars_4.gif gives 4. Counts and ratings that are missing become 0.
                var review = new ProductReview()
                {
                    SellerId = seller.RetailerID,
                    UniqueReviewId = Regex.Match(matchedReview, "<div class=\"productReviewsDefaultReviewer\">(?<result>[^\"]+)</div>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value,
                    ReviewTitle = Regex.Match(matchedReview, "<div class=\"productReviewsDefaultReviewer\">(?<result>[^\"]+)</div>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value.Trim(),
                    ReviewBodyHtml = Regex.Match(matchedReview, "<div class=\"reviewHeading\">Comments:<.div><div class=\"reviewContent\">(?<result>.+?)<.div>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value,
                    ReviewDate = DateTime.Parse(Regex.Match(matchedReview, "<div class=\"productReviewsDefaultReviewer\">[^-]+-\\s*(?<result>[^\"]+)</div>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value),
                    ReviewerName = Regex.Match(matchedReview, "<div class=\"productReviewsDefaultReviewer\">(?<result>[^-]+)-", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value.Trim(),
                    UsersFoundReviewHelpfulCount = int.TryParse(Regex.Match(matchedReview, "class=\"cd-p-reviews-useful\">(?<result>\\d+)", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value, out useful) ? useful : 0,
                    UsersFoundReviewHelpfulSampleCount = int.TryParse(Regex.Match(matchedReview, "class=\"cd-p-reviews-useful\">\\d+\\s*out of\\s*(?<result>\\d+)", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value, out notuseful) ? notuseful : 0,
                    ReviewRatingPoints = decimal.TryParse(Regex.Match(matchedReview, "<div class=\"rating bold\"><img src=\"includes/templates/avnew2/images/stars_(?<result>[^<]+).gif\" alt=\"\" /></div>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value, out reviewrating) ? reviewrating : 0,
                    ProductId = plpId,
                    ReviewRatingPointsPossible = 5,
                    ReviewDetailLink = url,
                    ProductReviewType = ProductReviewTypes.CommonProvider
                };

                // Reviews that ReviewFound reports as already collected are skipped.
                if (!ReviewFound(review, _productReviews))
                {
                    _productReviews.Add(review);
                }
            }

            return _productReviews;
        }
    }
}
