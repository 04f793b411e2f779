/*
 * Extracts seller reviews from JSON-like page data, reading one review from each block that starts
 * at an Id key and ends at HelpfulReviewTitle. Title, reviewer, date, description and score are
 * each taken by a regex. The date is read with Portuguese culture rules and the score with
 * invariant rules. New reviews are added to the inherited _productReviews list, and that list is
 * returned.
 */
using WeldeMex.PSCommonLib.Types;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using WeldeMex.WelleRix.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.PT
{
    class FnacPt : AbstractReviewCrawler
    {
        public FnacPt(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
        {
        }

        public override List<ProductReview> Parse()
        {
            // Because of IgnoreCase, any key ending in "id" can start a block. Each block ends at
            // the first HelpfulReviewTitle after it.
            MatchCollection mc = Regex.Matches(webData, @"Id"":.+?""HelpfulReviewTitle",
                RegexOptions.IgnoreCase | RegexOptions.Singleline);
            

            foreach (Match m in mc)
            {
                string rawValue = m.Value;
                
                // The id is the raw text between the colon and the next comma, so Id":123, gives
                // 123 and a string value keeps its quotes. The description pattern steps over
                // backslash escapes, so an escaped quote does not end it. Only \" is then turned
                // back into ". A missing date makes DateTime.Parse throw.
                ProductReview productReview = new ProductReview()
                {
                    ProductId = plpId,
                    SellerId = seller.RetailerID,
                    ReviewDetailLink = url,

                    UniqueReviewId = Regex.Match(rawValue, @"Id"":(?<result>[^,]+),",
                        RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewTitle = Regex.Match(rawValue, @"Title"":""(?<result>[^""]+)""",
                        RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewerName = Regex.Match(rawValue, @"Reviewer"":""(?<result>[^""]+)""",
                        RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewDate = DateTime.Parse(Regex.Match(rawValue, @"ReviewDate"":""(?<result>[^""]+)""",
                            RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                        new CultureInfo("pt-Pt")),
                    ReviewBodyHtml = Regex.Match(rawValue, @"Description"":""(?<result>(?:\\.|[^""\\])+)""",
                        RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Replace("\\\"", "\""),

                    ReviewRatingPointsPossible = 5,

                    ProductReviewType = ProductReviewTypes.Seller,
                };
                // Invariant culture reads "4.5" as 4.5 whatever the machine's locale is. When no
                // score parses, ReviewRatingPoints is left unassigned.
                if (decimal.TryParse(Regex.Match(rawValue, @"Score"":(?<result>[\d\.]+)",
                        RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    NumberStyles.Number, CultureInfo.InvariantCulture,
                    out decimal reviewRatingPoints))
                    productReview.ReviewRatingPoints = reviewRatingPoints;

                // Reviews are deduplicated by id string, and the first one seen is kept.
                if (_productReviews.TrueForAll(x => x.UniqueReviewId != productReview.UniqueReviewId))
                {
                    _productReviews.Add(productReview);
                }
            }

            return _productReviews;
        }
    }
}
