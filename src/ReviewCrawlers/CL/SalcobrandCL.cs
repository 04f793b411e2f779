/*
 * Parses review blocks from a product page's HTML, each running from a "user" div to the closing
 * markup after the review text. Name and date come from the user header, and the date is read with
 * the es-CL culture. The rating is the number of selected star spans, and the id is built from the
 * name and the date.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.CL
{
    internal class SalcobrandCL : AbstractReviewCrawler
    {
        public SalcobrandCL(string webData, Retailer seller, string url, int plpId) : base (webData, seller, url, plpId)
        {
        }

        public override List<ProductReview> Parse()
        {
            var arrMatches = Regex.Matches(webData, "<div class=\"user\">.+?<\\/p><\\/span><\\/div><\\/div><\\/div>", RegexOptions.Singleline | RegexOptions.IgnoreCase);

            foreach (Match match in arrMatches)
            {
                var matchedReview = match.Value;

                var reviewerName = Regex.Match(matchedReview, "<div class=\"user\"><h6>(?<result>[^<]+)<\\/h6>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value;
                var reviewerDateParse = Regex.Match(matchedReview, "<\\/h6><span>(?<result>[^<]+)<\\/span><\\/div>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value;
                // DateTime.Parse throws when the date span is missing or in a form es-CL does not
                // accept, which ends the whole Parse call.
                var reviewerDate = DateTime.Parse(reviewerDateParse, new CultureInfo("es-CL"));

                var reviewRating = 0;

                // Each selected star span adds one, so four such spans give a rating of 4 and none
                // gives 0.
                foreach (Match allReviewCheckedStars in Regex.Matches(matchedReview, "<span class=\"fa fa-star selected\">", RegexOptions.Singleline | RegexOptions.IgnoreCase))
                {
                    reviewRating = reviewRating + 1;
                }

                // UniqueReviewId joins the name to the date's short date string in the current
                // culture, with no separator. The same name on the same day therefore yields the
                // same id.
                ProductReview obj = new ProductReview()
                {
                    ProductId = plpId,
                    SellerId = seller.RetailerID,
                    ReviewDetailLink = url,
                    ProductReviewType = ProductReviewTypes.CommonProvider,
                    ReviewRatingPointsPossible = 5,
                    UniqueReviewId = reviewerName + reviewerDate.ToShortDateString(),
                    ReviewTitle = Regex.Match(matchedReview, "<div class=\"details\"><h6>(?<result>[^<]+)<\\/h6><div class=\"review\">", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value,
                    ReviewBodyHtml = Regex.Match(matchedReview, "<\\/li><\\/ul><\\/div><span><p>(?<result>.+?)<\\/p><\\/span><\\/div>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value,
                    ReviewDate = reviewerDate,
                    ReviewerName = reviewerName,
                    ReviewRatingPoints = reviewRating
                };

                // Reviews that ReviewFound reports are not added again.
                if (!ReviewFound(obj, _productReviews))
                {
                    _productReviews.Add(obj);
                }
            }

            return _productReviews;
        }
    }
}
