/*
 * Parses reviews from the page's review widget markup. Each block between a review's
 * overall-rating display and its tags section is unescaped, then searched for text, date,
 * nickname, title and rating. Reviews that ReviewFound reports as new are added with seller,
 * product, type and link set.
 */
namespace WeldeMex.WelleRix.ReviewCrawlers.US
{
    using WeldeMex.PSCommonLib.Types;
    using WelleRix.Types;
    using System;
    using System.Collections.Generic;
    using System.Text.RegularExpressions;
    class MicroCenter : AbstractReviewCrawler
    {

        public MicroCenter(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
        {

        }

        public override List<ProductReview> Parse()
        {
            MatchCollection reviewBlock = Regex.Matches(webData, "BVRRRatingOverall_Review_Display.+?BVRRReviewDisplayStyle5Tags", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            foreach (Match review in reviewBlock)
            {
                // Unescaping turns backslash sequences in the block, such as \", into literal
                // characters before the field patterns run.
                string reviewBlockValue = Regex.Unescape(review.Value);
                // DateTime.Parse and decimal.Parse throw on empty captures, so a block without a
                // date or an "n / 5" rating alt text stops the parse; alt="4 / 5" gives 4.
                ProductReview parsedReview = new ProductReview()
                {
                    SellerId = seller.RetailerID,
                    ProductId = plpId,
                    ProductReviewType = ProductReviewTypes.RETAILER,
                    ReviewDetailLink = url,
                    ReviewRatingPointsPossible = 5,
                    ReviewBodyHtml = Regex.Match(reviewBlockValue, "BVRRReviewTextLastParagraph.+?BVRRReviewText\">(?<result>[^<]+)<").Groups["result"].Value,
                    ReviewDate = DateTime.Parse(Regex.Match(reviewBlockValue, "BVRRReviewDate\">(?<result>[^<]+)<meta itemprop").Groups["result"].Value),
                    ReviewerName = Regex.Match(reviewBlockValue, "BVRRNickname\">(?<result>[^<]+)\\s*<").Groups["result"].Value.Trim(),
                    ReviewTitle = Regex.Match(reviewBlockValue, "BVRRReviewTitle\">(?<result>[^<]+)<", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewRatingPoints = decimal.Parse(Regex.Match(reviewBlockValue, "BVImgOrSprite\" alt=\"(?<result>\\d+) / 5\".+?title").Groups["result"].Value),
                };
                // The id joins the nickname with the date as formatted by the current culture, so
                // the same review yields a different id under another culture.
                parsedReview.UniqueReviewId = String.Format("{0} - {1}", parsedReview.ReviewerName, parsedReview.ReviewDate);

                if (!ReviewFound(parsedReview, _productReviews))
                {
                    _productReviews.Add(parsedReview);
                }
            }

            return _productReviews;
        }
    }
}
