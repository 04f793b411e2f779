/*
 * Collects reviews from an HTML definition-list layout. Each review starts with a commented-out
 * link around its title span and ends at a closing dd and div. Date, author and a percentage-width
 * star bar are read and converted first. They are then combined into a ProductReview that is
 * appended to the inherited list unless ReviewFound reports it.
 */
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace WeldeMex.WelleRix.ReviewCrawlers.NL
{
    internal class AELAnimauxenLigneCA : AbstractReviewCrawler
    {
        public AELAnimauxenLigneCA(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
        {
        }

        public override List<ProductReview> Parse()
        {
            foreach (var groups in Regex.Matches(webData, @"<!--a href=""""--><span>.+?<\/span><!--\/a-->.+?<\/dd>\s*<\/div>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                string matchit = groups.ToString();

                // The date inside the Posté le text must be exactly dd/MM/yyyy. ParseExact throws
                // otherwise, including when the text is absent and the string is empty.
                DateTime review_date = DateTime.ParseExact(Regex.Match(matchit, @"<small class=""date"">\(Posté\s*le\s*(?<result>.+?)\)<\/small>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                string review_authour = Regex.Match(matchit, @"<\/span><!--\/a-->\s*<p>Review\s*by\s*<span class=""name"">(?<result>.+?)<\/span><\/p>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;

                // The star bar's CSS width is a percentage. A non-integer width such as 90.5 fails
                // TryParse and leaves rating at 0.
                int.TryParse(Regex.Match(matchit, @"<div class=""rating-box"">\s*<div class=""rating"" style=""width:(?<result>.+?)%;""><\/div>\s*<\/div>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out int rating);
                int points = 0;
                // Integer division maps percent to stars and drops the remainder: 80 gives 4, 90
                // also gives 4 and 100 gives 5.
                points = rating / 20;

                // The id joins the author with the date as formatted by ToShortDateString, whose
                // form depends on the current culture. The title comes from the span inside the
                // commented link. The body is the dd text before the date.
                var pr = new ProductReview
                {
                    ProductId = plpId,
                    SellerId = seller.RetailerID,
                    ReviewDetailLink = url,
                    ProductReviewType = ProductReviewTypes.CustomerReview,
                    ReviewRatingPointsPossible = 5,

                    UniqueReviewId = review_authour + review_date.ToShortDateString(),

                    ReviewTitle = Regex.Match(matchit, @"<!--a href=""""--><span>(?<result>.+?)<\/span>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,

                    ReviewBodyHtml = Regex.Match(matchit, @"<\/table>\s*<\/dt>\s*<dd>\s*(?<result>.+?)\s*<small class=""date"">", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,

                    ReviewDate = review_date,
                    ReviewerName = review_authour,

                    ReviewRatingPoints = points
                };

                if (!ReviewFound(pr, _productReviews))
                {
                    _productReviews.Add(pr);
                }
            }

            return _productReviews;
        }
    }
}
