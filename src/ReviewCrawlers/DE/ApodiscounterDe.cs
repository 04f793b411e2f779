/*
 * Reads schema-style "Review" objects embedded in the page text and turns each into a
 * ProductReview for the product, retailer and url given to the constructor. Fields are taken with
 * quoted-key regexes rather than a JSON parser, so the single space after each colon must appear
 * in the page exactly as the patterns expect. New reviews are appended to _productReviews, which
 * is returned.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.DE
{
	internal class ApodiscounterDe : AbstractReviewCrawler
	{
		public ApodiscounterDe(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
		{
		}

		public override List<ProductReview> Parse()
		{
			// Each match ends at the first "}" that is followed by optional whitespace and a
			// second "}", so a review holding one nested object ends where that object and the
			// review close together.
			foreach (Match match in Regex.Matches(webData, "@type\": \"Review\".+?}\\s*}", RegexOptions.Singleline | RegexOptions.IgnoreCase))
			{
				string review = match.Value;
				string sellerName = Regex.Match(review, "author\": \"(?<result>[^\"]+)", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value;
				string dateTimeText = Regex.Match(review, "datePublished\": \"(?<result>[^\"]+)", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value;
				// The rating falls back to 0 when ratingValue is missing or not a number. The date
				// is read with German culture, and a missing one throws FormatException.
				ProductReview productReview = new ProductReview
				{
					ProductId = plpId,
					SellerId = seller.RetailerID,
					ReviewDetailLink = url,
					UniqueReviewId = Regex.Replace(sellerName + dateTimeText, "[\\W\\s]+", ""),
					ReviewTitle = sellerName,
					ReviewerName = sellerName,
					ReviewDate = DateTime.Parse(dateTimeText, new CultureInfo("de-DE")),
					ReviewBodyHtml = Regex.Match(review, "description\": \"(?<result>[^\"]+)", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value,
					ReviewRatingPoints = (decimal.TryParse(Regex.Match(review, "ratingValue\": \"(?<result>[^\"]+)", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value, out decimal reviewRatingPoints) ? reviewRatingPoints : 0m),
					ReviewRatingPointsPossible = 5m,
					ProductReviewType = ProductReviewTypes.Shop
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
