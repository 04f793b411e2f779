/*
 * Parses reviews marked up with schema.org Review microdata in an HTML page. Each li element
 * carrying the Review item type becomes one ProductReview. Author, date, title, body and rating
 * are read with regular expressions from that element alone. Duplicates are dropped by comparing
 * UniqueReviewId with the reviews already in the inherited _productReviews list, which Parse
 * returns.
 */
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Lib;
using WeldeMex.PSCommonLib.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;


namespace WeldeMex.WelleRix.ReviewCrawlers.CA
{
    internal class ValueValetCA : AbstractReviewCrawler
    {
        public ValueValetCA(string webData, Retailer seller, string url, int plpId)
            : base(webData, seller, url, plpId)
        {
        }

        public override List<ProductReview> Parse()
        {
            // The opening li tag must match literally, including the http schema URL, though the
            // whitespace between its attributes may vary.
            foreach (Match m in Regex.Matches(webData, "(?<result><li itemprop=\"review\"\\s*itemscope\\s*itemtype=\"http://schema.org/Review\">.+?</li>)", RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                // The lazy group and the surrounding \s* keep spaces before and after the author
                // text out of the result.
                string reviewer_name = Regex.Match(m.Value, "<span itemprop=\"author\">\\s*(?<result>[^<]+?)\\s*<", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
                // The raw date text serves twice, as part of the identity key and as the input to
                // Convert.ToDateTime.
                string review_date = Regex.Match(m.Value, "date\"\\s*itemprop=\"datePublished\"[^>]+>(?<result>[^<]+)<", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
                // The id joins the name and the date text after removing spaces and commas, so
                // author Sam with date text A 3, B gives SamA3B. The title runs from the author
                // span through the rates this text to the best-rating digits. Tags are then
                // removed and runs of whitespace become single spaces.
                ProductReview pr = new ProductReview
                {
                    ProductId = plpId,
                    SellerId = seller.RetailerID,

                    UniqueReviewId = String.Format("{0}{1}", reviewer_name, review_date.Replace(" ", "").Replace(",", "")),

                    ReviewTitle = Regex.Replace(LocalStoreHelper.RemoveAllHTML(Regex.Match(m.Value, "author\">(?<result>.+?rates this.+?bestRating\">\\d*)<", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value), @"\s+", " "),

                    ReviewBodyHtml = Regex.Match(m.Value, @"<p itemprop=""reviewBody"">(?<result>.+?)</p>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim(),

                    ReviewDate = Convert.ToDateTime(review_date),
                    ReviewerName = reviewer_name,
                    ReviewDetailLink = url,
                    ReviewRatingPointsPossible = 5,
                };
                decimal rating_points_out;
                // ratingValue must be whole digits. If it is absent or cannot be parsed, the
                // rating property is left untouched.
                if (Decimal.TryParse(Regex.Match(m.Value, @"<span itemprop=""ratingValue"">(?<result>\d+)<", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out rating_points_out))
                {
                    pr.ReviewRatingPoints = rating_points_out;
                }

                // This crawler deduplicates on UniqueReviewId alone instead of calling
                // ReviewFound, so two reviews with the same author and date text keep only the
                // first.
                if (_productReviews.All(x => x.UniqueReviewId != pr.UniqueReviewId))
                {
                    _productReviews.Add(pr);
                }
            }

            return _productReviews;
        }
    }
}
