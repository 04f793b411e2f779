using System;
using System.Linq;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.SA
{
	internal class SouqSA : AbstractReviewCrawler
	{
		public SouqSA(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId) { }

		public override List<ProductReview> Parse()
		{
			webData = Regex.Unescape(webData);
			foreach (Match match in Regex.Matches(webData, @"<li class=""level-\d+"" data-review=""\d+"">.+?<ul class=""menu reviewInlineList"">", RegexOptions.IgnoreCase | RegexOptions.Singleline))
			{
				var review = new ProductReview
				{
					ProductId = plpId,
					SellerId = seller.RetailerID,
					UniqueReviewId = Regex.Match(match.Value, @"<li class=""level-\d+"" data-review=""(?<result>[^""]+)"">", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
					ReviewBodyHtml = Regex.Replace(parseManager.CleanRemoveHtmlTags(Regex.Match(match.Value, @"<article>(?<result>.+?)</article>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value), @"\s+", " "),
					ReviewDate = Convert.ToDateTime(Regex.Match(match.Value, @"<span class=""date"">(?<result>.+?)</span>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value),
					ReviewerName = Regex.Match(match.Value, @"<span>By&nbsp;<strong>(?<result>.+?)\.\.\.</strong>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
					ReviewRatingPointsPossible = 5.0M,
					ProductReviewType = ProductReviewTypes.ExternalReviews,
					ReviewDetailLink = url
				};
				if (decimal.TryParse(Regex.Match(match.Value, @"<i class=""star-rating-svg""><i style=""width:(?<result>\d+)%"">", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out decimal rating))
				{
					review.ReviewRatingPoints = rating / 20;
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
