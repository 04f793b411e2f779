/*
 * Extracts reviews from JSON rating objects embedded in a retailer page and maps each onto a
 * ProductReview for this product and seller. Parse cuts webData into objects that start with
 * RatingID, pulls the name and date first because the title is built from them, then fills the
 * other fields and appends reviews that ReviewFound does not report to the inherited
 * _productReviews list, which it returns.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using AngleSharp;
using WeldeMex.PSCommonLib.Types;
using WeldeMex.WelleRix.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.US
{
    class LuckyVitamin : AbstractReviewCrawler
    {
        public LuckyVitamin(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
        {

        }

        public override List<ProductReview> Parse()
        {
            // The lazy match ends at the first closing brace, so each object must hold no nested
            // object before its fields.
            foreach (Match m in Regex.Matches(webData, @"{""RatingID.+?}", RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                var mValue = m.Value.Trim();                
                var firstName = Regex.Match(mValue, @"""FirstName"":""(?<result>[^""]+)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim();
                // The date is parsed once here and reused for both the title and ReviewDate; a
                // missing CreatedOn gives an empty string and DateTime.Parse throws.
                var createdOn = DateTime.Parse(Regex.Match(mValue, @"""CreatedOn"":""(?<result>[^""]+)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim());

                var productReview = new ProductReview
                {
                    SellerId = seller.RetailerID,
                    UniqueReviewId = Regex.Match(mValue, @"""RatingID"":(?<result>[^,]+)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewBodyHtml = Regex.Match(mValue, @"""Comments"":""(?<result>[^""]+)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewTitle = $"{firstName}-{createdOn.ToString()}",
                    ReviewDate = createdOn,
                    ReviewerName = firstName,
                    ReviewRatingPoints = decimal.TryParse(Regex.Match(mValue, @"""Rating"":(?<result>[^,]+)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out var ratingPoints) ? ratingPoints : 0.0M,
                    ProductId = plpId,
                    ReviewRatingPointsPossible = 5.0M,
                    UsersFoundReviewHelpfulCount =
                        int.TryParse(Regex.Match(mValue, @"""HelpfulYes"":(?<result>[^,]+)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out var yesCount) ?
                        yesCount : 0,
                    UsersFoundReviewHelpfulSampleCount =
                        int.TryParse(Regex.Match(mValue, @"""HelpfulNo"":(?<result>[^,]+)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out var noCount) ?
                        yesCount + noCount : 0,
                    ReviewDetailLink = url,
                    ProductReviewType = ProductReviewTypes.RetailWebsite
                };

                if (!ReviewFound(productReview, _productReviews))
                {
                    _productReviews.Add(productReview);
                }
            }

            return _productReviews;
        }

    }
}
