/*
 * Extracts reviews from article elements with class review, including those also marked
 * hidden-review. The date is assembled from separate day, month and year spans. The rating is the
 * count of star icons in the block. The id is the author plus date with punctuation and spaces
 * removed. Reviews not reported by ReviewFound are appended to the inherited _productReviews list,
 * which is returned.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.AU
{
    internal class TradetoolsAu : AbstractReviewCrawler
    {
        public TradetoolsAu(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
        {
        }

        public override List<ProductReview> Parse()
        {
            // The optional hidden-review group makes collapsed reviews count as well as visible
            // ones.
            var matches = Regex.Matches(webData, "<article class=\"review( hidden-review)?\\s*\">.+?</article>",
                RegexOptions.IgnoreCase | RegexOptions.Singleline);

            foreach (Match match in matches)
            {
                var html = match.Value;
                var day = Regex.Match(html, "<span class=\"day\">(?<result>\\d+)</span>",
                    RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
                var month = Regex.Match(html, "<span class=\"month\">(?<result>.+?)</span>",
                    RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
                var year = Regex.Match(html, "<span class=\"year\">(?<result>\\d+)</span>",
                    RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
                // The author span is captured only up to its first comma, so any text after the
                // comma is dropped.
                var authorName = Regex.Match(html, "<span class=\"author\">(?<result>.+?),",
                    RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim();
                // The parts are arranged as "month day, year", such as "March 5, " followed by the
                // year, which DateTime.Parse below reads with the current culture. Missing parts
                // make it throw.
                var rawDate = string.Format("{0} {1}, {2}", month, day, year);

                var data = new ProductReview
                {
                    ProductId = plpId,
                    SellerId = seller.RetailerID,
                    ReviewDetailLink = url,
                    UniqueReviewId = Regex.Replace(string.Format("{0}{1}", authorName, rawDate), "[\\W\\s]+", ""),
                    ReviewTitle = Regex
                        .Match(html, "<b class=\"title\">(?<result>.+?)</b>",
                            RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewerName = authorName,
                    ReviewDate = DateTime.Parse(rawDate),
                    ReviewBodyHtml = parseManager.CleanRemoveHtmlTags(Regex
                        .Match(html, "<p class=\"desc\">(?<result>.+?)</p>",
                            RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value),
                    ReviewRatingPointsPossible = 5,
                    ProductReviewType = ProductReviewTypes.UserStore
                };

                // Each star icon li in the block counts as one point, so three icons give a rating
                // of 3. The pattern is a prefix, so any class starting with cv-ico-general-star
                // counts.
                var points = Regex.Matches(html, "<li class=\"cv-ico-general-star",
                    RegexOptions.IgnoreCase | RegexOptions.Singleline);

                data.ReviewRatingPoints = points.Count;

                if (!ReviewFound(data, _productReviews)) _productReviews.Add(data);
            }

            return _productReviews;
        }
    }
}
