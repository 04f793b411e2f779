/*
 * Scrapes reviews from HTML blocks that start at a productcomment class and end at the
 * reviewRating itemprop, reading reviewer name, date and description text from each. No rating is
 * read, so the rating fields keep their defaults. Each review is appended to the inherited
 * _productReviews list unless its id, built from name and date, is already there.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.PL
{
    class AsplanetaPl : AbstractReviewCrawler
    {
        public AsplanetaPl(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
        {
        }

        public override List<ProductReview> Parse()
        {
            var reviewBodies = System.Text.RegularExpressions.Regex.Matches(webData, @"class=""productcomment.+?itemprop=""reviewRating", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            foreach (Match b in reviewBodies)
            {
                var body = b.Value;
                var reviewerName = System.Text.RegularExpressions.Regex.Match(body, @"h5 class=""reviewer"" itemprop=""author"">(?<result>[^<]+)<", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
                // The date text is parsed with Polish culture rules; text that does not parse
                // makes DateTime.Parse throw, which ends the whole Parse call.
                var date = System.Text.RegularExpressions.Regex.Match(body, @"div class=""date"">(?<result>[^<]+)<", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
                // The id is name plus date with non-word characters stripped, so one name
                // reviewing twice on the same date keeps only the first review.
                var review = new ProductReview
                {
                    ProductId = plpId,
                    SellerId = seller.RetailerID,
                    ReviewDetailLink = url,
                    UniqueReviewId = Regex.Replace($"{reviewerName}{date}", @"[\W\s]+", ""),
                    ReviewerName = reviewerName,
                    ReviewTitle = "",
                    ReviewDate = DateTime.Parse(date, new CultureInfo("pl-PL")),
                    ReviewBodyHtml = Regex.Match(body, @"itemprop=""description"">(?<result>[^<]+)<", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ProductReviewType = ProductReviewTypes.IsInternetWeb,
                };
                if (_productReviews.All(x => x.UniqueReviewId != review.UniqueReviewId))
                {
                    _productReviews.Add(review);
                }
            }
            return _productReviews;
        }
    }
}
