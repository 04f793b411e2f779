/*
 * Reads reviews from server-rendered review markup, one block per itemprop review attribute, using
 * regular expressions. Parse fills a ProductReview field by field and cleans the body text. Only
 * for reviews that ReviewFound does not report does it set seller, type and link, then add them to
 * the inherited list it returns.
 */
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace WeldeMex.WelleRix.ReviewCrawlers.CA
{
    internal class WellCA : AbstractReviewCrawler
    {
        public WellCA(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
        {
        }

        public override List<ProductReview> Parse()
        {
            // A block ends at the first bvseo-review text after its review attribute, which keeps
            // the lazy match inside one review.
            foreach (Match m in Regex.Matches(webData, "itemprop=\\\"review\\\".+?bvseo-review", RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                ProductReview pr = new ProductReview();
                pr.ProductId = plpId;
                pr.ReviewerName = Regex.Match(m.Value, "author[^>]+>(?<result>[^<]+)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
                // This markup gives no location or title, so both are set to empty strings.
                pr.ReviewerLocation = string.Empty;
                pr.ReviewTitle = string.Empty;
                pr.ReviewBodyHtml = Regex.Match(m.Value, "description[^>]+>(?<result>.+?)</span", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim();
                pr.UniqueReviewId = Regex.Match(m.Value, @"data-reviewid=\""(?<result>[^""]+)\""", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
                pr.ReviewRatingPointsPossible = 5;
                // Unlike the TryParse-based crawlers, Convert.ToDecimal raises an exception on a
                // missing rating instead of defaulting to 0.
                pr.ReviewRatingPoints = Convert.ToDecimal(Regex.Match(m.Value, @"ratingValue[^>]+>(?<result>[^<]+)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value);

                // This match is case-sensitive. It reads the visible Date published text, which
                // DateTime.Parse reads with the current culture.
                pr.ReviewDate = DateTime.Parse(Regex.Match(m.Value, @"Date published: (?<result>[^<]+)").Groups["result"].Value);

                // Tags are removed only here, after the Trim above has already run on the raw
                // markup.
                pr.ReviewBodyHtml = parseManager.CleanRemoveHtmlTags(pr.ReviewBodyHtml);
                if (!ReviewFound(pr, _productReviews))
                {
                    pr.SellerId = seller.RetailerID;
                    pr.ProductReviewType = ProductReviewTypes.CustomerReview;

                    pr.ReviewDetailLink = String.Format("{0}", url);

                    _productReviews.Add(pr);
                }
            }

            return _productReviews;
        }
    }
}
