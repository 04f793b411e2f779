/*
 * Reads review-entry list items and makes a ProductReview from each, without taking any date from
 * the page. The value after "rating":" serves as both the rating and part of the title. The id
 * joins the name, that value and the first word of the text. Results collect in _productReviews
 * and are returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.ES
{
	internal class ToysRUsEs : AbstractReviewCrawler
	{
		public ToysRUsEs(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
		{
		}

		public override List<ProductReview> Parse()
		{
			foreach (Match match in Regex.Matches(webData, "review-entry\">.+?</li>", RegexOptions.Singleline | RegexOptions.IgnoreCase))
			{
				string sellerName = Regex.Match(match.Value, "autor\">\\s*<strong>(?<result>[^<]+)<", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value.Trim();
				// title holds the rating text, not a heading, and it also feeds the rating parse
				// below.
				string title = Regex.Match(match.Value, "rating\":\"(?<result>[^\"]+)", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value;
				string reviewText = Regex.Match(match.Value, "content\">\"(?<result>[^\"]+)", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value.Trim();
				// Splitting on a single space always yields at least one element, so First never
				// throws; empty text gives an empty token.
				string acronym = reviewText.Split(' ').First();
				// Name "X", rating "4" and text "Muy bueno" give the id "X4Muy". ReviewDate is the
				// UTC time of parsing, so it changes on every run.
				ProductReview productReview = new ProductReview
				{
					ProductId = plpId,
					SellerId = seller.RetailerID,
					ProductReviewType = ProductReviewTypes.Shop,
					ReviewDetailLink = url,
					ReviewRatingPointsPossible = 5m,
					ReviewRatingPoints = (decimal.TryParse(title, out decimal rating) ? rating : 0m),
					UniqueReviewId = sellerName + title + acronym,
					ReviewTitle = $"{sellerName} {title}",
					ReviewBodyHtml = reviewText,
					ReviewerName = sellerName,
					ReviewDate = DateTime.UtcNow
				};
				// Added only when ReviewFound returns false for it against the list built so far.
				if (!ReviewFound(productReview, _productReviews))
				{
					_productReviews.Add(productReview);
				}
			}
			return _productReviews;
		}
	}
}
