/*
 * Extracts reviews from the page's "level-1" list items and maps each to a ProductReview. The
 * name, date, width-based star rating, numeric review id and body text each come from their own
 * pattern inside the item. The date text is also joined with the name to form the title. Results
 * accumulate in _productReviews, which is returned.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.EG
{
	internal class SouqEg : AbstractReviewCrawler
	{
		public SouqEg(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
		{
		}

		public override List<ProductReview> Parse()
		{
			// The escaped quotes become plain quotes in the pattern; a block ends at the first
			// "reviewInlineLis" after the item start.
			foreach (Match match in Regex.Matches(webData, "<li class=\\\"level-1\\\".+?reviewInlineLis", RegexOptions.Singleline | RegexOptions.IgnoreCase))
			{
				string sellerName = Regex.Match(match.Value, "By(&nbsp;|\\s*)<strong>(?<result>[^<]+)<", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value.Trim();
				string dateTimeText = Regex.Match(match.Value, "class=\\\"date\\\">(?<result>[^<]+)<", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value.Trim();
				// The star bar width is a percentage divided by 20, so width:80 gives 4 out of 5
				// and a missing width gives 0. The body pattern needs "<article>" followed by a
				// line break before "<p>". The date is parsed with the current culture and throws
				// FormatException when empty.
				ProductReview productReview = new ProductReview
				{
					ProductId = plpId,
					SellerId = seller.RetailerID,
					ProductReviewType = ProductReviewTypes.Shop,
					ReviewDetailLink = url,
					ReviewRatingPointsPossible = 5m,
					ReviewRatingPoints = (decimal.TryParse(Regex.Match(match.Value, "tar-rating-svg\\\"><i style=\\\"width:(?<result>\\d+)", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value, out decimal rating) ? (rating / 20m) : 0m),
					UniqueReviewId = Regex.Match(match.Value, "data-review=\\\"(?<result>\\d+)", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value.Trim(),
					ReviewBodyHtml = Regex.Match(match.Value, "<article>\\\n\\s*<p>(?<result>[^<]+)<", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value.Trim(),
					ReviewTitle = $"{sellerName} {dateTimeText}",
					ReviewerName = sellerName,
					ReviewDate = DateTime.Parse(dateTimeText)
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
