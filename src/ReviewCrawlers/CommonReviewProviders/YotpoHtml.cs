/*
 * Builds ProductReview records from a Yotpo widget in two passes. It reads HTML review blocks
 * first and, only if they add nothing, falls back to review objects embedded as JSON in the raw
 * page text. Both passes hand their fields to AddReview. AddReview fixes the scale at 5, decodes
 * the body, derives the helpful counts from the votes and adds the review unless ReviewFound
 * reports a match. Parse returns the _productReviews list that both passes fill.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using AngleSharp.Dom;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.CommonReviewProviders
{
    /// <summary>
    /// The Yotpo review widget: one div.yotpo-review per review (data-review-id, user name,
    /// "N star rating", date, title, text, up and down votes). A page that carries Yotpo's review
    /// JSON instead ("id", "score", "votes_up", "votes_down", "content", "title", "created_at",
    /// "display_name") is read from that.
    /// </summary>
    internal class YotpoHtml : AbstractReviewCrawler
    {
        public YotpoHtml(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId) { }

        public override List<ProductReview> Parse()
        {
            IDocument document = new AngleSharp.Html.Parser.HtmlParser().ParseDocument(webData ?? string.Empty);

            foreach (IElement block in document.QuerySelectorAll("div.yotpo-review[data-review-id]"))
            {
                Func<string, string> text = selector => block.QuerySelector(selector)?.TextContent.Trim();

                // Falls back to the whole block when there is no .yotpo-review-stars element, so
                // the rating search below still has a scope.
                IElement stars = block.QuerySelector(".yotpo-review-stars") ?? block;
                // For text such as "4.5 star rating" the group holds 4.5, parsed with the
                // invariant culture so the dot is the decimal separator. Without a match, the
                // count of .yotpo-icon-star elements is used instead, so 4 icons give 4.
                Match rating = Regex.Match(stars.TextContent, @"(?<result>[\d\.]+)\s*star\s*rating", RegexOptions.IgnoreCase);
                // A missing vote element or non-numeric text leaves the count at 0.
                int.TryParse(text(".vote-sum[data-type=up]"), out int votesUp);
                int.TryParse(text(".vote-sum[data-type=down]"), out int votesDown);

                AddReview(block.GetAttribute("data-review-id"),
                    rating.Success ? decimal.Parse(rating.Groups["result"].Value, CultureInfo.InvariantCulture) : stars.QuerySelectorAll(".yotpo-icon-star").Length,
                    text(".content-title"), text(".content-review"), text(".yotpo-user-name"),
                    parseManager.ConvertTextToDate(text(".yotpo-review-date")), votesUp, votesDown);
            }

            // The JSON pass runs only while the list is still empty.
            if (_productReviews.Count == 0)
            {
                string data = webData ?? string.Empty;
                // Each match marks the start of an object whose first key is an integer "id"
                // directly followed by "score".
                foreach (Match m in Regex.Matches(data, "\\{\\s*\"id\"\\s*:\\s*\\d+\\s*,\\s*\"score\"\\s*:"))
                {
                    JObject reviewEntry;
                    try
                    {
                        // Reads the one review object that starts here and nothing after it.
                        reviewEntry = JObject.Load(new JsonTextReader(new StringReader(data.Substring(m.Index))));
                    }
                    catch (JsonException)
                    {
                        // An object that fails to load is skipped, and the remaining matches are
                        // still tried.
                        continue;
                    }

                    // A missing score or vote field becomes 0. The name comes from
                    // user.display_name when present, otherwise from a top-level display_name.
                    AddReview((string)reviewEntry["id"], (decimal?)reviewEntry["score"] ?? 0, (string)reviewEntry["title"],
                        (string)reviewEntry["content"], (string)(reviewEntry["user"]?["display_name"] ?? reviewEntry["display_name"]),
                        parseManager.ConvertTextToDate((string)reviewEntry["created_at"]),
                        (int?)reviewEntry["votes_up"] ?? 0, (int?)reviewEntry["votes_down"] ?? 0);
                }
            }

            return _productReviews;
        }

        private void AddReview(string id, decimal rating, string title, string body, string name, DateTime date, int votesUp, int votesDown)
        {
            // With 3 up votes and 1 down vote, the review records 3 helpful out of 4. A null body
            // becomes an empty string before HTML decoding, while a null title or name stays null.
            var productReview = new ProductReview
            {
                ProductId = plpId,
                SellerId = seller.RetailerID,
                ProductReviewType = ProductReviewTypes.Site,
                ReviewDetailLink = url,
                UniqueReviewId = id,
                ReviewRatingPoints = rating,
                ReviewRatingPointsPossible = 5,
                ReviewTitle = title?.Trim(),
                ReviewBodyHtml = System.Web.HttpUtility.HtmlDecode(body ?? string.Empty).Trim(),
                ReviewerName = name?.Trim(),
                ReviewDate = date,
                UsersFoundReviewHelpfulCount = votesUp,
                UsersFoundReviewHelpfulSampleCount = votesUp + votesDown
            };

            CheckParsedReviewData(productReview);

            // A review that ReviewFound matches against the list is not added again, so a repeated
            // block or JSON object counts once.
            if (!ReviewFound(productReview, _productReviews))
            {
                _productReviews.Add(productReview);
            }
        }
    }
}
