/*
 * Reads reviews serialized as Review objects in JSON on the page. Each object runs from its
 * "Review","name pair to the closing of its ratingValue. Title, body, date, author and rating come
 * from the JSON keys, and the id is derived from author and date. New reviews, as judged by
 * ReviewFound, are appended to the inherited _productReviews list, which Parse returns.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.AU
{
    internal class TotalToolsAu : AbstractReviewCrawler
    {
        public TotalToolsAu(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
        {
        }

        public override List<ProductReview> Parse()
        {
            var matches = Regex.Matches(webData, "Review\",\"name.+?ratingValue\":\\d+}}",
                RegexOptions.IgnoreCase | RegexOptions.Singleline);

            foreach (Match match in matches)
            {
                // This removes the two-character escape sequences \r\n inside JSON strings, not
                // real line breaks.
                var rawData = match.Value.Replace("\\r\\n", "");
                var data = new ProductReview
                {
                    SellerId = seller.RetailerID,
                    ProductId = plpId,
                    ProductReviewType = ProductReviewTypes.UserStore,
                    ReviewDetailLink = url,
                    ReviewRatingPointsPossible = 5,
                    ReviewTitle = Regex.Match(rawData, "name\":\"(?<result>(?:[^\"\\\\]|\\\\.)+)\",\"description",
                        RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewBodyHtml = Regex.Match(rawData, "description\":\"(?<result>(?:[^\"\\\\]|\\\\.)+)\",\"datePublished")
                        .Groups["result"].Value.Trim(),
                    ReviewDate =
                        DateTime.Parse(Regex.Match(rawData, "datePublished\":\"(?<result>[^\"]+)\",\"author")
                            .Groups["result"].Value),
                    ReviewerName = Regex.Match(rawData, "Person\",\"name\":\"(?<result>[^\"]+)\"},")
                        .Groups["result"].Value,
                    ReviewRatingPoints = decimal.TryParse(
                        Regex.Match(match.Value, "ratingValue\":(?<result>\\d+)}}",
                            RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out var a)
                        ? a / 20
                        : 0
                };

                // The id joins the name and the parsed date in the current culture's format, so
                // the same author on the same timestamp collapses to one id.
                data.UniqueReviewId = string.Format("{0} - {1}", data.ReviewerName, data.ReviewDate);

                if (!ReviewFound(data, _productReviews)) _productReviews.Add(data);
            }

            return _productReviews;
        }
    }
}
