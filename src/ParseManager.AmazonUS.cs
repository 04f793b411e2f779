/*
 * Extracts, from one saved product page, an entry for each offering seller: price, cart price,
 * list price, stock text, condition, shipping cost, ship-from and mail-in rebate, all added to the
 * shared _parsedContent. Page-level regex checks first set flags for a marked preorder section, a
 * members-only offer sold by the marketplace itself, a long-lead shipping notice and an
 * out-of-stock marker. Unless the page is out of stock or members-only, the offer cards inside
 * each "~morebuyingchoices~" block are collected, with the buy-box HTML appended last. Each block
 * is then parsed alone: identify the seller, read prices, fall back to fetching a cart page when
 * the price is hidden, then read shipping, condition, availability and rebate. A failure in one
 * block is logged and skips only that block, while a failure in page-level parsing ends up in
 * errorDescription.
 */
using WeldeMex.InternetDataAccess;
using WeldeMex.WelleRix.Lib;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Lib;
using WeldeMex.PSCommonLib.Log;
using WeldeMex.PSCommonLib.PSWS;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.UI.WebControls;

namespace WeldeMex.WelleRix
{
	public partial class ParseManager
	{
		/// <summary>
		/// Parsed values are not returned; they go into the _parsedContent field, mostly as
		/// "sellerID^value" strings. webData is only read here. AMPRCache is only passed on to
		/// IdentifyAmazonMarketplaceSellerID, plpID only appears in e-mail and log text, and
		/// timeDownloadingWebcontent sums the milliseconds spent on cart-page requests.
		/// </summary>
		public void ParseAmazonMarketplaceRetailers(ref string webData, out string errorDescription, ConcurrentDictionary<string, MarketPlaceSeller> AMPRCache, int plpID, out int timeDownloadingWebcontent)
		{
			// Both out parameters are set before the try block, so they hold defined values even
			// when parsing throws; a caller that sees an empty errorDescription knows the outer
			// catch was not reached.
			errorDescription = string.Empty;
			timeDownloadingWebcontent = 0;
			string value = string.Empty;
			string buyBoxHtml = string.Empty;

			// Holds the raw HTML of each offer card in page order, then one buy-box string; the
			// per-seller loop walks it by index.
			ArrayList arrayList = new ArrayList();
			// IsPreorderItem is assigned on both branches of the three-part check below, so it
			// needs no initial value.
			bool IsPreorderItem;
			bool IsBuyboxBrandNew = false;
			bool IsUsedOrNewOffered = false;
			string basketData = string.Empty;
			try
			{
                // The match is kept for the brand-new branch, which searches only inside this
                // marked section and not the whole page.
                Match match = Regex.Match(webData, "SELVERIA START PREORDER PRODUCT.+?SELVERIA END PREORDER PRODUCT", RegexOptions.IgnoreCase | RegexOptions.Singleline);
				
				if (match.Success)
				{
					IsBuyboxBrandNew = true;
				}

				// All three patterns must hit: the badge image, the "Exclusively for Prime
				// Members" block and the "Ships from and sold by" line naming the marketplace.
				// Only then does the page take the fixed seller-2 path at the later IsPreorderItem
				// block, and offer cards are not collected.
				if (Regex.IsMatch(webData, "<img alt=\"Prime Pantry\" src=\"[^\"]+\" class=\"pantryBadge\" id=\"pantry-badge\"", RegexOptions.IgnoreCase | RegexOptions.Singleline) && Regex.IsMatch(webData, "<div id=\"pantryPrimeExclusiveMessage_feature_div\" class=\"feature\" data-feature-name=\"pantryPrimeExclusiveMessage\">\\s*<div class=\"a-section a-spacing-base\">\\s*<span class=\"a-text-bold\">\\s*Exclusively for Prime Members\\s*</span>", RegexOptions.IgnoreCase | RegexOptions.Singleline) && Regex.IsMatch(webData, "Ships from and sold by Amazon\\.com\\.", RegexOptions.IgnoreCase | RegexOptions.Singleline))
				{
					IsPreorderItem = true;
				}
				else
				{
					IsPreorderItem = false;
				}
				// Set only for the exact "1 to 2 months" text together with the merchant-info
				// sold-by line. Later, every seller's availability is replaced by the page-level
				// shipping notice.
				if (Regex.IsMatch(webData, "<span class=\"a-size-medium a-color-state\">\\s*Usually ships within 1 to 2 months\\.\\s*</span>", RegexOptions.IgnoreCase | RegexOptions.Singleline) && Regex.IsMatch(webData, "<div id=\"merchant-info\" class=\"a-section a-spacing-mini\">\\s*Ships from and sold by Amazon\\.com\\.", RegexOptions.IgnoreCase | RegexOptions.Singleline))
				{
					IsUsedOrNewOffered = true;
				}
				bool IsOutOfStock = false;
				// An out-of-stock page records one fixed seller-2 entry and never runs the
				// per-block loop, because that loop sits in the else-if after the out-of-stock
				// branch.
				if (Regex.IsMatch(webData, "<SELVERIA AVAIL>isCurrentlyUnavailable</SELVERIA AVAIL>", RegexOptions.IgnoreCase))
				{
					IsOutOfStock = true;
				}
				
				if (IsBuyboxBrandNew)
				{
					// A failed TryParse leaves newPrice at 0, so a missing price span still adds
					// an entry. Example: "$24.99<" captures "24.99", giving 24.99.
					decimal.TryParse(Regex.Match(match.Value, "<span class=\"a-size-small a-color-price new mediaPrice value\">\\$(?<result>[^<]+)<", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out decimal newPrice);
					// "Pre.?order" accepts "Pre-order", "Preorder" or any single character between
					// the parts. The text is empty when the "This item will be available" span is
					// absent.
					string preorderDetails = Regex.Match(match.Value, "<div id=\"availability\"[^>]+>\\s*<span[^>]+>\\s*This item will be available[^<]+\\s*<\\/span>\\s*<br\\/>(?<result>Pre.?order)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
					HandleAddParsedContent(ref _parsedContent, newPrice, decimal.MinusOne, preorderDetails, decimal.MinusOne, "New", string.Empty, decimal.MinusOne, decimal.MinusOne, 2);
				}

				// Offers are gathered only when the page is neither out of stock nor the
				// members-only case; otherwise arrayList stays empty.
				if (!IsOutOfStock && !IsPreorderItem)
				{
					// Identical marker blocks are merged by exact text through Distinct, so a
					// block repeated in the saved page yields its offers only once.
					foreach (string buyingChoices in (from m in Regex.Matches(webData, "~morebuyingchoices~.+?~endmorebuyingchoices~", RegexOptions.IgnoreCase | RegexOptions.Singleline).OfType<Match>()
						select m.Groups[0].Value).Distinct().ToList())
					{
						// Each offer card runs from the offer heading to the next divider. Lazy
						// matching keeps adjacent cards apart.
						MatchCollection matchCollection = Regex.Matches(buyingChoices, "<div id=\"aod-offer-heading\".+?<div class=\"a-section aod-offer-divider aod-clear-float\">", RegexOptions.IgnoreCase | RegexOptions.Singleline);

						// buyBoxHtml is declared outside the loop and is not cleared between
						// blocks. A block containing the title div replaces it, while the regex
						// fallbacks below only fill it while it is still empty.
						if (buyingChoices.ToString().Contains("<div id=\"title_feature_div\""))
						{
							buyBoxHtml = buyingChoices.ToString();
						}
						if (string.IsNullOrEmpty(buyBoxHtml))
						{
							buyBoxHtml = Regex.Match(buyingChoices, "<div class=\"a-box a-last\"><div class=\"a-box-inner\">(?<result>.+?)data-feature-name=\"addToRegistry\">", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
						}
						if (string.IsNullOrEmpty(buyBoxHtml))
						{
							buyBoxHtml = Regex.Match(buyingChoices, "<div id=\\\"desktop_buybox\\\"(?<result>.+?)<div id=\\\"digitalDashLowProminenceAccordion_feature_div\\\" data-feature-name=", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
						}
						// A block with neither offer cards nor any buy box throws. The outer catch
						// turns this into errorDescription, and no seller from the page is parsed.
						if (matchCollection.Count == 0 && string.IsNullOrEmpty(buyBoxHtml))
						{
							throw new Exception("Error parsing MP sellers or Buy Box owner.");
						}
						foreach (Match offerMatch in matchCollection)
						{
							arrayList.Add(offerMatch.Value);
						}
					}
					// Appended once after all blocks, so the buy box is processed after every
					// offer card.
					arrayList.Add(buyBoxHtml);
				}

				// These variables live outside the per-block loop so both fixed branches can use
				// them. The loop resets every one of them at the start of each block, so values
				// never carry from one seller to the next.
				value = string.Empty;
				decimal gcPrice = 0M;
				decimal listPrice = 0M;
				int sellerID = 0;
				string availability = string.Empty;
				decimal currentPrice = 0M;
				decimal mailInRebate = 0M;
				string requestData = string.Empty;
				string condition = string.Empty;
				// -1 means "shipping cost not found" and 0 means free shipping; the shipping
				// ladder below keeps trying patterns while the value is -1 or below.
				decimal oPrice = -1M;
				string shipFrom = string.Empty;
				string sellerName = string.Empty;
				Stopwatch stopwatch = new Stopwatch();

				// The members-only page is recorded as seller 2 only. Its price comes from the
				// main price block and its stock text from the availability span next to the
				// badge.
				if (IsPreorderItem)
				{
					gcPrice = 0M;
					sellerID = 2;
					availability = string.Empty;
					currentPrice = 0M;
					mailInRebate = 0M;
					requestData = string.Empty;
					condition = string.Empty;
					oPrice = -1M;
					shipFrom = string.Empty;
					sellerName = string.Empty;
					if (!decimal.TryParse(Regex.Match(webData, "<span id=\"priceblock_ourprice\" class=\"a-size-large a-color-price\">\\$(?<m>[^<]+)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["m"].Value, out currentPrice))
					{
						// A price that cannot be read becomes -1, which the > 0 check below keeps
						// out of AMPRICE. Stock, shipping (-1), condition and ship-from are still
						// added.
						currentPrice = -1M;
					}
					availability = Regex.Match(webData, "<div id=\"pantry-availability-brief\" class=\"a-section a-spacing-base a-text-\\w+\">\\s*<span id=\"pantry-availability\" class=\"a-size-medium [^\"]+\">(?<match>[^<]+)</span>", RegexOptions.Singleline).Groups["match"].Value.Trim();
					availability = CleanRemoveHtmlTags(availability);
					
					if (currentPrice > 0M)
					{
						_parsedContent.AddParsedContent($"{sellerID.ToString()}^{currentPrice.ToString()}", ParseDefinitionFieldTypes.AMPRICE);
					}
					
					_parsedContent.AddParsedContent($"{sellerID.ToString()}^{availability}", ParseDefinitionFieldTypes.AMSTOCK);
					_parsedContent.AddParsedContent(sellerID.ToString(), oPrice, ParseDefinitionFieldTypes.SHIPPINGCOST);
					_parsedContent.AddParsedContent($"{sellerID.ToString()}^{condition}", ParseDefinitionFieldTypes.PRODUCTCONDITION);
					_parsedContent.AddParsedContent(sellerID.ToString(), shipFrom, ParseDefinitionFieldTypes.SHIPFROMLOCATION);
					if (mailInRebate > 0M)
					{
						_parsedContent.AddParsedContent($"{sellerID}^{mailInRebate.ToString()}", ParseDefinitionFieldTypes.AMREBATE1);
					}
				}



				// Records seller 2 with price 0 and the literal "Out of Stock", even when the page
				// also has offers.
				if (IsOutOfStock)
				{
					gcPrice = 0M;
					sellerID = 2;
					availability = "Out of Stock";
					currentPrice = 0M;
					mailInRebate = 0M;
					requestData = string.Empty;
					condition = string.Empty;
					oPrice = -1M;
					shipFrom = string.Empty;
					sellerName = string.Empty;

					_parsedContent.AddParsedContent($"{sellerID.ToString()}^{currentPrice.ToString()}", ParseDefinitionFieldTypes.AMPRICE);
					_parsedContent.AddParsedContent($"{sellerID.ToString()}^{availability}", ParseDefinitionFieldTypes.AMSTOCK);
					_parsedContent.AddParsedContent(sellerID.ToString(), oPrice, ParseDefinitionFieldTypes.SHIPPINGCOST);
					_parsedContent.AddParsedContent($"{sellerID.ToString()}^{condition}", ParseDefinitionFieldTypes.PRODUCTCONDITION);
					_parsedContent.AddParsedContent(sellerID.ToString(), shipFrom, ParseDefinitionFieldTypes.SHIPFROMLOCATION);
					if (mailInRebate > 0M)
					{
						_parsedContent.AddParsedContent($"{sellerID}^{mailInRebate.ToString()}", ParseDefinitionFieldTypes.AMREBATE1);
					}
				}
				else if (arrayList.Count > 0)
				{
					// Each pass resets the shared variables, parses one block and records its
					// fields. The try around the body means one bad block is logged and the loop
					// moves on.
					for (int i = 0; i < arrayList.Count; i++)
					{
						try
						{
							gcPrice = 0M;
							listPrice = 0M;
							sellerID = 0;
							availability = string.Empty;
							currentPrice = 0M;
							mailInRebate = 0M;
							requestData = string.Empty;
							condition = string.Empty;
							oPrice = -1M;
							shipFrom = string.Empty;
							sellerName = string.Empty;
							// Trimmed once here; every regex below searches this block text,
							// except the few checks that read the whole page webData.
							value = arrayList[i].ToString().Trim();
							string merchantID = string.Empty;
							try
							{
								// Seller name is tried against a ladder of layouts, old to new;
								// each later pattern runs only while the name is still empty or
								// blank, so the first layout that matches wins.
								sellerName = Regex.Match(value, "ecx\\.images\\-amazon\\.com/images/[0-9a-z%]+?/(([0-9/\\-%]+/\\d+._[0-9a-z]+?_)|([0-9a-z\\-%])+)\\.(gif|jpg|jpeg|bmp|tif|tiff|png)\"(\\s*width=\"\\d+\")*\\s*alt=\"(?<result>[0-9a-z\\s\\-_,\\.!'/&]+?)\"(\\s*height=\"\\d+\")*\\s*border=\"0\" />", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();
								if (sellerName == string.Empty && Regex.IsMatch(value, "<b class=\"olpJustLaunched\">Just Launched</b>"))
								{
									sellerName = Regex.Match(value, "seller=[0-9a-z]+\"><b>Seller Profile(?<result>[0-9a-z\\s\\-_,\\.!'/&]+?)</b></a>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();
								}
								else
								{
									sellerName = Regex.Match(value, "seller=[0-9a-z]+\"><b>(?<result>[0-9a-z\\s\\-_,\\.!'/&]+?)</b></a>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();
								}
								if (sellerName == string.Empty && Regex.IsMatch(value, "<b class=\"olpJustLaunched\">Just Launched</b>", RegexOptions.IgnoreCase))
								{
									sellerName = Regex.Match(value, "seller=[0-9a-z]+\">Seller Profile(?<result>[0-9a-z\\s\\-_,\\.!'/&]+?)</a>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();
								}
								else
								{
									sellerName = Regex.Match(value, "seller=[0-9a-z]+\">(?<result>[0-9a-z\\s\\-_,\\.!'/&]+?)</a>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();
								}
								if (sellerName.Equals(string.Empty))
								{
									sellerName = Regex.Match(value, " alt=\".+\"\\s*title=\"(?<result>[0-9a-z\\s\\(\\)\\-_,\\.!'/&]+?)\"\\s*height=", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();
								}
								if (sellerName.Equals(string.Empty))
								{
									sellerName = Regex.Match(value, "<p class=\"a-spacing-small olpSellerName\">\\s*<span[^>]+>\\s*<a[^>]+>\\s*(?<match>[^<]+)\\s*</a>\\s*</span>\\s*(<span.+?</span>)?\\s*</p>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["match"].Value.ToString().Trim().Replace("\n", string.Empty);
								}
								if (sellerName.Equals(string.Empty))
								{
									sellerName = Regex.Match(value, "<p class=\"a-spacing-mini olpSellerName\">\\s*<img src=\"http://ecx\\.images-(?<match>[^/]+)/images/I/01dXM-J1oeL\\.gif\" height=\"17\" width=\"90\"/>", RegexOptions.IgnoreCase).Groups["match"].Value.ToString().Trim();
								}
								if (sellerName.Equals(string.Empty))
								{
									sellerName = Regex.Match(value, "<h3 class=\"a-spacing-none olpSellerName\">\\s*<img alt=\"(?<m>Amazon\\.com)\"", RegexOptions.IgnoreCase).Groups["m"].Value;
								}
								if (string.IsNullOrWhiteSpace(sellerName))
								{
									sellerName = Regex.Match(value, "<h3 class=\"a-spacing-none olpSellerName\">\\s*<span class=\"a-size-medium a-text-bold\">\\s*<a href=\"[^\"]+\">(?<m>[^<]+)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["m"].Value;
								}
								if (string.IsNullOrWhiteSpace(sellerName))
								{
									sellerName = Regex.Match(value, "role=\"link\">\\s*(?<result>.+?)</a>").Groups["result"].Value;
								}
								if (string.IsNullOrWhiteSpace(sellerName))
								{
									sellerName = Regex.Match(value, "<span class=\\\"a-size-small a-color-tertiary\\\">Sold by</span>\\n</div>\\n<div class=\\\"a-fixed-left-grid-col a-col-right\\\" style=.+?\">\n\n\n<span aria-label=\\\".+?\\\" class=\\\"a-size-small a-color-base\\\">(?<result>[^<]+)</span>").Groups["result"].Value.Trim();
								}
								if (string.IsNullOrWhiteSpace(sellerName))
								{
									sellerName = Regex.Match(value, "<div class=\\\"tabular-buybox-text\\\" tabular-attribute-name=\\\"Sold by\\\">.+?id='sellerProfileTriggerId'>(?<result>.+?)</a></span>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
								}
								if (string.IsNullOrWhiteSpace(sellerName))
								{
									sellerName = Regex.Match(value, "<div class=\\\"tabular-buybox-text\\\" tabular-attribute-name=\\\"Sold by\\\">.+?<span class=\\\"a-size-.+?\\\">(?<result>.+?)</span>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
								}
								if (string.IsNullOrWhiteSpace(sellerName))
								{
									sellerName = Regex.Match(value, "<div id=\"merchant-info\" class=\"a-section.+?\">(\\n)*<span>Ships from and sold by (?<result>.+?)\\.</span>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
								}
								if (string.IsNullOrWhiteSpace(sellerName))
								{
									sellerName = Regex.Match(value, "role=\"link\">(\\s)?(?<result>Amazon Warehouse)(\\s)?</a>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
								}
								if (string.IsNullOrEmpty(sellerName))
								{
									sellerName = Regex.Match(value, "<span class=\"a-size-small a-color-[^\"]+\">Sold by</span>.+?<span aria-label=\"[^\"]+\" class=\"a-size-small a-color-base\">\\s*(?<result>.+?)\\s*</span>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
								}
								// The merchant ID ladder works like the name ladder. Its patterns
								// limit most captures to 6–22 letters or digits, which stops a
								// match from running into the rest of the URL.
								merchantID = Regex.Match(value, "<input type=\"hidden\" id=\"merchantID\" name=\"merchantID\" value=\"(?<result>[^\"]+)\">", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
								if (string.IsNullOrWhiteSpace(merchantID))
								{
									merchantID = Regex.Match(value, "href=\"/gp/.+?(seller|merchantID)=(?<result>[0-9a-z]{6,22})(&|\").+?\">Details</a>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();
								}
								if (string.IsNullOrEmpty(merchantID))
								{
									merchantID = Regex.Match(value, "(seller|merchantID)=(?<result>[0-9a-z]+)\"><b>[0-9a-z\\s\\-_,\\.!'/&]+?</b></a>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();
								}
								if (string.IsNullOrEmpty(merchantID))
								{
									merchantID = Regex.Match(value, "\"productMerchantID\":\"(?<result>[^\"]+)\",", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
								}
								if (string.IsNullOrEmpty(merchantID))
								{
									merchantID = Regex.Match(value, "seller=(?<result>[^\\&]+)\\&amp;", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
								}
								// When no ID was found but the name reads "amazon.com" (any case),
								// the fixed ID string is filled in, so the block maps to seller 2
								// below.
								if (string.IsNullOrEmpty(merchantID) && sellerName.ToLower() == "amazon.com")
								{
									merchantID = "ATVPDKIKX0DER";
								}
								// A block whose name is another seller but whose first ID is the
								// fixed one is rescanned: distinct "seller=" / "merchantID=" links
								// are tried in order, and the loop stops at the first non-empty ID
								// that differs. If none differs, merchantID keeps the last link's
								// capture.
								if (!Regex.IsMatch(sellerName, "Amazon.com", RegexOptions.IgnoreCase) && merchantID.Equals("ATVPDKIKX0DER"))
								{
									foreach (string sellerLink in (from m in Regex.Matches(value, "(seller|merchantID)=[^&\"]+(&|\")").Cast<Match>()
										select m.Value).Distinct().ToList())
									{
										merchantID = Regex.Match(sellerLink, "(seller|merchantID)=(?<match>[0-9a-z]{6,22})(&|\")", RegexOptions.IgnoreCase).Groups["match"].Value.ToString().Trim();
										if (!string.IsNullOrEmpty(merchantID) && !merchantID.Equals("ATVPDKIKX0DER") && !merchantID.Equals("ATVPDKIKX0DER"))
										{
											break;
										}
									}
								}
								// A seller without a readable name is reported under its merchant
								// ID, so sellerName is empty only when both are empty.
								sellerName = ((!string.IsNullOrEmpty(sellerName)) ? sellerName : merchantID);
								// The fixed ID or the name "amazon.com" always maps to 2. Any
								// other ID is resolved through IdentifyAmazonMarketplaceSellerID
								// with the shared cache. A block with no ID gets -1, which the
								// check below rejects.
								if (merchantID == "ATVPDKIKX0DER" || sellerName.ToLower().Equals("amazon.com"))
								{
									sellerID = 2;
								}
								else if (!string.IsNullOrEmpty(merchantID))
								{
									sellerID = IdentifyAmazonMarketplaceSellerID(merchantID, sellerName, AMPRCache, CountryTypes.US);
								}
								else
								{
									sellerID = -1;
								}
							}
							catch
							{
								// An exception during identification keeps sellerID at its reset
								// value 0, or at whatever was assigned before the throw, so the
								// check below usually turns it into "Seller could not be
								// identified!".
								merchantID = string.Empty;
							}
							if (sellerID <= 0)
							{
								throw new Exception("Seller could not be identified!");
							}
							// Skips the block when any Misc entry already contains ":" + sellerID
							// + "^". This does not throw, so nothing is logged for the skipped
							// block.
							if (((IEnumerable<string>)_parsedContent.Misc).Any((string x) => x.Contains($":{sellerID}^")))
							{
								continue;
							}
							// Prices come from four layouts tried in turn. A failed TryParse sets
							// gcPrice to 0, so -1 is assigned only when all four fail. In the
							// buy-box branch a failure leaves 0.
							if (Regex.IsMatch(value, "(?<result>price not displayed)", RegexOptions.IgnoreCase))
							{
								gcPrice = 0M;
							}
							else if (Regex.IsMatch(value, "price_inside_buybox"))
							{
								decimal.TryParse(Regex.Match(value, "class=\"a-size.+?-color-price\">(\\n)?(\\$)?(?<result>.+?)(\\n)?</span>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out gcPrice);
							}
							else if (!decimal.TryParse(Regex.Match(value, "<span class=\"{0,1}price\"{0,1}>\\$(?<result>.+?)</span>", RegexOptions.IgnoreCase).Groups["result"].Value.ToString().Replace("$", string.Empty)
								.Replace(",", string.Empty), out gcPrice) && !decimal.TryParse(Regex.Match(value, "<span class=('|\")a-size-large a-color-price olpOfferPrice a-text-bold('|\")>\\s*?\\$(?<result>.+?)\\s*?</span>", RegexOptions.IgnoreCase).Groups["result"].Value.ToString().Replace("$", string.Empty)
								.Replace(",", string.Empty), out gcPrice) && !decimal.TryParse(Regex.Match(value, "<span class=\"a-size-large a-color-price olpOfferPrice a-text-bold\">\\s*(?<result>0,00)\\s*</span>\\s*<span class=\"a-color-price\">", RegexOptions.IgnoreCase).Groups["result"].Value.Replace(",", "."), out gcPrice) && !decimal.TryParse(Regex.Match(value, "<span class=\\\"a-offscreen\\\">\\$(?<result>[^<]+)</span>").Groups["result"].Value, out gcPrice))
							{
								gcPrice = -1M;
							}
							// Both 0 and -1 lead here. The cart request is made only when the
							// block says the price is shown in the cart; otherwise the seller is
							// recorded without AMPRICE.
							if (gcPrice <= 0M)
							{
								if (Regex.IsMatch(value, "(?<result><span>Add to cart to see price\\.<span class=\"tiny\">)", RegexOptions.IgnoreCase) || Regex.IsMatch(value, "(?<result>price not displayed)", RegexOptions.IgnoreCase) || Regex.IsMatch(value, "(?<result><span>Add to cart to see product details.</span>)", RegexOptions.IgnoreCase) || Regex.IsMatch(value, "(?<result>Add to cart to see product details.)", RegexOptions.IgnoreCase) || Regex.IsMatch(value, "<div class='a-column a-span2'>\\s*?(?<result>Add to cart to see product details.)\\s*?<span class='a-color-price'>", RegexOptions.IgnoreCase) || Regex.IsMatch(value, "See price in cart", RegexOptions.IgnoreCase | RegexOptions.Singleline))
								{
									string url = "https://www.amazon.com/gp/legacy-handle-buy-box.html";
									// The offering ID is read from the hidden form field, first in
									// double-quoted and then in single-quoted markup. It is the
									// only value from the block placed in the cart URL.
									string offeringID = Regex.Match(value, "<input type=\"hidden\" name=\"offeringID.1\" value=\"(?<result>.+?)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString();
									if (string.IsNullOrEmpty(offeringID))
									{
										offeringID = Regex.Match(value, "<input type='hidden' name='offeringID.1' value='(?<result>.+?)'>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString();
									}
									int attempts = 0;
									// Up to three requests. A retry happens only while the
									// response says the cart is empty and has no price cell.
									// Example: two empty-cart replies and then a priced one stop
									// after attempt 3 with the priced page, and a priced first
									// reply stops after one request.
									do
									{
										attempts++;
										stopwatch.Restart();
										url = $"https://www.amazon.com/gp/item-dispatch/ref=dp_ebb_$merchantCount?ie=UTF8&storeID=electronics&itemCount=1&offeringID.1={offeringID}&submit.addToCart=addToCart&signInToHUC=0";
										basketData = WebAccess.GetWebData(url, string.Empty, 2, ref requestData, "GET", string.Empty, ParsePageTypes.AMPR);
										stopwatch.Stop();
										// Each attempt's elapsed time is added, so the out value
										// is the total download time for every cart fetch in the
										// call.
										timeDownloadingWebcontent += Convert.ToInt32(stopwatch.ElapsedMilliseconds);
									}
									while (attempts < 3 && Regex.IsMatch(basketData, "your shopping cart is empty", RegexOptions.IgnoreCase) && !Regex.IsMatch(basketData, "<td class=\"price\">", RegexOptions.IgnoreCase));
									// Cart price layouts tried in order, each only while
									// currentPrice is still 0 or less. All but one read the
									// fetched cart page; the data-base-product-price step reads
									// the offer block itself.
									if (currentPrice <= 0M)
									{
										currentPrice = SafeCast.GetValue(ParseOutProductData(basketData, 2, PSCommonLib.Types.RegularExpressionTypes.BasketPrice), 0m);
									}
									if (currentPrice <= 0M)
									{
										currentPrice = SafeCast.GetValue(Regex.Match(basketData, "<td.+?>Your current subtotal:</td>\n\\s+?<td.+?class=small>\\$(?<result>.+?)</td>", RegexOptions.IgnoreCase).Groups["result"].Value, 0m);
									}
									if (currentPrice <= 0M)
									{
										currentPrice = SafeCast.GetValue(Regex.Match(basketData, "<b>Subtotal: <b class=\"price\">\n\\$(?<result>.+?)\n</b></b><br", RegexOptions.IgnoreCase).Groups["result"].Value, 0m);
									}
									if (currentPrice <= 0M)
									{
										currentPrice = SafeCast.GetValue(Regex.Match(basketData, "<b>Subtotal: <b class=\"price\">\n\\$(?<result>.+?)</b></b><br", RegexOptions.IgnoreCase).Groups["result"].Value, 0m);
									}
									if (currentPrice <= 0M)
									{
										decimal.TryParse(Regex.Match(value, "id=\\\"base-product-price\\\" data-base-product-price=\\\"\\$(?<result>.+?)\\\"/>(\\n)*</div>(\\n)*</div>").Groups["result"].Value, out currentPrice);
									}
									if (currentPrice <= 0M)
									{
										currentPrice = SafeCast.GetValue(Regex.Match(basketData, "Seller's Price:<span class=\"price\"><b>\\$(?<result>.+?)</b>", RegexOptions.IgnoreCase).Groups["result"].Value, 0m);
									}
									if (currentPrice <= 0M)
									{
										currentPrice = SafeCast.GetValue(Regex.Match(basketData, ">Your current subtotal:</span></td>\\s*\n\\s*<td class=\"tiny\" align=\"right\" style=\"min-width:\\d{1,3}px width:10%\"><span class=\"numbers\">\\$(?<result>.+?)</span></td>", RegexOptions.IgnoreCase).Groups["result"].Value, 0m);
									}
									if (currentPrice <= 0M)
									{
										currentPrice = SafeCast.GetValue(Regex.Match(basketData, "<span class=\"price\"><b>\\$(?<result>.+?)</b></span><br /><span class=\"tiny\">\\-\\s*quantity:\\s*1</span><br />", RegexOptions.IgnoreCase).Groups["result"].Value, 0m);
									}
									// A members-only offer from seller 2 that has no list price
									// and no cart price is recorded with AMPRICE 0 instead of
									// being left without a price.
									if (currentPrice <= 0M && gcPrice <= 0M && sellerID == 2 && Regex.IsMatch(value, "<div id=\"pe-olp-try-prime-buttons\">\\s*<span class=\"a-size-small\">This offer is reserved <strong>exclusively for Prime members\\.</strong>", RegexOptions.IgnoreCase | RegexOptions.Singleline) && Regex.IsMatch(value, "<span id=\"pe-olp-exclusive-for-prime-string\">\\s*Exclusively for Prime Members\\s*</span>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
									{
										_parsedContent.AddParsedContent($"{sellerID.ToString()}^0", ParseDefinitionFieldTypes.AMPRICE);
									}
									// A cart price that is still missing is reported by e-mail
									// with the whole cart response and page as the body. Parsing
									// continues and the seller is still recorded without
									// BASKETPRICE.
									if (currentPrice <= 0M)
									{
										EmailHelper.SendEmail($"Crawler Parse Error seller:{sellerID} plpID:{plpID}", $"Error pulling price from basketPage at Amazon at Crawler.ParseManager.ParseAmazonMarketPlaceRetailers sellerID:{sellerID} crawlerID:{SafeCast.GetValue(ConfigurationManager.AppSettings["crawlerID"], "UNKNOWN")} basketData:{basketData} webdata:{webData}", "crawlerteam@crawler.example", "systems@crawler.example", SafeCast.GetValue(ConfigurationManager.AppSettings["SMTPServer"], "mail.crawler.example"));
									}
								}
							}
							// List price comes from the struck-through price, first inside the
							// block and, if that gives 0, from the whole page. The second
							// condition tests webData, so on such a page every seller's block
							// takes this path.
							if (sellerID == 2 || Regex.IsMatch(webData, "(Buy Mivinix)|(>Mivinix<)", RegexOptions.IgnoreCase | RegexOptions.Singleline))
							{
								decimal.TryParse(AttemptRegexes(value, new string[] { "data-a-strike=.+?offscreen.+?>\\$(?<result>[^<]+)<" }), out listPrice);
								if (listPrice == 0M)
								{
									decimal.TryParse(AttemptRegexes(webData, new string[] { "data-a-strike=\"true\" data-a-color=\"secondary\"><span class=\"a-offscreen\">\\$(?<result>[^<]+)</span>" }), out listPrice);
								}
							}
							// Shipping cost ladder: each later step runs only while oPrice is
							// still -1, or below 0. A "FREE delivery" label sets 0 at once.
							if (Regex.IsMatch(value, "=\\\"paid_shipping\\\"> (?<result>FREE) delivery <span class="))
							{
								oPrice = 0M;
							}
							if (oPrice == -1M)
							{
								try
								{
									// decimal.Parse of an empty capture throws FormatException;
									// the catch turns "no match" back into -1. Example: "+
									// $4.49</span>" gives 4.49.
									oPrice = decimal.Parse(Regex.Match(value, "<div class=\"shipping_block\"><span class=\"price_shipping\">\\+ \\$(?<result>.+?)</span>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString());
								}
								catch
								{
									oPrice = -1M;
								}
							}
							if (oPrice == -1M)
							{
								try
								{
									oPrice = decimal.Parse(Regex.Match(value, "=\\\"paid_shipping\\\"> \\$(?<result>.+?) delivery <span class=", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString());
								}
								catch
								{
									oPrice = -1M;
								}
							}
							if (oPrice == -1M)
							{
								try
								{
									oPrice = decimal.Parse(Regex.Match(value, "DELIVERY_MESSAGE\">\\$\\s*(?<result>.+?) delivery:", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString());
								}
								catch
								{
									oPrice = -1M;
								}
							}
							if (oPrice == -1M)
							{
								try
								{
									oPrice = decimal.Parse(Regex.Match(value, "delivery-price=\"\\$(?<result>.+?)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString());
								}
								catch
								{
									oPrice = -1M;
								}
							}
							if (oPrice == -1M && Regex.IsMatch(value, "delivery-price=\\\"FREE\\\"", RegexOptions.IgnoreCase | RegexOptions.Singleline))
							{
								oPrice = 0M;
							}
							// Only the literal "FREE", in any case, counts; any other capture
							// leaves oPrice negative for the next pattern.
							if (oPrice < 0M)
							{
								string superSaverShipping = string.Empty;
								try
								{
									superSaverShipping = Regex.Match(value, "this item ships for <b>(?<result>FREE) with Super Saver Shipping</b>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString();
								}
								catch
								{
									oPrice = -1M;
								}
								if (superSaverShipping.ToLower() == "free")
								{
									oPrice = 0M;
								}
							}
							if (oPrice < 0M)
							{
								if (!string.IsNullOrEmpty(Regex.Match(value, "(<span class=\"a-color-secondary\">\\s*& <b>(?<result>FREE Shipping)</b>(\\.)?\\s*<a href=|span class=\"a-color-secondary\">\\s*&\\s*<b>(?<result>FREE Shipping)</b>\\s*</span>)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value))
								{
									oPrice = 0M;
								}
							}
							if (oPrice < 0M)
							{
								if (Regex.Match(value, "<span class=('|\")a-color-secondary('|\")>\\s*(\\+ <span class=\"olpShippingPrice\">)?\\s*(?<result>.+?)\\s*</span>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString().ToLower()
									.Equals("free shipping"))
								{
									oPrice = 0M;
								}
							}
							if (oPrice < 0M)
							{
								// A free-shipping note with a threshold gives 0 only when the
								// offer price reaches it. For "on orders over $25.00", a price of
								// 30 gives 0 and 20 gives -1. A threshold may be written with or
								// without cents; one that is not captured becomes 0, so any price
								// of 0 or more qualifies.
								string freeShippingNote = Regex.Match(value, "<span class=('|\")a-color-secondary('|\")>\\s*&\\s*<b>FREE Shipping</b>\\s*(?<match>[^<]+)<a", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["match"].Value;
								if (freeShippingNote.ToLower().Contains("on orders over"))
								{
									string thresholdText = Regex.Match(freeShippingNote, "on orders over \\$(?<match>\\d+(\\.\\d*)?)").Groups["match"].Value;
									decimal freeShippingThreshold = ((!string.IsNullOrEmpty(thresholdText)) ? decimal.Parse(thresholdText) : 0m);
									oPrice = ((!(gcPrice >= freeShippingThreshold)) ? (-1M) : 0M);
								}
							}
							if (oPrice < 0M)
							{
								try
								{
									// Commas are allowed in the capture. An empty capture makes
									// Convert.ToDecimal throw, and the catch keeps -1.
									oPrice = Convert.ToDecimal(Regex.Match(value, "<span class=\"olpShippingPrice\">\\$(?<result>[0-9\\.,]+?)</span>", RegexOptions.IgnoreCase).Groups["result"].Value.ToString().Trim());
								}
								catch
								{
									oPrice = -1M;
								}
							}
							// Catches the free label written without a space; a shipping cost
							// still -1 after this is recorded as -1.
							if (oPrice < 0M && value.Contains("FREEdelivery"))
							{
								oPrice = 0M;
							}
							// Condition ladder; each step runs only while the previous result is
							// empty. The text is trimmed and newlines are removed. The <h5>
							// pattern needs at least three letters, and the last fallback reads
							// the buyingOptionType value from embedded JSON.
							condition = Regex.Match(value, "<div class=\"condition\">(?<result>[0-9a-z\\s-]+?)\n*</div>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim()
								.Replace("\n", string.Empty);
							if (string.IsNullOrEmpty(condition))
							{
								condition = Regex.Match(value, "<span class=('|\")a-size-medium olpCondition a-text-bold('|\")>\\s*?(?<result>[0-9a-zA-Z\\s-]+?)\\s*?</span>").Groups["result"].Value.ToString().Trim()
									.Replace("\n", string.Empty);
							}
							if (string.IsNullOrWhiteSpace(condition))
							{
								condition = Regex.Match(value, "<h3 class=('|\")a-spacing-small olpCondition('|\")>\\s*?(?<result>[0-9a-zA-Z\\s-]+?)\\s*?</h3>").Groups["result"].Value.ToString().Trim()
									.Replace("\n", string.Empty);
							}
							if (string.IsNullOrWhiteSpace(condition))
							{
								condition = Regex.Match(value, "<h3 class=('|\")a-spacing-small olpCondition('|\")>\\s*?(?<result>[0-9a-zA-Z\\s-]+?)\\s*?</h3>").Groups["result"].Value.ToString().Trim()
									.Replace("\n", string.Empty);
							}
							if (string.IsNullOrEmpty(condition))
							{
								condition = Regex.Match(value, "<span id=\"olpNew\" class=\"a-size-medium olpCondition a-text-bold\">\\s*(?<result>New)\\s*<", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
							}
							if (string.IsNullOrWhiteSpace(condition))
							{
								condition = Regex.Match(value, "class=\\\"a-section a-spacing-none a-padding-none aod-clear-float\\\">(\\n)*<h5>(\\n)*(?<result>[a-zA-Z]{3,})(\\n)*</h5>").Groups["result"].Value;
							}
							if (string.IsNullOrWhiteSpace(condition))
							{
								condition = Regex.Match(value, "<h5>\\s*(?<result>Used|New|Refurbished)\\s+.+?</h5>").Groups["result"].Value;
							}
							if (string.IsNullOrEmpty(condition))
							{
								condition = Regex.Match(value, "\"locale\":\"[^\"]+\",\"buyingOptionType\":\"(?<result>.+?)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
							}
							// Availability ladder covering old list markup, offer-page layouts and
							// the buy box. The first non-empty match wins, and later steps rewrite
							// it into a few fixed phrases.
							availability = Regex.Match(value, "class=\"availability\">\n\\s*<ul>\n\\s*<li><strong>(?<result>.+?)</strong></li>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString();
							if (availability == string.Empty)
							{
								availability = Regex.Match(value, "class=\"availability\">\n\\s*<ul>\n\\s*<li>(<strong>)*(?<result>.+?)(</strong>)*\\n*\\s*?</li>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString();
							}
							if (availability == string.Empty)
							{
								availability = Regex.Match(value, "<div class=\"availability\">\\n\\s*(<b>Shipping:</b>)*(?<result>.+?)\n", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString();
							}
							if (string.IsNullOrEmpty(availability))
							{
								availability = Regex.Match(value, "<ul class=\"[^\"]*olpFastTrack\">\\s*<li><span class=\"a-list-item\">\\s*<div aria-live=\"polite\" data-a-expander-collapsed-height=\"[^\"]+\" class=\"[^\"]+olpAvailabilityExpanderNew\"[^>]+>(?<result>.+?)<\\/span></a><\\/div>\\s*<\\/div>\\s*<\\/span><\\/li>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
							}
							if (string.IsNullOrEmpty(availability))
							{
								availability = Regex.Match(value, "<div class=('|\")olpAvailability('|\")>\\s*?(?<result>.+?)\\s*?<span id=", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString().Trim();
							}
							if (string.IsNullOrEmpty(availability))
							{
								availability = Regex.Match(value, "<div class=('|\")olpAvailability('|\")>\\s*?(?<result>.+?)\\s*?(Ships from.+?|Expedited shipping.+?)?<br>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString().Trim();
							}
							if (string.IsNullOrEmpty(availability))
							{
								availability = Regex.Match(value, "<div class=('|\")olpAvailability('|\")>\\s*?(?<result>.+?)\\s*?<br>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString().Trim();
							}
							if (string.IsNullOrEmpty(availability))
							{
								availability = Regex.Match(value, "<span id=\"[^\"]+\">(?<match>[^<]+)<span id=\"shippingMessage_ftinfo_olp_\\d+\">", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["match"].Value.ToString().Trim();
							}
							if (string.IsNullOrEmpty(availability))
							{
								availability = Regex.Match(value, ">(?<result>[^<]+)<span id=\"shippingMessage_ftinfo_olp_\\d+\">", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString().Trim();
							}
							if (string.IsNullOrEmpty(availability))
							{
								availability = Regex.Match(value, "<p class=('|\")a-spacing-mini\\s*(olpAvailability)?('|\")>\\s*?<ul class=\"a-vertical\">\\s*?<li><span class=\"a-list-item\">\\s*?(?<result>.+?)\\s*?(<span id=|</span>)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString().Trim();
								// When the captured text still holds markup and mentions "Domestic
								// shipping rates", only the link text is kept, so the stock value
								// does not contain an HTML fragment.
								if (!string.IsNullOrEmpty(availability) && availability.Contains("Domestic shipping rates") && Regex.IsMatch(availability, ".+?>.+?<.+?"))
								{
									availability = Regex.Match(availability, "<a href=\"[^\"]+\">(?<match>[^<]+)</a>", RegexOptions.Singleline).Groups["match"].Value.ToString().Trim();
								}
							}
							if (string.IsNullOrEmpty(availability))
							{
								availability = Regex.Match(value, "<li class=\"olpFastTrack\"><span class=\"a-list-item\">(?<match>.+?)</span></li>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["match"].Value.ToString().Trim();
							}
							if (string.IsNullOrEmpty(availability))
							{
								availability = Regex.Match(value, "<ul\\s*class=\"(a-unordered-list )?a-vertical\\s*olpFastTrack\">\\s*<li><span\\s*class=\"a-list-item\">\\s*(?<match>[^<]+)</span></li>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["match"].Value.ToString().Trim();
							}
							if (string.IsNullOrEmpty(availability))
							{
								availability = Regex.Match(value, "<ul\\s*class=\"(a-unordered-list )?a-vertical\\s*olpFastTrack\">\\s*<li><span\\s*class=\"a-list-item\">\\s*<span id=\"[^\"]+\">(?<match>.+?)</span></li>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["match"].Value.ToString().Trim();
							}
							if (string.IsNullOrEmpty(availability))
							{
								availability = Regex.Match(value, "<ul\\s*class=\"(a-unordered-list )?a-vertical\\s*olpFastTrack\">\\s*<li><span\\s*class=\"a-list-item\">\\s*<div aria-live=\"polite\"[^>]+class=\"[^\"]+olpAvailabilityExpander\"[^>]+>(?<result>.+?)<\\/span><\\/li>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim();
							}
							if (string.IsNullOrEmpty(availability))
							{
								availability = Regex.Match(value, "<div class=('|\")olpAvailability('|\")>\\s*?(?<result>.+?)\\s*?<span id=", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString().Trim();
							}
							// Shipping-origin or delivery-window text means the item ships now, so
							// it becomes "In Stock".
							if (availability.Contains("Ships from") || availability.Contains("Arrives between"))
							{
								availability = "In Stock";
							}
							// When the page-level long-lead notice was found, every seller gets
							// that page sentence instead of its own availability, or empty text
							// when the "\d+ to \d+ months." form is missing.
							if (IsUsedOrNewOffered)
							{
								availability = Regex.Match(webData, "<span class=\"a-size-medium a-color-state\">\\s*(?<result>Usually ships within \\d+ to \\d+ months\\.)\\s*</span>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
							}
							// Same idea as the block above, for any time unit, used only when
							// nothing was found yet and the page says it is sold by the
							// marketplace.
							if (string.IsNullOrWhiteSpace(availability) && Regex.IsMatch(webData, "<span class=\"a-size-medium a-color-state\">\\s*Usually ships within \\d+ to \\d+ \\w+\\.\\s*</span>", RegexOptions.IgnoreCase | RegexOptions.Singleline) && Regex.IsMatch(webData, "<div id=\"merchant-info\" class=\"a-section a-spacing-mini\">\\s*Ships from and sold by Amazon\\.com\\.", RegexOptions.IgnoreCase | RegexOptions.Singleline))
							{
								availability = Regex.Match(webData, "<span class=\"a-size-medium a-color-state\">\\s*(?<result>Usually ships within \\d+ to \\d+ \\w+\\.)\\s*</span>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
							}
							// This branch is taken only when availability is blank. An "Add to
							// cart" button then counts as "In Stock". Non-blank text instead goes
							// to the else-if, which shortens the long "Temporarily out of stock.
							// Order now…" sentence.
							if (string.IsNullOrWhiteSpace(availability) && !availability.Contains("In Stock") && !availability.Contains("Back-ordered") && !availability.Contains("Temporarily out of stock"))
							{
								if (Regex.IsMatch(value, "<span class=\"a-button-text\" aria-hidden=\"true\">\\s*(?<result>Add to cart)\\s*</span></span></span>", RegexOptions.IgnoreCase | RegexOptions.Singleline) || Regex.IsMatch(value, "<input name=\"submit.addToCart\" class=\"a-button-input\" type=\"submit\" value=\"(?<match>Add to cart)\">", RegexOptions.IgnoreCase | RegexOptions.Singleline) || Regex.IsMatch(value, "class=\\\"a-button-text\\\" aria-hidden=\\\"true\\\">\\\n(?<result>Add to Cart)\\\n</span>"))
								{
									availability = "In Stock";
								}
							}
							else if (Regex.IsMatch(availability, "Temporarily out of stock\\. Order now and we'll deliver when available\\.", RegexOptions.IgnoreCase | RegexOptions.Singleline))
							{
								availability = "Temporarily out of stock.";
							}
							// Blank text, or text containing "pre-order", is replaced by the
							// Pre-order label from the collapsed div. If that div is missing,
							// availability becomes empty and the fallbacks below run.
							if (string.IsNullOrWhiteSpace(availability) || availability.ToLower().Contains("pre-order"))
							{
								availability = Regex.Match(value, "<div aria-expanded=\"false\" class=\"[^\"]+\">\\s*[^>]*(?<result>Pre.?order)[^>]*\\s*</div>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
							}
							if (string.IsNullOrEmpty(availability))
							{
								availability = Regex.Match(value, "\"data-feature-name=\"availabilityInsideBuyBox\">.+?<spanclass=\"a-size-.+?\">(?<result>.+?)</span><br/>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
							}
							if (string.IsNullOrEmpty(availability))
							{
								// Button captions map to a stock phrase: "Add to Cart" and "Buy
								// Now" become "In stock".
								availability = Regex.Match(value, "aria-hidden=\"true\">\\s*(?<result>Add to Cart)\\s*</span>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Replace("Add to Cart", "In stock");
							}
							if (string.IsNullOrEmpty(availability))
							{
								availability = Regex.Match(value, "aria-hidden=\"true\">\\s*(?<result>Buy Now)\\s*</span>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Replace("Buy Now", "In stock");
							}
							if (string.IsNullOrEmpty(availability))
							{
								availability = Regex.Match(value, "<div id=\\\"availability\\\" class=\\\"a-section a-spacing-base.+?color-.+?\\\">(\\n)*(?<result>.+?)(\\n)*</span>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim();
							}
							if (string.IsNullOrEmpty(availability))
							{
								availability = Regex.Match(value, "<div id=\\\"availability\\\".+?<span class=\\\"a-size-.+?a-color-.+?\\\">(\\n)*(?<result>.+?)(\\n)*</span>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim();
							}
							if (string.IsNullOrWhiteSpace(availability))
							{
								// The shipping-rates link text is kept as the stock value after
								// all tags are removed.
								availability = Regex.Match(value, "<li><span class=\"a-list-item\">\\s*<a href=\"[^\"]+\">(?<result>Shipping rates.+?)</span></li>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
								if (!string.IsNullOrWhiteSpace(availability))
								{
									availability = Regex.Replace(availability, "</?[^>]+>", string.Empty, RegexOptions.IgnoreCase | RegexOptions.Singleline);
								}
							}
							// Runs of two or more whitespace characters collapse to one space,
							// then comments and tags are cleaned, for every availability value
							// whatever its source.
							availability = Regex.Replace(availability, "\\s{2,}", " ");
							availability = CleanRemoveHtmlComments(availability);
							availability = CleanRemoveHtmlTags(availability);
							// The rebate pattern depends on the seller. Seller 2 has two banner
							// layouts, 338 has its own banner plus two retailer-specific
							// "Rebates:" lines, and every other seller uses the generic "Rebates:"
							// text. An empty capture makes decimal.Parse throw, and the catch
							// gives 0.
							switch (sellerID)
							{
							case 2:
							{
								string pattern = "<b>Mail-In Rebate:.{0,1}</b>.{0,1}See our <a .+?>special offer and get <{0,1}.*?>{0,1}\\$(?<result>.+?)</.*?>\\s{0,1}back</a> when you buy this product from Amazon\\.com</li";
								try
								{
									mailInRebate = decimal.Parse(Regex.Match(value, pattern, RegexOptions.IgnoreCase).Groups["result"].Value.ToString());
								}
								catch
								{
									mailInRebate = 0M;
								}
								if (mailInRebate <= 0M)
								{
									pattern = "Mail-In Rebate: See our <a href=\".+?\">special offer and get <span class=\"price\">\\$(?<result>.+?)</span> back</a> when you buy this product from Amazon.com";
									try
									{
										mailInRebate = decimal.Parse(Regex.Match(value, pattern, RegexOptions.IgnoreCase).Groups["result"].Value.ToString());
									}
									catch
									{
										mailInRebate = 0M;
									}
								}
								break;
							}
							case 338:
							{
								string pattern = "<b>Mail-In Rebate:.{0,1}</b>.{0,1}See our <a .+?>special offer and get <{0,1}.*?>{0,1}\\$(?<result>.+?)</.*?>\\s{0,1}back</a> when you buy this product from Amazon\\.com</li";
								try
								{
									mailInRebate = decimal.Parse(Regex.Match(value, pattern, RegexOptions.IgnoreCase).Groups["result"].Value.ToString());
								}
								catch
								{
									mailInRebate = 0M;
								}
								if (mailInRebate == 0M)
								{
									try
									{
										pattern = "<b>J&R Music and Computer World Rebates:</b> \\$(?<result>.+?)manufacturer's mail-in rebate available";
										mailInRebate = decimal.Parse(Regex.Match(value, pattern, RegexOptions.IgnoreCase).Groups["result"].Value.ToString());
									}
									catch
									{
										try
										{
											pattern = "<b>J&R Music and Computer World Rebates:</b> \\$(?<result>.+?)J&R Exclusive Rebate";
											mailInRebate = decimal.Parse(Regex.Match(value, pattern, RegexOptions.IgnoreCase).Groups["result"].Value.ToString());
										}
										catch
										{
											mailInRebate = 0M;
										}
									}
								}
								break;
							}
							default:
							{
								string pattern = "Rebates:</b> \\$(?<result>.+?) rebate";
								try
								{
									mailInRebate = decimal.Parse(Regex.Match(value, pattern, RegexOptions.IgnoreCase).Groups["result"].Value.ToString());
								}
								catch
								{
									mailInRebate = 0M;
								}
								break;
							}
							}
							// Prices and rebate are recorded only when positive. Stock, condition,
							// shipping (possibly -1) and ship-from are always recorded, and
							// LISTPRICE carries no seller ID.
							if (gcPrice > 0M)
							{
								_parsedContent.AddParsedContent($"{sellerID}^{gcPrice}", ParseDefinitionFieldTypes.AMPRICE);
							}
							if (currentPrice > 0M)
							{
								_parsedContent.AddParsedContent($"{sellerID}^{currentPrice}", ParseDefinitionFieldTypes.BASKETPRICE);
							}
							if (listPrice > 0M)
							{
								_parsedContent.AddParsedContent(listPrice, ParseDefinitionFieldTypes.LISTPRICE);
							}
							_parsedContent.AddParsedContent($"{sellerID}^{availability}", ParseDefinitionFieldTypes.AMSTOCK);
							_parsedContent.AddParsedContent($"{sellerID}^{condition}", ParseDefinitionFieldTypes.PRODUCTCONDITION);
							_parsedContent.AddParsedContent(sellerID.ToString(), oPrice, ParseDefinitionFieldTypes.SHIPPINGCOST);
							_parsedContent.AddParsedContent(sellerID.ToString(), shipFrom, ParseDefinitionFieldTypes.SHIPFROMLOCATION);
							if (mailInRebate > 0M)
							{
								_parsedContent.AddParsedContent($"{sellerID}^{mailInRebate}", ParseDefinitionFieldTypes.AMREBATE1);
							}
							// The numeric seller ID is recorded last, after all of that seller's
							// fields.
							_parsedContent.AddParsedContent(sellerID.ToString(), ParseDefinitionFieldTypes.AMPSELLERID);
						}
						catch (Exception ex)
						{
							// The log line names the page and seller, so a block dropped here can
							// be traced while the other sellers' entries stay in _parsedContent.
							LogController.LogFileLog($"Error while parsing data for plpID:{plpID} sellerID:{sellerID}", ex.ToString(), MessageType.Error);
						}
					}
				}
			}
			catch (Exception ex2)
			{
				// Reached only by page-level failures, such as the missing-sellers exception.
				// Entries already added to _parsedContent stay there.
				errorDescription = string.Format("An exception was encountered when parsing Amazon Marketplace content: {0}", ex2.ToString());
			}
		}
	}
}
