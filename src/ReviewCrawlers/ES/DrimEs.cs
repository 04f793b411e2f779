/*
 * Reads reviews delivered as JSON objects that begin with a COMENTARIO key and maps each to a
 * ProductReview. The name, timestamp, comment text and PUNTUACION score are pulled out with
 * regexes. The name plus timestamp forms the id used to skip repeats. Reviews are gathered in
 * _productReviews and returned.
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
	internal class DrimEs : AbstractReviewCrawler
	{
		public DrimEs(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
		{
		}

		public override List<ProductReview> Parse()
		{
			// A match ends at the first "}" after the key, so it covers one flat object.
			foreach (Match match in Regex.Matches(webData, "\\{\"COMENTARIO\":\".+?\\}", RegexOptions.Singleline | RegexOptions.IgnoreCase))
			{
				string review = match.Value.Trim();
				string sellerName = Regex.Match(review, "\"NOMBRE\":\"(?<result>[^\"]+)\"", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value;
				// Only the text before "+" is kept, which drops the offset. ParseExact then needs
				// exactly yyyy-MM-ddTHH:mm:ss and throws on anything else, such as fractional
				// seconds.
				string dateTimeText = Regex.Match(review, "\"FECHA\":\"(?<result>[^\\+]+)\\+[^\"]+\"", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value.Trim();
				// The body pattern accepts backslash escapes, so an escaped quote inside the
				// comment does not end it. The score takes the digits plus the next two
				// characters, e.g. "4.5" from "PUNTUACION":4.5, and falls back to 0.
				ProductReview productReview = new ProductReview
				{
					SellerId = seller.RetailerID,
					UniqueReviewId = Regex.Replace(sellerName + dateTimeText, "[\\W\\s]+", ""),
					ReviewTitle = sellerName,
					ReviewBodyHtml = Regex.Match(review, "\"COMENTARIO\":\"(?<result>(?:[^\"\\\\]|\\\\.)+)\"", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value,
					ReviewDate = DateTime.ParseExact(dateTimeText, "yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture),
					ReviewerName = sellerName,
					ReviewRatingPoints = (decimal.TryParse(Regex.Match(review, "\"PUNTUACION\":(?<result>\\d+..),", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value, out decimal reviewRatingPoints) ? reviewRatingPoints : 0m),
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
