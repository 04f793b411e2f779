/*
 * Parses reviews from a Dutch-language page where each review sits in a productdetail_review div
 * that ends after a nee link and four closing divs. Each block yields a ProductReview on a
 * ten-point scale. The name and the date are both read from the same Geschreven op line. New
 * reviews are appended to the inherited list that Parse returns.
 */
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace WeldeMex.WelleRix.ReviewCrawlers.NL
{
    /// <summary>
    /// Complete
    /// https://paradigit.be/productdetail_44a9cce99c172_Cel_Kozi_Send_Pro_8_Paar_107_Maat_45_Zwart.html#productdetail_review
    /// https://paradigit.be/produit_459c5f9fd6f5d_Cel_Kozi_Send_Pro_8_Paar_107_Maat_40_Zwart.html?highlight=Cel%20Kozi%20Send&search-type=search#productdetail_review
    /// </summary>
    internal class ParadigitBE : AbstractReviewCrawler
    {
        public ParadigitBE(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
        {
        }

        public override List<ProductReview> Parse()
        {
            // The closing markup must match exactly, so the pattern depends on the nested div
            // depth that ends each review.
            foreach (var groups in Regex.Matches(webData, @"<div class=""productdetail_review"">.+?nee<\/a>\s*<\/p>\s*<\/div>\s*<\/div>\s*<\/div>\s*<\/div>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                string matchit = groups.ToString();

                // The id is the suffix of the review-vote-container element id. The rating comes
                // from a CSS class such as rating8, which gives 8 out of 10, and is 0 without that
                // class. The text after Geschreven op: is parsed with nl-BE rules, so day-first
                // dates are read as day, month, year. A missing date makes DateTime.Parse throw.
                // The name is the text before the pipe on the same line.
                ProductReview pr = new ProductReview
                {
                    ProductId = plpId,
                    SellerId = seller.RetailerID,
                    ReviewDetailLink = url,
                    ProductReviewType = ProductReviewTypes.CustomerReview,
                    ReviewRatingPointsPossible = 10,

                    UniqueReviewId = Regex.Match(matchit, @"<p id=""review-vote-container-(?<result>.+?)"" class=""productdetail_reviewList_nuttig"">", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,

                    ReviewTitle = Regex.Match(matchit, @"<div class=""productdetail_reviewList_title""><h3>(?<result>.+?)<\/h3><\/div>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,

                    ReviewBodyHtml = Regex.Match(matchit, @"<p class=""productdetail_review_motivation"">\s*(?<result>.+?)\s*<\/p>\s*<p class=""productdetail_review_name"">", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,

                    ReviewDate = DateTime.Parse(Regex.Match(matchit, @"<p class=""productdetail_review_name"">\s*.+?\s*\|\s*Geschreven\s*op:\s*(?<result>.+?)\s*<\/p>\s*<div>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, new CultureInfo("nl-BE")),

                    ReviewerName = Regex.Match(matchit, @"<p class=""productdetail_review_name"">\s*(?<result>.+?)\s*\|\s*Geschreven\s*op:\s*.+?\s*<\/p>\s*<div>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,

                    ReviewRatingPoints = int.TryParse(Regex.Match(matchit, @"<div style=""float:left;"" class=""rating(?<result>\d+)""><\/div>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out int rating_points) ? rating_points : 0
                };

                // Only reviews that ReviewFound does not report are added to the shared list.
                if (!ReviewFound(pr, _productReviews))
                {
                    _productReviews.Add(pr);
                }
            }

            return _productReviews;
        }
    }
}
