using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.SA
{
    internal class MumzworldSa : AbstractReviewCrawler
    {
		public MumzworldSa(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId) { }

		public override List<ProductReview> Parse()
		{
			foreach (Match match in Regex.Matches(webData, @"<dt>\s*<a href=""javascript:;"">.+?""ratings-table"".+?</p>\s*</dd>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
			{
				var reviewerName = Regex.Match(match.Value, @"javascript:;"">(?<result>[^<]+)<", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim();
				var review = new ProductReview
				{
					ProductId = plpId,
					SellerId = seller.RetailerID,
					ProductReviewType = ProductReviewTypes.ExternalReviews,
					ReviewDetailLink = url,
					ReviewRatingPointsPossible = 5.0M,
					ReviewRatingPoints = decimal.TryParse(Regex.Match(match.Value, @"rating"" style=""width:(?<result>\d+)%", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out decimal pts) ? pts / 20M : 0,
					UniqueReviewId = Regex.Match(match.Value, @"data-review=\""(?<result>\d+)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim(),
					ReviewBodyHtml = Regex.Match(match.Value, @"<p class=""mbot0"">(?<result>[^<]+)<", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim(),
					ReviewTitle = $"{reviewerName} " + Regex.Match(match.Value, @"<p class=""mbot0"">(?<result>\S+)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
					ReviewerName = reviewerName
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
