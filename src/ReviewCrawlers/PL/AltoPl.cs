/*
 * Extracts product reviews from JSON-LD style "review" objects embedded in a page, where ratings
 * run out of 6. Parse cuts each review object out of webData with one regex. It then reads the
 * author, publish date and time, description and rating from that slice with smaller regexes. Each
 * resulting ProductReview is appended to the inherited _productReviews list unless a review with
 * the same derived id is already there.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.PL
{
    //"review":{"@type":"Review","name":"Plejk DG 867+","reviewRating":{"bestRating":6,"ratingValue":6},"author":{"@type":"Person","name":"mar*****"},"datePublished":"2018-11-10T14:16:38+01:00","description":"Ciągle mi mało; trafiłam na DG 867, a tera DG 867+ ;)","positiveNotes":{"@type":"ItemList","itemListElement":["Pojemność zbiornika"]}}},
    internal class AltoPl : AbstractReviewCrawler
    {
        public AltoPl(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
        {
        }

        public override List<ProductReview> Parse()
        {
            // Each match runs lazily from a "Review" key to the first numeric ratingValue that
            // closes its object, then on to the first complete description string; the description
            // pattern steps over escaped characters such as \" so it does not end early.
            var ratings = System.Text.RegularExpressions.Regex.Matches(webData, @"Review"".+?""ratingValue"":\d+}.*?""description"":""(?:\\.|[^""\\])*""", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            foreach (Match m in ratings)
            {
                var rating = m.Value;
                var reviewerName = Regex.Match(rating, @"author"":\{[^}]*?""name"":""(?<result>[^""]+)""", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
                // The date takes everything before the T of the timestamp and the time takes the
                // three digit groups after it, so any timezone offset is dropped; the two are
                // joined with a space and must fit yyyy-MM-dd HH:mm:ss or ParseExact throws.
                var date = Regex.Match(rating, @"datePublished"":""(?<result>.+?)T\d+", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
                var time = Regex.Match(rating, @"datePublished"":"".+?T(?<result>\d+.\d+.\d+)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
                // The id is reviewer name plus date with all non-word characters removed, so two
                // reviews by one name on one day collapse into one; escaped quotes in the body are
                // turned back into plain quotes.
                var review = new ProductReview
                {
                    ProductId = plpId,
                    SellerId = seller.RetailerID,
                    ReviewDetailLink = url,
                    UniqueReviewId = Regex.Replace($"{reviewerName}{date}", @"[\W\s]+", ""),
                    ReviewTitle = "",
                    ReviewerName = reviewerName,
                    ReviewDate = DateTime.ParseExact($"{date} {time}", "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
                    ReviewBodyHtml = Regex.Match(rating, @"description"":""(?<result>(?:\\.|[^""\\])+)""", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Replace("\\\"", "\""),
                    ReviewRatingPointsPossible = 6,
                    ProductReviewType = ProductReviewTypes.IsInternetWeb
                };
                // When ratingValue does not parse under the current culture, ReviewRatingPoints
                // keeps its default.
                if (decimal.TryParse(Regex.Match(rating, @"ratingValue"":(?<result>[\d+\.]+)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out decimal points))
                {
                    review.ReviewRatingPoints = points;
                }
                if (_productReviews.All(x => x.UniqueReviewId != review.UniqueReviewId))
                {
                    _productReviews.Add(review);
                }
            }
            return _productReviews;
        }
    }
}
