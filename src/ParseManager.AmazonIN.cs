/*
 * Turns one offer-listing page into per-seller records. It first cuts out the region between the
 * more-buying-choices markers, then slices that region into one chunk per offer by probing for the
 * offer-row markup in use. It then walks the chunks, resolving each seller to a numeric id and
 * pulling price, shipping, condition, ship-from, delivery text and rebate. An offer whose price is
 * hidden triggers up to three basket-page requests to read the price there. Results accumulate in
 * _parsedContent as seller-keyed strings; a failure in one offer is logged and skipped, while a
 * failure in region extraction comes back through errorDescription.
 */
#define TRACE
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Text.RegularExpressions;
using WeldeMex.InternetDataAccess;
using WeldeMex.WelleRix.Lib;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Lib;
using WeldeMex.PSCommonLib.Log;
using WeldeMex.PSCommonLib.PSWS;
using WeldeMex.PSCommonLib.Types;
using CountryTypes = WeldeMex.PSCommonLib.PSWS.CountryTypes;

namespace WeldeMex.WelleRix
{
    /// <summary>
    /// ParseManager class (Crawler related)
    /// </summary>
    public partial class ParseManager
    {
        #region AmazonRetailers

        /// <summary>
        /// Parses webData and returns nothing; results accumulate in _parsedContent.
        /// errorDescription is empty on success and holds the message plus stack trace of any error
        /// that escapes the per-offer handler, such as missing region markers. AMPRCache is handed
        /// to the seller lookup for id resolution, and plpID appears only in log and email text.
        /// </summary>
        public void ParseAmazonINMarketplaceRetailers(string webData, out string errorDescription,
            ConcurrentDictionary<string, MarketPlaceSeller> AMPRCache, int plpID)
        {
            // Assigned first so the out parameter is set on every path, including the early throws
            // caught at the bottom.
            errorDescription = string.Empty;
            var newSellerData          = string.Empty;
            var oldMarketPlaceStart    = string.Empty;
            var oldMarketPlaceEnd      = string.Empty;

            int    oldMarketPlaceStartLocation;
            var    oldMarketPlaceEndLocation = 0;
            int    oldMarketPlaceEndGuard;
            var    newMarketPlaceStart        = string.Empty;
            string newMarketPlaceEnd, sellerID;
            var    newMarketPlaceStartLocation = 0;
            var    newMarketPlaceEndLocation = 0;
            var    currentDataExtracted      = string.Empty;
            string currentSeller;
            int    sellerIdentified;
            // Search origin for the next offer's start tag; it moves to just past each found start
            // tag so offers are taken in page order.
            int    currentContentPointer = 0;
            // Holds one raw HTML chunk per offer; an entry can be an empty string when slicing
            // fails, and such an entry later fails seller identification.
            var    sellerContentList     = new ArrayList();
            try
            {
                // The tilde-delimited markers bound the part of the page that holds the offers;
                // both must exist or the parse aborts before any offer is read.
                oldMarketPlaceStart = "~morebuyingchoices~";
                oldMarketPlaceEnd = "~endmorebuyingchoices~";
                oldMarketPlaceStartLocation = webData.IndexOf(oldMarketPlaceStart);
                // A position of 0 is rejected as well as -1, so the start marker must appear after
                // the page's first character.
                if (oldMarketPlaceStartLocation <= 0)
                    throw new Exception("No MoreBuyingChoices start tag could be found in data.  Data length = " + webData.Length);
                // The end marker is searched from the start marker onward, so a stray end marker
                // earlier in the page is ignored; the check below also rejects a match at or
                // before the start.
                oldMarketPlaceEndLocation = webData.IndexOf(oldMarketPlaceEnd, oldMarketPlaceStartLocation);
                if (oldMarketPlaceEndLocation <= oldMarketPlaceStartLocation)
                    throw new Exception("No EndMoreBuyingChoices end tag could not be found in data. Data length = " +
                                        webData.Length);
                // keep moving end point until no more end points exist between new start and new end boundary
                var thereIsMoreEndpointData = true;

                // Pushes the end to the last end marker on the page. Example: end markers at 500
                // and 900 give a guard of 900, the end moves there, the next search from 910
                // returns -1 and the loop stops, so the region runs from the start marker to
                // position 900.
                while (thereIsMoreEndpointData)
                {
                    // check if there are more end boundaries before the start boundary - shouldn't be but some templates seem
                    // to have this issue - in these cases the start tag is >10 away from end tag add 10 to the start search to make sure we are in range
                    oldMarketPlaceEndGuard = webData.IndexOf(oldMarketPlaceEnd, oldMarketPlaceEndLocation + 10);
                    // The guard is greater than the current end only when a later marker exists;
                    // IndexOf returns -1 otherwise, which ends the loop.
                    if (oldMarketPlaceEndGuard > oldMarketPlaceEndLocation)
                    {
                        // replace current end boundary with new end boundary for loop to check again if there mean end boundaries
                        oldMarketPlaceEndLocation = oldMarketPlaceEndGuard;
                        thereIsMoreEndpointData   = true;
                    }
                    else
                        thereIsMoreEndpointData = false;
                }

                // grab source data between start and end tags only
                newSellerData = webData.Substring(oldMarketPlaceStartLocation,
                    oldMarketPlaceEndLocation - oldMarketPlaceStartLocation);
                // A region of 50 characters or fewer is treated as holding no offers, and the
                // whole parse aborts with the region text in the message.
                if (newSellerData.Length <= 50)
                    throw new Exception(
                        "Could not parse out valid AmazonMarketplace New Seller data region. Data Length = " +
                        webData.Length + " NewSellerData:" + newSellerData);

                // parse out individual retailers and store in array list.
                var parseMore = true;
                // Each pass extracts one offer chunk; the loop ends when slicing throws or when no
                // further start tag follows the current chunk's end.
                while (parseMore)
                {
                    newMarketPlaceStart = "<tbody class=\"result\">";
                    newMarketPlaceEnd   = "</tbody";
                    currentDataExtracted = string.Empty;
                    try
                    {
                        if (string.IsNullOrEmpty(currentDataExtracted))
                        {
                            // Start tag probes run in order and each match overrides the previous
                            // one, so the last variant present in the region wins; a region using
                            // role="row" rows ends up with that exact tag. The probe strings are
                            // used as regex patterns, so their dots match any character.
                            newMarketPlaceStart = "<div class='a-row a-spacing-medium olpOffer'>";
                            if (Regex.IsMatch(newSellerData, "<div class='a-row a-spacing-mini olpOffer'>", RegexOptions.IgnoreCase))
                                newMarketPlaceStart = "<div class='a-row a-spacing-mini olpOffer'>";
                            if (Regex.IsMatch(newSellerData, "<div class=\"a-row a-spacing-mini olpOffer\">", RegexOptions.IgnoreCase))
                                newMarketPlaceStart = "<div class=\"a-row a-spacing-mini olpOffer\">";
                            if (Regex.IsMatch(newSellerData, "<div class=\"a-row a-spacing-mini olpOffer\" role=\"row\">", RegexOptions.IgnoreCase))
                                newMarketPlaceStart = "<div class=\"a-row a-spacing-mini olpOffer\" role=\"row\">";

                            // The end tag is chosen the same way; when a divider rule is present
                            // it wins over the add-to-cart markup.
                            newMarketPlaceEnd = "<input name='submit.addToCart' class='a-button-input' type='submit' value='Add to cart'>";
                            if (Regex.IsMatch(newSellerData, "name=\"submit.addToCart\" target=\"_blank\" rel=\"nofollow\" class=\"a-button-text a-text-center\">", RegexOptions.IgnoreCase))
                                newMarketPlaceEnd = "name=\"submit.addToCart\" target=\"_blank\" rel=\"nofollow\" class=\"a-button-text a-text-center\">";
                            if (Regex.IsMatch(newSellerData, "<input name=\"submit.addToCart\" class=\"a-button-input\" type=\"submit\" value=\"Add to cart\">", RegexOptions.IgnoreCase))
                                newMarketPlaceEnd = "<input name=\"submit.addToCart\" class=\"a-button-input\" type=\"submit\" value=\"Add to cart\">";
                            if (Regex.IsMatch(newSellerData, "<hr class=\"a-spacing-mini a-divider-normal\">", RegexOptions.IgnoreCase))
                                newMarketPlaceEnd = "<hr class=\"a-spacing-mini a-divider-normal\">";
                            if (Regex.IsMatch(newSellerData, "<hr class=\"a-spacing-mini a-divider-normal\">", RegexOptions.IgnoreCase))
                                newMarketPlaceEnd = "<hr class=\"a-spacing-mini a-divider-normal\">";

                            // A missing start tag ends the slicing.
                            newMarketPlaceStartLocation = newSellerData.IndexOf(newMarketPlaceStart, currentContentPointer);
                            if (newMarketPlaceStartLocation < 0)
                                break;
                            newMarketPlaceStartLocation += newMarketPlaceStart.Length;
                            // The end location includes the end tag's length, so the chunk keeps
                            // the end tag. A missing end tag yields its length minus one, which
                            // normally falls below the start location and sends the code into the
                            // fallbacks.
                            newMarketPlaceEndLocation = newSellerData.IndexOf(newMarketPlaceEnd, newMarketPlaceStartLocation) + newMarketPlaceEnd.Length;

                            // Fallback end tags are tried in turn: double- or single-quoted
                            // add-to-cart inputs, a pre-order input, then any add-to-cart input
                            // prefix, each recomputing the end from the same start location.
                            if (newMarketPlaceEndLocation < newMarketPlaceStartLocation)
                            {
                                newMarketPlaceEnd = "<input name=\"submit.addToCart\" class=\"a-button-input\" type=\"submit\" value=\"Add to cart\">";
                                if (Regex.IsMatch(newSellerData, "<input name='submit.addToCart' class='a-button-input' type='submit' value='Add to cart'>"))
                                        newMarketPlaceEnd = "<input name='submit.addToCart' class='a-button-input' type='submit' value='Add to cart'>";
                                if (Regex.IsMatch(newSellerData, "<input name=\"submit.addToCart\" class=\"a-button-input\" type=\"submit\" value=\"Add to cart\">", RegexOptions.IgnoreCase))
                                        newMarketPlaceEnd = "<input name=\"submit.addToCart\" class=\"a-button-input\" type=\"submit\" value=\"Add to cart\">";
                                if (Regex.IsMatch(newSellerData, "<input name=\"submit.addToCart\" class=\"a-button-input\" type=\"submit\" value=\"Pre-order this item\">", RegexOptions.IgnoreCase))
                                    newMarketPlaceEnd = "<input name=\"submit.addToCart\" class=\"a-button-input\" type=\"submit\" value=\"Pre-order this item\">";

                                newMarketPlaceEndLocation = newSellerData.IndexOf(newMarketPlaceEnd, newMarketPlaceStartLocation) + newMarketPlaceEnd.Length;
                                if (newMarketPlaceEndLocation < newMarketPlaceStartLocation)
                                {
                                    if (Regex.IsMatch(newSellerData, "<input name=\"submit.addToCart\" class=\"a-button-input\" type=\"submit\" value=\"", RegexOptions.IgnoreCase))
                                        newMarketPlaceEnd = "<input name=\"submit.addToCart\" class=\"a-button-input\" type=\"submit\" value=\"";
                                    newMarketPlaceEndLocation = newSellerData.IndexOf(newMarketPlaceEnd, newMarketPlaceStartLocation) + newMarketPlaceEnd.Length;
                                }

                                if (newMarketPlaceEndLocation < newMarketPlaceStartLocation)
                                {
                                    newMarketPlaceEnd = "<p class='a-spacing-none a-text-center olpSignIn'>";
                                    if (Regex.IsMatch(newSellerData, "<p class=\"a-spacing-none a-text-center olpSignIn\">", RegexOptions.IgnoreCase))
                                            newMarketPlaceEnd = "<p class=\"a-spacing-none a-text-center olpSignIn\">";
                                    newMarketPlaceEndLocation = newSellerData.IndexOf(newMarketPlaceEnd, newMarketPlaceStartLocation) + newMarketPlaceEnd.Length;
                                }
                            }

                            // A negative length (end before start) makes Substring throw, and the
                            // catch turns that into the end of slicing; a chunk therefore needs a
                            // recognised end tag after its start tag.
                            currentDataExtracted = newSellerData.Substring(newMarketPlaceStartLocation,
                                newMarketPlaceEndLocation - newMarketPlaceStartLocation);
                        }
                    }
                    catch
                    {
                        // catch here - exit loop no more results
                        currentDataExtracted = string.Empty;
                        // Any exception in slicing is the normal way the loop stops.
                        parseMore = false;
                    }

                    if (!string.IsNullOrEmpty(currentDataExtracted))
                        parseMore = true;

                    // The chunk is appended even when empty, so a failed final slice leaves one
                    // empty entry; that entry fails seller identification later and is only
                    // logged.
                    sellerContentList.Add(currentDataExtracted);
                    // Moving the pointer to just past the current start tag makes the next IndexOf
                    // find the following offer rather than the same one.
                    currentContentPointer = newMarketPlaceStartLocation;

                    // it's possible to reach the final regex state - where no data would be found
                    var lastIndexStart = newSellerData.IndexOf(newMarketPlaceStart, newMarketPlaceEndLocation);
                    if (lastIndexStart < 0)
                        parseMore = false;
                }

                // loop over sellers retreive seller id - price for seller
               currentSeller = string.Empty;
               var priceNew = 0.0M;
               var priceCurrent = 0.0M;
               sellerIdentified = 0;
               decimal shippingValue = -1M;
               var productCondition = string.Empty;
               var shipFrom = string.Empty;
               var basketRequestDetails = string.Empty;
               string currentParsedSeller;
               if (sellerContentList.Count > 0)
               {
                // Each offer is handled inside its own try, so one bad chunk is logged and the
                // remaining offers still parse.
                for (var c = 0; c < sellerContentList.Count; c++)
                {
                    try
                    {
                    // Every per-offer value is reset here so nothing carries over from the
                    // previous offer; rebates start at 0 and only positive values are recorded.
                    decimal rebate = 0;
                    decimal dropInRebateDueOnPurchase = 0;
                    priceNew = 0.0M;
                    priceCurrent = 0.0M;
                    sellerIdentified = 0;
                    shippingValue = -1M;
                    productCondition = string.Empty;
                    shipFrom = string.Empty;
                    basketRequestDetails = string.Empty;
                    // Chunks are trimmed before matching; an empty chunk matches nothing and falls
                    // through to the unidentified-seller error.
                    currentSeller = sellerContentList[c].ToString().Trim();

                    // identify seller first:
                    try
                    {
                        // The seller id is tried in three URL shapes: a 6 to 22 character
                        // alphanumeric id followed by a quote, an id of any length before a bold
                        // seller-name link, then a 6 to 22 character id followed by an encoded
                        // ampersand.
                        sellerID = Regex.Match(currentSeller, "seller=(?<result>[0-9a-z]{6,22})\"", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].ToString().Trim();
                        if (sellerID == string.Empty)
                            sellerID = Regex.Match(currentSeller, "seller=(?<result>[0-9a-z]+)\"><b>[0-9a-z\\s\\-_,\\.!'/&]+?</b></a>",
                                RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].ToString().Trim();
                        if (sellerID == string.Empty)
                            sellerID = Regex.Match(currentSeller, "seller=(?<result>[0-9a-z]{6,22})&amp;", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].ToString().Trim();
                        // Display-name lookups run in sequence; the bold-link pair replaces the
                        // image name, the badge test reads the name found so far, and the
                        // plain-link, alt/title and heading patterns further down run only while
                        // the name is still empty.
                        currentParsedSeller = Regex.Match(currentSeller, "ecx\\.images\\-amazon\\.in/images/[0-9a-z%]+?/(([0-9/\\-%]+/\\d+._[0-9a-z]+?_)|([0-9a-z\\-%])+)\\.(gif|jpg|jpeg|bmp|tif|tiff|png)\"(\\s*width=\"\\d+\")*\\s*alt=\"(?<result>[0-9a-z\\s\\-_,\\.!'/&]+?)\"(\\s*height=\"\\d+\")*\\s*border=\"0\" />",
                            RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].ToString().Trim();
                        if (currentParsedSeller == string.Empty && Regex.IsMatch(currentSeller, "<b class=\"olpJustLaunched\">Just Launched</b>"))
                            currentParsedSeller = Regex.Match(currentSeller, "seller=[0-9a-z]+\"><b>Seller Profile(?<result>[0-9a-z\\s\\-_,\\.!'/&]+?)</b></a>",
                                                      RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].ToString().Trim();
                        else
                            currentParsedSeller = Regex.Match(currentSeller, "seller=[0-9a-z]+\"><b>(?<result>[0-9a-z\\s\\-_,\\.!'/&]+?)</b></a>",
                                                      RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].ToString().Trim();

                        if (currentParsedSeller == string.Empty && Regex.IsMatch(currentSeller, "<b class=\"olpJustLaunched\">Just Launched</b>", RegexOptions.IgnoreCase))
                            currentParsedSeller = Regex.Match(currentSeller, "seller=[0-9a-z]+\">Seller Profile(?<result>[0-9a-z\\s\\-_,\\.!'/&]+?)</a>",
                                                      RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].ToString().Trim();
                        else if (currentParsedSeller == string.Empty)
                            currentParsedSeller = Regex.Match(currentSeller, "seller=[0-9a-z]+\">(?<result>[0-9a-z\\s\\-_,\\.!'/&]+?)</a>",
                                                      RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].ToString().Trim();

                        if (currentParsedSeller.Equals(string.Empty))
                            currentParsedSeller = Regex.Match(currentSeller, " alt=\".+\"\\s*title=\"(?<result>[0-9a-z\\s\\(\\)\\-_,\\.!'/&]+?)\"\\s*height=",
                                RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].ToString().Trim();

                        // Last resort for the name: the link text inside the seller-name heading,
                        // accepting any characters except '<'.
                        if (string.IsNullOrWhiteSpace(currentParsedSeller))
                            currentParsedSeller = Regex.Match(currentSeller, "<h3 class=\"a-spacing-none olpSellerName\">\\s*<span class=\"a-size-medium a-text-bold\">\\s*<a href=\"[^\"]+\">(?<result>[^<]+)</a>\\s*</span>\\s*</h3>",
                                RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value.Trim();
                        
                        // The fixed seller id string or the literal name Amazon.in both map to the
                        // hard-coded id 3843881 without consulting the cache.
                        if (sellerID == "ATVPDKIKX0DER" || currentParsedSeller.Equals("Amazon.in"))
                            sellerIdentified = 3843881; // id for Amazon
                        else if (sellerID != "ATVPDKIKX0DER" || currentParsedSeller.Equals("Amazon.in"))
                        {
                            if (sellerID != "ATVPDKIKX0DER" && currentParsedSeller.Equals("Amazon.in"))
                                continue;
                            // Any other seller needs a parsed id; the display name defaults to
                            // that id when none was found, and the pair is resolved through
                            // IdentifyAmazonMarketplaceSellerID with the shared cache. Without an
                            // id the seller is marked -1.
                            if (sellerID != string.Empty)
                            {
                                if (string.IsNullOrEmpty(currentParsedSeller))
                                    currentParsedSeller = sellerID;
                                sellerIdentified = IdentifyAmazonMarketplaceSellerID(sellerID, currentParsedSeller, AMPRCache, CountryTypes.India);
                            }
                            else
                                sellerIdentified = -1;
                        }
                    }
                    catch
                    {
                        // After an exception here sellerIdentified keeps whatever value it had, 0
                        // after the reset, so the check below rejects the offer.
                        sellerID = string.Empty;
                    }

                    // Both 0 and -1 end this offer here; the throw is caught by the per-offer
                    // handler and logged with plpID.
                    if (sellerIdentified <= 0)
                        throw new Exception("Seller could not be identified!");

                    // pull new and current prices
                    try
                    {
                        // Reads the figure that follows the hidden rupee symbol and precedes the
                        // price span; commas and any dollar sign are stripped before parsing, so
                        // "1,299.00" becomes 1299.00. A missing match gives an empty string, which
                        // decimal.Parse rejects.
                        priceNew =
                            decimal.Parse(
                                Regex.Match(currentSeller,
                                        "<span class=\"currencyINRFallback\" style=\"display:none\">&#x20b9;</span>(?<result>.+?)</span>\\s*</span>\\s*<span class=\"a-color-price\">",
                                            RegexOptions.IgnoreCase)
                                    .Groups["result"].Value.ToString().Replace("$", string.Empty)
                                    .Replace(",", string.Empty));
                        // The phrase "price not displayed" anywhere in the chunk overrides any
                        // parsed figure with 0, which leads to the basket lookup below.
                        if (Regex.IsMatch(currentSeller, "(?<result>price not displayed)", RegexOptions.IgnoreCase))
                            priceNew = 0;

                    }
                    catch
                    {
                        // -1 marks a parse failure so the second, "Rs. " prefixed pattern gets a
                        // try; a 0 from the phrase check skips it.
                        priceNew = -1;
                    }

                    if (priceNew < 0)
                    {
                        try
                        {
                            priceNew =
                                decimal.Parse(
                                    Regex.Match(currentSeller,
                                            "<span class=\"currencyINRFallback\" style=\"display:none\">Rs. </span>(?<result>.+?)</span>",
                                            RegexOptions.IgnoreCase)
                                        .Groups["result"].Value.ToString().Replace(",", string.Empty));
                            if (Regex.IsMatch(currentSeller, "(?<result>price not displayed)", RegexOptions.IgnoreCase))
                                priceNew = 0;

                        }
                        catch
                        {
                            priceNew = -1;
                        }
                    }

                    // Only a non-positive price together with one of the hidden-price phrases
                    // triggers the basket request; otherwise the offer continues with no price and
                    // only its other fields are recorded.
                    if (priceNew <= 0) //New price is not availalbe that means The seller is selling used Item
                    {
                        if (Regex.IsMatch(currentSeller, "(?<result><span>Add to cart to see price\\.<span class=\"tiny\">)", RegexOptions.IgnoreCase) ||
                                //check for used items
                            Regex.IsMatch(currentSeller, "(?<result>price not displayed)", RegexOptions.IgnoreCase) ||//check for used items 
                            Regex.IsMatch(currentSeller, "(?<result><span>Add to cart to see product details.</span>)", RegexOptions.IgnoreCase) ||
                            Regex.IsMatch(currentSeller, "(?<result>Add to cart to see product details.)", RegexOptions.IgnoreCase) ||
                            Regex.IsMatch(currentSeller, "<div class='a-column a-span2'>\\s*?(?<result>Add to cart to see product details.)\\s*?<span class='a-color-price'>", RegexOptions.IgnoreCase))
                        {
                            var updateUrl =
                                "http://www.amazon.in/gp/legacy-handle-buy-box.html";

                            // The offering id comes from the hidden add-to-cart input, first in
                            // double-quoted and then in single-quoted markup; it is the only value
                            // placed into the request URL.
                            var offeringId = Regex.Match(currentSeller,
                                "<input type=\"hidden\" name=\"offeringID.1\" value=\"(?<result>.+?)\"",
                                RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString();
                            if (string.IsNullOrEmpty(offeringId))
                                offeringId = Regex.Match(currentSeller,
                                        "<input type='hidden' name='offeringID.1' value='(?<result>.+?)'>",
                                        RegexOptions.IgnoreCase | RegexOptions.Singleline)
                                    .Groups["result"].Value.ToString();

                            var metricAsin = Regex.Match(currentSeller,
                                    "<input type=\"hidden\" name=\"(?<result>metric-asin.+?)\" value=\"1\".*?>",
                                    RegexOptions.IgnoreCase)
                                .Groups["result"].Value.ToString();

                            if (string.IsNullOrEmpty(metricAsin))
                                Regex.Match(currentSeller,
                                        "<input type='hidden' name='(?<result>metric-asin.+?)' value='1'>",
                                        RegexOptions.IgnoreCase)
                                    .Groups["result"].Value.ToString();

                            var storeName = Regex.Match(currentSeller,
                                "<input type=\"hidden\" name=\"store-name\" value=(?<result>.+?)>",
                                RegexOptions.IgnoreCase).Groups["result"].Value.ToString();

                            var basketSellerData = string.Empty;
                            var chkCount = 0;
                            // Requests the basket page at most three times. A retry happens only
                            // while the page says the cart is empty and has no price cell; three
                            // such responses stop the loop and the last one is parsed anyway.
                            do
                            {
                                chkCount++;
                                updateUrl = string.Format(
                                    "http://www.amazon.in/gp/item-dispatch/ref=dp_ebb_$merchantCount?ie=UTF8&storeID=electronics&itemCount=1&offeringID.1={0}&submit.addToCart=addToCart&signInToHUC=0",
                                    offeringId);
                                // basketRequestDetails is passed by reference so the call can fill
                                // it; it was cleared for this offer at the top of the loop.
                                basketSellerData = WebAccess.GetWebData(updateUrl, string.Empty, 2, ref basketRequestDetails, "GET", string.Empty, ParsePageTypes.BasketPage);
                            } while (chkCount < 3 && (Regex.IsMatch(basketSellerData, "your shopping cart is empty", RegexOptions.IgnoreCase) && !Regex.IsMatch(basketSellerData, "<td class=\"price\">", RegexOptions.IgnoreCase)));

                            // priceCurrent was reset to 0 for this offer, so the generic new-price
                            // parser on the basket page always runs first.
                            if (priceCurrent <= 0)
                                priceCurrent =
                                    SafeCast.GetValue(
                                        ParseOutProductData(basketSellerData, 2,
                                            RegularExpressionTypes.NewPrice), 0M);

                            // Each following pattern runs only while no positive price has been
                            // found, trying subtotal and seller-price layouts in turn; every one
                            // expects a dollar sign before the figure and passes 0 as the default.
                            if (priceCurrent <= 0)
                                priceCurrent = SafeCast.GetValue(Regex.Match(basketSellerData, "<td.+?>Your current subtotal:</td>\n\\s+?<td.+?class=small>\\$(?<result>.+?)</td>", RegexOptions.IgnoreCase).Groups["result"].Value, 0M);

                            if (priceCurrent <= 0)
                                priceCurrent = SafeCast.GetValue(Regex.Match(basketSellerData, "<b>Subtotal: <b class=\"price\">\n\\$(?<result>.+?)\n</b></b><br", RegexOptions.IgnoreCase).Groups["result"].Value, 0M);

                            if (priceCurrent <= 0)
                                priceCurrent = SafeCast.GetValue(Regex.Match(basketSellerData, "<b>Subtotal: <b class=\"price\">\n\\$(?<result>.+?)</b></b><br", RegexOptions.IgnoreCase).Groups["result"].Value, 0M);

                            if (priceCurrent <= 0)
                                priceCurrent = SafeCast.GetValue(Regex.Match(basketSellerData, "Seller's Price:<span class=\"price\"><b>\\$(?<result>.+?)</b>", RegexOptions.IgnoreCase).Groups["result"].Value, 0M);

                            if (priceCurrent <= 0)
                                priceCurrent = SafeCast.GetValue(Regex.Match(basketSellerData, ">Your current subtotal:</span></td>\\s*\n\\s*<td class=\"tiny\" align=\"right\" style=\"min-width:\\d{1,3}px width:10%\"><span class=\"numbers\">\\$(?<result>.+?)</span></td>", RegexOptions.IgnoreCase).Groups["result"].Value, 0M);

                            if (priceCurrent <= 0)
                                priceCurrent = SafeCast.GetValue(Regex.Match(basketSellerData, "<span class=\"price\"><b>\\$(?<result>.+?)</b></span><br /><span class=\"tiny\">\\-\\s*quantity:\\s*1</span><br />", RegexOptions.IgnoreCase).Groups["result"].Value, 0M);

                            // When every pattern fails, an email goes out carrying the seller id,
                            // plpID, the crawlerID app setting and both the basket and listing
                            // HTML, with the SMTP host read from app settings; the offer is still
                            // recorded without a basket price.
                            if (priceCurrent <= 0)
                            {
                                // still have nothing
                                // send AAR email with parse content
                                EmailHelper.SendEmail(
                                    String.Format("Crawler Parse Error seller:{0} plpID:{1}", sellerIdentified, plpID),
                                    String.Format(
                                        "Error pulling price from basketPage at Amazon at Crawler.ParseManager.ParseAmazonMarketPlaceRetailers sellerID:{1} crawlerID:{2} basketData:{0} webdata:{3}",
                                        basketSellerData, sellerIdentified, SafeCast.GetValue(System.Configuration.ConfigurationManager.AppSettings["crawlerID"], "UNKNOWN"), webData),
                                    "crawlerteam@crawler.example", "systems@crawler.example",
                                    SafeCast.GetValue(System.Configuration.ConfigurationManager.AppSettings["SMTPServer"], "mailhost.example"));
                            }
                        }
                    }

                    var noStock = priceNew <= 0;

                    //current price
                    if (shippingValue < 0)
                    {
                        // check for free-shipping cost
                        var shippingsvalue = Regex.Match(currentSeller, "<span class=('|\")a-color-secondary('|\")>\\s*<b>(?<result>.+?)</b>.", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString();
                        if (shippingsvalue.ToLower().Equals("free delivery"))
                            shippingValue = 0M;
                    }

                    if (shippingValue < 0)
                    {
                        try
                        {
                            // Otherwise the figure before the "Delivery" label is converted; no
                            // match gives an empty string, Convert.ToDecimal throws, and shipping
                            // stays -1. The value is recorded even when it is -1.
                            shippingValue =
                                Convert.ToDecimal(
                                    Regex.Match(currentSeller,
                                            "<span class=\"currencyINRFallback\" style=\"display:none\">(&#x20b9;|Rs.)\\s*</span>(?<result>.+?)</span></span>\\s*<span class=\"olpShippingPriceText\">Delivery</span>",
                                            RegexOptions.IgnoreCase).Groups["result"].Value.ToString().Trim());
                        }
                        catch
                        {
                            shippingValue = -1;
                        }
                    }

                    // parse product condtion
                    try
                    {
                        // Condition comes from the first of several markup layouts that yields
                        // text; newlines inside the label are removed, so "Used -\n Good" is
                        // stored as "Used - Good".
                        productCondition =
                            Regex.Match(currentSeller, "<div class=\"condition\">(?<result>[0-9a-z\\s-]+?)\n*</div>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim().Replace("\n", string.Empty);
                    }
                    catch
                    {
                        productCondition = string.Empty;
                    }
                    // The fallback patterns are case-sensitive, but their character class admits
                    // upper and lower case letters, digits, spaces and hyphens only.
                    if (string.IsNullOrEmpty(productCondition))
                        productCondition = Regex.Match(currentSeller,
                                "<span class=('|\")a-size-medium olpCondition a-text-bold('|\")>\\s*?(?<result>[0-9a-zA-Z\\s-]+?)\\s*?</span>")
                            .Groups["result"].Value.ToString().Trim().Replace("\n", string.Empty);

                    if (string.IsNullOrWhiteSpace(productCondition))
                        productCondition = Regex.Match(currentSeller,
                                "<h3 class=('|\")a-spacing-small olpCondition('|\")>\\s*?(?<result>[0-9a-zA-Z\\s-]+?)\\s*?</h3>")
                            .Groups["result"].Value.ToString().Trim().Replace("\n", string.Empty);

                    if (string.IsNullOrWhiteSpace(productCondition))
                        productCondition = Regex.Match(currentSeller,
                                "<h3 class=('|\")a-spacing-small olpCondition('|\")>\\s*?(?<result>[0-9a-zA-Z\\s-]+?)\\s*?</h3>")
                            .Groups["result"].Value.ToString().Trim().Replace("\n", string.Empty);


                    // parse shipFrom location off records if possible
                    try
                    {
                        // Takes the text after "Ships from " up to a line break, dropping an
                        // optional trailing ", United States." and link; with no match shipFrom
                        // stays empty and is still recorded.
                        shipFrom = Regex.Match(currentSeller, "Ships from (?<result>.+?)(, United States.\\s*)*(<a href.*)*\\n", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString();
                    }
                    catch
                    {
                        shipFrom = string.Empty;
                    }

                    // Delivery text is searched through a chain of availability and fast-track
                    // list layouts, each tried only while the result is still blank.
                    var pinCodeData = Regex.Match(currentSeller, "<p class=('|\")a-spacing-mini\\s*(olpAvailability)?('|\")>\\s*?(?<result>.+?)\\s*?<br>\\s*<a href=\"/[^>]+?\">", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString().Trim();
                    if (string.IsNullOrWhiteSpace(pinCodeData))
                        pinCodeData = Regex.Match(currentSeller, "<p class=\"a-spacing-mini olpAvailability\">\\s*<ul class=\"a-vertical\">\\s*<li><span class=\"a-list-item\">\\s*(?<result>.+?)\\s*</span>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString().Trim();
                    if (string.IsNullOrWhiteSpace(pinCodeData))
                        pinCodeData = Regex.Match(currentSeller, "<li class=\"olpFastTrack\"><span class=\"a-list-item\">(?<result>.+?)</span></li>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString().Trim();
                    if (string.IsNullOrWhiteSpace(pinCodeData))
                        pinCodeData = Regex.Match(currentSeller, "<ul class=\"a-vertical olpFastTrack\">\\s*<li><span class=\"a-list-item\">(?<result>.+?)</span></li>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString().Trim();
                    if (string.IsNullOrWhiteSpace(pinCodeData))
                        pinCodeData = Regex.Match(currentSeller, "<ul class=\"a-unordered-list a-vertical olpFastTrack\">\\s*<li><span class=\"a-list-item\">\\s*<b>\\s*(?<result>.+?)\\s*</span>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString().Trim();
                    if (string.IsNullOrWhiteSpace(pinCodeData))
                        pinCodeData = Regex.Match(currentSeller, "<ul class=\"a-unordered-list a-vertical olpFastTrack\">(?<result>.+?)\\s*</ul>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString().Trim();
                    // Some first matches are only a preamble: text with a countdown, a
                    // sold-and-shipped note or an arrival window is replaced by a more specific
                    // block from the same chunk. A replacement can come back empty.
                    if (pinCodeData.Contains("Order it in the next"))
                        pinCodeData = Regex.Match(currentSeller, "<li><span class=\"a-list-item\">\\s*<a href=\"[^\"]+\">(?<result>Shipping rates<\\/a>.+?)<\\/span><\\/li>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString().Trim();
                    if (pinCodeData.Contains("Sold and Shipped from"))
                        pinCodeData = Regex.Match(currentSeller, "<ul class=\"a-unordered-list a-vertical olpFastTrack\">.*?<li><span class=\"a-list-item\">\\s*(?<result>Sold and Shipped.+?)\\s* </span></li>.*?</ul>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString().Trim();
                    if (pinCodeData.Contains("Arrives between"))
                        pinCodeData = Regex.Match(currentSeller, "<div aria-expanded=[^>]+>\\s*(?<result>.+?)</div>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString().Trim();
                    // The guarantee case switches to the second list item only when the chunk also
                    // mentions select pincodes.
                    if (pinCodeData.Contains("A-to-Z guarantee") && currentSeller.Contains("to select pincodes"))
                        pinCodeData = Regex.Match(currentSeller, "<ul class=\"a-vertical olpFastTrack\">\\s*<li><span class=\"a-list-item\">[^<]+</span></li>\\s*<li><span class=\"a-list-item\">(?<result>.+?)</span></li>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString().Trim();
                    // Guarantee or scheduled-delivery text that also mentions shipping rates is
                    // replaced with the list item that runs up to the return policy link.
                    if (pinCodeData.Contains("A-to-Z guarantee") || pinCodeData.Contains("Scheduled delivery available"))
                        if (pinCodeData.Contains("Shipping rates"))
                            pinCodeData = Regex.Match(currentSeller, "<ul class=\"a-unordered-list a-vertical olpFastTrack\">.*?<span class=\"a-list-item\">\\s*(?<result><a href=.+?return policy</a>)\\s*</span></li>\\s*</ul>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString().Trim();
                    // Normalisation removes newlines and every colon, collapses runs of spaces to
                    // one, then passes the text through the class's comment and tag removal
                    // helpers.
                    pinCodeData = Regex.Replace(pinCodeData, "\n", "").Replace(":", "").Trim();
                    pinCodeData = Regex.Replace(pinCodeData, " {2,}", " ");//remove multiple consecutive spaces
                    pinCodeData = CleanRemoveHtmlComments(pinCodeData);
                    pinCodeData = CleanRemoveHtmlTags(pinCodeData);
                    // Only non-empty text gets the storefront prefix, so "In stock" becomes
                    // "Amazon (IN) - In stock"; blank text is recorded as it is.
                    if (!string.IsNullOrWhiteSpace(pinCodeData))
                    {
                        pinCodeData = string.Format("Amazon (IN) - {0}", pinCodeData);
                    }

                    // Rebate patterns depend on the resolved seller id: ids 2 and 338 have their
                    // own patterns and every other id uses the generic one. A missing match leaves
                    // rebate at 0, because decimal.Parse throws on the empty group value.
                    switch (sellerIdentified)
                    {
                        case 2:
                            string mailInRegex =
                                "<b>Mail-In Rebate:.{0,1}</b>.{0,1}See our <a .+?>special offer and get <{0,1}.*?>{0,1}\\$(?<result>.+?)</.*?>\\s{0,1}back</a> when you buy this product from Amazon\\.com</li";
                            try
                            {
                                rebate =
                                    decimal.Parse(
                                        Regex.Match(currentSeller, mailInRegex, RegexOptions.IgnoreCase).Groups["result"]
                                            .Value.ToString());
                            }
                            catch
                            {
                                rebate = 0.0M;
                            }
                            // The second pattern is tried only when the first gave nothing
                            // positive.
                            if (rebate <= 0.0M)
                            {
                                mailInRegex =
                                    "Mail-In Rebate: See our <a href=\".+?\">special offer and get <span class=\"price\">\\$(?<result>.+?)</span> back</a> when you buy this product from Amazon.com";
                                try
                                {
                                    rebate =
                                        decimal.Parse(
                                            Regex.Match(currentSeller, mailInRegex,
                                                RegexOptions.IgnoreCase).Groups["result"].Value
                                                .ToString());
                                }
                                catch
                                {
                                    rebate = 0.0M;
                                }
                            }
                            break;
                        case 338:
                            string mailInRegexJnR =
                                "<b>Mail-In Rebate:.{0,1}</b>.{0,1}See our <a .+?>special offer and get <{0,1}.*?>{0,1}\\$(?<result>.+?)</.*?>\\s{0,1}back</a> when you buy this product from Amazon\\.com</li";
                            try
                            {
                                rebate =
                                    decimal.Parse(
                                        Regex.Match(currentSeller, mailInRegexJnR, RegexOptions.IgnoreCase).Groups["result"]
                                            .Value.ToString());
                            }
                            catch
                            {
                                rebate = 0.0M;
                            }
                            // For 338 the second pattern runs only when the first produced exactly
                            // 0, and the third only when the second throws, so a value parsed by
                            // the second is kept.
                            if (rebate == 0.0M)
                            {
                                mailInRegexJnR = "<b>J&R Music and Computer World Rebates:</b> \\$(?<result>.+?)manufacturer's mail-in rebate available";
                                try
                                {
                                    rebate =
                                        decimal.Parse(
                                            Regex.Match(currentSeller, mailInRegexJnR,
                                                RegexOptions.IgnoreCase).Groups["result"].Value
                                                .ToString());
                                }
                                catch
                                {
                                    try
                                    {
                                        mailInRegexJnR = "<b>J&R Music and Computer World Rebates:</b> \\$(?<result>.+?)J&R Exclusive Rebate";
                                        rebate =
                                            decimal.Parse(
                                                Regex.Match(currentSeller, mailInRegexJnR,
                                                    RegexOptions.IgnoreCase).Groups["result"].Value
                                                    .ToString());
                                    }
                                    catch
                                    {
                                        rebate = 0.0M;
                                    }
                                }
                            }
                            break;

                        default:
                            // Parsing rebate value from Amazonlocal PLP's
                            string mailInRegexAmazonLocal =
                                "Rebates:</b> \\$(?<result>.+?) rebate";
                            try
                            {
                                // Captures the dollar figure between "Rebates:</b> $" and "
                                // rebate"; "Rebates:</b> $25.00 rebate" gives 25.00.
                                rebate =
                                    decimal.Parse(
                                        Regex.Match(currentSeller, mailInRegexAmazonLocal, RegexOptions.IgnoreCase).Groups["result"]
                                            .Value.ToString());
                            }
                            catch
                            {
                                rebate = 0.0M;
                            }
                            break;
                    }

                    // Updating the AMPRICE_AT
                    if (priceNew > 0)
                    {
                        // Records are keyed by the resolved seller id with a caret separator, as
                        // in 3843881^1299.00; the listing price is written only when positive, so
                        // a hidden price adds nothing here.
                        _parsedContent.AddParsedContent(
                            sellerIdentified + "^" + priceNew,
                            ParseDefinitionFieldTypes.AMPRICE);
                    }

                    // Updating the BASKETPRICE_AT
                    if (priceCurrent > 0)
                    {
                        // The basket price is written only when the basket lookup found a positive
                        // value.
                        _parsedContent.AddParsedContent(
                            sellerIdentified + "^" + priceCurrent,
                            ParseDefinitionFieldTypes.BASKETPRICE);
                    }

                    // Updating the AMSTOCK_AT
                    _parsedContent.AddParsedContent(sellerIdentified + "^" + pinCodeData, ParseDefinitionFieldTypes.AMSTOCK);
                    // Updating the SHIPPINGCOST
                    _parsedContent.AddParsedContent(sellerIdentified.ToString(), shippingValue.ToString(), ParseDefinitionFieldTypes.SHIPPINGCOST);

                    // Updating the PRODUCTCONDITION
                    _parsedContent.AddParsedContent(sellerIdentified + "^" + productCondition, ParseDefinitionFieldTypes.PRODUCTCONDITION);

                    // Updating the SHIPFROMLOCATION
                    _parsedContent.AddParsedContent(sellerIdentified.ToString(), shipFrom, ParseDefinitionFieldTypes.SHIPFROMLOCATION);

                    // Updating the MRIR_AT
                    if (rebate > 0)
                    {
                        // Only a positive rebate is recorded; 0 from a failed or absent match adds
                        // nothing.
                        _parsedContent.AddParsedContent(
                            sellerIdentified + "^" + rebate,
                            ParseDefinitionFieldTypes.AMREBATE1);
                    }

                    // Updating the DRIR_AT
                    if (dropInRebateDueOnPurchase > 0)
                    {
                        _parsedContent.AddParsedContent(
                            sellerIdentified + "^" + dropInRebateDueOnPurchase,
                            ParseDefinitionFieldTypes.AMREBATE2);
                    }

                    // Updating the AMPSELLERID
                    _parsedContent.AddParsedContent(sellerIdentified.ToString(), ParseDefinitionFieldTypes.AMPSELLERID);
                    }
                    catch (Exception ex)
                    {
                        // Per-offer errors, unidentified sellers included, are only logged; they
                        // never reach errorDescription, and the loop carries on with the next
                        // chunk.
                        LogController.LogFileLog(string.Format("Error while parsing data for plpID:{0} sellerID:{1}", plpID, sellerIdentified),
                            ex.ToString(), MessageType.Fail);
                    }
                }
            }
            }
            catch (Exception ex)
            {
                // Only failures outside the per-offer handler land here, such as missing markers
                // or a too-short region; message and stack trace are joined with a space.
                errorDescription = ex.Message + " " + ex.StackTrace;
            }
        }
        #endregion
    }

}
