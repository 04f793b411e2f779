/*
 * Turns TurnTo review markup into ProductReview records. The page is parsed with AngleSharp and
 * each div.TTreview block is read through a small selector helper. Each finished review goes
 * through CheckParsedReviewData and ReviewFound before it joins the _productReviews list that
 * Parse returns. Rating, reviewer and date each come from the first selector in a fallback chain
 * that yields a value.
 */
using System;
using System.Collections.Generic;
using AngleSharp.Dom;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.CommonReviewProviders
{
    /// <summary>
    /// The TurnTo review widget: one div.TTreview per review; rating in TTrevCol1 (a ratingValue
    /// meta, or the block's rating attribute), title and text in TTrevCol2 (TTreviewTitle,
    /// TTreviewBody), date and reviewer in TTrevCol3 (dateCreated or dtreviewed, then the
    /// reviewer's name as its second child).
    /// </summary>
    internal class TurnToHtml : AbstractReviewCrawler
    {
        public TurnToHtml(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId) { }

        public override List<ProductReview> Parse()
        {
            // A null webData parses as an empty document, so the loop runs zero times and nothing
            // is added.
            IDocument document = new AngleSharp.Html.Parser.HtmlParser().ParseDocument(webData ?? string.Empty);

            foreach (IElement block in document.QuerySelectorAll("div.TTreview"))
            {
                Func<string, string> text = selector =>
                {
                    IElement element = block.QuerySelector(selector);
                    // Prefers a content attribute, then datetime, then the text. A missing element
                    // gives null, so the ?? chains below fall through to the next selector. An
                    // empty content attribute stops the chain with an empty string instead.
                    return element == null ? null : (element.GetAttribute("content") ?? element.GetAttribute("datetime") ?? element.TextContent).Trim();
                };

                // The block's own rating attribute is used only when the block has no ratingValue
                // element.
                string rating = text("[itemprop=ratingValue]") ?? block.GetAttribute("rating");
                string bestRating = text("[itemprop=bestRating]");

                var productReview = new ProductReview
                {
                    ProductId = plpId,
                    SellerId = seller.RetailerID,
                    ProductReviewType = ProductReviewTypes.Site,
                    ReviewDetailLink = url,
                    ReviewRatingPoints = ReadRating(rating, 0),
                    ReviewRatingPointsPossible = ReadRating(bestRating, 5),
                    ReviewTitle = text(".TTreviewTitle"),
                    ReviewBodyHtml = text(".TTreviewBody"),
                    ReviewerName = text("[itemprop=author]") ?? text("[itemprop=reviewer]") ?? text(".TTrevCol3 > :nth-child(2)"),
                    ReviewDate = parseManager.ConvertTextToDate(text("[itemprop=dateCreated]") ?? text("[itemprop=datePublished]") ?? text("[itemprop=dtreviewed]"))
                };
                // The block's id attribute wins when it is non-empty. Without it, an id is
                // generated from reviewer name and body, with nulls passed as empty strings.
                productReview.UniqueReviewId = !string.IsNullOrEmpty(block.Id) ? block.Id
                    : parseManager.GenerateUniqueReviewIDFromDateAndReviewText(productReview.ReviewerName ?? string.Empty, productReview.ReviewBodyHtml ?? string.Empty);

                CheckParsedReviewData(productReview);

                // Adds the review only when ReviewFound reports no match in the list gathered so
                // far.
                if (!ReviewFound(productReview, _productReviews))
                {
                    _productReviews.Add(productReview);
                }
            }

            return _productReviews;
        }
    }
}
