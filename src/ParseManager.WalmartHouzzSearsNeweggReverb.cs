/*
 * Pulls marketplace seller offers out of scraped page text, using regular expressions over
 * comment-delimited blocks or small JSON-like objects embedded in the page. Each Parse method
 * finds every seller block and reads its fields. It skips sellers already recorded, then hands the
 * values to HandleAddMarketplaceParsedContent, passing the shared _parsedContent by reference.
 * Every method reads and appends to that one field, so results from successive calls accumulate
 * and duplicate checks span calls. A failure in one seller block is logged and the loop continues;
 * all methods but the Houzz one also return an outer failure through errorDescription.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Text.RegularExpressions;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Log;

namespace WeldeMex.WelleRix
{
    public partial class ParseManager
    {
        /// <summary>
        /// Handles two page layouts. When the page has one or more marker-delimited seller blocks,
        /// each block becomes an offer. Only when there are none but the sticky buy box is present
        /// is a single offer for the retailer itself built from the whole page. With neither,
        /// nothing is added and errorDescription stays empty.
        /// </summary>
        public void ParseWalmartMarketplaceRetailers(string webData, out string errorDescription,
            ConcurrentDictionary<string, MarketPlaceSeller> WalmartRCache, int plpID, int sellerId)
        {
            errorDescription = string.Empty;
            var parsedContent = string.Empty;
            var walmartSellerName = string.Empty;
            var walmartMPSellerID = string.Empty;
            var stockStatus = string.Empty;
            var walmartMPSellerPreferred = string.Empty;
            try
            {
                // These are reset in every block below, so one seller's values never leak into the
                // next; -1 is the start value for basket price, tax and price without shipping.
                decimal basketPrice, price, shippingCost, tax, priceExclShipping;
                // Lazy .+? with Singleline makes each match run from one START marker to the
                // nearest END marker, even across lines, so adjacent sellers become separate
                // blocks.
                var mpSellerMatches = Regex.Matches(webData,
                    @"<!-- SELVERIA START MP SELLER.+?SELVERIA END MP SELLER -->",
                    RegexOptions.IgnoreCase | RegexOptions.Singleline);
                if (mpSellerMatches.Count > 0)
                {
                    // The try wraps each iteration, so a malformed block is logged and skipped
                    // while later blocks are still parsed.
                    foreach (Match mpSellerMatch in mpSellerMatches)
                        try
                        {
                            price = 0;
                            basketPrice = -1;
                            shippingCost = 0;
                            tax = -1;
                            priceExclShipping = -1;
                            walmartMPSellerPreferred = string.Empty;
                            parsedContent = mpSellerMatch.Value;

                            // Only digits are captured; a non-numeric value leaves the group
                            // empty, so the id becomes an empty string.
                            walmartMPSellerID = Regex.Match(parsedContent, "\"catalogSellerId\":(?<result>\\d+),",
                                RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
                            walmartSellerName = Regex.Match(parsedContent,
                                "\"sellerDisplayName\":\"(?<result>[^\"]+)\",\"sellerType\"",
                                RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
                            // An id of 0 falls back to the display name. For example,
                            // catalogSellerId 0 with name Acme gives id Acme and the duplicate
                            // token ':Acme|Acme^'.
                            walmartMPSellerID = walmartMPSellerID.Contains("false") || walmartMPSellerID.Equals("0")
                                ? walmartSellerName
                                : walmartMPSellerID;
                            // Skips any seller whose key (its id|name pair, or sellerId for
                            // walmart.com) already appears in a Misc entry, whether it came from an
                            // earlier block or an earlier call on the same _parsedContent.
                            if (!_parsedContent.Misc.Any(x =>
                                x.Contains(string.Format(":{0}^", walmartSellerName.ToLower().Equals("walmart.com") ? sellerId.ToString() : walmartMPSellerID + "|" + walmartSellerName))))
                            {
                                // ToLower followed by an exact comparison makes the test
                                // case-insensitive; only the exact retailer name sets the
                                // preferred marker to sellerId.
                                if (walmartSellerName.ToLower().Equals("walmart.com"))
                                    walmartMPSellerPreferred = sellerId.ToString();

                                // price was reset to 0 at the start of the iteration, so this
                                // block runs for every new seller.
                                if (price.Equals(0))
                                {
                                    var parsedPrice = Regex.Match(parsedContent,
                                            "\\\"currentPrice\\\":\\{\\\"price\\\":(?<result>[^,]+),",
                                            RegexOptions.IgnoreCase | RegexOptions.Singleline)
                                        .Groups["result"].Value;
                                    // An absent price becomes "0" and parses to 0. A value
                                    // TryParse rejects also leaves 0, because TryParse writes zero
                                    // on failure.
                                    parsedPrice = string.IsNullOrEmpty(parsedPrice) ? "0" : parsedPrice;
                                    decimal.TryParse(parsedPrice, out price);
                                }

                                // The pattern expects exactly one space after the colon, and the
                                // capture runs to the next comma.
                                var parsedBasketPrice = Regex.Match(parsedContent,
                                        "\"ps-mpBasketPrice\": (?<result>[^,]+),",
                                        RegexOptions.IgnoreCase | RegexOptions.Singleline)
                                    .Groups["result"].Value;
                                // A false value becomes -1. A missing key gives an empty string,
                                // which TryParse turns into 0 rather than -1.
                                parsedBasketPrice = parsedBasketPrice.Contains("false") ? "-1" : parsedBasketPrice;
                                decimal.TryParse(parsedBasketPrice, out basketPrice);

                                // Underscores become spaces, so IN_STOCK yields "IN STOCK".
                                stockStatus = Regex.Match(parsedContent, "\\\"availabilityStatus\\\":\\\"(?<result>[^\"]+)\\\",",
                                    RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Replace("_", " ");
                                stockStatus = string.IsNullOrWhiteSpace(stockStatus) ? string.Empty : stockStatus;

                                // Captures the text between the shipPrice price key and
                                // ,"priceString". For example, {"price":5.99,"priceString" gives
                                // 5.99; without the key, TryParse leaves shippingCost at 0.
                                decimal.TryParse(
                                    Regex.Match(parsedContent, "\\\"shipPrice\\\":\\{\\\"price\\\":(?<result>.+?),\\\"priceString\\\"",
                                        RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out shippingCost);
                                // Block offers are always passed with "New" as the condition, an
                                // empty string after it and decimal.MinusOne in the fixed numeric
                                // slot.
                                HandleAddMarketplaceParsedContent(ref _parsedContent, price, basketPrice, stockStatus, shippingCost, "New", string.Empty, priceExclShipping,
                                    tax, decimal.MinusOne, walmartMPSellerID, walmartSellerName, walmartMPSellerPreferred, string.Empty,
                                    string.Empty);
                            }
                        }
                        catch (Exception ex)
                        {
                            // The log names the plpID and walmartSellerName. That variable lives
                            // outside the loop, so a failure before the name is read logs the
                            // previous block's seller.
                            LogController.LogFileLog(
                                string.Format("Error while parsing data for plpID:{0} Walmart MP:{1}", plpID, walmartSellerName),
                                          ex.ToString(),
                                          MessageType.DEBUG_INFO);
                        }
                }
                else if (mpSellerMatches.Count == 0 && webData.Contains("<div data-testid=\"sticky-buy-box\""))
                {
                    // Fallback for a page with no seller blocks but with the sticky buy box: the
                    // whole page is searched and one offer is built.
                    price = 0;
                    basketPrice = -1;
                    shippingCost = 0;
                    tax = -1;
                    priceExclShipping = -1;
                    stockStatus = string.Empty;
                    walmartMPSellerPreferred = string.Empty;
                    // The first numeric catalogSellerId anywhere in the page wins.
                    walmartMPSellerID = Regex.Match(webData, "\"catalogSellerId\":(?<result>\\d+),", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
                    if (string.IsNullOrEmpty(walmartMPSellerID))
                    {
                        // The second attempt accepts any text up to the comma, so a literal null
                        // is caught. Only null (any case) sets id "0", price -1 and the "Not
                        // available direct" status; other non-numeric text is kept as the id.
                        walmartMPSellerID = Regex.Match(webData, "\"catalogSellerId\":(?<result>[^,]+),", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
                        if (walmartMPSellerID.ToLower() == "null")
                        {
                            walmartMPSellerID = "0";
                            walmartSellerName = "Walmart.com";
                            price = -1;
                            stockStatus = "Not available direct";
                        }
                    }

                    // The name and preferred marker are set unconditionally, so this fallback
                    // offer is always recorded as the retailer's own listing, whatever id was
                    // found above.
                    walmartSellerName = "Walmart.com";
                    walmartMPSellerPreferred = sellerId.ToString();

                    // TryParse overwrites price only when the span exists. A span like $24.97 gives
                    // 24.97, and a missing span keeps price, so the -1 set in the null case stays.
                    var priceSpanMatch = Regex.Match(webData, "<span itemprop=\"price\">\\$(?<result>.+?)</span>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                    if (priceSpanMatch.Success)
                        decimal.TryParse(priceSpanMatch.Groups["result"].Value, out price);

                    // The three status checks run in order, and each fires only while stockStatus
                    // is still empty. The first match therefore wins, and "Not available direct"
                    // from the null case is never replaced. This pattern is case-sensitive, and
                    // the optional <!-- --> group allows an empty HTML comment before the name.
                    if (string.IsNullOrEmpty(stockStatus) && Regex.IsMatch(webData, "Sold and shipped by (<!-- -->)?Walmart\\.com</span>"))
                    { stockStatus = "In stock."; }

                    if (string.IsNullOrEmpty(stockStatus) && Regex.IsMatch(webData, "<div data-testid=\"oos-price\"", RegexOptions.IgnoreCase | RegexOptions.Singleline))
                    { stockStatus = "Out of stock"; }

                    // The lazy .+? with Singleline lets any markup sit between the label div and
                    // the "not available" span.
                    if (string.IsNullOrEmpty(stockStatus) && Regex.IsMatch(webData, "<div class=\"f6 normal lh-title w-100\">.+?<span class=\"b black\">\\s*not available\\s*</span>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
                    { stockStatus = "In store only"; }

                    // Shipping stays 0 and basket price -1 on this path, because neither is read
                    // from the page.
                    HandleAddMarketplaceParsedContent(ref _parsedContent, price, basketPrice, stockStatus, shippingCost, "New", string.Empty, priceExclShipping,
                        tax, decimal.MinusOne, walmartMPSellerID, walmartSellerName, walmartMPSellerPreferred, string.Empty,
                        string.Empty);
                }
            }
            catch (Exception ex)
            {
                // A failure outside the per-block try, such as in the top-level Regex.Matches, is
                // returned as message plus stack trace instead of being logged.
                errorDescription = string.Format("{0} {1}", ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// Seller blocks are JSON objects stored as quoted string values under keys starting with
        /// ps-mp, and the seller id is the display name itself. There is no outer try, so
        /// errorDescription is always returned empty and failures are reported only per seller
        /// through the log.
        /// </summary>
        public void ParseHouzzMarketplaceRetailers(string webData, out string errorDescription, ConcurrentDictionary<string, MarketPlaceSeller> HouzzRCache, int plpId, int sellerId)
        {
            errorDescription = string.Empty;
            var parsedContent = string.Empty;
            var houzzSellerName = string.Empty;
            var houzzMpExternalSellerId = string.Empty;
            var houzzSellerCondition = string.Empty;
            string parsedMpSellerPickup = "";
            // Each match runs from the quoted opening brace to the first closing brace, so a block
            // with nested braces is cut at the inner one.
            MatchCollection mpSellerMatches = Regex.Matches(webData, "\"ps-mp[^\"]+\":\\s*\"\\{[^\\}]+\\}",
                RegexOptions.IgnoreCase | RegexOptions.Singleline);

            foreach (Match mpSellerMatch in mpSellerMatches)
                try
                {
                    // Fresh values for each seller; price starts at 0, so the price block below
                    // always runs.
                    decimal price = 0;
                    decimal shipping = 0;
                    parsedContent = mpSellerMatch.Value;

                    houzzSellerName = Regex.Match(parsedContent, "\"mpSeller\":\"(?<result>[^\"]+)\"",
                        RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;

                    houzzSellerName = houzzSellerName.Contains("\\u00")
                        ? Regex.Unescape(houzzSellerName)
                        : houzzSellerName;
                    // Using the name as the id makes the duplicate token ':name|name^' (for
                    // houzz itself, ':sellerId^').
                    houzzMpExternalSellerId = houzzSellerName;

                    if (!_parsedContent.Misc.Any(x =>
                        x.Contains(string.Format(":{0}^", houzzSellerName.ToLower().Equals("houzz") ? sellerId.ToString() : houzzMpExternalSellerId + "|" + houzzSellerName))))
                    {
                        var parsedMpSellerPreferred = string.Empty;
                        if (houzzSellerName.ToLower().Equals("houzz"))
                            parsedMpSellerPreferred = sellerId.ToString();

                        if (price.Equals(0))
                        {
                            // The optional (\$)? drops a leading dollar sign, so $129.99 gives
                            // 129.99. Digits, dots and commas are captured, so $1,299.99 gives
                            // 1299.99 under a culture that uses the comma as group separator.
                            var parsedMpPrice = Regex.Match(parsedContent, "mpPrice\":\"(\\$)?(?<result>[\\d\\.,]+)\"",
                                    RegexOptions.IgnoreCase | RegexOptions.Singleline)
                                .Groups["result"].Value;
                            parsedMpPrice = string.IsNullOrEmpty(parsedMpPrice) ? "0" : parsedMpPrice;
                            decimal.TryParse(parsedMpPrice, out price);
                        }

                        // This is the stock text, with underscores turned to spaces; it goes in
                        // the status position of the add call.
                        houzzSellerCondition = Regex.Match(parsedContent, "\"mpStock\":\"(?<result>[^\"]+)\"",
                            RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Replace("_", " ");

                        parsedMpSellerPickup = Regex.Match(parsedContent, "\"mpSp\":\"(?<result>[^\"]+)\"",
                            RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim();
                        // Any value containing Free becomes "0". Other text goes to TryParse,
                        // which leaves shipping at 0 when it cannot parse it, for example when a
                        // currency sign comes before the number.
                        parsedMpSellerPickup = parsedMpSellerPickup.Contains("Free") ? "0" : parsedMpSellerPickup;

                        decimal.TryParse(parsedMpSellerPickup, out shipping);

                        // Houzz offers pass -1 for basket price and for the three numeric slots
                        // after the empty string, with "New" as the condition.
                        HandleAddMarketplaceParsedContent(ref _parsedContent, price, -1, houzzSellerCondition, shipping, "New", "",
                            -1, -1,-1, houzzMpExternalSellerId, houzzSellerName, parsedMpSellerPreferred, string.Empty,
                            string.Empty);
                    }
                }
                catch (Exception ex)
                {
                    LogController.LogFileLog(
                        string.Format("Error while parsing data for plpID:{0} Houzz MP:{1}", plpId, houzzSellerName),
                        ex.ToString(),
                        MessageType.DEBUG_INFO);
                }
        }

        /// <summary>
        /// Each seller is a flat JSON object under a key like ps-mp3. This parser reads the
        /// new/used condition from the page instead of assuming New, and reports missing stock as
        /// Out of Stock.
        /// </summary>
        public void ParseSearsMarketplaceRetailers(string webData, out string errorDescription, ConcurrentDictionary<string, MarketPlaceSeller> SearsRCache, int plpID, int sellerId)
        {
            errorDescription = string.Empty;
            string searsParsedMpSellerName = string.Empty;

            try
            {
                // [^\}]+ stops at the first closing brace, so each object must be flat for all its
                // fields to be seen.
                MatchCollection mpSellerMatches = Regex.Matches(webData, "\"ps-mp\\d+\":\\s*\\{[^\\}]+\\}", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                foreach (Match match in mpSellerMatches)
                {
                    try
                    {
                        string matchValue = match.Value;

                        string searsParsedMpSellerPreferred = string.Empty;
                        string searsParsedMpSellerId = Regex.Match(matchValue, "\"sellerId\":\\s*\"(?<result>[^\"]+)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
                        searsParsedMpSellerName = Regex.Match(matchValue, "\"sellerName\":\\s*\"(?<result>[^\"]+)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;

                        // The duplicate check runs before the retailer-name test and before any
                        // price is read, so a repeated id|name pair costs only two regex matches.
                        if (!_parsedContent.Misc.Any(x => x.Contains(string.Format(":{0}^", searsParsedMpSellerName.ToLower().Equals("sears") ? sellerId.ToString() : searsParsedMpSellerId + "|" + searsParsedMpSellerName))))
                        {
                            if (searsParsedMpSellerName.ToLower().Equals("sears"))
                                searsParsedMpSellerPreferred = sellerId.ToString();

                            string searsParsedMpCondition = Regex.Match(matchValue, "\"stock\":\\s*\"(?<result>[^\"]+)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
                            // Empty or whitespace-only stock text is reported as "Out of Stock".
                            searsParsedMpCondition = !string.IsNullOrWhiteSpace(searsParsedMpCondition) ? searsParsedMpCondition : "Out of Stock";

                            decimal searsParsedMpBasketPrice = -1;
                            // A dollar sign must precede the number, so $49.99 gives 49.99. A
                            // missing key or unparseable value makes TryParse write 0, and the
                            // next line turns any 0 into -1.
                            decimal.TryParse(Regex.Match(matchValue, "\"basketPrice\":\\s*\"\\$(?<result>[^\"]+)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out searsParsedMpBasketPrice);
                            if (searsParsedMpBasketPrice == 0) { searsParsedMpBasketPrice = -1; }

                            decimal searsParsedMpPrice = 0;
                            // The quote before "price" in the pattern keeps the basketPrice key
                            // from matching here, because a letter, not a quote, precedes Price in
                            // that key.
                            decimal.TryParse(Regex.Match(matchValue, "\"price\":\\s*\"(?<result>[^\"]+)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out searsParsedMpPrice);

                            decimal searsParsedMpShipping = -1;
                            // Quotes around the value are optional, so both 5.99 and "5.99" give
                            // 5.99. The -1 start value never survives, because TryParse writes 0
                            // when nothing parses.
                            decimal.TryParse(Regex.Match(matchValue, "\"shippingCost\":\\s*(\")?(?<result>[^\",]+)(\")?", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out searsParsedMpShipping);

                            string searsParsedMpNewUsedCondition = Regex.Match(matchValue, "\"condition\":\\s*\"(?<result>[^\"]+)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;

                            // Stock text goes in the third argument and the new/used condition in
                            // the fifth, with -1 for the numeric slots after the empty string.
                            HandleAddMarketplaceParsedContent(ref _parsedContent, searsParsedMpPrice, searsParsedMpBasketPrice, searsParsedMpCondition, searsParsedMpShipping, searsParsedMpNewUsedCondition, "", -1
                                , -1, -1, searsParsedMpSellerId, searsParsedMpSellerName, searsParsedMpSellerPreferred, string.Empty, string.Empty);
                        }
                    }
                    catch (Exception ex)
                    {
                        // The seller name logged is the last one read, which can belong to the
                        // previous block.
                        LogController.LogFileLog(
                                   string.Format("Error while parsing data for plpID:{0} Sears MP:{1}", plpID, searsParsedMpSellerName),
                                   ex.ToString(),
                                   MessageType.DEBUG_INFO);
                    }
                }
            }
            catch (Exception ex)
            {
                errorDescription = string.Format("{0} {1}", ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// Blocks are HTML-encoded JSON fragments with key, colon and space before each value.
        /// Sellers whose id or name is the literal false are dropped before the duplicate check.
        /// </summary>
        public void ParseNeweggCaMarketplaceRetailers(string webData, out string errorDescription, ConcurrentDictionary<string, MarketPlaceSeller> neweggCache, int plpId, int sellerId)
        {
            errorDescription = string.Empty;
            var mpSellerName = string.Empty;
            var mpSellerId = string.Empty;
            var parsedContent = string.Empty;
            var mpSellerCondition = string.Empty;
            decimal shipping = -1;
            var mpStockMessage = string.Empty;

            try
            {
                // Each match runs from a ps-mp key to the first closing brace.
                MatchCollection MarketplaceJson = Regex.Matches(webData, "\"ps-mp\\d+[^\\}]+\\}", RegexOptions.IgnoreCase | RegexOptions.Singleline);

                foreach (Match mpSeller in MarketplaceJson)
                    try
                    {
                        // Entities such as &amp; are decoded before any field is read, so names
                        // and messages come out as plain text.
                        parsedContent = System.Web.HttpUtility.HtmlDecode(mpSeller.Value);
                        shipping = -1;
                        // The quotes are optional and the lazy capture ends at the first comma.
                        // For example, "sellerName": "ABC Store", gives ABC Store, while a name
                        // containing a comma is cut at it; the id below is read the same way.
                        mpSellerName =
                            Regex.Match(parsedContent, "\"sellerName\": (\")?(?<result>.+?)(\")?,",
                                RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
                        mpSellerId =
                            Regex.Match(parsedContent, "\"sellerId\": (\")?(?<result>.+?)(\")?,",
                                RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;

                        // A false id or name (any case) means this block holds no marketplace
                        // seller, so nothing is added for it.
                        if (!mpSellerId.ToLower().Equals("false") && !mpSellerName.ToLower().Equals("false"))
                        {
                            if (!_parsedContent.Misc.Any(x => x.Contains(string.Format(":{0}^", mpSellerName.ToLower().Equals("newegg") ? sellerId.ToString() : mpSellerId + "|" + mpSellerName))))
                            {
                                var mpSellerPreferred = string.Empty;
                                if (mpSellerName.ToLower().Equals("newegg"))
                                    mpSellerPreferred = sellerId.ToString();

                                // \w+ captures only word characters, so it holds Free for text and
                                // just the integer part for a number; it is used only in the free
                                // test below.
                                var parsedMpSellerPickup =
                                    Regex.Match(parsedContent, "\"shippingPrice\": (?<result>\\w+)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;

                                // The numeric read gives 4.99 for shippingPrice 4.99. Text leaves
                                // shipping at 0, and the next line forces 0 explicitly for Free.
                                decimal.TryParse(Regex.Match(parsedContent, "\"shippingPrice\": (?<result>[\\d\\.]+)",
                                        RegexOptions.IgnoreCase | RegexOptions.Singleline)
                                    .Groups["result"].Value, out shipping);
                                shipping = parsedMpSellerPickup.ToLower().Contains("free") ? decimal.Zero : shipping;
                                
                                mpStockMessage = Regex.Match(parsedContent, "shippingLocation\": \"(?<result>[^\"]+)\"",
                                        RegexOptions.IgnoreCase | RegexOptions.Singleline)
                                    .Groups["result"].Value;

                                // Only the literal true (any case) counts as in stock; a missing
                                // key or any other value gives "Out of Stock".
                                var outOfStock = Regex.Match(parsedContent, "\"inStock\": (?<result>[^,]+),",
                                        RegexOptions.IgnoreCase | RegexOptions.Singleline)
                                    .Groups["result"].Value;
                                outOfStock = outOfStock.ToLower().Equals("true") ? "In Stock" : "Out of Stock";

                                // This reads the offer price: a bare number after "price": gives
                                // that number, for example 199.99. A quoted value does not match,
                                // and price is left at 0.
                                var parsedBasketPrice = Regex.Match(parsedContent, "\"price\": (?<result>[\\d\\.]+),",
                                        RegexOptions.IgnoreCase | RegexOptions.Singleline)
                                    .Groups["result"].Value;
                                decimal.TryParse(parsedBasketPrice, out var price);

                                mpSellerCondition = Regex.Match(parsedContent, "\"condition\": \"(?<result>[^\"]+)\"",
                                        RegexOptions.IgnoreCase | RegexOptions.Singleline)
                                    .Groups["result"].Value;

                                HandleAddMarketplaceParsedContent(ref _parsedContent, price, -1, outOfStock, shipping, mpSellerCondition, mpStockMessage, -1,
                                    -1, -1, mpSellerId, mpSellerName, mpSellerPreferred, string.Empty,
                                    string.Empty);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LogController.LogFileLog(
                            string.Format("Error while parsing data for plpID:{0} Newegg (CA) MP:{1}", plpId, mpSellerName),
                            ex.ToString(),
                            MessageType.DEBUG_INFO);
                    }
            }
            catch (Exception ex)
            {
                errorDescription = string.Format("{0} {1}", ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// Blocks are objects that begin with an mpCondition key. Values carry display text with
        /// dollar signs, so the patterns skip any text before the $, and every added offer is
        /// reported In Stock.
        /// </summary>
        public void ParseNeweggMarketplaceRetailers(string webData, out string errorDescription, ConcurrentDictionary<string, MarketPlaceSeller> neweggCache, int plpID, int sellerId)
        {
            errorDescription = string.Empty;
            string mpSellerName = string.Empty;
            string mpSellerId = string.Empty;
            var parsedContent = string.Empty;
            var mpSellerCondition = string.Empty;
            decimal shipping = -1;
            var mpStockMessage = string.Empty;
            try
            {
                MatchCollection MarketplaceJson = Regex.Matches(webData, "\\{\\s*\"mpCondition\":[^\\}]+\\}", RegexOptions.IgnoreCase | RegexOptions.Singleline);

                foreach (Match mpSeller in MarketplaceJson)
                    try
                    {
                        // Entities are decoded first, so the key patterns below see plain quotes.
                        parsedContent = System.Web.HttpUtility.HtmlDecode(mpSeller.Value);
                        shipping = -1;
                        mpSellerName = Regex.Match(parsedContent, "\"mpSellerName\": \"(?<result>[^\"]+)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
                        mpSellerId = Regex.Match(parsedContent, "\"mpSellerId\": \"(?<result>[^\"]+)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;

                        if (!_parsedContent.Misc.Any(x => x.Contains(string.Format(":{0}^", mpSellerName.ToLower().Equals("newegg") ? sellerId.ToString() : mpSellerId + "|" + mpSellerName))))
                        {
                            var mpSellerPreferred = string.Empty;
                            if (mpSellerName.ToLower().Equals("newegg"))
                                mpSellerPreferred = sellerId.ToString();


                            // The raw shipping text is kept only for the Free test. The next line
                            // takes the number after the first $, so "$4.99 Shipping" gives 4.99,
                            // and text with no $ leaves 0.
                            var parsedMpSellerPickup = Regex.Match(parsedContent, "mpShippingCost\": \"(?<result>[^\"]+)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
                            decimal.TryParse(Regex.Match(parsedContent, "mpShippingCost\": \"([^\\$]+)?\\$(?<result>[\\d\\.]+)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out shipping);

                            shipping = parsedMpSellerPickup.ToLower().Contains("free") ? decimal.Zero : shipping;
                            // Keeps the text between "Ships from " and the next period, so "Ships
                            // from United States." gives United States; text without that phrase
                            // gives an empty string.
                            mpStockMessage = Regex.Match(parsedContent, "mpShippingLocation\": \"([^\"]+)?Ships from (?<result>[^\\.]+)\\.", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;

                            decimal parsedPrice = 0;
                            // Commas are captured, so $1,299.99 reads as 1,299.99 and parses to
                            // 1299.99 under a culture that uses the comma as group separator.
                            decimal.TryParse(Regex.Match(parsedContent, "mpPrice\": \"([^\\$]+)?\\$(?<result>[\\d\\.,]+)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out parsedPrice);
                            mpSellerCondition = Regex.Match(parsedContent, "\"mpCondition\": \"(?<result>[^\"]+)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
                            // Stock is always passed as "In Stock" for these sellers.
                            HandleAddMarketplaceParsedContent(ref _parsedContent, parsedPrice, -1, "In Stock", shipping, mpSellerCondition, mpStockMessage, -1,
                                -1, -1, mpSellerId, mpSellerName, mpSellerPreferred, string.Empty,
                                string.Empty);
                        }
                    }
                    catch (Exception ex)
                    {
                        // The name logged can be the previous block's if the failure happened
                        // before the name was read.
                        LogController.LogFileLog(
                                   string.Format("Error while parsing data for plpID:{0} Newegg MP:{1}", plpID, mpSellerName),
                                   ex.ToString(),
                                   MessageType.DEBUG_INFO);
                    }
            }
            catch (Exception ex)
            {
                errorDescription = string.Format("{0} {1}", ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// Uses the display name as both the seller id and the duplicate key, checking
        /// ':name|name^' (':sellerId^' for reverb itself) in Misc. It also passes the seller's
        /// listing URL from mpUpdatedUrl with the offer.
        /// </summary>
        public void ParseReverbMarketplaceRetailers(string webData, out string errorDescription, ConcurrentDictionary<string, MarketPlaceSeller> neweggCache, int plpID, int sellerId)
        {
            errorDescription = string.Empty;
            var reSellerName = string.Empty;
            var mpId = string.Empty;
            var parsedContent = string.Empty;
            var mpSellerCondition = string.Empty;
            decimal priceExclShipping = 0;
            decimal shipping = -1;

            try
            {
                MatchCollection MarketplaceJson = Regex.Matches(webData, "\"ps-mp\\d+\":\\s*\\{[^\\}]+\\}", RegexOptions.IgnoreCase | RegexOptions.Singleline);

                foreach (Match mpSeller in MarketplaceJson)
                    try
                    {
                        // Reset inside the loop so one seller's preferred marker is not carried to
                        // the next.
                        var reSellerPreferred = string.Empty;

                        parsedContent = System.Web.HttpUtility.HtmlDecode(mpSeller.Value);
                        reSellerName =
                            Regex.Match(parsedContent, "\"mpSellerName\":\\s*\"(?<result>[^\"]+)\"",
                                RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;

                        mpId = reSellerName;

                        if (reSellerName.ToLower().Equals("reverb"))
                            reSellerPreferred = sellerId.ToString();

                        // \s* after the opening quote drops leading spaces from the condition.
                        mpSellerCondition =
                            Regex.Match(parsedContent, "\"mpCondition\":\\s*\"\\s*(?<result>[^\"]+)\"",
                                RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
                        // The price must follow a $, so $1,250.00 gives 1250.00 under a
                        // comma-grouping culture; a value without $ leaves 0.
                        decimal.TryParse(
                            Regex.Match(parsedContent, "\"mpPrice\":\\s*\"\\$(?<result>[^\"]+)\"",
                                RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                            out priceExclShipping);
                        // Expects text like "+ $25 Shipping". Dollars and cents are captured, so
                        // "+ $25.50 Shipping" yields 25.50, and a free or missing value leaves
                        // shipping at 0.
                        decimal.TryParse(
                            Regex.Match(parsedContent,
                                "\"mpShippingPrice\":\\s*\"\\+\\s*(\\$)?(?<result>\\d+(\\.\\d+)?)\\s*.*?Shipping\"",
                                RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out shipping);
                        // Status is "in stock" when mpStock ends with "in stock" after other text,
                        // such as "3 in stock"; anything else, including a missing key, becomes
                        // "out of stock".
                        var mpStockMessage = string.Equals(Regex.Match(parsedContent, "\"mpStock\":\\s*\"[^\"]+(?<result>in stock)\"",
                                RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                            "in stock", StringComparison.OrdinalIgnoreCase)
                            ? "in stock"
                            : "out of stock";
                        // The location text is passed as the sixth argument, the slot other
                        // parsers fill with a location, a message or an empty string.
                        var mpSellerCity = Regex.Match(parsedContent,
                                "\"mpShippingLocation\":\\s*\"(?<result>[^\"]+)\"",
                                RegexOptions.IgnoreCase | RegexOptions.Singleline)
                            .Groups["result"].Value;
                        var mpSellerUrl = Regex.Match(parsedContent,
                                "\"mpUpdatedUrl\":\\s*\"(?<result>[^\"]+)\"",
                                RegexOptions.IgnoreCase | RegexOptions.Singleline)
                            .Groups["result"].Value;

                        // The if has no braces, and the blank line does not end it: the add call
                        // below is its body. A name already present as ':name|name^' (for reverb
                        // itself, ':sellerId^') in Misc is skipped, but every field above has
                        // already been parsed by then.
                        if (!_parsedContent.Misc.Any(x => x.Contains(string.Format(":{0}^", string.IsNullOrEmpty(reSellerPreferred) ? mpId + "|" + reSellerName : reSellerPreferred))))

                            HandleAddMarketplaceParsedContent(ref _parsedContent, priceExclShipping, -1, mpStockMessage, shipping, mpSellerCondition, mpSellerCity, -1, -1, -1, mpId, reSellerName, reSellerPreferred, mpSellerUrl, string.Empty);
                    }
                    catch (Exception ex)
                    {
                        LogController.LogFileLog(
                                   string.Format("Error while parsing data for plpID:{0} Reverb MP:{1}", plpID, reSellerName),
                                   ex.ToString(),
                                   MessageType.DEBUG_INFO);
                    }
            }
            catch (Exception ex)
            {
                // Only failures outside the per-seller try reach here, returned as message plus
                // stack trace.
                errorDescription = string.Format("{0} {1}", ex.Message, ex.StackTrace);
            }
        }


    }
}
