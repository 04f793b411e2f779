/*
 * Extracts per-seller offer data from a marketplace offer-listing page and records it in the
 * shared _parsedContent, keyed by a numeric seller ID. The page text is first narrowed to the
 * block between the more-buying-choices markers and cut into one HTML fragment per offer row. Each
 * row then goes through seller identification against AMPRCache, price, shipping, condition and
 * availability extraction, and is handed to HandleAddParsedContent. When the marker block is
 * absent, the whole page is instead checked for an offer both sold and prime-badged by the
 * marketplace itself, which is recorded under a fixed seller ID. A failure inside one row is
 * logged and skips only that seller; any other failure ends the method with its message and stack
 * trace in errorDescription.
 */
using System;
using System.Collections;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

using WeldeMex.PriteRel;
using WeldeMex.PriteRel.Log;
using WeldeMex.PriteRel.Lib;
using WeldeMex.PriteRel.PSWS;
using WeldeMex.PriteRel.Types;
using WeldeMex.InternetDataAccess;
using WeldeMex.WelleRix.Lib;
using WeldeMex.WelleRix.Types;

namespace WeldeMex.WelleRix
{
    public partial class ParseManager
    {
        /// <summary>
        /// webData is the full page text, AMPRCache is passed on unchanged to seller lookup, and
        /// plpID appears only in log and alert text. Results are written to _parsedContent rather
        /// than returned, and errorDescription stays empty unless an exception escapes the per-row
        /// handling.
        /// </summary>
        public void ParseAmazonNLMarketplaceRetailers(string webData, out string errorDescription, System.Collections.Concurrent.ConcurrentDictionary<string, MarketPlaceSeller> AMPRCache, int plpID)
        {
            // The out parameter is set before anything can throw, so callers always get a value;
            // empty means the page was processed without a method-level failure.
            errorDescription = string.Empty;
            string data = string.Empty;
            string startTag = string.Empty;
            string endTag = string.Empty;
            // These positions are reused: first to bound the buying-choices region inside webData,
            // then to slice individual offer rows out of that region.
            int pos1 = 0;
            int pos2 = 0;
            int pos3 = 0;

            // Holds one raw HTML fragment per offer row, in the order the rows appear on the page.
            ArrayList sellerRowArray = new ArrayList();
            // Set to false when the buying-choices start marker is missing, which switches
            // processing to the single own-offer branch instead of the row loop.
            bool render3rdPartyRetailersFlag = true;

            try
            {
                // Get Amazon region data
                startTag = "~morebuyingchoices~";
                endTag = "~endmorebuyingchoices~";

                // IndexOf gives -1 when the marker is absent; any result of zero or less is
                // handled as no third-party offer block.
                pos1 = webData.IndexOf(startTag);
                if (pos1 <= 0)
                {
                    render3rdPartyRetailersFlag = false;
                }
                else
                {
                    // The end marker is searched only after the start marker, so a stray end
                    // marker earlier in the page is ignored.
                    pos2 = webData.IndexOf(endTag, pos1);
                    if (pos2 <= pos1)
                    {
                        // A start marker without a matching end marker is a failure for the whole
                        // page; the throw is caught at the bottom and reported through
                        // errorDescription.
                        throw new Exception("No EndMoreBuyingChoices end tag could not be found in data. Data length = " + webData.Length.ToString());
                    }

                    else
                    {
                        // Moves pos2 forward to the last end marker in the page, searching each
                        // time from 10 characters past the current one. For example, end markers
                        // at 900 and 4000 give pos2 = 900, then 4000; the search from 4010 returns
                        // -1, which fails the pos3 > pos2 test and ends the loop.
                        bool iterateFlag = true;
                        while (iterateFlag)
                        {
                            pos3 = webData.IndexOf(endTag, (pos2 + 10));
                            if (pos3 > pos2)
                            {
                                pos2 = pos3;
                                iterateFlag = true;
                            }
                            else
                            {
                                iterateFlag = false;
                            }
                        }
                    }

                    // The region runs from the start marker up to, but not including, the last end
                    // marker. A region of 50 characters or fewer is treated as a failed parse and
                    // ends the whole method through the outer catch.
                    data = webData.Substring(pos1, (pos2 - pos1));
                    if (data.Length <= 50)
                    {
                        throw new Exception("Could not parse out valid AmazonMarketplace New Seller data region. Data Length = " + webData.Length.ToString() + " NewSellerData:" + data.ToString());
                    }

                    // Gather rows (sellers)
                    bool iterateFlag2 = true;
                    string tempData = string.Empty;
                    // Position in data where the next search for a row-start marker begins; it
                    // advances past each row as rows are collected.
                    int piTempDataPos1 = 0;
                    while (iterateFlag2)
                    {
                        startTag = "<tbody class=\"result\">";
                        endTag = "</tbody";
                        tempData = "";

                        try
                        {
                            if (string.IsNullOrEmpty(tempData))
                            {
                                // The row-start marker is chosen by checking which markup variant
                                // occurs anywhere in the region. Later checks override earlier
                                // ones, so when several variants are present the last one tested
                                // wins; a region containing the role="row" div ends up using that
                                // marker.
                                startTag = "<div class='a-row a-spacing-medium olpOffer'>";
                                if (Regex.IsMatch(data, "<div class='a-row a-spacing-mini olpOffer'>"))
                                {
                                    startTag = "<div class='a-row a-spacing-mini olpOffer'>";
                                }
                                if (Regex.IsMatch(data, "<div class=\"a-row a-spacing-mini olpOffer\">", RegexOptions.IgnoreCase))
                                {
                                    startTag = "<div class=\"a-row a-spacing-mini olpOffer\">";
                                }
                                if (Regex.IsMatch(data, "<div class=\"a-row a-spacing-mini olpOffer\" role=\"row\">", RegexOptions.IgnoreCase))
                                {
                                    startTag = "<div class=\"a-row a-spacing-mini olpOffer\" role=\"row\">";
                                }

                                // The row-end marker is chosen the same way, last match winning:
                                // the sign-in paragraph is the default, and any add-to-cart or
                                // pre-order button variant present (English, French or Dutch
                                // labels) takes precedence over it.
                                endTag = "<p class='a-spacing-none a-text-center olpSignIn'>";
                                if (Regex.IsMatch(data, "<p class=\"a-spacing-none a-text-center olpSignIn\">", RegexOptions.IgnoreCase))
                                {
                                    endTag = "<p class=\"a-spacing-none a-text-center olpSignIn\">";
                                }

                                if (Regex.IsMatch(data, "name=\"submit.addToCart\" target=\"_blank\" rel=\"nofollow\" class=\"a-button-text a-text-center\">", RegexOptions.IgnoreCase))
                                {
                                    endTag = "name=\"submit.addToCart\" target=\"_blank\" rel=\"nofollow\" class=\"a-button-text a-text-center\">";
                                }

                                if (Regex.IsMatch(data, "input name=\"submit.addToCart\" class=\"a-button-input\" type=\"submit\" value=\"Add to cart\">", RegexOptions.IgnoreCase))
                                {
                                    endTag = "<input name=\"submit.addToCart\" class=\"a-button-input\" type=\"submit\" value=\"Add to cart\">";
                                }

                                if (Regex.IsMatch(data, "input name=\"submit.addToCart\" class=\"a-button-input\" type=\"submit\" value=\"Pré-commander cet article\">", RegexOptions.IgnoreCase))
                                {
                                    endTag = "<input name=\"submit.addToCart\" class=\"a-button-input\" type=\"submit\" value=\"Pré-commander cet article\">";
                                }

                                if (Regex.IsMatch(data, "<input name=\"submit.addToCart\" class=\"a-button-input\" type=\"submit\" value=\"In winkelwagen\">", RegexOptions.IgnoreCase))
                                {
                                    endTag = "<input name=\"submit.addToCart\" class=\"a-button-input\" type=\"submit\" value=\"In winkelwagen\">";
                                }
                                
                                if (Regex.IsMatch(data, "<input name=\"submit.addToCart\" class=\"a-button-input\" type=\"submit\" value=\"Dit item voorbestellen\">", RegexOptions.IgnoreCase))
                                {
                                    endTag = "<input name=\"submit.addToCart\" class=\"a-button-input\" type=\"submit\" value=\"Dit item voorbestellen\">";
                                }

                                // pos1 is the first character after the row-start marker and pos2
                                // the first character after the row-end marker, so each fragment
                                // keeps its closing button markup. If no start marker is found,
                                // gathering ends.
                                pos1 = data.IndexOf(startTag, piTempDataPos1);
                                if (pos1 < 0)
                                {
                                    break;
                                }
                                pos1 += startTag.Length;
                                pos2 = (data.IndexOf(endTag, pos1)) + endTag.Length;
                                if (pos2 < pos1)
                                {
                                    if (Regex.IsMatch(data, "<input name=\"submit\\.addToCart\" class=\"a-button-input\" type=\"submit\" value=\"Dit item voorbestellen\">", RegexOptions.IgnoreCase))
                                    {
                                        endTag = "<input name=\"submit\\.addToCart\" class=\"a-button-input\" type=\"submit\" value=\"Dit item voorbestellen\">";
                                    }
                                    pos2 = (data.IndexOf(endTag, pos1)) + endTag.Length;
                                }

                                // Substring throws when pos2 still lies before pos1, and the catch
                                // below turns that into the end of row gathering.
                                tempData = data.Substring(pos1, pos2 - pos1);
                            }
                        }
                        catch
                        {
                            // Any slicing failure stops the loop without adding a row for this
                            // pass.
                            tempData = string.Empty;
                            iterateFlag2 = false;
                        }

                        if (!string.IsNullOrWhiteSpace(tempData))
                        {
                            iterateFlag2 = true;
                        }

                        // Only fragments with visible characters are kept, so a whitespace-only
                        // slice never becomes a seller row.
                        if (!string.IsNullOrWhiteSpace(tempData))
                        {
                            sellerRowArray.Add(tempData);
                        }

                        // The next search starts at this row's content start, which is already
                        // past the current start marker, so the following pass finds the next row
                        // rather than the same one.
                        piTempDataPos1 = pos1;

                        // Ends gathering once no start marker remains after this row's end, so the
                        // last row is taken and no extra empty pass runs.
                        if (data.IndexOf(startTag, pos2) < 0)
                        {
                            iterateFlag2 = false;
                        }
                    }
                }

                string tempSellerRow = string.Empty;

                // Working values shared by both branches below; dTempPrice and pTempPrice use 0 or
                // -1 for a price not found.
                decimal dTempPrice = 0;
                int iTempSellerID = 0;
                string sTempStockAvailability = string.Empty;

                decimal pdRebate1 = 0;
                decimal pdRebate2 = 0;

                string spostbackURLS = string.Empty;
                string spostdata = string.Empty;
                string spostResults = string.Empty;
                string spostToUrl = string.Empty;
                string spost_asin = string.Empty;
                string spost_merchant_offeringid = string.Empty;
                string spost_storename_id = string.Empty;
                System.Text.StringBuilder postData = new System.Text.StringBuilder();

                string sCondition = string.Empty;

                // Per-offer values are reset once here for the own-offer branch; the row loop
                // resets them again for every row.
                decimal pTempPrice = 0;
                iTempSellerID = 0;
                sTempStockAvailability = string.Empty;
                pdRebate1 = 0;
                pdRebate2 = 0;
                spost_merchant_offeringid = string.Empty;
                spost_storename_id = string.Empty;
                postData = new System.Text.StringBuilder();
                sCondition = string.Empty;
                string tempShipFromLocation = string.Empty;
                // -1 means the shipping cost is unknown; 0 means free shipping was found.
                decimal dTempSDCharge = -1;

                decimal TempPriceSubTotal = 0;

            // Without the buying-choices block there are no third-party rows, so the whole page is
            // checked for an offer that is both sold by the marketplace and carries the prime
            // badge; any other combination throws and is reported through errorDescription.
            if (!render3rdPartyRetailersFlag)
            {
                bool isSoldByAmazon = false;
                bool isFulfilmentByAmazon = false;
                if (Regex.IsMatch(webData, "Verzonden en verkocht door Amazon\\.", RegexOptions.IgnoreCase | RegexOptions.Singleline))
                {
                    isSoldByAmazon = true;
                    // Fixed seller ID for the marketplace's own offer; the row branch assigns the
                    // same value when a known logo and name pair is seen.
                    iTempSellerID = 11971347;
                }
                if (Regex.IsMatch(webData, "\\.olp-prime-badge", RegexOptions.IgnoreCase | RegexOptions.Singleline))
                {
                    isFulfilmentByAmazon = true;
                }

                if (isSoldByAmazon && isFulfilmentByAmazon)
                {
                    //Amazon FBA
                    dTempPrice = 0;
                    pdRebate1 = 0;
                    pdRebate2 = 0;
                    iTempSellerID = 11971347;
                    sTempStockAvailability = string.Empty;
                    sTempStockAvailability = string.Empty;
                    pdRebate1 = 0;
                    pdRebate2 = 0;
                    spost_merchant_offeringid = string.Empty;
                    spost_storename_id = string.Empty;
                    postData = new System.Text.StringBuilder();
                    sCondition = string.Empty;
                    tempShipFromLocation = string.Empty;
                    dTempSDCharge = -1;
                    TempPriceSubTotal = 0;
                    // In this branch fields are read from the whole page rather than from a row
                    // fragment.
                    data = webData;

                    // Get price data
                    if (!decimal.TryParse(Regex.Match(data, "<span id=\"price_inside_buybox\" class=\"a-size-medium a-color-price\">\\s*€\\s*(?<result>[^ ]+)\\s*<\\/span>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Replace(",", "."), out dTempPrice))
                    {
                        dTempPrice = -1;
                    }
                    else
                    {
                        dTempPrice = CurrencyHelper.ConvertEuroToDollar(dTempPrice.ToString().Replace(".", ","));
                    }
                    // Takes the text before the first full stop in a success-coloured span that
                    // closes its div; when that layout is absent, the fallback reads the second
                    // line of the availability div shown in the example.
                    sTempStockAvailability = Regex.Match(data, @"<span class=""a-size-medium a-color-success"">\s*(?<result>[^\.]+)\.\s*<\/span>\s*<\/div>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
                    if (string.IsNullOrWhiteSpace(sTempStockAvailability))
                    {
                        //<div id="availability" class="a-section a-spacing-base">
                        //    <span class="a-size-medium a-color-success">
                        //        In stock
                        //    </span>
                        //    <br/>
                        //    Available. Usually dispatched within
                        //        2 days.
                        //        </div>
                        sTempStockAvailability = Regex.Match(data, @"<div id=""availability"" class=""a-section a-spacing-base"">\s*<span class=""a-size-medium a-color-success"">\s*.+?\s*<\/span>\s*(?:<br\/>)?(?<result>[^\.]+)\.\s*<\/div>", RegexOptions.IgnoreCase).Groups["result"].Value;
                    }
                    // Tags are stripped so only the visible availability text is recorded.
                    sTempStockAvailability = CleanRemoveHtmlTags(sTempStockAvailability);

                    // Add parsed data elements
                    if (dTempPrice > 0)
                    {
                        _parsedContent.AddParsedContent((iTempSellerID.ToString() + "^" + dTempPrice.ToString()), ParseDefinitionFieldTypes.AMPRICE);

                    }
                    _parsedContent.AddParsedContent((iTempSellerID.ToString() + "^" + sTempStockAvailability.ToString()), ParseDefinitionFieldTypes.AMSTOCK);
                    _parsedContent.AddParsedContent(iTempSellerID.ToString(), dTempSDCharge, ParseDefinitionFieldTypes.SHIPPINGCOST);
                    _parsedContent.AddParsedContent((iTempSellerID.ToString() + "^" + sCondition), ParseDefinitionFieldTypes.PRODUCTCONDITION);
                    _parsedContent.AddParsedContent((iTempSellerID.ToString()), tempShipFromLocation, ParseDefinitionFieldTypes.SHIPFROMLOCATION);
                    // Rebates are never filled in this branch, so both rebate checks stay false
                    // and no rebate entries are added.
                    if (pdRebate1 > 0)
                    {
                        _parsedContent.AddParsedContent((iTempSellerID.ToString() + "^" + pdRebate1.ToString()), ParseDefinitionFieldTypes.AMREBATE1);
                    }
                    if (pdRebate2 > 0)
                    {
                        _parsedContent.AddParsedContent((iTempSellerID.ToString() + "^" + pdRebate2.ToString()), ParseDefinitionFieldTypes.AMREBATE2);
                    }
                }
                else
                {
                    // Reached when the buying-choices block is missing and the page lacks the
                    // sold-by text, the prime badge, or both; the message text is the same as in
                    // the missing-end-marker case.
                    throw new Exception("No EndMoreBuyingChoices end tag could not be found in data. Data length = " + webData.Length.ToString());
                }
            }
            else
            {
                // Each stored row is parsed on its own inside a try, so a failing row is logged
                // with its plpID and seller ID and the loop continues with the next row.
                if (sellerRowArray.Count > 0)
                {
                    for (int i = 0; i < sellerRowArray.Count; i++)
                    {
                        try
                        {
                            // All working values are reset per row so nothing carries over from
                            // the previous seller; for example, a shipping cost found in row 1
                            // cannot reappear for row 2 when row 2 has no shipping text.
                            dTempPrice = 0;
                            pTempPrice = 0;
                            pdRebate1 = 0;
                            pdRebate2 = 0;
                            iTempSellerID = 0;
                            sTempStockAvailability = string.Empty;
                            sTempStockAvailability = string.Empty;
                            pdRebate1 = 0;
                            pdRebate2 = 0;
                            spost_merchant_offeringid = string.Empty;
                            spost_asin = string.Empty;
                            spost_storename_id = string.Empty;
                            spostbackURLS = string.Empty;
                            spostdata = string.Empty;
                            spostResults = string.Empty;
                            postData = new System.Text.StringBuilder();
                            sCondition = string.Empty;
                            tempShipFromLocation = string.Empty;
                            dTempSDCharge = -1;
                            TempPriceSubTotal = 0;

                            // Leading and trailing whitespace is trimmed so patterns anchored on
                            // the row's markup see it directly.
                            tempSellerRow = sellerRowArray[i].ToString().Trim();

                            // Parse out seller merchant logo image and seller name - check to see if rating elements should be taken as well
                            string merchantLogo = string.Empty;
                            string merchantLogoName = string.Empty;
                            try
                            {
                                // get merchant name
                                merchantLogo = Regex.Match(tempSellerRow, "src=\"https:\\/\\/images-eu\\.ssl-images-amazon\\.com\\/images\\/I\\/(?<result>[^\\.]+)\\.gif\">", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();
                                if (merchantLogo == string.Empty)
                                {
                                    merchantLogo = Regex.Match(tempSellerRow, "<a href=\"\\/gp\\/aag\\/details\\/ref=olp_merch_\\w+(?:_\\w+)?_\\d+\\?ie=UTF8&amp;asin=.+?&amp;isAmazonFulfilled=0&amp;seller=(?<result>.+?)\">", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();
                                }
                                if (merchantLogo == string.Empty)
                                {
                                    merchantLogo = Regex.Match(tempSellerRow, "logo._(?<result>[0-9a-z]{6,20})_.gif\" width=\"90\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();
                                }
                                if (merchantLogo == string.Empty)
                                {
                                    merchantLogo = Regex.Match(tempSellerRow, "merchants/logos/amazonnl-logo._(?<result>[0-9a-z]+?)_\\.gif\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();
                                }

                                // merchantLogoName is the seller's display name, taken from an
                                // image alt text or from the link text after a seller parameter,
                                // with each looser pattern tried only while the name is still
                                // empty.
                                merchantLogoName = Regex.Match(tempSellerRow, "ecx\\.images\\-amazon\\.com/images/[0-9a-z]/\\d+/merchants/logos/(([0-9a-z\\-_]+._[0-9a-z]+?_)|([0-9a-z\\-%])+)\\.(gif|jpg|jpeg|bmp|tif|tiff|png)\"(\\s*width=\"\\d+\")*\\s*alt=\"(?<result>[0-9a-z\\s\\-_,\\.!'/&]+?)\"(\\s*height=\"\\d+\")*\\s*border=\"0\" />", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();
                                if (merchantLogoName == string.Empty)
                                {
                                    merchantLogoName = Regex.Match(tempSellerRow, "ecx\\.images\\-amazon\\.com/images/[0-9a-z]/(([0-9a-z\\-_/]+._[0-9a-z]+?_)|([0-9a-z\\-%/])+)\\.(gif|jpg|jpeg|bmp|tif|tiff|png)\"(\\s*(width|height)=\"\\d+\")*\\s*alt=\"(?<result>[0-9a-z\\s\\-_,\\.!'/&]+?)\"(\\s*(width|height)=\"\\d+\")*\\s*border=\"0\" />", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();
                                    if (merchantLogoName == string.Empty)
                                    {
                                        merchantLogoName = Regex.Match(tempSellerRow, "seller=[0-9a-z]+\"><b>(?<result>[0-9a-z\\s\\-_,\\.!'/&]+?)</b></a>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();
                                    }
                                    if (merchantLogoName.Equals(string.Empty))
                                    {
                                        merchantLogoName = Regex.Match(tempSellerRow, "seller=[^\"]+\">(?<match>[^<]+)</a>\\s*</span>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["match"].ToString().Trim();
                                    }
                                    if(merchantLogoName == string.Empty)
                                    {
                                        merchantLogoName = Regex.Match(tempSellerRow, "<img alt=\"(?<result>[^\"]+)\" src=\"https:\\/\\/images-eu\\.ssl-images-amazon\\.com\\/images\\/I\\/.+?\\.gif\">", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();
                                    }
                                }

                                // get logo name if HTML attribute matching very loose
                                // <img src="//images-na.ssl-images-amazon.com/images/S/spd-data/2013/10/31/logos/52795e91dd7711e3a23912313d2a2893.jpg" width="75" height="27" border="0" alt="" />
                                if (merchantLogoName == string.Empty)
                                {
                                    merchantLogoName = Regex.Match(tempSellerRow, "ecx\\.images\\-amazon\\.com/images/[0-9a-z]/(([0-9a-z\\-_/]+._[0-9a-z]+?_)|([0-9a-z\\-%/])+)\\.(gif|jpg|jpeg|bmp|tif|tiff|png)\"(\\s*(width|height)=\"\\d+\")*\\s*alt=\"(?<result>[0-9a-z\\s\\-_,\\.!'/&]+?)\"(\\s*title=\".+\")*(\\s*(width|height)=\"\\d+\")*\\s*border=\"0\" />", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();
                                }

                                // Last resort reads the alt text of the image inside the
                                // seller-name heading; Value is used here, so a miss leaves an
                                // empty string.
                                if (string.IsNullOrWhiteSpace(merchantLogoName))
                                {
                                    merchantLogoName = Regex.Match(tempSellerRow, "<h3 class=\"a-spacing-none olpSellerName\">\\s*<a href=\"[^\"]+\"><img alt=\"(?<result>[^\"]+)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
                                }

                                // hack merchant logo and name to resolve to general Amazon account
                                if (merchantLogo == "11CCpJMKtEL" && iTempSellerID <= 0 && merchantLogoName == "Amazon.nl")
                                {
                                    iTempSellerID = 11971347;
                                }

                                // Get seller id from datapoints if available
                                if ((merchantLogo != string.Empty) &&
                                (iTempSellerID <= 0) &&
                                (merchantLogoName != string.Empty)
                                )
                                {
                                    // The primary lookup runs only when both a logo and a name
                                    // were found and no ID is set yet; AMPRCache is passed through
                                    // to the identification routine with the country type.
                                    iTempSellerID = IdentifyAmazonMarketplaceSellerID(merchantLogo, merchantLogoName, AMPRCache, (PSCommonLib.PSWS.CountryTypes)CountryTypes.AMAZON_NL);
                                }

                                // 2015-01-09 Status: Current crawler fails to identify known seller with valid rating information. This portion added to assure existing mapped sellers are identified for normal observation.
                                if (!(string.IsNullOrEmpty(merchantLogo)) &&
                                    iTempSellerID <= 0 && (string.IsNullOrEmpty(merchantLogoName)))
                                {
                                    if (string.IsNullOrEmpty(merchantLogoName))
                                    {
                                        merchantLogoName = merchantLogo;
                                    }
                                    iTempSellerID = IdentifyAmazonMarketplaceSellerID(merchantLogo, merchantLogoName, AMPRCache, (PSCommonLib.PSWS.CountryTypes)CountryTypes.AMAZON_NL_SECONDARY);
                                }
                                else if (iTempSellerID == 0)
                                {
                                    iTempSellerID = -1;
                                }
                            }
                            catch
                            {
                                // A failure in the matching above keeps whatever ID had been set
                                // before it; the check below still rejects a row without a
                                // positive ID.
                                merchantLogo = string.Empty;
                            }

                            // Check if missing seller id and throw error
                            if (iTempSellerID <= 0)
                            {
                                // Throwing here skips the row: the per-row catch logs it and
                                // nothing is added for this seller.
                                throw new Exception("Seller could not be identified!");
                            }

                            // Pull individual seller data

                            // Price
                            try
                            {
                                // Reads the bold offer price after "EUR" (digits, points and
                                // commas) and passes the text to the currency helper; an exception
                                // from the match or the helper sets -1.
                                dTempPrice = CurrencyHelper.ConvertEuroToDollar(Regex.Match(tempSellerRow, "olpOfferPrice a-text-bold\">\\s*EUR\\s*(?<result>[\\d.,]+)\\s*<\\/span>", RegexOptions.IgnoreCase).Groups["result"].Value);

                                // A row carrying the add-to-cart-to-see-price notice is forced to
                                // 0 even if a number was read, so the basket lookup below always
                                // runs for it.
                                if (Regex.IsMatch(tempSellerRow, "(?<result><span>Add to cart to see price\\.<span class=\"tiny\">)", RegexOptions.IgnoreCase))
                                {
                                    dTempPrice = 0;
                                }
                            }
                            catch
                            {
                                dTempPrice = -1;
                            }

                            // add to cart to get price
                            // check if missing buy button
                            if (dTempPrice <= 0 && Regex.IsMatch(tempSellerRow, "(?<result><span>Add to cart to see price\\.<span class=\"tiny\">)", RegexOptions.IgnoreCase))
                            {
                                // The offering field is first taken as the name of a double-quoted
                                // hidden input with value 1; if absent, the value of the
                                // single-quoted offeringID.1 input is sent under that name instead.
                                string spost_offering_value = "1";
                                spost_merchant_offeringid = Regex.Match(tempSellerRow, "<input type=\"hidden\" name=\"(?<result>offering-id.+?)\" value=\"1\".*?>", RegexOptions.IgnoreCase).Groups["result"].Value.ToString();
                                if (string.IsNullOrEmpty(spost_merchant_offeringid))
                                {
                                    spost_merchant_offeringid = "offeringID.1";
                                    spost_offering_value = Regex.Match(tempSellerRow, "<input type=\'hidden\' name=\'offeringID.1\' value=\'(?<result>.+?)\'>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString();
                                }

                                // <input type="hidden" name="metric-asin.1" value="B00O2EQE4C">
                                spost_asin = Regex.Match(tempSellerRow, "<tr><td class=\'label\'>ASIN<\\/td><td class=\'value\'>(?<result>[^<]+)<\\/td><\\/tr>", RegexOptions.IgnoreCase).Groups["result"].Value.ToString();
                                if (string.IsNullOrEmpty(spost_asin))
                                {
                                    spost_asin = Regex.Match(tempSellerRow, "<input type='hidden' name='(?<result>metric-asin.+?)' value='1'>", RegexOptions.IgnoreCase).Groups["result"].Value.ToString();
                                }

                                //<input type="hidden" name="store-name" value=beauty_ix_1>
                                spost_storename_id = System.Web.HttpUtility.UrlEncode(Regex.Match(tempSellerRow, "<input type=\"hidden\" name=\"store-name\" value=\"?(?<result>[^\">]*)", RegexOptions.IgnoreCase).Groups["result"].Value.ToString());

                                // The body pairs each captured name with 1 (the offering name with
                                // its value), giving for example
                                // "coliid=&colid=&A=1&B=1&store-name=C&submit.add-to-cart.x=16&submit.add-to-cart.y=5"
                                // for captures A, B and C; an empty capture leaves a bare "=1"
                                // pair.
                                postData.Append("coliid=&");
                                postData.Append("colid=&");
                                postData.Append(spost_merchant_offeringid);
                                postData.Append("=" + spost_offering_value + "&");
                                postData.Append(spost_asin);
                                postData.Append("=1&");
                                postData.Append("store-name=");
                                postData.Append(spost_storename_id);
                                postData.Append("&submit.add-to-cart.x=16&submit.add-to-cart.y=5");

                                // Create Request
                                // form data url = https://www.amazon.nl/gp/legacy-handle-buy-box.html
                                spostToUrl = "https://www.amazon.nl/gp/legacy-handle-buy-box.html";
                                spostdata = postData.ToString();

                                int WRblockcounter = 0;

                                // Posts at most three times, repeating only while the reply still
                                // says the shopping cart is empty; the last reply is used either
                                // way.
                                do
                                {
                                    WRblockcounter = WRblockcounter + 1;
                                    spostResults = WebAccess.GetWebData(spostToUrl, spostdata, 2, ref spostbackURLS, "POST", string.Empty, ParsePageTypes.AMAZON_BUYING);
                                }
                                while ((WRblockcounter < 3) && (Regex.IsMatch(spostResults, "your shopping cart is empty", RegexOptions.IgnoreCase)));

                                // Subtotal patterns are tried in a fixed order, each only while no
                                // positive price has been found; SafeCast.GetValue turns a missing
                                // or unparsable capture into 0. These patterns expect a dollar
                                // sign before the amount, and the last one falls back to
                                // ParseOutProductData.
                                if (pTempPrice <= 0)
                                {
                                    pTempPrice = SafeCast.GetValue(Regex.Match(spostResults, "<td.+?>Your current subtotal:</td>\n\\s+?<td.+?class=small>\\$(?<result>.+?)</td>", RegexOptions.IgnoreCase).Groups["result"].Value, (decimal)0);
                                }
                                if (pTempPrice <= 0)
                                {
                                    pTempPrice = SafeCast.GetValue(Regex.Match(spostResults, "<b>Subtotal: <b class=\"price\">\n\\$(?<result>.+?)\n</b></b><br", RegexOptions.IgnoreCase).Groups["result"].Value, (decimal)0);
                                }
                                if (pTempPrice <= 0)
                                {
                                    pTempPrice = SafeCast.GetValue(Regex.Match(spostResults, "<b>Subtotal: <b class=\"price\">\n\\$(?<result>.+?)</b></b><br", RegexOptions.IgnoreCase).Groups["result"].Value, (decimal)0);
                                }
                                if (pTempPrice <= 0)
                                {
                                    pTempPrice = SafeCast.GetValue(Regex.Match(spostResults, "Seller's Price:<span class=\"price\"><b>\\$(?<result>.+?)</b>", RegexOptions.IgnoreCase).Groups["result"].Value, (decimal)0);
                                }
                                if (pTempPrice <= 0)
                                {
                                    pTempPrice = SafeCast.GetValue(Regex.Match(spostResults, ">Your current subtotal:</span></td>\\s*\n\\s*<td class=\"tiny\" align=\"right\" style=\"min-width:\\d{1,3}px width:10%\"><span class=\"numbers\">\\$(?<result>.+?)</span></td>", RegexOptions.IgnoreCase).Groups["result"].Value, (decimal)0);
                                }
                                if (pTempPrice <= 0)
                                {
                                    pTempPrice = SafeCast.GetValue(Regex.Match(spostResults, "<span class=\"price\"><b>\\$(?<result>.+?)</b></span><br /><span class=\"tiny\">\\-\\s*quantity:\\s*1</span><br />", RegexOptions.IgnoreCase).Groups["result"].Value, (decimal)0);
                                }
                                if (pTempPrice <= 0)
                                {
                                    pTempPrice = SafeCast.GetValue(ParseOutProductData(spostResults, 2, (PSCommonLib.Types.RegularExpressionTypes)RegularExpressionTypes.CDATA_TAG_CompleteData), (decimal)0);
                                }

                                // When every pattern fails, an alert mail is sent with the seller
                                // ID, plpID, the crawler ID from app settings (or UNKNOWN), the
                                // basket reply and the whole page; the SMTP server also comes from
                                // app settings with a default. The row is still handed on
                                // afterwards with its non-positive prices.
                                if (pTempPrice <= 0)
                                {
                                    EmailHelper.SendEmail(string.Format("Crawler Parse Error seller:{0} plpID:{1}", iTempSellerID, plpID),
                                        string.Format("Error pulling price from basketPage at Amazon at Crawler.ParseManager.ParseAmazonMarketPlaceRetailers sellerID:{1} crawlerID:{2} basketData:{0} webdata:{3}", spostResults, iTempSellerID, SafeCast.GetValue(System.Configuration.ConfigurationManager.AppSettings["crawlerID"], "UNKNOWN"), webData),
                                        "crawlerteam@company.example", "systems@company.example",
                                        SafeCast.GetValue(System.Configuration.ConfigurationManager.AppSettings["SMTPServer"], "smtp.company.example"));
                                }
                            }

                            // Shipping cost
                            try
                            {
                                // Reads the amount after "EUR" in the shipping-price span and
                                // passes it to the currency helper; an exception sets -1, meaning
                                // unknown.
                                dTempSDCharge = CurrencyHelper.ConvertEuroToDollar(Regex.Match(tempSellerRow, "<span class=\"olpShippingPrice\">EUR\\s*(?<result>[\\d,.]+)<\\/span>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString());
                            }
                            catch
                            {
                                dTempSDCharge = -1;
                            }

                            // While the cost is still negative, a secondary-coloured span
                            // containing "Gratis bezorging" (free delivery), optionally in bold,
                            // sets it to 0.
                            if (dTempSDCharge < 0)
                            {
                                string tempShippingHackString = string.Empty;
                                tempShippingHackString = Regex.Match(Regex.Match(tempSellerRow, "<span class=('|\")a-color-secondary('|\")>\\s*(?<result>.+?)</span>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString().Trim(), "(?:<b>)?(?<result>Gratis bezorging)(?:<\\/b>)?", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
                                if(!string.IsNullOrEmpty(tempShippingHackString))
                                {
                                    dTempSDCharge = 0;
                                }
                            }

                            // Same check for the French free-delivery text anywhere in the row;
                            // ToLower makes the final comparison independent of case.
                            if (dTempSDCharge < 0)
                            {
                                string tempShippingHackString = string.Empty;
                                try
                                {
                                    tempShippingHackString = Regex.Match(tempSellerRow, "(?<result>LIVRAISON GRATUITE)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString();
                                }
                                catch
                                {
                                    dTempSDCharge = -1;
                                }
                                if (tempShippingHackString.ToLower() == "livraison gratuite")
                                {
                                    dTempSDCharge = 0;
                                }
                            }

                            // Condition
                            try
                            {
                                // The condition div must end with a line break before its closing
                                // tag; the text before that break becomes the condition.
                                sCondition = Regex.Match(tempSellerRow, "<div class=\"condition\">(?<result>.+?)\\s*\\n\\s*</div", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();
                            }
                            catch
                            {
                                sCondition = string.Empty;
                            }

                            // Testing for condition is still needed, in case condition or sub-status is posted separately
                            if (string.IsNullOrEmpty(sCondition))
                            {
                                // <span class="a-size-medium olpCondition a-text-bold">
                                //new
                                //</span>
                                sCondition = Regex.Match(tempSellerRow, "<span class=('|\")a-size-medium olpCondition a-text-bold('|\")>\\s*?(?<result>[\\w\\s-']+?)\\s*?</span>").Groups["result"].Value.ToString().Trim().Replace("\n", string.Empty);
                            }
                            if (string.IsNullOrWhiteSpace(sCondition))
                            {
                                //<h3 class="a-spacing-small olpCondition">
                                //New
                                //</h3>
                                sCondition = Regex.Match(tempSellerRow, "<h3 class=('|\")a-spacing-small olpCondition('|\")>\\s*?(?<result>[0-9a-zA-Z\\s-]+?)\\s*?</h3>").Groups["result"].Value.ToString().Trim().Replace("\n", string.Empty);
                            }

                            // SellerLocation
                            try
                            {
                                // Captures everything after "Ships from" up to the next newline;
                                // an empty string means the text was not found.
                                tempShipFromLocation = Regex.Match(tempSellerRow, "Ships from (?<result>.+?)\\n", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString();
                            }
                            catch
                            {
                                tempShipFromLocation = string.Empty;
                            }
                            // Normalize parsed data field
                            if (!string.IsNullOrWhiteSpace(sCondition))
                            {
                                // Runs of two or more whitespace characters collapse to one space,
                                // so "Used  -  Like New" becomes "Used - Like New".
                                sCondition = Regex.Replace(sCondition, "\\s{2,}", " ");
                            }

                            // Availability
                            sTempStockAvailability = Regex.Match(tempSellerRow, "<b>Information sur la livraison&nbsp;:</b>(?<result>.+?)\\s*\n\\s*<", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString();
                            if (sTempStockAvailability == string.Empty)
                            {
                                sTempStockAvailability = Regex.Match(tempSellerRow, "class=\"availability\">\n\\s*<ul>\n\\s*<li>(<strong>)*(?<result>.+?)(</strong>)*\\n*\\s*?</li>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString();
                            }
                            if (sTempStockAvailability == string.Empty)
                            {
                                sTempStockAvailability = Regex.Match(tempSellerRow, "<div class=\"availability\">\\n\\s*<b>Shipping:</b>(?<result>.+?)\n", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString();
                            }
                            if (sTempStockAvailability == string.Empty)
                            {
                                // Broad fallback that takes the first line after the opening
                                // availability div.
                                sTempStockAvailability = Regex.Match(tempSellerRow, "<div class=\"availability\">\\n\\s*(?<result>.+?)\\s*\n\\s*", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString();
                            }
                            if (string.IsNullOrEmpty(sTempStockAvailability))
                            {
                                //<div class="olpAvailability">
                                //”Niet op voorraad.”<br>
                                sTempStockAvailability = Regex.Match(tempSellerRow, "<div class=\"olpAvailability\">\\s*?(?<result>.+?)\\s*?<span id=", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString().Trim();
                            }
                            if (string.IsNullOrEmpty(sTempStockAvailability))
                            {
                                //<ul class="a-vertical olpFastTrack">
                                //    <li><span class="a-list-item">
                                //        <span id="delivery_message-lbAyMgg3%2Bst8KjB9R5Ot38ShSSE1hLDM6R1o0b5NNJawWGEkcj2ZubWBxiRtxUdh">
                                //            Op voorraad Verzending plant Vandaag.</span><span id="shippingMessage_ftinfo" class="a-text-bold"></span>
                                sTempStockAvailability = Regex.Match(tempSellerRow, "<ul class=\"a-vertical olpFastTrack\">\\s*<li><span class=\"a-list-item\">\\s*<span\\s*id=\"[^\"]+\">(?<match>.+?)<span id=\"shippingMessage_ftinfo", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["match"].Value.Trim();
                            }
                            if (string.IsNullOrEmpty(sTempStockAvailability))
                            {
                                //<div class="olpAvailability">
                                //    Verzenden aan het einde van de week.<br>
                                //    Verzonden vanuit Duitsland.
                                sTempStockAvailability = Regex.Match(tempSellerRow, "<div class=\"olpAvailability\">\\s*?(?<result>.+?)\\s*?(Expédié depuis.+?|Haz tu pedido ahora y.+?)?<br>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString().Trim();
                            }
                            if (string.IsNullOrEmpty(sTempStockAvailability))
                            {
                                //<div class="olpAvailability">
                                //    Verzenden aan het einde van de week.<br>
                                //    Verzonden vanuit Duitsland.
                                sTempStockAvailability = Regex.Match(tempSellerRow, "<div class=\"olpAvailability\">\\s*?(?<result>.+?)\\s*?<br>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString().Trim();
                            }
                            if (string.IsNullOrEmpty(sTempStockAvailability))
                            {
                                // <li class="olpFastTrack"><span class="a-list-item">Expédié depuis le 14 – 16 juillet. <span id="shippingMessage_ftinfo" class="a-text-bold">
                                //    <a id="shippingMessage_dvm_pop" href="/gp/help/customer/display.html/ref=olp_fast_track_links?ie=UTF8&amp;nodeId=505186&amp;qid=1436755480&amp;seller=A1TF2M3JQVD0MI">Voir les détails</a>
                                //</span>
                                //</span></li>
                                sTempStockAvailability = Regex.Match(tempSellerRow, "<li class=\"olpFastTrack\"><span class=\"a-list-item\">\\s*<span id=\"[^\"]+\">(?<match>.+?)</span>\\s*<a.+?>Voir les détails</a>\\s*</span>\\s*</span></li>", RegexOptions.IgnoreCase | RegexOptions.Singleline, new TimeSpan(0, 0, 10)).Groups["match"].Value.Trim();
                            }
                            // <p class="a-spacing-mini olpAvailability">
                            //<ul class="a-unordered-list a-vertical olpFastTrack">
                            //    <li><span class="a-list-item">
                            //        <span id="delivery_message-w%2F15nccdjzqfcgLgkrjrhr6pFJWcK92mf11aqS2OwSmZRZ74II%2FzEJiMvzwwtLAmI">
                            //            Op voorraad Verzending plant Vandaag.</span><br>
                            if (string.IsNullOrEmpty(sTempStockAvailability))
                            {
                                // Captures the plain text inside the delivery-message span of the
                                // fast-track list, stopping at the first tag.
                                sTempStockAvailability = Regex.Match(tempSellerRow, "<p class=\"a-spacing-mini\\s*olpAvailability\">\\s*<ul\\s*class=\"a-unordered-list a-vertical olpFastTrack\">\\s*<li><span\\s*class=\"a-list-item\">\\s*<span id=\"[^\"]+\">(?<match>[^<]+)\\s*<", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["match"].Value.Trim();
                            }
                            if (string.IsNullOrEmpty(sTempStockAvailability))
                            {
                                //<p class="a-spacing-mini olpAvailability">
                                //    Op voorraad. Verzending plant Vandaag.
                                //    <br>
                                sTempStockAvailability = Regex.Match(tempSellerRow, "<p class=('|\")a-spacing-mini\\s*(olpAvailability)?('|\")>\\s*?(?<result>.+?)\\s*?<span id=", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString().Trim();
                            }
                            if (string.IsNullOrEmpty(sTempStockAvailability))
                            {
                                //<p class="a-spacing-mini olpAvailability">
                                //    Verzenden wordt verwacht in 2-5 weken.
                                //    <br>
                                //    Verzonden vanuit Amerika.
                                sTempStockAvailability = Regex.Match(tempSellerRow, "<p class=('|\")a-spacing-mini\\s*(olpAvailability)?('|\")>\\s*?(?<result>.+?)\\s*?(Expédié depuis.+?|Haz tu pedido ahora y.+?)?<br>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString().Trim();
                            }
                            if (string.IsNullOrEmpty(sTempStockAvailability))
                            {
                                // <p class='a-spacing-mini olpAvailability'>
                                //    <ul class="a-vertical">
                                //        <li><span class="a-list-item">
                                //            Niet op voorraad. Verzending niet mogelijk.
                                //        </span></li>
                                //    </ul>
                                sTempStockAvailability = Regex.Match(tempSellerRow, "<p class=('|\")a-spacing-mini\\s*(olpAvailability)?('|\")>\\s*?<ul class=\"a-vertical\">\\s*?<li><span class=\"a-list-item\">\\s*?(?<result>.+?)\\s*?</span></li>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString().Trim();
                            }
                            if (string.IsNullOrEmpty(sTempStockAvailability))
                            {
                                //<li class="olpFastTrack"><span class="a-list-item">Op voorraad Verzending plant Vandaag.<span id="shippingMessage_ftinfo" class="a-text-bold"></span></span></li>
                                sTempStockAvailability = Regex.Match(tempSellerRow, "<li class=\"olpFastTrack\"><span class=\"a-list-item\">(?<match>.+?)</span></li>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["match"].Value.ToString().Trim();
                            }
                            if (string.IsNullOrEmpty(sTempStockAvailability))
                            {
                                //<p class="a-spacing-mini olpAvailability">
                                //<ul class="a-unordered-list a-vertical olpFastTrack">
                                //	<li><span class="a-list-item">Op voorraad Verzending plant Vandaag.<span id="shippingMessage_ftinfo" class="a-text-bold"></span></span></li>
                                sTempStockAvailability = Regex.Match(tempSellerRow, "<p class=\"a-spacing-mini\\s*olpAvailability\">\\s*<ul\\s*class=\"(a-unordered-list )?a-vertical olpFastTrack\">\\s*<li><span\\s*class=\"a-list-item\">(?<match>[^<]+)\\s*</span></li>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["match"].Value.Trim();
                            }
                            if (string.IsNullOrEmpty(sTempStockAvailability))
                            {
                                //<p class="a-spacing-mini olpAvailability">
                                //<ul class="a-unordered-list a-vertical olpFastTrack">
                                //	<li><span class="a-list-item"><a href="/gp/help/customer/display.html/ref=olp_merch_news_pan_fr_fdp?ie=UTF8&amp;nodeId=201141410">Haz tu pedido ahora y no pagarás las tasas de aduana que correspondan cuando recibas tus artículos.</a>Verzenden aan het einde van de week.<br>Verzonden vanuit Noorwegen.</li>
                                //</ul>
                                //</p>
                                sTempStockAvailability = Regex.Match(tempSellerRow, "<p class=\"a-spacing-mini olpAvailability\">\\s*<ul class=\"(a-unordered-list )?a-vertical olpFastTrack\">\\s*<li><span class=\"a-list-item\">\\s*<a href=\"[^\"]+\">(?<result>[^<]+)</a>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim();
                            }
                            if (string.IsNullOrEmpty(sTempStockAvailability))
                            {
                                //<p class="a-spacing-mini olpAvailability"> <ul class="a-unordered-list a-vertical olpFastTrack"> <li><span class="a-list-item"><a href="/gp/help/customer/display.html/ref=olp_merch_news_pan_fr_fdp?ie=UTF8&amp;nodeId=201141410">Haz tu pedido ahora y no pagarás las tasas de aduana que correspondan cuando recibas tus artículos.</a>Verzenden aan het einde van de week.<br>Verzonden vanuit Noorwegen.</li>
                                //</ul>
                                //</p>
                                sTempStockAvailability = Regex.Match(tempSellerRow, "<p class=\"a-spacing-mini olpAvailability\">.+?</li>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Value.Trim();
                                if (!string.IsNullOrEmpty(sTempStockAvailability))
                                {
                                    sTempStockAvailability = Regex.Match(sTempStockAvailability, "<div aria-expanded=\"false\" class=\"a-expander-content a-expander-partial-collapse-content\">\\s*(?<result>.+?)\\s*<\\/div>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
                                }

                            }
                            // Any French temporarily-out-of-stock message, including longer
                            // restock notes, is reduced to the bare phrase so variants compare
                            // equal.
                            if (sTempStockAvailability.Contains("Temporairement en rupture de stock."))
                            {
                                //<p class="a-spacing-mini olpAvailability">
                                //Temporairement en rupture de stock.
                                //Temporairement en rupture de stock - commande possible ( réassort prévu lundi, modifié depuis le 24/08/17 )
                                sTempStockAvailability = "Temporairement en rupture de stock.";
                            }

                            // stock availability normalization to multilanguage matching
                            sTempStockAvailability = Regex.Replace(sTempStockAvailability, "\n", string.Empty).Trim();
                            // Runs of two or more whitespace characters become a single space here,
                            // as in the condition.
                            sTempStockAvailability = Regex.Replace(sTempStockAvailability, "\\s{2,}", " ");
                            // HTML comments are stripped before tags, then entities are decoded,
                            // so "&amp;" in the availability text becomes "&".
                            sTempStockAvailability = CleanRemoveHtmlComments(sTempStockAvailability);
                            sTempStockAvailability = CleanRemoveHtmlTags(sTempStockAvailability);
                            sTempStockAvailability = System.Web.HttpUtility.HtmlDecode(sTempStockAvailability);

                            tempShipFromLocation = System.Web.HttpUtility.HtmlDecode(tempShipFromLocation);

                            // Both the listed price and the basket price are handed over, together
                            // with shipping, condition, ship-from text, rebates, seller ID and a
                            // subtotal that stays 0 throughout this method.
                            HandleAddParsedContent(ref _parsedContent, dTempPrice, pTempPrice, sTempStockAvailability, dTempSDCharge, sCondition, tempShipFromLocation, pdRebate1, pdRebate2, iTempSellerID, TempPriceSubTotal);
                        }
                        catch (Exception ex)
                        {
                            // Logs the failing seller with plpID so a single bad row does not stop
                            // the remaining sellers.
                            LogController.LogFileLog(String.Format("Error while parsing data for plpID:{0} sellerID:{1}", plpID, iTempSellerID), ex.ToString());
                        }


                    }
                }
            }
            }
            catch (Exception err)
            {
                // Region, row-gathering and own-offer failures end up here; the caller sees
                // message plus stack trace and the method returns normally.
                errorDescription = err.Message + " " + err.StackTrace;
            }
            return;
        }
        
    }
}
