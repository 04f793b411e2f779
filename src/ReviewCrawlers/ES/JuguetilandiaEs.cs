/*
 * Maps the page's review blocks, marked up with itemprop attributes, to ProductReview objects.
 * Each block runs from a tituloOpinion div to its time element. The name, published date, body and
 * rating are read from itemprop values. Reviews with a new UniqueReviewId go into _productReviews,
 * which is returned.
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
	internal class JuguetilandiaEs : AbstractReviewCrawler
	{
		public JuguetilandiaEs(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
		{
		}

		public override List<ProductReview> Parse()
		{
			// Because the block ends at "</time>", anything after the time element in a review
			// lies outside the text searched below.
			foreach (Match match in Regex.Matches(webData, "<div class=\"tituloOpinion\">.+?</time>", RegexOptions.Singleline | RegexOptions.IgnoreCase))
			{
				string review = match.Value;
				string sellerName = Regex.Match(review, "itemprop=\"name\">(?<result>[^<]+)</span>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value;
				// The datetime attribute is captured only up to its first dot, dropping fractional
				// seconds before it is parsed with Spanish culture.
				string dateTimeText = Regex.Match(review, "time itemprop=\"datePublished\" datetime=\"(?<result>[^\\.]+)\\.\\d+\">", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value;
				// The id joins name and date text with all non-word characters removed. An empty
				// date throws FormatException in DateTime.Parse.
				ProductReview productReview = new ProductReview
				{
					ProductId = plpId,
					SellerId = seller.RetailerID,
					ReviewDetailLink = url,
					ReviewTitle = sellerName,
					ReviewerName = sellerName,
					ReviewDate = DateTime.Parse(dateTimeText, new CultureInfo("es-ES")),
					UniqueReviewId = Regex.Replace(sellerName + dateTimeText, "[\\W\\s]+", ""),
					ReviewBodyHtml = Regex.Match(review, "itemprop=\"reviewBody\">(?<result>[^<]+)</div>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value,
					ReviewRatingPointsPossible = 5m,
					ProductReviewType = ProductReviewTypes.Shop
				};
				// The rating is assigned only when it parses; otherwise ReviewRatingPoints is left
				// as the initializer leaves it.
				if (decimal.TryParse(Regex.Match(review, "itemprop=\"ratingValue\">\\s*(?<result>[^<]+)</span>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value, out decimal reviewRatingPoints))
				{
					productReview.ReviewRatingPoints = reviewRatingPoints;
				}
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
