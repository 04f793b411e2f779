/*
 * Extracts reviews from the page's review sections, each running from a summary div to its flag
 * element, and reads the attributes and divs inside each section. Uniqueness is decided by the
 * reviewid attribute against everything already in _productReviews. Only new reviews receive
 * seller, type and link.
 */
namespace WeldeMex.WelleRix.ReviewCrawlers.US
{
    using InternetDataAccess;
    using WelleRix.Types;
    using WeldeMex.PSCommonLib.Types;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;

    class Quill : AbstractReviewCrawler
    {

        public Quill(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
        {

        }

        public override List<ProductReview> Parse()
        {
            MatchCollection reviewBlock = Regex.Matches(webData, "<div class=\"QRReviewSection QuillReviewSummaryD[^>]+>.+?id=\"QRFlag[^>]+>", RegexOptions.IgnoreCase | RegexOptions.Singleline);

            foreach (Match review in reviewBlock)
            {
                // dataSample is an inherited field, so after the loop it still holds the last
                // section.
                this.dataSample = review.Value.Trim();
                int upCount, downCount;
                // Convert.ToDateTime and Convert.ToDecimal throw on an empty capture, so a section
                // lacking a date or rating attribute stops the parse; the rating may carry
                // decimals such as 4.5.
                ProductReview productReview = new ProductReview()
                {
                    UniqueReviewId = Regex.Match(dataSample, "reviewid=\"(?<result>[^\"]+)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewerName = Regex.Match(dataSample, "<div class=\"QRReviewerName\">(?<result>[^<]+)<", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewTitle = Regex.Match(dataSample, "<div class=\"QRReviewTitle\">(?<result>[^<]+)<", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewBodyHtml = Regex.Match(dataSample, "<div class=\"QRReviewText\">(?<result>.+?)</div>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim(),
                    ReviewDate = Convert.ToDateTime(Regex.Match(dataSample, "QRReviewedDate\">(?<result>[^<]+)<", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value),
                    ReviewRatingPoints = Convert.ToDecimal(Regex.Match(dataSample, "rating=\"(?<result>[\\d\\.]+)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value),
                    ReviewRatingPointsPossible = 5,
                    ProductId = plpId
                };
                // A missing count stays 0 because TryParse zeroes its output on failure.
                int.TryParse(Regex.Match(dataSample, "<span id=\"UpCount[^>]+>(?<result>\\d+)<", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out upCount);
                int.TryParse(Regex.Match(dataSample, "<span id=\"DownCount[^>]+>(?<result>\\d+)<", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out downCount);
                productReview.UsersFoundReviewHelpfulCount = upCount;
                // The sample is up plus down votes, so 7 up and 2 down record 7 of 9.
                productReview.UsersFoundReviewHelpfulSampleCount = upCount + downCount;

                // Sections without a reviewid all share an empty id, so only the first of them is
                // kept.
                bool unique = _productReviews.All(x => x.UniqueReviewId != productReview.UniqueReviewId);

                if (unique)
                {
                    productReview.SellerId = seller.RetailerID;
                    productReview.ProductReviewType = ProductReviewTypes.RETAILER;
                    productReview.ReviewDetailLink = url;
                    _productReviews.Add(productReview);
                }
            }
            return _productReviews;
        }
    }
}
