/*
 * Cuts out each review from an itemprop="reviews" div up to the end of its reviewAuthor div. From
 * that block it reads the author meta tag, the date after "Written by ... on", the title, the pros
 * and cons parts, the rating meta and the helpful count. The id joins the author name and the date
 * text with spaces and commas removed. A review is added to _productReviews only when that id is
 * new.
 */
using WeldeMex.PSCommonLib.Types;
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace WeldeMex.WelleRix.ReviewCrawlers.US
{
    internal class BatteryStuff : AbstractReviewCrawler
    {
        public BatteryStuff(string webData, WeldeMex.WelleRix.Types.Retailer seller, string url, int plpId) : base(webData, seller, url, plpId) { }

        public override System.Collections.Generic.List<ProductReview> Parse()
        {
            RegexOptions rgxOptions = RegexOptions.IgnoreCase | RegexOptions.Singleline;
            // The match is non-greedy, so each block ends at the first reviewAuthor div after the
            // review starts. The later patterns see only that one review.
            foreach (Match reviewMatch in Regex.Matches(webData, @"(?<result><div itemprop=""reviews.+?<div class=""reviewAuthor"">.+?</div>)", rgxOptions))
            {
                string reviewerName = Regex.Match(reviewMatch.Value, @"<meta itemprop=""author"" content=""(?<result>[^""]+)"">", rgxOptions).Groups["result"].Value;
                // The date is the text after "on" up to the next period that is followed by a <b>
                // tag. Convert.ToDateTime below throws FormatException when this text is empty.
                string dateText = Regex.Match(reviewMatch.Value, @"<div class=""reviewAuthor"">\s*<b>Written by</b>.+?on\s*(?<result>[^\.]+)\.\s*<b>", rgxOptions).Groups["result"].Value;

                ProductReview productReview = new ProductReview
                {
                    ProductId = plpId,
                    UniqueReviewId = string.Format("{0}{1}", reviewerName.Replace(" ", ""), dateText.Replace(" ", "").Replace(",", "")),
                    SellerId = seller.RetailerID,
                    ReviewTitle = Regex.Match(reviewMatch.Value, @"<div class=""reviewTitle"">(?<result>[^<]+)</div>", rgxOptions).Groups["result"].Value,
                    ReviewRatingPointsPossible = 5M,
                    ReviewDate = Convert.ToDateTime(dateText),
                    ReviewerName = reviewerName,
                    ReviewDetailLink = url,
                };

                // The body is made of the first two adjacent reviewBodyParts divs, with </b> tags
                // dropped. If either div is missing the whole match fails, and the body becomes a
                // single space.
                Match reviewPartMatch = Regex.Match(reviewMatch.Value, @"<div class=""reviewBodyParts"">\s*<b>(?<pros>.+?)\s*</div>\s*<div class=""reviewBodyParts"">\s*<b>(?<cons>.+?)\s*</div>", rgxOptions);
                string parts = reviewPartMatch.Groups["pros"].Value.Replace("</b>", "");
                string cons = reviewPartMatch.Groups["cons"].Value.Replace("</b>", "");
                productReview.ReviewBodyHtml = string.Format("{0} {1}", parts, cons);

                decimal rating;
                if (decimal.TryParse(Regex.Match(reviewMatch.Value, @"<meta itemprop=""ratingValue"" content=""(?<result>[^""]+)"">", rgxOptions).Groups["result"].Value, out rating))
                {
                    productReview.ReviewRatingPoints = rating;
                }

                int usefulCount;
                // Only the first number is read, the N in "(N of" after the em dash that follows
                // the Knowledge Level label. The total after "of" is not stored.
                if (int.TryParse(Regex.Match(reviewMatch.Value, @"<b>Knowledge Level:</b>.+?&mdash;\s*\((?<result>\d+)\s*of", rgxOptions).Groups["result"].Value, out usefulCount))
                {
                    productReview.UsersFoundReviewHelpfulCount = usefulCount;
                }

                if (_productReviews.All(x => x.UniqueReviewId != productReview.UniqueReviewId))
                {
                    _productReviews.Add(productReview);
                }
            }

            return _productReviews;
        }
    }
}
