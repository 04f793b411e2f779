/*
 * Reads reviews from HTML table rows whose class is Row, oddRow or evenRow, decoding each row
 * before matching. The reviewer name and location are read first because together they form the
 * key: both joined, with every non-word character removed. Title, body, date and the alt text of
 * the star image fill a verified ProductReview. Each one goes to AddReviewKeepingSharedIds rather
 * than a duplicate check here, and the inherited _productReviews list is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using Newtonsoft.Json;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.CA
{
    class TscStoresCa : AbstractReviewCrawler
    {
        public TscStoresCa(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
        {
            
        }

        public override List<ProductReview> Parse()
        {
            // The odd or even prefix is optional, so a plain Row class matches as well; each row
            // ends at the first closing td followed by a closing tr.
            foreach (Match reviewMatches in Regex.Matches(webData, "<tr class=\"(odd|even)?Row\">.+?</td>\\s*</tr>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                // Decoding the whole row first means the field patterns match literal characters
                // instead of entities.
                string review = HttpUtility.HtmlDecode(reviewMatches.Value);
                
                // The name must sit in a span followed by closing span and bold tags and a line
                // break; otherwise it is empty.
                var reviewerName = Regex
                                          .Match(review, "ReviewerName\">(?<result>[^<]+)</span></b><br />",
                                                 RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"]
                                          .Value;

                // The location is the text after the ReviewerLocation marker, up to the next line
                // break.
                var reviewerLoc = Regex.Match(review, "ReviewerLocation\">(?<result>[^<]+)<br />",
                                              RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"]
                                       .Value;

                // Example: "Jo Smith" from "Toronto, ON" gives the key "JoSmithTorontoON", since
                // [\W\s]+ drops spaces and punctuation. The body is found only when its text holds
                // no tag before the closing div; otherwise it is empty. DateTime.Parse throws on
                // an empty date. Example: alt="4 star" gives 4, and a value that does not parse
                // gives zero.
                ProductReview productReview = new ProductReview
                                              {
                                                  SellerId            = seller.RetailerID,
                                                  UniqueReviewId      = Regex.Replace($"{reviewerName}{reviewerLoc}", @"[\W\s]+", ""),
                                                  ReviewTitle =
                                                      Regex.Match(review, "class=\"fieldHeader\">(?<result>[^<]+)</span></p>",
                                                                  RegexOptions.IgnoreCase | RegexOptions.Singleline)
                                                           .Groups["result"]
                                                           .Value,
                                                  ReviewBodyHtml =
                                                      Regex.Match(review,
                                                                  "<div class=\"productReviewContent\">\\s*(?<result>[^<]+)</div>",
                                                                  RegexOptions.IgnoreCase | RegexOptions.Singleline)
                                                           .Groups["result"].Value,
                                                  ReviewDate =
                                                      DateTime.Parse(Regex
                                                                     .Match(review,
                                                                            "ReviewDate\"><br />(?<result>[^<]+)</span><br /><br />",
                                                                            RegexOptions.IgnoreCase |
                                                                            RegexOptions.Singleline).Groups[
                                                                         "result"]
                                                                     .Value),
                                                  ReviewerName     = reviewerName,
                                                  ReviewerLocation = reviewerLoc,
                                                  ReviewRatingPoints =
                                                      decimal.TryParse(Regex
                                                                       .Match(review, "alt=\"(?<result>[^ ]+) star\"",
                                                                              RegexOptions.IgnoreCase |
                                                                              RegexOptions.Singleline).Groups["result"]
                                                                       .Value, out decimal ratingPoints)
                                                          ? ratingPoints
                                                          : decimal.Zero,
                                                  ProductId = plpId,
                                                  ReviewRatingPointsPossible = 5,
                                                  ReviewDetailLink           = url,
                                                  ProductReviewType          = ProductReviewTypes.Verified
                                              };

                AddReviewKeepingSharedIds(productReview);
            }

            return _productReviews;
        }
    }
}
