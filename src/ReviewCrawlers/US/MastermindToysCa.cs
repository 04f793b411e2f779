/*
 * Reads reviews from a review widget's HTML. Each block runs from a review container carrying
 * data-review-id to the next "thumbs-down" marker. Regexes pull the id, title, body, date, author,
 * star rating and up-vote count. The optional groups in the patterns let the same code accept
 * markup with or without aria and extra class attributes. Reviews are added to the inherited
 * _productReviews list unless ReviewFound reports a match, and the list is returned.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using AngleSharp;

namespace WeldeMex.WelleRix.ReviewCrawlers.US
{
    internal class MastermindToysCa : AbstractReviewCrawler
    {
        public MastermindToysCa(string webData, WeldeMex.WelleRix.Types.Retailer seller, string url, int plpId)
            : base(webData, seller, url, plpId) { }

        public override List<WeldeMex.PSCommonLib.Types.ProductReview> Parse()
        {
            // The container may carry an extra filter-padding class, and both forms start a block.
            foreach (Match m in Regex.Matches(webData, "yotpo-review yotpo-regular-box\\s*(yotpo-regular-box-filters-padding)?\\s*\"\\s*data-review-id.+?thumbs-down",
                RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                string block = m.Value;

                PSCommonLib.Types.ProductReview review = new PSCommonLib.Types.ProductReview()
                {
                    SellerId = seller.RetailerID,
                    ProductId = plpId,
                    ProductReviewType = PSCommonLib.Types.ProductReviewTypes.Site,
                    ReviewDetailLink = url,
                    ReviewRatingPointsPossible = 5,
                    UniqueReviewId = Regex.Match(block, "data-review-id=\"(?<result>[^\"]+)\">")
                        .Groups["result"].Value,
                    ReviewTitle = Regex.Match(block, "<div class=\"content-title yotpo-font-bold\"(\\s*role=\"heading\"\\s*aria-level=\"[^\"]+\")?>(?<result>[^<]+)<")
                        .Groups["result"].Value.Trim(),
                    ReviewBodyHtml = Regex.Match(block, "<div class=\"content-review\"(\\s*id=\"[^\"]+\")?>(?<result>.+?)</div>")
                        .Groups["result"].Value.Trim(),
                    ReviewDate = DateTime.Parse(Regex.Match(block, "class=\"y-label yotpo-review-date\"(\\s*aria[^=]+=\"[^\"]+\")?>(?<result>[^<]+)<")
                        .Groups["result"].Value),
                    ReviewerName = Regex.Match(block, "class=\"y-label yotpo-user-name yotpo-font-bold pull-left\"(\\s*aria-level=\"[^\"]+\")?>(?<result>[^<]+)<")
                        .Groups["result"].Value.Trim(),
                    ReviewRatingPoints = decimal.Parse(Regex.Match(block, "(?<result>[\\d\\.]+)\\s*star\\s*rating")
                        .Groups["result"].Value),
                    UsersFoundReviewHelpfulCount = int.Parse(Regex.Match(block, "yotpo-sum vote-sum\"\\s*(aria-live=\"[^\"]+\")?\\s*(aria-atomic=\"[^\"]+\")?\\s*data-type=\"up\">(?<result>\\d+)")
                        .Groups["result"].Value)
                };

                if (!ReviewFound(review, this._productReviews))
                {
                    this._productReviews.Add(review);
                }
            }

            return _productReviews;
        }
    }
}
