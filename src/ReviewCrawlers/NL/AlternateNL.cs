/*
 * Extracts reviews from a Dutch product page whose review blocks carry itemprop review microdata
 * and end with ja/nee helpfulness buttons. Parse maps each block to a ProductReview, decodes and
 * cleans the body, and appends the review to the inherited list unless ReviewFound reports it. It
 * returns that list.
 */
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;
using System;
using System.Collections.Generic;
using System.Web;
using System.Globalization;
using System.Text.RegularExpressions;

namespace WeldeMex.WelleRix.ReviewCrawlers.NL
{
    internal class AlternateNL : AbstractReviewCrawler
    {
        public AlternateNL(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
        {
        }

        public override List<ProductReview> Parse()
        {
            // The block pattern must end on the nee button followed by this exact closing markup,
            // so a review whose trailing divs differ is not matched.
            foreach (var groups in Regex.Matches(webData, @"itemprop=""review"".+?<span class=""button-bg"">nee<\/span>\s*<\/a>\s*<div class=""clear""><!-- e --><\/div>\s*<\/div>\s*<\/div>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                string matchit = groups.ToString();

                // Both the id and the title come from the ja helpfulness link: the id is its
                // ratingId query value up to &amp;rate, and the title is its title attribute. The
                // body is HTML-decoded before tags are removed, so encoded tags are stripped too.
                // Dates must be dd.MM.yyyy, or ParseExact throws. The reviewer pattern skips the
                // optional ALTERNATE beoordeling and beoordeling prefixes and takes the text after
                // van. The helpful count is the leading number in text like 3 van 5, and the
                // sample count is not set.
                ProductReview pr = new ProductReview
                {
                    ProductId = plpId,
                    SellerId = seller.RetailerID,
                    ReviewDetailLink = url,
                    ProductReviewType = ProductReviewTypes.CustomerReview,
                    ReviewRatingPointsPossible = 5,

                    UniqueReviewId = Regex.Match(matchit, @"href=""\/html\/product\/information\/ratings\/elements\/reviewHelpful\.html\?ratingId=(?<result>.+?)&amp;rate=.+?"" title="".+?"">\s*<span class=""button-bg"">ja<\/span>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,

                    ReviewTitle = Regex.Match(matchit, @"href=""\/html\/product\/information\/ratings\/elements\/reviewHelpful\.html\?ratingId=.+?;rate=.+?"" title=""(?<result>.+?)"">\s*<span class=""button-bg"">ja<\/span>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,

                    ReviewBodyHtml = parseManager.CleanRemoveHtmlTags(HttpUtility.HtmlDecode(Regex.Match(matchit, @"<div class=""ratingText"" itemprop=""description"">(?<result>.+?)<\/div>\s*<div class=""clear""><!-- e --><\/div>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value)),

                    ReviewDate = DateTime.ParseExact(Regex.Match(matchit, @"<strong itemprop=""dateCreated"">(?<result>.+?)<\/strong>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, "dd.MM.yyyy", System.Globalization.CultureInfo.InvariantCulture),

                    ReviewerName = Regex.Match(matchit, @"<(strong|span) itemprop=""name"">(\s*<strong>ALTERNATE beoordeling <\/strong>\s*<strong>)?\s*(beoordeling)?\s*van (?<result>.+?)<\/strong>(\s*<span>)?", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,

                    ReviewRatingPoints = int.TryParse(Regex.Match(matchit, @"<var itemprop=""ratingValue"">(?<result>\d+)<\/var>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out int rating_points) ? rating_points : 0,
                    UsersFoundReviewHelpfulCount = int.TryParse(Regex.Match(matchit, @"<div class=""reviewGoodBad"">(?<result>\d+)\s*van.+?<\/div>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out int num_found_helpful) ? num_found_helpful : 0,

                };

                // Only reviews that ReviewFound does not report reach the returned list.
                if (!ReviewFound(pr, _productReviews))
                {
                    _productReviews.Add(pr);
                }
            }

            return _productReviews;
        }
    }
}
