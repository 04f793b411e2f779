/*
 * Collects reviews from third-party review markup embedded in the page, building them in a local
 * list and appending that list to _productReviews at the end. Duplicates are detected only within
 * this call, by comparing an id formed from reviewer name and date text. ReviewFound is not
 * consulted, so entries already in _productReviews are not compared.
 */
namespace WeldeMex.WelleRix.ReviewCrawlers.US
{
    using WeldeMex.PSCommonLib.Types;
    using WelleRix.Types;
    using System;
    using System.Collections.Generic;
    using System.Text.RegularExpressions;
    using System.Linq;
    using InternetDataAccess;

    class FrysElectronics : AbstractReviewCrawler
    {

        public FrysElectronics(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
        {

        }

        public override List<ProductReview> Parse()
        {
            List<ProductReview> frysReviews = new List<ProductReview>();

            // Each block starts at a review container and ends at the first point after its date
            // div where two closing div tags follow each other.
            MatchCollection frysReviewBlocks = Regex.Matches(webData, "<div class=\"ccs-cc-bazaar-review\">.+?<div class=\"ccs-cc-bazaar-review-date\">.+?</div>\\s*</div>", RegexOptions.IgnoreCase | RegexOptions.Singleline);

            foreach (Match reviewBody in frysReviewBlocks)
            {
                ProductReview parsedReview = new ProductReview();
                parsedReview.ProductId = plpId;
                parsedReview.SellerId = seller.RetailerID;
                parsedReview.ReviewerName = Regex.Match(reviewBody.Value, "<div class=\"ccs-cc-bazaar-reviewer-name\">(?<result>[^<]+)<", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;

                string reviewDate = Regex.Match(reviewBody.Value, "<div class=\"ccs-cc-bazaar-review-date\">(?<result>[^<]+)<", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
                // Spaces and commas are removed, so name Pat Lee and date May 5, 2015 give
                // PatLeeMay52015; a second review under the same name on the same date is dropped.
                parsedReview.UniqueReviewId = string.Format("{0}{1}", parsedReview.ReviewerName, reviewDate).Replace(" ", "").Replace(",", "");

                bool unique = frysReviews.All(x => x.UniqueReviewId != parsedReview.UniqueReviewId);

                if (unique)
                {
                    decimal reviewRating;
                    // The rating is the CSS width of the filled star bar, a percentage, which is
                    // why the possible score is 100: width:80 records 80 of 100.
                    string reviewRatingParse = Regex.Match(reviewBody.Value, "<div class=\"ccs-cc-bazaar-rating-score\" style=\"width:\\s*(?<result>\\d+)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
                    if (decimal.TryParse(reviewRatingParse, out reviewRating))
                    {
                        parsedReview.ReviewRatingPoints = reviewRating;
                    }
                    parsedReview.ReviewRatingPointsPossible = 100;

                    // Convert.ToDateTime uses the current culture and throws if the date text is
                    // empty or unreadable.
                    parsedReview.ReviewDate = Convert.ToDateTime(reviewDate);
                    parsedReview.ReviewTitle = Regex.Match(reviewBody.Value, "<h2 tabindex=[^>]+>(?<result>[^<]+)<", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
                    // The body is the content of the first div after the date div, with tags
                    // removed.
                    parsedReview.ReviewBodyHtml = InternetDataAccess.parsehelper.RemoveHtmlTags(Regex.Match(reviewBody.Value, "<div class=\"ccs-cc-bazaar-review-date\">[^<]+<\\/div>\\s*<div>\\s*(?<result>.+?)\\s*<\\/div>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value);

                    parsedReview.ProductReviewType = ProductReviewTypes.RETAILER;
                    parsedReview.ReviewDetailLink = url;

                    frysReviews.Add(parsedReview);
                }
            }
            // Appended without a ReviewFound check against reviews already in the list.
            _productReviews.AddRange(frysReviews);
            return _productReviews;

        }
    }
}
