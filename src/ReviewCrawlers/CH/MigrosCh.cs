/*
 * Pulls reviews from JSON on a product page, one match per object. Each match runs from an "id"
 * and "created" pair to the next "targetMentions" key. The content field becomes both title and
 * body, the created field gives the date, and an empty alias is replaced by "Guest". Reviews go
 * into the inherited list unless ReviewFound reports them.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.CH
{
    internal class MigrosCh : AbstractReviewCrawler
    {
        public MigrosCh(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
        {
        }

        public override List<ProductReview> Parse()
        {
            var arrMatches = Regex.Matches(webData, "\"id\":\"[^\"]+\",\"created.+?\"targetMentions\"", RegexOptions.IgnoreCase | RegexOptions.Singleline);

            foreach (Match match in arrMatches)
            {
                var strResult = match.Value;

                // The content capture stops at the first ","rating text after it. Date and rating
                // use Parse with no fallback, so a block lacking either one throws. No helpful
                // counts are set for this source.
                var obj = new ProductReview
                {
                    SellerId = seller.RetailerID,
                    ProductId = plpId,
                    ProductReviewType = ProductReviewTypes.CommonProvider,
                    ReviewDetailLink = url,
                    ReviewRatingPointsPossible = 5,
                    UniqueReviewId = Regex.Match(strResult, "id\":\"(?<result>[^\"]+)\",\"created").Groups["result"].Value,
                    ReviewTitle = Regex.Match(strResult, "\"language\":\"[^\"]+\",\"content\":\"(?<result>.+?)\",\"rating").Groups["result"].Value.Trim(),
                    ReviewBodyHtml = Regex.Match(strResult, "\"language\":\"[^\"]+\",\"content\":\"(?<result>.+?)\",\"rating").Groups["result"].Value.Trim(),
                    ReviewDate = DateTime.Parse(Regex.Match(strResult, "\"created\":\"(?<result>[^\"]+)\",").Groups["result"].Value),
                    ReviewerName = Regex.Match(strResult, "\"alias\":\"(?<result>[^\"]+)\"").Groups["result"].Value.Trim(),
                    ReviewRatingPoints = decimal.Parse(Regex.Match(strResult, "\"rating\":(?<result>\\d+),\"source").Groups["result"].Value)
                };

                // An empty capture means the block had no alias, and "Guest" is stored so the
                // reviewer name is never empty.
                if (obj.ReviewerName == "")
                {
                    obj.ReviewerName = "Guest";
                }

                if (!ReviewFound(obj, _productReviews))
                {
                    _productReviews.Add(obj);
                }
            }

            return _productReviews;
        }
    }
}
