/*
 * Turns a product page that lists its reviews as JSON-like text into seller review records. Each
 * text block for one review is cut out of webData, and its fields are pulled out with small
 * regexes into a ProductReview. A review is added to the inherited _productReviews list only when
 * ReviewFound returns false for it. Parse returns that same list.
 */
using WeldeMex.PSCommonLib.Types;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using WeldeMex.WelleRix.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.PL
{
    class AptekaInternetowaRosaPl : AbstractReviewCrawler
    {
        public AptekaInternetowaRosaPl(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
        {
        }

        public override List<ProductReview> Parse()
        {
            // The lazy match ends each block at the first "active":"1" after an id, so a record
            // whose active flag holds any other value runs on into the following record's text.
            MatchCollection mc = Regex.Matches(webData, "\"id\":\".+?\"active\":\"1", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            foreach (Match m in mc)
            {
                string rawValue = m.Value;
                
                // If the date or rating text is missing, DateTime.Parse or decimal.Parse throws
                // and the whole Parse call fails. The rating pattern needs a quote straight after
                // rating, so the ratingOpinion and ratingName keys never match it. The body is
                // only found when ratingOpinion is followed directly by ratingName.
                ProductReview productReview = new ProductReview()
                {
                    SellerId = seller.RetailerID,
                    ProductId = plpId,
                    ProductReviewType = ProductReviewTypes.Seller,
                    ReviewDetailLink = url,

                    ReviewRatingPointsPossible = 5,

                    UniqueReviewId = Regex.Match(rawValue, @"""id"":""(?<result>[^""]+)")
                        .Groups["result"].Value,

                    ReviewBodyHtml = Regex.Match(rawValue, @"""ratingOpinion"":""(?<result>.+?)"",""ratingName")
                        .Groups["result"].Value.Trim(),

                    ReviewDate = DateTime.Parse(Regex.Match(rawValue, @"""ratingDate"":""(?<result>[^""]+)")
                        .Groups["result"].Value),

                    ReviewerName = Regex.Match(rawValue, @"""ratingName"":""(?<result>[^""]+)")
                        .Groups["result"].Value,

                    ReviewRatingPoints = decimal.Parse(Regex.Match(rawValue, @"""rating"":""(?<result>\d+)")
                        .Groups["result"].Value),
                };
                // The title joins the reviewer name and the parsed date, which is written in the
                // current culture's format.
                productReview.ReviewTitle =
                    $"{productReview.ReviewerName} - {productReview.ReviewDate}";

                if (!ReviewFound(productReview, _productReviews))
                {
                    _productReviews.Add(productReview);
                }
            }

            return _productReviews;
        }
    }
}
