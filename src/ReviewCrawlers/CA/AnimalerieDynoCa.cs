/*
 * Turns a fetched French-language review page into ProductReview objects for one product. Parse
 * cuts the page into review blocks, HTML-decodes each one and reads every field with its own
 * regex. The date text is first rewritten by the local ConvertAbbrevToMonth so that DateTime.Parse
 * with the fr-CA culture accepts it. Each review that ReviewFound does not report is appended to
 * the inherited _productReviews list, and that list is returned.
 */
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
            // The lazy .+? with Singleline keeps each match to one review. It stops at the first
            // review?rid= link after the opening div, and the closing quote of that link's value
            // ends the block.
            var arrMatches = Regex.Matches(webData, "<div class=\"spr-review\">.+?review\\?rid=[^\"]+\"", RegexOptions.IgnoreCase | RegexOptions.Singleline);

            foreach (Match match in arrMatches)
            {
                int reviewHelpful;
                int reviewHelpfulTotal;
                decimal reviewRating;

                // Decoding first turns entities into plain characters, so the later patterns match
                // literal text, including the accented month names in the date.
                var matchedReview = HttpUtility.HtmlDecode(match.Value);
                // The byline holds the reviewer name in the first strong element, after "Par", and
                // the date in the second, after "sur". If the byline is missing, the captured
                // value is empty.
                var reviewDate = Regex.Match(matchedReview, "class=\"spr-review-header-byline float-left\"> Par <strong >[^<]+</strong>\\s*sur\\s*<strong>(?<result>[^<]+)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
                reviewDate = ConvertAbbrevToMonth(reviewDate);

                // Unreadable helpful counts and ratings fall back to 0 through TryParse.
                // DateTime.Parse has no fallback, so an empty or unrecognised date throws and ends
                // the whole Parse call. UniqueReviewId is the digits of rid in the review link,
                // and the rating is on a fixed 5-point scale.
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

                // A review is added only when ReviewFound returns false against the reviews
                // collected so far.
                if (!ReviewFound(review, _productReviews))
                {
                    _productReviews.Add(review);
                }
            }

            // .net Datetime.Parse with Canada french culture needs full month in string, while review shows ‘date.month’ abbreviations
            string ConvertAbbrevToMonth(string date)
            {
                // Only the first branch whose stem appears in the text runs, so at most one month
                // name is replaced. The pattern takes the stem, any letters after it and one dot,
                // so "déc." and "décembre" both become "décembre" and full names pass through
                // unchanged. "mai" has no branch and reaches the parser as written.
                if (Regex.IsMatch(date, "jan", RegexOptions.IgnoreCase))
                {
                    date = Regex.Replace(date, "jan\\w*\\.?", "janvier", RegexOptions.IgnoreCase);
                }
                else if (Regex.IsMatch(date, "fév", RegexOptions.IgnoreCase))
                {
                    date = Regex.Replace(date, "fév\\w*\\.?", "février", RegexOptions.IgnoreCase);
                }
                else if (Regex.IsMatch(date, "mar", RegexOptions.IgnoreCase))
                {
                    date = Regex.Replace(date, "mar\\w*\\.?", "mars", RegexOptions.IgnoreCase);
                }
                else if (Regex.IsMatch(date, "avr", RegexOptions.IgnoreCase))
                {
                    date = Regex.Replace(date, "avr\\w*\\.?", "avril", RegexOptions.IgnoreCase);
                }
                else if (Regex.IsMatch(date, "jun", RegexOptions.IgnoreCase))
                {
                    date = Regex.Replace(date, "jun\\w*\\.?", "juin", RegexOptions.IgnoreCase);
                }
                else if (Regex.IsMatch(date, "jui?l", RegexOptions.IgnoreCase))
                {
                    // jui?l matches both the "jul" and "juil" forms. "juin" contains neither "jun"
                    // nor "jul"/"juil", so June written in full is left alone by this branch and
                    // the one before it.
                    date = Regex.Replace(date, "jui?l\\w*\\.?", "juillet", RegexOptions.IgnoreCase);
                }
                else if (Regex.IsMatch(date, "aoû", RegexOptions.IgnoreCase))
                {
                    date = Regex.Replace(date, "aoû\\w*\\.?", "août", RegexOptions.IgnoreCase);
                }
                else if (Regex.IsMatch(date, "sep", RegexOptions.IgnoreCase))
                {
                    date = Regex.Replace(date, "sep\\w*\\.?", "septembre", RegexOptions.IgnoreCase);
                }
                else if (Regex.IsMatch(date, "oct", RegexOptions.IgnoreCase))
                {
                    date = Regex.Replace(date, "oct\\w*\\.?", "octobre", RegexOptions.IgnoreCase);
                }
                else if (Regex.IsMatch(date, "nov", RegexOptions.IgnoreCase))
                {
                    date = Regex.Replace(date, "nov\\w*\\.?", "novembre", RegexOptions.IgnoreCase);
                }
                else if (Regex.IsMatch(date, "déc", RegexOptions.IgnoreCase))
                {
                    date = Regex.Replace(date, "déc\\w*\\.?", "décembre", RegexOptions.IgnoreCase);
                }
                // When no stem matches, the input comes back unchanged, for example an empty
                // string when the byline was not found.
                return date;
            }

            return _productReviews;
        }
    }
}
