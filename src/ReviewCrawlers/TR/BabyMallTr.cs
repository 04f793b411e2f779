using System;
using System.Linq;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.TR
{
    internal class BabyMallTr : AbstractReviewCrawler
    {
		public BabyMallTr(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId) { }

		public override List<ProductReview> Parse()
		{
			foreach (Match match in Regex.Matches(webData, @"itemprop=""review"".+?class=""product-reviews-unlike-qty"">[^<]+</span>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
			{
				var raw = match.Value;
				var review = new ProductReview
				{
					SellerId = seller.RetailerID,
					UniqueReviewId = Regex.Match(raw, @"""LikeQty"" onclick=""ProductReviewsLike\('(?<result>[^']+)'", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
					ReviewTitle = Regex.Match(raw, @"class=""product-reviews-head"">(?<result>[^<]+)</span>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
					ReviewBodyHtml = Regex.Match(raw, @"class=""product-reviews-txt"">(?<result>.+?)</div>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
					ReviewDate = DateTime.Parse(Regex.Match(raw, @"itemprop=""datePublished"" content=""(?<result>[^""]+)""", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value),
					ReviewerName = Regex.Match(raw, @"class=""product-reviews-name"" content=""(?<result>[^""]+)""", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
					UsersFoundReviewHelpfulCount = int.TryParse(Regex.Match(raw, @"'LikeQty','(?<result>\d+)'", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out int yes) ? yes : 0,
					UsersFoundReviewHelpfulSampleCount = int.TryParse(Regex.Match(raw, @"'UnLikeQty','(?<result>\d+)'", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out int no) ? (yes + no) : yes,
					ReviewRatingPoints = decimal.TryParse(Regex.Match(raw, @"<span itemprop=""ratingValue"" content=""(?<result>\d+)""></span>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out decimal stars) ? stars : 0,
					ProductId = plpId,
					ReviewRatingPointsPossible = 5.00M,
					ReviewDetailLink = url,
					ProductReviewType = ProductReviewTypes.ExternalReviews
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
