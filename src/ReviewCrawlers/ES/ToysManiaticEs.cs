/*
 * Extracts product-review-item blocks and maps each to a ProductReview. The whole block is
 * HTML-decoded first, so the field patterns read entity-encoded text as plain characters. The name
 * and rating come from meta tags, the date from the "Fecha:" label, and the title and body from
 * their divs. New reviews are added to _productReviews and returned.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Web;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.ES
{
	internal class ToysManiaticEs : AbstractReviewCrawler
	{
		public ToysManiaticEs(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
		{
		}

		public override List<ProductReview> Parse()
		{
			// A block ends at the first closing span followed by a closing div, with any
			// whitespace between them.
			foreach (Match match in Regex.Matches(webData, "<div class=\"product-review-item\">.+?\\s*</span>\\s*</div>", RegexOptions.Singleline | RegexOptions.IgnoreCase))
			{
				// Decoding happens before matching, so the patterns apply to decoded markup;
				// "&amp;" in a name arrives as "&".
				string review = HttpUtility.HtmlDecode(match.Value.Trim());
				string sellerName = Regex.Match(review, "<meta itemprop=\"name\" content=\"(?<result>[^\"]+)\" />", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value;
				// The date text is trimmed and parsed with Spanish culture in the initializer, and
				// a missing "Fecha:" label throws FormatException there.
				string dateTimeText = Regex.Match(review, "<strong>Fecha:</strong>\\s*(?<result>[^<]+)</span>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value.Trim();
				// The rating pattern accepts only integer content, so content "4.5" does not match
				// and the rating becomes 0.
				ProductReview productReview = new ProductReview
				{
					SellerId = seller.RetailerID,
					UniqueReviewId = Regex.Replace(sellerName + dateTimeText, "[\\W\\s]+", ""),
					ReviewTitle = Regex.Match(review, "<div class=\"review-title\">\\s*<strong>(?<result>[^<]+)</strong>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value,
					ReviewBodyHtml = Regex.Match(review, "<div class=\"review-text\">(?<result>.+?)</div>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value.Trim(),
					ReviewDate = DateTime.Parse(dateTimeText, new CultureInfo("es-ES")),
					ReviewerName = sellerName,
					ReviewRatingPoints = (decimal.TryParse(Regex.Match(review, "<meta itemprop=\"ratingValue\" content=\"(?<result>\\d+)\" />", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value, out decimal reviewRatingPoints) ? reviewRatingPoints : 0m),
					ProductId = plpId,
					ReviewRatingPointsPossible = 5m,
					ReviewDetailLink = url,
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
