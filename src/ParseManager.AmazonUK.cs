/*
 * Reads one marketplace product or offer-listing HTML page and turns it into offer records, each
 * passed to HandleAddParsedContent with price, shipping, availability, condition, serial text,
 * rebate, tax and seller ID. The main path looks for signs that the marketplace itself sells the
 * item. If found, it reads price and availability from the page and records a single offer; if
 * not, it throws. A second path walks the offer blocks held in results and resolves each seller
 * through AttemptRegexes and IdentifyAmazonMarketplaceSellerID against the shared AMPRCache. When
 * no price is shown it posts an add-to-cart form and reads the basket page, e-mailing an alert if
 * that fails too.
 */
using System;
using System.Collections;
using System.Text;
using System.Text.RegularExpressions;
using WeldeMex.InternetDataAccess;
using WeldeMex.PSCommonLib.Lib;
using WeldeMex.PSCommonLib.Log;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.PSWS;
using WeldeMex.WelleRix.Lib;
using WeldeMex.PSCommonLib.Types;
using System.Collections.Concurrent;
using System.Configuration;
using CountryTypes = WeldeMex.PSCommonLib.PSWS.CountryTypes;

namespace WeldeMex.WelleRix
{
    public partial class ParseManager
    {
        #region Parsing Methods Pt.6

        /// <summary>
        /// Output goes to _parsedContent through HandleAddParsedContent rather than a return value.
        /// errorDescription is empty on success and otherwise holds the message and stack trace of
        /// the exception that stopped the parse. AMPRCache is only handed on to seller lookup, and
        /// plpID only appears in log and alert text.
        /// </summary>
        public void ParseAmazonUKMarketplaceRetailers(string webData, out string errorDescription, ConcurrentDictionary<string, MarketPlaceSeller> AMPRCache, int plpID)
        {
            // inStock is set when the page carries the buy-now button markup shown in the pattern;
            // it is read only by the page-level branch below.
            bool inStock = false;
            if (Regex.IsMatch(webData, @"<input id=""buy-now-button"" name=""submit.dsv-one-click-purchase"" class=""a-button-input"" data-hover=""Place pre-order value=""Place pre-order type=""submit"">\s*<span class=""a-button-text"" aria-hidden=""true"">Place pre-order</span>\s*</span>\s*</span>", RegexOptions.IgnoreCase))
            {
                inStock = true;
            }

            // preOrderMessaging is set by the note about a stored, re-downloadable item; like
            // inStock it only gates the page-level branch.
            bool preOrderMessaging = false;
            if (Regex.IsMatch(webData, @"<div id=""howItWorks_feature_div"" class=""feature"" data-feature-name=""howItWorks"">\s*<span><b>Note:</b> After purchase, this item is stored and can be downloaded again from <a href=""[^""]+"">Your Games Library</a>.</span>\s*</div>", RegexOptions.IgnoreCase))
            {
                preOrderMessaging = true;
            }

            // The out parameter is assigned before the try, so it holds a value on every exit,
            // including the early returns.
            errorDescription = string.Empty;
            // Each element's ToString text is treated as one offer block by the loop further down.
            ArrayList results = new ArrayList();
            // localHandle chooses between the buy-box path and the page-level plus offer-list
            // path; it is fixed here and not changed afterwards.
            bool localhost = false;

            try
            {
                string result = string.Empty;
                // These locals hold one offer at a time and are reset before every record so
                // nothing carries from one offer into the next. decimal.MinusOne marks a price or
                // shipping that could not be read, and a shipping of 0 means free delivery was
                // detected.
                decimal localprice = 0;
                decimal localShipping = 0;
                int localSellerID = 0;
                string localAvailability = string.Empty;
                decimal localRebate = 0;
                decimal localSalesTax = 0;
                string localOfferID = string.Empty;
                string localMerchantAsinID = string.Empty;
                string localStorename = string.Empty;
                string localUrl = string.Empty;
                string localPost = string.Empty;
                string localURLToUse = string.Empty;
                string localPostToUse = string.Empty;
                // sb builds the add-to-cart form body; it is recreated at each reset so form
                // fields never accumulate across offers.
                StringBuilder sb;
                string warranty = string.Empty;
                // localWareHouseDeals is reset to decimal.MinusOne and is not assigned anything
                // else here, so every record carries -1 for it.
                decimal localWareHouseDeals = decimal.MinusOne;
                string localHandle = string.Empty;
                // Holds the basket page HTML returned by the add-to-cart POST and is passed to
                // HandleAddParsedContent; it stays empty when no basket fetch happened.
                string strLocalSerialNumber = string.Empty;
                // These three flags are combined below to choose between the fixed-price buy-box
                // record and the JSON-price record.
                bool buyingOptionTypeBuyBox = false;
                bool merchantIsAmazon = false;
                bool attemptPantryMatch = false;

                if (!localhost)
                {
                    #region play match

                    // Any one of three signs marks the marketplace as seller: the tabular buy box
                    // naming it under both dispatch and sold-by, the combined dispatched-and-sold
                    // sentence, or the hidden merchantID input with the shown value. Singleline
                    // lets .+? run across line breaks between table cells. When none match, the
                    // method throws and the outer catch turns that into errorDescription.
                    if (Regex.IsMatch(webData, @"id=""buybox-tabular.+?Dispatches from.+?Amazon.+?Sold by.+?Amazon.+?id=""buybox-tabular-side-sheet-content", RegexOptions.IgnoreCase | RegexOptions.Singleline)
                        || Regex.IsMatch(webData, @"Dispatched from and sold by Amazon", RegexOptions.IgnoreCase | RegexOptions.Singleline)
                        || Regex.IsMatch(webData, @"<input type=""hidden"" id=""merchantID"" name=""merchantID"" value=""A3P5ROKL5A1OLE"">", RegexOptions.IgnoreCase | RegexOptions.Singleline))
                    {
                        merchantIsAmazon = true;
                        // 135788 is the seller ID assigned in every branch where the page or offer
                        // block is recognised as sold by the marketplace itself.
                        localSellerID = 135788;
                    }

                    // The members-only text sets the third flag needed for the fixed-price branch;
                    // the match ignores case.
                    if (Regex.IsMatch(webData, @"This item is exclusively for Prime members", RegexOptions.IgnoreCase | RegexOptions.Singleline))
                    {
                        attemptPantryMatch = true;
                    }

                    // The badge check is the only flag test without IgnoreCase, so the attribute
                    // text must match exactly.
                    if (Regex.IsMatch(webData, @"<img alt=""Amazon Pantry"" src=""[^""]+"" class=""pantryBadge"" id=""pantry-badge""", RegexOptions.Singleline))
                    {
                        buyingOptionTypeBuyBox = true;
                    }

                    // All three flags must hold. For example, a page with the badge and the
                    // sold-by text but no members-only text falls through to the JSON-price branch
                    // instead.
                    if (buyingOptionTypeBuyBox && merchantIsAmazon && attemptPantryMatch)
                    {
                        // Fields are reset although nothing earlier changed them. Shipping is set
                        // to -1 because this branch never reads a delivery charge.
                        localprice = 0;
                        localShipping = decimal.MinusOne;
                        localSellerID = 135788;
                        localAvailability = string.Empty;
                        localRebate = 0;
                        localSalesTax = 0;
                        localOfferID = string.Empty;
                        localMerchantAsinID = string.Empty;
                        localStorename = string.Empty;
                        localUrl = string.Empty;
                        localPost = string.Empty;
                        localURLToUse = string.Empty;
                        localPostToUse = string.Empty;
                        sb = new StringBuilder();
                        warranty = string.Empty;
                        localWareHouseDeals = decimal.MinusOne;
                        localHandle = string.Empty;
                        // The price is taken after the pound sign in the priceblock_ourprice span.
                        // decimal.TryParse uses the current culture with thousands separators
                        // allowed, so under a UK culture "1,299.99" becomes 1299.99. A missing
                        // span gives an empty group, which fails to parse and leaves -1.
                        if (!decimal.TryParse(Regex.Match(webData, @"<span id=""priceblock_ourprice"" class=""a-size-large a-color-price"">£(?<m>[^<]+)</span>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["m"].Value, out localprice))
                        {
                            localprice = decimal.MinusOne;
                        }

                        //<span class="a-size-medium a-color-success">In Stock.</span>
                        localAvailability = Regex.Match(webData, @"<span class=""a-size-medium a-color-success"">(?<m>In Stock\.)</span>", RegexOptions.Singleline).Groups["m"].Value.Trim();
                        // If the exact "In Stock." span is absent, any success-coloured span text
                        // is accepted instead, whatever it says.
                        if (string.IsNullOrWhiteSpace(localAvailability))
                        {
                            localAvailability = Regex.Match(webData, @"<span class=""a-size-medium a-color-success"">(?<m>[^<]+)</span>", RegexOptions.IgnoreCase).Groups["m"].Value;
                        }
                        // Tags are stripped after both attempts so a fallback capture with nested
                        // markup is stored as plain text.
                        localAvailability = CleanRemoveHtmlTags(localAvailability);

                        // This records the single offer for the page; localSellerID is 135788 here
                        // and shipping stays -1.
                        HandleAddParsedContent(ref _parsedContent, localprice, localShipping, localAvailability, localWareHouseDeals, warranty, strLocalSerialNumber, localRebate, localSalesTax, localSellerID);

                        // Returning here keeps control from reaching the non-match branch, which
                        // would throw.
                        return;
                    }
                    else if (merchantIsAmazon)
                    {
                        //signal a match
                        if (!decimal.TryParse(Regex.Match(webData, "\"priceAmount\":(?<result>.+?),", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out localprice))
                        {
                            // The price is read from embedded JSON by taking everything between
                            // the priceAmount key's colon and the next comma. For example,
                            // "priceAmount":12.99, yields 12.99. A missing key or non-numeric text
                            // leaves -1.
                            localprice = decimal.MinusOne;
                        }

                        // The pattern skips an optional "Only N left" prefix and captures up to
                        // the last period before the next tag. For example, "Only 3 left in
                        // stock." yields "in stock". The capture is trimmed and then stripped of
                        // tags.
                        localAvailability = Regex.Match(webData, @"<span class=""(a-size-medium a-color-(success|state)|a-color-price a-text-bold)"">\s*(Only \d+ left)?\s*(?<result>[^<]+)\.", RegexOptions.Singleline).Groups["result"].Value.Trim();
                        localAvailability = CleanRemoveHtmlTags(localAvailability);

                        // When the coloured-span pattern finds nothing, the text of the first span
                        // inside the availability div is taken, lazily, up to its closing tag.
                        if (string.IsNullOrEmpty(localAvailability))
                        {
                            localAvailability = Regex.Match(webData, @"<div id=""availability"" class=""[^""]+"">\s*<span class=""[^""]+"">\s*(?<result>.+?)\s*</span>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
                        }

                        // In this branch the condition field passed on as warranty holds the JSON
                        // buyingOptionType string rather than a condition read from markup.
                        warranty = Regex.Match(webData, "\"buyingOptionType\":\"(?<result>.+?)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;

                        // Either FREE delivery attribute sets shipping to 0. Anything else leaves
                        // it unknown at -1, because no paid delivery amount is parsed in this
                        // branch.
                        if (Regex.IsMatch(webData, @"data-csa-c-delivery-price=""FREE""", RegexOptions.IgnoreCase | RegexOptions.Singleline)
                            || Regex.IsMatch(webData, @"data-csa-c-delivery-price=""FREE delivery""", RegexOptions.IgnoreCase | RegexOptions.Singleline))
                        {
                            localShipping = 0;
                        }
                        else
                        {
                            localShipping = decimal.MinusOne;
                        }
                        // This records one offer for the marketplace seller with the JSON price
                        // and any availability found.
                        HandleAddParsedContent(ref _parsedContent, localprice, localWareHouseDeals, localAvailability, localShipping, warranty, strLocalSerialNumber, localRebate, localSalesTax, localSellerID);

                        // The return keeps control away from the throwing else branch.
                        return;
                    }
                    else
                    {
                        //signal a NON match
                        throw new Exception("No EndMoreBuyingChoices end tag could not be found in data. Data length = " + webData.Length);
                    }

                    #endregion
                }
                else
                {
                    // In the page-level path one offer is recorded only when the buy button or the
                    // download note was seen earlier; otherwise control goes straight to the
                    // offer-block loop.
                    if (inStock || preOrderMessaging)
                    {
                        localprice = 0;
                        localShipping = decimal.MinusOne;
                        localAvailability = string.Empty;
                        localRebate = 0;
                        localSalesTax = 0;
                        localOfferID = string.Empty;
                        localMerchantAsinID = string.Empty;
                        localStorename = string.Empty;
                        localUrl = string.Empty;
                        localPost = string.Empty;
                        localURLToUse = string.Empty;
                        localPostToUse = string.Empty;
                        sb = new StringBuilder();
                        warranty = string.Empty;
                        localWareHouseDeals = decimal.MinusOne;
                        localHandle = string.Empty;
                        // The seller is recognised only by the merchant-info sold-by text in the
                        // pattern. Any other page gets -1, and the throw below is caught by the
                        // outer catch, which ends the whole method before the offer loop runs.
                        if (Regex.IsMatch(webData, @"<div id=""merchant-info"" class=""a-section a-spacing-mini"">\s*Sold by Amazon Media EU [^<]+</div>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
                            localSellerID = 135788;
                        else
                            localSellerID = -1;

                        if (localSellerID <= 0)
                        {
                            throw new Exception("Seller could not be identified!");
                        }

                        // The price is taken from the labelled price row. When the capture is
                        // empty, localprice keeps the 0 from the reset above rather than -1, and a
                        // non-numeric capture also becomes 0 through SafeCast's default.
                        string sPrice = Regex.Match(webData, @"<tr id=""priceblock_ourprice_row"">\s*<td id=""priceblock_ourprice_lbl"" class=""a-color-secondary a-size-base a-text-right a-nowrap"">Price:</td>\s*<td class=""a-span12"">\s*<span id=""priceblock_ourprice"" class=""a-size-medium a-color-price"">\£(?<result>[^<]+)</span>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim();
                        if (!string.IsNullOrEmpty(sPrice))
                            localprice = SafeCast.GetValue(sPrice, decimal.Zero);

                        // Availability is only read from the exact availability div and success
                        // span shown; no fallback pattern is tried here.
                        localAvailability = Regex.Match(webData, @"<div id=""availability"" class=""a-section a-spacing-none"">\s*<span class=""a-size-medium a-color-success"">(?<result>[^<]+)</span>\s*</div>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim();

                        HandleAddParsedContent(ref _parsedContent, localprice, localShipping, localAvailability, localWareHouseDeals, warranty, strLocalSerialNumber, localRebate, localSalesTax, localSellerID);
                    }

                    // Each element of results is parsed as one offer block with its own seller,
                    // price, shipping, condition, availability and rebate.
                    if (results.Count > 0)
                    {
                        //parse the data
                        for (int x = 0; x < results.Count; x++)
                        {
                            // The per-offer try means a failure in one block is logged and skipped
                            // while the remaining blocks are still parsed.
                            try
                            {
                                // Every field is reset per block. Shipping starts at 0 here, but
                                // TryParse overwrites it further down before any use.
                                localprice = 0;
                                localShipping = 0;
                                localSellerID = 0;
                                localAvailability = string.Empty;
                                localRebate = 0;
                                localSalesTax = 0;
                                localOfferID = string.Empty;
                                localMerchantAsinID = string.Empty;
                                localStorename = string.Empty;
                                localUrl = string.Empty;
                                localPost = string.Empty;
                                localURLToUse = string.Empty;
                                localPostToUse = string.Empty;
                                sb = new StringBuilder();
                                warranty = string.Empty;
                                localWareHouseDeals = decimal.MinusOne;
                                localHandle = string.Empty;

                                // result is the trimmed text of the current offer block and is the
                                // input for every pattern in this loop, except the basket price
                                // patterns.
                                result = results[x].ToString().Trim();
                                string sellerData = string.Empty;
                                try
                                {
                                    // The seller token is 6 to 16 letters or digits after seller=
                                    // and before a quote. If that is missing, the same length of
                                    // token is taken from a logo file name of the form
                                    // logo._TOKEN_.gif with width 90.
                                    sellerData = Regex.Match(result, @"seller=(?<result>[0-9a-z]{6,16})""", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();
                                    if (sellerData == string.Empty)
                                    {
                                        sellerData = Regex.Match(result, @"logo._(?<result>[0-9a-z]{6,16})_.gif"" width=""90""", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();
                                    }
                                    // The ordered patterns all capture a group named result
                                    // holding the seller's display name, taken from logo alt text,
                                    // link text or the seller-name heading. The value returned is
                                    // used as sellerLogo in the lookups below.
                                    string sellerLogo = AttemptRegexes(result, new string[]{
                                        "ecx\\.images\\-amazon\\.com/images/[0-9a-z]/\\d+/merchants/logos/(([0-9a-z\\-_]+._[0-9a-z]+?_)|([0-9a-z\\-%])+)\\.(gif|jpg|jpeg|bmp|tif|tiff|png)\"(\\s*width=\"\\d+\")*\\s*alt=\"(?<result>[0-9a-z\\s\\-_,\\.!'/&]+?)\"(\\s*height=\"\\d+\")*\\s*border=\"0\" />",
                                        "ecx\\.images\\-amazon\\.com/images/[0-9a-z]/(([0-9a-z\\-_/]+._[0-9a-z]+?_)|([0-9a-z\\-%/])+)\\.(gif|jpg|jpeg|bmp|tif|tiff|png)\"(\\s*(width|height)=\"\\d+\")*\\s*alt=\"(?<result>[0-9a-z\\s\\-_,\\.!'/&]+?)\"(\\s*(width|height)=\"\\d+\")*\\s*border=\"0\" />",
                                        @"seller=[0-9a-z]+""><b>(?<result>[0-9a-z\s\-_,\.!'/&]+?)</b></a>",
                                        "ecx\\.images\\-amazon\\.com/images/[0-9a-z]/(([0-9a-z\\-_/]+._[0-9a-z]+?_)|([0-9a-z\\-%/])+)\\.(gif|jpg|jpeg|bmp|tif|tiff|png)\"(\\s*(width|height)=\"\\d+\")*\\s*alt=\"(?<result>[0-9a-z\\s\\-_,\\.!'/&]+?)\"(\\s*title=\".+\")*(\\s*(width|height)=\"\\d+\")*\\s*border=\"0\" />",
                                        @"seller=[0-9a-z]+"">(<b>)?(?<result>[0-9a-z\s\-_,\.!'/&]+?)(</b>)?</a>",
                                        @"<h3 class=""a-spacing-none olpSellerName"">\s*<img alt=""(?<result>[^""]+)"" src=""https://images-eu.ssl-images-amazon.com/images/[^""]+"" width=""\d+"" height=""\d+""/>\s*</h3>",
                                        @"<h3 class=""a-spacing-none olpSellerName"">\s*<span class=""a-size-medium a-text-bold"">(?<result>.+?)</span>",
                                        @"olpSellerColumn"" role=""gridcell"">undefined<h3 class=""a-spacing-none olpSellerName"">undefined<span class=""a-size-medium a-text-bold"">undefined<a href=""[^""]+"">(?<result>[^<]+)",
                                        @"olpSellerName"">undefined<img alt=""(?<result>[^""]+)"});

                                    // Any of these image identifiers in the block fixes the seller
                                    // as 135788 before any cache lookup, so the lookups below are
                                    // skipped for that block.
                                    if (Regex.IsMatch(result, @"V192209055", RegexOptions.IgnoreCase) || Regex.IsMatch(result, @"V45452331", RegexOptions.IgnoreCase)
                                        || Regex.IsMatch(result, @"ecx\.images-amazon\.com/images/I/01pSGAIMN3L\.gif", RegexOptions.IgnoreCase)
                                        || Regex.IsMatch(result, @"images-eu\.ssl-images-amazon\.com/images/I/01pSGAIMN3L\.gif", RegexOptions.IgnoreCase))
                                    {
                                        localSellerID = 135788;
                                    }

                                    // The lookup runs only when a token was found and no ID is set
                                    // yet. It uses the token, the display name and the shared
                                    // AMPRCache for the UK.
                                    if (sellerData != string.Empty && localSellerID <= 0 && sellerData != string.Empty)
                                    {
                                        localSellerID = IdentifyAmazonMarketplaceSellerID(sellerData, sellerLogo, AMPRCache, CountryTypes.UnitedKingdom);
                                    }

                                    // When no display name was found, the token is used as both
                                    // token and name in a second lookup. Otherwise an ID still at
                                    // 0 becomes -1. For example, a token plus a name with a lookup
                                    // result of 0 ends as -1 and the block is rejected below.
                                    if (!string.IsNullOrEmpty(sellerData) && localSellerID <= 0 && string.IsNullOrEmpty(sellerLogo))
                                    {
                                        if (string.IsNullOrEmpty(sellerLogo))
                                            sellerLogo = sellerData;
                                        localSellerID = IdentifyAmazonMarketplaceSellerID(sellerData, sellerLogo, AMPRCache, CountryTypes.UnitedKingdom);
                                    }
                                    else if (localSellerID == 0)
                                    {
                                        localSellerID = -1;
                                    }
                                }
                                catch
                                {
                                    // Any exception during seller detection clears the token.
                                    // localSellerID keeps whatever value it had reached, so a 0
                                    // still leads to the throw below.
                                    sellerData = string.Empty;
                                }

                                // This exception is caught by the per-offer catch, so an
                                // unidentified seller costs only this block.
                                if (localSellerID <= 0)
                                {
                                    throw new Exception("Seller could not be identified!");
                                }

                                //parse out data here...
                                if (Regex.IsMatch(result, @"(?<result><span>Add to cart to see price\.<span class=""tiny"">)", RegexOptions.IgnoreCase)
                                    || Regex.IsMatch(result, @"(?<result>price not displayed)", RegexOptions.IgnoreCase))
                                {
                                    // Both hidden-price phrases give a price of 0, but only the
                                    // add-to-cart phrase leads to the basket lookup below.
                                    localprice = 0;
                                }
                                else
                                {
                                    // Three patterns are tried in order, each only if the previous
                                    // one fails to parse. The first skips one non-word currency
                                    // character and drops $ and commas. For example, <span
                                    // class="price">£1,049.00</span> yields 1049.00. The second
                                    // reads the pound amount from the olpOfferPrice span.
                                    if (!decimal.TryParse(Regex.Match(result, "<span class=\"{0,1}price\"{0,1}>\\W(?<result>.+?)</span>", RegexOptions.IgnoreCase).Groups["result"].Value.Replace("$", string.Empty).Replace(",", string.Empty), out localprice))
                                    {
                                        if (!decimal.TryParse(Regex.Match(result, @"<span class=('|"")a-size-large a-color-price olpOfferPrice a-text-bold('|"")>\s*?£(?<result>.+?)\s*?</span>", RegexOptions.IgnoreCase).Groups["result"].Value.Replace("$", string.Empty).Replace(",", string.Empty), out localprice))
                                        {
                                            // The last attempt allows up to two characters before
                                            // a digits.digits amount, so a currency sign and space
                                            // in front of 12.50 are passed over. If all three
                                            // fail, the price is -1.
                                            if (!decimal.TryParse(Regex.Match(result, @"olpOfferPrice a-text-bold"">\s*.?.?(?<m>\d+\.\d+)", RegexOptions.IgnoreCase).Groups["m"].Value, out localprice))
                                            {
                                                localprice = decimal.MinusOne;
                                            }
                                        }
                                    }
                                }

                                // tries counts the add-to-cart POST attempts for this block.
                                int tries;
                                // The basket route runs only when no positive price was read and
                                // the block carries the add-to-cart phrase.
                                if (localprice <= 0 && Regex.IsMatch(result, @"(?<result><span>Add to cart to see price\.<span class=""tiny"">)", RegexOptions.IgnoreCase))
                                {
                                    // The form is posted to this fixed legacy buy-box address.
                                    localUrl = "http://www.amazon.co.uk/gp/legacy-handle-buy-box.html";
                                    // What is captured is the input's name, such as offering-id
                                    // followed by its suffix, because that name is later sent as a
                                    // field set to 1. The fallback instead sends offeringID.1 with
                                    // the value of the single-quoted input.
                                    string localOfferValue = "1";
                                    localOfferID = Regex.Match(result, @"<input type=""hidden"" name=""(?<result>offering-id.+?)"" value=""1"".*?>", RegexOptions.IgnoreCase).Groups["result"].Value.ToString();
                                    if (string.IsNullOrEmpty(localOfferID))
                                    {
                                        localOfferID = "offeringID.1";
                                        localOfferValue = Regex.Match(result, @"<input type='hidden' name='offeringID.1' value='(?<result>.+?)'>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString();
                                    }

                                    // The metric-asin input name is captured the same way, first
                                    // from a double-quoted input and then from a single-quoted
                                    // one.
                                    localMerchantAsinID = Regex.Match(result, @"<input type=""hidden"" name=""(?<result>metric-asin.+?)"" value=""1"".*?>", RegexOptions.IgnoreCase).Groups["result"].Value.ToString();
                                    if (string.IsNullOrEmpty(localMerchantAsinID))
                                    {
                                        localMerchantAsinID = Regex.Match(result, @"<input type='hidden' name='(?<result>metric-asin.+?)' value='1'>", RegexOptions.IgnoreCase).Groups["result"].Value.ToString();
                                    }

                                    // The store-name value is captured with or without quotes
                                    // around it and URL encoded for the form body.
                                    localStorename = System.Web.HttpUtility.UrlEncode(Regex.Match(result, @"<input type=""hidden"" name=""store-name"" value=""?(?<result>[^"">]*)", RegexOptions.IgnoreCase).Groups["result"].Value.ToString());

                                    // The body is built as
                                    // coliid=&colid=&OFFERNAME=OFFERVALUE&ASINNAME=1&store-name=VALUE&submit.add-to-cart.x=16&submit.add-to-cart.y=5,
                                    // with the names captured above put in place.
                                    sb.Append(@"coliid=&");
                                    sb.Append(@"colid=&");
                                    sb.Append(localOfferID);
                                    sb.Append("=" + localOfferValue + "&");
                                    sb.Append(localMerchantAsinID);
                                    sb.Append(@"=1&");
                                    sb.Append(@"store-name=");
                                    sb.Append(localStorename);
                                    sb.Append(@"&submit.add-to-cart.x=16&submit.add-to-cart.y=5");
                                    localPost = sb.ToString();

                                    tries = 0;

                                    // The POST is repeated up to three times while the response
                                    // still says the cart is empty. localHandle is passed by ref,
                                    // so any value one call sets is handed to the next.
                                    do
                                    {
                                        tries++;
                                        strLocalSerialNumber = WebAccess.GetWebData(localUrl, localPost,
                                            2, ref localHandle, "POST", string.Empty,
                                            ParsePageTypes.AmazonUKMarketPlaceRetailerBasket);

                                    } while (tries < 3 && Regex.IsMatch(strLocalSerialNumber, @"your shopping cart is empty", RegexOptions.IgnoreCase));

                                    // Basket subtotal patterns are tried one after another, each
                                    // only while the price is still 0 or less. SafeCast returns 0
                                    // when a capture is empty or not numeric, which lets the next
                                    // pattern run.
                                    if (localprice <= 0)
                                    {
                                        localprice = SafeCast.GetValue(Regex.Match(strLocalSerialNumber, @"<td.+?>Your current subtotal:</td>" + "\n" + @"\s+?<td.+?class=small>\$(?<result>.+?)</td>", RegexOptions.IgnoreCase).Groups["result"].Value, decimal.Zero);
                                    }

                                    if (localprice <= 0)
                                    {
                                        // This pattern and the next differ only in whether a
                                        // newline follows the amount before the closing tags.
                                        localprice = SafeCast.GetValue(Regex.Match(strLocalSerialNumber, @"<b>Subtotal: <b class=""price"">" + "\n" + @"\$(?<result>.+?)" + "\n" + @"</b></b><br", RegexOptions.IgnoreCase).Groups["result"].Value, decimal.Zero);

                                    }
                                    if (localprice <= 0)
                                    {
                                        localprice = SafeCast.GetValue(Regex.Match(strLocalSerialNumber, @"<b>Subtotal: <b class=""price"">" + "\n" + @"\$(?<result>.+?)</b></b><br", RegexOptions.IgnoreCase).Groups["result"].Value, decimal.Zero);
                                    }
                                    if (localprice <= 0)
                                    {
                                        // This pattern falls back to the seller's price line in
                                        // the basket when no subtotal line matched.
                                        localprice = SafeCast.GetValue(Regex.Match(strLocalSerialNumber, @"Seller's Price:<span class=""price""><b>\$(?<result>.+?)</b>", RegexOptions.IgnoreCase).Groups["result"].Value, decimal.Zero);

                                    }
                                    if (localprice <= 0)
                                    {
                                        // This matches a subtotal laid out as a table cell,
                                        // allowing a width of one to three digits.
                                        localprice = SafeCast.GetValue(Regex.Match(strLocalSerialNumber, @">Your current subtotal:</span></td>\s*" + "\n" + @"\s*<td class=""tiny"" align=""right"" style=""min-width:\d{1,3}px width:10%""><span class=""numbers"">\$(?<result>.+?)</span></td>", RegexOptions.IgnoreCase).Groups["result"].Value, decimal.Zero);
                                    }

                                    if (localprice <= 0)
                                    {
                                        // This matches a price line followed by a quantity of
                                        // exactly 1.
                                        localprice = SafeCast.GetValue(Regex.Match(strLocalSerialNumber, @"<span class=""price""><b>\$(?<result>.+?)</b></span><br /><span class=""tiny"">\-\s*quantity:\s*1</span><br />", RegexOptions.IgnoreCase).Groups["result"].Value, decimal.Zero);
                                    }
                                    if (localprice <= 0)
                                    {
                                        // As a last resort, the basket page goes to
                                        // ParseOutProductData with the basket-price expression
                                        // type, and its result is cast with 0 as the default.
                                        localprice = SafeCast.GetValue(ParseOutProductData(
                                            strLocalSerialNumber,
                                            2,
                                            RegularExpressionTypes.AmazonPriceFromBasket), decimal.Zero);
                                    }
                                    if (localprice <= 0)
                                    {
                                        // If the basket gave no price, an alert goes out naming
                                        // seller and plpID, with the crawlerID setting (UNKNOWN if
                                        // absent), the full basket HTML and the page HTML. The
                                        // SMTP server comes from settings with a default. The
                                        // offer is still recorded afterwards with its non-positive
                                        // price.
                                        EmailHelper.SendEmail(
                                            "Crawler Parse Error seller:" + localSellerID + " plpID:" + plpID,
                                            "Error pulling price from basketPage at Amazon at Crawler.ParseManager.ParseAmazonMarketPlaceRetailers sellerID:" + localSellerID + " crawlerID:" + SafeCast.GetValue(
                                                System.Configuration.ConfigurationManager.AppSettings["crawlerID"],
                                                "UNKNOWN") + " basketData:" + strLocalSerialNumber + " webdata:" +
                                            webData,
                                            "crawlerteam@mail.example", "systems@mail.example",
                                            SafeCast.GetValue(
                                                System.Configuration.ConfigurationManager.AppSettings["SMTPServer"],
                                                "smtp.mail.example"));
                                    }
                                }

                                //"<span class="price_shipping">+ $4.99 Expedited</span>"

                                if (!decimal.TryParse(Regex.Match(result, @"<span class=""price_shipping"">\+\s*\W(?<result>.+?)</span>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString(), out localShipping))
                                {
                                    // The shipping pattern skips one currency character after the
                                    // plus sign. For example, "+ £3.49</span>" yields 3.49. Any
                                    // capture that does not parse leaves -1, which starts the
                                    // fallbacks below.
                                    localShipping = decimal.MinusOne;
                                }

                                // Each free-delivery wording below is tried only while shipping is
                                // still unknown, and it sets shipping to 0.
                                if (localShipping < 0 && Regex.Match(result, @"this item ships for <b>(?<result>FREE) with Super Saver Shipping</b>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToLower() == "free")
                                {
                                    localShipping = decimal.Zero;
                                }

                                if (localShipping < 0)
                                {
                                    // The UK free-delivery sentence is compared in lower case, so
                                    // any capitalisation of FREE qualifies.
                                    if (Regex.Match(result, @"this item <b>Delivered (?<result>FREE) in the UK</b>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().ToLower() == "free")
                                    {
                                        localShipping = decimal.Zero;
                                    }
                                }

                                if (localShipping < 0)
                                {
                                    //<span class="a-color-secondary">&nbsp;<b>3.49</b>
                                    string strShipping = string.Empty;
                                    // The secondary-colour span is read first as an ampersand
                                    // entity followed by bold text, and then as plain span text.
                                    strShipping = Regex.Match(result, @"<span class=('|"")a-color-secondary('|"")>\s*?&\s*?<b>(?<result>.+?)</b>.", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString();
                                    if (string.IsNullOrEmpty(strShipping))
                                    {
                                        strShipping = Regex.Match(result, @"<span class=('|"")a-color-secondary('|"")>\s*(?<result>.+?)\s*</span>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString();
                                    }
                                    // Only the exact text "free delivery", in any case, counts. A
                                    // numeric amount found in this span is not used as the
                                    // shipping charge.
                                    if(strShipping.ToLower().Equals("free delivery"))
                                    {
                                        localShipping = decimal.Zero;
                                    }
                                }

if (localShipping < 0)
{
	// Finally the olpShippingPrice span is read after the pound sign. For example, £2.80 gives
	// 2.80, while no match keeps shipping at -1.
	if (!decimal.TryParse(Regex.Match(result, @"<span class=""olpShippingPrice"">\£(?<result>[0-9\.,]+?)</span>", RegexOptions.IgnoreCase).Groups["result"].Value.ToString().Trim(), out localShipping))
	{
		localShipping = decimal.MinusOne;
	}
}

                                // The condition, such as "Used - Acceptable", is stored in
                                // warranty. Three markups are tried in order, each only when the
                                // previous one gave nothing, and newlines are removed from the
                                // later two captures.
                                warranty = Regex.Match(result, @"<div class=""condition"">(?<result>[0-9a-z\s-]+?)\n*</div>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();
                                if (string.IsNullOrEmpty(warranty))
                                {
                                    warranty = Regex.Match(result, @"<span class=('|"")a-size-medium olpCondition a-text-bold('|"")>\s*?(?<result>[0-9a-zA-Z\s-]+?)\s*?</span>").Groups["result"].Value.ToString().Trim().Replace("\n", string.Empty);
                                }
                                if (string.IsNullOrWhiteSpace(warranty))
                                {
                                    //Used - Acceptable
                                    warranty = Regex.Match(result, @"<h3 class=('|"")a-spacing-small olpCondition('|"")>\s*?(?<result>[0-9a-zA-Z\s-]+?)\s*?</h3>").Groups["result"].Value.ToString().Trim().Replace("\n", string.Empty);
                                }

                                // Availability is sought across the old and new offer-listing
                                // layouts with the patterns in this order, and the returned text
                                // has HTML comments removed afterwards.
                                localAvailability = AttemptRegexes(result, new string[] {
                                    "<b>Delivery:</b>(?<result>.+?)See\\s*<a href.+?</div>",
                                    "class=\"availability\">\n\\s*<ul>\n\\s*<li>(<strong>)*(?<result>.+?)(</strong>)*\\n*\\s*?</li>",
                                    "<div class=\"availability\">\\n\\s*<b>Shipping:</b>(?<result>.+?)\n",
                                    "<div class=\"availability\">\\s*\n\\s*(?<result>.+?)\\s*\n\\s*",
                                    "<div class=\"olpAvailability\">\\s*?(?<result>.+?)\\s*?<span id=",
                                    "<div class=\"olpAvailability\">\\s*?(?<result>.+?)\\s*?(Dispatched from.+?|Expedited shipping.+?)?<br>",
                                    "<div class=\"olpAvailability\">\\s*?(?<result>.+?)\\s*?<br>",
                                    @"<ul class=""a-unordered-list a-vertical olpFastTrack"">\s*<li><span class=""a-list-item"">(?<result>[^<]+)",
                                    "<p class=('|\")a-spacing-mini\\s*(olpAvailability)?('|\")>\\s*?<ul class=\"a-vertical\">\\s*?<li><span class=\"a-list-item\">\\s*?(?<result>.+?)\\s*?</span></li>",
                                    "<p class=('|\")a-spacing-mini\\s*(olpAvailability)?('|\")>\\s*?<ul class=\"a-vertical\">\\s*?<li><span class=\"a-list-item\">\\s*?(?<result>.+?)\\s*?</span></li>",
                                    "<li class=\"olpFastTrack\"><span class=\"a-list-item\">(?<match>.+?)</span></li>",
                                    "<ul\\s*class=\"(a-unordered-list )?a-vertical\\s*olpFastTrack\">\\s*<li><span\\s*class=\"a\\s*-\\s*list\\s*-\\s*item\">(?<match>[^<]+)</span></li>",
                                    "(?<result>Temporarily out of stock)",
                                    @"<ul class=""a-unordered-list a-vertical olpFastTrack"">\s*<li><span class=""a-list-item"">(?<result>.+?)</span>"});
                                localAvailability = CleanRemoveHtmlComments(localAvailability);

                                // Rebate patterns depend on the seller ID. Each uses
                                // decimal.Parse, so an empty or malformed capture throws and the
                                // catch sets the rebate to 0.
                                string rebateData = string.Empty;
                                //Mail-In Rebate: </b>See our <a href="/gp/feature.html/002-0780433-0968855?ie=UTF8&amp;docId=1000421691">special offer and get $80.00 back</a> when you buy this product from Amazon.com</li>
                                switch (localSellerID)
                                {
                                    // For the marketplace seller, the mail-in rebate link text is
                                    // tried first, then the variant with the amount in a price
                                    // span, but only if the first gave nothing positive.
                                    case 135788:
                                        rebateData = @"<b>Mail-In Rebate:.{0,1}</b>.{0,1}See our <a .+?>special offer and get <{0,1}.*?>{0,1}\$(?<result>.+?)</.*?>\s{0,1}back</a> when you buy this product from Amazon\.com</li";
                                        try
                                        {
                                            localRebate = decimal.Parse(Regex.Match(result, rebateData, RegexOptions.IgnoreCase).Groups["result"].Value.ToString());
                                        }
                                        catch
                                        {
                                            localRebate = 0;
                                        }
                                        if (localRebate <= 0)
                                        {
                                            rebateData = @"Mail-In Rebate: See our <a href="".+?"">special offer and get <span class=""price"">\$(?<result>.+?)</span> back</a> when you buy this product from Amazon.com";
                                            try
                                            {
                                                localRebate = decimal.Parse(Regex.Match(result, rebateData, RegexOptions.IgnoreCase).Groups["result"].Value.ToString());
                                            }
                                            catch
                                            {
                                                localRebate = 0;
                                            }
                                        }
                                        break;
                                    // For seller 338 the general mail-in pattern comes first. When
                                    // it yields 0, two retailer-specific rebate phrases are tried,
                                    // the second only if parsing the first throws.
                                    case 338:
                                        rebateData = @"<b>Mail-In Rebate:.{0,1}</b>.{0,1}See our <a .+?>special offer and get <{0,1}.*?>{0,1}\$(?<result>.+?)</.*?>\s{0,1}back</a> when you buy this product from Amazon\.com</li";
                                        try
                                        {
                                            localRebate = decimal.Parse(Regex.Match(result, rebateData, RegexOptions.IgnoreCase).Groups["result"].Value.ToString());
                                        }
                                        catch
                                        {
                                            localRebate = 0;
                                        }
                                        if (localRebate == 0)
                                        {
                                            try
                                            {
                                                rebateData = @"<b>J&R Music and Computer World Rebates:</b> \$(?<result>.+?)manufacturer's mail-in rebate available";
                                                localRebate = decimal.Parse(Regex.Match(result, rebateData, RegexOptions.IgnoreCase).Groups["result"].Value.ToString());
                                            }
                                            catch
                                            {
                                                try
                                                {
                                                    rebateData = @"<b>J&R Music and Computer World Rebates:</b> \$(?<result>.+?)J&R Exclusive Rebate";
                                                    localRebate = decimal.Parse(Regex.Match(result, rebateData, RegexOptions.IgnoreCase).Groups["result"].Value.ToString());
                                                }
                                                catch
                                                {
                                                    localRebate = 0;
                                                }
                                            }
                                        }
                                        break;
                                    // All other sellers use one generic "Rebates:" pattern, and a
                                    // miss gives 0.
                                    default:
                                        rebateData = @"Rebates:</b> \$(?<result>.+?) rebate";
                                        try
                                        {
                                            localRebate = decimal.Parse(Regex.Match(result, rebateData, RegexOptions.IgnoreCase).Groups["result"].Value.ToString());
                                        }
                                        catch
                                        {
                                            localRebate = 0;
                                        }
                                        break;
                                }

                                // The offer is recorded with whatever values were found; shipping
                                // of -1 or a non-positive price still produces a record.
                                HandleAddParsedContent(ref _parsedContent, localprice, localShipping, localAvailability, localWareHouseDeals, warranty, strLocalSerialNumber, localRebate, localSalesTax, localSellerID);
                            }
                            catch (Exception ex)
                            {
                                // The failure is logged at error level with plpID and the seller
                                // ID reached so far, and the loop moves on to the next block.
                                LogController.LogFileLog(string.Format("Error while parsing data for plpID:{0} sellerID:{1}", plpID, localSellerID), ex.ToString(), MessageType.Error);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception outside the per-offer catch, including the seller and non-match
                // throws, ends the parse and is reported only through errorDescription.
                errorDescription = ex.Message + " " + ex.StackTrace;
            }
        }

        #endregion

    }
}
