/*
 * Reads seller reviews out of HTML whose review sections carry element names of the form
 * n<digits>_sub and n<digits>_desc_one. No review id is read from the page. Each review's key is
 * built from the reviewer name and the start of the body text. Reviews whose key is already in the
 * inherited _productReviews list are skipped, and that list is returned.
 */
using WeldeMex.PSCommonLib.Types;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using WeldeMex.WelleRix.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.PL
{
    class BabyHitPl : AbstractReviewCrawler
    {
        public BabyHitPl(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
        {
        }

        public override List<ProductReview> Parse()
        {
            // A block runs from an n<digits>_sub marker through the first </div> after the
            // matching _desc_one part.
            MatchCollection mc = Regex.Matches(webData,
                @"n\d+_sub.+?n\d+_desc_one.+?</div>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            foreach (Match m in mc)
            {
                string rawValue = m.Value;
                
                string reviewBodyHtml = Regex.Match(rawValue,
                    @"desc_\w+""\>(?<result>[^>]+)</span>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
                // The first 10 characters of the body, or the whole body if it is shorter, become
                // part of the review key.
                string reviewBodyHtml2 = reviewBodyHtml.Length >= 10 ? reviewBodyHtml.Substring(0,10) : reviewBodyHtml;
                // The review date is the moment of parsing. It is formatted in the current culture
                // and parsed back below.
                string reviewDate = DateTime.Now.ToString();
                string reviewerName = Regex.Match(rawValue, @"author_desc""\>(?<result>[^<]+)</span>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
                // The number is taken from after the rating label up to the next <. If TryParse
                // fails, reviewRatingPoints keeps 0; the if has an empty body.
                if (decimal.TryParse(Regex.Match(rawValue,
                        @"rednia ocena:\s*\n\s*(?<result>[^<]+)<", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    out decimal reviewRatingPoints))
                    ;

                // Example key: reviewer "Anna K." and body start "Super, pol" give
                // "AnnaKSuperpol", because every non-word character is removed.
                ProductReview productReview = new ProductReview()
                {
                    ProductId = plpId,
                    SellerId = seller.RetailerID,
                    ProductReviewType = ProductReviewTypes.Seller,
                    ReviewDetailLink = url,
                    ReviewRatingPointsPossible = 5,
                    ReviewRatingPoints =  reviewRatingPoints,
                    ReviewBodyHtml = reviewBodyHtml,
                    ReviewerName = reviewerName,
                    ReviewDate = DateTime.Parse(reviewDate),
                    UniqueReviewId = Regex.Replace($"{reviewerName}{reviewBodyHtml2}", "[\\W\\s]+", "")
                };
                
                // A later review with the same key is dropped, so the first one found is kept.
                if (_productReviews.TrueForAll(x => x.UniqueReviewId != productReview.UniqueReviewId))
                    _productReviews.Add(productReview);
            }

            return _productReviews;
        }
    }
}
