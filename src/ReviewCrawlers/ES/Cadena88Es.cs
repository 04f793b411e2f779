/*
 * Reads reviews whose blocks start at the author-and-date field and end at four nested closing
 * divs, producing one ProductReview per block. The reviewer name and the Spanish-format date are
 * read first so the id can be built from them. The title comes from the h5 and the body from the
 * field-item div. No rating fields are set on these reviews.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.ES
{
	internal class Cadena88Es : AbstractReviewCrawler
	{
		public Cadena88Es(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
		{
		}

		public override List<ProductReview> Parse()
		{
			// The lazy match stops at the first run of four closing divs, which the body pattern
			// also expects right after the text.
			foreach (Match match in Regex.Matches(webData, "<div class=\"field field-name-autor-y-fecha field-type-ds field-label-hidden\">.+?<\\/div><\\/div><\\/div><\\/div>", RegexOptions.Singleline | RegexOptions.IgnoreCase))
			{
				string review = match.Value;
				string reviewerName = Regex.Match(review, "<p><strong>(?<result>[^<]+)<\\/strong>&nbsp;", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value;
				// The date is the text between the first "&nbsp;" and "</p>", which follows the
				// bold name. Parsing throws FormatException if that text is absent.
				DateTime dateReview = DateTime.Parse(Regex.Match(review, "&nbsp;(?<result>[^<]+)<\\/p>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value, new CultureInfo("es-ES"));
				// ToShortDateString formats with the current culture, so the same review yields a
				// different id string under a different culture.
				ProductReview productReview = new ProductReview
				{
					SellerId = seller.RetailerID,
					UniqueReviewId = reviewerName + dateReview.ToShortDateString(),
					ReviewTitle = Regex.Match(review, "<\\/p>\\s*<h5>(?<result>[^<]+)<\\/h5>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value,
					ReviewBodyHtml = Regex.Match(review, "<div class=\"field-item even\">(?<result>[^<]+)<\\/div><\\/div><\\/div><\\/div>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value,
					ReviewDate = dateReview,
					ReviewerName = reviewerName,
					ProductId = plpId,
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
