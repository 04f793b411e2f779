/*
 * Parses buyer-review blocks into ProductReview objects for the given product, retailer and url,
 * including helpful-vote counts. Each block is unescaped before its fields are read. A review is
 * kept only if no review already in _productReviews has the same UniqueReviewId. The filled list
 * is returned.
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
	internal class AliExpressEs : AbstractReviewCrawler
	{
		public AliExpressEs(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
		{
		}

		public override List<ProductReview> Parse()
		{
			// "<.dl>" uses a dot where the slash stands, so each match runs from a buyer-review
			// list to its first closing dl tag.
			foreach (Match match in Regex.Matches(webData, "<dl class=\"buyer-review\">(?s).+?<.dl>", RegexOptions.Singleline | RegexOptions.IgnoreCase))
			{
				// Regex.Unescape runs twice, removing two levels of backslash escaping, so the
				// field patterns see plain quotes and tags.
				string review = Regex.Unescape(Regex.Unescape(match.Value));
				// The id is the digit run in the feedback-new input id, and the date is read with
				// Spanish culture. The helpful count is the Yes votes. The sample count adds the
				// No votes, so Yes 3 and No 2 give 3 of 5. An unreadable No count leaves the
				// sample equal to Yes. An unreadable Yes count is 0, because TryParse sets its out
				// value to 0 on failure. Initializers run in order, so foundHelpfulYes is set
				// before the sample count reads it.
				ProductReview productReview = new ProductReview
				{
					SellerId = seller.RetailerID,
					UniqueReviewId = Regex.Match(review, "<input id=\"feedback-new-(?<result>[\\d]+)\" class=\"feedback-id\"", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value,
					ReviewTitle = Regex.Match(review, "", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value,
					ReviewBodyHtml = Regex.Match(review, "<dt class=\"buyer-feedback\">\\s*<span>(?<result>[^<]+)</span>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value,
					ReviewDate = Convert.ToDateTime(Regex.Match(review, "<span class=\"r-time-new\">(?<result>[^<]+)<.span>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value, new CultureInfo("es-ES")),
					ReviewerName = Regex.Match(review, "", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value,
					ReviewRatingPoints = (decimal.TryParse(Regex.Match(review, "", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value, out decimal rating) ? rating : 0m),
					ProductId = plpId,
					ReviewRatingPointsPossible = 5m,
					ReviewDetailLink = url,
					ProductReviewType = ProductReviewTypes.Shop,
					UsersFoundReviewHelpfulCount = (int.TryParse(Regex.Match(review, "<span>Yes</span>\\s*.<span class=\"thf-digg-num\">(?<result>[^<]+)<.span>.\\s*</span>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value, out int foundHelpfulYes) ? foundHelpfulYes : 0),
					UsersFoundReviewHelpfulSampleCount = (int.TryParse(Regex.Match(review, "<span>No</span>\\s*.<span class=\"thf-digg-num\">(?<result>[^<]+)<.span>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value, out int foundHelpfulNo) ? (foundHelpfulNo + foundHelpfulYes) : foundHelpfulYes)
				};
				// Each new review is compared by id with every review already kept, a linear scan
				// per block.
				if (_productReviews.All((ProductReview x) => x.UniqueReviewId != productReview.UniqueReviewId))
				{
					_productReviews.Add(productReview);
				}
			}
			return _productReviews;
		}
	}
}
