using System;
using System.Linq;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Web;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.SA
{
    internal class ExtraSa : AbstractReviewCrawler
    {
		public ExtraSa(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId) { }

		public override List<ProductReview> Parse()
		{
			webData = Regex.Unescape(webData);
			foreach (Match match in Regex.Matches(webData, "{\"(date|type)\":\"[^\"]+\".+?\"(question_answers|link)\":[^}]+}", RegexOptions.IgnoreCase | RegexOptions.Singleline))
			{
				ProductReview review = new ProductReview
				{
					ProductId = plpId,
					SellerId = seller.RetailerID,
					UniqueReviewId = Regex.Match(match.Value, @"track_review_id=(?<result>\d+)|""feedback_url"":""https://cr.testfreaks.com/reviews/(?<result>[^/]+)/feedback""", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
					ReviewTitle = Regex.Match(match.Value, @"""title"":""(?<result>.+?)"",""extract", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
					ReviewBodyHtml = HttpUtility.HtmlDecode(Regex.Replace(Regex.Match(match.Value, @"""extract"":""(?<result>.+?)"",""(lang|author)""", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, @"\\n", " ", RegexOptions.IgnoreCase | RegexOptions.Singleline)),
					ReviewDate = Convert.ToDateTime(Regex.Match(match.Value, @"""date"":""(?<result>[^""]+)""", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value),
					ReviewerName = Regex.Match(match.Value, @"""author"":""(?<result>[^""]+)""", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
					ReviewRatingPointsPossible = 5.0M,
					ProductReviewType = ProductReviewTypes.ExternalReviews,
					ReviewDetailLink = url
				};
				decimal.TryParse(Regex.Match(match.Value, @"""score"":(?<result>[\d.]+),", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal rating);
				if (int.TryParse(Regex.Match(match.Value, @"""score_max"":(?<result>\d+),", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out int maxScore) && maxScore > 0)
				{
					decimal scale = maxScore / review.ReviewRatingPointsPossible;
					review.ReviewRatingPoints = rating / scale;
				}
				else
				{
					review.ReviewRatingPoints = rating;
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
