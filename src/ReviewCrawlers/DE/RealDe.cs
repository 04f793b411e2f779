/*
 * Parses reviews from the page's HTML review blocks, HTML-decoding each block before reading its
 * fields with regexes. Each review gets the verified-purchase badge text as a tag when that badge
 * is present. A review is added to _productReviews only if no stored review has the same
 * UniqueReviewId.
 */
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Text.RegularExpressions;

namespace WeldeMex.WelleRix.ReviewCrawlers.DE
{
    internal class RealDe : AbstractReviewCrawler
    {
        public RealDe(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId) { }

        public override List<ProductReview> Parse()
        {
            // A block runs from the reviews div to the first closing span that is followed by four
            // closing divs.
            var _pattern = @"<div class=""reviews"">.+?</span>\s*</div>\s*</div>\s*</div>\s*</div>";

            var dataCollection = Regex.Matches(webData, _pattern ,RegexOptions.Singleline | RegexOptions.IgnoreCase);


            foreach (Match dataReview in dataCollection)
            {
                var current = HttpUtility.HtmlDecode(dataReview.Value.Trim());
                int _result;
                decimal _ratingValue;

                // Helpful counts come from text like "3 von 5", where 3 is the helpful count and 5
                // the sample size. The sample pattern needs single spaces around "von", and either
                // count is 0 when not found. The author pattern needs a space after </span>.
                // DateTime.Parse throws FormatException when the datePublished meta is missing.
                ProductReview productReview = new ProductReview
                {
                    SellerId = seller.RetailerID,
                    UniqueReviewId = Regex.Match(current, "<div id=\"ratecomment_(?<result>[^\"]+)\"",RegexOptions.Singleline|RegexOptions.IgnoreCase).Groups["result"].Value,
                    ReviewTitle = Regex.Match(current, "<div class=\"h4\">\\s*(?<result>[^<]+)\\s*</div>",RegexOptions.Singleline|RegexOptions.IgnoreCase).Groups["result"].Value.Trim(),      
                    ReviewBodyHtml = parseManager.CleanRemoveHtmlTags(Regex.Match(current, "<div class=\"_content[^>]+>\\s*(?<result>.+?)</div>",RegexOptions.Singleline|RegexOptions.IgnoreCase).Groups["result"].Value).Trim(),
                    ReviewDate = DateTime.Parse(Regex.Match(current, "<meta itemprop=\"datePublished\" content=\"(?<result>[^\"]+)\">",RegexOptions.Singleline|RegexOptions.IgnoreCase).Groups["result"].Value),
                    ReviewerName = Regex.Match(current, "<span itemprop=\"author\">(?<result>[^<]+)</span> ",RegexOptions.Singleline|RegexOptions.IgnoreCase).Groups["result"].Value,
                    UsersFoundReviewHelpfulCount = (int.TryParse(Regex.Match(current, "<div class=\"_helpful\">\\s*(?<result>\\d+)\\s*von",RegexOptions.Singleline|RegexOptions.IgnoreCase).Groups["result"].Value, out _result) ? _result : 0),
                    UsersFoundReviewHelpfulSampleCount = (int.TryParse(Regex.Match(current, "<div class=\"_helpful\">\\s*\\d+ von (?<result>\\d+)",RegexOptions.Singleline|RegexOptions.IgnoreCase).Groups["result"].Value, out _result) ? _result : 0),
                    ReviewRatingPoints = decimal.TryParse(Regex.Match(current, "<meta itemprop=\"ratingValue\" content=\"(?<result>\\d+)\">",RegexOptions.Singleline|RegexOptions.IgnoreCase).Groups["result"].Value, out _ratingValue) ? _ratingValue : decimal.Zero,
                    ProductId = plpId,
                    ReviewRatingPointsPossible = 5,
                    ReviewDetailLink = url,
                    ProductReviewType = ProductReviewTypes.VendorStore
                };

                var reviewTags = new List<string>();
                AddReviewTags(current, ref reviewTags);
                productReview.ReviewTag = reviewTags;

                // The first review per UniqueReviewId wins.
                if (_productReviews.All(x => x.UniqueReviewId != productReview.UniqueReviewId))
                    _productReviews.Add(productReview);
            }

            return _productReviews;
        }

        /// <summary>
        /// Adds the literal badge text when it follows the check icon, with optional whitespace
        /// between. Because of IgnoreCase, the captured tag keeps the casing used on the page.
        /// </summary>
        private void AddReviewTags(string reviewContent, ref List<string> reviewTags)
        {
            var _pattern = @"<i class=""_icon icon-check""></i>(\s*)?(?<result>Verifizierter Kauf)";
            var badgeText = Regex.Match(reviewContent, _pattern, RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value;

            if (!String.IsNullOrWhiteSpace(badgeText))
                reviewTags.Add(badgeText);
        }
    }
}
