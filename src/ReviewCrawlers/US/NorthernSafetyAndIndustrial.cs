/*
 * Parses reviews from product-page HTML. Each block starts at a product-review-rating div whose
 * rating span holds text, and ends at the review-images row. Within it, regexes read the reviewer,
 * date, title, body, helpful counts and rating. An id is formed from the date and the reviewer
 * name. New reviews are added to the inherited _productReviews list unless ReviewFound reports a
 * match, and the list is returned.
 */
using System;
using System.Collections.Generic;


namespace WeldeMex.WelleRix.ReviewCrawlers.US
{
    internal class NorthernSafetyAndIndustrial : AbstractReviewCrawler
    {
        public NorthernSafetyAndIndustrial(string webData, WeldeMex.WelleRix.Types.Retailer seller, string url, int plpId)
            : base(webData, seller, url, plpId) { }

        public override List<WeldeMex.PSCommonLib.Types.ProductReview> Parse()
        {
            // The . in <.span> stands for any character, so the closing slash needs no escape. The
            // (?s) flag repeats what Singleline already does.
            foreach (System.Text.RegularExpressions.Match m in System.Text.RegularExpressions.Regex.Matches(
                webData, "<div class=\"product-review-rating clearfix\"><span class=\"material-rating rating\">[^<]+<.span>(?s).+?<div class=\"product-review-images row clearfix\">",
                System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline))
            {
                string block = m.Value;

                // The name is the text after the bold "Rated By:" label, trimmed.
                string reviewerName = System.Text.RegularExpressions.Regex.Match(block, "Rated By: <.strong>(?<result>[^<]+)",
                    System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline).Groups["result"].Value.Trim();

                // The short date string follows the current culture and is joined to the name with
                // no separator. Two reviews by the same person on one day therefore share an id.
                // DateTime.Parse throws if the Date label is missing.
                string uniqueReviewId
                    = DateTime.Parse(System.Text.RegularExpressions.Regex.Match(block, "Date: <.strong>(?<result>[^<]+)",
                    System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline).Groups["result"].Value).ToShortDateString()
                    + $"{reviewerName}";

                PSCommonLib.Types.ProductReview review = new PSCommonLib.Types.ProductReview()
                {
                    SellerId = seller.RetailerID,
                    UniqueReviewId = uniqueReviewId,
                    ReviewTitle = System.Text.RegularExpressions.Regex.Match(block, "<h5>(?<result>[^<]+)",
                    System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline).Groups["result"].Value.Trim(),
                    ReviewBodyHtml = System.Text.RegularExpressions.Regex.Match(block, "<div class=\"product-review-details\">(?<result>[^<]+)",
                    System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline).Groups["result"].Value,
                    ReviewDate = DateTime.Parse(System.Text.RegularExpressions.Regex.Match(block, "Date: <.strong>(?<result>[^<]+)",
                    System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline).Groups["result"].Value),
                    ReviewerName = reviewerName,
                    UsersFoundReviewHelpfulCount = int.TryParse(System.Text.RegularExpressions.Regex.Match(block, "<span class=\"cnt yes-cnt\">(?<result>[^<]+)",
                    System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline).Groups["result"].Value, out int helpfulCount)
                    ? helpfulCount
                    : 0,
                    UsersFoundReviewHelpfulSampleCount = int.TryParse(System.Text.RegularExpressions.Regex.Match(block, "<span class=\"not-cnt yes-cnt\">(?<result>[^<]+)",
                    System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline).Groups["result"].Value, out int notHelpfulCount)
                    ? helpfulCount + notHelpfulCount
                    : helpfulCount,
                    ReviewRatingPoints = decimal.TryParse(System.Text.RegularExpressions.Regex.Match(block, "material-rating rating\">(?<result>\\d+)",
                    System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline).Groups["result"].Value, out decimal ratingPoints)
                    ? ratingPoints
                    : 0,

                    ProductId = plpId,
                    ReviewRatingPointsPossible = 5,
                    ReviewDetailLink = url,
                    ProductReviewType = PSCommonLib.Types.ProductReviewTypes.Site
                };

                if (!ReviewFound(review, this._productReviews))
                {
                    this._productReviews.Add(review);
                }
            }

            return _productReviews;
        }

    }
}
