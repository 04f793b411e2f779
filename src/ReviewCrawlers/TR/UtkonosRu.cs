using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.TR
{
    internal class UtkonosRu : AbstractReviewCrawler
    {
        public UtkonosRu(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId) { }

		public override List<ProductReview> Parse()
		{
			foreach (Match match in Regex.Matches(webData, "Id\":\\d+,\"Author.+?Commentable", RegexOptions.IgnoreCase | RegexOptions.Singleline))
			{
				string raw = match.Value;
				var review = new ProductReview
				{
					SellerId = seller.RetailerID,
					ProductId = plpId,
					ProductReviewType = ProductReviewTypes.ExternalReviews,
					ReviewDetailLink = url,
					ReviewRatingPointsPossible = 5.0M,
					UniqueReviewId = Regex.Match(raw, @"Id\"":(?<result>\d+),""Author").Groups["result"].Value,
					ReviewBodyHtml = Regex.Match(raw, @"Text"":""(?<result>(?:[^""\\]|\\.)+)"",""UserPic").Groups["result"].Value.Trim(),
					ReviewRatingPoints = decimal.Parse(Regex.Match(raw, @"Stars"":(?<result>\d+),""IsRatable").Groups["result"].Value),
					ReviewDate = DateTime.Parse(Regex.Match(raw, @"Created"":""(?<result>\d+-\d+-\d+)\s*\d+.+?CanEdit").Groups["result"].Value),
					ReviewerName = Regex.Match(raw, @"Author"":""(?<result>[^""]+)"",""ParentId").Groups["result"].Value.Trim(),
					ReviewTitle = Regex.Match(raw, @"commentTitle\"":\""\"",\""comment", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value
				};
				review.ReviewTitle = $"{review.ReviewerName} - {review.ReviewDate}";
				if (!ReviewFound(review, _productReviews))
				{
					_productReviews.Add(review);
				}
			}
			return _productReviews;
		}
	}
}
