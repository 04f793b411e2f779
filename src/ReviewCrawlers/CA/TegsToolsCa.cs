/*
 * Picks review objects out of JSON-like page text, each starting at a consumer displayName and
 * ending at the first closing brace after createdAt. There is no review id, so the key is the
 * display name joined to createdAt with spaces removed. Each review becomes a verified
 * ProductReview with an empty title. A review whose key is already in the inherited
 * _productReviews list is dropped, and the list is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.CA
{
    class TegsToolsCa : AbstractReviewCrawler
    {
        public TegsToolsCa(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
        {
        }

        public override List<ProductReview> Parse()
        {
            foreach (Match matches in Regex.Matches(webData, "\"consumer\":\\{\"displayName.+?createdAt[^\\}]+\\}", RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                var reviewerName   = Regex.Match(matches.Value, "\"displayName\":\"(?<result>[^\"]+)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
                var createdAt      = Regex.Match(matches.Value, "\"createdAt\":\"(?<result>[^\"]+)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;

                // Example: name "Ann B" with timestamp T gives the key "AnnB" followed by T
                // without spaces. The body runs lazily up to ","createdAt, so escaped characters
                // inside it stay as they are. An empty createdAt makes Convert.ToDateTime throw.
                ProductReview productReview = new ProductReview
                 {
                     UniqueReviewId = $"{reviewerName}{createdAt}".Replace(" ", "").Trim(),
                     ProductId = plpId,
                     SellerId = seller.RetailerID,
                     ReviewerName = reviewerName,
                     ReviewBodyHtml = Regex.Match(matches.Value, "\"content\":\"(?<result>.+?)\",\"createdAt", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                     ReviewDate = Convert.ToDateTime(createdAt),
                     ReviewTitle = "",
                     ProductReviewType = ProductReviewTypes.Verified,
                     ReviewRatingPointsPossible = 5
                 };
                
                if (_productReviews.All(x => x.UniqueReviewId != productReview.UniqueReviewId))
                {
                    // The stars value may hold digits and dots and must be followed by a comma; if
                    // it does not parse, the points are left unset.
                    if (decimal.TryParse(Regex.Match(matches.Value, "stars\":(?<result>[\\d\\.]+),", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out decimal ratingPoints))
                    {
                        productReview.ReviewRatingPoints = ratingPoints;
                    }
                    
                    _productReviews.Add(productReview);
                }
            }

            return _productReviews;
        }
    }
}
