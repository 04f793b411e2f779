/*
 * Parses the page as HTML and turns each div.pr-review-wrap block into one ProductReview. Each
 * field is read from an itemprop mark when the block has one, and otherwise from the PowerReviews
 * class names. Reviews whose id is already in the crawler's list are skipped, and that shared list
 * is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using AngleSharp.Dom;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.CommonReviewProviders
{
    /// <summary>
    /// The PowerReviews review list in HTML: one div.pr-review-wrap per review (data-reviewId,
    /// rating, headline, author, location, date, comments), with or without the itemprop marks.
    /// </summary>
    internal class PowerReviewsHtml : AbstractReviewCrawler
    {
        public PowerReviewsHtml(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId) { }

        public override List<ProductReview> Parse()
        {
            IDocument document = new AngleSharp.Html.Parser.HtmlParser().ParseDocument(webData ?? string.Empty);

            foreach (IElement block in document.QuerySelectorAll("div.pr-review-wrap"))
            {
                // Gives the trimmed content attribute, or else the trimmed text, of the block's
                // first match, and null when nothing matches, so each ?? chain falls through to
                // its next selector.
                Func<string, string> text = selector =>
                {
                    IElement element = block.QuerySelector(selector);
                    return element == null ? null : (element.GetAttribute("content") ?? element.TextContent).Trim();
                };

                // The last fallback is the digit in a pr-stars-N class, so class "pr-stars
                // pr-stars-4" gives "4"; with no such class the value is "", which ReadRating
                // turns into 0.
                string rating = text("[itemprop=ratingValue]") ?? text(".pr-rating")
                    ?? Regex.Match(block.QuerySelector(".pr-stars")?.ClassName ?? string.Empty, @"pr-stars-(?<result>\d)").Groups["result"].Value;

                var productReview = new ProductReview
                {
                    ProductId = plpId,
                    SellerId = seller.RetailerID,
                    ProductReviewType = ProductReviewTypes.Site,
                    ReviewDetailLink = url,
                    ReviewRatingPoints = ReadRating(rating, 0),
                    ReviewRatingPointsPossible = 5,
                    ReviewTitle = text(".pr-review-rating-headline"),
                    ReviewBodyHtml = text("[itemprop=description]") ?? text(".pr-comments"),
                    ReviewerName = text("[itemprop=author]") ?? text(".pr-review-author-name span") ?? text(".pr-review-author-name"),
                    ReviewerLocation = text(".pr-review-author-location span"),
                    ReviewDate = parseManager.ConvertTextToDate(text("[itemprop=datePublished]") ?? text(".pr-review-author-date"))
                };
                // The HTML parser lowercases attribute names, so data-reviewId is read as
                // data-reviewid; without it, an id is generated from the name and the body, with
                // null passed as empty.
                productReview.UniqueReviewId = block.GetAttribute("data-reviewid")
                    ?? parseManager.GenerateUniqueReviewIDFromDateAndReviewText(productReview.ReviewerName ?? string.Empty, productReview.ReviewBodyHtml ?? string.Empty);

                // Null title, location and other text fields become empty before the duplicate
                // check.
                CheckParsedReviewData(productReview);

                if (!ReviewFound(productReview, _productReviews))
                {
                    _productReviews.Add(productReview);
                }
            }

            return _productReviews;
        }
    }
}
