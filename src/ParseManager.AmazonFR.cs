/*
 * Turns one marketplace offer page into a single price record, which it hands to
 * HandleAddParsedContent. The seller comes first: a merchant ID and a seller name are each taken
 * from the first of several regex patterns that matches. They are then turned into a numeric
 * seller ID through IdentifyAmazonMarketplaceSellerID and the shared seller cache, and with no
 * positive ID the page yields no record. The price comes from embedded JSON or from markup; when
 * the page only shows it through the cart, an add-to-cart POST is sent and the basket page is
 * scanned, with an email alert if no subtotal is found there. Shipping, condition, availability
 * and rebates use the same first-match-wins chains, and -1 marks a price or shipping cost that
 * could not be read.
 */
using System;
using System.Collections.Concurrent;
using System.Configuration;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using psl = WeldeMex.PSCommonLib.Lib;
using WeldeMex.InternetDataAccess;
using WeldeMex.WelleRix.Types;

namespace WeldeMex.WelleRix
{
	public partial class ParseManager
	{
		/// <summary>
		/// Returns nothing: a parsed record is appended to _parsedContent through
		/// HandleAddParsedContent. AMPRCache is only passed on to the seller lookup, and plpID
		/// appears only in log and email text.
		/// </summary>
		public void ParseAmazonFRMarketplaceRetailers(string webData, out string errorDescription, ConcurrentDictionary<string, MarketPlaceSeller> AMPRCache, int plpID)
		{
			// Stays empty on success, and also when the inner catch logs a failure, because that
			// catch swallows the exception.
			errorDescription = string.Empty;
			try
			{
				// Declared outside the inner try so the inner catch can log it. A value of 0 means
				// not yet identified and -1 means identification failed.
				int sellerID = 0;
				try
				{
					decimal refPrice = 0m;
					decimal cartPrice = 0m;
					string available = string.Empty;
					decimal rebate = 0m;
					decimal rebate2 = 0m;
					string basketUrl = string.Empty;
					string offeringId = string.Empty;
					string metricAsin = string.Empty;
					string storeName = string.Empty;
					string requestState = string.Empty;
					string postData = string.Empty;
					string basketData = string.Empty;
					StringBuilder stringBuilder = new StringBuilder();
					string condition = string.Empty;
					string shipFromLocation = string.Empty;
					// Starts at the unknown marker -1, so each shipping fallback below keeps
					// running until one of them sets a real cost.
					decimal shippingCost = -1m;
					decimal listPrice = 0m;
					string sellerName = string.Empty;
					// offerData and webData refer to the same string, so a pattern gives the same
					// result whichever of the two it reads.
					string offerData = webData;
					string merchantId = string.Empty;
					try
					{
						// Each later merchant ID pattern runs only while the earlier ones left the
						// ID empty. Groups["result"] of a failed match gives an empty string, so a
						// miss moves on to the next pattern without throwing.
						merchantId = Regex.Match(offerData, "name=\"merchantID\" value=\"(?<result>.+?)\">", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();
						if (merchantId == string.Empty)
						{
							merchantId = Regex.Match(offerData, "logo._(?<result>[0-9a-z]{6,20})_.gif\" width=\"90\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();
						}
						if (merchantId == string.Empty)
						{
							merchantId = Regex.Match(offerData, "merchants/logos/amazonfr-logo._(?<result>[0-9a-z]+?)_\\.gif\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();
						}

						// Reads the name from the alt text of a merchant logo image. The character
						// class allows only letters, digits, spaces and a few punctuation marks,
						// so a name with any other character falls through to the later patterns.
						sellerName = Regex.Match(offerData, "ecx\\.images\\-amazon\\.com/images/[0-9a-z]/\\d+/merchants/logos/(([0-9a-z\\-_]+._[0-9a-z]+?_)|([0-9a-z\\-%])+)\\.(gif|jpg|jpeg|bmp|tif|tiff|png)\"(\\s*width=\"\\d+\")*\\s*alt=\"(?<result>[0-9a-z\\s\\-_,\\.!'/&]+?)\"(\\s*height=\"\\d+\")*\\s*border=\"0\" />", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();
						if (string.IsNullOrEmpty(sellerName))
						{
							// Falls back to the value shown under the "Vendu par" label.
							sellerName = Regex.Match(webData, "<span class=\"[^\"]+\">Vendu par</span>.+?<div class=\"[^\"]+\" tabular-attribute-name=\"Vendu par\">.+?<div class=\"[^\"]+\">.+?<span class=\"[^\"]+\">(?<result>.+?)</span>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();
						}
						if (sellerName == string.Empty)
						{
							sellerName = Regex.Match(offerData, "ecx\\.images\\-amazon\\.com/images/[0-9a-z]/(([0-9a-z\\-_/]+._[0-9a-z]+?_)|([0-9a-z\\-%/])+)\\.(gif|jpg|jpeg|bmp|tif|tiff|png)\"(\\s*(width|height)=\"\\d+\")*\\s*alt=\"(?<result>[0-9a-z\\s\\-_,\\.!'/&]+?)\"(\\s*(width|height)=\"\\d+\")*\\s*border=\"0\" />", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();
							if (sellerName == string.Empty)
							{
								sellerName = Regex.Match(offerData, "seller=[0-9a-z]+\"><b>(?<result>[0-9a-z\\s\\-_,\\.!'/&]+?)</b></a>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();
							}
							if (sellerName.Equals(string.Empty))
							{
								// This pattern names its group "match", and the Groups lookup must
								// use the same name or the result is empty.
								sellerName = Regex.Match(webData, "seller=[^\"]+\">(?<match>[^<]+)</a>\\s*</span>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["match"].ToString().Trim();
							}
						}
						if (sellerName == string.Empty)
						{
							sellerName = Regex.Match(offerData, "ecx\\.images\\-amazon\\.com/images/[0-9a-z]/(([0-9a-z\\-_/]+._[0-9a-z]+?_)|([0-9a-z\\-%/])+)\\.(gif|jpg|jpeg|bmp|tif|tiff|png)\"(\\s*(width|height)=\"\\d+\")*\\s*alt=\"(?<result>[0-9a-z\\s\\-_,\\.!'/&]+?)\"(\\s*title=\".+\")*(\\s*(width|height)=\"\\d+\")*\\s*border=\"0\" />", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();
						}
						if (string.IsNullOrWhiteSpace(sellerName))
						{
							// Unlike the earlier patterns, this result is not trimmed.
							sellerName = Regex.Match(webData, "<h3 class=\"a-spacing-none olpSellerName\">\\s*<a href=\"[^\"]+\"><img alt=\"(?<result>[^\"]+)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
						}
						// A merchant ID that contains this fixed value, in any case, replaces the
						// parsed name and sets a fixed seller ID directly. Because sellerID is
						// then positive, the cache lookups below are skipped.
						if (Regex.IsMatch(merchantId, "A1X6FK5RDHNB96", RegexOptions.IgnoreCase))
						{
							sellerName = "Amazon (FR)";
							merchantId = "A1X6FK5RDHNB96";
							sellerID = 431108;
						}
						// The list price is read only for that fixed seller; for every other
						// seller listPrice stays 0. If the conversion throws, -1 is stored
						// instead.
						if (sellerID == 431108)
						{
							try
							{
								listPrice = CurrencyHelper.ConvertEuroToDollar(Regex.Match(webData, "Prix conseill[^<]+</td>\\s*<td class=\"a-span12 a-color-secondary a-size-base\">\\s*(<span class=\"a-text-strike\">|<span class=\"priceBlockStrikePriceString a-text-strike\">)\\s*EUR\\s*(?<result>[\\d\\.,]+)<", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value);
							}
							catch
							{
								listPrice = -1m;
							}
						}
						// With both the merchant ID and a name known, the cache-backed lookup
						// resolves the seller ID.
						if (merchantId != string.Empty && sellerID <= 0 && sellerName != string.Empty)
						{
							sellerID = IdentifyAmazonMarketplaceSellerID(merchantId, sellerName, AMPRCache, WeldeMex.PSCommonLib.PSWS.CountryTypes.FR);
						}
						// With an ID but no name, the merchant ID itself is used as the name for
						// the lookup.
						if (!string.IsNullOrEmpty(merchantId) && sellerID <= 0 && string.IsNullOrEmpty(sellerName))
						{
							if (string.IsNullOrEmpty(sellerName))
							{
								sellerName = merchantId;
							}
							sellerID = IdentifyAmazonMarketplaceSellerID(merchantId, sellerName, AMPRCache, WeldeMex.PSCommonLib.PSWS.CountryTypes.FR);
						}
						else if (sellerID == 0)
						{
							// Reached when no merchant ID was found, or when the first lookup
							// returned 0. Either way the throw below aborts the parse.
							sellerID = -1;
						}
					}
					catch
					{
						// Any exception in the seller steps lands here. sellerID keeps whatever
						// value it had reached, so the check below makes the decision.
						merchantId = string.Empty;
					}
					if (sellerID <= 0)
					{
						// Thrown inside the inner try, so the inner catch logs it with plpID and
						// sellerID, nothing is added to _parsedContent, and errorDescription stays
						// empty.
						throw new Exception("Seller could not be identified!");
					}
					try
					{
						// Reads priceAmount from the page's embedded JSON. A missing or unparsable
						// value becomes -1, which sends control to the displayPrice source.
						if (!decimal.TryParse(Regex.Match(offerData, "\"priceAmount\":(?<result>.+?),").Groups["result"].Value, out refPrice))
						{
							refPrice = -1m;
						}
						if (refPrice == -1m)
						{
							// A displayPrice of "19,99 €" captures "19,99", with the trailing
							// space and euro sign left out, and passes it to the conversion.
							refPrice = CurrencyHelper.ConvertEuroToDollar(Regex.Match(offerData, "\"displayPrice\":\"(?<result>.+?)\\s*€\",", RegexOptions.IgnoreCase).Groups["result"].Value);
						}
						// The add-to-cart notice forces the price to 0. That marks the price as
						// hidden behind the cart rather than unknown, so the markup fallback below
						// is skipped and the cart branch can run.
						if (Regex.IsMatch(offerData, "(?<result><span>Add to cart to see price\\.<span class=\"tiny\">)", RegexOptions.IgnoreCase))
						{
							refPrice = 0m;
						}
					}
					catch
					{
						refPrice = -1m;
					}
					// Runs only when both JSON sources failed or threw.
					if (refPrice < 0m)
					{
						try
						{
							refPrice = CurrencyHelper.ConvertEuroToDollar(Regex.Match(offerData, "<span class=('|\")a-size-large a-color-price olpOfferPrice a-text-bold('|\")>\\s*?EUR\\s*(?<result>[\\d,\\.]+?)\\s*?</span>", RegexOptions.IgnoreCase).Groups["result"].Value.ToString());
							// The "price not displayed" text overrides any converted value with 0.
							if (Regex.IsMatch(offerData, "(?<result>price not displayed)", RegexOptions.IgnoreCase))
							{
								refPrice = 0m;
							}
						}
						catch
						{
							refPrice = -1m;
						}
					}
					// Needs both a price that is not positive and the add-to-cart notice. A 0 that
					// came only from "price not displayed" does not enter this branch.
					if (refPrice <= 0m && Regex.IsMatch(offerData, "(?<result><span>Add to cart to see price\\.<span class=\"tiny\">)", RegexOptions.IgnoreCase))
					{
						basketUrl = "http://www.amazon.fr/gp/legacy-handle-buy-box.html";
						// The first pattern captures the hidden input's name, which carries the
						// identifier. The fallback pattern captures the value of the offeringID.1
						// input instead, which is sent under that name.
						var offeringValue = "1";
						offeringId = Regex.Match(offerData, "<input type=\"hidden\" name=\"(?<result>offering-id.+?)\" value=\"1\".*?>", RegexOptions.IgnoreCase).Groups["result"].Value.ToString();
						if (string.IsNullOrEmpty(offeringId))
						{
							offeringId = "offeringID.1";
							offeringValue = Regex.Match(offerData, "<input type='hidden' name='offeringID.1' value='(?<result>.+?)'>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString();
						}
						metricAsin = Regex.Match(offerData, "<input type=\"hidden\" name=\"(?<result>metric-asin.+?)\" value=\"1\".*?>", RegexOptions.IgnoreCase).Groups["result"].Value.ToString();
						if (string.IsNullOrEmpty(metricAsin))
						{
							metricAsin = Regex.Match(offerData, "<input type='hidden' name='(?<result>metric-asin.+?)' value='1'>", RegexOptions.IgnoreCase).Groups["result"].Value.ToString();
						}
						storeName = HttpUtility.UrlEncode(Regex.Match(offerData, "<input type=\"hidden\" name=\"store-name\" value=\"?(?<result>[^\">]*)", RegexOptions.IgnoreCase).Groups["result"].Value.ToString());
						// Builds the form body
						// "coliid=&colid=&{offering}={value}&{metric}=1&store-name={storeName}&submit.add-to-cart.x=16&submit.add-to-cart.y=5".
						stringBuilder.Append("coliid=&");
						stringBuilder.Append("colid=&");
						stringBuilder.Append(offeringId);
						stringBuilder.Append("=" + offeringValue + "&");
						stringBuilder.Append(metricAsin);
						stringBuilder.Append("=1&");
						stringBuilder.Append("store-name=");
						stringBuilder.Append(storeName);
						stringBuilder.Append("&submit.add-to-cart.x=16&submit.add-to-cart.y=5");
						postData = stringBuilder.ToString();
						// Sends up to three POSTs, retrying only while the reply says the cart is
						// empty. requestState is passed by ref, so the same variable is threaded
						// through every attempt.
						int attempts = 0;
						do
						{
							attempts++;
							basketData = WebAccess.GetWebData(basketUrl, postData, 2, ref requestState, "POST", string.Empty, ParsePageTypes.AMAZONBASKETPAGE);
						}
						while (attempts < 3 && Regex.IsMatch(basketData, "your shopping cart is empty", RegexOptions.IgnoreCase));
						// cartPrice is still 0 when this is reached. Each subtotal pattern runs
						// only if the earlier ones produced no positive value, and each passes 0
						// as the SafeCast fallback.
						if (cartPrice <= 0m)
						{
							cartPrice = psl.SafeCast.GetValue(Regex.Match(basketData, "<td.+?>Your current subtotal:</td>\n\\s+?<td.+?class=small>\\$(?<result>.+?)</td>", RegexOptions.IgnoreCase).Groups["result"].Value, 0m);
						}
						if (cartPrice <= 0m)
						{
							cartPrice = psl.SafeCast.GetValue(Regex.Match(basketData, "<b>Subtotal: <b class=\"price\">\n\\$(?<result>.+?)\n</b></b><br", RegexOptions.IgnoreCase).Groups["result"].Value, 0m);
						}
						if (cartPrice <= 0m)
						{
							cartPrice = psl.SafeCast.GetValue(Regex.Match(basketData, "<b>Subtotal: <b class=\"price\">\n\\$(?<result>.+?)</b></b><br", RegexOptions.IgnoreCase).Groups["result"].Value, 0m);
						}
						if (cartPrice <= 0m)
						{
							cartPrice = psl.SafeCast.GetValue(Regex.Match(basketData, "Seller's Price:<span class=\"price\"><b>\\$(?<result>.+?)</b>", RegexOptions.IgnoreCase).Groups["result"].Value, 0m);
						}
						if (cartPrice <= 0m)
						{
							cartPrice = psl.SafeCast.GetValue(Regex.Match(basketData, ">Your current subtotal:</span></td>\\s*\n\\s*<td class=\"tiny\" align=\"right\" style=\"min-width:\\d{1,3}px width:10%\"><span class=\"numbers\">\\$(?<result>.+?)</span></td>", RegexOptions.IgnoreCase).Groups["result"].Value, 0m);
						}
						if (cartPrice <= 0m)
						{
							cartPrice = psl.SafeCast.GetValue(Regex.Match(basketData, "<span class=\"price\"><b>\\$(?<result>.+?)</b></span><br /><span class=\"tiny\">\\-\\s*quantity:\\s*1</span><br />", RegexOptions.IgnoreCase).Groups["result"].Value, 0m);
						}
						if (cartPrice <= 0m)
						{
							// The last resort hands the basket page to ParseOutProductData with
							// the AmazonSubTotal expression type.
							cartPrice = psl.SafeCast.GetValue(ParseOutProductData(basketData, 2, WeldeMex.PSCommonLib.Types.RegularExpressionTypes.AmazonSubTotal), 0m);
						}
						if (cartPrice <= 0m)
						{
							// Sends an alert email with the full basket and offer HTML. crawlerID
							// and the SMTP server come from appSettings, with fallbacks. Parsing
							// then continues, and the record is still added with cartPrice at 0.
							WeldeMex.WelleRix.Lib.EmailHelper.SendEmail(string.Format("Crawler Parse Error seller:{0} plpID:{1}", sellerID, plpID), string.Format("Error pulling price from basketPage at Amazon at Crawler.ParseManager.ParseAmazonMarketPlaceRetailers sellerID:{1} crawlerID:{2} basketData:{0} webdata:{3}", basketData, sellerID, psl.SafeCast.GetValue(ConfigurationManager.AppSettings["crawlerID"], "UNKNOWN"), webData), "crawlerteam@company.example", "systems@company.example", psl.SafeCast.GetValue(ConfigurationManager.AppSettings["SMTPServer"], "mailhost.example"));
						}
					}
					try
					{
						// Takes the amount from "+ EUR … de frais de livraison". If the conversion
						// throws, the cost becomes -1.
						shippingCost = CurrencyHelper.ConvertEuroToDollar(Regex.Match(offerData, "\\+ EUR (?<result>.+?)</span><span class=\"word_shipping\">de frais de livraison", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString());
					}
					catch
					{
						shippingCost = -1m;
					}
					if (shippingCost < 0m)
					{
						// Only the first a-color-secondary span is compared. If it reads
						// "livraison gratuite", the shipping cost is 0.
						if (Regex.Match(offerData, "<span class=('|\")a-color-secondary('|\")>\\s*(?<result>.+?)</span>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString().Trim()
							.ToLower()
							.Equals("livraison gratuite"))
						{
							shippingCost = 0m;
						}
					}
					if (shippingCost < 0m)
					{
						string freeShippingText = string.Empty;
						try
						{
							// "LIVRAISON GRATUITE" anywhere in the page, in any case, counts as
							// free shipping. If it is not found, shippingCost stays -1 and is
							// passed on as unknown.
							freeShippingText = Regex.Match(offerData, "(?<result>LIVRAISON GRATUITE)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString();
						}
						catch
						{
							shippingCost = -1m;
						}
						if (freeShippingText.ToLower() == "livraison gratuite")
						{
							shippingCost = 0m;
						}
					}
					try
					{
						// Condition comes first from buyingOptionType in the embedded JSON. The
						// two fallbacks read markup headings and strip newlines.
						condition = Regex.Match(offerData, "\"buyingOptionType\":\"(?<result>.+?)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim();
					}
					catch
					{
						condition = string.Empty;
					}
					if (string.IsNullOrEmpty(condition))
					{
						condition = Regex.Match(offerData, "<span class=('|\")a-size-medium olpCondition a-text-bold('|\")>\\s*?(?<result>[\\w\\s-']+?)\\s*?</span>").Groups["result"].Value.ToString().Trim().Replace("\n", string.Empty);
					}
					if (string.IsNullOrWhiteSpace(condition))
					{
						condition = Regex.Match(offerData, "<h3 class=('|\")a-spacing-small olpCondition('|\")>\\s*?(?<result>[0-9a-zA-Z\\s-]+?)\\s*?</h3>").Groups["result"].Value.ToString().Trim().Replace("\n", string.Empty);
					}
					if (!string.IsNullOrWhiteSpace(condition))
					{
						// Collapses runs of whitespace to a single space, so "Occasion  -  Très
						// bon" becomes "Occasion - Très bon".
						condition = Regex.Replace(condition, "\\s{2,}", " ");
					}
					// For availability, the first pattern that gives non-empty text wins. Later
					// patterns are looser, so their order matters.
					available = Regex.Match(offerData, "<b>Information sur la livraison&nbsp;:</b>(?<result>.+?)\\s*\n\\s*<", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString();
					if (available == string.Empty)
					{
						available = Regex.Match(offerData, "class=\"availability\">\n\\s*<ul>\n\\s*<li>(<strong>)*(?<result>.+?)(</strong>)*\\n*\\s*?</li>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString();
					}
					if (available == string.Empty)
					{
						available = Regex.Match(offerData, "<div class=\"availability\">\\n\\s*<b>Shipping:</b>(?<result>.+?)\n", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString();
					}
					if (available == string.Empty)
					{
						available = Regex.Match(offerData, "<div class=\"availability\">\\n\\s*(?<result>.+?)\\s*\n\\s*", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString();
					}
					if (available == string.Empty)
					{
						available = Regex.Match(offerData, "<div id=\"availability\" class=\"[^\"]+\">\\s*<span class=\"[^\"]+\">\\s*(?<result>.+?)(\\.)?\\s*</span>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim();
					}
					if (string.IsNullOrEmpty(available))
					{
						available = Regex.Match(offerData, "<div class=\"olpAvailability\">\\s*?(?<result>.+?)\\s*?<span id=", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString().Trim();
					}
					if (string.IsNullOrEmpty(available))
					{
						available = Regex.Match(offerData, "<ul class=\"a-vertical olpFastTrack\">\\s*<li><span class=\"a-list-item\">\\s*<span\\s*id=\"[^\"]+\">(?<match>.+?)<span id=\"shippingMessage_ftinfo", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["match"].Value.Trim();
					}
					if (string.IsNullOrEmpty(available))
					{
						available = Regex.Match(offerData, "<div class=\"olpAvailability\">\\s*?(?<result>.+?)\\s*?(Expédié depuis.+?|Haz tu pedido ahora y.+?)?<br>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString().Trim();
					}
					if (string.IsNullOrEmpty(available))
					{
						available = Regex.Match(offerData, "<div class=\"olpAvailability\">\\s*?(?<result>.+?)\\s*?<br>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString().Trim();
					}
					if (string.IsNullOrEmpty(available))
					{
						// This is the only pattern here with a 10-second match timeout. A timeout
						// exception would be caught by the inner catch, so no record is added.
						available = Regex.Match(offerData, "<li class=\"olpFastTrack\"><span class=\"a-list-item\">\\s*<span id=\"[^\"]+\">(?<match>.+?)</span>\\s*<a.+?>Voir les détails</a>\\s*</span>\\s*</span></li>", RegexOptions.IgnoreCase | RegexOptions.Singleline, TimeSpan.FromSeconds(10.0)).Groups["match"].Value.Trim();
					}
					if (string.IsNullOrEmpty(available))
					{
						available = Regex.Match(offerData, "<p class=\"a-spacing-mini\\s*olpAvailability\">\\s*<ul\\s*class=\"a-unordered-list a-vertical olpFastTrack\">\\s*<li><span\\s*class=\"a-list-item\">\\s*<span id=\"[^\"]+\">(?<match>[^<]+)\\s*<", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["match"].Value.Trim();
					}
					if (string.IsNullOrEmpty(available))
					{
						available = Regex.Match(offerData, "<p class=('|\")a-spacing-mini\\s*(olpAvailability)?('|\")>\\s*?(?<result>.+?)\\s*?<span id=", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString().Trim();
					}
					if (string.IsNullOrEmpty(available))
					{
						available = Regex.Match(offerData, "<p class=('|\")a-spacing-mini\\s*(olpAvailability)?('|\")>\\s*?(?<result>.+?)\\s*?(Expédié depuis.+?|Haz tu pedido ahora y.+?)?<br>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString().Trim();
					}
					if (string.IsNullOrEmpty(available))
					{
						available = Regex.Match(offerData, "<p class=('|\")a-spacing-mini\\s*(olpAvailability)?('|\")>\\s*?<ul class=\"a-vertical\">\\s*?<li><span class=\"a-list-item\">\\s*?(?<result>.+?)\\s*?</span></li>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString().Trim();
					}
					if (string.IsNullOrEmpty(available))
					{
						available = Regex.Match(offerData, "<li class=\"olpFastTrack\"><span class=\"a-list-item\">(?<match>.+?)</span></li>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["match"].Value.ToString().Trim();
					}
					if (string.IsNullOrEmpty(available))
					{
						available = Regex.Match(offerData, "<p class=\"a-spacing-mini\\s*olpAvailability\">\\s*<ul\\s*class=\"(a-unordered-list )?a-vertical olpFastTrack\">\\s*<li><span\\s*class=\"a-list-item\">(?<match>[^<]+)\\s*</span></li>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["match"].Value.Trim();
					}
					if (string.IsNullOrEmpty(available))
					{
						available = Regex.Match(offerData, "<p class=\"a-spacing-mini olpAvailability\">\\s*<ul class=\"(a-unordered-list )?a-vertical olpFastTrack\">\\s*<li><span class=\"a-list-item\">\\s*<a href=\"[^\"]+\">(?<result>[^<]+)</a>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim();
					}
					if (string.IsNullOrEmpty(available))
					{
						// The last pattern takes the whole match, tags included; the cleanup below
						// strips those tags.
						available = Regex.Match(offerData, "<p class=\"a-spacing-mini olpAvailability\">.+?</li>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Value.Trim();
					}
					// With no text found, an "Achetez maintenant" button or an empty availability
					// span is read as in stock.
					if (string.IsNullOrEmpty(available) && Regex.IsMatch(webData, "(class=\"a-button-text\" aria-hidden=\"true\">\\s*Achetez maintenant\\s*</span>|<div id=\"availability\" class=\"[^\"]+\">\\s*<span class=\"[^\"]+\">\\s*</span>)", RegexOptions.IgnoreCase | RegexOptions.Singleline))
					{
						available = "En stock.";
					}
					if (string.IsNullOrEmpty(available) && Regex.IsMatch(webData, "(class=\"a-button-text\" aria-hidden=\"true\">\\s*Ajouter au panier\\s*</span>|<div id=\"availability\" class=\"[^\"]+\">\\s*<span class=\"[^\"]+\">\\s*</span>)", RegexOptions.IgnoreCase | RegexOptions.Singleline))
					{
						available = "En stock.";
					}
					// Any text that contains the temporary out-of-stock phrase is normalized to
					// one fixed string.
					if (available.ToLower().Contains("temporairement en rupture de stock"))
					{
						available = "Temporairement en rupture de stock.";
					}
					// Newlines are removed first. Then every run of two or more whitespace
					// characters is collapsed to a single space, so "En  stock" becomes
					// "En stock". Comments, then tags, are stripped before HTML entities are
					// decoded.
					available = Regex.Replace(available, "\n", string.Empty).Trim();
					available = Regex.Replace(available, "\\s{2,}", " ");
					available = CleanRemoveHtmlComments(available);
					available = CleanRemoveHtmlTags(available);
					available = HttpUtility.HtmlDecode(available);
					// shipFromLocation receives the same decoded availability text.
					shipFromLocation = HttpUtility.HtmlDecode(available);
					// For the fixed seller, two mail-in rebate patterns are tried. A failed match
					// gives an empty string, decimal.Parse throws on it, and the catch sets the
					// rebate to 0.
					if (sellerID == 431108)
					{
						string rebatePattern = "<b>Mail-In Rebate:.{0,1}</b>.{0,1}See our <a .+?>special offer and get <{0,1}.*?>{0,1}\\$(?<result>.+?)</.*?>\\s{0,1}back</a> when you buy this product from Amazon\\.ca</li";
						try
						{
							rebate = decimal.Parse(Regex.Match(offerData, rebatePattern, RegexOptions.IgnoreCase).Groups["result"].Value.ToString());
						}
						catch
						{
							rebate = 0m;
						}
						if (rebate <= 0m)
						{
							rebatePattern = "Mail-In Rebate: See our <a href=\".+?\">special offer and get <span class=\"price\">\\$(?<result>.+?)</span> back</a> when you buy this product from Amazon.ca";
							try
							{
								rebate = decimal.Parse(Regex.Match(offerData, rebatePattern, RegexOptions.IgnoreCase).Groups["result"].Value.ToString());
							}
							catch
							{
								rebate = 0m;
							}
						}
					}
					else
					{
						// For every other seller, a single rebate pattern is tried, and a miss
						// again ends as 0.
						string rebatePattern = "Rebates:</b> \\$(?<result>.+?) rebate";
						try
						{
							rebate = decimal.Parse(Regex.Match(offerData, rebatePattern, RegexOptions.IgnoreCase).Groups["result"].Value.ToString());
						}
						catch
						{
							rebate = 0m;
						}
					}
					// rebate2 is never assigned, so 0 is always passed. refPrice may be -1 for
					// unknown or 0 for a cart-only price, with cartPrice then holding the basket
					// subtotal.
					HandleAddParsedContent(ref _parsedContent, refPrice, cartPrice, available, shippingCost, condition, shipFromLocation, rebate, rebate2, sellerID, listPrice);
				}
				catch (System.Exception ex)
				{
					// Logs the failure and swallows it, so the page contributes no record.
					WeldeMex.PSCommonLib.Log.LogController.LogFileLog(string.Format("Error while parsing data for plpID:{0} sellerID:{1}", plpID, sellerID), ex.ToString(), WeldeMex.PSCommonLib.Log.MessageType.Error);
				}
			}
			catch (Exception ex2)
			{
				// Reached only if something outside the inner try throws, such as the logging call
				// itself.
				errorDescription = ex2.Message + " " + ex2.StackTrace;
			}
		}

	}
}
