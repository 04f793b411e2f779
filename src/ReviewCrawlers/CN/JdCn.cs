/*
 * Extracts reviews from a JSON comment payload. Each match runs from an "id" field, through a
 * later "guid" key, to the next "afterDays" key. Fields are read with patterns that stop at the
 * next comma or quote. Score and useful votes fall back to 0 when unreadable, but the creation
 * time is parsed strictly. Reviews go into the inherited list unless ReviewFound reports them.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.CN
{
    internal class JdCn : AbstractReviewCrawler
    {
        public JdCn(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
        {
        }

        public override List<ProductReview> Parse()
        {
            // [^\"]+ after "id": requires an unquoted value, such as a number, before the later
            // guid key.
            var arrMatches = Regex.Matches(webData, "\"id\":[^\"]+\"guid.+?\"afterDays", RegexOptions.Singleline | RegexOptions.IgnoreCase);

            foreach (Match match in arrMatches)
            {
                decimal reviewRating;
                int reviewHelpful;

                // The first "id" in the block is read up to the next comma, then trimmed, and
                // becomes UniqueReviewId. The content capture requires content to follow guid
                // directly. DateTime.Parse uses the current culture and throws when creationTime
                // is missing. No helpful sample count is set.
                ProductReview review = new ProductReview()
                {
                    ProductId = plpId,
                    SellerId = seller.RetailerID,
                    ProductReviewType = ProductReviewTypes.CommonProvider,
                    ReviewDetailLink = url,
                    ReviewRatingPointsPossible = 5,
                    ReviewRatingPoints = decimal.TryParse(Regex.Match(match.Value, "score\":(?<result>[^,]+)", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value, out reviewRating) ? reviewRating : 0,
                    UsersFoundReviewHelpfulCount = int.TryParse(Regex.Match(match.Value, "usefulVoteCount\":(?<result>[^,]+)", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value, out reviewHelpful) ? reviewHelpful : 0,
                    UniqueReviewId = Regex.Match(match.Value, "\"id\":(?<result>[^,]+)", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value.Trim(),
                    ReviewBodyHtml = Regex.Match(match.Value, "guid\":\"[^\"]+\",\"content\":\"(?<result>[^\"]+)", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value.Trim(),
                    ReviewTitle = Regex.Match(match.Value, "title\":\"(?<result>[^\"]+)", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value.Trim(),
                    ReviewerName = Regex.Match(match.Value, "nickname\":\"(?<result>[^\"]+)", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value.Trim(),
                    ReviewDate = DateTime.Parse(Regex.Match(match.Value, "creationTime\":\"(?<result>[^\"]+)", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value.Trim()),
                };

                // Only reviews that ReviewFound does not report are added.
                if (!ReviewFound(review, _productReviews))
                {
                    _productReviews.Add(review);
                }
            }

            return _productReviews;
        }
    }
}
