/*
 * Extracts product reviews from a Heartland Veterinary Supply page's HTML using regular
 * expressions. Each reviewer cell is cut out first, and the name, date, body, id, helpful votes
 * and filled-star count are then read from that cell. Reviews for which ReviewFound returns false
 * are stamped with seller, type and link and added to the inherited list, which is returned.
 */
namespace WeldeMex.WelleRix.ReviewCrawlers.US
{
    using WeldeMex.WelleRix.Types;
    using WeldeMex.PSCommonLib.Lib;
    using WeldeMex.PSCommonLib.Types;
    using System;
    using System.Collections.Generic;
    using System.Text.RegularExpressions;
    
    /// <summary>
    /// This is Heartland Veterinary Supply specific
    /// structured for parsing the product review websites.
    /// </summary>
    internal class HeartlandVetSupply : AbstractReviewCrawler
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HeartlandVetSupply"/> class.
        /// </summary>
        /// <param name="webData">product review websites of the seller.</param>
        /// <param name="seller">name of the seller.</param>
        /// <param name="url">url of the review website.</param>
        /// <param name="plpId">id of the product.</param>
        public HeartlandVetSupply(string webData, Retailer seller, string url, int plpId)
            : base(webData, seller, url, plpId)
        {
        }

        /// <summary>
        /// Generic parse method. Essentially parses the seller's product reviews.
        /// </summary>
        /// <returns>The list of parsed product reviews.</returns>
        public override List<ProductReview> Parse()
        {
            // Each match runs from a CommentAuthor class attribute to the first following </td>;
            // Singleline lets a cell span several lines, and the lazy quantifier keeps one cell
            // per match.
            foreach (Match n in Regex.Matches(webData, 
                @"(?<result>class=""CommentAuthor"">.*?</td>)", 
                RegexOptions.Singleline | RegexOptions.IgnoreCase))
            {
                // Stored in the inherited dataSample field, so every lookup below reads only the
                // current cell.
                dataSample = n.Groups["result"].ToString().Trim();

                // Expects a number and a dot, a bold name, "on", the date text, then a comma and
                // "said"; if the shape differs, both groups yield empty strings.
                Match authorData = Regex.Match(dataSample,
                    @"(\d)+?\s*\.\s*<b>\s*(?<name>.*?)\s*</b>\s*on\s*(?<date>.*?)\s*,\s*said",
                    RegexOptions.Singleline | RegexOptions.IgnoreCase);

                // The review id is the last quoted argument of a RateComment call that has two
                // numeric arguments and a No/Yes argument before it.
                var productReview = new ProductReview
                {
                    ProductId = plpId,
                    ReviewerName = authorData.Groups["name"].Value,
                    ReviewDate = parseManager.ConvertTextToDate(authorData.Groups["date"].Value),
                    ReviewBodyHtml = Regex.Match(dataSample,
                    @"<span\s*class=""RatingCommentText"">\s*(?<result>.*?)\s*</span>",
                    RegexOptions.Singleline | RegexOptions.IgnoreCase)
                        .Groups["result"].Value,
                    ReviewRatingPointsPossible = 5,
                    UniqueReviewId = Regex.Match(dataSample,
                    @"RateComment\s*\(\s*'\s*(\d)+?\s*'\s*,\s*'\s*(\d)+?\s*'\s*,\s*'\s*(No|Yes)\s*'\s*,\s*'\s*(?<result>.*?)\s*'\s*\)",
                    RegexOptions.Singleline | RegexOptions.IgnoreCase)
                        .Groups["result"].Value,
                };

                // Tags are stripped only after the span text has been captured, because the
                // capture itself needs the span markup.
                productReview.ReviewBodyHtml = parseManager.CleanRemoveHtmlTags(productReview.ReviewBodyHtml);

                // Both counts may contain thousands separators, e.g. "1,234".
                Match helpfulData = Regex.Match(dataSample, 
                    @"\(\s*(?<helpfulCount>(\d|,)+?)\s*people\s*found\s*this\s*comment\s*helpful\s*,\s*(?<notHelpfulCount>(\d|,)+?)\s*did\s*not",
                    RegexOptions.Singleline | RegexOptions.IgnoreCase);

                // Assigned only when the text is made of digits and commas, so Convert.ToInt32
                // never receives an empty string; "1,234" becomes 1234.
                if (Regex.IsMatch(helpfulData.Groups["helpfulCount"].Value, "^([0-9]|,)+?$"))
                {
                    productReview.UsersFoundReviewHelpfulCount = Convert.ToInt32(helpfulData.Groups["helpfulCount"].Value.Replace(",", string.Empty));
                }

                if (Regex.IsMatch(helpfulData.Groups["notHelpfulCount"].Value, "^([0-9]|,)+?$"))
                {
                    // The sample count is not-helpful plus helpful, e.g. 2 plus 3 gives 5; it is
                    // left unset when the not-helpful text is missing.
                    productReview.UsersFoundReviewHelpfulSampleCount = Convert.ToInt32(helpfulData.Groups["notHelpfulCount"].Value.Replace(",", string.Empty))
                        + productReview.UsersFoundReviewHelpfulCount;
                }

                // The rating is the number of filled-star images in the cell, e.g. four starf.gif
                // images give 4 out of the 5 possible.
                MatchCollection veteranRatings = Regex.Matches(dataSample,
                    @"(?<result>src\s*=\s*""\s*skins/skin_1/images/starf\.gif\s*"")",
                    RegexOptions.Singleline | RegexOptions.IgnoreCase);

                productReview.ReviewRatingPoints = veteranRatings.Count;

                // Title and location are never parsed for this seller, so these checks turn them
                // from null into empty strings.
                if (string.IsNullOrEmpty(productReview.ReviewTitle))
                {
                    productReview.ReviewTitle = string.Empty;
                }

                if (string.IsNullOrEmpty(productReview.ReviewerLocation))
                {
                    productReview.ReviewerLocation = string.Empty;
                }

                // Seller, type and link are set only on reviews that are about to be added.
                if (!ReviewFound(productReview, _productReviews))
                {
                    productReview.SellerId = seller.RetailerID;
                    productReview.ProductReviewType = ProductReviewTypes.ReviewDetailPage;

                    // Formatting with "{0}" yields the url text itself, or an empty string when
                    // url is null.
                    productReview.ReviewDetailLink = string.Format("{0}", url);

                    _productReviews.Add(productReview);
                }
            }

            // This is the inherited list, so it also holds anything placed in it before this call.
            return _productReviews;
        }
    }
}
