/*
 * Parses reviews from HTML that arrives inside a string literal, so its quotes and slashes are
 * backslash-escaped. Each block runs from a "pure-g pure-g-border-top" container to the next
 * review-rating\">Value: label. Title, body, date and star rating are read from each block, and an
 * id is built from title and date. New reviews go into the inherited _productReviews list, which
 * is returned.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using AngleSharp;

namespace WeldeMex.WelleRix.ReviewCrawlers.US
{
    class AirportAppliance : AbstractReviewCrawler
    {
        public AirportAppliance(string webData, WeldeMex.WelleRix.Types.Retailer seller, string url, int plpId)
            : base(webData, seller, url, plpId)
        { }
        public override List<WeldeMex.PSCommonLib.Types.ProductReview> Parse()
        {
            // In these patterns \\\\\\\" becomes the regex \\\", which matches the two characters
            // \" in the data. Likewise <\\\\/blockquote> matches <\/blockquote>.
            foreach (Match m in Regex.Matches(webData, "pure-g pure-g-border-top.+?review-rating\\\\\\\">Value:",
                RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                string block = m.Value;


                WeldeMex.PSCommonLib.Types.ProductReview review = new PSCommonLib.Types.ProductReview()
                {
                    SellerId = seller.RetailerID,
                    ProductId = plpId,
                    ProductReviewType = PSCommonLib.Types.ProductReviewTypes.Site,
                    ReviewDetailLink = url,
                    ReviewRatingPointsPossible = 5,                    
                    ReviewTitle = Regex.Match(block, "pure-u-5-8 pure-u-padding\\\\\\\"><h5>(?<result>[^<]+)<",
                    RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewBodyHtml = Regex.Match(block, "<blockquote>(?<result>[^<]+)<\\\\/blockquote>")
                    .Groups["result"].Value.Trim(),
                    ReviewDate = DateTime.Parse(Regex.Match(block, "Submitted (?<result>[^<]+)<")
                        .Groups["result"].Value),
                    ReviewRatingPoints = decimal.Parse(Regex.Match(block, "Overall Rating.+?star-ratings.+?(?<result>\\d+)-Stars.svg")
                        .Groups["result"].Value),
                };

                // This is set after the initializer because it needs the parsed title and date.
                // The date text follows the current culture, and two reviews that share a title
                // and date count as one.
                review.UniqueReviewId = $"{review.ReviewTitle} - {review.ReviewDate}";

                if (!ReviewFound(review, this._productReviews))
                {
                    this._productReviews.Add(review);
                }
            }

            return _productReviews;
        }
    }
}
