/*
 * Parses review blocks from a page's HTML into 5-point ProductReview objects keyed by reviewer
 * name plus date. Each block is matched whole, and the name and date are read first because the
 * key is built from them. Reviews with new keys are appended to the inherited list, and that list
 * is returned.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.FR
{
    class DartyFr : AbstractReviewCrawler
    {
        public DartyFr(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
        {
        }

        public override System.Collections.Generic.List<ProductReview> Parse()
        {
            // Each block runs from the full review item div to the start of the points list that
            // follows it.
            var matches = Regex.Matches(webData,
                "<div class=\" bloc_reviews_item_full\" data-resume-details>.+?<dl class=\"bloc_reviews_points font-2",
                RegexOptions.IgnoreCase | RegexOptions.Singleline);
            foreach (Match match in matches)
            {
                var html = match.Value;

                var reviewerName = Regex
                    .Match(html,
                        "class=\"bloc_reviews_author_name font-2-sb\">(?<result>[^<]+)<",
                        RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
                // The date must be digits and slashes followed directly by a CR LF pair, so with a
                // lone LF the capture is empty.
                var reviewDate = Regex
                    .Match(html,
                        "<span class=\\\"review_date\\\"> Avis posté le (?<result>[\\d\\/]+)\\\r\\\n.+?</span>",
                        RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
                // ParseExact accepts only day/month/four-digit year separated by slashes, so an
                // empty or differently shaped date throws and ends Parse. The key strips non-word
                // characters from name plus date, e.g. name "Ana B." becomes "AnaB" followed by
                // the date's digits.
                var productReview = new ProductReview()
                {
                    ProductId = plpId,
                    SellerId = seller.RetailerID,
                    ReviewDetailLink = url,
                    ReviewTitle = Regex
                        .Match(html, "<h3 class=\\\"review_title\\\">(?<result>[^<]+)</h3>",
                            RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewerName = reviewerName,
                    ReviewDate = DateTime.ParseExact(reviewDate, "dd/MM/yyyy", CultureInfo.InvariantCulture),
                    UniqueReviewId = Regex.Replace($"{reviewerName}{reviewDate}", @"[\W\s]+", ""),
                    ReviewBodyHtml = Regex
                        .Match(html, "<p class=\"bloc_reviews_text font-2\">\\s*(?<result>.+?)\\s*</p>",
                            RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewRatingPointsPossible = 5,
                    ProductReviewType = ProductReviewTypes.MerchantReview
                };
                // The note may hold digits and dots. When it does not parse, ReviewRatingPoints
                // keeps its default value.
                if (decimal.TryParse(Regex.Match(html,
                        "class=\"bloc_reviews_note\">(?<result>[\\d+\\.]+)<",
                        RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out var points))
                {
                    productReview.ReviewRatingPoints = points;
                }

                if (_productReviews.All(x => x.UniqueReviewId != productReview.UniqueReviewId))
                {
                    _productReviews.Add(productReview);
                }
            }

            return _productReviews;
        }
    }
}
