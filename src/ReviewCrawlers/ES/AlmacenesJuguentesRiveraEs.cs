/*
 * Pulls reviews from "reviewAV" divs and converts each to a ProductReview for the given product,
 * retailer and url. The name, Spanish-format date, body and "n/5" rating come from patterns inside
 * the div. The name and date text together form the id used to drop duplicates. Kept reviews are
 * collected in _productReviews and returned.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.ES
{
	internal class AlmacenesJuguentesRiveraEs : AbstractReviewCrawler
	{
		public AlmacenesJuguentesRiveraEs(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
		{
		}

		public override List<ProductReview> Parse()
		{
			// Each block stops at the first closing div after "reviewAV", so every field read
			// below has to appear before that point.
			foreach (Match match in Regex.Matches(webData, "<div class=\"reviewAV\">.+?<\\/div>", RegexOptions.Singleline | RegexOptions.IgnoreCase))
			{
				string review = match.Value;
				string sellerName = Regex.Match(review, "<li style=\"text-transform:capitalize\">(?<result>.+?)<\\/li>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value;
				// The date text follows "&nbsp;el " in a list item. It is parsed with Spanish
				// culture in the initializer, and empty text throws FormatException there.
				string dateTimeText = Regex.Match(review, "<li>&nbsp;el (?<result>.+?)<\\/li>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value;
				// The rating is the number before "/5" after the rating image; "4.5/5" yields
				// "4.5", and text that fails to parse gives 0. The id is the name plus the date
				// with all non-word characters removed.
				ProductReview productReview = new ProductReview
				{
					SellerId = seller.RetailerID,
					UniqueReviewId = Regex.Replace(sellerName + dateTimeText, "[\\W\\s]+", ""),
					ReviewTitle = sellerName,
					ReviewBodyHtml = Regex.Match(review, "<div class=\"triangle-border top\">(?<result>.+?)<\\/div>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value,
					ReviewDate = DateTime.Parse(dateTimeText, new CultureInfo("es-ES")),
					ReviewerName = sellerName,
					ReviewRatingPoints = (decimal.TryParse(Regex.Match(review, "<li class=\"rateAV\"><img src=\"[^\"]+\" width=\"\\d+\" height=\"\\d+\" \\/> (?<result>[\\d\\.]+)\\/5<\\/li>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value, out decimal reviewRatingPoints) ? reviewRatingPoints : 0m),
					ProductId = plpId,
					ReviewRatingPointsPossible = 5m,
					ReviewDetailLink = url,
					ProductReviewType = ProductReviewTypes.Shop
				};
				// Kept only if no earlier review in the list has the same UniqueReviewId.
				if (_productReviews.All((ProductReview x) => x.UniqueReviewId != productReview.UniqueReviewId))
				{
					_productReviews.Add(productReview);
				}
			}
			return _productReviews;
		}
	}
}
