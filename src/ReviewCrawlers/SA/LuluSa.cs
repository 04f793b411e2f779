using System;
using System.Linq;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.SA
{
    internal class LuluSa : AbstractReviewCrawler
    {
		public LuluSa(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId) { }

		public override List<ProductReview> Parse()
		{
			foreach (Match match in Regex.Matches(webData, @"<div class=""col-md-10 col-sm-10 reviewer-left-content"">.+?<input type=""hidden"" name=""CSRFToken""", RegexOptions.IgnoreCase | RegexOptions.Singleline))
			{
				ProductReview review = new ProductReview
				{
					ProductId = plpId,
					SellerId = seller.RetailerID,
					UniqueReviewId = Regex.Match(match.Value, @"name=""reviewId"" value=""(?<result>[^""]+)""", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
					ReviewTitle = Regex.Match(match.Value, @"<h4 class=""reviewer-heading"">(?<result>[^<]+)<\/h4>").Groups["result"].Value,
					ReviewBodyHtml = Regex.Match(match.Value, @"<p class=""reviewer-desc"">(?<result>[^<]+)<\/p>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
					ReviewDate = DateTime.ParseExact(Regex.Match(match.Value, @"<p class=""reviewer-date"">(?<result>[^<]+)<\/p>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, "d.M.yyyy", System.Globalization.CultureInfo.InvariantCulture),
					ReviewerName = Regex.Match(match.Value, @"reviewer-name"">\s*<ul class=""list-inline"">\s*<li>\s*<b>\s*(?<result>[^<]+)<", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
					ReviewRatingPointsPossible = 5.0M,
					ReviewRatingPoints = decimal.TryParse(Regex.Match(match.Value, @"""rating"":""(?<result>[^""]+)""", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out decimal pts) ? pts : 0.0M,
					ProductReviewType = ProductReviewTypes.ExternalReviews,
					ReviewDetailLink = url
				};
				if (_productReviews.All(x => x.UniqueReviewId != review.UniqueReviewId))
				{
					_productReviews.Add(review);
				}
			}
			return _productReviews;
		}
	}
}
