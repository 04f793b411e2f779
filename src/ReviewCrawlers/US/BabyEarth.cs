/*
 * Extracts reviews from a page in one of two layouts. It HTML-decodes the page and looks for
 * table-based review rows; only when none are found does it strip escaped newlines and backslashes
 * and look for per-review div blocks instead. Each block is searched for reviewer, location,
 * title, body, star image, helpful votes and date, then cleaned and given an id through
 * parseManager. Retailer id, review type and link are set only on reviews that ReviewFound does
 * not report as already present in _productReviews.
 */
using WeldeMex.PSCommonLib.Types;
using System;
using System.Text.RegularExpressions;
using System.Web;

namespace WeldeMex.WelleRix.ReviewCrawlers.US
{
    internal class BabyEarth : AbstractReviewCrawler
    {
        public BabyEarth(string webData, WeldeMex.WelleRix.Types.Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
        {
        }

        public override System.Collections.Generic.List<ProductReview> Parse()
        {
            // Decoding first turns entities such as &quot; into real characters, so the patterns
            // below can find the literal quotes they expect.
            webData = HttpUtility.HtmlDecode(webData);
            MatchCollection reviewBlockMatches = Regex.Matches(
                webData,
                @"(?<result>class=""review_rows"">.*?</table>\s*</td>\s*</tr>\s*</table>)",
                RegexOptions.IgnoreCase |
                RegexOptions.Singleline);

            // The fallback runs only when the table layout gave no match at all. A page that has
            // both layouts is therefore parsed by the table pattern alone.
            if (reviewBlockMatches.Count < 1)
            {
                // The two-character sequence backslash-n is removed first, then every remaining
                // backslash. This turns escaped quotes such as \" into the plain quotes the div
                // pattern looks for.
                webData = webData.Replace("\\n", string.Empty).Replace(@"\", string.Empty);

                reviewBlockMatches = Regex.Matches(
                    webData,
                    @"(?<result><div id=""BVRRDisplayContentReviewID_\d+?"".+?<div class=""BVRRSeparator BVRRSeparatorContentBodyBottom"">)",
                    RegexOptions.IgnoreCase |
                    RegexOptions.Singleline);
            }

            foreach (Match reviewBlockMatch in reviewBlockMatches)
            {
                // Every sub-pattern below reads from dataSample, which this line overwrites for
                // each block.
                dataSample = reviewBlockMatch.Groups["result"].ToString().Trim();

                // The date is the text after the first "/>" up to a <br/>, and the body is the
                // text up to the following <br/>. Both are empty when the block has no such pair.
                Match dateAndTextMatch =
                    Regex.Match(
                        dataSample,
                        @"/>\s*(?<reviewDate>.*?)\s*<br/>\s*(?<reviewText>.*?)\s*<br/>",
                        RegexOptions.IgnoreCase |
                        RegexOptions.Singleline);

                // The location is captured only in the "from" form. When the name is followed by
                // an image instead, the location group stays empty.
                Match userAndLocationMatch =
                    Regex.Match(
                        dataSample,
                        @"<strong>\s*(?<user>.*?)\s*</strong>\s*(<span style='.*?'>\s*from\s*</span>\s*<strong>\s*(?<location>.*?)\s*</strong>|<img)",
                        RegexOptions.IgnoreCase |
                        RegexOptions.Singleline);

                ProductReview productReview = new ProductReview
                {
                    ProductId = plpId,
                    ReviewerName = userAndLocationMatch.Groups["user"].Value,
                    ReviewerLocation = userAndLocationMatch.Groups["location"].Value,
                    ReviewRatingPointsPossible = 5M,
                    ReviewTitle =
                        Regex.Match(
                            dataSample,
                            @"title\s*=\s*""\s*(?<result>.*?)\s*""",
                            RegexOptions.IgnoreCase |
                            RegexOptions.Singleline).Groups["result"].Value,
                    ReviewBodyHtml = dateAndTextMatch.Groups["reviewText"].Value
                };

                // Tags are stripped before the id is built, so the id comes from the reviewer name
                // and the cleaned body.
                productReview.ReviewBodyHtml = parseManager.CleanRemoveHtmlTags(productReview.ReviewBodyHtml);
                productReview.UniqueReviewId = parseManager.GenerateUniqueReviewIDFromDateAndReviewText(productReview.ReviewerName, productReview.ReviewBodyHtml);

                string ratingTextRaw =
                    Regex.Match(
                        dataSample,
                        @"stars_(?<result>\d+?)\.gif",
                        RegexOptions.IgnoreCase |
                        RegexOptions.Singleline).Groups["result"].Value;


                // Only a single character is accepted: one digit, a dot or a minus. So stars_5.gif
                // gives 5, while stars_45.gif captures 45 and leaves the rating unset.
                if (Regex.IsMatch(ratingTextRaw, @"^(\d|\.|-)$"))
                {
                    productReview.ReviewRatingPoints = Convert.ToDecimal(ratingTextRaw);
                }

                Match foundMatch =
                    Regex.Match(
                        dataSample,
                        @"<strong>(?<usercount1>\d+?) of (?<usercount2>\d+?)</strong> customers found this review helpful",
                        RegexOptions.IgnoreCase |
                        RegexOptions.Singleline);

                // The two counts are set independently: "3 of 7 customers found this review
                // helpful" gives a helpful count of 3 and a sample count of 7.
                if (Regex.IsMatch(foundMatch.Groups["usercount1"].Value, @"^([0-9]|\.)+?$"))
                {
                    productReview.UsersFoundReviewHelpfulCount = Convert.ToInt32(foundMatch.Groups["usercount1"].Value);
                }

                if (Regex.IsMatch(foundMatch.Groups["usercount2"].Value, @"^([0-9]|\.)+?$"))
                {
                    productReview.UsersFoundReviewHelpfulSampleCount =
                        Convert.ToInt32(foundMatch.Groups["usercount2"].Value);
                }

                productReview.ReviewDate =
                    parseManager.ConvertTextToDate(dateAndTextMatch.Groups["reviewDate"].Value, null);

                #region Data Checks
                // A null title is replaced with an empty string, so later code always gets a
                // string.
                if (string.IsNullOrEmpty(productReview.ReviewTitle))
                {
                    productReview.ReviewTitle = "";
                }
                #endregion


                // Seller, review type and link are assigned only to reviews that get added;
                // skipped duplicates keep their defaults.
                if (!ReviewFound(productReview, _productReviews))
                {
                    productReview.SellerId = seller.RetailerID;
                    productReview.ProductReviewType = ProductReviewTypes.Merchant;
                    productReview.ReviewDetailLink = string.Format("{0}", url);
                    _productReviews.Add(productReview);
                }
            }

            return _productReviews;
        }
    }
}
