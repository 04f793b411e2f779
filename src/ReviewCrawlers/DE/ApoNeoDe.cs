/*
 * Turns the HTML of one product page into ProductReview objects, one for each user-rating block. A
 * single regex cuts out each block. Smaller patterns then pull the name, date, body and star count
 * from it. These are combined with the product id, retailer and url given to the constructor.
 * Reviews go into the inherited _productReviews list, which is also the value returned.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.DE
{
	internal class ApoNeoDe : AbstractReviewCrawler
	{
		public ApoNeoDe(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
		{
		}

		public override List<ProductReview> Parse()
		{
			// A block runs lazily from the rating comment to the first following "row
			// align-items-lg-center" div, so each match holds one review; Singleline lets the dot
			// span line breaks.
			foreach (Match match in Regex.Matches(webData, "<!-- User rating --><div class=\"apn-product-detail-rating.+?<div class=\"row align-items-lg-center\">", RegexOptions.Singleline | RegexOptions.IgnoreCase))
			{
				string review = match.Value;
				// The name is the text before the first "am" that is followed by whitespace and a
				// d.d.d digit run. Because of the lookahead, an "am" inside a name that is not
				// followed by such digits does not end the capture.
				string sellerName = Regex.Match(review, "font-weight-bold apn-text-16\">\\s*(?<result>.+?)am(?=\\s*\\d{1,2}\\.\\d{1,2}\\.\\d)", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value;
				string dateTimeText = Regex.Match(review, "font-weight-bold apn-text-16\">.+?am\\s*(?<result>[\\d\\.]+)", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value;
				// UniqueReviewId strips every non-word character, so "A B." with "1.2.3" becomes
				// "AB123". DateTime.Parse uses German culture and throws FormatException when no
				// date text was captured.
				ProductReview productReview = new ProductReview
				{
					ProductId = plpId,
					SellerId = seller.RetailerID,
					ReviewDetailLink = url,
					UniqueReviewId = Regex.Replace(sellerName + dateTimeText, "[\\W\\s]+", ""),
					ReviewTitle = sellerName,
					ReviewerName = sellerName,
					ReviewDate = DateTime.Parse(dateTimeText, new CultureInfo("de-DE")),
					ReviewBodyHtml = Regex.Unescape(Regex.Match(review, "<div class=\"apn-mb-10 apn-max-width-1200 apn-copy\">(?<result>[^<]+)", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value),
					ReviewRatingPointsPossible = 5m,
					ProductReviewType = ProductReviewTypes.Shop
				};
				// The star rating is the count of active icon spans, e.g. four active spans give 4
				// out of 5.
				MatchCollection ratingPoints = Regex.Matches(review, "<span class=\"apn-icon active\">", RegexOptions.Singleline | RegexOptions.IgnoreCase);
				productReview.ReviewRatingPoints = ratingPoints.Count;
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
