/*
 * Takes review blocks from the page HTML, each running from a div holding an underlined bold
 * byline to its first blockquote. The reviewer name and the Date Added text give both the
 * displayed fields and the key. The rating comes from a customer_rating_N class, and only the
 * first review per key is kept in the inherited _productReviews list, which is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.CA
{
    class TheKiddiesStoreCA : AbstractReviewCrawler
    {
        public TheKiddiesStoreCA(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
        {
        }

        public override List<ProductReview> Parse()
        {
            // The lazy matches end each block at the first closing blockquote after its byline.
            foreach (Match reviewMatches in Regex.Matches(webData, "<div\\s*class=\"[^\"]+\">\\s*<br\\s*/><u><b>.+?<blockquote>.+?</blockquote>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                string review = reviewMatches.Value;

                // The name is the text after "by" inside the bold byline, up to the closing bold
                // tag.
                var reviewerName = Regex.Match(review, "<u><b>by\\s*(?<result>[^<]+)</b>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
                var dateStr = Regex.Match(review, "<h5>Date\\s*Added:\\s*(?<result>[^<]+)<", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;

                // The key is the name without spaces followed by the date text without slashes.
                // The body is only the small-tagged text in the blockquote. An empty date string
                // makes Convert.ToDateTime throw.
                ProductReview productReview = new ProductReview
                {
                    ProductId = plpId,
                    SellerId = seller.RetailerID,
                    UniqueReviewId = $"{reviewerName.Replace(" ", "")}"+
                                     $"{dateStr.Replace("/", "")}",
                    ReviewBodyHtml = Regex.Match(review, "<blockquote><small>(?<result>.+?)</small>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewDate = Convert.ToDateTime(dateStr),
                    ReviewerName = reviewerName,
                    ReviewRatingPointsPossible = 5,
                    ReviewDetailLink = url
                };
                // Example: class="customer_rating_4 " gives 4 out of 5; without a match the points
                // are left unset.
                if (decimal.TryParse(Regex.Match(review, "<span class=\"customer_rating_(?<result>\\d+)\\s*\">", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out decimal ratingPoints))
                {
                    productReview.ReviewRatingPoints = ratingPoints;
                }

                // Reviews whose key matches an earlier one are skipped, so the first one found is
                // kept.
                if (_productReviews.All(x => x.UniqueReviewId != productReview.UniqueReviewId))
                {
                    _productReviews.Add(productReview);
                }
            }

            return _productReviews;
        }
    }
}
