/*
 * Splits the page into review blocks that end just after the answer to "Would recommend to a
 * friend?". Title, body, date, reviewer, location and rating are read from fixed class or itemprop
 * markers in each block. The markup has no id, so one is built from the reviewer name and the date
 * text. As a result, the check against _productReviews treats two reviews by the same name on the
 * same date as one.
 */
using WeldeMex.PSCommonLib.Types;
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace WeldeMex.WelleRix.ReviewCrawlers.US
{
    internal class BatteryMart : AbstractReviewCrawler
    {
        public BatteryMart(string webData, WeldeMex.WelleRix.Types.Retailer seller, string url, int plpId) : base(webData, seller, url, plpId) { }

        public override System.Collections.Generic.List<ProductReview> Parse()
        {
            RegexOptions rgxOptions = RegexOptions.IgnoreCase | RegexOptions.Singleline;
            foreach (Match reviewMatch in Regex.Matches(webData, @"(?<result><div class=""clearfix gd-review.+?Would recommend to a friend\?<\/div>\s*<div>[^<]+<)", rgxOptions))
            {
                // The date is kept as text because both the date conversion and the id need it.
                string reviewDate = Regex.Match(reviewMatch.Value, @"<div class=""column medium-show hide medium-one-fifth align-right"">\s*(?<result>[^<]+)\s*</div>", rgxOptions).Groups["result"].Value;
                // If no date text was found, Convert.ToDateTime throws FormatException and ends
                // the parse.
                ProductReview productReview = new ProductReview
                {
                    ProductId = plpId,
                    SellerId = seller.RetailerID,
                    ReviewTitle = Regex.Match(reviewMatch.Value, @"<div class=""review-title bold uppercase"">(?<result>[^<]+)<", rgxOptions).Groups["result"].Value,
                    ReviewBodyHtml = Regex.Match(reviewMatch.Value, @"<p itemprop=""reviewBody"">(?<result>[^<]+)<", rgxOptions).Groups["result"].Value,
                    ReviewDate = Convert.ToDateTime(reviewDate),
                    ReviewerName = Regex.Match(reviewMatch.Value, @"<span itemprop=""name"">(?<result>[^<]+)<", rgxOptions).Groups["result"].Value,
                    ReviewRatingPointsPossible = 5M,
                    ReviewDetailLink = url,
                    ReviewerLocation = Regex.Match(reviewMatch.Value, @"<div class=""reivew-location"">(?<result>[^<]+)</div>", rgxOptions).Groups["result"].Value
                };

                decimal rating;
                // If the rating content is missing or not a number, ReviewRatingPoints keeps its
                // default.
                if (decimal.TryParse(Regex.Match(reviewMatch.Value, @"<meta itemprop=""ratingValue"" content=""(?<result>[^""]+)""", rgxOptions).Groups["result"].Value, out rating))
                {
                    productReview.ReviewRatingPoints = rating;
                }

                // Spaces are removed from the name, and spaces and commas from the date. For
                // example, the name "Jo Ann" becomes "JoAnn", followed directly by the date with
                // its spaces and commas gone.
                productReview.UniqueReviewId = string.Format("{0}{1}", productReview.ReviewerName.Replace(" ", ""), reviewDate.Replace(" ", "").Replace(",", ""));

                if (_productReviews.All(x => x.UniqueReviewId != productReview.UniqueReviewId))
                {
                    _productReviews.Add(productReview);
                }
            }

            return _productReviews;
        }
    }
}
