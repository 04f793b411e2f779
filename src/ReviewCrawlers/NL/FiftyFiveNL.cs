/*
 * Reads reviews from a Dutch review list that gives dates only as relative phrases. Parse first
 * isolates the full reviews ol element, then matches each review li inside it. For each one it
 * converts the percentage rating and the days, months or years ago phrase. It builds a
 * ProductReview whose id and title come from the author and the start of the text. New reviews go
 * into the inherited list, which is returned.
 */
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;
using System;
using System.Collections.Generic;
using System.Web;
using System.Text.RegularExpressions;

namespace WeldeMex.WelleRix.ReviewCrawlers.NL
{
    internal class FiftyFiveNL : AbstractReviewCrawler
    {
        public FiftyFiveNL(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
        {
        }

        public override List<ProductReview> Parse()
        {
            // If the ol is missing, the inner search runs on an empty string and finds nothing, so
            // the list comes back unchanged.
            foreach (var groups in Regex.Matches(Regex.Match(webData, @"<ol class=""items review-items review-items-full"" id=""reviewsModal"">(?<result>.+?)<\/ol>\s*<\/div>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, @"<li class=""item review-item"">.+?<\/div><\/li>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                string matchit = groups.ToString();

                int points = 0;
                int.TryParse(Regex.Match(matchit, @"<div class=""rating-result"" title=""(?<result>\d+)%"">", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out int rating);
                // Integer division of the percentage drops the remainder: 60 gives 3 and 70 also
                // gives 3.
                points = rating / 20;

                DateTime review_date = DateTime.Now;
                // days_ago is a double because AddDays takes a double. A phrase that does not
                // match leaves its value at 0.
                double.TryParse(Regex.Match(matchit, "<time class=\"review-details-value\" datetime=\"\\s*(?<result>\\d+)\\s*dagen geleden\">", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out double days_ago);
                int.TryParse(Regex.Match(matchit, "<time class=\"review-details-value\" datetime=\"\\s*(?<result>\\d+)\\s*maanden geleden\">", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out int months_ago);
                int.TryParse(Regex.Match(matchit, "<time class=\"review-details-value\" datetime=\"\\s*(?<result>\\d+)\\s*jaar geleden\">", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out int years_ago);


                // The first non-zero unit wins, checked in the order days, months, years, so 3
                // maanden geleden gives now minus three months. With no phrase, or with 0 days,
                // the date is the current time, so it changes from run to run.
                if (days_ago != 0)
                {
                    review_date = DateTime.Now.AddDays(-days_ago);
                }
                else if (months_ago != 0)
                {
                    review_date = DateTime.Now.AddMonths(-months_ago);
                }
                else if (years_ago != 0)
                {
                    review_date = DateTime.Now.AddYears(-years_ago);
                }
                else
                {
                    review_date = DateTime.Now;
                }


                //<span class="review-author">Gereviewd door <span><span>...</span>
                string review_author = Regex.Match(matchit, @"<span class=""review-author"">Gereviewd\s*door\s*<span>\s*<span>(?<result>.+?)<\/span>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;

                //<div class="review-content">In de zomermaanden altijd met plezier in het openbaar wil dragen mits Plus Size Man. Tevens handig met een lager gemiddeld comfortniveau waarbij omduiden op dag van wassen geen optie.</div></li>
                string review_body = Regex.Match(matchit, @"<div class=""review-content"">(?<result>.+?)<\/div><\/li>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;

                // Takes the first ten characters of the raw body, so Goed product gives Goed
                // produ, and uses a shorter body whole. The body is still undecoded here, so
                // entities can appear in the snippet.
                string title = review_body.Length >= 10 ? review_body.Substring(0, 10) : review_body;
                // The id and the title both combine the author and that snippet, and the title
                // puts a hyphen between them. The body is decoded and stripped of tags only for
                // ReviewBodyHtml.
                var pr = new ProductReview
                {
                    ProductId = plpId,
                    SellerId = seller.RetailerID,
                    ReviewDetailLink = url,
                    ProductReviewType = ProductReviewTypes.CustomerReview,
                    ReviewRatingPointsPossible = 5,

                    UniqueReviewId = review_author + title,
                    ReviewTitle = $"{review_author}-{title}",
                    ReviewBodyHtml = parseManager.CleanRemoveHtmlTags(HttpUtility.HtmlDecode(review_body)),

                    ReviewDate = review_date,
                    ReviewerName = review_author,
                    ReviewRatingPoints = points

                };

                // Only reviews that ReviewFound does not report are appended.
                if (!ReviewFound(pr, _productReviews))
                {
                    _productReviews.Add(pr);
                }
            }

            return _productReviews;
        }
    }
}
