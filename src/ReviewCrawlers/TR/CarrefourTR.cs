using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.TR
{
    internal class CarrefourTR : AbstractReviewCrawler
    {
        public CarrefourTR(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId) { }

		public override List<ProductReview> Parse()
		{
			CultureInfo culture = new CultureInfo("tr-TR");
			foreach (Match match in Regex.Matches(webData, "<li class=\"review-entry\">.+?</span>\\s*</div>\\s*</li>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
			{
				string raw = match.Value;
				DateTime date = DateTime.Parse(Regex.Match(raw, "<span class=\"date\">\\s*\\((?<result>.+?)\\)</span>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, culture);
				string reviewerName = Regex.Match(raw, "<div class=\"autor\">\\s*(?<result>.+?)\\s*<span class=\"date\">", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
				var review = new ProductReview
				{
					SellerId = seller.RetailerID,
					UniqueReviewId = reviewerName + date.ToShortDateString(),
					ReviewTitle = Regex.Match(raw, @"<div class=""title"">(?<result>[^>].+?)</div>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
					ReviewBodyHtml = Regex.Match(raw, @"<div class=""content"">(?<result>.+?)</div>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
					ReviewDate = date,
					ReviewerName = reviewerName,
					ReviewRatingPoints = decimal.TryParse(Regex.Match(raw, "<div class=\"rating js-ratingCalc\"\\s*data-rating='{\"rating\":(?<result>\\d+(\\.\\d+)?),\"total\":\\d+}'>\\s*<div class=\"rating-stars\">", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out decimal points) ? points : 0,
					ProductId = plpId,
					ReviewRatingPointsPossible = 5.0M,
					ReviewDetailLink = url,
					ProductReviewType = ProductReviewTypes.ExternalReviews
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
