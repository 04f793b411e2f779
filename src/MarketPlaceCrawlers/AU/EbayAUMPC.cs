/*
 * Finds marketplace listings that match a known product and records each accepted seller's offer
 * in a shared ParsedContent. It loads the product's details from PLWS and then walks each <item>
 * of the search feed. Only buy-it-now items are kept, and each one's listing page is fetched and
 * parsed with the retailer's own parse definitions. A confidence score is built from barcode, part
 * number, title and brand, a price sanity band, and configurable auto-match regexes. Listings
 * scoring at least 10 have their page saved through AlexandriaHelper and their fields added under
 * the resolved system seller id. A failure on one item is logged, and the loop moves on.
 */
#region Using directives

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using WeldeMex.InternetDataAccess;
using WeldeMex.WelleRix.Lib;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Log;
using WeldeMex.PSCommonLib.Lib;
using WeldeMex.PSCommonLib.PSWS;
using Retailer = WeldeMex.WelleRix.Types.Retailer;
#endregion

namespace WeldeMex.WelleRix.MarketPlaceCrawlers.AU
{
    public class EbayAUMPC : MarketplaceCrawler
    {
        private ParseManager _parseHelper;
        private readonly AlexandriaHelper _alexandriaHelper;
        private readonly WebAccess _webHelper;
        
        public EbayAUMPC(int sellerId) : base(sellerId)
        {
            this._parseHelper = new ParseManager();
            this._alexandriaHelper = new AlexandriaHelper();
            _webHelper = new WebAccess();
        }

        /// <summary>
        /// Throws only when the product lookup fails. Per-item exceptions, including an unresolved
        /// seller, are caught inside the loop.
        /// </summary>
        public void ProcessMpSellers(string webData, int plpID, ref ParsedContent parsedContent, ConcurrentDictionary<string, MarketPlaceSeller> marketplaceSellerCache, Retailer currentRetailer, List<AutoMatchRegularExpression> amRegexList, string processId,string externalIpAddress)
        {
            var ebaySellerSystemID = 0;
            var sellerName = string.Empty;
            string sellerID;
            string mpData;
            decimal price;
            decimal basket;
            decimal rebate;
            decimal shipping;
            var confidenceRank = 0;

            var mpSellerShippingEstimate = string.Empty;
            var mpProductCondition = string.Empty;
            var mpShipFromLocation = string.Empty;
            var title = string.Empty;
            var mpUrl = string.Empty;
            var error = string.Empty;
            long alexContentStoreId;
            bool hasAlexBeenError = false;
            string alexError = String.Empty;
            var sb = new StringBuilder();

            var logHelper = new LogHelper();
            // Without a short description the product is treated as unavailable, and the whole
            // parse is abandoned.
            var product = new PLWS().GetProductInformation(plpID, _parseHelper.GetWebServiceKey());
            if (string.IsNullOrWhiteSpace(product?.ShortDescription))
            {
                throw new Exception("Error obtaining product information from webservice for Ebay (AU) parse - Cannot Continue.");
            }

            // matches must have this mfgpart#
            var strippedProductMfgPartNumber = Regex.Replace(product.ManufacturerPartNumber, @"[\.\-/_]", String.Empty);

            // Each feed item is handled on its own. The working variables are reset at the top of
            // the loop so values do not carry over.
            var ebaySellerItems = Regex.Matches(webData, @"<item>.+?</item>", RegexOptions.IgnoreCase | RegexOptions.Singleline);

            foreach (Match ebaySeller in ebaySellerItems)
            {
                try
                {
                    sellerID = String.Empty;
                    ebaySellerSystemID = 0;
                    sellerName = String.Empty;
                    var isBuyItNowItem = false;
                    confidenceRank = 0;
                    // An item mentioning "Buy it now" anywhere, in any case, is kept. Other items
                    // are skipped without any logging.
                    if (Regex.IsMatch(ebaySeller.Value, @"Buy it now\</rx:AuctionType\>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
                    {
                        isBuyItNowItem = true;
                    }
                    else
                    {
                        if (Regex.IsMatch(ebaySeller.Value, @"Buy it now", RegexOptions.IgnoreCase | RegexOptions.Singleline))
                            isBuyItNowItem = true;
                    }

                    if (isBuyItNowItem)
                    {
                        // The listing URL sits inside a CDATA section of the item's link element.
                        mpUrl = Regex.Match(ebaySeller.Value, @"<link>\<!\[CDATA\[(?<result>.+?)\]\]\></link>", RegexOptions.IgnoreCase).Groups["result"].Value;
                        if (!string.IsNullOrWhiteSpace(mpUrl))
                        {
                            try
                            {
                                // A failed fetch is retried once. If the second fetch also fails,
                                // it is logged, and the empty page causes the item to be skipped.
                                mpData = _webHelper.GetWebData(mpUrl, string.Empty, sellerId, ref error, "GET");
                            }
                            catch
                            {
                                try
                                {
                                    mpData = _webHelper.GetWebData(mpUrl, string.Empty, sellerId, ref error, "GET");

                                }
                                catch (Exception e1)
                                {
                                    mpData = String.Empty;
                                    confidenceRank -= 100;
                                    logHelper.LogErrorToCentralizedLogging("Error Fetching eBay Product Page:" + mpUrl, e1);
                                }
                            }

                        }
                        else
                        {
                            mpData = String.Empty;
                        }

                        if (String.IsNullOrWhiteSpace(mpData))
                        {
                            continue;
                        }
                        // Each item gets its own ParseManager with cloned parse definitions, so
                        // parsing one page does not alter the retailer's shared definitions.
                        var p = new ParseManager(sellerId, currentRetailer.RetailerName) { ParseDefinitions = currentRetailer.GetClonedActiveParseDefinitions() };
                        p.Parse(mpData);
                        ParsedContent parsed = p.GetParsedContent;
                        var lph = new ProductParseHelper();
                        lph.LoadData(parsed._ParsedContentData);

                        // Only applied when both barcodes are present. A match adds 10, while a
                        // mismatch subtracts 100 and effectively rejects the listing.
                        if ((product.Barcode != string.Empty) && (lph.Barcode != string.Empty))
                        {
                            if (product.Barcode.Equals(lph.Barcode))
                            {
                                confidenceRank += 10;
                            }
                            else
                            {
                                confidenceRank += -100;
                            }
                        }
                        // The page's part number is compared exactly, either as shown or with . -
                        // / _ removed. For example, a page "AB-123" matches a catalog "AB123".
                        if (lph.ManufacturerPartNumber != string.Empty)
                        {
                            foreach (var pwsMfgPart in product.AlternateManufacturerPartNumbers)
                            {
                                // At most 10 is added for all alternate part numbers together,
                                // because of the break.
                                if (pwsMfgPart.ManufacturerPartNumber.Equals(lph.ManufacturerPartNumber) || pwsMfgPart.ManufacturerPartNumber.Equals(Regex.Replace(lph.ManufacturerPartNumber, @"[\.\-/_]", String.Empty)))
                                {
                                    confidenceRank += 10;
                                    break;
                                }
                            }
                            // A match on the primary part number adds a further 10, so part
                            // numbers alone can reach 20.
                            if (product.ManufacturerPartNumber.Equals(lph.ManufacturerPartNumber) || product.ManufacturerPartNumber.Equals(Regex.Replace(lph.ManufacturerPartNumber, @"[\.\-/_]", String.Empty)))
                            {
                                confidenceRank += 10;
                            }
                        }

                        // Two page layouts are tried for the title. It is cleaned here only for
                        // the brand and part-number check below and is not stored.
                        title = Regex.Match(mpData, @"<h1 (itemprop=\""name\"" )*class=\""it-ttl\"" itemprop=\""name\"" id=\""itemTitle\"">(?<result>.+?)</h1>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
                        if (String.IsNullOrEmpty(title))
                        {
                            title = Regex.Match(mpData, @"<h1 (itemprop=\""name\"" )*class=\""vi-is1-titleH1\"">(?<result>.+?)</h1>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.GetValue(string.Empty);
                        }

                        //remove title mods
                        title = title.Replace("<em>", " ").Replace("</em>", " ");

                        //remove hidden title spans
                        title = Regex.Replace(title, @"<span class=\""g-hdn\"">.+?</span>", string.Empty, RegexOptions.IgnoreCase);
                        //deal with appended accessory and model
                        if (Regex.IsMatch(title, @"^.+?\sfor\s.+?$", RegexOptions.IgnoreCase))
                        {
                            // Keeps the text before the first " for ", so "Case for Phone X"
                            // becomes "Case". The " fits " rule below trims the same way.
                            title = Regex.Match(title, @"^(?<result>.+?)\sfor\s.+?$", RegexOptions.IgnoreCase).Groups["result"].Value;
                        }

                        if (Regex.IsMatch(title, @"^.+?\sfits\s.+?$", RegexOptions.IgnoreCase))
                        {
                            title = Regex.Match(title, @"^(?<result>.+?)\sfits\s.+?$", RegexOptions.IgnoreCase).Groups["result"].Value.Trim();
                        }

                        // Only titles that contain the catalog part number with its punctuation
                        // removed can earn the brand bonus. The full brand scores 10; failing
                        // that, its first word scores 10.
                        if (!string.IsNullOrEmpty(strippedProductMfgPartNumber) && !string.IsNullOrWhiteSpace(product.Brand) && Regex.IsMatch(title, Regex.Escape(strippedProductMfgPartNumber), RegexOptions.IgnoreCase))
                        {
                            if (Regex.IsMatch(title, Regex.Escape(product.Brand), RegexOptions.IgnoreCase))
                            {
                                confidenceRank += 10;
                            }
                            else if (Regex.IsMatch(title, Regex.Match(product.Brand.Trim(), @"^\w+").Value, RegexOptions.IgnoreCase))
                            {
                                confidenceRank += 10;
                            }
                        }

                        // apply safeguard for categories whose items are not typically very expensive
                        if (product.SellersStats.AverageSellerBasePrice > 5)
                        {
                            // With an average seller price of 100, a price under 40 or over 160
                            // costs 30. At most one of the two can apply.
                            if (lph.Price < (product.SellersStats.AverageSellerBasePrice - (product.SellersStats.AverageSellerBasePrice * Convert.ToDecimal(0.6))))
                            {
                                confidenceRank -= 30;
                            }

                            if (lph.Price > (product.SellersStats.AverageSellerBasePrice + (product.SellersStats.AverageSellerBasePrice * Convert.ToDecimal(0.6))))
                            {
                                confidenceRank -= 30;
                            }
                        }

                        #region apply AM Regex

                        // Each auto-match regex that matches its chosen parsed field adds its
                        // rank. When noMatchConditionOnTrueEvaluation is set, the rank is
                        // subtracted instead, so a rank of 15 becomes -15.
                        foreach (var amRegex in amRegexList)
                        {
                            //apply regex check
                            if (Regex.IsMatch(_parseHelper.GetFieldToCompare(amRegex.ParseDefinitionFieldName, ref parsed),
                                              amRegex.regularExpression, RegexOptions.IgnoreCase | RegexOptions.Singleline))
                            {
                                confidenceRank += amRegex.noMatchConditionOnTrueEvaluation
                                              ? (amRegex.appliedRankOnTrueEvaluation * -1)
                                              : amRegex.appliedRankOnTrueEvaluation;
                            }
                        }

                        #endregion

                        try
                        {
                            // The seller id is read from the "Member id" block, or else from the
                            // first seller badge inside a link. The id also serves as the seller
                            // name.
                            sellerID =
                                Regex.Match(mpData,
                                            @"Member id </b><b><span class=\""mbg\-nw\"">(?<result>.+?)</span></b>",
                                            RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();

                            if (string.IsNullOrEmpty(sellerID))
                                sellerID =
                                    Regex.Match(mpData,
                                                @"<span class=\""mbg-nw\"">(?<result>.+?)</span></a>",
                                                RegexOptions.IgnoreCase).Groups["result"].Value.Trim();

                            sellerName = sellerID;
                            if (sellerID != string.Empty)
                            {
                                // Resolved against the shared cache. It is skipped when no id was
                                // found, which leaves the system id at 0.
                                ebaySellerSystemID = ParseManager.IdentifyeBayMarketplaceSellerID(sellerID, sellerName,
                                                                                                  marketplaceSellerCache,
                                                                                                  CountryTypes.eBayAU);
                            }
                        }
                        catch
                        {
                            sellerID = string.Empty;
                        }

                        #region check if psSellerID was found
                        // Runs before the confidence check, so a listing whose seller cannot be
                        // identified is logged and dropped through the catch below, whatever its
                        // score.
                        if (ebaySellerSystemID <= 0)
                        {
                            logHelper.LogErrorToCentralizedLogging(String.Format("unable to parse out eBay sellerID! eBaySellerName:{0}", sellerName));
                            throw new Exception("Seller could not be identified!");
                        }
                        #endregion

                        // Example: a barcode match (+10) and a primary part-number match (+10)
                        // give 20, which is kept. Adding a price outside the band (-30) gives -10,
                        // which is dropped.
                        if (confidenceRank >= 10)
                        {
                            sb.Append(string.Format("^^^startpagedata^^^^url:{0}^^ebaysellerid:{1}^^ebaysellerName:{2}^{3}^^^endpagedata^^^", mpUrl, sellerID, sellerName, mpData));

                            #region ALEXANDRIA

                            // The page is stored with -1 as the product match id. Its content
                            // store id is recorded below only if the save reported no error.
                            alexContentStoreId = _alexandriaHelper.SaveDataToAlexandriaDataStore(mpData, ebaySellerSystemID, plpID, 
                                                                                                 -1, DateTime.Now, externalIpAddress, processId,
                                                                                                out hasAlexBeenError, out alexError);

                            #endregion

                            price = lph.Price;
                            basket = lph.BasketPrice;

                            mpSellerShippingEstimate = lph.RetailerShippingEstimate;

                            // An empty shipping estimate becomes "In Stock" when the parsed stock
                            // quantity is positive.
                            if (mpSellerShippingEstimate == string.Empty && lph.StockQuantity > 0)
                            {
                                mpSellerShippingEstimate = "In Stock";
                            }

                            shipping = lph.ShippingCost;

                            // Shipping is zeroed when the price exceeds the free-shipping
                            // threshold. For example, a threshold of 50 and a price of 60 give
                            // zero shipping.
                            if (lph.FreeShippingPriceThreshold < price)
                            {
                                shipping = 0;
                            }

                            mpProductCondition = lph.ProductConditionType.ToString();
                            mpShipFromLocation = Regex.Match(mpData, @"<span>Item location:</span>(?<result>.+?)</div>",
                                                              RegexOptions.IgnoreCase).Groups["result"].Value;
                            rebate = lph.Rebate1;

                            // Most fields are stored as "systemId^value" text. Shipping, ship-from
                            // location, store id and URL use the overload that takes the seller id
                            // separately.
                            parsedContent.AddParsedContent(ebaySellerSystemID + "^" + price, ParseDefinitionFieldTypes.AMPRICE);
                            
                            // Basket price and rebate are recorded only when positive.
                            if (basket > decimal.Zero)
                            {
                                parsedContent.AddParsedContent(ebaySellerSystemID + "^" + basket, ParseDefinitionFieldTypes.BASKETPRICE);
                            }

                            parsedContent.AddParsedContent(ebaySellerSystemID + "^" + mpSellerShippingEstimate, ParseDefinitionFieldTypes.AMSTOCK);
                            parsedContent.AddParsedContent(ebaySellerSystemID.ToString(), shipping, ParseDefinitionFieldTypes.SHIPPINGCOST);
                            parsedContent.AddParsedContent(ebaySellerSystemID + "^" + mpProductCondition,
                                                           ParseDefinitionFieldTypes.PRODUCTCONDITION);
                            parsedContent.AddParsedContent(ebaySellerSystemID.ToString(), mpShipFromLocation, ParseDefinitionFieldTypes.SHIPFROMLOCATION);
                            if (!hasAlexBeenError)
                            {
                                parsedContent.AddParsedContent(ebaySellerSystemID.ToString(), alexContentStoreId.ToString(), "CONTENTSTOREID");
                            }
                            parsedContent.AddParsedContent(ebaySellerSystemID.ToString(), mpUrl, ParseDefinitionFieldTypes.UPDATEDPRODUCTURL);
                            
                            if (rebate > decimal.Zero)
                            {
                                parsedContent.AddParsedContent(ebaySellerSystemID + "^" + rebate, ParseDefinitionFieldTypes.AMREBATE1);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Logs the error with its full stack and continues with the next item.
                    LogController.LogFileLog(String.Format("Error while parsing data for Ebay (AU) Marketplace Seller - plpID:{0} ", plpID),
                        e.ToString(), MessageType.Error);
                }
            }
        }
    }
}
