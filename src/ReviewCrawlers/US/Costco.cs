/*
 * Extracts reviews from an HTML-decoded retailer page. Each regex-matched review block supplies
 * the star rating. The helpful counts, date, title, text, nickname and location come from scripted
 * data found by searching the whole page from that block's start position. Each review is checked
 * against the shared _productReviews list through ReviewFound, and only new ones get seller, type
 * and link before being added.
 */
namespace WeldeMex.WelleRix.ReviewCrawlers.US
{
    using InternetDataAccess;
    using WelleRix.Types;
    using WeldeMex.PSCommonLib.Types;
    using System;
    using System.Collections.Generic;
    using System.Text.RegularExpressions;
    using System.Web;
    class Costco : AbstractReviewCrawler
    {
        public Costco(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
        {
        }

        public override List<ProductReview> Parse()
        {
            // Decoding first lets the later patterns match literal quotes and angle brackets; the
            // result replaces webData, so every index used below refers to the decoded text.
            webData = HttpUtility.HtmlDecode(webData);
            // Each match runs from a review's overall-rating container to the end of the first
            // text paragraph span after it; with no match the loop is skipped and the list comes
            // back unchanged.
            MatchCollection reviews = Regex.Matches(webData, "<div id=\"BVRRRatingOverall_Review_Display\".+?<div class=\"BVRRReviewTextParagraph.+?</span>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (reviews.Count > 0)
            {
                foreach (Match review in reviews)
                {
                    string reviewData = review.Value;
                    ProductReview prodReview = new ProductReview();

                    // Takes the first run of digits after title=", so title="4 out of 5" gives 4;
                    // an empty capture leaves the rating at its default.
                    string reviewRating = Regex.Match(reviewData, "title=\"(?<m>\\d+)\\s*", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["m"].Value;

                    if (!string.IsNullOrEmpty(reviewRating))
                    {
                        prodReview.ReviewRatingPoints = Convert.ToDecimal(reviewRating);
                    }

                    prodReview.ReviewRatingPointsPossible = 5;

                    // Searched in the full page from the block's index, so it finds the first
                    // Y:/N: pair followed by this script tail; Y:3, N:1} records a helpful count
                    // of 3 and a sample count of 1, and without a match neither count is set.
                    Match findHelpfulMatch = new Regex("(?<m>Y:\\d+,)\\s*(?<n>N:\\d+\\})[^;]*?', 'RM', RMD.Layout, RMD.RatingLabel, RMD.ValueLabel, RMD.YesValueLabel, RMD.NoValueLabel\\);\\n\\s*</script>\\s*</div>\\s*</div>\\s*(?:<span id|<div class)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Match(webData, review.Index);
                    if (Regex.IsMatch(findHelpfulMatch.Groups["m"].Value, "Y:(?<result>\\d+),"))
                    {
                        prodReview.UsersFoundReviewHelpfulCount = Convert.ToInt32(Regex.Match(findHelpfulMatch.Groups["m"].Value, "Y:(?<result>\\d+),").Groups["result"].Value);
                    }
                    if (Regex.IsMatch(findHelpfulMatch.Groups["n"].Value, "N:(?<result>\\d+)\\}"))
                    {
                        prodReview.UsersFoundReviewHelpfulSampleCount = Convert.ToInt32(Regex.Match(findHelpfulMatch.Groups["n"].Value, "N:(?<result>\\d+)\\}").Groups["result"].Value);
                    }

                    // Also starts at the block's index and needs all five keys in this order; if
                    // any is absent every group is empty.
                    Match parsedReview = new Regex("'RM',.+?SubmissionTime:\"(?<m>[^\"]+)\".+?Title:\"(?<l>[^\"]+)\".+?ReviewText:\"(?<k>[^\"]+)\".+?UserNickname:\"(?<n>[^\"]+)\".+?UserLocation:(?<j>[^,]+),", RegexOptions.IgnoreCase | RegexOptions.Singleline).Match(webData, review.Index);

                    prodReview.ReviewDate = parseManager.ConvertTextToDate(parsedReview.Groups["m"].Value);
                    prodReview.ReviewBodyHtml = parsedReview.Groups["k"].Value;
                    prodReview.ReviewBodyHtml = parseManager.CleanRemoveHtmlTags(prodReview.ReviewBodyHtml);

                    // Nickname and location are read again from the matched script text, taking
                    // the first UserNickname in it.
                    Match parsedReviewerName = Regex.Match(parsedReview.Value, "UserNickname:\"(?<m>[^\"]+).+?UserLocation:(?<l>[^,]+)", RegexOptions.IgnoreCase | RegexOptions.Singleline);

                    prodReview.ReviewerName = parsedReviewerName.Groups["m"].Value;
                    prodReview.ReviewerLocation = parsedReviewerName.Groups["l"].Value;

                    prodReview.ReviewTitle = parsedReview.Groups["l"].Value;

                    // The id is built from the reviewer name and the tag-stripped body text.
                    prodReview.UniqueReviewId = parseManager.GenerateUniqueReviewIDFromDateAndReviewText(prodReview.ReviewerName, prodReview.ReviewBodyHtml);
                    if (string.IsNullOrEmpty(prodReview.ReviewTitle))
                    {
                        prodReview.ReviewTitle = string.Empty;
                    }

                    if (!ReviewFound(prodReview, _productReviews))
                    {
                        prodReview.SellerId = seller.RetailerID;
                        prodReview.ProductReviewType = ProductReviewTypes.RETAILER;
                        prodReview.ReviewDetailLink = string.Format("{0}", url);
                        _productReviews.Add(prodReview);
                    }
                }
            }

            return _productReviews;
        }

    }
}
