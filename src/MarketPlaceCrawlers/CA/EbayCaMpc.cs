/*
 * Scores eBay search results for the Canadian site against a known product and records the offers
 * that look like a match. ProcessMpSellers loads the product from a web service. For each
 * buy-it-now item in the search feed, it fetches the item page and parses it with the retailer's
 * parse definitions. It then builds a score from barcode, part number, title, price band and the
 * supplied auto-match regexes. Items whose seller is identified and whose score reaches 10 are
 * saved to the content store. Their price, stock, shipping, condition, location, URL and rebate
 * are added to parsedContent under the seller id. A failure on one item is logged and the loop
 * moves on.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using WeldeMex.InternetDataAccess;
using WeldeMex.WelleRix.Lib;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Lib;
using WeldeMex.PSCommonLib.Log;
using WeldeMex.PSCommonLib.PSWS;
using SafeCast = WeldeMex.PSCommonLib.Lib.SafeCast;
using Retailer = WeldeMex.WelleRix.Types.Retailer;

namespace WeldeMex.WelleRix.MarketPlaceCrawlers.CA
{
    public class EbayCaMpc : MarketplaceCrawler
    {
        /// <summary>
        /// Not readonly because ProcessMpSellers swaps in a new ParseManager for each fetched item
        /// page. Later calls in the loop, such as GetFieldToCompare, use that replacement.
        /// </summary>
        private ParseManager _parseHelper;
        private readonly AlexandriaHelper _alexandriaHelper;
        private readonly WebAccess _webHelper;

        public EbayCaMpc(int sellerId) : base(sellerId)
        {
            _parseHelper = new ParseManager();
            _alexandriaHelper = new AlexandriaHelper();
            _webHelper = new WebAccess();
        }

        #region Methods

        /// <param name="webData">The sub retailer web data collected from the eBay search page.</param>
        /// <param name="plpID">The SelveRia Product ID</param>
        public void ProcessMpSellers
        (
              string webData
            , int plpID
            , ref ParsedContent parsedContent
            , ConcurrentDictionary<string, MarketPlaceSeller> marketplaceSellerCache
            , Retailer currentRetailer
            , List<AutoMatchRegularExpression> amRegexList
            , string processId
            , string externalIpAddress
        )
        {
            int sellerID = 0;
            string ebaySellerID = String.Empty;
            string ebaySellerName = String.Empty;
            decimal itemPrice;
            decimal itemBasketPrice;
            decimal itemShippingCost;
            int localScore = 0;
            string availability = String.Empty;
            string itemCondition = String.Empty;
            string parsedProductTitle = String.Empty;
            string itemLocation = String.Empty;
            string itemUrl = String.Empty;
            string productWebData = String.Empty;
            string mpManufacturerPartNumber = string.Empty;
            decimal itemRebate1;
            bool buyItNow;
            bool missingAttributes = false;
            long csId;
            string filePath = string.Empty;
            string savedFilePath = string.Empty;

            StringBuilder pageData = new StringBuilder();
            LogHelper log = new LogHelper();

            // Product data comes from the web service, using the key from the ParseManager built
            // in the constructor. A null product or a blank short description stops the whole
            // method before any item is examined.
            Product productResults = new PLWS().GetProductInformation(plpID, _parseHelper.GetWebServiceKey());
            if (string.IsNullOrWhiteSpace(productResults?.ShortDescription))
                throw new Exception("Error obtaining product information from webservice for Ebay (CA) parse - Cannot Continue.");

            // Separators are stripped for the title check, e.g. "AB-12/3" becomes "AB123".
            mpManufacturerPartNumber = Regex.Replace(productResults.ManufacturerPartNumber, "[\\.\\-/_]", string.Empty);

            // Each <item> element is one search result; Singleline lets an item span lines.
            foreach (Match resultItem in Regex.Matches(webData, "<item>.+?</item>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                try
                {
                    // Per-item state is reset so a previous item's score, seller or page cannot
                    // leak into this one.
                    ebaySellerID = string.Empty;
                    sellerID = 0;
                    ebaySellerName = String.Empty;
                    buyItNow = false;
                    csId = 0;
                    localScore = 0;
                    productWebData = String.Empty;

                    // An item is processed only if "Buy it now" appears anywhere in it, ignoring
                    // case. Items without that text are skipped.
                    if (Regex.IsMatch(resultItem.Value, "Buy it now\\</rx:AuctionType\\>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
                        buyItNow = true;
                    else if (Regex.IsMatch(resultItem.Value, "Buy it now", RegexOptions.IgnoreCase | RegexOptions.Singleline))
                        buyItNow = true;

                    if (buyItNow)
                    {
                        itemUrl = Regex.Match(resultItem.Value, "<link>\\<!\\[CDATA\\[(?<result>.+?)\\]\\]\\></link>", RegexOptions.IgnoreCase).Groups["result"].Value;

                        if (!string.IsNullOrWhiteSpace(itemUrl))
                        {
                            // A failed fetch is retried once. A second failure logs the error,
                            // leaves the page empty and lowers the score by 100. The empty page
                            // then keeps the item from being parsed further.
                            try
                            {
                                productWebData = _webHelper.GetWebData(itemUrl, string.Empty, this.sellerId, ref filePath, "GET");
                            }
                            catch
                            {
                                try
                                {
                                    productWebData = _webHelper.GetWebData(itemUrl, string.Empty, this.sellerId, ref filePath, "GET");
                                }
                                catch (Exception ex)
                                {
                                    productWebData = string.Empty;
                                    localScore -= 100;
                                    log.LogErrorToCentralizedLogging("Error Fetching eBay Product Page:" + itemUrl, ex);
                                }
                            }
                        }

                        if (!string.IsNullOrWhiteSpace(productWebData))
                        {
                            // A fresh ParseManager parses each item page, loaded with a clone of
                            // the retailer's active parse definitions. ProductParseHelper then
                            // exposes the parsed fields.
                            _parseHelper = new ParseManager(this.sellerId, currentRetailer.RetailerName)
                            {
                                ParseDefinitions = currentRetailer.GetClonedActiveParseDefinitions()
                            };
                            _parseHelper.Parse(productWebData);
                            var productParsedContent = _parseHelper.GetParsedContent;
                            
                            var parsedHelper = new ProductParseHelper();
                            parsedHelper.LoadData(productParsedContent._ParsedContentData);
                            
                            // Barcodes are compared only when both sides are non-empty. A match
                            // adds 10; a mismatch subtracts 100, which keeps the item below the
                            // threshold unless other rules add a large amount.
                            if (productResults.Barcode != string.Empty && parsedHelper.Barcode != string.Empty)
                            {
                                if (productResults.Barcode.Equals(parsedHelper.Barcode))
                                    localScore += 10;
                                else
                                    localScore += -100;
                            }
                                
                            // Each part-number source can add 10 at most once. The alternate list
                            // stops at its first hit, and the main part number is checked
                            // separately. Both compare against the parsed value, raw and with
                            // separators stripped.
                            if (parsedHelper.ManufacturerPartNumber != string.Empty)
                            {
                                foreach (_ManufacturerPartNumber mpn in productResults.AlternateManufacturerPartNumbers)
                                {
                                    if (mpn.ManufacturerPartNumber.Equals(parsedHelper.ManufacturerPartNumber) || mpn.ManufacturerPartNumber.Equals(Regex.Replace(parsedHelper.ManufacturerPartNumber, "[\\.\\-/_]", string.Empty)))
                                    {
                                        localScore += 10;
                                        break;
                                    }
                                }
                                
                                if (productResults.ManufacturerPartNumber.Equals(parsedHelper.ManufacturerPartNumber) || productResults.ManufacturerPartNumber.Equals(Regex.Replace(parsedHelper.ManufacturerPartNumber, "[\\.\\-/_]", string.Empty)))
                                    localScore += 10;
                            }

                            // The title comes from either of two heading layouts. Emphasis tags
                            // become spaces and hidden spans are removed.
                            parsedProductTitle = Regex.Match(productWebData, "<h1 (itemprop=\"name\" )*class=\"it-ttl\" itemprop=\"name\" id=\"itemTitle\">(<span class=\"g-hdn\">[^<]+</span>)?(?<result>.+?)</h1>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
                            if (String.IsNullOrEmpty(parsedProductTitle))
                                parsedProductTitle = SafeCast.GetValue(Regex.Match(productWebData, "<h1 (itemprop=\"name\" )*class=\"vi-is1-titleH1\">(?<result>.+?)</h1>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, String.Empty);
                            parsedProductTitle = parsedProductTitle.Replace("<em>", " ").Replace("</em>", " ");
                            parsedProductTitle = Regex.Replace(parsedProductTitle, "<span class=\"g-hdn\">.+?</span>", String.Empty, RegexOptions.IgnoreCase);

                            // The title is cut at the first " for ", then at the first " fits ",
                            // e.g. "Filter Kit for 2010 Models" becomes "Filter Kit".
                            if (Regex.IsMatch(parsedProductTitle, "^.+?\\sfor\\s.+?$", RegexOptions.IgnoreCase))
                                parsedProductTitle = Regex.Match(parsedProductTitle, "^(?<result>.+?)\\sfor\\s.+?$", RegexOptions.IgnoreCase).Groups["result"].Value;
                            if (Regex.IsMatch(parsedProductTitle, "^.+?\\sfits\\s.+?$", RegexOptions.IgnoreCase))
                                parsedProductTitle = Regex.Match(parsedProductTitle, "^(?<result>.+?)\\sfits\\s.+?$", RegexOptions.IgnoreCase).Groups["result"].Value;

                            // This check applies when the stripped part number appears in the
                            // title. If the full manufacturer name is also in the title, the score
                            // gains 10. Otherwise the first word of the name is tried, e.g. "Xyz
                            // Tools Inc" gives "Xyz". At most one of the two adds.
                            if (!string.IsNullOrEmpty(mpManufacturerPartNumber) && !string.IsNullOrWhiteSpace(productResults.Manufacturer.ManufacturerName) && Regex.IsMatch(parsedProductTitle, Regex.Escape(mpManufacturerPartNumber), RegexOptions.IgnoreCase))
                            {
                                if (Regex.IsMatch(parsedProductTitle, Regex.Escape(productResults.Manufacturer.ManufacturerName), RegexOptions.IgnoreCase))
                                    localScore += 10;
                                else if (Regex.IsMatch(parsedProductTitle, Regex.Match(productResults.Manufacturer.ManufacturerName.Trim(), @"^\w+").Value, RegexOptions.IgnoreCase))
                                    localScore += 10;
                            }
                            
                            // The price band applies only when the average base price is over 5.
                            // With an average of 100, a price under 40 or over 160 subtracts 30; a
                            // price from 40 to 160 costs nothing.
                            if (productResults.SellersStats.AverageSellerBasePrice > 5)
                            {
                                if (parsedHelper.Price < productResults.SellersStats.AverageSellerBasePrice - productResults.SellersStats.AverageSellerBasePrice * Convert.ToDecimal(.60))
                                    localScore += -30;
                                if (parsedHelper.Price > productResults.SellersStats.AverageSellerBasePrice + productResults.SellersStats.AverageSellerBasePrice * Convert.ToDecimal(.60))
                                    localScore += -30;
                            }

                            //we will use our regexes and our parsedContent to do the content analysis to try and identify if this is our product.
                            foreach (AutoMatchRegularExpression regEx in amRegexList)
                            {
                                // Each auto-match rule tests its regex against the named parsed
                                // field. A hit adds appliedRankOnTrueEvaluation, or subtracts it
                                // when noMatchConditionOnTrueEvaluation is set; a miss changes
                                // nothing.
                                if (Regex.IsMatch(this._parseHelper.GetFieldToCompare(regEx.ParseDefinitionFieldName, ref productParsedContent), regEx.regularExpression, RegexOptions.IgnoreCase | RegexOptions.Singleline))
                                    localScore += regEx.noMatchConditionOnTrueEvaluation ? (regEx.appliedRankOnTrueEvaluation * -1) : regEx.appliedRankOnTrueEvaluation;
                            }

                            try
                            {
                                // The member id is read from the seller panel, with a second span
                                // pattern as fallback. The id also serves as the seller name.
                                ebaySellerID = Regex.Match(productWebData, "Member id </b><b><span class=\"mbg-nw\">(?<result>.+?)</span></b>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();
                                if (string.IsNullOrEmpty(ebaySellerID))
                                    ebaySellerID = Regex.Match(productWebData, "<span class=\"mbg-nw\">(?<result>.+?)</span></a>", RegexOptions.IgnoreCase).Groups["result"].Value.Trim();

                                ebaySellerName = ebaySellerID;

                                if (!string.IsNullOrEmpty(ebaySellerID))
                                {
                                    // look to see if we have this eBay seller already if not create them.
                                    sellerID = ParseManager.IdentifyeBayMarketplaceSellerID(ebaySellerID, ebaySellerName, marketplaceSellerCache, CountryTypes.CA);
                                }
                            }
                            catch
                            {
                                // Any exception during seller lookup is swallowed here. That
                                // leaves sellerID at 0, so the check below rejects the item.
                                ebaySellerID = string.Empty;
                            }

                            // This check runs before the score test. An unidentified seller
                            // therefore ends the item through the outer catch, even when the item
                            // would not have been saved.
                            if (sellerID <= 0)
                            {
                                log.LogErrorToCentralizedLogging(string.Format("unable to parse out eBay sellerID! eBaySellerName:{0}", ebaySellerName));
                                throw new Exception("Seller could not be identified!");
                            }

                            // we will only save the page if it seems to be a match for the product.
                            if (localScore >= 10)
                            {
                                pageData.Append(string.Format("^^^startpagedata^^^^url:{0}^^ebaysellerid:{1}^^ebaysellerName:{2}^{3}^^^endpagedata^^^", itemUrl, ebaySellerID, ebaySellerName, productWebData));

                                // Saves the page and returns its content-store id.
                                // missingAttributes decides below whether that id is recorded.
                                csId = _alexandriaHelper.SaveDataToAlexandriaDataStore(productWebData, sellerID, plpID, -1, DateTime.Now, externalIpAddress, processId, out missingAttributes, out savedFilePath);

                                itemPrice = parsedHelper.Price;
                                itemBasketPrice = parsedHelper.BasketPrice;
                                availability = parsedHelper.RetailerShippingEstimate;
                                // Availability is the parsed shipping estimate. When that is
                                // empty, a positive stock quantity gives "In Stock"; otherwise it
                                // stays empty.
                                if (string.IsNullOrEmpty(availability) && parsedHelper.StockQuantity > 0)
                                    availability = "In Stock";
                                
                                itemShippingCost = parsedHelper.ShippingCost;
                                // Shipping is set to 0 when the price is above the free-shipping
                                // threshold. With a threshold of 35 and a price of 40, shipping is
                                // 0. A threshold of 0 zeroes shipping for any positive price.
                                if (parsedHelper.FreeShippingPriceThreshold < itemPrice)
                                    itemShippingCost = 0;
                                
                                itemCondition = parsedHelper.ProductConditionType.ToString();
                                itemLocation = Regex.Match(productWebData, "<span>Item location:</span>(?<result>.+?)</div>", RegexOptions.IgnoreCase).Groups["result"].Value;
                                itemRebate1 = parsedHelper.Rebate1;
                                
                                // Values are keyed by seller id. Some are stored as one "id^value"
                                // string, e.g. seller 42 at 19.99 gives "42^19.99". Others go
                                // through the overload that takes the id and the value separately.
                                // Basket price and rebate are added only when above zero.
                                parsedContent.AddParsedContent(sellerID + "^" + itemPrice, ParseDefinitionFieldTypes.AMPRICE);
                                if (itemBasketPrice > 0)
                                    parsedContent.AddParsedContent(sellerID + "^" + itemBasketPrice, ParseDefinitionFieldTypes.BASKETPRICE);
                                parsedContent.AddParsedContent(sellerID + "^" + availability, ParseDefinitionFieldTypes.AMSTOCK);
                                parsedContent.AddParsedContent(sellerID.ToString(), itemShippingCost, ParseDefinitionFieldTypes.SHIPPINGCOST);
                                parsedContent.AddParsedContent(sellerID + "^" + itemCondition, ParseDefinitionFieldTypes.PRODUCTCONDITION);
                                parsedContent.AddParsedContent(sellerID.ToString(), itemLocation, ParseDefinitionFieldTypes.SHIPFROMLOCATION);
                                if (!missingAttributes)
                                    parsedContent.AddParsedContent(sellerID.ToString(), csId.ToString(), "CONTENTSTOREID");
                                parsedContent.AddParsedContent(sellerID.ToString(), itemUrl, ParseDefinitionFieldTypes.UPDATEDPRODUCTURL);
                                
                                if (itemRebate1 > 0)
                                    parsedContent.AddParsedContent(sellerID + "^" + itemRebate1, ParseDefinitionFieldTypes.AMREBATE1);
                            }
                        }
                    }
                }
                catch (Exception ex1)
                {
                    // The exception text is logged with plpID, and the loop continues with the
                    // next item.
                    LogController.LogFileLog("Error while parsing data for Ebay (CA) Marketplace Seller - plpID:" + plpID + " ", ex1.ToString(), MessageType.Error);
                }
            }
        }

        #endregion
    }
}
