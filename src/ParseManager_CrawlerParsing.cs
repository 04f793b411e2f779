/*
 * Pulls per-seller offers out of raw page text from several storefronts using regular expressions,
 * and reads one store's local stock status. Each marketplace method splits the page into one text
 * block per seller, reads the price, shipping, stock and rebate values from that block, and passes
 * them to HandleAddMarketplaceParsedContent. Most methods write into the shared _parsedContent
 * field, but the Yahoo parser writes into the ParsedContent passed by ref. Each seller block is
 * parsed inside its own try/catch, so a bad block is logged and skipped while the others still go
 * through. Failures outside the per-seller loop come back through errorDescription as the message
 * plus the stack trace. Missing prices and shipping are usually recorded as -1, and a field that
 * was found but is free is recorded as 0.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Configuration;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using AngleSharp.Dom;
using WeldeMex.InternetDataAccess;
using WeldeMex.WelleRix.Lib;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Log;
using WeldeMex.PSCommonLib.PSWS;
using WeldeMex.PSCommonLib.Types;
using CountryTypes = WeldeMex.PSCommonLib.PSWS.CountryTypes;

namespace WeldeMex.WelleRix
{
    public partial class ParseManager
    {
        /// <summary>
        /// Builds a SellerLocation entirely from the regexes configured for sellerDetails.SellerID
        /// and evaluated by _webHelper, taking the first value each one yields. The store ID comes
        /// from the StoreID pattern, or else it is composed from two separate parts. The
        /// availability text is stored exactly as found. errorDescription is cleared and never set,
        /// so the caller gets no failure text from this method.
        /// </summary>
        public SellerLocation ParseShopOneLocalStock(string webData, SellerLocalStockDetails sellerDetails,
            out string errorDescription)
        {
            errorDescription = string.Empty;
            var location = new SellerLocation();

            var storeID = string.Empty;
            var stockStatus = string.Empty;

            storeID = _webHelper.EvaluateSellerLocalStockRegExGetFirstValue(sellerDetails.SellerID,
                LocalStockRegExTypes.StoreID, webData);

            // The two-part fallback runs only when the direct StoreID pattern produced nothing
            // usable, so a page matching both forms keeps the direct value.
            if (string.IsNullOrWhiteSpace(storeID))
            {
                var quality =
                    _webHelper.EvaluateSellerLocalStockRegExGetFirstValue(sellerDetails.SellerID,
                        LocalStockRegExTypes.StoreQualityAndMedia, webData);
                var media =
                    _webHelper.EvaluateSellerLocalStockRegExGetFirstValue(sellerDetails.SellerID,
                        LocalStockRegExTypes.StoreQualityAndMediaPart2, webData);
                // Both parts must be present; if either is blank, storeID keeps the blank value
                // from the first lookup rather than a half-built ID.
                if (!string.IsNullOrWhiteSpace(quality) && !string.IsNullOrWhiteSpace(media))
                {
                    storeID = StringHelper.NormalizeStoreID(quality, media);
                }
            }

            // Availability is read whether or not a store ID was found, so a location can carry a
            // stock description with an empty StoreID.
            stockStatus = _webHelper.EvaluateSellerLocalStockRegExGetFirstValue(sellerDetails.SellerID,
                LocalStockRegExTypes.StoreAvailability, webData);

            location.StoreID = storeID;
            location.StoreStockDescription = stockStatus;
            return location;
        }

        /// <summary>
        /// Finds every JSON-like object literal keyed "ps-mp" plus digits, HTML-decodes it, and
        /// reads the seller name, seller ID, condition, price, shipping and stock from it. A seller
        /// already recorded in _parsedContent.Misc is skipped. MPRCache is not consulted. The
        /// exchange rate, handling and marketplace type are passed on as the fixed values set
        /// below.
        /// </summary>
        public void ParseRakutenUSMarketplaceRetailers(string webData, out string errorDescription,
            ConcurrentDictionary<string, MarketPlaceSeller> MPRCache, int plpID)
        {
            errorDescription = string.Empty;

            var parsedMarketPlaceSellerName = string.Empty;
            var parsedMarketPlaceSellerId = string.Empty;
            var webContent = string.Empty;

            string condition = string.Empty;
            decimal price = 0.0m;

            var stock = string.Empty;
            // decimal.TryParse writes 0 into its out argument when it fails, so a block without a
            // parsable shippingCost sets it back to -1 before it is passed on.
            decimal shippingCost = -1.0m;
            var marketPlaceType = string.Empty;

            // exchangeRate and handling are never reassigned, so every seller from this page gets
            // -1 in those positions.
            decimal exchangeRate = -1.0m;

            decimal handling = -1.0m;

            try
            {
                // The body class [^\}]+ stops the match at the first closing brace, so only an
                // object with no nested braces is captured in full.
                var matches = Regex.Matches(webData, "\"ps-mp\\d+\":\\s*\\{[^\\}]+\\}",
                    RegexOptions.Singleline | RegexOptions.IgnoreCase);
                foreach (Match match in matches)
                {
                    #region store level parsing

                    try
                    {
                        // Decoding turns entity-encoded quotes into literal ones, which the
                        // "field":"value" patterns below depend on.
                        webContent = HttpUtility.HtmlDecode(match.Value);

                        var soldBySKU = string.Empty;
                        // A failed Regex.Match gives an empty group Value rather than null, so a
                        // missing field yields an empty name or ID and no exception.
                        parsedMarketPlaceSellerName = Regex.Match(webContent, "\"sellerName\":\\s*\"(?<result>[^\"]+)\"",
                            RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value;
                        parsedMarketPlaceSellerId = Regex.Match(webContent, "\"sellerId\":\\s*\"(?<result>[^\"]+)\"",
                            RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value;
                        // Duplicate guard: for seller name "Acme" and ID "42", any Misc entry
                        // containing ":42|Acme^" means this seller was already added, whether from
                        // an earlier block or an earlier call on the same _parsedContent.
                        if (
                            !_parsedContent.Misc.Any(
                                x =>
                                    x.Contains(string.Format(":{0}|{1}^", parsedMarketPlaceSellerId,
                                        parsedMarketPlaceSellerName)))
                        )
                        {
                            condition = Regex.Match(webContent, "\"condition\":\\s*\"(?<result>[^\"]+)\"",
                                RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value;
                            // The value must start with a literal "$" inside the quotes, e.g.
                            // "price": "$19.99" yields 19.99; other forms leave price at 0 because
                            // TryParse fails.
                            decimal.TryParse(Regex.Match(webContent, "\"price\":\\s*\"\\$(?<result>[^\"]+)\"",
                                    RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value,
                                out price);
                            // The shipping value is taken without stripping "$", so only a bare
                            // number such as "4.99" parses; anything else becomes -1.
                            if (!decimal.TryParse(Regex.Match(webContent, "\"shippingCost\":\\s*\"(?<result>([^\"]+))\"",
                                    RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value,
                                out shippingCost))
                                shippingCost = -1.0m;
                            stock = Regex.Match(webContent, "\"stock\":\\s*\"(?<result>[^\"]+)\"",
                                RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value;
                            // Whitespace-only stock text is normalised to an empty string before
                            // it is stored.
                            if (string.IsNullOrWhiteSpace(stock))
                                stock = string.Empty;

                            HandleAddMarketplaceParsedContent(ref _parsedContent, price, exchangeRate, stock,
                                shippingCost,
                                condition,
                                marketPlaceType, handling, -1, -1, parsedMarketPlaceSellerId, parsedMarketPlaceSellerName,
                                soldBySKU, string.Empty, string.Empty);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Per-block failures are logged to the file log and the loop moves on to
                        // the next object, so one malformed seller does not drop the rest.
                        LogController.LogFileLog(
                            string.Format("Error while parsing data for plpID:{0} Newegg MP:{1}", plpID,
                                parsedMarketPlaceSellerName),
                            ex.ToString(), MessageType.ERROR);
                    }

                    #endregion store level parsing
                }
            }
            catch (Exception ex)
            {
                // Only failures outside the per-block try reach here, for example in the Matches
                // scan itself.
                errorDescription = string.Format("{0} {1}", ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// Splits the page into blocks enclosed by the SELVERIA START/END MP SELLER HTML comments
        /// and reads the store name, price, MAP flag and shipping from each block. Unlike the other
        /// marketplace parsers, results go into the parsedContent argument rather than
        /// _parsedContent, and the store name is used as both seller ID and seller name.
        /// </summary>
        public void ParseYahooMarketplaceSellers(string webData, out string errorDescription,
            ConcurrentDictionary<string, MarketPlaceSeller> yahooRetailerCache, int productId, ref ParsedContent parsedContent)
        {
            errorDescription = string.Empty;
            var matchColl = new ArrayList();
            try
            {
                // The lazy .+? together with Singleline makes each START/END pair yield its own
                // block instead of one match that spans from the first START to the last END.
                var selveriaSellerRegex = new Regex("<!-- SELVERIA START MP SELLER.+?SELVERIA END MP SELLER -->", RegexOptions.Singleline | RegexOptions.IgnoreCase);

                foreach (Match match in selveriaSellerRegex.Matches(webData))
                {
                    matchColl.Add(match.Value);
                }


                var sellerID = 0;
                var parsedMarketPlaceSellerName = string.Empty;
                var currentMarketPlaceSellerId = string.Empty;

                if (matchColl.Count > 0)
                {
                    foreach (var item in matchColl)
                    {
                        try
                        {
                            // Every per-seller value is reset at the top of the iteration so
                            // nothing carries over from the previous block.
                            decimal price = 0.0m;
                            decimal priceAfterRebate = 0.0m;
                            sellerID = 0;
                            var stockStatus = string.Empty;
                            decimal priceBeforeRebate = 0.0m;
                            decimal handlingCharges = 0.0m;
                            string comments = string.Empty;
                            decimal instantRebate = 0.0m;
                            string condition;
                            bool isMAPViolation = false;
                            parsedMarketPlaceSellerName = string.Empty;
                            currentMarketPlaceSellerId = string.Empty;

                            string currentMarketplaceSKU = string.Empty;


                            var webPageContent = item.ToString().Trim();
                            try
                            {
                                // The name is the text between "Go to " and the next "SELVERIA"
                                // marker, trimmed; if nothing matches, both the ID and the name
                                // become empty strings.
                                var storeNameRegexMatch =
                                        Regex.Match(webPageContent, @"Go to (?<result>.+?)SELVERIA",
                                            RegexOptions.Singleline | RegexOptions.IgnoreCase);
                                var storeNameMatch = storeNameRegexMatch.Groups["result"].Value.Trim();

                                currentMarketPlaceSellerId = storeNameMatch;
                                
                                parsedMarketPlaceSellerName = storeNameMatch;

                            }
                            catch
                            {
                            }

                            // A block without a store name ends through the per-block catch, which
                            // logs it.
                            if (currentMarketPlaceSellerId == string.Empty)
                            {
                                throw new Exception("Seller could not be identified!");
                            }

                            // A "map-details" object whose violation flag is true means the
                            // listing hides its price, so the price is read from the promo and
                            // regular price fields instead of the visible link text.
                            if (
                                Regex.IsMatch(webPageContent, "\"map-details\":\\{\"violation\":true,",
                                    RegexOptions.Singleline | RegexOptions.IgnoreCase))
                            {
                                isMAPViolation = true;
                            }

                            if (isMAPViolation)
                            {
                                // Strips "$" and "," before parsing, so "promo-price":"$49.99",
                                // yields 49.99; any text that fails to parse sets priceAfterRebate
                                // to -1.
                                if (!decimal.TryParse(
                                    Regex.Match(webPageContent, "\"promo-price\":(\")?(?<result>.+?)(\")?,",
                                        RegexOptions.IgnoreCase)
                                        .Groups["result"].Value.Replace("$", string.Empty)
                                        .Replace(",", string.Empty), out priceAfterRebate))
                                {
                                    priceAfterRebate = -1;
                                }

                                if (priceAfterRebate < 0 &&
                                    !decimal.TryParse(
                                        Regex.Match(webPageContent, "\"regular-price\":(\")?(?<result>.+?)(\")?,",
                                            RegexOptions.IgnoreCase).Groups["result"].Value.Replace("$", string.Empty)
                                            .Replace(",", string.Empty), out priceAfterRebate))
                                {
                                    price = -1;
                                }
                            }
                            else
                            {
                                // The visible price is the text after "$" inside the <strong> of
                                // the price link, read up to the next "<"; -1 marks that no price
                                // was found.
                                if (!decimal.TryParse(Regex.Match(webPageContent, 
                                        "class=\"price\" target=\"_blank\" upstrackindex=\"[^\"]+\"><strong>\\$(?<m>[^<]+)",
                                    RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["m"].Value.Trim(), out price))
                                {
                                    price = -1;
                                }
                            }


                            // Stock is recorded as "In stock" for any block that got this far,
                            // because an unidentified seller has already left through the catch.
                            if (sellerID != -1)
                            {
                                stockStatus = "In stock";
                            }


                            // Shipping has to appear as digits, a dot and digits (5.99 matches, 5
                            // does not). When it is found with a parsed price, it is subtracted
                            // from the price: 24.99 with 5.99 shipping is stored as 19.00, so the
                            // price excludes shipping. When it is missing, handlingCharges is -1 and
                            // the price is left as read.
                            if (!decimal.TryParse(Regex.Match(webPageContent, "\"shippingPrice\":(?<m>\\d+\\.\\d+)",
                                RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["m"].Value, out handlingCharges))
                            {
                                handlingCharges = -1;
                            }
                            else if (price >= 0)
                            {
                                price = price - handlingCharges;
                            }

                            // These blocks carry no condition field, so every offer is recorded as
                            // "New".
                            condition = "New";

                            // The arguments are positional; comments, priceBeforeRebate and
                            // instantRebate fill the slots after condition, and the two trailing
                            // strings are always empty.
                            HandleAddMarketplaceParsedContent(ref parsedContent, price, priceAfterRebate, stockStatus,
                                handlingCharges,
                                condition,
                                comments, priceBeforeRebate, instantRebate, -1, currentMarketPlaceSellerId,
                                parsedMarketPlaceSellerName, currentMarketplaceSKU, string.Empty, string.Empty);
                        }
                        catch (Exception ex)
                        {
                            // The logged sellerID text is actually the parsed store name, which is
                            // the only seller identity this method has.
                            LogController.LogFileLog(
                                string.Format("Error while parsing data for productID:{0} sellerID:{1}", productId,
                                    parsedMarketPlaceSellerName), ex.ToString(), MessageType.ERROR);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached only when something outside the per-block try throws, e.g. while
                // building or running the block regex.
                errorDescription = ex.Message + " " + ex.StackTrace;
            }
        }

        /// <summary>
        /// Handles a German storefront. A page carrying the "no data for that sku" notice records
        /// placeholder price and stock entries and returns. Otherwise the method collects each
        /// "Anbieter des Artikels" merchant link and, for each one, reads the store name, SKU, euro
        /// price, shipping, stock and rebate. It resolves the seller through
        /// IdentifyBuyMarketplaceSellerID and adds the result to _parsedContent. When no price can
        /// be found behind a hidden-price notice, an e-mail is sent instead.
        /// </summary>
        public void ParseBuyDEMarketplaceRetailers(string webData, out string errorDescription,
            ConcurrentDictionary<string, MarketPlaceSeller> MPRCache, int plpID)
        {
            errorDescription = string.Empty;

            var marketPlaceType = string.Empty;
            var webContent = string.Empty;

            var matchColl = new ArrayList();
            try
            {
                if (Regex.IsMatch(webData,
                    "<span class=\"pr-font-size-16\"><br />Sorry, there is no data for that sku.</span>",
                    RegexOptions.IgnoreCase))
                {
                    // The placeholder entries are added straight to _parsedContent, and the early
                    // return skips all seller parsing, so a no-data page yields only these two
                    // values.
                    _parsedContent.AddParsedContent("1^0", ParseDefinitionFieldTypes.AMPRICE);
                    _parsedContent.AddParsedContent("1^Currently Unavailable", ParseDefinitionFieldTypes.AMSTOCK);
                    return;
                }

                marketPlaceType = "~morebuyingchoices~";
                var mpIndex = webData.IndexOf(marketPlaceType);
                var newProductLink = string.Empty;

                string stockStatus;
                // Eid for Current Marketplace
                int sellerId = 0;
                decimal buyPrice;
                decimal priceAfterRebate = -1.0m;
                decimal basketPrice;
                decimal listPrice;
                decimal buyPriceRebate;
                string itemCondition;
                decimal handlingCharges;
                var stockDates = string.Empty;

                decimal rebateAmount;
                string manufacturerRebate;

                var currentMarketplaceSKU = string.Empty;

                // Singleline lets the lazy merchant-name capture span line breaks inside the link;
                // each match adds one iteration of the loop below.
                var matches = Regex.Matches(webData,
                    "<div id=\"product_merchant\"><b>Anbieter des Artikels: <a href=\"javascript:void\\(0\\);\" id=\"openMerchantInner\" onclick=\"scrollTo\\('tabnavitem'\\);\">(?<result>.+?)</a></b></div>",
                    RegexOptions.Singleline | RegexOptions.IgnoreCase);
                matchColl.Clear();
                foreach (Match match in matches)
                {
                    matchColl.Add(match.Groups["result"].Value);
                }

                if (matchColl.Count > 0)
                {
                    for (var i = 0; i < matchColl.Count; i++)
                    {
                        #region store level parsing

                        try
                        {
                            // All per-seller values are reset at the start of each iteration;
                            // handlingCharges starts at -1, meaning unknown until a shipping
                            // pattern succeeds.
                            buyPrice = 0.0m;
                            basketPrice = 0.0m;

                            listPrice = 0.0m;
                            buyPriceRebate = 0.0m;
                            sellerId = 0;

                            itemCondition = string.Empty;
                            newProductLink = string.Empty;
                            handlingCharges = -1.0m;
                            stockStatus = string.Empty;
                            stockDates = string.Empty;
                            rebateAmount = 0.0m;
                            manufacturerRebate = string.Empty;


                            webContent = matchColl[i].ToString().Trim();
                            // webPageContent is the whole page, not the matched merchant block, so
                            // every field below is searched for across the entire document and the
                            // first hit on the page is used.
                            var webPageContent = webData;
                            

                            var storeName = string.Empty;
                            try
                            {
                                var storeNameRegex = new Regex("<div id=\"product_merchant\"><b>Anbieter des Artikels: <a href=\"javascript:void\\(0\\);\" id=\"openMerchantInner\" onclick=\"scrollTo\\('tabnavitem'\\);\">(?<result>.+?)</a></b></div>", RegexOptions.IgnoreCase);
                                storeName = storeNameRegex.Match(webPageContent).Groups["result"].ToString().Trim();
 
                                // A captured name that contains "</" means the lazy capture ran on
                                // into other markup, so it is dropped and the fallback pattern
                                // gets a chance.
                                if (Regex.IsMatch(storeName, "</", RegexOptions.IgnoreCase))
                                {
                                    storeName = string.Empty;
                                }

                                if (string.IsNullOrEmpty(storeName))
                                {
                                    // Fallback for listing markup where the seller name sits in an
                                    // anchor whose id ends in _anchorMPListingLink.
                                    storeName =
                                                Regex.Match(webPageContent, "<div><b>Seller: </b><a.+?id=\"rptBoxListings_ctl\\d+?_anchorMPListingLink\".+?\">(?<storeName>.+?)</a>.+?</div>",
                                                RegexOptions.IgnoreCase).Groups["storeName"].Value.Trim();
                                }

                                // The store name is escaped and placed into the pattern, so
                                // "Shop[12345]" yields SKU "12345". Any exception here is turned
                                // into an empty SKU by the catch below.
                                currentMarketplaceSKU = Regex.Match(webPageContent, string.Format("{0}\\[(?<result>.+?)\\]", Regex.Escape(storeName)),
                                       RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value.ToString();

                                // When no name was found but a fixed "[42616]" token is present,
                                // the seller ID and display name are set directly instead of being
                                // looked up.
                                if (string.IsNullOrEmpty(storeName) &&
                                    Regex.IsMatch(webPageContent, "Buy.com\\[42616\\]",
                                        RegexOptions.IgnoreCase))
                                {
                                    sellerId = 679660;
                                    storeName = "Buy.com (DE)";
                                }

                                // The cache lookup needs both a SKU and a name; otherwise sellerId
                                // stays at 0 or at the fixed value set just above.
                                if (currentMarketplaceSKU != string.Empty && storeName != string.Empty)
                                {
                                    sellerId = IdentifyBuyMarketplaceSellerID(currentMarketplaceSKU, storeName, MPRCache,
                                        CountryTypes.Germany);
                                }
                            }
                            catch
                            {
                                currentMarketplaceSKU = string.Empty;
                            }
                            // Takes the amount written before "&euro;" in the product_price
                            // paragraph and converts it with CurrencyHelper, so buyPrice is stored
                            // as a converted value, not the raw euro figure.
                            buyPrice =
                                CurrencyHelper.ConvertEuroToDollar(
                                    Regex.Match(webPageContent, "<p class=\"product_price\" itemprop=\"price\">(?<result>.+?)\\s*&euro;</p>",
                                        RegexOptions.IgnoreCase)
                                        .Groups["result"].Value);
                            // An "Add to cart to see price" notice forces buyPrice to 0 so that
                            // the alternate patterns below run even if a euro price was matched.
                            if (Regex.IsMatch(webPageContent, "(?<result><span>Add to cart to see price\\.<span class=\"tiny\">)",
                                            RegexOptions.IgnoreCase))
                            {
                                buyPrice = 0.0m;
                            }

                            // basketPrice is reset to 0 and never reassigned, so this branch runs
                            // whenever buyPrice is zero or negative.
                            if (buyPrice <= 0 && basketPrice <= 0)
                            {
                                #region alternate parsing patterns

                                // The alternate patterns are tried only when the page shows one of
                                // the hidden-price phrases; otherwise listPrice stays 0.
                                if (Regex.IsMatch(webPageContent, "(?<result><span>Add to cart to see price\\.<span class=\"tiny\">)",
                                        RegexOptions.IgnoreCase) ||
                                    Regex.IsMatch(webPageContent, "(?<result>Click for Price)", RegexOptions.IgnoreCase) ||
                                    Regex.IsMatch(webPageContent, "(?<result>see final checkout for Price)",
                                        RegexOptions.IgnoreCase) ||
                                    Regex.IsMatch(webPageContent, "(?<result>click here for price)",
                                        RegexOptions.IgnoreCase))
                                {
                                    // listPrice was reset to 0, so the first pattern always runs
                                    // in this branch. decimal.Parse throws on an empty group, and
                                    // the catch turns that into -1, which lets the next pattern be
                                    // tried.
                                    if (listPrice <= 0)
                                    {
                                        try
                                        {
                                            listPrice = decimal.Parse(Regex.Match(webPageContent, "<b>Price: </b></span></td>\\s*\n\\s*<td style=\"text-align: right;\"><span id=\"rptBoxListings_ctl\\d+_spanTLTSMPBoxPrice\" style=\"font-size:11px; font-weight:bold; color:#cc0000;\">\\$(?<result>.+?)</span></td>",
                                                RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString());
                                        }
                                        catch
                                        {
                                            listPrice = -1;
                                        }
                                        try
                                        {
                                            // Shipping is read from the same listing box as the
                                            // first price pattern, and -1 is kept when that span
                                            // is missing.
                                            handlingCharges =
                                                decimal.Parse(Regex.Match(webPageContent, "Shipping</a>:&nbsp;</td>\\s*\n\\s*<td style=\"text-align: right;\"><span id=\"rptBoxListings_ctl\\d+_spanTLTSMPBoxShipping\" style=\"font-size:11px;\">\\$(?<result>.+?)</span></td>",
                                                    RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups[
                                                    "result"].ToString());
                                        }
                                        catch
                                        {
                                            handlingCharges = -1;
                                        }
                                    }
                                    // Second fallback: any dollar amount following the red price
                                    // style and ending at </b>.
                                    if (listPrice <= 0)
                                    {
                                        try
                                        {
                                            listPrice = decimal.Parse(
                                                Regex.Match(webPageContent,
                                                    "color:#cc0000;\">\\$(?<result>.+?)</b>",
                                                    RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups[
                                                    "result"]
                                                    .ToString());
                                        }
                                        catch
                                        {
                                            listPrice = -1;
                                        }
                                    }
                                    // Third fallback: the "Price:" table cell layout that uses a
                                    // <b> wrapper.
                                    if (listPrice <= 0)
                                    {
                                        try
                                        {
                                            listPrice = decimal.Parse(
                                                Regex.Match(webPageContent,
                                                    "<b>Price: </b></span></td><td align=\"right\"><span style=\"font-size:11px; color:#cc0000;\"><b>\\$(?<result>.+?)</b></span>",
                                                    RegexOptions.IgnoreCase | RegexOptions.Singleline)
                                                    .Groups["result"].ToString());
                                        }
                                        catch
                                        {
                                            listPrice = -1;
                                        }
                                    }
                                    // Every price pattern failed, so the crawler team is e-mailed
                                    // with the seller, plpID, crawler ID and the full page text.
                                    // Parsing still continues and records listPrice as -1.
                                    if (listPrice <= 0)
                                    {
                                        EmailHelper.SendEmail(
                                            string.Format("Crawler Parse Error seller:{0} plpID:{1}",
                                                sellerId,
                                                plpID),
                                            string.Format(
                                                "Error pulling price from basketPage at Amazon at Crawler.ParseManager.ParseAmazonMarketPlaceRetailers sellerID:{0} crawlerID:{1} basketData:{2} webdata:{3}",
                                                sellerId, PSCommonLib.Lib.SafeCast.GetValue(ConfigurationManager.AppSettings["crawlerID"], "UNKNOWN"), newProductLink, webData),
                                            "crawlerteam@mail.example", "systems@mail.example",
                                            PSCommonLib.Lib.SafeCast.GetValue(ConfigurationManager.AppSettings["SMTPServer"], "smtp.mail.example"));
                                    }
                                }

                                #endregion alternate parsing patterns
                            }

                            #region standard parsing pattern

                            // A "Price After Rebate" figure is parsed with decimal.Parse outside
                            // any local try, so text that does not parse throws to the per-seller
                            // catch and this seller is skipped.
                            Match match = Regex.Match(webPageContent, "div class=\"pr-float-left-red\">Price After Rebate: </div><div id=\"rptBoxListings_ctl\\d+_divRebatePrice\" class=\"pr-float-right-red\">\\$(?<result>.+?)</div>", RegexOptions.IgnoreCase);
                            
                            if (match.Success)
                            {
                                var innerMatch = match;
                                priceAfterRebate = decimal.Parse(innerMatch.Groups["result"].Value.Trim());

                                // With a positive rebate price, the plain listing price is re-read
                                // from its own div when present. Otherwise buyPrice keeps the
                                // converted euro price. rebateAmount is the difference between the
                                // two, e.g. 59.99 − 49.99 = 10.00.
                                if ((priceAfterRebate > 0))
                                {
                                    var innerMatch1 = Regex.Match(webPageContent,
                                        "<div class=\"item\"><div class=\"pr-float-left-red\">Price: </div><div id=\"rptBoxListings_ctl\\d+_divBuyListingPrice\" class=\"pr-float-right-red\">\\$(?<result>.+?)</div></div>",
                                        RegexOptions.IgnoreCase);
                                    if (innerMatch1.Success)
                                    {
                                        buyPrice =
                                            decimal.Parse(innerMatch1.Groups["result"].Value.Trim());
                                    }

                                    rebateAmount = buyPrice - priceAfterRebate;
                                }
                            }
                            try
                            {
                                // Reads the euro amount between "zzgl." and "Versand" in the
                                // domestic delivery paragraph, removes "&euro;" and converts it;
                                // any exception leaves shipping at -1.
                                handlingCharges = CurrencyHelper.ConvertEuroToDollar(Regex.Match(webPageContent, "<p class=\"product_del-cost\">\\s*<a href=\"javascript:void\\(0\\);\"\\s*onclick=\"openPopup\\('http://www.rakuten.de/.+', \\d+, \\d+\\);\"\\s*class=\"default\">zzgl\\.(?<result>.+?)\\s*Versand</a>\\s*innerhalb Deutschlands\\s*</p>",
                                        RegexOptions.IgnoreCase | RegexOptions.Singleline)
                                        .Groups["result"].ToString().Replace("&euro;", string.Empty).Trim());
                            }
                            catch
                            {
                                handlingCharges = -1;
                            }
                            // Shipping that is still unknown is checked for the "Kostenlose
                            // Lieferung" phrase, which means free delivery and sets shipping to 0
                            // rather than -1.
                            if (handlingCharges < 0)
                            {
                                string freeShippingText = string.Empty;
                                try
                                {
                                    freeShippingText = Regex.Match(webPageContent, "(?<result>Kostenlose Lieferung)",
                                            RegexOptions.IgnoreCase | RegexOptions.Singleline)
                                            .Groups["result"].Value.ToString();
                                }
                                catch
                                {
                                    handlingCharges = -1;
                                }
                                // Both sides are lowercased because the IgnoreCase match returns
                                // the page's own casing, which may differ from the literal.
                                if (freeShippingText.ToLower() == "Kostenlose Lieferung".ToLower())
                                {
                                    handlingCharges = 0.0m;
                                }
                            }


                            // A stock label is taken only when the page links schema.org/InStock;
                            // any other availability leaves stockStatus empty.
                            var stockRegex2 = new Regex("<p class=\"product_delivery\"><link itemprop=\"availability\" href=\"http://schema.org/InStock\"\\s*/>\\s*<b class=\"\\w+\">(?<result>.+?)</b></b><span>",
                                RegexOptions.IgnoreCase);

                            stockStatus = stockRegex2.Match(webPageContent).Success
                                ? stockRegex2.Match(webPageContent).Groups["result"].Value.Trim()
                                : string.Empty;

                            stockStatus = stockRegex2.Match(webPageContent).Success
                                ? stockRegex2.Match(webPageContent).Groups["result"].Value.Trim()
                                : string.Empty;
                            // Text-based rebates are searched for only when no rebate was already
                            // derived from the price-after-rebate block. The pattern used depends
                            // on the resolved sellerId.
                            if (rebateAmount <= 0)
                            {
                                switch (sellerId)
                                {
                                    //Buy.com
                                    case 1:
                                        {
                                            // Captures only whole dollars (\d+), so a rebate of
                                            // "$25" yields 25.
                                            const string rebateExpression =
                                                "<span id=\"rptBoxListings_ctl\\d+_rptRebateText_ctl\\d+_rebateDescription\">Purchase this .+? product from Buy.com & receive a \\$(?<result>\\d+) Mail in Rebate!</span>";
                                            try
                                            {
                                                rebateAmount =
                                                    decimal.Parse(Regex.Match(webPageContent, rebateExpression,
                                                            RegexOptions.IgnoreCase).Groups["result"].Value.ToString());
                                            }
                                            catch
                                            {
                                                rebateAmount = 0.0m;
                                            }
                                            break;
                                        }
                                    //Amazon
                                    case 338:
                                        {
                                            var rebateExpression =
                                                "<b>Mail-In Rebate:.{0,1}</b>.{0,1}See our <a .+?>special offer and get <{0,1}.*?>{0,1}\\$(?<result>.+?)</.*?>\\s{0,1}back</a> when you buy this product from Amazon\\.com</li";
                                            try
                                            {
                                                rebateAmount =
                                                    decimal.Parse(Regex.Match(webPageContent, rebateExpression,
                                                            RegexOptions.IgnoreCase).Groups["result"].Value.ToString());
                                            }
                                            catch
                                            {
                                                rebateAmount = 0.0m;
                                            }
                                            // A first pattern that matches nothing makes
                                            // decimal.Parse throw, and the catch sets 0, so the
                                            // next pattern runs. If that one also fails to parse,
                                            // the nested catch tries the last pattern, and 0
                                            // remains when none of them parse.
                                            if (rebateAmount == 0)
                                            {
                                                try
                                                {
                                                    rebateExpression =
                                                        "<b>J&R Music and Computer World Rebates:</b> \\$(?<result>.+?)manufacturer's mail-in rebate available";
                                                    rebateAmount =
                                                        decimal.Parse(Regex.Match(webPageContent, rebateExpression,
                                                                RegexOptions.IgnoreCase).Groups["result"].Value.ToString
                                                                ());
                                                }
                                                catch
                                                {
                                                    try
                                                    {
                                                        rebateExpression =
                                                            "<b>J&R Music and Computer World Rebates:</b> \\$(?<result>.+?)J&R Exclusive Rebate";
                                                        rebateAmount =
                                                            decimal.Parse(Regex.Match(webPageContent, rebateExpression,
                                                                    RegexOptions.IgnoreCase).Groups["result"].Value
                                                                    .ToString());
                                                    }
                                                    catch
                                                    {
                                                        rebateAmount = 0.0m;
                                                    }
                                                }
                                            }
                                            break;
                                        }
                                    default:
                                        {
                                            // Generic fallback for all other sellers: the amount
                                            // between "Rebates:</b> $" and " rebate".
                                            const string expression = "Rebates:</b> \\$(?<result>.+?) rebate";
                                            try
                                            {
                                                rebateAmount = decimal.Parse(Regex.Match(webPageContent, expression,
                                                    RegexOptions.IgnoreCase).Groups["result"].Value.ToString());
                                            }
                                            catch
                                            {
                                                rebateAmount = 0.0m;
                                            }
                                            break;
                                        }
                                }
                            }

                            #endregion standard parsing pattern

                            // An identified sellerId keys the stored result; an unidentified
                            // seller is keyed by its SKU and store name. listPrice takes the slot
                            // that follows the price.
                            HandleAddMarketplaceParsedContent(ref _parsedContent, buyPrice, listPrice, stockStatus,
                                handlingCharges, itemCondition, stockDates, rebateAmount,
                                buyPriceRebate, -1, currentMarketplaceSKU, storeName, sellerId > 0 ? sellerId.ToString() : string.Empty,
                                string.Empty, string.Empty);
                        }
                        catch (Exception ex)
                        {
                            // The plpID and sellerId context is attached to ex.Data so that
                            // ErrorManager records it with the exception, and the loop then
                            // continues with the next merchant.
                            ex.Data["DetailedInfo"] = string.Format(
                                    "Error while parsing data for productID: {0}, sellerID:{1}", plpID,
                                    sellerId);
                            PSCommonLib.ErrorManager.ErrorManager.LogError(ex);
                        }

                        #endregion store level parsing
                    }
                }
            }
            catch (Exception ex)
            {
                // Only errors outside the per-merchant try land here; the no-data early return
                // above leaves errorDescription empty.
                errorDescription = ex.Message + " " + ex.StackTrace;
            }
        }

        public void ParseKMartMarketplaceRetailers(string webData, out string errorDescription,
            ConcurrentDictionary<string, MarketPlaceSeller> KMartRetailerCache, int plpID)
        {
            errorDescription = string.Empty;

            var matchColl = new ArrayList();
            try
            {
                // The lazy .+? together with Singleline ends each object at its first "catalog"
                // key, so consecutive offers come out as separate blocks.
                var matches = Regex.Matches(webData, "\\{\\s*\"id\":\"[^\"]+\",\\s*\"rank\".+?\"catalog\"",
                    RegexOptions.Singleline | RegexOptions.IgnoreCase);
                foreach (Match match in matches)
                {
                    matchColl.Add(match.Value);
                }

                var sellerID = 0;
                string itemCondition;
                decimal price;
                decimal pAR;
                string stockStatus;
                decimal buyPriceRebate;
                string comments;
                decimal instantRebate;
                decimal handlingCharges;
                var currentMPName = string.Empty;
                var manufacturerRebate = string.Empty;
                var isMAPViolation = false;

                if (matchColl.Count > 0)
                {
                    for (var i = 0; i < matchColl.Count; i++)
                    {
                        #region store level parsing

                        try
                        {
                            // All per-offer values are reset at the top of each iteration;
                            // shipping starts at -1, meaning unknown.
                            price = 0.0m;
                            pAR = 0.0m;
                            sellerID = 0;
                            itemCondition = string.Empty;
                            currentMPName = string.Empty;
                            buyPriceRebate = 0.0m;
                            comments = string.Empty;
                            instantRebate = 0.0m;
                            handlingCharges = -1.0m;
                            stockStatus = string.Empty;
                            isMAPViolation = false;
                            var webPageContent = matchColl[i].ToString().Trim();
                            if (webPageContent.Contains("\\u0") || webPageContent.Contains("\\U0"))
                            {
                                webPageContent = Regex.Unescape(webPageContent);
                            }

                            var storeID = string.Empty;
                            try
                            {
                                storeID = Regex.Match(webPageContent, "\"sellerId\":\"(?<m>[^\"]+)",
                                    RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["m"].Value.Trim();

                                // Both the ID and the name stop at the next quote and are trimmed;
                                // a missing field gives an empty string.
                                currentMPName = Regex.Match(webPageContent, "\"sellerName\":\"(?<m>[^\"]+)",
                                    RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["m"].Value.Trim();

                                // An offer with no seller name whose sellerId is the KMART literal
                                // is skipped outright with continue, so it is neither recorded nor
                                // logged.
                                if (string.IsNullOrWhiteSpace(currentMPName))
                                {
                                    if (webPageContent.Contains("\"sellerId\":\"KMART\""))
                                    {
                                        continue;
                                    }
                                }

                                // Only these three exact casings map to the fixed seller 185; any
                                // other casing goes through the cache lookup like a third-party
                                // seller.
                                if (currentMPName.Equals("Kmart") || currentMPName.Equals("KMart") || currentMPName.Equals("KMART"))
                                {
                                    sellerID = 185;
                                }
                                else if (storeID != string.Empty)
                                {
                                    // A nameless third-party offer uses its storeID as the display
                                    // name, so the lookup and the stored result still have a name.
                                    if (string.IsNullOrEmpty(currentMPName))
                                    {
                                        currentMPName = storeID;
                                    }
                                    sellerID = IdentifyKMartMarketplaceSellerID(storeID, currentMPName, KMartRetailerCache,
                                        CountryTypes.United_States);
                                }
                                else
                                {
                                    // With no usable name or ID the seller is marked -1, which the
                                    // check below turns into a logged failure for this offer.
                                    sellerID =
                                        -1;
                                }
                            }
                            catch
                            {
                                storeID = string.Empty;
                            }

                            // Unidentified sellers are rejected through the per-offer catch, which
                            // logs the plpID and seller name and moves on.
                            if (sellerID <= 0)
                            {
                                throw new Exception("Seller could not be identified!");
                            }

                            if (
                                Regex.IsMatch(webPageContent, "\"map-details\":\\{\"violation\":true,",
                                    RegexOptions.Singleline | RegexOptions.IgnoreCase))
                            {
                                isMAPViolation = true;
                            }

                            // A MAP violation means the price is hidden. The promo-price is parsed
                            // into pAR after stripping "$" and ",", so "promo-price":"$49.99",
                            // gives 49.99. Only when that parse throws is price set to -1, and
                            // that is what triggers the regular-price attempt, which also writes
                            // into pAR.
                            if (isMAPViolation)
                            {
                                try
                                {
                                    pAR = decimal.Parse(Regex.Match(webPageContent, "\"promo-price\":(\")?(?<result>.+?)(\")?,",
                                            RegexOptions.IgnoreCase).Groups["result"].Value.ToString()
                                            .Replace("$", string.Empty).Replace(",", string.Empty));
                                }
                                catch
                                {
                                    price = -1;
                                }
                                if (price < 0)
                                {
                                    try
                                    {
                                        pAR = decimal.Parse(Regex.Match(webPageContent, "\"regular-price\":(\")?(?<result>.+?)(\")?,",
                                                RegexOptions.IgnoreCase).Groups["result"].Value.ToString()
                                                .Replace("$", string.Empty).Replace(",", string.Empty));
                                    }
                                    catch
                                    {
                                        price = -1;
                                    }
                                }
                            }
                            else
                            {
                                // Non-MAP offers take totalPrice up to the next comma, e.g.
                                // "totalPrice":34.99, gives 34.99; a value that does not parse
                                // leaves -1.
                                if (!decimal.TryParse(Regex.Match(webPageContent, "\"totalPrice\":(?<m>[^,]+)",
                                        RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["m"].Value.Trim(), out price))
                                {
                                    price = -1;
                                }
                            }
                            // The offer is marked "In stock" only when the literal
                            // "availability":1 appears; otherwise stockStatus stays empty.
                            if (!string.IsNullOrWhiteSpace(Regex
                                .Match(webPageContent, "\"availability\":1",
                                    RegexOptions.Singleline | RegexOptions.IgnoreCase).Value))
                            {
                                stockStatus = "In stock";
                            }

                            // Shipping must look like 4.99. When found with a parsed price, it is
                            // subtracted so the stored price excludes it, e.g. a totalPrice of
                            // 34.99 with 4.99 shipping is stored as 30.00. When it is not found,
                            // shipping is recorded as -1 and the price is left unchanged.
                            if (!decimal.TryParse(Regex.Match(webPageContent, "\"shippingPrice\":(?<m>\\d+\\.\\d+)",
                                RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["m"].Value, out handlingCharges))
                            {
                                handlingCharges = -1;
                            }
                            else if (price >= 0)
                            {
                                price -= handlingCharges;
                            }

                            // The offer JSON is not read for condition, so every offer is recorded
                            // as "New".
                            itemCondition = "New";

                            // storeID is passed in the seller ID slot and currentMPName as the
                            // name, and the looked-up sellerID keys the entries.
                            HandleAddMarketplaceParsedContent(ref _parsedContent, price, pAR, stockStatus, handlingCharges,
                                itemCondition, comments, buyPriceRebate, instantRebate, -1, storeID, currentMPName,
                                sellerID.ToString(), string.Empty, string.Empty);
                        }
                        catch (Exception ex)
                        {
                            // The log line carries the seller name when one was parsed; the offer
                            // is skipped and the loop continues.
                            LogController.LogFileLog(
                                string.Format("Error while parsing data for plpID:{0} seller name:{1}", plpID,
                                    currentMPName), ex.ToString(), MessageType.ERROR);
                        }

                        #endregion store level parsing
                    }
                }
            }
            catch (Exception ex)
            {
                // Only failures outside the per-offer try, such as in the initial Matches scan,
                // reach this handler.
                errorDescription = ex.Message + " " + ex.StackTrace;
            }
        }
    }
}
