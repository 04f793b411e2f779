using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Web;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.CA
{
    internal class AnimalerieDynoCa : AbstractReviewCrawler
    {
        public AnimalerieDynoCa(string webData, Retailer seller, string url, int plpId) : base (webData, seller, url, plpId)
        {
        }

        public override List<ProductReview> Parse()
        {
            var arrMatches = Regex.Matches(webData, "<div class=\"spr-review\">.+?review\\?rid=[^\"]+\"", RegexOptions.IgnoreCase | RegexOptions.Singleline);

            foreach (Match match in arrMatches)
            {
                int reviewHelpful;
                int reviewHelpfulTotal;
                decimal reviewRating;

                var matchedReview = HttpUtility.HtmlDecode(match.Value);
                var reviewDate = Regex.Match(matchedReview, "class=\"spr-review-header-byline float-left\"> Par <strong >[^<]+</strong>\\s*sur\\s*<strong>(?<result>[^<]+)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
                reviewDate = ConvertAbbrevToMonth(reviewDate);

                var review = new ProductReview()
                {
                    SellerId = seller.RetailerID,
                    UniqueReviewId = Regex.Match(matchedReview, "data-href=\"https://dyno.ca/fr/module/reviewsadv/review\\?rid=(?<result>\\d+)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewTitle = Regex.Match(matchedReview, "spr-review-header-title\">(?<result>[^<]+)<", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim(),
                    ReviewBodyHtml = Regex.Match(matchedReview, "spr-review-content-body\">(?<result>.+?)</p>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewDate = DateTime.Parse(reviewDate, CultureInfo.GetCultureInfo("fr-CA")),
                    ReviewerName = Regex.Match(matchedReview, "spr-review-header-byline float-left\"> Par <strong >(?<result>[^<]+)<", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim(),
                    UsersFoundReviewHelpfulCount = int.TryParse(Regex.Match(matchedReview, "id=\"block-helpful-yes[^\"]+\">(?<result>\\d+)<", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out reviewHelpful) ? reviewHelpful : 0,
                    UsersFoundReviewHelpfulSampleCount = int.TryParse(Regex.Match(matchedReview, "id=\"block-helpful-all[^\"]+\">(?<result>\\d+)<", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out reviewHelpfulTotal) ? reviewHelpfulTotal : 0,
                    ReviewRatingPoints = decimal.TryParse(Regex.Match(matchedReview, "rating-stars-total\"> \\(<span>(?<result>[\\d\\,\\.]+)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out reviewRating) ? reviewRating : 0,
                    ProductId = plpId,
                    ReviewRatingPointsPossible = 5,
                    ReviewDetailLink = url,
                    ProductReviewType = ProductReviewTypes.CommonProvider
                };

                if (!ReviewFound(review, _productReviews))
                {
                    _productReviews.Add(review);
                }
            }

            // .net Datetime.Parse with Canada french culture needs full month in string, while review shows ‘date.month’ abbreviations
            string ConvertAbbrevToMonth(string date)
            {
                if (Regex.IsMatch(date, "jan", RegexOptions.IgnoreCase))
                {
                    date = Regex.Replace(date, "jan", "janvier");
                }
                else if (Regex.IsMatch(date, "fév", RegexOptions.IgnoreCase))
                {
                    date = Regex.Replace(date, "fév", "février");
                }
                else if (Regex.IsMatch(date, "mar", RegexOptions.IgnoreCase))
                {
                    date = Regex.Replace(date, "mar", "mars");
                }
                else if (Regex.IsMatch(date, "avr", RegexOptions.IgnoreCase))
                {
                    date = Regex.Replace(date, "avr", "avril");
                }
                else if (Regex.IsMatch(date, "jun", RegexOptions.IgnoreCase))
                {
                    date = Regex.Replace(date, "jun", "juin");
                }
                else if (Regex.IsMatch(date, "jul", RegexOptions.IgnoreCase))
                {
                    date = Regex.Replace(date, "jul", "juillet");
                }
                else if (Regex.IsMatch(date, "aoû", RegexOptions.IgnoreCase))
                {
                    date = Regex.Replace(date, "aoû", "août");
                }
                else if (Regex.IsMatch(date, "sep", RegexOptions.IgnoreCase))
                {
                    date = Regex.Replace(date, "sep", "septembre");
                }
                else if (Regex.IsMatch(date, "oct", RegexOptions.IgnoreCase))
                {
                    date = Regex.Replace(date, "oct", "octobre");
                }
                else if (Regex.IsMatch(date, "nov", RegexOptions.IgnoreCase))
                {
                    date = Regex.Replace(date, "nov", "novembre");
                }
                else if (Regex.IsMatch(date, "déc", RegexOptions.IgnoreCase))
                {
                    date = Regex.Replace(date, "déc", "décembre");
                }
                return date;
            }

            return _productReviews;
        }
    }
}
