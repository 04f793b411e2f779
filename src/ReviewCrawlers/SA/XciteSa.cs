using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.SA
{
    internal class XciteSa : AbstractReviewCrawler
    {
		public XciteSa(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId) { }

		public override List<ProductReview> Parse()
		{
			foreach (var match in Regex.Matches(webData, @"{""type"":""customer"",.+?""question_answers""", RegexOptions.IgnoreCase | RegexOptions.Singleline))
			{
				var reviewJson = match.ToString();
				var reviewerName = Regex.Match(reviewJson, @"""author"":""(?<result>[^""]+)"",", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
				var date = DateTime.Parse(Regex.Match(reviewJson, @"""date"":""(?<result>[^""]+)"",", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value);
				var review = new ProductReview
				{
					ProductId = plpId,
					SellerId = seller.RetailerID,
					ReviewDetailLink = url,
					ProductReviewType = ProductReviewTypes.ExternalReviews,
					ReviewRatingPointsPossible = 5.0M,
					UniqueReviewId = Regex.Match(reviewJson, @"""feedback_url"":""https:\/\/cr\.testfreaks\.com\/reviews\/(?<result>[^\/]+)\/feedback"",""", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
					ReviewTitle = reviewerName + date.ToShortDateString(),
					ReviewBodyHtml = Regex.Match(reviewJson, @"""extract"":""(?<result>.+?)"",""", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
					ReviewDate = date,
					ReviewerName = reviewerName,
					ReviewRatingPoints = decimal.TryParse(Regex.Match(reviewJson, @"""score"":(?<result>[\d\.]+),""", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal score) ? score : 0,
					UsersFoundReviewHelpfulCount = int.TryParse(Regex.Match(reviewJson, @"""votes_up"":(?<result>\d+),", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out int upscore) ? upscore : 0
				};
				if (!ReviewFound(review, _productReviews))
				{
					_productReviews.Add(review);
				}
			}
			return _productReviews;
		}
	}
}
