/*
 * Pulls one offer out of a downloaded offer page by running ordered fallback regular expressions
 * over the raw HTML. Each fallback is tried only while the earlier ones found nothing. The seller
 * is resolved first, through the page's merchant attributes and IdentifyAmazonMarketplaceSellerID
 * with the shared AMPRCache, and an unresolved seller stops the parse. Price, shipping, condition,
 * availability and rebate follow in that order. When the price is hidden, an add-to-cart POST goes
 * through WebAccess.GetWebData and the subtotal is read from the returned cart page. Results go to
 * HandleAddParsedContent, and any exception is logged and returned through errorDescription
 * instead of being thrown.
 */
using System;
using System.Collections.Concurrent;
using System.Text.RegularExpressions;

using WeldeMex.InternetDataAccess;
using WeldeMex.WelleRix.Lib;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib;
using WeldeMex.PSCommonLib.Lib;
using WeldeMex.PSCommonLib.Log;
using WeldeMex.PSCommonLib.PSWS;
using WeldeMex.PSCommonLib.Types;
using CountryTypes = WeldeMex.PSCommonLib.PSWS.CountryTypes;

namespace WeldeMex.WelleRix
{
    /// <summary>
    /// Object used to manage what gets parsed from downloaded webpages.
    /// </summary>
    public partial class ParseManager
    {
        /// <summary>
        /// Parse Amazon CA SellerData
        /// </summary>
        /// <param name="AMPRCache">Concurrent dictionary for Market Place Sellers</param>
        public void ParseAmazonCAMarketplaceRetailers(string webData, out string errorDescription, ConcurrentDictionary<string, MarketPlaceSeller> AMPRCache, int plpID)
        {
            // Seller ID assigned when the seller display name is exactly "amazon.ca" in any
            // casing. It also tags the add-to-cart request and selects the second rebate branch.
            const int CANADA_AMAZON_SELLERID = 141172;
            // Only used to choose the first rebate branch. No page text here maps to it, so it can
            // only arrive through IdentifyAmazonMarketplaceSellerID.
            const int BESTBUY_SELLERID = 338;
            string regexNameAttribute = string.Empty;
            // Stays empty on success. The outer catch fills it with the exception message and
            // stack trace, so callers test it to know whether anything was recorded.
            errorDescription = string.Empty;
            string sellerName = string.Empty, availability = string.Empty, _nextTag = string.Empty;
            // All parsing works on this alias. webData itself is only reused in the failure
            // e-mail.
            string _parseData = webData;
            decimal price = decimal.MinValue;
            decimal _basket_price = 0;
            int _sellerID = 0;
            // -1 is the "not found yet" sentinel. Each shipping fallback below runs only while the
            // value is still negative, and a value left at -1 is passed on unchanged.
            decimal shippingValue = decimal.MinusOne;
            string buyingOptionType = string.Empty;
            string _post_data = string.Empty,
                _check_cart_page_data1 = string.Empty,
                _cartResponse = string.Empty,
                _offeringId = string.Empty,
                _metricAsin = string.Empty,
                _atcUrl = string.Empty,
                _sessionID = string.Empty;
            decimal _offeringPrice = 0;
            decimal _mailInRebateValue = 0; // initializes the mail in rebate value

            // Any exception in this block, including the unidentified-seller throw, skips
            // HandleAddParsedContent entirely.
            try
            {
                #region Parse Data
                try
                {
                    // The seller key comes from the merchantID hidden input. If that is absent,
                    // the 6 to 16 character token inside a logo._<id>_.gif image name is used
                    // instead.
                    sellerName = Regex.Match(_parseData, "id=\"merchantID\" name=\"merchantID\" value=\"(?<result>.+?)\">", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();
                    if (sellerName == string.Empty)
                        sellerName = Regex.Match(_parseData, "logo._(?<result>[0-9a-z]{6,16})_.gif\" width=\"90\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();

                    // Display-name fallback chain, each pattern running only while nothing was
                    // found: the "Ships from and sold by X." text, then the alt text of seller
                    // logo images on several image hosts, then bold link text after seller=. For
                    // example "Ships from and sold by Amazon.ca." yields "Amazon.ca", which the
                    // check below maps to CANADA_AMAZON_SELLERID.
                    regexNameAttribute = Regex.Match(_parseData, "<div id=\"merchant-info\" class=\"a-section a-spacing-base\">\\s*<span>Ships from and sold by (?<result>.+?)\\.</span>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();
                    if (regexNameAttribute == string.Empty)
                        regexNameAttribute = Regex.Match(_parseData, "<p class='a-spacing-small olpSellerName'>.+?ecx\\.images\\-amazon\\.(ca|com)/images/[0-9a-z]/(([0-9a-z\\-_/]+._[0-9a-z]+?_)|([0-9a-z\\-%/])+)\\.(gif|jpg|jpeg|bmp|tif|tiff|png)\"(\\s*(width|height)=\"\\d+\")*\\s*alt=\"(?<result>[0-9a-z\\s\\-_,\\.!'/&]+?)\"(\\s*(width|height)=\"\\d+\")*\\s*border=\"0\" />", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();
                    if (regexNameAttribute == string.Empty)
                        regexNameAttribute = Regex.Match(_parseData, "seller=[0-9a-z]+\"><b>(?<result>[0-9a-z\\s\\-_,\\.!'/&]+?)</b></a>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();
                    if (regexNameAttribute == string.Empty)
                        regexNameAttribute = Regex.Match(_parseData, "img\\.amazon\\.ca/images/[0-9a-z]/(([0-9a-z\\-_/]+._[0-9a-z]+?_)|([0-9a-z\\-%/])+)\\.(gif|jpg|jpeg|bmp|tif|tiff|png)\"(\\s*(width|height)=\"\\d+\")*\\s*alt=\"(?<result>[0-9a-z\\s\\-_,\\.!'/&]+?)\"(\\s*(width|height)=\"\\d+\")*\\s*border=\"0\" />", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();
                    if (regexNameAttribute == string.Empty)
                        regexNameAttribute = Regex.Match(_parseData, "g-ecx\\.images\\-amazon\\.(ca|com)/images/[0-9a-z]/(([0-9a-z\\-_/]+._[0-9a-z]+?_)|([0-9a-z\\-%/])+)\\.(gif|jpg|jpeg|bmp|tif|tiff|png)\"(\\s*(width|height)=\"\\d+\")*\\s*alt=\"(?<result>[0-9a-z\\s\\-_,\\.!'/&]+?)\"\\s*title=\"(?<result>[0-9a-z\\s\\-_,\\.!'/&]+?)\"(\\s*(width|height)=\"\\d+\")*\\s*border=\"0\" />", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();
                    if (regexNameAttribute == string.Empty)
                        regexNameAttribute = Regex.Match(_parseData, "<p class=('|\")a-spacing-small olpSellerName('|\")>.+?ecx\\.images\\-amazon\\.(ca|com)/images/[0-9a-z]/(([0-9a-z\\-_/]+._[0-9a-z]+?_)|([0-9a-z\\-%/])+)\\.(gif|jpg|jpeg|bmp|tif|tiff|png)\"(\\s*(width|height)=\"\\d+\")*\\s*alt=\"(?<result>[0-9a-z\\s\\-_,\\.!'/&]+?)\"(\\s*title=\".+?\")*(\\s*(width|height)=\"\\d+\")*\\s*border=\"0\" />", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();
                    if (regexNameAttribute == string.Empty)
                        regexNameAttribute = Regex.Match(_parseData, "<div id=\"merchant-info\" class=\"a-section a-spacing-base\">\\s*<span>Ships from and sold by (?<result>.+?)\\.</span>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();

                    // Group values are empty rather than null when nothing matched, so ToLower
                    // cannot throw. The comparison is exact, so any extra text around the name
                    // prevents the match.
                    if (regexNameAttribute.ToLower().Equals("amazon.ca"))
                    {
                        _sellerID = CANADA_AMAZON_SELLERID;
                    }

                    // Looks up the seller key only when the display-name check did not already fix
                    // the ID. AMPRCache is passed through for the lookup to use.
                    if (sellerName != string.Empty && _sellerID <= 0)
                    {
                        _sellerID = IdentifyAmazonMarketplaceSellerID(sellerName, regexNameAttribute, AMPRCache, CountryTypes.Canada);
                    }
                    // Retries only when no display name was found at all, reusing the seller key
                    // as the display name. Any other outcome that left the ID at exactly 0 becomes
                    // -1, while a negative result from the lookup is kept as is.
                    if (!string.IsNullOrEmpty(sellerName) && _sellerID <= 0 && string.IsNullOrEmpty(regexNameAttribute))
                    {
                        if (string.IsNullOrEmpty(regexNameAttribute))
                            regexNameAttribute = sellerName;
                        _sellerID = IdentifyAmazonMarketplaceSellerID(sellerName, regexNameAttribute, AMPRCache, CountryTypes.Canada);
                    }
                    else if (_sellerID == 0)
                    {
                        _sellerID = -1;
                    }
                }
                catch
                {
                    // A failure here clears the key but keeps whatever ID was reached. The check
                    // below then decides whether parsing continues.
                    sellerName = string.Empty;
                }
                // Both 0 and negative IDs stop the parse here. The outer catch logs the message
                // and returns it, so nothing is recorded for an unidentified seller.
                if (_sellerID <= 0)
                    throw new Exception("Seller could not be identified!");

                // Reads the JSON "priceAmount" field up to the next comma, strips "$" and commas,
                // and parses with the current culture. For example "priceAmount":49.99, gives
                // 49.99. A missing field leaves an empty string, TryParse fails and price becomes
                // -1.
                price = decimal.TryParse(Regex.Match(_parseData,
                    "\"priceAmount\":(?<result>.+?),",
                    RegexOptions.IgnoreCase).Groups["result"].Value.ToString().Replace("$", string.Empty).Replace(",", string.Empty), out price) ? price : decimal.MinusOne;
                // A visible "Add to cart to see price" notice overrides any parsed price with -1,
                // which routes to the cart lookup below.
                if (Regex.IsMatch(_parseData, "(?<result><span>Add to cart to see price\\.<span class=\"tiny\">)", RegexOptions.IgnoreCase))
                {
                    price = decimal.MinusOne;
                }
                // special case where the seller is listed with the item available (and a price)
                // but you must add to cart to see the price for some reason
                if (Regex.IsMatch(_parseData, "(?<result>price not displayed)", RegexOptions.IgnoreCase))
                {
                    price = decimal.MinusOne;
                }
                // Falls back to the "CDN$" offer price span only while price is negative. For
                // example "CDN$ 1,299.99" captures " 1,299.99", loses the comma, and parses to
                // 1299.99 because leading spaces are allowed.
                if (price < 0)
                {
                    price = decimal.TryParse(Regex.Match(_parseData,
                        "<span class=('|\")a-size-large a-color-price olpOfferPrice a-text-bold('|\")>\\s*?CDN\\$(?<result>.+?)\\s*?</span>",
                        RegexOptions.IgnoreCase).Groups["result"].Value.ToString().Replace("$", string.Empty).Replace(",", string.Empty), out price) ? price : decimal.MinusOne;
                }
                // adding to cart section
                if (price <= 0)
                {
                    // The cart is tried only when a cart-only notice is on the page. A zero or
                    // missing price without such a notice goes straight to shipping, leaving
                    // _basket_price at 0.
                    if (Regex.IsMatch(_parseData, "(?<result><span>Add to cart to see price\\.<span class=\"tiny\">)", RegexOptions.IgnoreCase) ||
                       Regex.IsMatch(_parseData, "<div class=\"a-column a-span2 olpPriceColumn\">\\s*Add to cart to see product details", RegexOptions.IgnoreCase))
                    {
                        // Fixed add-to-cart endpoint. Its form fields are all scraped from the
                        // same offer page just below.
                        _atcUrl = "https://www.amazon.ca/gp/item-dispatch/ref=olp_atc_new_2";
                        _sessionID = Regex.Match(_parseData, "<input type=\"hidden\" name=\"session-id\" value=\"(?<result>[^\"]+)\">", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim();
                        // This pattern captures the hidden input's name, not its value. The two
                        // fallbacks instead take the value of an offeringID.1 input, quoted with
                        // single or double quotes.
                        _offeringId = Regex.Match(_parseData, "<input type=\"hidden\" name=\"(?<result>offering-id.+?)\" value=\"1\".*?>", RegexOptions.IgnoreCase).Groups["result"].Value.ToString();
                        if (string.IsNullOrEmpty(_offeringId))
                            _offeringId = Regex.Match(_parseData, "<input type='hidden' name='offeringID.1' value='(?<result>.+?)'>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString();
                        if (string.IsNullOrEmpty(_offeringId))
                            _offeringId = Regex.Match(_parseData, "<input type=\"hidden\" name=\"offeringID.1\" value=\"(?<result>.+?)\">", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString();
                        // The whole metric-asin field name is captured so it can be posted back as
                        // its own field with value 1.
                        _metricAsin = Regex.Match(_parseData, "<input type=\"hidden\" name=\"(?<result>metric-asin.+?)\" value=\"1\".*?>", RegexOptions.IgnoreCase).Groups["result"].Value.ToString();
                        if (string.IsNullOrEmpty(_metricAsin))
                            _metricAsin = Regex.Match(_parseData, "<input type='hidden' name='(?<result>metric-asin.+?)' value='1'>", RegexOptions.IgnoreCase).Groups["result"].Value.ToString();

                        // Builds the form body. For example session "S", field "metric-asin.X" and
                        // offering "O" give
                        // "session-id=S&...&metric-asin.X=1&...&offeringID.1=O&...". Fields that
                        // were not found are posted with empty values.
                        _post_data = String.Format("session-id={0}&qid=&sr=&signInToHUC=0&{1}=1&registryItemID.1=&registryID.1=&itemCount=1&offeringID.1={2}&isAddon=0&submit.addToCart=Add+to+cart", _sessionID, _metricAsin, _offeringId);
                        // Makes up to three POSTs. The loop stops at the first response that does
                        // not report an empty cart, or that asks to confirm the addition. If all
                        // three report an empty cart, the last response is still parsed below.
                        for (int attempts = 0; attempts < 3; attempts++)
                        {
                            _check_cart_page_data1 = WebAccess.GetWebData(_atcUrl, _post_data, CANADA_AMAZON_SELLERID, ref _cartResponse, "POST", string.Empty, ParsePageTypes.AJAX_POST);
                            if (!Regex.IsMatch(_check_cart_page_data1, "your shopping cart is empty", RegexOptions.IgnoreCase) || Regex.IsMatch(_check_cart_page_data1, "Please confirm that you want to add the item\\(s\\) listed below to your cart", RegexOptions.IgnoreCase))
                                break;
                        }
                        // Subtotal fallback chain over the cart page. Each pattern runs only while
                        // no positive value is held, so the first positive parse wins. The last
                        // fallbacks are ParseOutProductData with cart_price and the Item/Price/Qty
                        // table row.
                        if (_basket_price <= 0)
                            _basket_price = SafeCast.GetValue(Regex.Match(_check_cart_page_data1, "<td.+?>Your current subtotal:</td>\n\\s+?<td.+?class=small>\\$(?<result>.+?)</td>", RegexOptions.IgnoreCase).Groups["result"].Value, (decimal)0);
                        if (_basket_price <= 0)
                            _basket_price = SafeCast.GetValue(Regex.Match(_check_cart_page_data1, "<b>Subtotal: <b class=\"price\">\n\\$(?<result>.+?)\n</b></b><br", RegexOptions.IgnoreCase).Groups["result"].Value, (decimal)0);
                        if (_basket_price <= 0)
                            _basket_price = SafeCast.GetValue(Regex.Match(_check_cart_page_data1, "<b>Subtotal: <b class=\"price\">\n\\$(?<result>.+?)</b></b><br", RegexOptions.IgnoreCase).Groups["result"].Value, (decimal)0);
                        if (_basket_price <= 0)
                            _basket_price = SafeCast.GetValue(Regex.Match(_check_cart_page_data1, "Seller's Price:<span class=\"price\"><b>\\$(?<result>.+?)</b>", RegexOptions.IgnoreCase).Groups["result"].Value, (decimal)0);
                        if (_basket_price <= 0)
                            _basket_price = SafeCast.GetValue(Regex.Match(_check_cart_page_data1, ">Your current subtotal:</span></td>\\s*\n\\s*<td class=\"tiny\" align=\"right\" style=\"min-width:\\d{1,3}px width:10%\"><span class=\"numbers\">\\$(?<result>.+?)</span></td>", RegexOptions.IgnoreCase).Groups["result"].Value, (decimal)0);
                        if (_basket_price <= 0)
                            _basket_price = SafeCast.GetValue(Regex.Match(_check_cart_page_data1, "<span class=\"price\"><b>\\$(?<result>.+?)</b></span><br /><span class=\"tiny\">\\-\\s*quantity:\\s*1</span><br />", RegexOptions.IgnoreCase).Groups["result"].Value, (decimal)0);
                        if (_basket_price <= 0)
                            _basket_price = SafeCast.GetValue(ParseOutProductData(_check_cart_page_data1, 2, RegularExpressionTypes.cart_price), (decimal)0);
                        if (_basket_price <= 0)
                        {
                            // Reads the "CDN$" price cell of the first row after the
                            // Item/Price/Qty header, and only when that row's quantity is 1.
                            const string BASKET_PAGE_VALUE = @"<tr>\s*<td class=\""col\"">Item</td>\s*<td class=\""col\"">Price</td>\s*<td class=\""col\"">Qty</td>\s*</tr>\s*<tr>\s*<td><strong><font color=\""#cc6600\""><b>&gt;&nbsp;</b></font>[^<]+</strong></td>\s*<td class=\""price\"">CDN\$ (?<result>[^<]+)</td>\s*<td>1</td>\s*</tr>";
                            _basket_price = SafeCast.GetValue(Regex.Match(_check_cart_page_data1, BASKET_PAGE_VALUE, RegexOptions.IgnoreCase).Groups["result"].Value, (decimal)0);
                        }
                        if (_basket_price <= 0)
                        {
                            // Failing to read the subtotal only sends an alert, built from the
                            // seller ID, plpID, the crawlerID setting (or "UNKNOWN"), the cart
                            // page and the raw page. Parsing then continues with _basket_price at
                            // 0. The SMTP host comes from the SMTPServer setting, with a default.
                            EmailHelper.SendEmail("Crawler Parse Error seller:" + _sellerID.ToString() + " plpID:" + plpID,
                                "Error pulling price from basketPage at Amazon at Crawler.ParseManager.ParseAmazonMarketPlaceRetailers sellerID:" + _sellerID.ToString() + " crawlerID:" + SafeCast.GetValue(System.Configuration.ConfigurationManager.AppSettings["crawlerID"], "UNKNOWN") + " basketData:" + _check_cart_page_data1 + " webdata:" + webData,
                                "crawlerteam@mail.example", "systems@mail.example", SafeCast.GetValue(System.Configuration.ConfigurationManager.AppSettings["SMTPServer"], "smtp.example"));
                        }
                    }
                }

                try
                {
                    // \W consumes the single currency symbol after the plus, so "+ $4.99" yields
                    // "4.99". When the span is absent, decimal.Parse throws on the empty capture
                    // and the catch turns that into -1.
                    shippingValue = decimal.Parse(Regex.Match(_parseData,
                        "<span class=\"price_shipping\">\\+\\s*\\W(?<result>.+?)</span>",
                        RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString());
                }
                catch
                {
                    shippingValue = decimal.MinusOne;
                }

                if (shippingValue < 0)
                {
                    _nextTag = string.Empty;
                    try
                    {
                        _nextTag = Regex.Match(_parseData, "this item ships for <b>(?<result>FREE) with Super Saver Shipping</b>",
                            RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
                    }
                    catch
                    {
                        shippingValue = decimal.MinusOne;
                    }
                    // The captured word keeps the page's casing, so the lowercase comparison
                    // accepts any casing of FREE. No match gives "" and leaves -1.
                    if (_nextTag.ToLower() == "free") shippingValue = 0;
                }
                if (shippingValue < 0)
                {
                    _nextTag = string.Empty;
                    try
                    {
                        _nextTag = Regex.Match(_parseData, "this item <b>Delivered (?<result>FREE) in CA</b>",
                            RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString();
                    }
                    catch
                    {
                        shippingValue = decimal.MinusOne;
                    }
                    if (_nextTag.ToLower() == "free") shippingValue = 0;
                }
                if (shippingValue < 0)
                {
                    _nextTag = string.Empty;
                    // Only the first a-color-secondary span on the page is examined. It counts as
                    // free only when its text, after trimming, lowercasing and dropping an
                    // optional <b>, is exactly "free shipping".
                    if (Regex.Match(_parseData, "<span class=('|\")a-color-secondary('|\")>\\s*(<b>)?(?<result>.+?)(</b>)?</span>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString().Trim().ToLower().Equals("free shipping"))
                    {
                        shippingValue = 0;
                    }
                }
                if (shippingValue < 0)
                {
                    try
                    {
                        // Convert.ToDecimal throws FormatException on an empty capture, which is
                        // caught as -1. It parses with the current culture, so "12.50" reads as
                        // 12.50 where "." is the decimal separator.
                        shippingValue = Convert.ToDecimal(Regex.Match(_parseData, "<span class=\"olpShippingPrice\">CDN\\$\\s*(?<result>[0-9\\.,]+?)</span>", RegexOptions.IgnoreCase).Groups["result"].Value.ToString().Trim());
                    }
                    catch
                    {
                        shippingValue = decimal.MinusOne;
                    }
                }
                if (shippingValue < 0)
                {
                    // This last shipping check is case-sensitive, unlike the others. It needs a
                    // span right after the closing link. If nothing matched, shippingValue goes on
                    // as -1.
                    if (Regex.IsMatch(_parseData, "FREE delivery</a>\\s*<span class="))
                    {
                        shippingValue = 0;
                    }
                }
                try
                {
                    // The condition comes first from the JSON "buyingOptionType" field, else from
                    // the olpCondition span, heading or div, with newlines removed. Those later
                    // patterns are case-sensitive and accept only letters, digits, spaces and
                    // hyphens, so "Used - Like New" matches.
                    buyingOptionType = Regex.Match(_parseData,
                        "\"buyingOptionType\":\"(?<result>.+?)\"",
                        RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();
                }
                catch
                {
                    buyingOptionType = string.Empty;
                }
                if (string.IsNullOrEmpty(buyingOptionType))
                {
                    buyingOptionType = Regex.Match(_parseData,
                        "<span class='a-size-medium olpCondition a-text-bold'>\\s*?(?<result>[0-9a-zA-Z\\s-]+?)\\s*?</span>"
                        ).Groups["result"].Value.ToString().Trim().Replace("\n", string.Empty);
                }
                if (string.IsNullOrWhiteSpace(buyingOptionType))
                {
                    buyingOptionType = Regex.Match(_parseData,
                        "<h3 class=('|\")a-spacing-small olpCondition('|\")>\\s*?(?<result>[0-9a-zA-Z\\s-]+?)\\s*?</h3>"
                        ).Groups["result"].Value.ToString().Trim().Replace("\n", string.Empty);
                }
                if (string.IsNullOrWhiteSpace(buyingOptionType))
                {
                    buyingOptionType = Regex.Match(_parseData,
                        "<div class=\"a-section a-spacing-small\">\\s*<span class=\"a-size-medium olpCondition a-text-bold\">(?<result>[^<]+)</span>\\s*</div>"
                        ).Groups["result"].Value.ToString().Trim().Replace("\n", string.Empty);
                }
                // Availability works in two stages. The first six patterns stop at the first
                // successful match. The string fallbacks then run only if the captured text is
                // empty after trimming, so a match whose group is blank still falls through.
                Match availabilityMatch = Regex.Match(_parseData, "<div><div><div class=\"a-row\"><span class=\"a-color-[^\"]+\">(?<result>.+?)</span></div></div>",
                    RegexOptions.IgnoreCase | RegexOptions.Singleline);
                if (!availabilityMatch.Success)
                    availabilityMatch = Regex.Match(_parseData, "<div class=\"availability\">\\s+(?<result>Temporarily out of stock).+?<br /><br />\\s+(Expedited shipping available.)?\\s+<br /><a href=\"/Shipping-Rates-Returns", RegexOptions.IgnoreCase);
                if (!availabilityMatch.Success)
                    availabilityMatch = Regex.Match(_parseData, "<div class=\"availability\">\\s+(?<result>.+?)\\s+(Expedited shipping available.)?\\s+<br /><a href=\"/Shipping-Rates-Returns", RegexOptions.IgnoreCase);
                if (!availabilityMatch.Success)
                    availabilityMatch = Regex.Match(_parseData, "<div class=\"availability\">\\s+?(?<result>.+?)\\s+?\\n+?\\s+?<span id=\"", RegexOptions.IgnoreCase);
                // Captures the message without its trailing period, so "In Stock." gives "In
                // Stock".
                if (!availabilityMatch.Success)
                    availabilityMatch = Regex.Match(_parseData, "<div id=\"availability\" class=\"[^\"]+\">\\s*<span class=\"[^\"]+\">\\s*(?<result>.+?)\\.\\s*</span>", RegexOptions.IgnoreCase);
                if (!availabilityMatch.Success)
                    availabilityMatch = Regex.Match(_parseData, "<div class=\"availability\">\\s+(?<result>.+?)\\s+?\\n+?\\s+?(Expedited shipping available.)?\\s+<br><a href=\"", RegexOptions.IgnoreCase);
                // Only the count is captured: "Only 3 left in stock." yields availability "3".
                if (!availabilityMatch.Success)
                    availabilityMatch = Regex.Match(_parseData, "<div id=\"availability\".+?<span class=\"a-size-medium a-color-success\">\\s*Only (?<result>.+?) left in stock.\\s*</span>", RegexOptions.IgnoreCase);
                availability = availabilityMatch.Groups["result"].Value.Trim();
                if (string.IsNullOrEmpty(availability))
                {
                    // Same as the first pattern, but also accepts a following "<div class" in
                    // place of the second closing div.
                    availability = Regex.Match(_parseData, "<div><div><div class=\"a-row\"><span class=\"a-color-[^\"]+\">(?<result>.+?)</span></div>(<div class|</div>)",
                RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim();
                }
                if (string.IsNullOrEmpty(availability))
                {
                    availability = Regex.Match(_parseData, "<ul class=\"a-vertical olpFastTrack\">\\s*<li><span class=\"a-list-item\">\\s*<span id=\"[^\"]+\">(?<result>[^<]+)<span\\s*id=\"shippingMessage_ftinfo",
                        RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim();
                }
                if (string.IsNullOrEmpty(availability))
                {
                    availability = Regex.Match(_parseData,
                            "<div class=\"olpAvailability\">\\s*?(?<result>.+?)\\s*?<span id=",
                            RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString().Trim();
                }
                if (string.IsNullOrEmpty(availability))
                {
                    // Because the result group is lazy, a trailing "Ships from..." or "Expedited
                    // shipping..." before the <br> is absorbed by the optional group. For example
                    // "In Stock. Ships from Canada.<br>" gives "In Stock.".
                    availability = Regex.Match(_parseData,
                            "<div class=\"olpAvailability\">\\s*?(?<result>.+?)\\s*?(Ships from.+?|Expedited shipping.+?)?<br>",
                            RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString().Trim();
                }
                if (string.IsNullOrEmpty(availability))
                {
                    availability = Regex.Match(_parseData,
                            "<div class=\"olpAvailability\">\\s*?(?<result>.+?)\\s*?<br>",
                            RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString().Trim();
                }
                if (string.IsNullOrEmpty(availability))
                {
                    availability = Regex.Match(_parseData,
                            "<p class=('|\")a-spacing-mini\\s*(olpAvailability)?('|\")>\\s*?<ul class=\"a-vertical\">\\s*?<li><span class=\"a-list-item\">\\s*?(?<result>.+?)\\s*?(</span></li>|<span id=\"ftm)",
                            RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString().Trim();
                }
                if (string.IsNullOrEmpty(availability))
                {
                    availability = Regex.Match(_parseData,
                            "<p class=('|\")a-spacing-mini\\s*(olpAvailability)?('|\")>\\s*?(?<result>.+?)\\s*?(Ships from.+?|Expedited shipping.+?)?<br>",
                            RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString().Trim();
                }
                if (string.IsNullOrEmpty(availability))
                {
                    availability = Regex.Match(_parseData,
                            "<p class=('|\")a-spacing-mini\\s*(olpAvailability)?('|\")>\\s*?<ul class=\"a-vertical\">\\s*?<li><span class=\"a-list-item\">\\s*?(?<result>.+?)\\s*?</span></li>",
                            RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString().Trim();
                }
                if (string.IsNullOrEmpty(availability))
                {
                    availability = Regex.Match(_parseData,
                            "<li class=\"olpFastTrack\"><span class=\"a-list-item\">(?<result>.+?)</span></li>",
                            RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString().Trim();
                }
                if (string.IsNullOrEmpty(availability))
                {
                    availability = Regex.Match(_parseData,
                            "span class=\"a-color-[^\"]+\">(?<result>.+?)</span></div></div><span",
                            RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString().Trim();
                }
                // Rebate patterns depend on the resolved seller. BESTBUY_SELLERID and
                // CANADA_AMAZON_SELLERID each have their own fallbacks, every other seller uses
                // one generic pattern, and every failure leaves 0.
                if (_sellerID == BESTBUY_SELLERID)
                {

                    const string BestBuyRegExMailInRebate =
                        "<b>Mail-In Rebate:.{0,1}</b>.{0,1}See our <a .+?>special offer and get <{0,1}.*?>{0,1}\\$(?<result>.+?)</.*?>\\s{0,1}back</a> when you buy this product from Amazon\\.com</li";
                    try
                    {
                        // decimal.Parse throws on the empty capture when the text is missing. The
                        // catch sets 0, so the next pattern is tried.
                        _mailInRebateValue =
                            decimal.Parse(
                                Regex.Match(_parseData, BestBuyRegExMailInRebate, RegexOptions.IgnoreCase).Groups["result"]
                                    .Value.ToString());
                    }
                    catch
                    {
                        _mailInRebateValue = 0;
                    }
                    if (_mailInRebateValue == 0)
                    {
                        const string RegExMailInRebate2 =
                            "<b>J&R Music and Computer World Rebates:</b> \\$(?<result>.+?)manufacturer's mail-in rebate available";
                        try
                        {
                            // The 2B pattern below is tried only when parsing this one throws, not
                            // when it parses to 0.
                            _mailInRebateValue =
                                decimal.Parse(
                                    Regex.Match(_parseData, RegExMailInRebate2, RegexOptions.IgnoreCase)
                                        .Groups["result"].Value.ToString());
                        }
                        catch
                        {
                            try
                            {
                                const string RegExMailInRebate2B =
                                    "<b>J&R Music and Computer World Rebates:</b> \\$(?<result>.+?)J&R Exclusive Rebate";
                                _mailInRebateValue =
                                    decimal.Parse(
                                        Regex.Match(_parseData, RegExMailInRebate2B, RegexOptions.IgnoreCase)
                                            .Groups["result"].Value.ToString());
                            }
                            catch
                            {
                                _mailInRebateValue = 0;
                            }
                        }
                    }
                }
                else if (_sellerID == CANADA_AMAZON_SELLERID)
                {
                    const string AmazonCARegExMailIn =
                        "<b>Mail-In Rebate:.{0,1}</b>.{0,1}See our <a .+?>special offer and get <{0,1}.*?>{0,1}\\$(?<result>.+?)</.*?>\\s{0,1}back</a> when you buy this product from Amazon\\.ca</li";
                    try
                    {
                        _mailInRebateValue =
                            decimal.Parse(
                                Regex.Match(_parseData, AmazonCARegExMailIn, RegexOptions.IgnoreCase).Groups["result"]
                                    .Value.ToString());
                    }
                    catch
                    {
                        _mailInRebateValue = 0;
                    }
                    // The second pattern runs when the first gave 0 or a negative value.
                    if (_mailInRebateValue <= 0)
                    {
                        const string RegExMailInRebate =
                            "Mail-In Rebate: See our <a href=\".+?\">special offer and get <span class=\"price\">\\$(?<result>.+?)</span> back</a> when you buy this product from Amazon.ca";
                        try
                        {
                            _mailInRebateValue =
                                decimal.Parse(
                                    Regex.Match(_parseData, RegExMailInRebate, RegexOptions.IgnoreCase)
                                        .Groups["result"].Value.ToString());
                        }
                        catch
                        {
                            _mailInRebateValue = 0;
                        }
                    }
                }
                else
                {
                    const string RegExMailInRebate3 =
                        "Rebates:</b> \\$(?<result>.+?) rebate";
                    try
                    {
                        // For example "Rebates:</b> $25.00 rebate" yields 25.00.
                        _mailInRebateValue =
                            decimal.Parse(
                                Regex.Match(_parseData, RegExMailInRebate3, RegexOptions.IgnoreCase)
                                    .Groups["result"].Value.ToString());
                    }
                    catch
                    {
                        _mailInRebateValue = 0;
                    }
                }
                // Reached only when the seller was identified and no step threw. It passes
                // _parsedContent by reference, along with the page price (-1 when hidden or
                // missing), the cart subtotal (0 unless the cart step read one), availability,
                // shipping (-1 when unknown), condition, no ship-from location, rebate, offering
                // price and seller ID.
                HandleAddParsedContent(ref _parsedContent, price, _basket_price, availability, shippingValue,
                    buyingOptionType, string.Empty, _mailInRebateValue, _offeringPrice, _sellerID);
                #endregion
            }
            catch (Exception ex)
            {
                // Logs with plpID and whatever seller ID was reached, which stays 0 or negative
                // when the seller could not be identified. Exceptions from the try block do not
                // propagate past this point.
                LogController.LogFileLog($"Error while parsing data for plpID:{plpID} sellerID:{_sellerID}", ex.ToString(), MessageType.EXCEPTION);
                errorDescription = ex.Message + " " + ex.StackTrace;
            }
        }
    }
}
