/*
 * Turns a Spanish-culture review page's raw HTML into ProductReview objects and appends them to
 * the inherited _productReviews list, which Parse then returns. Each review block is cut out with
 * a regex, and the name, date, title, body and star count are read from that block alone. Reviews
 * are keyed by name plus date, and a key already in the list is skipped.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.ES
{
    class AlcampoEs : AbstractReviewCrawler
    {
        public AlcampoEs(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
        {
        }

        public override List<ProductReview> Parse()
        {
            // The lazy pattern stops at the first two consecutive closing div tags, and that
            // closing pair bounds each review block.
            var matches = Regex.Matches(webData,
                "<div class=\"reviewDetail\">.+?</div>\\s*</div>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            foreach (Match match in matches)
            {
                var html = match.Value;
                // The author div holds the name followed by the date in parentheses. This capture
                // takes the text before the opening parenthesis, and the next one takes what is
                // inside it.
                var reviewerName = Regex.Match(html,
                        "<div class=\"autor\">\\s*(?<result>[^(]+)[^<]+</div>",
                        RegexOptions.IgnoreCase | RegexOptions.Singleline)
                    .Groups["result"].Value.Trim();
                var reviewDate = Regex.Match(html,
                    "<div class=\"autor\">\\s*[^(]+\\((?<result>[^)]+)\\)\\s*</div>",
                    RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
                // The key strips every non-word character from name plus date, so name "Ana B."
                // becomes "AnaB" followed by the date's digits, and two reviews with the same name
                // and date share one key. An empty or unparseable date makes DateTime.Parse throw,
                // which ends the whole Parse call.
                var productReview = new ProductReview()
                {
                    SellerId = seller.RetailerID,
                    UniqueReviewId = Regex.Replace($"{reviewerName}{reviewDate}", @"[\W\s]+", ""),
                    ReviewTitle = Regex
                        .Match(html, "<div class=\"headline\" >(?<result>[^<]+)</div>",
                            RegexOptions.IgnoreCase | RegexOptions.Singleline)
                        .Groups["result"].Value,
                    ReviewBodyHtml = Regex
                        .Match(html, "<div class=\"body\" >(?<result>.+?)</div>",
                            RegexOptions.IgnoreCase | RegexOptions.Singleline)
                        .Groups["result"].Value,
                    ReviewDate = System.DateTime.Parse(reviewDate, new CultureInfo("es-ES")),
                    ReviewerName = reviewerName,
                    ProductId = plpId,
                    ReviewRatingPointsPossible = 5,
                    ReviewDetailLink = url,
                    ProductReviewType = ProductReviewTypes.MerchantReview
                };
                // The rating is the count of full-star icons, so four icons give 4 of the 5
                // possible.
                var ratings = Regex.Matches(html, "<i class=\"fa fa-star\" aria-hidden=\"true\"></i>",
                    RegexOptions.IgnoreCase | RegexOptions.Singleline);
                productReview.ReviewRatingPoints = ratings.Count;

                if (_productReviews.All(x => x.UniqueReviewId != productReview.UniqueReviewId))
                {
                    _productReviews.Add(productReview);
                }
            }

            return _productReviews;
        }
    }
}
