/*
 * Turns marketplace result pages into per-seller offers for one product and adds them to this
 * parser's _parsedContent. The first method walks feed items and fetches each buy-it-now listing
 * page. It parses that page with the current retailer's parse definitions through a nested
 * ParseManager, then builds a match score from barcode, part number, title, item specifics, price
 * outliers and configurable regex rules. Only listings that score 10 or more are recorded. The
 * second method splits a comparison page into offer blocks and records each merchant's price,
 * stock and shipping without fetching more pages. Both methods resolve sellers to internal IDs
 * through a shared cache and log per-offer failures instead of stopping.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Services;
using System.Web.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WeldeMex.InternetDataAccess;
using WeldeMex.WelleRix.Lib;
using WeldeMex.WelleRix.MarketPlaceCrawlers;
using WeldeMex.PSCommonLib;
using WeldeMex.PSCommonLib.Log;
using WeldeMex.PSCommonLib.PSWS;
using SafeCast = WeldeMex.PSCommonLib.Lib.SafeCast;
using LogHelper = WeldeMex.PSCommonLib.Lib.LogHelper;

namespace WeldeMex.WelleRix
{
    public partial class ParseManager
    {
        /// <summary>
        /// Results go into _parsedContent rather than a return value. errorDescription stays empty
        /// unless the product lookup or setup throws, because each listing's own errors are logged
        /// and the loop moves on. AMPRCache is passed to IdentifyeBayMarketplaceSellerID so seller
        /// lookups can be reused across listings, and amRegexList adds extra scoring rules.
        /// </summary>
        public void ParseEbayMarketplaceRetailers(string webData, out string errorDescription, ConcurrentDictionary<string, Types.MarketPlaceSeller> AMPRCache, int plpID, Types.Retailer currentRetailer, bool saveContentToAlexandria, string processID, string externalIPAddress, List<AutoMatchRegularExpression> amRegexList)
        {
            errorDescription = string.Empty;
            var webSourceCode = string.Empty;
            var requestURL = string.Empty;
            var responseURL = string.Empty;
            PSCommonLib.PSWS.Product product = null;
            var iPriorityCount = 0;
            // The same user id is used for every page fetch, for the crawler and for the nested
            // ParseManager.
            var intWebUserId = 101096;
            var responseToSave = new StringBuilder();

            var misc = new ArrayList();
            var log = new LogHelper();

            try
            {
                // Each non-greedy, single-line match is one feed item, so a page with three item
                // elements yields three candidate listings.
                var productResuts = Regex.Matches(webData, "<item>.+?</item>", RegexOptions.IgnoreCase | RegexOptions.Singleline);

                var strBlockContent = string.Empty;

                var AMPrice = 0m;
                var basketPrice = 0m;
                var sellerID = 0;
                string AMStock = string.Empty;
                var AMShipping = -1m;
                var productURL = string.Empty;
                var productTitle = string.Empty;
                var ebaySellerName = string.Empty;
                var refurb = "New";
                var shipLoc = string.Empty;
                var AMRebate = 0m;
                var AMBackOrder = string.Empty;
                var AMOnSale = string.Empty;
                var strMisc = string.Empty;
                WelleRix.Types.ParsedContent pc = null;
                var buyItNow = false;
                var AlexandriaIssue = false;
                long contentSavedID = 0;
                var parseDataSaveProcessID = string.Empty;
                DateTime totalTiming;

                // Scoring needs the catalogue record: its MPN, brand, barcode, alternates,
                // categories and seller price statistics. Without a record or a short description
                // the whole run stops, and the exception message ends up in errorDescription.
                product = new PLWS().GetProductInformation(plpID, _webServiceKey);

                if (product == null || string.IsNullOrWhiteSpace(product.ShortDescription))
                {
                    throw new Exception("Error obtaining product information from webservice for Ebay parse - cannot continue.");
                }

                var productMPN = product.ManufacturerPartNumber.ToString();
                var productBrand = product.Manufacturer.ManufacturerName;

                // For these two manufacturer ids the brand used in title matching is replaced by a
                // fixed name instead of the stored manufacturer name.
                if (product.Manufacturer.ManufacturerID == 5381)//Milwaukee
                {
                    productBrand = "Milwaukee";
                }
                else if (product.Manufacturer.ManufacturerID == 338)//Pioneer
                {
                    productBrand = "Pioneer";
                }

                // Dots, dashes, slashes and underscores are stripped so listings that write the
                // part number differently still match; for example "AB-12.3/4" becomes "AB1234".
                var normalizedProductMPN = Regex.Replace(productMPN, "[\\.\\-/_]", string.Empty);
                var isStrictStringCompare = false;
                List<int> strictStringCompareManufacturers = new List<int> { 1632, 153126, 169742, 175773, 218901, 251292, 347053, 350754, 353754, 366998 };
                //Any manufacturer added tothis list should get their eBay MPNs reviewed so this is always returning a value for the MPN in the content parse
                foreach (Match m in productResuts)
                {
                    // Each listing has its own try block, so a fetch, parse or seller failure is
                    // logged and only that listing is skipped.
                    try
                    {
                        // Every per-listing value is cleared so nothing carries over from the
                        // previous item into the recorded offer.
                        AMPrice = 0;
                        basketPrice = 0;
                        sellerID = 0;
                        AMStock = string.Empty;
                        AMShipping = -1;
                        productURL = string.Empty;
                        productTitle = string.Empty;
                        ebaySellerName = string.Empty;
                        refurb = "";
                        AMRebate = 0;
                        AMBackOrder = "";
                        AMOnSale = "";
                        shipLoc = string.Empty;
                        buyItNow = false;
                        pc = null;
                        AlexandriaIssue = false;
                        contentSavedID = 0;
                        parseDataSaveProcessID = string.Empty;
                        totalTiming = DateTime.Now;

                        // The match score starts at zero for every listing and must reach 10
                        // further down for the offer to be recorded.
                        iPriorityCount = 0;

                        strBlockContent = SafeCast.GetValue(m.Value, string.Empty);

                        // Both branches set the flag, so any case-insensitive "Buy it now" in the
                        // item block qualifies it; items without it are never fetched or recorded.
                        if (Regex.IsMatch(strBlockContent, "Buy it now\\</rx:AuctionType\\>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
                        {
                            buyItNow = true;
                        }
                        else if (Regex.IsMatch(strBlockContent, "Buy it now", RegexOptions.IgnoreCase | RegexOptions.Singleline))
                        {
                            buyItNow = true;
                        }

                        if (buyItNow)
                        {
                            // Only links whose CDATA URL contains an /itm/ path are used;
                            // otherwise productURL stays empty and no page is fetched.
                            productURL = Regex.Match(strBlockContent, "<link>\\<!\\[CDATA\\[(?<result>.+?\\/itm\\/.+?)\\]\\]\\></link>", RegexOptions.IgnoreCase).Groups["result"].Value;

                            if (productURL != string.Empty)
                            {
                                // A failed fetch is retried once. If the retry also fails, the
                                // page text is blanked and the error is logged, so the scoring
                                // block below is skipped.
                                try
                                {
                                    webSourceCode = WebAccess.GetWebData(productURL, string.Empty, intWebUserId, ref requestURL, "GET");
                                }
                                catch
                                {
                                    try
                                    {
                                        webSourceCode = WebAccess.GetWebData(productURL, string.Empty, intWebUserId, ref requestURL, "GET");
                                    }
                                    catch (Exception ex)
                                    {
                                        webSourceCode = string.Empty;
                                        iPriorityCount -= 100;
                                        log.LogErrorToCentralizedLogging(string.Format("Error Fetching eBay Product Page:{0}", productURL), ex);

                                    }
                                }
                            }

                            if (webSourceCode != string.Empty)
                            {
                                // The extra crawler check runs only when every category's child
                                // name contains "Musical Instruments". By LINQ's All, this is also
                                // true for a product with no categories. If the crawler says the
                                // content does not match, the listing is dropped before scoring.
                                if (product.Category.All(x => x.ChildCategory.CategoryName.Contains("Musical Instruments")))
                                {
                                    var crawler = new MarketplaceCrawler(intWebUserId);
                                    var pc2 = new Types.ParsedContent();
                                    var pc3 = new Types.ParsedContent();
                                    if (!crawler.CheckContentForProductMatch(webSourceCode, plpID, currentRetailer, ref pc2, ref pc3))
                                    {
                                        continue;
                                    }
                                }

                                // For manufacturer 40301, a page with a Finish selector is fetched
                                // again with the product's Finish attribute appended as an #option
                                // fragment, so the parse reads the matching variant.
                                if (product.Manufacturer.ManufacturerID == 40301 && Regex.IsMatch(webSourceCode, "<select name=\"Finish\" id=\"msku-sel-1\"")) // needed for Yamaha PA106 DG series and other products with alternate msku data
                                {
                                    if (product.ProductAttribute != null && product.ProductAttribute.Any(s => s.ProductAttributeTypeName.Equals("Finish")))
                                    {
                                        productURL += string.Format("#option={0}", product.ProductAttribute.First(s => s.ProductAttributeTypeName.Equals("Finish")).ProductAttributeName);
                                        webSourceCode = WebAccess.GetWebData(productURL, string.Empty, intWebUserId, ref requestURL, "GET");
                                    }
                                }

                                // The listing page is parsed with the current retailer's active
                                // parse definitions, and ProductParseHelper exposes the result as
                                // typed fields such as Price, Barcode and ManufacturerPartNumber.
                                var parseMan = new ParseManager(intWebUserId, currentRetailer.RetailerName)
                                {
                                    ParseDefinitions = currentRetailer.GetClonedActiveParseDefinitions()
                                };
                                
                                parseMan.Parse(webSourceCode);
                                pc = parseMan.GetParsedContent;
                                var ph = new ProductParseHelper();
                                ph.LoadData(pc._ParsedContentData);

                                // Manufacturers on the strict list get penalties below when the
                                // barcode, part number or title words do not line up.
                                if (strictStringCompareManufacturers.Contains(product.Manufacturer.ManufacturerID))
                                {
                                    isStrictStringCompare = true;
                                }

                                // A barcode decides strongly when both sides have one: equal adds
                                // 100 and different subtracts 100. When either side is missing,
                                // strict manufacturers lose 10 instead.
                                if (product.Barcode != string.Empty && ph.Barcode != string.Empty)
                                {
                                    if (product.Barcode.Equals(ph.Barcode))
                                    {
                                        iPriorityCount += 100;
                                    }
                                    else
                                    {
                                        iPriorityCount -= 100;
                                    }
                                }
                                else if (isStrictStringCompare)
                                {
                                    iPriorityCount -= 10; //this needs to be larger than the BPR and Rebate because it needs to take prescedent at checkin
                                }

                                // Part-number scoring only happens when the listing page yielded
                                // an MPN.
                                if (ph.ManufacturerPartNumber != String.Empty)
                                {
                                    // Alternate part numbers are compared case-insensitively,
                                    // either as written or with the listing's separators stripped.
                                    // When both manufacturer names are known and differ, the
                                    // search goes on to the next alternate; otherwise the first
                                    // hit adds 10 and the search ends.
                                    foreach (var  altPn in product.AlternateManufacturerPartNumbers)
                                    {
                                        if (altPn.ManufacturerPartNumber.ToLower().Equals(ph.ManufacturerPartNumber.ToLower())
                                            || altPn.ManufacturerPartNumber.ToLower().Equals(Regex.Replace(ph.ManufacturerPartNumber.ToLower(), "[\\.\\-/_]", string.Empty)))
                                        {
                                            if (product.Manufacturer != null && !string.IsNullOrWhiteSpace(ph.Manufacturer))
                                            {
                                                if (!product.Manufacturer.ManufacturerName.ToLower().Equals(ph.Manufacturer.ToLower()))
                                                {
                                                    continue;
                                                }

                                                iPriorityCount += 10;
                                                break;
                                            }

                                            iPriorityCount += 10;
                                            break;

                                        }
                                    }

                                    // The primary MPN adds 10 when it matches and either a
                                    // manufacturer is missing or the names agree. When it differs,
                                    // strict manufacturers lose 30, which cancels the usual
                                    // threshold on its own.
                                    if (product.ManufacturerPartNumber.ToLower().Equals(ph.ManufacturerPartNumber.ToLower())
                                        || product.ManufacturerPartNumber.ToLower().Equals(Regex.Replace(ph.ManufacturerPartNumber.ToLower(), "[\\.\\-/_]", string.Empty)))
                                    {
                                        if (product.Manufacturer != null && !string.IsNullOrWhiteSpace(ph.Manufacturer))
                                        {
                                            if (product.Manufacturer.ManufacturerName.ToLower().Equals(ph.Manufacturer.ToLower()))
                                            {
                                                iPriorityCount += 10;
                                            }
                                        }
                                        else
                                        {
                                            iPriorityCount += 10;
                                        }
                                    }
                                    else if (isStrictStringCompare && !product.ManufacturerPartNumber.ToLower().Equals(ph.ManufacturerPartNumber.ToLower()))
                                    {
                                        iPriorityCount -= 30;
                                    }
                                }

                                // The title comes from the bold span inside the main item-title
                                // heading, skipping at most one leading inner tag.
                                productTitle =
                                    Regex.Match(webSourceCode,
                                        "<h1 class=x-item-title__mainTitle>.+?<span class=\"ux-textspans ux-textspans--BOLD\">(<.+?>)?(?<result>[^><]+)",
                                        RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value; 

                                if (string.IsNullOrEmpty(productTitle))
                                {
                                    productTitle =
                                        SafeCast.GetValue(
                                            Regex.Match(webSourceCode,
                                                "<h1 class=x-item-title__mainTitle>.+?<span class=\"ux-textspans ux-textspans--BOLD\">(<.+?>)?(?<result>[^><]+)",
                                                RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                                            string.Empty);
                                }

                                // Emphasis tags become spaces and encoded ampersands are restored
                                // before the title is trimmed and compared.
                                productTitle = productTitle.Replace("<em>", " ").Replace("</em>", " ").Replace("&amp;", "&");
                                
                                // Compatibility tails are cut from the title, so "Blade Kit X100
                                // for Model 2020 saws" becomes "Blade Kit X100" and a vehicle or
                                // model list can't create false word matches.
                                if (Regex.IsMatch(productTitle, "^(?<result>.+?)\\sfor\\s.+?\\d+.+?$", RegexOptions.IgnoreCase))
                                {
                                    productTitle = Regex.Match(productTitle, "^(?<result>.+?)\\sfor\\s.+?\\d+.+?$", RegexOptions.IgnoreCase).Groups["result"].Value;
                                }

                                if (Regex.IsMatch(productTitle, "^(?<result>.+?)\\sfits\\s.+?\\d+.+?$", RegexOptions.IgnoreCase))
                                {
                                    productTitle = Regex.Match(productTitle, "^(?<result>.+?)\\sfits\\s.+?\\d+.+?$", RegexOptions.IgnoreCase).Groups["result"].Value;
                                }

                                // A title containing the MPN, raw or normalized, earns 10 when the
                                // full brand or just its first word appears. For example, a brand
                                // "Pioneer Electronics" can match on "Pioneer".
                                if (productMPN != string.Empty && !string.IsNullOrWhiteSpace(productBrand) && (productTitle.ToLower().Contains(productMPN.ToLower()) || productTitle.ToLower().Contains(normalizedProductMPN.ToLower())))
                                {
                                    if (Regex.IsMatch(productTitle, Regex.Escape(productBrand), RegexOptions.IgnoreCase))
                                    {
                                        iPriorityCount += 10;
                                    }
                                    else if (Regex.IsMatch(productTitle, Regex.Match(productBrand.Trim(), "^\\w+").Value, RegexOptions.IgnoreCase))
                                    {
                                        iPriorityCount += 10;
                                    }
                                }

                                // The page's embedded item-specifics data is scanned for Model or
                                // MPN values. The first exact, case-sensitive match with the raw
                                // or normalized MPN adds 10.
                                if (productMPN != string.Empty)
                                {
                                    foreach (Match item in Regex.Matches(webSourceCode, "\"(Model|MPN):\"}]}],\"values\":.+?\"text\":\"(?<result>.+?)\"}]"))
                                    {
                                        if (item.Groups["result"].Value == productMPN || item.Groups["result"].Value == normalizedProductMPN)
                                        {
                                            iPriorityCount += 10;
                                            break;
                                        }
                                    }
                                }

                                // Strict manufacturers need every space-separated word of the
                                // short description to match the decoded title as a
                                // case-insensitive regex; if any word is missing, 20 is
                                // subtracted.
                                if (isStrictStringCompare == true)
                                {
                                    string decodedTitle = HttpUtility.HtmlDecode(productTitle);
                                    if (!HttpUtility.HtmlDecode(product.ShortDescription).Split(' ').ToList().All(word => Regex.IsMatch(decodedTitle, Regex.Escape(word), RegexOptions.IgnoreCase)))
                                    {
                                        iPriorityCount -= 20;
                                    }
                                }
                                // With an average seller price of 100, prices below 40 or above
                                // 160 each lose 30. Averages of 5 or less skip this check
                                // entirely.
                                if (product.SellersStats.AverageSellerBasePrice > 5)//aggressive outlier lowering, 5 is considered an ignorable amount regardless
                                {
                                    if (ph.Price < product.SellersStats.AverageSellerBasePrice - (product.SellersStats.AverageSellerBasePrice * Convert.ToDecimal(0.6)))
                                    {
                                        iPriorityCount -= 30;//dampen prices that are too low
                                    }
                                    if (ph.Price > product.SellersStats.AverageSellerBasePrice + (product.SellersStats.AverageSellerBasePrice * Convert.ToDecimal(0.6))) // less agressive than the low outlier
                                    {
                                        iPriorityCount -= 30;//dampen prices that are too high
                                    }
                                }
                                // Each rule tests one parsed field chosen by GetFieldToCompare. A
                                // match adds the rule's rank, or subtracts it when
                                // noMatchConditionOnTrueEvaluation is set; a rule that does not
                                // match has no effect.
                                foreach (AutoMatchRegularExpression amRegex in amRegexList)
                                {
                                    //if the "negation" of "falses" or "trues" is true, it means the field does NOT contain the word.  These would be for situstions where we want to negate the verification of the content (such as for parts vs new)
                                    if (Regex.IsMatch(GetFieldToCompare(amRegex.ParseDefinitionFieldName, ref pc), amRegex.regularExpression, RegexOptions.IgnoreCase | RegexOptions.Singleline))
                                    {
                                        if (amRegex.noMatchConditionOnTrueEvaluation == false)
                                        {
                                            iPriorityCount += amRegex.appliedRankOnTrueEvaluation;
                                        }
                                        else
                                        {
                                            iPriorityCount -= amRegex.appliedRankOnTrueEvaluation;
                                        }
                                    }
                                }

                                // For these manufacturer ids, accessory-only titles lose 100,
                                // which keeps them below the threshold whatever else matched.
                                if (product.Manufacturer.ManufacturerID == 5381 || product.Manufacturer.ManufacturerID == 338 || product.Manufacturer.ManufacturerID == 1489)//Milwaukee
                                {
                                    if (Regex.IsMatch(productTitle, "(bit holder)|(belt hook)|(case only)", RegexOptions.IgnoreCase))
                                    {
                                        iPriorityCount -= 100;
                                    }
                                }

                                var ebaySellerID = string.Empty;
                                try
                                {
                                    // The seller name comes from the profile link after "Seller
                                    // information". The id is tried in three forms, the last being
                                    // the numeric item id from the add-to-cart link, and is then
                                    // mapped to an internal seller id through the cache. Any error
                                    // here leaves sellerID at 0.
                                    ebaySellerName = Regex.Match(webSourceCode, "Seller information.+?www\\.ebay\\.com/usr/(?<result>[^?&]+)").Groups["result"].Value;

                                    ebaySellerID = Regex.Match(webSourceCode, "Member id </b><b><span class=\"mbg\\-nw\">(?<result>.+?)</span></b>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();
                                    if (string.IsNullOrEmpty(ebaySellerID))
                                    {
                                        ebaySellerID = Regex.Match(webSourceCode, "<span class=\"mbg-nw\">(?<result>.+?)</span></a>", RegexOptions.IgnoreCase).Groups["result"].Value.ToString().Trim();
                                    }

                                    if (string.IsNullOrEmpty(ebaySellerID))
                                    {
                                        ebaySellerID = Regex.Match(webSourceCode, "cart\\.payments\\.ebay\\.com/sc/add\\?item=iid:(?<result>\\d+)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
                                    }

                                    if (ebaySellerID != string.Empty)
                                    {
                                        sellerID = IdentifyeBayMarketplaceSellerID(ebaySellerID, ebaySellerName, AMPRCache, CountryTypes.US);
                                    }
                                }
                                catch
                                {
                                    ebaySellerID = string.Empty;
                                }

                                // A seller whose ":id^" marker already appears in a Misc entry is
                                // skipped, so the same seller is not added twice from different
                                // listings.
                                if (_parsedContent.Misc.Any(x => x.Contains(string.Format(":{0}^", sellerID))))
                                {
                                    continue;
                                }

                                // Without an internal seller id nothing can be keyed. The throw is
                                // caught by the per-listing handler, which logs it and moves to
                                // the next item.
                                if (sellerID <= 0)
                                {
                                    log.LogErrorToCentralizedLogging(string.Format("unable to parse out eBay sellerID! eBaySellerName:{0}", ebaySellerName));
                                    throw new Exception("Seller could not be identified!");
                                }

                                var ProcessingTime = DateTime.Now.Subtract(totalTiming).TotalMilliseconds;

                                // A score of 10 is the lowest that records an offer, for example
                                // one MPN match with no penalties.
                                if (iPriorityCount >= 10)
                                {
                                    // The page is appended to responseToSave between start and end
                                    // markers, together with its URL and seller fields.
                                    responseToSave.Append($"^^^startpagedata^^^^url:{productURL}^^ebaysellerid:{ebaySellerID}^^ebaysellerName:{ebaySellerName}^{webSourceCode}^^^endpagedata^^^");

                                    // The content store returns an id that is recorded below under
                                    // CONTENTSTOREID; when saving is off, 0 is recorded.
                                    if (saveContentToAlexandria)
                                    {
                                        contentSavedID = _alexandriaHelper.SaveDataToAlexandriaDataStore(webSourceCode, sellerID, plpID, -1, DateTime.Now, externalIPAddress, processID, out AlexandriaIssue, out parseDataSaveProcessID);
                                    }

                                    AMPrice = ph.Price;
                                    basketPrice = ph.BasketPrice;
                                    // Stock text is the parsed shipping estimate, and falls back
                                    // to "In Stock" only when the page reported a positive
                                    // quantity.
                                    AMStock = ph.RetailerShippingEstimate;
                                    if (AMStock == string.Empty && ph.StockQuantity > 0)
                                    {
                                        AMStock = "In Stock";
                                    }

                                    AMShipping = ph.ShippingCost;
                                    // Shipping is set to 0 when the price exceeds the
                                    // free-shipping threshold; a threshold of 50 with a price of
                                    // 60 gives 0.
                                    if (ph.FreeShippingPriceThreshold < AMPrice)
                                    {
                                        AMShipping = 0;
                                    }

                                    refurb = ph.ProductConditionType.ToString();
                                    shipLoc = Regex.Match(webSourceCode, "<span>Item location:</span>(?<result>.+?)</div>", RegexOptions.IgnoreCase).Groups["result"].Value;
                                    AMRebate = ph.Rebate1;

                                    // Offer fields are keyed by internal seller id, either as
                                    // "sellerID^value" strings or as separate id and value
                                    // arguments, so each value can be traced back to its seller.
                                    _parsedContent.AddParsedContent(sellerID + "^" + AMPrice, Types.ParseDefinitionFieldTypes.AMPRICE);
                                    

                                    if (basketPrice > 0)
                                    {
                                        _parsedContent.AddParsedContent(sellerID + "^" + basketPrice, Types.ParseDefinitionFieldTypes.BASKETPRICE);
                                    }

                                    _parsedContent.AddParsedContent(sellerID + "^" + AMStock, Types.ParseDefinitionFieldTypes.AMSTOCK);
                                    _parsedContent.AddParsedContent(sellerID.ToString(), AMShipping, Types.ParseDefinitionFieldTypes.SHIPPINGCOST);
                                    _parsedContent.AddParsedContent(sellerID + "^" + refurb, Types.ParseDefinitionFieldTypes.PRODUCTCONDITION);
                                    _parsedContent.AddParsedContent(sellerID.ToString(), shipLoc, Types.ParseDefinitionFieldTypes.SHIPFROMLOCATION);

                                    if (!AlexandriaIssue)
                                    {
                                        _parsedContent.AddParsedContent(sellerID.ToString(), contentSavedID.ToString(), "CONTENTSTOREID");
                                    }
                                    _parsedContent.AddParsedContent(sellerID.ToString(), productURL, Types.ParseDefinitionFieldTypes.UPDATEDPRODUCTURL);

                                    if (AMRebate > 0)
                                    {
                                        _parsedContent.AddParsedContent(sellerID + "^" + AMRebate, Types.ParseDefinitionFieldTypes.AMREBATE1);
                                    }

                                    HandleAddMarketplaceParsedContent(ref _parsedContent, AMPrice, basketPrice, AMStock, AMShipping, refurb, shipLoc, AMRebate, -1, -1, ebaySellerID, ebaySellerName, sellerID.ToString(), string.Empty, string.Empty);

                                }
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        // Per-listing failures are only logged to file, with the plpID and
                        // whatever seller name was reached.
                        LogController.LogFileLog(String.Format("Error while parsing data for plpID:{0} seller name:{1}", plpID, ebaySellerName), ex.ToString(), MessageType.Error);
                    }
                }
            }
            catch (Exception ex)
            {
                errorDescription = ex.Message + " " + ex.StackTrace;
            }
        }

        /// <summary>
        /// Reads one comparison page that already lists every merchant's offer, so no per-offer
        /// page is fetched and no match score is computed. Results go into _parsedContent through
        /// HandleAddMarketplaceParsedContent, and errorDescription is set only when the page as a
        /// whole is rejected.
        /// </summary>
        public void ParsePriceGrabberSellers(string webData, out string errorDescription, ConcurrentDictionary<string, Types.MarketPlaceSeller> MPRCache, int plpID)
        {
            errorDescription = string.Empty;
            var webSourceCode = string.Empty;
            var requestURL = string.Empty;
            var responseURL = string.Empty;
            var priceGrabberProductID = string.Empty;
            var misc = new ArrayList();
            try
            {
                // Pages of 50 characters or fewer are treated as a failed download rather than as
                // zero offers.
                if (webData.Length <= 50)
                {
                    throw new Exception($"Looks like data is bad for PriceGrabber page. Data Length = {webData.Length} ");
                }

                var strBlockContent = string.Empty;
                var AMPrice = 0m;
                var BasketPrice = 0m;
                var sellerID = 0;
                var AMStock = string.Empty;
                var AMShipping = -1m;
                var productURL = string.Empty;
                var productTitle = string.Empty;
                var merchantName = string.Empty;
                var refurb = "New";
                var shipLoc = string.Empty;
                var AMRebate = 0m;
                var AMRebate2 = 0m;
                var AMBackOrder = string.Empty;
                var AMOnSale = string.Empty;
                var strMisc = string.Empty;
                var offerBlocks = new ArrayList();
                // Each schema.org Offer list item becomes one offer block; if there are none,
                // nothing is recorded and no error is raised.
                foreach (Match m in Regex.Matches(webData,
                                                  "<li itemprop=\"offers\" itemscope=\"\" itemtype=\"http://schema.org/Offer\">.+?</li>",
                                                  RegexOptions.IgnoreCase | RegexOptions.Singleline))
                {
                    offerBlocks.Add(m.Value);
                }
                var productResuts = offerBlocks;

                if (productResuts.Count > 0)
                {
                    for (var cnt = 0; cnt < productResuts.Count; cnt++)
                    {
                        // Each offer has its own try block, so one bad offer is logged and the
                        // rest still load.
                        try
                        {
                            AMPrice = 0;
                            BasketPrice = 0;
                            sellerID = 0;
                            AMStock = string.Empty;
                            AMShipping = -1;
                            productURL = string.Empty;
                            productTitle = string.Empty;
                            merchantName = string.Empty;
                            refurb = "";
                            shipLoc = string.Empty;
                            AMRebate = 0;
                            AMRebate2 = 0;
                            AMBackOrder = "";
                            AMOnSale = "";
                            strBlockContent = productResuts[cnt].ToString().Trim();

                            var merchantUrl = string.Empty;
                            try
                            {
                                // Both the merchant URL and the name are taken from the first alt
                                // attribute in the block and HTML-decoded.
                                merchantUrl = Regex.Match(strBlockContent, "alt=\"(?<m>[^\"]+)", RegexOptions.IgnoreCase).Groups["m"].ToString().Trim();
                                merchantName = Regex.Match(strBlockContent, "alt=\"(?<m>[^\"]+)", RegexOptions.IgnoreCase).Groups["m"].ToString().Trim();
                                merchantUrl = HttpUtility.HtmlDecode(merchantUrl);
                                merchantName = HttpUtility.HtmlDecode(merchantName);

                                // Offers from these two named merchants are skipped entirely.
                                if (merchantName == "Amazon Marketplace" || merchantName == "Walmart.com")
                                {
                                    continue;
                                }
                                // Alt text that looks like markup, a rating or a seal image is
                                // discarded, and the name is then read from the underlined link
                                // text, which is limited to letters, digits, dashes, underscores,
                                // dots and spaces.
                                if (Regex.IsMatch(merchantName, "(</|user rating|verisign)", RegexOptions.IgnoreCase))
                                {
                                    merchantName = string.Empty;
                                }
                                if (merchantName == string.Empty)
                                {
                                    merchantName = Regex.Match(strBlockContent, "class=\"f12 underline\"\\s*target=\"_blank\" onclick=\"\">\\s*\n\\s*(?<result>[0-9a-z\\-_\\.\\s]+?)</a>", RegexOptions.IgnoreCase).Groups["result"].ToString().Trim();
                                }

                                // Both values are needed to resolve the merchant; otherwise
                                // sellerID stays 0 and the throw below skips this offer.
                                if (merchantUrl != string.Empty && merchantName != string.Empty)
                                {
                                    sellerID = IdentifyPGSellerID(merchantUrl, merchantName, MPRCache);
                                }
                            }
                            catch
                            {
                                merchantUrl = string.Empty;
                            }

                            if (sellerID <= 0)
                            {
                                throw new Exception("Seller could not be identified!");
                            }

                            // An unparsable price is stored as -1, and the offer is still
                            // recorded.
                            if (!decimal.TryParse(Regex.Match(strBlockContent, "<span itemprop=\"price\">(?<m>[^<]+)", RegexOptions.IgnoreCase).Groups["m"].Value, out AMPrice))
                            {
                                AMPrice = -1;
                            }

                            // Stock is binary: "In stock" only when the schema.org InStock
                            // availability link is present, otherwise "Out of stock".
                            AMStock = Regex.IsMatch(strBlockContent, "<link itemprop=\"availability\" href=\"http://schema\\.org/InStock\" />", RegexOptions.IgnoreCase | RegexOptions.Singleline) ? "In stock" : "Out of stock";

                            // AMShipping was reset to -1 for this offer, so a "+ $x shipping"
                            // amount is parsed. Failing that, "free shipping" gives 0; otherwise
                            // -1 marks shipping as unknown.
                            if (AMShipping < 0)
                            {
                                if (!decimal.TryParse(Regex.Match(strBlockContent, "<br>\\+ \\$(?<result>.+?) shipping", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out AMShipping))
                                {
                                    AMShipping = -1;
                                }

                                if (AMShipping < 0 && Regex.IsMatch(strBlockContent, "free\\s*shipping", RegexOptions.IgnoreCase))
                                {
                                    AMShipping = 0;
                                }
                            }

                            // Every offer from this page is recorded as New.
                            refurb = "New";

                            // Merchant URL and name go into the seller-id and seller-name
                            // positions that the eBay path fills with the eBay seller id and name,
                            // and the looked-up internal id keys the entries.
                            HandleAddMarketplaceParsedContent(ref _parsedContent, AMPrice, BasketPrice, AMStock, AMShipping, refurb, shipLoc, AMRebate, AMRebate2, -1, merchantUrl, merchantName, sellerID.ToString(), string.Empty, string.Empty);
                        }
                        catch (Exception ex)
                        {
                            LogController.LogFileLog(string.Format("Error while parsing data for plpID:{0} seller name:{1}", plpID, merchantName), ex.ToString(), MessageType.Error);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                errorDescription = ex.Message + " " + ex.StackTrace;
            }
        }
    }
}
