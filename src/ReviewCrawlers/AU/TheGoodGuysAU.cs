/*
 * Extracts reviews from HTML sections with a fixed user-review class list. Each section has its
 * tabs and line breaks removed and is then HTML-decoded before fields are read from it. The id is
 * the reviewer name and published date with spaces removed. A review joins the inherited
 * _productReviews list only when no entry already has that id, and the list is returned.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.AU
{
    internal class TheGoodGuysAu : AbstractReviewCrawler
    {
        public TheGoodGuysAu(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
        {
        }

        public override List<ProductReview> Parse()
        {
            // The class attribute must match exactly, including the double space, or no section is
            // found.
            var matches = Regex.Matches(webData,
                "<section class=\\\"user-review  marg-top-15 marg-bottom-20 radius-6 clearfix\\\">.+?</section>",
                RegexOptions.IgnoreCase | RegexOptions.Singleline);

            foreach (Match ma in matches)
            {
                // Tabs, carriage returns and newlines are removed before decoding, so the field
                // patterns can expect tags to sit next to each other. Decoding turns entities into
                // plain characters before matching.
                var rawData = HttpUtility.HtmlDecode(ma.Value.ToString().Replace("\t", "").Replace("\r", "")
                    .Replace("\n", "").Trim());
                // Spaces are removed only from this copy, which is used for the id; ReviewerName
                // below re-reads the name with its spaces kept.
                var title = Regex
                    .Match(rawData, "<p class=\\\"user-review__name text-bold text-graydark-3\\\">(?<result>[^<]+)</p>")
                    .Groups["result"].Value.Replace(" ", "");
                var rawDate = Regex.Match(rawData,
                        "Published on:</span> <span class=\\\"user-review__details-detail\\\">(?<result>[^<]+)</span>")
                    .Groups["result"].Value.Replace(" ", "");

                var data = new ProductReview
                {
                    SellerId = seller.RetailerID,
                    UniqueReviewId = string.Format("{0}{1}", title, rawDate),
                    ReviewTitle = Regex.Match(rawData,
                            "<h5 class=\\\"text-medium marg-top-0\\\">(?<result>.+?)</h5><div class=\\\"user-review__review-text",
                            RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"]
                        .Value,
                    ReviewBodyHtml = parseManager.CleanRemoveHtmlTags(Regex.Match(rawData,
                            "<div class=\\\"user-review__review-text text-graydark-3\\\"><p>(?<result>.+?)</p></div><p class=",
                            RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"]
                        .Value).Trim(),
                    ReviewDate = DateTime.Parse(Regex.Match(rawData,
                            "Published on:</span> <span class=\\\"user-review__details-detail\\\">(?<result>[^<]+)</span>",
                            RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"]
                        .Value, new CultureInfo("en-AU")),
                    ReviewerName = Regex.Match(rawData,
                            "<p class=\\\"user-review__name text-bold text-graydark-3\\\">(?<result>[^<]+)</p>",
                            RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewRatingPoints = decimal.TryParse(
                        Regex.Match(rawData,
                                "<p class=\\\"user-review__stars-text text-graydark-1 text-medium\\\">\\s*(?<result>\\d+)\\s*out of 5</p>",
                                RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"]
                            .Value, out var point)
                        ? point
                        : 0,
                    ProductId = plpId,
                    ReviewRatingPointsPossible = 5,
                    ReviewDetailLink = url,
                    ProductReviewType = ProductReviewTypes.UserStore
                };

                if (_productReviews.All(x => x.UniqueReviewId != data.UniqueReviewId)) _productReviews.Add(data);
            }

            return _productReviews;
        }
    }
}
