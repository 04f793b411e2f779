namespace WeldeMex.WelleRix.ReviewCrawlers.US
{
    using WeldeMex.WelleRix.Types;
    using WeldeMex.PSCommonLib.Lib;
    using WeldeMex.PSCommonLib.Types;
    using System.Collections.Generic;
    using System.Text.RegularExpressions;

    /// <summary>
    /// This is Online Car Stereo specific structured
    /// for parsing the product review websites.
    /// </summary>
    internal class OnlineCarStereo : AbstractReviewCrawler
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OnlineCarStereo"/> class.
        /// </summary>
        /// <param name="webData">product review websites of the seller.</param>
        /// <param name="seller">name of the seller.</param>
        /// <param name="url">url of the review website.</param>
        /// <param name="plpId">id of the product.</param>
        public OnlineCarStereo(string webData, Retailer seller, string url, int plpId)
            : base(webData, seller, url, plpId)
        {
        }

        /// <summary>
        /// Generic parse method. Essentially parses the seller's product reviews.
        /// </summary>
        /// <returns>The list of parsed product reviews.</returns>
        public override List<ProductReview> Parse()
        {
            foreach (Match n in Regex.Matches(webData, "<div class=\"[^\"]+product-review\">.+?<hr\\s*/?>", RegexOptions.Singleline | RegexOptions.IgnoreCase))
            {
                dataSample = n.Value.Trim();

                var productReview = new ProductReview
                {
                    ProductId = plpId,
                    ReviewerName = Regex.Match(dataSample, "<b>(?<result>[^\"]+)</b>").Groups["result"].Value,
                    ReviewerLocation = Regex.Match(dataSample, "<b>[^\"]+</b>\\s*-\\s*(?<result>.+?)\\s*<br").Groups["result"].Value,
                    ReviewDate = parseManager.ConvertTextToDate(Regex.Match(dataSample, "<br\\s*/?>(?<result>[^\\s]+)").Groups["result"].Value),
                    ReviewRatingPointsPossible = 10,
                    ReviewRatingPoints = SafeCast.GetValue(Regex.Match(dataSample, "Overall:</td>\\s*<td><span class='star-(?<result>[^']+)'").Groups["result"].Value, 0),
                    ReviewBodyHtml = parseManager.CleanRemoveHtmlTags(Regex.Match(dataSample, "<div class=\"product-review-right\">(?<result>.+?)</div>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value),
                };

                productReview.UniqueReviewId = parseManager.GenerateUniqueReviewIDFromDateAndReviewText(productReview.ReviewerName, productReview.ReviewBodyHtml);

                if (!ReviewFound(productReview, _productReviews))
                {
                    productReview.SellerId = seller.RetailerID;
                    productReview.ProductReviewType = ProductReviewTypes.ReviewDetailPage;
                    productReview.ReviewDetailLink = url;

                    _productReviews.Add(productReview);
                }
            }

            return _productReviews;
        }
    }
}
