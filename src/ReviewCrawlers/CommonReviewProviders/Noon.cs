/*
 * Extracts reviews from JSON text by matching each object that opens with a displayName key and
 * closes with an updatedAt value, then reads fields with regexes. Reviews carry no id of their
 * own, so the reviewer name and timestamp are joined to form one. A new review goes into
 * _productReviews unless ReviewFound reports it.
 */
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace WeldeMex.WelleRix.ReviewCrawlers.CommonReviewProviders
{
    internal class Noon : AbstractReviewCrawler
    {
        public Noon(string webData, Retailer seller, string url, int plpId) :
            base(webData, seller, url, plpId) { }

        public override List<ProductReview> Parse()
        {
            var _pattern = @"{""displayName.+?updatedAt"":""[^""]+""}";
            var reviewDataCollection = Regex.Matches(webData, _pattern, RegexOptions.Singleline | RegexOptions.IgnoreCase);

            foreach (Match dataReview in reviewDataCollection)
            {
                var reviewerName = Regex.Match(dataReview.Value, @"displayName"":""(?<result>[^""]+)", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value.Trim();
                var updatedAt = Regex.Match(dataReview.Value, @"updatedAt"":""(?<result>[^""]+)", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value.Trim();

                decimal _ratingValue;

                // Id and title are both "name-updatedAt", e.g. "Sara" and "2021-03-05T10:00:00Z"
                // give "Sara-2021-03-05T10:00:00Z". The rating needs an unquoted integer followed
                // by a comma, so 4.5 gives 0. DateTime.Parse throws FormatException if updatedAt
                // is empty.
                var productReview = new ProductReview()
                {
                    ProductId = plpId,
                    SellerId = seller.RetailerID,
                    ProductReviewType = ProductReviewTypes.VendorStore,
                    ReviewDetailLink = url,
                    ReviewRatingPointsPossible = 5,
                    ReviewRatingPoints = decimal.TryParse(Regex.Match(dataReview.Value, @"rating"":(?<result>\d+),", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value, out _ratingValue) ? _ratingValue : decimal.Zero,
                    UniqueReviewId = String.Format("{0}-{1}", reviewerName, updatedAt),

                    ReviewBodyHtml = Regex.Match(dataReview.Value, @"comment"":""(?<result>.+?)"",""isVerified", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value.Trim(),                    
                    ReviewTitle = String.Format("{0}-{1}", reviewerName, updatedAt),
                    ReviewerName = reviewerName,
                    ReviewDate = DateTime.Parse(updatedAt)
                };

                if (!ReviewFound(productReview, _productReviews))
                    _productReviews.Add(productReview);

            }

            return _productReviews;
        }

    }
}
