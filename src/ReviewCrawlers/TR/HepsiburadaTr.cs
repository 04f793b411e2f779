using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.TR
{
    internal class HepsiburadaTr : AbstractReviewCrawler
    {
        public HepsiburadaTr(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId) { }

		public override List<ProductReview> Parse()
		{
			foreach (Match match in Regex.Matches(webData, "contentType\":1,.+?\"star\":\\d+", RegexOptions.IgnoreCase | RegexOptions.Singleline))
			{
				var raw = match.Value;
				var name = Regex.Match(raw, @"name\"":\""(?<result>.)[^""]+\"",\""surname", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
				var last = Regex.Match(raw, @"name\"":\""[^""]+\"",\""surname\"":\""(?<result>.)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
				var review = new ProductReview
				{
					SellerId = seller.RetailerID,
					ProductId = plpId,
					ProductReviewType = ProductReviewTypes.ExternalReviews,
					ReviewDetailLink = url,
					ReviewRatingPointsPossible = 5.0M,
					UniqueReviewId = Regex.Match(raw, @"id\"":\""(?<result>[^""]+)\"",\""isPurchaseVerified").Groups["result"].Value,
					ReviewBodyHtml = Regex.Match(raw, @"review\"":.\""content\"":\""(?<result>.+?)\""").Groups["result"].Value.Trim(),
					ReviewDate = DateTime.Parse(Regex.Match(raw, @"createdAt\"":\""(?<result>[^""]+)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value),
					ReviewRatingPoints = decimal.Parse(Regex.Match(raw, @"star\"":(?<result>\d+)").Groups["result"].Value)
				};
				review.ReviewerName = $"{name}{last}";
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
