/*
 * Parses reviews from review-widget HTML marked by BVRR class names and ids. The constructor
 * stores two block patterns in the inherited match-collection list, along with the optional
 * syndication pattern. Parse runs the inherited matcher and retries once on unescaped text if
 * nothing matched. Each block is HTML-decoded into the inherited dataSample field, and each field
 * is read from it through parseManager helpers. Every review passes through CheckParsedReviewData
 * before the dedupe on UniqueReviewId.
 */
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Web;
using System.Linq;


namespace WeldeMex.WelleRix.ReviewCrawlers.CommonReviewProviders
{
    internal class BazaarVoiceHtml : AbstractReviewCrawler
    {
        /// <summary>
        /// Regex tested against each raw review block to flag syndicated content; when null,
        /// IsSyndicated stays null.
        /// </summary>
        private string _syndicatedSearchText;

        public BazaarVoiceHtml(string webData, Retailer seller,string url, int plpId,string SyndicatedSearchText = null) 
            : base(webData, seller,url,plpId)
        {
            _syndicatedSearchText = SyndicatedSearchText;
            // The second pattern drops the leading <div and the closing >, so it also matches a
            // block whose id attribute is not the first attribute in its div tag.
            _genericRegexMatchCollection = new List<string>() {
                "(?<result><div id=\"BVRRDisplayContentReviewID_\\d+?\".+?<div class=\"BVRRSeparator BVRRSeparatorContentBodyBottom\">)",
                "(?<result>id=\"BVRRDisplayContentReviewID_\\d+?\".+?<div class=\"BVRRSeparator BVRRSeparatorContentBodyBottom\")"
            };
        }
        public override List<ProductReview> Parse()
        {
            MatchCollection _datareviews;
            _datareviews = ExecuteSellerGenericMatchCollectionRegexes();

            if (_datareviews.Count < 1)
            {
                // Removing literal \n sequences and all backslashes turns escaped markup such as
                // id=\"BVRRDisplayContentReviewID_1\" into matchable HTML. webData itself is
                // replaced, so the unescaped text is what the rest of this call and the object
                // see.
                webData = webData.Replace("\\n",string.Empty).Replace("\\",string.Empty);
                _datareviews = ExecuteSellerGenericMatchCollectionRegexes();
            }

            foreach (Match dataReview in _datareviews)
            {
                dataSample = HttpUtility.HtmlDecode(dataReview.Groups["result"].ToString().Trim());
                var productReview = new ProductReview()
                {
                    ProductId = plpId,
                    SellerId = seller.RetailerID,
                    ProductReviewType = ProductReviewTypes.VendorStore,
                    ReviewDetailLink = url,
                    ReviewRatingPointsPossible = 5
                };

                // Tested on the raw match, not on the decoded sample.
                productReview.IsSyndicated = (_syndicatedSearchText != null) ? (bool?)Regex.IsMatch(dataReview.Value, _syndicatedSearchText) : null;

                decimal _reviewRating;
                // A failed parse leaves 0 in the out variable, so a missing rating becomes 0; the
                // helpful counts below behave the same way.
                decimal.TryParse(parseManager.AttemptRegexes(dataSample, new string[] { @"class=""BVRRNumber BVRRRatingNumber"">(?<result>[\d\.]+)<" }), out _reviewRating);               
                productReview.ReviewRatingPoints = _reviewRating;

                int _helpfulCount;
                int.TryParse(parseManager.AttemptRegexes(dataSample, new string[] { @"<span class=""BVDILabel"">helpful</span><span class=""BVDINumber"">(?<result>\d+)</span>" }), out _helpfulCount);
                productReview.UsersFoundReviewHelpfulCount = _helpfulCount;

                int _tothelpfulCount;
                int.TryParse(parseManager.AttemptRegexes(dataSample, new string[] { @"<span class=""BVDILabel"">unhelpful</span><span class=""BVDINumber"">(?<result>\d+)</span>" }), out _tothelpfulCount);
                // The sample size is helpful plus unhelpful votes, e.g. 3 and 1 give 4.
                productReview.UsersFoundReviewHelpfulSampleCount = _helpfulCount + _tothelpfulCount;

                productReview.ReviewBodyHtml = parseManager.CleanRemoveHtmlTags(parseManager.AttemptRegexes(
                    dataSample, new string[] { "<span\\s*class=\"BVRRReviewText\">\\s*(?<result>.+?)\\s*</span>" }));
                productReview.UniqueReviewId = parseManager.AttemptRegexes(dataSample,
                    new string[] { "id=\"BVRRDisplayContentReviewID_(?<result>\\d+?)\"" });
                productReview.ReviewTitle = parseManager.AttemptRegexes(dataSample,
                    new string[] { "(class=\"BVRRValue\\s*BVRRReviewTitle\">|BVRRCustomFullTitle\">)\\s*(?<result>.*?)\\s*</span>" });
                productReview.ReviewerName = parseManager.AttemptRegexes(dataSample,
                    new string[] { "class=\"BVRRNickname\">\\s*(?<result>.*?)\\s*</span>" });
                productReview.ReviewerLocation = parseManager.AttemptRegexes(dataSample,
                    new string[] { "class=\"BVRRValue\\s*(BVRRUserLocation\\s*|BVRRContextDataValuestateOfResidence\\s*|BVRRContextDataValue\\s*)+?\">\\s*(?<result>.*?)\\s*</span>" });

                // The datePublished meta content is listed before the visible review date text as
                // the pattern to try.
                productReview.ReviewDate = parseManager.ConvertTextToDate(
                    parseManager.AttemptRegexes(
                        dataSample, new string[] { "<meta itemprop=\"datePublished\" content=\"(?<result>[^\"]+)\"", @"class=""BVRRValue BVRRReviewDate"">\s*(?<result>.*?)\s*<(/span|meta|span)" }));

                CheckParsedReviewData(productReview);
                
                // Only the first review per UniqueReviewId is kept; reviews with equal ids,
                // including equal empty ones, add just one entry.
                if (_productReviews.All(x=>x.UniqueReviewId != productReview.UniqueReviewId))      _productReviews.Add(productReview);                
            }
            return _productReviews; 
        }
    }

}
