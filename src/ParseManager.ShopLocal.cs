/*
 * Turns one fetched retailer page into per-store stock entries for a product, choosing the
 * extraction by seller ID. Most branches cut repeated store blocks out of webData with regular
 * expressions and read an ID and a stock text from each. Some first fetch further pages per store
 * through _webHelper or WebAccess, and one geocodes an address to find a store key. Every branch
 * feeds the same merge step keyed on StoreID: a repeated ID overwrites its earlier entry, and a
 * new one is appended with the next rank. The list is then converted with
 * ConvertSellerLocationWS_Local into parsedData.LocalProductInfo.
 */
using AngleSharp.Dom;
using WeldeMex.InternetDataAccess;
using WeldeMex.WelleRix.Types;
using WeldeMex.PriteRel.ErrorManager;
using WeldeMex.PriteRel.Lib;
using WeldeMex.PriteRel.PSWS;
using WeldeMex.PriteRel.Types;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Web;
using SellerLocation = WeldeMex.PriteRel.Types.SellerLocation;

namespace WeldeMex.WelleRix
{
    public partial class ParseManager
    {
        /// <summary>
        /// Returns the same parsedData object it was given. Every branch except 4414877 replaces
        /// its LocalProductInfo, and the -187 and default branches may also set
        /// IsProductDiscontinued. errorDescription is set to empty at the start and never changed.
        /// sellerDetails supplies the seller ID and, for -187 and default, UseAlternativeStoreID.
        /// The method reads the _webHelper, _url and _cookieManager fields, and some branches pass
        /// _url or _cookieManager by ref, so those calls can change the field values seen by later
        /// requests.
        /// </summary>
        public ShopLocalParsedData ParseShopLocal(String webData, SellerLocalStockDetails sellerDetails, ShopLocalParsedData parsedData, out String errorDescription)
        {
            // Read once; it picks the branch and is the key for most _webHelper expression lookups
            // and requests inside it, although a few requests pass a different seller value.
            int sellerID = sellerDetails.SellerID;
            DataTable databaseLocalStockLocationRegexContainer = new DataTable();
            errorDescription = String.Empty;
            String invalidUPCDescription = String.Empty;
            // Per-store flag. It is reset before each search of the working list and set when an
            // entry with the same ID was overwritten, which then skips the append.
            Boolean found = false;
            // The store fields below are shared by all branches and live for the whole call, not
            // for one loop iteration. A branch that never assigns a field writes String.Empty for
            // it into every entry. A branch that assigns a field without resetting it at the top
            // of its loop carries the previous store's value forward until that field is assigned
            // again.
            String storeID = String.Empty;
            String storeName = String.Empty;
            String inStock = String.Empty;
            String storeCounty = String.Empty;
            String storeAddress1 = String.Empty;
            String storeAddress2 = String.Empty;
            String storeCity = String.Empty;
            String storeState = String.Empty;
            String storePostalCode = String.Empty;
            String storePhone1 = String.Empty;
            String storeFaxNumber = String.Empty;
            String storePhone2 = String.Empty;
            String storeHoursMonday = String.Empty;
            String storeHoursTuesday = String.Empty;
            String storeHoursWednesday = String.Empty;
            String storeHoursThursday = String.Empty;
            String storeHoursFriday = String.Empty;
            String storeHoursSaturday = String.Empty;
            String storeHoursSunday = String.Empty;
            // -1 means no delivery-day range. Only the 862411 branch copies these two values into
            // its entries, and nothing in this method changes them.
            int numberOfDaysMin = -1;
            int numberOfDaysMax = -1;
            // Holds the trimmed store block in the default branch; the -187 branch uses its own
            // local output2 for the same purpose.
            String output = String.Empty;
            // Rank for the next appended store. It is recomputed from the list size just before
            // each append, so it never reflects a removed entry.
            int newRank = 0;
            // Working list that every branch merges into. It is created empty on each call, so an
            // existing entry can only come from an earlier store in this same call. A later block
            // with the same StoreID overwrites that entry and keeps the earlier rank.
            List<SellerLocation> databaseLocalStockLocationContainer = new List<SellerLocation>();
            // Coordinates stay 0 in every branch; a few branches copy them into the entries they
            // update or create.
            decimal storeGeoPointX = 0;
            decimal storeGeoPointY = 0;

            // Each case handles one seller's page layout and ends by writing LocalProductInfo,
            // except 4414877. 1518557 and 4381826 share one body. Any other ID goes to default,
            // which depends only on the seller's configured expressions in _webHelper.
            switch (sellerID)
            {
                case 272:
                    // discard receives the ref output of GetWebData and is never read. zip stays
                    // empty and is passed in the argument position where other branches pass _url.
                    String discard = String.Empty;
                    String url = String.Empty;
                    String zip = String.Empty;
                    // Two-stage match: first the whole self-submitting storeID select element,
                    // then each option inside it whose value is exactly three digits. If the
                    // select is missing, the inner search runs on an empty string and the loop
                    // does nothing, so the store list stays empty.
                    foreach (Match storeURLMatch in Regex.Matches(Regex.Match(webData, "(?<result><select name=\"storeID\" onchange=\"this.form.submit\\(\\);\">.+?</select>)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim(), "<option value=\"(?<storeID>[0-9]{3})\">.+?</option>", RegexOptions.IgnoreCase))
                    {
                        // The option with value 029 is skipped. Every other option costs one POST
                        // request, so a select with twelve options means eleven requests.
                        if (!storeURLMatch.Groups["storeID"].ToString().Trim().Equals("029"))
                        {
                            // The POST target is read from the URLout:…~^~ marker text inside
                            // webData, not from the select. It is the same value on every pass,
                            // but it is re-read for each option.
                            url = Regex.Match(webData, "URLout:(?<result>.+?)~\\^~", RegexOptions.IgnoreCase).Groups["result"].Value.ToString().Trim();
                            // The body is a single form field; for example, option 105 gives
                            // storeID=105.
                            String dataParams = string.Format("storeID={0}", storeURLMatch.Groups["storeID"].Value.ToString().Trim());
                            // Each response is the page for the posted option, so the stock text
                            // parsed below always belongs to that store.
                            String tmpWebData = _webHelper.GetWebData(url, dataParams, sellerID, ref discard, "POST", zip, ParsePageTypes.LocalStock);

                            // The three-digit option value is the store ID. No name or address is
                            // parsed in this branch, so those fields stay empty for every store.
                            storeID = storeURLMatch.Groups["storeID"].Value.ToString().Trim();
                            storeName = string.Empty;
                            // Stock text is the first value of the seller's InStock expression,
                            // run over this store's response rather than the original page.
                            inStock = _webHelper.EvaluateSellerLocalStockRegExGetFirstValue(sellerID, LocalStockRegExTypes.InStock, tmpWebData);
                            // An empty inventory paragraph is replaced with Out of Stock. Any
                            // other text is kept exactly as returned, so the wording of the status
                            // comes from the site.
                            if (inStock.Equals("<p class=\"inventory\"></p>"))
                            {
                                inStock = "Out of Stock";
                            }
                            found = false;
                            // Merge step used by every branch. It searches the list for an exact,
                            // case-sensitive StoreID match; on a hit it overwrites the descriptive
                            // fields with this store's values and stops at the first match.
                            if (databaseLocalStockLocationContainer != null && databaseLocalStockLocationContainer.Count >= 1)
                            {
                                foreach (SellerLocation item in databaseLocalStockLocationContainer)
                                {
                                    if (item.StoreID == storeID)
                                    {
                                        found = true;
                                        item.StoreName = storeName;
                                        item.StoreAddress1 = storeAddress1;
                                        item.StoreAddress2 = string.Empty;
                                        item.StoreCity = storeCity;
                                        item.StoreState = storeState;
                                        item.StoreZip = storePostalCode.ToString();
                                        item.StoreStockDescription = inStock.ToString();
                                        break;
                                    }
                                }
                            }
                            // No entry has this ID yet, so a new one is appended to the end of the
                            // list.
                            if (!found)
                            {
                                SellerLocation temp = new SellerLocation();

                                try
                                {
                                    // Rank is one more than the current size; for example, with
                                    // three entries the new store gets rank 4. Ranks therefore
                                    // follow the order in which IDs first appear while parsing.
                                    newRank = databaseLocalStockLocationContainer.Count + 1;
                                }
                                catch
                                {
                                    newRank = 1;
                                }

                                temp.StoreID = storeID;
                                temp.StoreName = storeName;
                                temp.StoreAddress1 = storeAddress1;
                                temp.StoreAddress2 = string.Empty;
                                temp.StoreCity = storeCity;
                                temp.StoreState = storeState;
                                temp.StoreZip = storePostalCode.ToString();
                                temp.StoreStockDescription = inStock.ToString();
                                temp.StoreRank = newRank;
                                databaseLocalStockLocationContainer.Add(temp);
                            }
                        }
                    }
                    // Every entry is converted to the service type with
                    // ConvertSellerLocationWS_Local, and the resulting array replaces whatever
                    // LocalProductInfo held before.
                    parsedData.LocalProductInfo = databaseLocalStockLocationContainer.ConvertAll<WeldeMex.PriteRel.PSWS.SellerLocation>(ConvertSellerLocationWS_Local).ToArray();
                    break;
                // Two modes. On a product-unavailable page every store gets the same message;
                // otherwise store blocks come from the seller's GroupBlock expression.
                case -187:
                    // The banner check is an exact, case-sensitive substring test on the raw page,
                    // so a banner in different casing falls through to the block-based path.
                    if (webData.Contains("ITEM IS NO LONGER AVAILABLE"))
                    {
                        // Collects every "id":"<digits>", pair anywhere in the page, and each pair
                        // becomes a store ID. Singleline has no effect here because the pattern
                        // contains no dot.
                        MatchCollection storeIDMatch = Regex.Matches(webData, "\"id\":\"(?<match>\\d+)\",", RegexOptions.IgnoreCase | RegexOptions.Singleline);

                        // Set once before the loop so that every store found on this path gets the
                        // same unavailable message.
                        inStock = "This item is no longer available";

                        foreach (Match item in storeIDMatch)
                        {
                            // Only the ID changes per store. Name, address and postal code are
                            // taken from the shared fields, which nothing on this path assigns, so
                            // they are empty.
                            storeID = item.Groups["match"].Value;
                            found = false;
                            // A repeated id in the page overwrites its earlier entry with the same
                            // message, so duplicates collapse into one entry that keeps the first
                            // rank.
                            if (databaseLocalStockLocationContainer != null && databaseLocalStockLocationContainer.Count >= 1)
                            {
                                foreach (SellerLocation item2 in databaseLocalStockLocationContainer)
                                {
                                    if (item2.StoreID == storeID)
                                    {
                                        found = true;
                                        item2.StoreName = storeName;
                                        item2.StoreAddress1 = storeAddress1;
                                        item2.StoreAddress2 = string.Empty;
                                        item2.StoreCity = storeCity;
                                        item2.StoreState = storeState;
                                        item2.StoreZip = storePostalCode.ToString();
                                        item2.StoreStockDescription = inStock.ToString();
                                        break;
                                    }
                                }
                            }
                            if (!found)
                            {
                                SellerLocation temp = new SellerLocation();

                                try
                                {
                                    // Rank is the list size plus one, so the first unseen id is
                                    // ranked 1, the second 2, and so on.
                                    newRank = databaseLocalStockLocationContainer.Count + 1;
                                }
                                catch
                                {
                                    newRank = 1;
                                }

                                temp.StoreID = storeID;
                                temp.StoreName = storeName;
                                temp.StoreAddress1 = storeAddress1;
                                temp.StoreAddress2 = string.Empty;
                                temp.StoreCity = storeCity;
                                temp.StoreState = storeState;
                                temp.StoreZip = storePostalCode.ToString();
                                temp.StoreStockDescription = inStock.ToString();
                                temp.StoreRank = newRank;
                                databaseLocalStockLocationContainer.Add(temp);
                            }

                        }
                    }
                    else
                    {
                        // Each string returned is one store block cut by the seller's configured
                        // GroupBlock expression. An empty list means the page had no store blocks
                        // and triggers the discontinued check below.
                        List<string> officeDepotOneClickPickupURl = _webHelper.EvaluateSellerLocalStockRegEx(sellerID, LocalStockRegExTypes.GroupBlock, webData);
                        foreach (string item in officeDepotOneClickPickupURl)
                        {
                            // ID and stock are reset per block, but the address, postal code, name
                            // and city fields are not. They keep their last assigned value unless
                            // this block's ID mode assigns them again.
                            storeID = string.Empty;
                            inStock = string.Empty;
                            string output2 = string.Empty;
                            output2 = item.ToString().Trim();
                            // UseAlternativeStoreID selects the ID source. 1 builds it from
                            // address and postal code, 2 builds it from name and city, and any
                            // other value reads the seller's StoreID expression from the trimmed
                            // block.
                            if (sellerDetails.UseAlternativeStoreID == 1)
                            {
                                storeAddress1 = _webHelper.EvaluateSellerLocalStockRegExGetFirstValue(sellerID, LocalStockRegExTypes.AlterativeStoreAddress, item);
                                storePostalCode = _webHelper.EvaluateSellerLocalStockRegExGetFirstValue(sellerID, LocalStockRegExTypes.AlterativeStorePostalCode, item);
                                // Both parts must be non-blank. If either is missing, the ID stays
                                // empty, and every such block merges into one entry with an empty
                                // ID.
                                if (!String.IsNullOrWhiteSpace(storeAddress1) && !String.IsNullOrWhiteSpace(storePostalCode))
                                {
                                    storeID = StringHelper.NormalizeStoreID(storeAddress1, storePostalCode);
                                }
                            }
                            else if (sellerDetails.UseAlternativeStoreID == 2)
                            {
                                // Mode 2 reads the store name and city from the raw, untrimmed
                                // block, and those values are also stored on the entry.
                                storeName = _webHelper.EvaluateSellerLocalStockRegExGetFirstValue(sellerID, LocalStockRegExTypes.AlterativeStoreName, item);
                                storeCity = _webHelper.EvaluateSellerLocalStockRegExGetFirstValue(sellerID, LocalStockRegExTypes.AlterativeStoreCity, item);
                                if (!String.IsNullOrWhiteSpace(storeName) && !String.IsNullOrWhiteSpace(storeCity))
                                {
                                    // StringHelper.NormalizeStoreID combines name and city into
                                    // one key, so the same store gets the same key whenever both
                                    // values match exactly.
                                    storeID = StringHelper.NormalizeStoreID(storeName, storeCity);
                                }
                            }
                            else
                            {
                                //Use Default Store ID
                                storeID = _webHelper.EvaluateSellerLocalStockRegExGetFirstValue(sellerID, LocalStockRegExTypes.StoreID, output2);
                            }
                            // Stock text is read from the trimmed block whichever ID mode was
                            // used.
                            inStock = _webHelper.EvaluateSellerLocalStockRegExGetFirstValue(sellerID, LocalStockRegExTypes.InStock, output2);
                            found = false;
                            // A block whose ID was already added overwrites that entry, so the
                            // last block for a store decides its stock text and address fields.
                            if (databaseLocalStockLocationContainer != null && databaseLocalStockLocationContainer.Count >= 1)
                            {
                                foreach (SellerLocation item2 in databaseLocalStockLocationContainer)
                                {
                                    if (item2.StoreID == storeID)
                                    {
                                        found = true;
                                        item2.StoreName = storeName;
                                        item2.StoreAddress1 = storeAddress1;
                                        item2.StoreAddress2 = string.Empty;
                                        item2.StoreCity = storeCity;
                                        item2.StoreState = storeState;
                                        item2.StoreZip = storePostalCode.ToString();
                                        item2.StoreStockDescription = inStock;
                                        break;
                                    }
                                }
                            }

                            if (!found)
                            {
                                SellerLocation temp = new SellerLocation();

                                try
                                {
                                    // Rank comes from the list size at append time; for example,
                                    // the fourth distinct store is ranked 4.
                                    newRank = databaseLocalStockLocationContainer.Count + 1;
                                }
                                catch
                                {
                                    newRank = 1;
                                }

                                temp.StoreID = storeID;
                                temp.StoreName = storeName;
                                temp.StoreAddress1 = storeAddress1;
                                temp.StoreAddress2 = string.Empty;
                                temp.StoreCity = storeCity;
                                temp.StoreState = storeState;
                                temp.StoreZip = storePostalCode.ToString();
                                temp.StoreStockDescription = inStock;
                                temp.StoreRank = newRank;
                                databaseLocalStockLocationContainer.Add(temp);
                            }
                        }
                        // The seller's Discontinued expression runs over the whole page only when
                        // no block was found at all. Any non-empty result marks the product as
                        // discontinued, and the store list then stays empty.
                        if (officeDepotOneClickPickupURl.Count == 0)
                        {
                            if (!string.IsNullOrEmpty(_webHelper.EvaluateSellerLocalStockRegExGetFirstValue(sellerID, LocalStockRegExTypes.Discontinued, webData)))
                            {
                                parsedData.IsProductDiscontinued = true;
                            }
                        }
                    }
                    // Shared by both modes, so the unavailable path also replaces
                    // LocalProductInfo.
                    parsedData.LocalProductInfo = databaseLocalStockLocationContainer.ConvertAll<WeldeMex.PriteRel.PSWS.SellerLocation>(ConvertSellerLocationWS_Local).ToArray();
                    break;
                // Several page layouts are handled. The first layout that yields any store block
                // is used for every store, and the later layouts are not tried.
                case -7027:
                    // First layout: each single-store list entry, up to its make_my_store div.
                    MatchCollection storeMatch = Regex.Matches(webData, "(?<result><div class=\"bopis_stores_list bopis_store single.+?<div class=\"make_my_store\">)", RegexOptions.IgnoreCase | RegexOptions.Singleline);

                    // Second layout, tried only when the first found nothing: the current-store or
                    // other-store container, up to its quantity-and-stock column.
                    if (storeMatch.Count == 0)
                    {
                        storeMatch = Regex.Matches(webData, "(?<result>(<div id=\"currentstore\">|<div class=\"bopis_otherstoreCntr bopis_store\">).+?<div class=\"bopis_sd_col_qtystock)", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                    }

                    // Third layout: other-store containers ending at the clearing div followed by
                    // closing form and div markup.
                    if (storeMatch.Count == 0)
                    {
                        storeMatch = Regex.Matches(webData, "(?<result><div class=\"bopis_otherstoreCntr bopis_store\">.+?<div class=\"clr\"></div>\\s*?</div>\\s*?</form>\\s*?</div>)", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                    }

                    // Last layout is JSON: an object starting with "unit": up to the first
                    // "storeId":<digits>}. Without Singleline, an object that spans a line break
                    // is not matched.
                    if (storeMatch.Count == 0)
                    {
                        storeMatch = Regex.Matches(webData, "(?<result>\\{\"unit\":.+?\"storeId\":\\d+?\\})", RegexOptions.IgnoreCase);
                    }

                    foreach (Match singleItem in storeMatch)
                    {
                        // Each block resets ID, phones, hours and stock. Name, address, city,
                        // state and postal code are never assigned in this branch, so they stay
                        // empty on every entry.
                        storeID = string.Empty;
                        storePhone1 = string.Empty;
                        storePhone2 = string.Empty;
                        storeFaxNumber = string.Empty;
                        storeHoursMonday = string.Empty;
                        storeHoursTuesday = string.Empty;
                        storeHoursWednesday = string.Empty;
                        storeHoursThursday = string.Empty;
                        storeHoursFriday = string.Empty;
                        storeHoursSaturday = string.Empty;
                        storeHoursSunday = string.Empty;
                        inStock = string.Empty;

                        String word = string.Empty;
                        // The trimmed block is the only text that the lookups below search.
                        word = singleItem.Groups["result"].ToString().Trim();

                        // ID fallbacks run in order and stop at the first non-empty result. They
                        // try the number after '#' in a store_number span followed by <br />, the
                        // same after &nbsp;#, a hidden str_ input's value, the text between
                        // |aStore.recordId- and |, and finally the digits of a JSON storeId.
                        try
                        {
                            storeID = Regex.Match(word, "<span class=\"store_number\">.+?\\s*\\#(?<result>\\d+?)</span><br />", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();
                        }
                        catch
                        {
                            storeID = string.Empty;
                        }

                        if (string.IsNullOrEmpty(storeID))
                        {
                            storeID = Regex.Match(word, "<span class=\"store_number\">.+?&nbsp;#(?<result>\\d+?)</span>", RegexOptions.IgnoreCase).Groups["result"].Value.ToString().Trim();
                        }

                        if (string.IsNullOrEmpty(storeID))
                        {
                            storeID = Regex.Match(word, "<input type=\"hidden\" id=\"str_\\d+?\" name=\"str_\\d+?\" value=\"(?<result>.+?)\">", RegexOptions.IgnoreCase).Groups["result"].Value.ToString().Trim();
                        }

                        if (string.IsNullOrEmpty(storeID))
                        {
                            storeID = Regex.Match(word, "\\|aStore.recordId-(?<result>.+?)\\|", RegexOptions.IgnoreCase).Groups["result"].Value.ToString().Trim();
                        }

                        if (string.IsNullOrEmpty(storeID))
                        {
                            storeID = Regex.Match(word, "\"storeId\":(?<result>\\d+?)\\}", RegexOptions.IgnoreCase).Groups["result"].Value.ToString().Trim();
                        }

                        // Stock comes first from the seller's InStock expression over the block.
                        inStock = _webHelper.EvaluateSellerLocalStockRegExGetFirstValue(sellerID, LocalStockRegExTypes.InStock, word);

                        // When that finds nothing, the JSON fulfillable flag decides. false gives
                        // the not-sold message, true gives Ship to store, and a block with neither
                        // keeps an empty stock text.
                        if (string.IsNullOrEmpty(inStock) && Regex.IsMatch(word, "fulfillable\":false", RegexOptions.IgnoreCase))
                        {
                            inStock = "Item is not sold at your local store. Please choose an alternate pickup store.";
                        }

                        if (string.IsNullOrEmpty(inStock) && Regex.IsMatch(word, "fulfillable\":true", RegexOptions.IgnoreCase))
                        {
                            inStock = "Ship to store";
                        }

                        found = false;
                        // This layout's merge also copies the seven day-hours fields and the first
                        // phone. All of them are empty here because this branch only resets them.
                        if (databaseLocalStockLocationContainer != null && databaseLocalStockLocationContainer.Count >= 1)
                        {
                            foreach (SellerLocation item2 in databaseLocalStockLocationContainer)
                            {
                                if (item2.StoreID == storeID)
                                {
                                    found = true;
                                    item2.StoreName = storeName;
                                    item2.StoreAddress1 = storeAddress1;
                                    item2.StoreCity = storeCity;
                                    item2.StoreState = storeState;
                                    item2.StoreZip = storePostalCode.ToString();
                                    item2.StoreStockDescription = inStock;
                                    item2.StoreHoursMonday = storeHoursMonday;
                                    item2.StoreHoursTuesday = storeHoursTuesday;
                                    item2.StoreHoursWednesday = storeHoursWednesday;
                                    item2.StoreHoursThursday = storeHoursThursday;
                                    item2.StoreHoursFriday = storeHoursFriday;
                                    item2.StoreHoursSaturday = storeHoursSaturday;
                                    item2.StoreHoursSunday = storeHoursSunday;
                                    item2.StorePhone1 = storePhone1;
                                    break;
                                }
                            }
                        }
                        if (!found)
                        {
                            SellerLocation temp = new SellerLocation();

                            try
                            {
                                // The store is appended with the next rank. When no fallback found
                                // an ID, the entry gets an empty ID.
                                newRank = databaseLocalStockLocationContainer.Count + 1;
                            }
                            catch
                            {
                                newRank = 1;
                            }

                            temp.StoreID = storeID;
                            temp.StoreRank = newRank;
                            temp.StoreName = storeName;
                            temp.StoreAddress1 = storeAddress1;
                            temp.StoreCity = storeCity;
                            temp.StoreState = storeState;
                            temp.StoreZip = storePostalCode.ToString();
                            temp.StoreStockDescription = inStock;
                            temp.StoreHoursMonday = storeHoursMonday;
                            temp.StoreHoursTuesday = storeHoursTuesday;
                            temp.StoreHoursWednesday = storeHoursWednesday;
                            temp.StoreHoursThursday = storeHoursThursday;
                            temp.StoreHoursFriday = storeHoursFriday;
                            temp.StoreHoursSaturday = storeHoursSaturday;
                            temp.StoreHoursSunday = storeHoursSunday;
                            temp.StorePhone1 = storePhone1;
                            databaseLocalStockLocationContainer.Add(temp);
                        }
                    }
                    parsedData.LocalProductInfo = databaseLocalStockLocationContainer.ConvertAll<WeldeMex.PriteRel.PSWS.SellerLocation>(ConvertSellerLocationWS_Local).ToArray();
                    break;
                // Store rows begin with an optional <tr> and a 25%-wide cell. Each row links to a
                // store information page, and that page holds the address used to build the ID.
                case 30627:  //Northern Tools
                    String tempWebData = String.Empty;
                    MatchCollection northerToolsMatch = Regex.Matches(webData, "(?<result>(<tr  class=\"[a-zA-Z]+?\">|<tr >)?\\s*<td width=\"25%\">.+?</tr>)", RegexOptions.IgnoreCase | RegexOptions.Singleline);

                    foreach (Match storeDetails in northerToolsMatch)
                    {
                        // ID and stock are reset per row. The name, address and postal-code fields
                        // written into entries are never assigned here and stay empty.
                        storeID = string.Empty;
                        inStock = string.Empty;
                        string searchVariable = string.Empty;
                        searchVariable = storeDetails.Groups["result"].ToString().Trim();
                        // The information link is taken only when it points under the stores path,
                        // ends in .htm and is labelled Store Info; otherwise the URL is empty.
                        String storeInformationURL = Regex.Match(searchVariable, "<a class=\"pop-up button small gray\" href=\"(?<result>http://www.northerntool.com/stores/.+?.htm)\" target=\"_storeinfo\">Store Info</a>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim();
                        // One extra GET per row for the store's information page, passing _url.
                        // tempWebData receives the ref output and is not read.
                        String storeInformation = _webHelper.GetWebData(storeInformationURL, String.Empty, sellerID, ref tempWebData, "GET", _url, ParsePageTypes.LocalStock);
                        // Street line: the text after Address:<br> up to the next <br>, inside the
                        // <address> block of the information page.
                        String address1 = Regex.Match(storeInformation, "<address>\\s*<b>Address:</b><br>\\s*(?<result>.+?)<br>\\s*[^<]+?,\\s*[^<]+?\\s*[\\d+]?\\s*</address>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString().Trim();
                        // Postal code: the digits just before </address>, after the city and state
                        // line. A line without trailing digits gives an empty code.
                        String postalCode = Regex.Match(storeInformation, "<address>\\s*<b>Address:</b><br>\\s*[^<]+?<br>\\s*[^<]+?,\\s*[^<]+?\\s*(?<result>\\d*?)\\s*</address>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString().Trim();
                        // The ID is built from street and postal code by
                        // LocalStoreHelper.GetNormalizedStoreID rather than read from the page.
                        // The local address1 and postalCode are used only for this.
                        storeID = LocalStoreHelper.GetNormalizedStoreID(address1, postalCode);
                        // Stock text comes first from the red in-stock add-on span in the row.
                        inStock = Regex.Match(searchVariable, "<span class=\"in-stock-addon\" style=\"color: #cc0000;\">\\s*(?<result>.+?)\\s*</span>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString().Trim();

                        // The small in-stock span is used only when the add-on span is absent or
                        // empty.
                        if (string.IsNullOrEmpty(inStock))
                        {
                            inStock = Regex.Match(searchVariable, "<span class=\"in-stock-small\">\\s*(?<result>.+?)\\s*</span>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString().Trim();
                        }
                        found = false;
                        // A row whose derived ID matches an earlier row overwrites that entry with
                        // this row's stock text.
                        if (databaseLocalStockLocationContainer != null && databaseLocalStockLocationContainer.Count >= 1)
                        {
                            foreach (SellerLocation item2 in databaseLocalStockLocationContainer)
                            {
                                if (item2.StoreID == storeID)
                                {
                                    found = true;
                                    item2.StoreName = storeName;
                                    item2.StoreAddress1 = storeAddress1;
                                    item2.StoreAddress2 = string.Empty;
                                    item2.StoreCity = storeCity;
                                    item2.StoreState = storeState;
                                    item2.StoreZip = storePostalCode.ToString();
                                    item2.StoreStockDescription = inStock;
                                    break;
                                }
                            }
                        }
                        if (!found)
                        {
                            SellerLocation temp = new SellerLocation();

                            try
                            {
                                // The next rank is the list size plus one.
                                newRank = databaseLocalStockLocationContainer.Count + 1;
                            }
                            catch
                            {
                                newRank = 1;
                            }

                            temp.StoreID = storeID;
                            temp.StoreName = storeName;
                            temp.StoreAddress1 = storeAddress1;
                            temp.StoreAddress2 = string.Empty;
                            temp.StoreCity = storeCity;
                            temp.StoreState = storeState;
                            temp.StoreZip = storePostalCode.ToString();
                            temp.StoreStockDescription = inStock;
                            temp.StoreRank = newRank;
                            databaseLocalStockLocationContainer.Add(temp);
                        }
                    }
                    parsedData.LocalProductInfo = databaseLocalStockLocationContainer.ConvertAll<WeldeMex.PriteRel.PSWS.SellerLocation>(ConvertSellerLocationWS_Local).ToArray();
                    break;
                // Each store is a fixed-width table up to its View map link. Street, postal code
                // and available quantity come from labelled spans inside it.
                case 249756:
                    String response = String.Empty;
                    MatchCollection veshMatch = Regex.Matches(webData, "(?<result><table cellpadding=\"2\" cellspacing=\"1\" border=\"0\" width=\"761\">.+?View map</a></td>)", RegexOptions.IgnoreCase | RegexOptions.Singleline);

                    foreach (Match editItem in veshMatch)
                    {
                        // ID and stock are reset per store; response is also cleared each time.
                        storeID = string.Empty;
                        inStock = string.Empty;
                        response = string.Empty;

                        String word = editItem.Groups["result"].ToString().Trim();
                        // Street and postal code are read from the spans whose ids end in
                        // _lblstraddress1val and _lblstrpostalcodeval.
                        String address1 = Regex.Match(word, "_lblstraddress1val\" class=\"RegText2\">(?<result>[^<]+)</span>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString().Trim();
                        String postalCode = Regex.Match(word, "_lblstrpostalcodeval\" class=\"RegText2\">(?<result>[^<]+)</span>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString().Trim();
                        // They feed LocalStoreHelper.GetNormalizedStoreID only. The address fields
                        // stored on the entry are the shared, empty ones.
                        storeID = LocalStoreHelper.GetNormalizedStoreID(address1, postalCode);
                        // Stock text is the raw text of the quantity-available label, kept as a
                        // string; no number is parsed.
                        inStock = Regex.Match(word, "_lblqtyavail\" class=\"RegText2\">(?<result>[^<]+)</span></td>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString().Trim();
                        found = false;

                        // Merging uses the derived ID, so a second table for the same street and
                        // postal code overwrites the earlier stock text.
                        if (databaseLocalStockLocationContainer != null && databaseLocalStockLocationContainer.Count >= 1)
                        {
                            foreach (SellerLocation item in databaseLocalStockLocationContainer)
                            {
                                if (item.StoreID == storeID)
                                {
                                    found = true;
                                    item.StoreName = storeName;
                                    item.StoreAddress1 = storeAddress1;
                                    item.StoreAddress2 = string.Empty;
                                    item.StoreCity = storeCity;
                                    item.StoreState = storeState;
                                    item.StoreZip = storePostalCode.ToString();
                                    item.StoreStockDescription = inStock;
                                    break;
                                }
                            }
                        }
                        if (!found)
                        {
                            SellerLocation temp = new SellerLocation();
                            try
                            {
                                // A new store gets rank list size plus one.
                                newRank = databaseLocalStockLocationContainer.Count + 1;
                            }
                            catch
                            {
                                newRank = 1;
                            }
                            temp.StoreID = storeID;
                            temp.StoreName = storeName;
                            temp.StoreAddress1 = storeAddress1;
                            temp.StoreAddress2 = string.Empty;
                            temp.StoreCity = storeCity;
                            temp.StoreState = storeState;
                            temp.StoreZip = storePostalCode.ToString();
                            temp.StoreStockDescription = inStock;
                            temp.StoreRank = newRank;
                            databaseLocalStockLocationContainer.Add(temp);
                        }
                    }
                    parsedData.LocalProductInfo = databaseLocalStockLocationContainer.ConvertAll<WeldeMex.PriteRel.PSWS.SellerLocation>(ConvertSellerLocationWS_Local).ToArray();
                    break;
                case 542043:
                    // Each store sits between START LOCAL STORE STOCK and END LOCAL STORE STOCK
                    // markers in webData. The lazy .+? under Singleline makes each marker pair one
                    // block, even across lines.
                    Regex localStoreStockRegex = new Regex(@"START LOCAL STORE STOCK.+?END LOCAL STORE STOCK", RegexOptions.Singleline);

                    foreach (Match storeNodeMatch in localStoreStockRegex.Matches(webData))
                    {
                        //Initialize values.
                        storeName = string.Empty;
                        storeID = string.Empty;
                        storePhone1 = string.Empty;
                        storePhone2 = string.Empty;
                        storeFaxNumber = string.Empty;
                        storeHoursMonday = string.Empty;
                        storeHoursTuesday = string.Empty;
                        storeHoursWednesday = string.Empty;
                        storeHoursThursday = string.Empty;
                        storeHoursFriday = string.Empty;
                        storeHoursSaturday = string.Empty;
                        storeHoursSunday = string.Empty;
                        inStock = string.Empty;
                        storeAddress1 = string.Empty;
                        storeAddress2 = string.Empty;
                        // Coordinates are reset to 0 for each store. Only the update path copies
                        // them onto an entry; the append below does not set them.
                        storeGeoPointX = 0;
                        storeGeoPointY = 0;

                        string caTemp = string.Empty;
                        // SafeCast.GetValue gets String.Empty as its fallback for the block text.
                        caTemp = SafeCast.GetValue(storeNodeMatch.Value, string.Empty);

                        // The store ID is the text of the block's storeId element. A block without
                        // one gets an empty ID.
                        Regex storeIdNode = new Regex("<storeId>(?<match>[^<]+)</storeId>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                        storeID = storeIdNode.Match(caTemp).Groups["match"].Value.Trim();

                        // Stock text is the text after a pictogram icon that follows the 'Voir les
                        // horaires' link, with an optional green_check div before the icon.
                        // Without that exact layout the stock text is empty.
                        Regex stockDescription = new Regex("</i>Voir les horaires</a>\\s*</div>\\s*<div class=\"span-\\d+\">\\s*(<div class=\"green_check\">)?\\s*<i\\s*class=\"icon-pictobird-\\d+\"></i>(?<match>[^<]+)</div>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                        inStock = stockDescription.Match(caTemp).Groups["match"].Value.Trim();

                        found = false;
                        // The update copies the second phone and the coordinates too, unlike most
                        // branches.
                        if (databaseLocalStockLocationContainer != null && databaseLocalStockLocationContainer.Count >= 1)
                        {
                            foreach (SellerLocation item in databaseLocalStockLocationContainer)
                            {
                                if (item.StoreID == storeID)
                                {
                                    found = true;
                                    item.StoreAddress1 = storeAddress1;
                                    item.StoreAddress2 = storeAddress2;
                                    item.StoreCity = storeCity;
                                    item.StoreState = storeState;
                                    item.StoreZip = storePostalCode;
                                    item.StoreStockDescription = inStock;
                                    item.StoreName = storeName;
                                    item.StorePhone1 = storePhone1;
                                    item.StorePhone2 = storePhone2;
                                    item.GeoPointX = storeGeoPointX;
                                    item.GeoPointY = storeGeoPointY;
                                    break;
                                }
                            }
                        }
                        if (!found)
                        {
                            SellerLocation temp = new SellerLocation();

                            try
                            {
                                // The next rank is the list size plus one. The new entry gets
                                // phones and stock but no coordinates.
                                newRank = databaseLocalStockLocationContainer.Count + 1;
                            }
                            catch
                            {
                                newRank = 1;
                            }

                            temp.StoreID = storeID;
                            temp.StoreRank = newRank;
                            temp.StoreAddress1 = storeAddress1;
                            temp.StoreAddress2 = storeAddress2;
                            temp.StoreCity = storeCity;
                            temp.StoreState = storeState;
                            temp.StoreZip = storePostalCode;
                            temp.StorePhone1 = storePhone1;
                            temp.StorePhone2 = storePhone2;
                            temp.StoreStockDescription = inStock;
                            temp.StoreName = storeName;
                            databaseLocalStockLocationContainer.Add(temp);
                        }
                    }
                    parsedData.LocalProductInfo = databaseLocalStockLocationContainer.ConvertAll<WeldeMex.PriteRel.PSWS.SellerLocation>(ConvertSellerLocationWS_Local).ToArray();
                    break;
                case 530253:
                    // Each pickup choice starts at a required radio input. The result group holds
                    // the rest of its table cell, up to </td>.
                    MatchCollection xboxMatches = Regex.Matches(webData, "<input type=\"radio\" class=\"form-radio validate-one-required-by-name\"(?<result>.+?)</td>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                    foreach (Match itemMatches in xboxMatches)
                    {
                        // The per-store fields are reset here or assigned below, so nothing
                        // written to an entry comes from the previous option.
                        storeName = string.Empty;
                        storeID = string.Empty;
                        storePhone1 = string.Empty;
                        storePhone2 = string.Empty;
                        storeFaxNumber = string.Empty;
                        storeHoursMonday = string.Empty;
                        storeHoursTuesday = string.Empty;
                        storeHoursWednesday = string.Empty;
                        storeHoursThursday = string.Empty;
                        storeHoursFriday = string.Empty;
                        storeHoursSaturday = string.Empty;
                        storeHoursSunday = string.Empty;
                        inStock = string.Empty;
                        storeAddress1 = string.Empty;
                        storeAddress2 = string.Empty;
                        storeGeoPointX = 0;
                        storeGeoPointY = 0;

                        string tempString = string.Empty;
                        // SafeCast.GetValue gets String.Empty as its fallback for the cell text.
                        tempString = SafeCast.GetValue(itemMatches.Groups["result"].Value, string.Empty);

                        try
                        {
                            // The store number is the value of the hidden pickup-location-number
                            // input, which is digits only and possibly empty.
                            storeID = Regex.Match(tempString, "<input type=\"hidden\" id=\"pickup-location-number-\\d*\" value=\"(?<result>\\d*?)\" />", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();
                        }
                        catch
                        {
                            storeID = string.Empty;
                        }
                        // Leading zeros are stripped, so 00123 becomes 123 and the ID does not
                        // depend on padding. An all-zero value becomes empty.
                        storeID = storeID.TrimStart(new Char[] { '0' });
                        try
                        {
                            // The store name is the bold text made of a word, a space, '#' and
                            // digits; for example, Store #12.
                            storeName = Regex.Match(tempString, "<strong>(?<result>\\w+ #\\d+?)</strong>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();
                        }
                        catch
                        {
                            storeName = string.Empty;
                        }
                        // Address layout: street, a line-break tag and a newline, a 5- to
                        // 30-character city of letters and spaces, a comma, two non-digit state
                        // characters, a five-digit ZIP with an optional -suffix, then the phone
                        // line.
                        var addressMatch = Regex.Match(tempString, "<address>(?<address1>.+?)<br\\s*/>\\s*\n\\s*(?<city>[a-z\\s]{5,30}), (?<state>\\D\\D) (?<zipcode>\\d\\d\\d\\d\\d(\\-\\d+)*)<br\\s*/>\\s*\\n\\s*(?<phoneNum>.+?)<br\\s*/>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                        // Regex.Match returns a Match object even when nothing matches, so this
                        // block always runs. On a miss all five fields become empty instead of
                        // keeping the previous store's values.
                        if (addressMatch != null)
                        {
                            storePostalCode = addressMatch.Groups["zipcode"].ToString().Trim();
                            storeAddress1 = addressMatch.Groups["address1"].ToString().Trim();
                            storeCity = addressMatch.Groups["city"].ToString().Trim();
                            storeState = addressMatch.Groups["state"].ToString().Trim();
                            storePhone1 = addressMatch.Groups["phoneNum"].ToString().Trim();
                        }
                        // The phone is reduced by removing parentheses, dashes and spaces; for
                        // example, (555) 123-4567 becomes 5551234567.
                        storePhone1 = storePhone1.Replace("(", String.Empty).Replace(")", String.Empty).Replace("-", String.Empty).Replace(" ", String.Empty);
                        // The stock status does not come from this cell. It comes from the
                        // page-wide pickup date below.
                        inStock = null;

                        //If earliest pickup day is not before tomorrow or is not found, then there is no stock
                        DateTime earliestDate;
                        // The date is taken from the whole page, not from this store's cell, so
                        // every option gets the same status. It is the span text that the helpers
                        // pull after the Earliest Available Pickup Date: label. A date before
                        // tomorrow's midnight gives In Stock; for example, today or an earlier day
                        // counts, while tomorrow or later gives Out of Stock. Text that does not
                        // parse as a date also gives Out of Stock.
                        if (DateTime.TryParse(webData.EverythingAfter("Earliest Available Pickup Date:").EverythingBetween("<span>", "</span>"), out earliestDate) && DateTime.Today.AddDays(1) > earliestDate)
                        {
                            inStock = "In Stock";
                        }
                        else
                        {
                            inStock = "Out of Stock";
                        }
                        found = false;
                        // The update copies the address parts, phones and coordinates read for
                        // this option.
                        if (databaseLocalStockLocationContainer != null && databaseLocalStockLocationContainer.Count >= 1)
                        {
                            foreach (SellerLocation item in databaseLocalStockLocationContainer)
                            {
                                if (item.StoreID == storeID)
                                {
                                    found = true;
                                    item.StoreAddress1 = storeAddress1;
                                    item.StoreAddress2 = storeAddress2;
                                    item.StoreCity = storeCity;
                                    item.StoreState = storeState;
                                    item.StoreZip = storePostalCode;
                                    item.StoreStockDescription = inStock;
                                    item.StoreName = storeName;
                                    item.StorePhone1 = storePhone1;
                                    item.StorePhone2 = storePhone2;
                                    item.GeoPointX = storeGeoPointX;
                                    item.GeoPointY = storeGeoPointY;
                                    break;
                                }
                            }
                        }
                        if (!found)
                        {
                            SellerLocation temp = new SellerLocation();

                            try
                            {
                                // The next rank is the list size plus one.
                                newRank = databaseLocalStockLocationContainer.Count + 1;
                            }
                            catch
                            {
                                newRank = 1;
                            }
                            temp.StoreID = storeID;
                            temp.StoreRank = newRank;
                            temp.StoreAddress1 = storeAddress1;
                            temp.StoreAddress2 = storeAddress2;
                            temp.StoreCity = storeCity;
                            temp.StoreState = storeState;
                            temp.StoreZip = storePostalCode;
                            temp.StorePhone1 = storePhone1;
                            temp.StorePhone2 = storePhone2;
                            temp.StoreStockDescription = inStock;
                            temp.StoreName = storeName;
                            databaseLocalStockLocationContainer.Add(temp);
                        }
                    }
                    parsedData.LocalProductInfo = databaseLocalStockLocationContainer.ConvertAll<WeldeMex.PriteRel.PSWS.SellerLocation>(ConvertSellerLocationWS_Local).ToArray();
                    break;
                case 538339:
                    // Each shop row runs from its shop_mag_name cell through its shop_stock cell
                    // up to </tr>.
                    foreach (Match shopMatch in Regex.Matches(webData, "(?<result><tr>\\s*<td class=\"shop_mag_name\">.+?<td class=\"shop_stock\">.+?</tr>)", RegexOptions.IgnoreCase | RegexOptions.Singleline))
                    {
                        storeName = string.Empty;
                        storeID = string.Empty;
                        storePhone1 = string.Empty;
                        storePhone2 = string.Empty;
                        storeFaxNumber = string.Empty;
                        storeHoursMonday = string.Empty;
                        storeHoursTuesday = string.Empty;
                        storeHoursWednesday = string.Empty;
                        storeHoursThursday = string.Empty;
                        storeHoursFriday = string.Empty;
                        storeHoursSaturday = string.Empty;
                        storeHoursSunday = string.Empty;
                        inStock = string.Empty;
                        storeAddress1 = string.Empty;
                        storeAddress2 = string.Empty;
                        storeGeoPointX = 0;
                        storeGeoPointY = 0;

                        string shopString = string.Empty;
                        // The row text, with String.Empty as SafeCast's fallback.
                        shopString = SafeCast.GetValue(shopMatch.Groups["result"].Value, string.Empty);

                        try
                        {
                            // The store ID is the displayed shop name inside the nyroModal span.
                            // It may contain markup, which is stripped next.
                            storeID = Regex.Match(shopString, "<td class=\"shop_mag_name\">\\s*<span class=\"grosbillizing nyroModal[^>]+>(?<result>.+?)</span>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();
                        }
                        catch
                        {
                            storeID = string.Empty;
                        }
                        // Markup and whitespace are removed in this order: a line break followed
                        // by <i>, then <sup>, </sup></i>, </i>, and finally CR, tab and LF. For
                        // example, North<br />\n<i>Mall</i> becomes NorthMall. Words on either
                        // side of the break are joined without a space.
                        storeID = Regex.Replace(storeID, "<br\\s*/>\\s*<i>", string.Empty);
                        storeID = Regex.Replace(storeID, "<sup>", string.Empty);
                        storeID = Regex.Replace(storeID, "</sup></i>", string.Empty);
                        storeID = Regex.Replace(storeID, "</i>", string.Empty);
                        storeID = storeID.Replace("\r", string.Empty).Replace("\t", string.Empty).Replace("\n", string.Empty).Trim();
                        // Stock is the class suffix after btn_; for example, btn_stock_container
                        // btn_available gives available. It is kept as that raw token.
                        inStock = Regex.Match(shopString, "<span class=\"btn_stock_container btn_(?<result>.+?)\">", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim();

                        found = false;
                        // The update also sets phones and coordinates, which are empty or 0 in
                        // this branch.
                        if (databaseLocalStockLocationContainer != null && databaseLocalStockLocationContainer.Count >= 1)
                        {
                            foreach (SellerLocation item in databaseLocalStockLocationContainer)
                            {
                                if (item.StoreID == storeID)
                                {
                                    found = true;
                                    item.StoreAddress1 = storeAddress1;
                                    item.StoreAddress2 = storeAddress2;
                                    item.StoreCity = storeCity;
                                    item.StoreState = storeState;
                                    item.StoreZip = storePostalCode;
                                    item.StoreStockDescription = inStock;
                                    item.StoreName = storeName;
                                    item.StorePhone1 = storePhone1;
                                    item.StorePhone2 = storePhone2;
                                    item.GeoPointX = storeGeoPointX;
                                    item.GeoPointY = storeGeoPointY;
                                    break;
                                }
                            }
                        }
                        if (!found)
                        {
                            SellerLocation temp = new SellerLocation();

                            try
                            {
                                // The next rank is the list size plus one.
                                newRank = databaseLocalStockLocationContainer.Count + 1;
                            }
                            catch
                            {
                                newRank = 1;
                            }
                            temp.StoreID = storeID;
                            temp.StoreRank = newRank;
                            temp.StoreAddress1 = storeAddress1;
                            temp.StoreAddress2 = storeAddress2;
                            temp.StoreCity = storeCity;
                            temp.StoreState = storeState;
                            temp.StoreZip = storePostalCode;
                            temp.StorePhone1 = storePhone1;
                            temp.StorePhone2 = storePhone2;
                            temp.StoreStockDescription = inStock;
                            temp.StoreName = storeName;
                            databaseLocalStockLocationContainer.Add(temp);
                        }
                    }
                    parsedData.LocalProductInfo = databaseLocalStockLocationContainer.ConvertAll<WeldeMex.PriteRel.PSWS.SellerLocation>(ConvertSellerLocationWS_Local).ToArray();
                    break;
                case 602696:
                    // Two-stage match: first the delivery box up to its help div, then the text of
                    // each store label after its image. Without the box the inner search runs on
                    // empty text and no store is listed.
                    MatchCollection worldMarketMatches = Regex.Matches(Regex.Match(webData, "(?<match><div class=\"box wtxy-delivery\">.+?<div class=\"help\">)", RegexOptions.Singleline).Groups["match"].Value, "<div class=\"store-label\"><img[^>]+>(?<store>[^<]+)</div>", RegexOptions.Singleline);
                    foreach (Match itemMatches in worldMarketMatches)
                    {
                        storeID = string.Empty;
                        storeName = string.Empty;
                        inStock = string.Empty;
                        storeCity = string.Empty;
                        storeState = string.Empty;
                        storePostalCode = string.Empty;
                        storeAddress1 = string.Empty;

                        // The label text serves as both name and ID, so two labels with the same
                        // text merge into one entry.
                        storeName = itemMatches.Groups["store"].Value.Trim();
                        storeID = itemMatches.Groups["store"].Value.Trim();

                        // Every listed label counts as in stock, because this branch reads no
                        // per-store status.
                        inStock = "In Stock";
                        found = false;

                        // A label that repeats overwrites its earlier entry with identical values.
                        if (databaseLocalStockLocationContainer != null && databaseLocalStockLocationContainer.Count >= 1)
                        {
                            foreach (SellerLocation item in databaseLocalStockLocationContainer)
                            {
                                if (item.StoreID == storeID)
                                {
                                    found = true;
                                    item.StoreName = storeName;
                                    item.StoreAddress1 = storeAddress1;
                                    item.StoreAddress2 = string.Empty;
                                    item.StoreCity = storeCity;
                                    item.StoreState = storeState;
                                    item.StoreZip = storePostalCode.ToString();
                                    item.StoreStockDescription = inStock.ToString();
                                    break;
                                }
                            }
                        }
                        if (!found)
                        {
                            SellerLocation temp = new SellerLocation();

                            try
                            {
                                // The next rank is the list size plus one.
                                newRank = databaseLocalStockLocationContainer.Count + 1;
                            }
                            catch
                            {
                                newRank = 1;
                            }

                            temp.StoreID = storeID;
                            temp.StoreName = storeName;
                            temp.StoreAddress1 = storeAddress1;
                            temp.StoreAddress2 = string.Empty;
                            temp.StoreCity = storeCity;
                            temp.StoreState = storeState;
                            temp.StoreZip = storePostalCode.ToString();
                            temp.StoreStockDescription = inStock.ToString();
                            temp.StoreRank = newRank;
                            databaseLocalStockLocationContainer.Add(temp);
                        }
                    }
                    parsedData.LocalProductInfo = databaseLocalStockLocationContainer.ConvertAll<WeldeMex.PriteRel.PSWS.SellerLocation>(ConvertSellerLocationWS_Local).ToArray();
                    break;
                // For each store, a script block up to its error display div holds the address
                // variables and an inventory-check call, and that call's result needs one extra
                // request.
                case 988493:  //Ulta
                    MatchCollection ultaMatches = Regex.Matches(webData, "(?<result><script>.+?<div class=\"errorMessageDisplay)", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                    foreach (Match digitalMatches in ultaMatches)
                    {
                        String contentsProductAvailability = String.Empty;
                        String header = String.Empty;

                        // The right-hand store container is isolated first because the
                        // inventory-check call lives inside it.
                        string storeAddressString = Regex.Match(digitalMatches.ToString(), "(?<result><div class=\"right-cont-product-store\">.+?</div>)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString().Trim();
                        // SKU and store value come from the same checkRealTimeInventory(a,b) call,
                        // split at the first comma. For example, (12345,678) gives SKU 12345 and
                        // store 678. A missing call leaves both empty.
                        String productSku = Regex.Match(storeAddressString, "checkRealTimeInventory\\((?<productSku>.+?),(?<storeId>.+?)\\);", RegexOptions.IgnoreCase).Groups["productSku"].Value.ToString().Trim();
                        String storeId = Regex.Match(storeAddressString, "checkRealTimeInventory\\((?<productSku>.+?),(?<storeId>.+?)\\);", RegexOptions.IgnoreCase).Groups["storeId"].Value.ToString().Trim();
                        // The request puts the SKU in skuId and the store value in site.
                        String url2 = string.Format("http://www.ulta.com/ulta/common/inc/skuRealTimeInventoryCheck.jsp?skuId={0}&site={1}", productSku, storeId);
                        // The response is prefixed with <LOCALSTOCK> so the stock pattern has a
                        // fixed start. The pattern ends at a ~^~URLin: marker, so it only matches
                        // when that marker follows the fetched body.
                        String tempWebData2 = "<LOCALSTOCK>" + _webHelper.GetWebData(url2, String.Empty, sellerID, ref contentsProductAvailability, "GET", header, ParsePageTypes.LocalStock);
                        storeID = string.Empty;
                        inStock = string.Empty;
                        storeName = string.Empty;
                        string searchVariable = digitalMatches.Groups["result"].ToString().Trim();
                        // The ID is built from the addressLineOne and zipCode script variables,
                        // not from the store value used in the request.
                        String address1 = Regex.Match(searchVariable, "var addressLineOne = '(?<result>.+?)';", RegexOptions.IgnoreCase).Groups["result"].Value.ToString().Trim();
                        String postalCode = Regex.Match(searchVariable, "var zipCode = '(?<result>.+?)';", RegexOptions.IgnoreCase).Groups["result"].Value.ToString().Trim();
                        storeID = LocalStoreHelper.GetNormalizedStoreID(address1, postalCode);
                        // Stock text is everything between the prefix and the marker, which is the
                        // whole fetched body, trimmed.
                        inStock = Regex.Match(tempWebData2, "<LOCALSTOCK>(?<result>.+?)~\\^~URLin:", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString().Trim();
                        found = false;
                        // A store whose derived ID repeats overwrites the earlier stock text.
                        if (databaseLocalStockLocationContainer != null && databaseLocalStockLocationContainer.Count >= 1)
                        {
                            foreach (SellerLocation item in databaseLocalStockLocationContainer)
                            {
                                if (item.StoreID == storeID)
                                {
                                    found = true;
                                    item.StoreName = storeName;
                                    item.StoreAddress1 = storeAddress1;
                                    item.StoreAddress2 = string.Empty;
                                    item.StoreCity = storeCity;
                                    item.StoreState = storeState;
                                    item.StoreZip = storePostalCode.ToString();
                                    item.StoreStockDescription = inStock;
                                    break;
                                }
                            }
                        }
                        if (!found)
                        {
                            SellerLocation temp = new SellerLocation();

                            try
                            {
                                // The next rank is the list size plus one.
                                newRank = databaseLocalStockLocationContainer.Count + 1;
                            }
                            catch
                            {
                                newRank = 1;
                            }

                            temp.StoreID = storeID;
                            temp.StoreName = storeName;
                            temp.StoreAddress1 = storeAddress1;
                            temp.StoreAddress2 = string.Empty;
                            temp.StoreCity = storeCity;
                            temp.StoreState = storeState;
                            temp.StoreZip = storePostalCode.ToString();
                            temp.StoreStockDescription = inStock;
                            temp.StoreRank = newRank;
                            databaseLocalStockLocationContainer.Add(temp);
                        }
                    }
                    parsedData.LocalProductInfo = databaseLocalStockLocationContainer.ConvertAll<WeldeMex.PriteRel.PSWS.SellerLocation>(ConvertSellerLocationWS_Local).ToArray();
                    break;
                // Stock for each store is fetched by first selecting that store and then
                // requesting the product stock page again, with every call going through one
                // cookie manager.
                case 988560: //OReilly Auto
                    storeID = string.Empty;
                    inStock = string.Empty;
                    String asp = String.Empty;
                    // The stock page URL is the text between ~^~URLin: and URLout in webData.
                    String url3 = Regex.Match(webData, "~\\^~URLin:(?<result>.+?)URLout", RegexOptions.IgnoreCase).Groups["result"].Value.ToString().Trim();
                    // Each <store>…</store> element is one store. Without Singleline, an element
                    // that spans a line break is skipped.
                    MatchCollection oReillyAuto = Regex.Matches(webData, "(?<result><store>.+?)</store>", RegexOptions.IgnoreCase);
                    // One GET of the stock page before the loop; its result is discarded. Like the
                    // calls below, it passes _url and _cookieManager by ref.
                    _webHelper.GetWebData(url3, String.Empty, sellerID, ref asp, "GET", _url, ParsePageTypes.LocalStockWithCookies, ref _cookieManager);
                    foreach (Match item in oReillyAuto)
                    {
                        String oReillyAutoStrings = item.Groups["result"].Value.ToString().Trim();
                        // Store number and ZIP come from the sn and sz child elements of the store
                        // element.
                        String storeIDTemp = Regex.Match(oReillyAutoStrings, "<sn>(?<result>.+?)</sn>", RegexOptions.IgnoreCase).Groups["result"].Value.ToString().Trim();
                        String zipTemp = Regex.Match(oReillyAutoStrings, "<sz>(?<result>.+?)</sz>", RegexOptions.IgnoreCase).Groups["result"].Value.ToString().Trim();
                        String urlToBeCalled = string.Format("http://www.oreillyauto.com/site/StoreSelectServlet?storeNumber={0}&zipCode={1}&zipType=pdp", storeIDTemp, zipTemp);
                        // The select request is sent before the stock page is requested again.
                        // Both pass _cookieManager by ref, and only the second response is parsed
                        // for stock.
                        _webHelper.GetWebData(urlToBeCalled, String.Empty, sellerID, ref asp, "GET", _url, ParsePageTypes.LocalStockWithCookies, ref _cookieManager);
                        String stockData = _webHelper.GetWebData(url3, String.Empty, sellerID, ref asp, "GET", _url, ParsePageTypes.LocalStockWithCookies, ref _cookieManager);

                        try
                        {
                            // The ID is the store number from the sn element.
                            storeID = storeIDTemp;
                        }
                        catch
                        {
                            storeID = string.Empty;
                        }
                        // Stock is the seller's InStock expression run over the stock page fetched
                        // after selection.
                        inStock = _webHelper.EvaluateSellerLocalStockRegExGetFirstValue(sellerID, LocalStockRegExTypes.InStock, stockData);
                        found = false;
                        // A repeated store number overwrites its earlier stock text.
                        if (databaseLocalStockLocationContainer != null && databaseLocalStockLocationContainer.Count >= 1)
                        {
                            foreach (SellerLocation item2 in databaseLocalStockLocationContainer)
                            {
                                if (item2.StoreID == storeID)
                                {
                                    found = true;
                                    item2.StoreName = storeName;
                                    item2.StoreAddress1 = storeAddress1;
                                    item2.StoreAddress2 = string.Empty;
                                    item2.StoreCity = storeCity;
                                    item2.StoreState = storeState;
                                    item2.StoreZip = storePostalCode.ToString();
                                    item2.StoreStockDescription = inStock.ToString();
                                    break;
                                }
                            }
                        }
                        if (!found)
                        {
                            SellerLocation temp = new SellerLocation();

                            try
                            {
                                // The next rank is the list size plus one.
                                newRank = databaseLocalStockLocationContainer.Count + 1;
                            }
                            catch
                            {
                                newRank = 1;
                            }

                            temp.StoreID = storeID;
                            temp.StoreName = storeName;
                            temp.StoreAddress1 = storeAddress1;
                            temp.StoreAddress2 = string.Empty;
                            temp.StoreCity = storeCity;
                            temp.StoreState = storeState;
                            temp.StoreZip = storePostalCode.ToString();
                            temp.StoreStockDescription = inStock.ToString();
                            temp.StoreRank = newRank;
                            databaseLocalStockLocationContainer.Add(temp);
                        }
                    }
                    parsedData.LocalProductInfo = databaseLocalStockLocationContainer.ConvertAll<WeldeMex.PriteRel.PSWS.SellerLocation>(ConvertSellerLocationWS_Local).ToArray();
                    break;
                case 988631:
                    // Each store row runs from a va_sa_row div to its right-hand box div.
                    MatchCollection iHerbMatches = Regex.Matches(webData, "(?<result><div class=\"va_sa_row\">.+?<div class=\"va_sa_row_c5_box_right\">)", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                    foreach (Match itemMatches in iHerbMatches)
                    {
                        // These fields are reset per row because this branch assigns them below.
                        storeID = string.Empty;
                        storeName = string.Empty;
                        inStock = string.Empty;
                        storeCity = string.Empty;
                        storeState = string.Empty;
                        storePostalCode = string.Empty;
                        storeAddress1 = string.Empty;
                        string tempString = string.Empty;
                        tempString = itemMatches.Groups["result"].Value.Trim();
                        try
                        {
                            // The ID is the digits of the hidden storeAddress_ div's id.
                            storeID = Regex.Match(tempString, "<div id=\"storeAddress_(?<result>\\d+?)\" style=\"display:none\">", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();
                        }
                        catch
                        {
                            storeID = string.Empty;
                        }
                        // A missing ID is only logged through ErrorManager with the seller and the
                        // time. The row is still merged, under an empty ID.
                        if (string.IsNullOrEmpty(storeID))
                        {
                            WeldeMex.PriteRel.ErrorManager.ErrorManager.LogError(new LocalStockCrawlerFailedParseException(String.Format("SellerID: {0} - Failed to Parse local stock storeID @ {1}", sellerID, DateTime.Now)));
                        }

                        try
                        {
                            // Stock is the text of the first span whose class is out, in or empty.
                            inStock = Regex.Match(tempString, "<span class=\"(out|in)?\">(?<result>.+?)</span>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();
                        }
                        catch
                        {
                            inStock = string.Empty;
                        }

                        // Missing stock text is logged the same way, and the row is still kept.
                        if (string.IsNullOrEmpty(inStock))
                        {
                            WeldeMex.PriteRel.ErrorManager.ErrorManager.LogError(new LocalStockCrawlerFailedParseException(String.Format("SellerID: {0} - Failed to Parse local stock status @ {1}", sellerID, DateTime.Now)));
                        }

                        // The same updatePreferredStoreAvail argument is matched four times, once
                        // per group. For example, '10 Main St<br>Springfield,IL 62701<br>' gives
                        // street 10 Main St, city Springfield, state IL and postal code 62701; on
                        // a miss all four are empty.
                        storeAddress1 = Regex.Match(tempString, "updatePreferredStoreAvail\\('\\d+?',\\s*'(?<address1>.+?)<br>(?<city>.+?),(?<state>\\w\\w) (?<postalCode>\\d+?)<br>", RegexOptions.IgnoreCase).Groups["address1"].Value.ToString().Trim();
                        storeCity = Regex.Match(tempString, "updatePreferredStoreAvail\\('\\d+?',\\s*'(?<address1>.+?)<br>(?<city>.+?),(?<state>\\w\\w) (?<postalCode>\\d+?)<br>", RegexOptions.IgnoreCase).Groups["city"].Value.ToString().Trim();
                        storeState = Regex.Match(tempString, "updatePreferredStoreAvail\\('\\d+?',\\s*'(?<address1>.+?)<br>(?<city>.+?),(?<state>\\w\\w) (?<postalCode>\\d+?)<br>", RegexOptions.IgnoreCase).Groups["state"].Value.ToString().Trim();
                        storePostalCode = Regex.Match(tempString, "updatePreferredStoreAvail\\('\\d+?',\\s*'(?<address1>.+?)<br>(?<city>.+?),(?<state>\\w\\w) (?<postalCode>\\d+?)<br>", RegexOptions.IgnoreCase).Groups["postalCode"].Value.ToString().Trim();
                        found = false;
                        // A repeated ID overwrites the earlier entry, including its address parts.
                        if (databaseLocalStockLocationContainer != null && databaseLocalStockLocationContainer.Count >= 1)
                        {
                            foreach (SellerLocation item in databaseLocalStockLocationContainer)
                            {
                                if (item.StoreID == storeID)
                                {
                                    found = true;
                                    item.StoreName = storeName;
                                    item.StoreAddress1 = storeAddress1;
                                    item.StoreAddress2 = string.Empty;
                                    item.StoreCity = storeCity;
                                    item.StoreState = storeState;
                                    item.StoreZip = storePostalCode.ToString();
                                    item.StoreStockDescription = inStock.ToString();
                                    break;
                                }
                            }
                        }
                        if (!found)
                        {
                            SellerLocation temp = new SellerLocation();

                            try
                            {
                                // The next rank is the list size plus one.
                                newRank = databaseLocalStockLocationContainer.Count + 1;
                            }
                            catch
                            {
                                newRank = 1;
                            }

                            temp.StoreID = storeID;
                            temp.StoreName = storeName;
                            temp.StoreAddress1 = storeAddress1;
                            temp.StoreAddress2 = string.Empty;
                            temp.StoreCity = storeCity;
                            temp.StoreState = storeState;
                            temp.StoreZip = storePostalCode.ToString();
                            temp.StoreStockDescription = inStock.ToString();
                            temp.StoreRank = newRank;
                            databaseLocalStockLocationContainer.Add(temp);
                        }
                    }
                    parsedData.LocalProductInfo = databaseLocalStockLocationContainer.ConvertAll<WeldeMex.PriteRel.PSWS.SellerLocation>(ConvertSellerLocationWS_Local).ToArray();
                    break;
                case 989036:
                    // One ws-group div up to its closing form or table markup. The tempered token
                    // ((?!…).)* forbids a nested ws-group opening, so each match covers exactly
                    // one store.
                    String wsGroupRegex = "<div\\s*class=\"ws-group\"\\s*>((?!<div\\s*class=\"ws-group\"\\s*>).)*\\s*(</span>\\s*</form>\\s*</div>|</td></div></div></tr>)";
                    foreach (Match itemMatches in Regex.Matches(webData, wsGroupRegex, RegexOptions.IgnoreCase | RegexOptions.Singleline))
                    {
                        String groupString = itemMatches.ToString();
                        storeID = string.Empty;
                        storeName = string.Empty;
                        inStock = string.Empty;
                        storeCity = string.Empty;
                        storePostalCode = string.Empty;
                        storeAddress1 = string.Empty;
                        // Per-field patterns: the organisation name, the STORE PICKUP text, the
                        // street address, and a city plus postal code just before the phone span.
                        String nodeName = "<span class=\"org\">(?<match>[^<]+)</span>";
                        String nodeStock = "<span class=\"express pickup\">\\s*<strong>STORE PICKUP:</strong>\\s*(?<match>.+?)\\s*</span>";
                        String nodeAddress = "<span class=\"street-address\">(?<match>[^<]+)</span>";
                        String nodeCityZip = ">(?<city>\\w+\\s*), \\w+ (?<postal>[^<]+)</span></span><br />\\s*<span class=\"tel\">";
                        // The store-pickup text is used when present; the out-of-stock span is
                        // read only when it is missing.
                        inStock = Regex.Match(groupString, nodeStock, RegexOptions.IgnoreCase).Groups["match"].Value;
                        if (string.IsNullOrEmpty(inStock))
                        {
                            inStock = Regex.Match(groupString, "<span class=\"out-of-stock\">(?<match>[^<]+)</span>", RegexOptions.IgnoreCase).Groups["match"].Value;
                        }
                        storeName = Regex.Match(groupString, nodeName, RegexOptions.IgnoreCase).Groups["match"].Value;
                        // City and postal code come from one pattern: word characters before a
                        // comma and the state, then the rest up to the closing spans. The state is
                        // not captured, so it stays empty on every entry.
                        storeCity = Regex.Match(groupString, nodeCityZip, RegexOptions.IgnoreCase).Groups["city"].Value;
                        storePostalCode = Regex.Match(groupString, nodeCityZip, RegexOptions.IgnoreCase).Groups["postal"].Value;
                        storeAddress1 = Regex.Match(groupString, nodeAddress, RegexOptions.IgnoreCase).Groups["match"].Value;
                        // The street gets its first letters capitalised by CaptializeFirstLetters,
                        // and the stored address is this capitalised form.
                        storeAddress1 = storeAddress1.CaptializeFirstLetters(' ');
                        // NormalizeStoreID joins the street and postal code, and dots are then
                        // removed from the result.
                        storeID = storeAddress1.NormalizeStoreID(storePostalCode).Replace(".", String.Empty);

                        found = false;
                        // A repeated derived ID overwrites the earlier entry.
                        if (databaseLocalStockLocationContainer != null && databaseLocalStockLocationContainer.Count >= 1)
                        {
                            foreach (SellerLocation item in databaseLocalStockLocationContainer)
                            {
                                if (item.StoreID == storeID)
                                {
                                    found = true;
                                    item.StoreName = storeName;
                                    item.StoreAddress1 = storeAddress1;
                                    item.StoreAddress2 = string.Empty;
                                    item.StoreCity = storeCity;
                                    item.StoreState = storeState;
                                    item.StoreZip = storePostalCode.ToString();
                                    item.StoreStockDescription = inStock.ToString();
                                    break;
                                }
                            }
                        }
                        if (!found)
                        {
                            SellerLocation temp = new SellerLocation();

                            try
                            {
                                // The next rank is the list size plus one.
                                newRank = databaseLocalStockLocationContainer.Count + 1;
                            }
                            catch
                            {
                                newRank = 1;
                            }

                            temp.StoreID = storeID;
                            temp.StoreName = storeName;
                            temp.StoreAddress1 = storeAddress1;
                            temp.StoreAddress2 = string.Empty;
                            temp.StoreCity = storeCity;
                            temp.StoreState = storeState;
                            temp.StoreZip = storePostalCode.ToString();
                            temp.StoreStockDescription = inStock.ToString();
                            temp.StoreRank = newRank;
                            databaseLocalStockLocationContainer.Add(temp);
                        }
                    }
                    parsedData.LocalProductInfo = databaseLocalStockLocationContainer.ConvertAll<WeldeMex.PriteRel.PSWS.SellerLocation>(ConvertSellerLocationWS_Local).ToArray();
                    break;
                case 430341:
                    // The product ID is the digits of the page script's productId field. The same
                    // value is sent for every store.
                    String productID = Regex.Match(webData, "productId: \"(?<match>\\d+)\",").Groups["match"].Value.Trim();
                    // Each option with an id and a numeric value is one store. The id is the store
                    // key, and the value is sent as the chain-store parameter.
                    foreach (Match itemMatches in Regex.Matches(webData, "<option id=\"(?<id>[^\"]+)\" value=\"(?<value>\\d+)\">"))
                    {
                        storeID = string.Empty;
                        storeName = string.Empty;
                        inStock = string.Empty;
                        storeCity = string.Empty;
                        storeState = string.Empty;
                        storePostalCode = string.Empty;
                        storeAddress1 = string.Empty;
                        String productCode = String.Empty;

                        // Lower-cased, so the key does not depend on the page's casing.
                        storeID = itemMatches.Groups["id"].Value.ToString().Trim().ToLower();

                        // The shared url variable is reused for each store's inventory-check
                        // request.
                        url = string.Format("http://www.conrad.biz/ce/RetailStoreInventoryCheck.html?productcode={0}&chainstoreId={1}", productID, itemMatches.Groups["value"].Value);

                        // Fetched directly with WebAccess.GetWebData and seller -1. productCode
                        // receives the ref output and is not read.
                        String tempWebData3 = WebAccess.GetWebData(url, String.Empty, -1, ref productCode, "GET");

                        // Here the seller's InStock expression is expected to yield a quantity.
                        inStock = _webHelper.EvaluateSellerLocalStockRegExGetFirstValue(sellerID, LocalStockRegExTypes.InStock, tempWebData3);

                        // The quantity is turned into a status. For example, '3' or '-1' gives In
                        // stock, '0' gives Out of stock, and text that int.Parse rejects, empty
                        // included, makes the catch leave the status empty.
                        try
                        {
                            if (int.Parse(inStock) != 0)
                            {
                                inStock = "In stock";
                            }
                            else if (int.Parse(inStock) == 0)
                            {
                                inStock = "Out of stock";
                            }
                            else
                            {
                                inStock = string.Empty;
                            }
                        }
                        catch (Exception)
                        {
                            inStock = string.Empty;
                        }

                        found = false;
                        // A repeated id overwrites the earlier entry's status.
                        if (databaseLocalStockLocationContainer != null && databaseLocalStockLocationContainer.Count >= 1)
                        {
                            foreach (SellerLocation item in databaseLocalStockLocationContainer)
                            {
                                if (item.StoreID == storeID)
                                {
                                    found = true;
                                    item.StoreName = storeName;
                                    item.StoreAddress1 = storeAddress1;
                                    item.StoreAddress2 = string.Empty;
                                    item.StoreCity = storeCity;
                                    item.StoreState = storeState;
                                    item.StoreZip = storePostalCode.ToString();
                                    item.StoreStockDescription = inStock.ToString();
                                    break;
                                }
                            }
                        }
                        if (!found)
                        {
                            SellerLocation temp = new SellerLocation();

                            try
                            {
                                // The next rank is the list size plus one.
                                newRank = databaseLocalStockLocationContainer.Count + 1;
                            }
                            catch
                            {
                                newRank = 1;
                            }

                            temp.StoreID = storeID;
                            temp.StoreName = storeName;
                            temp.StoreAddress1 = storeAddress1;
                            temp.StoreAddress2 = string.Empty;
                            temp.StoreCity = storeCity;
                            temp.StoreState = storeState;
                            temp.StoreZip = storePostalCode.ToString();
                            temp.StoreStockDescription = inStock.ToString();
                            temp.StoreRank = newRank;
                            databaseLocalStockLocationContainer.Add(temp);
                        }
                    }
                    parsedData.LocalProductInfo = databaseLocalStockLocationContainer.ConvertAll<WeldeMex.PriteRel.PSWS.SellerLocation>(ConvertSellerLocationWS_Local).ToArray();

                    break;
                case 2124594:
                    // Each stock-table row has a store header cell, with an optional plain <tr> or
                    // even-row tag before it.
                    MatchCollection kirkMatches = Regex.Matches(webData, "(?<result>(<tr>|<tr class=\"even\">)?\\s*<td nowrap=\"nowrap\" axis=\"string\" headers=\"store\">.+?</td>\\s*</tr>)", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                    Dictionary<String, String> kirkDictionary = new Dictionary<string, string>();
                    Dictionary<String, String> kirkNameDictionary = new Dictionary<string, string>();
                    // Every data-store number in the store list is seeded as Out of Stock, so
                    // stores missing from the stock table are still reported. Dictionary.Add
                    // throws if the same number appears twice.
                    foreach (Match item in Regex.Matches(webData, "<li class=\"vcard\" data-store='(?<result>\\d+?)' data-host='\\d+?'>", RegexOptions.IgnoreCase))
                    {
                        kirkDictionary.Add(item.Groups["result"].Value.ToString(), "Out of Stock");
                    }
                    foreach (Match itemMatches in kirkMatches)
                    {
                        storeID = string.Empty;
                        storeName = string.Empty;
                        inStock = string.Empty;
                        storeCity = string.Empty;
                        storeState = string.Empty;
                        storePostalCode = string.Empty;
                        storeAddress1 = string.Empty;
                        string tempString = string.Empty;
                        tempString = itemMatches.Groups["result"].ToString().Trim();
                        // The store name is the trimmed text of the row's store cell.
                        storeName = Regex.Match(tempString, "<td nowrap=\"nowrap\" axis=\"string\" headers=\"store\">\\s*(?<storeName>.+?)\\s*</td>", RegexOptions.IgnoreCase).Groups["storeName"].Value.ToString();
                        try
                        {
                            // The store number is found by building a pattern from the name: the
                            // vcard whose name span equals storeName, then the data-store of its
                            // Get Directions link. A name that never appears leaves the number
                            // empty.
                            storeID = Regex.Match(webData, string.Format("<li class=\"vcard\" data-store='\\d+?' data-host='\\d+?'>\\s*.+?</span>{0}</span>.+?<a class=\"jsDirections right\" data-store='(?<storeID>\\d+?)'>Get Directions</a>", Regex.Escape(storeName)), RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["storeID"].ToString().Trim();
                        }
                        catch
                        {
                            storeID = string.Empty;
                        }
                        // Only a resolved number updates the dictionary. The indexer overwrites a
                        // seeded Out of Stock entry or adds a number that was not seeded.
                        if (!string.IsNullOrEmpty(storeID))
                        {
                            inStock = _webHelper.EvaluateSellerLocalStockRegExGetFirstValue(sellerID, LocalStockRegExTypes.InStock, tempString);
                            kirkDictionary[storeID] = inStock;
                            kirkNameDictionary[storeID] = storeName;
                        }
                    }

                    // Merging from the dictionary gives each store number one entry. The name is
                    // the one recorded for that store number, or empty for a store with no row.
                    foreach (KeyValuePair<String, String> kirkResults in kirkDictionary)
                    {
                        found = false;
                        storeName = kirkNameDictionary.ContainsKey(kirkResults.Key) ? kirkNameDictionary[kirkResults.Key] : string.Empty;
                        if (databaseLocalStockLocationContainer != null && databaseLocalStockLocationContainer.Count >= 1)
                        {
                            foreach (SellerLocation item in databaseLocalStockLocationContainer)
                            {
                                if (item.StoreID == kirkResults.Key)
                                {
                                    found = true;
                                    item.StoreName = storeName;
                                    item.StoreAddress1 = storeAddress1;
                                    item.StoreAddress2 = string.Empty;
                                    item.StoreCity = storeCity;
                                    item.StoreState = storeState;
                                    item.StoreZip = storePostalCode.ToString();
                                    item.StoreStockDescription = kirkResults.Value.ToString();
                                    break;
                                }
                            }
                        }
                        if (!found)
                        {
                            SellerLocation temp = new SellerLocation();

                            try
                            {
                                // The next rank is the list size plus one.
                                newRank = databaseLocalStockLocationContainer.Count + 1;
                            }
                            catch
                            {
                                newRank = 1;
                            }

                            temp.StoreID = kirkResults.Key;
                            temp.StoreName = storeName;
                            temp.StoreAddress1 = storeAddress1;
                            temp.StoreAddress2 = string.Empty;
                            temp.StoreCity = storeCity;
                            temp.StoreState = storeState;
                            temp.StoreZip = storePostalCode.ToString();
                            temp.StoreStockDescription = kirkResults.Value.ToString();
                            temp.StoreRank = newRank;
                            databaseLocalStockLocationContainer.Add(temp);
                        }
                    }
                    parsedData.LocalProductInfo = databaseLocalStockLocationContainer.ConvertAll<WeldeMex.PriteRel.PSWS.SellerLocation>(ConvertSellerLocationWS_Local).ToArray();
                    break;
                // Each store block either carries a store number in a link, or only an address. An
                // address is geocoded and matched against a store-locator feed to find the store
                // key.
                case 862411:
                    // Blocks are delimited by ~~~BEGIN Store~~~ and ~~~END Store~~~ markers.
                    foreach (Match itemMatches in Regex.Matches(webData, "(?<result>~~~BEGIN Store~~~.+?~~~END Store~~~)", RegexOptions.IgnoreCase | RegexOptions.Singleline))
                    {
                        // Built fresh per block. It maps locator addresses to store keys, ignoring
                        // case.
                        Dictionary<String, String> geekSquadDictionary = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

                        String storeAddress = string.Empty;
                        String storeKey = string.Empty;
                        String distanceTemp = string.Empty;
                        // Distance starts at 1000000, so only a parsed DIST of exactly 0 takes the
                        // direct path.
                        decimal distance = 1000000;
                        inStock = string.Empty;
                        storeAddress1 = string.Empty;
                        storeID = string.Empty;
                        // discard only collects ref output and is not read.
                        discard = string.Empty;
                        String item = itemMatches.ToString().Trim();

                        // The store number is the value of storeNumber= in a link, up to the next
                        // &.
                        storeID = Regex.Match(item, "storeNumber=(?<result>.+?)&", RegexOptions.IgnoreCase).Groups["result"].Value.ToString().Trim();

                        // The address is read only when there is no store number. A block with a
                        // number skips geocoding and keeps an empty address.
                        if (string.IsNullOrEmpty(storeID))
                        {
                            storeAddress1 = Regex.Match(item, "<span class=\"address\">(?<result>.+?)</span>", RegexOptions.IgnoreCase).Groups["result"].Value.ToString().Trim();
                        }

                        if (!string.IsNullOrEmpty(storeAddress1))
                        {
                            // The address is URL-encoded and sent to the geocoding service.
                            // Latitude and longitude are the values of the first <location>
                            // element in the XML reply, each made only of digits, minus signs and
                            // dots.
                            String encodedUrl = HttpUtility.UrlEncode(storeAddress1);
                            url = String.Format("http://maps.google.com/maps/api/geocode/xml?address={0}&region=US&sensor=false", encodedUrl);
                            String webDataClient = _webHelper.GetWebData(url, String.Empty, -1, ref discard, "GET", _url, ParsePageTypes.LocalStock);
                            String lat = Regex.Match(webDataClient, @"\<location\>\s*\<lat\>(?<lat>[0-9-\.]+?)\</lat\>\s*\<lng\>(?<lng>[0-9-\.]+?)\</lng\>\s*\</location\>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["lat"].Value.ToString().Trim();
                            String lng = Regex.Match(webDataClient, @"\<location\>\s*\<lat\>(?<lat>[0-9-\.]+?)\</lat\>\s*\<lng\>(?<lng>[0-9-\.]+?)\</lng\>\s*\</location\>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["lng"].Value.ToString().Trim();
                            // The coordinates are passed to the store-locator JSON feed, which is
                            // asked for 25 stores.
                            url = string.Format("http://www.lowes.com/IntegrationServices/resources/storeLocator/json/v2_0/stores?langId=-1&storeId=10702&catalogId=10051&place={0},{1}&count=25", lat, lng);
                            // Each locator store is the JSON text from "DIST" to
                            // "showProductLocations", matched without Singleline.
                            MatchCollection stores = Regex.Matches(_webHelper.GetWebData(url, String.Empty, -1, ref discard, "GET", _url, ParsePageTypes.LocalStock), "(?<result>\\{\"DIST\".+?\"showProductLocations\")", RegexOptions.IgnoreCase);
                            foreach (Match store in stores)
                            {
                                String storeJSON = store.ToString().Trim();
                                // Reset per locator store, so a store without DIST cannot reuse
                                // the previous store's distance.
                                distance = 1000000;
                                storeAddress = Regex.Match(storeJSON, "\"ADDR\":\"(?<result>.+?)\"", RegexOptions.IgnoreCase).Groups["result"].Value.ToString().Trim();
                                storeKey = Regex.Match(storeJSON, "\"KEY\":\"(?<result>.+?)\"", RegexOptions.IgnoreCase).Groups["result"].Value.ToString().Trim();
                                // DIST is parsed as a decimal number, so fractional values are
                                // accepted. A missing value keeps the starting value.
                                distanceTemp = Regex.Match(storeJSON, "\"DIST\":(?<result>.+?),", RegexOptions.IgnoreCase).Groups["result"].Value.ToString().Trim();
                                if (!string.IsNullOrEmpty(distanceTemp))
                                {
                                    distance = Decimal.Parse(distanceTemp, NumberStyles.Float, CultureInfo.InvariantCulture);
                                }

                                // Distance 0 means the store sits at the geocoded point, so its
                                // KEY becomes the ID and the scan stops.
                                if (distance == 0)
                                {
                                    storeID = storeKey;
                                    break;
                                }
                                else
                                {
                                    // Other stores are kept by locator address when both the
                                    // address and the key are present. Dictionary.Add throws if
                                    // the feed lists the same address twice.
                                    if (!string.IsNullOrEmpty(storeAddress) && !string.IsNullOrEmpty(storeKey))
                                    {
                                        geekSquadDictionary.Add(storeAddress, storeKey);
                                    }
                                }
                            }

                            // Fallback: the text before the first comma of the page address is
                            // looked up among locator addresses. For example, '100 Main St,
                            // Springfield' looks up '100 Main St'. A miss throws
                            // KeyNotFoundException, which is swallowed and leaves the ID empty.
                            if (string.IsNullOrEmpty(storeID))
                            {
                                try
                                {
                                    String cityName = Regex.Match(storeAddress1, "(?<result>.+?),", RegexOptions.IgnoreCase).Groups["result"].Value.ToString().Trim();
                                    storeID = geekSquadDictionary[cityName];
                                }
                                catch
                                {
                                }
                            }
                        }
                        // Stock is the seller's InStock expression over the block, whichever path
                        // found the ID.
                        inStock = _webHelper.EvaluateSellerLocalStockRegExGetFirstValue(sellerID, LocalStockRegExTypes.InStock, item);

                        // A bare 0 becomes Currently Unavailable; any other text is kept.
                        if (inStock.Equals("0"))
                        {
                            inStock = "Currently Unavailable";
                        }
                        found = false;
                        // Matching needs both ID and address to be equal, and there is no size
                        // check. Blocks with a store number have an empty address, so they match
                        // on ID alone in effect.
                        if (databaseLocalStockLocationContainer != null)
                        {
                            foreach (SellerLocation dbItem in databaseLocalStockLocationContainer)
                            {
                                if (dbItem.StoreID == storeID && dbItem.StoreAddress1 == storeAddress1)
                                {
                                    found = true;
                                    dbItem.StoreAddress1 = storeAddress1;
                                    dbItem.StoreAddress2 = storeAddress2;
                                    dbItem.StoreCity = storeCity;
                                    dbItem.StoreState = storeState;
                                    dbItem.StoreZip = storePostalCode;
                                    dbItem.StoreStockDescription = inStock;
                                    // The day range is copied as -1 because this branch never
                                    // assigns it.
                                    dbItem.NumberOfDaysMin = numberOfDaysMin;
                                    dbItem.NumberOfDaysMax = numberOfDaysMax;
                                    dbItem.StoreName = storeName;
                                    dbItem.StoreHoursMonday = storeHoursMonday;
                                    dbItem.StoreHoursTuesday = storeHoursTuesday;
                                    dbItem.StoreHoursWednesday = storeHoursWednesday;
                                    dbItem.StoreHoursThursday = storeHoursThursday;
                                    dbItem.StoreHoursFriday = storeHoursFriday;
                                    dbItem.StoreHoursSaturday = storeHoursSaturday;
                                    dbItem.StoreHoursSunday = storeHoursSunday;
                                    dbItem.StorePhone1 = storePhone1;
                                    dbItem.StorePhone2 = storePhone2;
                                    break;
                                }
                            }
                        }
                        if (!found)
                        {
                            SellerLocation temp = new SellerLocation();

                            try
                            {
                                // The next rank is the list size plus one.
                                newRank = databaseLocalStockLocationContainer.Count + 1;
                            }
                            catch
                            {
                                newRank = 1;
                            }
                            temp.StoreID = storeID;
                            temp.StoreRank = newRank;
                            temp.StoreAddress1 = storeAddress1;
                            temp.StoreAddress2 = storeAddress2;
                            temp.StoreCity = storeCity;
                            temp.StoreState = storeState;
                            temp.StoreZip = storePostalCode;
                            temp.StoreHoursMonday = storeHoursMonday;
                            temp.StoreHoursTuesday = storeHoursTuesday;
                            temp.StoreHoursWednesday = storeHoursWednesday;
                            temp.StoreHoursThursday = storeHoursThursday;
                            temp.StoreHoursFriday = storeHoursFriday;
                            temp.StoreHoursSaturday = storeHoursSaturday;
                            temp.StoreHoursSunday = storeHoursSunday;
                            temp.StorePhone1 = storePhone1;
                            temp.StorePhone2 = storePhone2;
                            temp.StoreStockDescription = inStock;
                            temp.NumberOfDaysMin = numberOfDaysMin;
                            temp.NumberOfDaysMax = numberOfDaysMax;
                            temp.StoreName = storeName;
                            databaseLocalStockLocationContainer.Add(temp);
                        }
                    }
                    parsedData.LocalProductInfo = databaseLocalStockLocationContainer.ConvertAll<WeldeMex.PriteRel.PSWS.SellerLocation>(ConvertSellerLocationWS_Local).ToArray();

                    break;
                // Single-store page: one store number and one pickup status, so this branch adds
                // at most one entry.
                case 988479:
                    try
                    {
                        // The store number is the digits of the hidden toStoreNumber input.
                        storeID = Regex.Match(webData, "<input type=\"hidden\" name=\"toStoreNumber\" value='(?<result>\\d+?)' >", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();
                    }
                    catch
                    {
                        storeID = string.Empty;
                    }
                    try
                    {
                        // The status is the in-stock message div that follows a STORE PICK UP or
                        // 'Pick Up In Store: ' label.
                        inStock = Regex.Match(webData, "<label for=\"storeAvaRadioBtn\\d+?\">(STORE PICK UP|Pick Up In Store: )</label>\\s*</div>\\s*<div class=\"button-bar-msg-in-stock\">(?<result>.+?)</div>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();
                    }
                    catch
                    {
                        inStock = string.Empty;
                    }
                    // Falls back to the not-available message div under the same label.
                    if (inStock == string.Empty)
                    {
                        try
                        {
                            inStock = Regex.Match(webData, "<label for=\"storeAvaRadioBtn\\d+?\">(STORE PICK UP|Pick Up In Store: )</label>\\s*</div>\\s*<div class=\"button-bar-msg-not-available\">(?<result>.+?)</div>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();
                        }
                        catch
                        {
                            inStock = string.Empty;
                        }
                    }
                    // Last resort: the first button-bar-* div of any kind under the label. When
                    // all three miss, the status stays empty.
                    if (String.IsNullOrEmpty(inStock))
                    {
                        try
                        {
                            inStock = Regex.Match(webData, "<label for=\"storeAvaRadioBtn\\d+?\">(STORE PICK UP|Pick Up In Store: )</label>\\s*</div>\\s*<div class=\"button-bar-.+?\">(?<result>.+?)</div>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();
                        }
                        catch
                        {
                            inStock = string.Empty;
                        }
                    }
                    found = false;
                    // The single store still goes through the merge, so the result holds one
                    // entry, possibly with an empty ID.
                    if (databaseLocalStockLocationContainer != null && databaseLocalStockLocationContainer.Count >= 1)
                    {
                        foreach (SellerLocation item in databaseLocalStockLocationContainer)
                        {
                            if (item.StoreID == storeID)
                            {
                                found = true;
                                item.StoreName = storeName;
                                item.StoreAddress1 = storeAddress1;
                                item.StoreAddress2 = string.Empty;
                                item.StoreCity = storeCity;
                                item.StoreState = storeState;
                                item.StoreZip = storePostalCode.ToString();
                                item.StoreStockDescription = inStock.ToString();
                                break;
                            }
                        }
                    }

                    if (!found)
                    {
                        SellerLocation temp = new SellerLocation();

                        try
                        {
                            // The only appended store gets rank 1.
                            newRank = databaseLocalStockLocationContainer.Count + 1;
                        }
                        catch
                        {
                            newRank = 1;
                        }

                        temp.StoreID = storeID;
                        temp.StoreName = storeName;
                        temp.StoreAddress1 = storeAddress1;
                        temp.StoreAddress2 = string.Empty;
                        temp.StoreCity = storeCity;
                        temp.StoreState = storeState;
                        temp.StoreZip = storePostalCode.ToString();
                        temp.StoreStockDescription = inStock.ToString();
                        temp.StoreRank = newRank;
                        databaseLocalStockLocationContainer.Add(temp);
                    }
                    parsedData.LocalProductInfo = databaseLocalStockLocationContainer.ConvertAll<WeldeMex.PriteRel.PSWS.SellerLocation>(ConvertSellerLocationWS_Local).ToArray();
                    break;
                case 680416:
                    // Exactly three slots are read. The suffixes 0_0 to 0_2 pair each stLocId with
                    // its pickupmessage.
                    String[] locationIDList = new String[3];
                    String[] pickupMessage = new String[3];
                    // A slot missing from the page gives an empty ID and message. All such slots
                    // merge into one entry with an empty ID.
                    locationIDList[0] = Regex.Match(webData, "\"stLocId_0_0\": \"(?<result>.+?)\"", RegexOptions.IgnoreCase).Groups["result"].Value.ToString().Trim();
                    locationIDList[1] = Regex.Match(webData, "\"stLocId_0_1\": \"(?<result>.+?)\"", RegexOptions.IgnoreCase).Groups["result"].Value.ToString().Trim();
                    locationIDList[2] = Regex.Match(webData, "\"stLocId_0_2\": \"(?<result>.+?)\"", RegexOptions.IgnoreCase).Groups["result"].Value.ToString().Trim();

                    pickupMessage[0] = Regex.Match(webData, "\"pickupmessage_0_0\": \"(?<result>.+?)\"", RegexOptions.IgnoreCase).Groups["result"].Value.ToString().Trim();
                    pickupMessage[1] = Regex.Match(webData, "\"pickupmessage_0_1\": \"(?<result>.+?)\"", RegexOptions.IgnoreCase).Groups["result"].Value.ToString().Trim();
                    pickupMessage[2] = Regex.Match(webData, "\"pickupmessage_0_2\": \"(?<result>.+?)\"", RegexOptions.IgnoreCase).Groups["result"].Value.ToString().Trim();

                    // Slots are processed in index order, so they are ranked 1 to 3 when their IDs
                    // differ.
                    for (int i = 0; i < 3; i++)
                    {
                        storeID = locationIDList[i].ToString().Trim();
                        inStock = pickupMessage[i].ToString().Trim();
                        found = false;
                        if (databaseLocalStockLocationContainer != null && databaseLocalStockLocationContainer.Count >= 1)
                        {
                            foreach (SellerLocation item in databaseLocalStockLocationContainer)
                            {
                                if (item.StoreID == storeID)
                                {
                                    found = true;
                                    item.StoreAddress1 = storeAddress1;
                                    item.StoreAddress2 = storeAddress2;
                                    item.StoreCity = storeCity;
                                    item.StoreState = storeState;
                                    item.StoreZip = storePostalCode;
                                    item.StoreStockDescription = inStock;
                                    item.StoreName = storeName;
                                    item.StorePhone1 = storePhone1;
                                    item.StorePhone2 = storePhone2;
                                    break;
                                }
                            }
                        }
                        if (!found)
                        {
                            SellerLocation temp = new SellerLocation();

                            try
                            {
                                // The next rank is the list size plus one.
                                newRank = databaseLocalStockLocationContainer.Count + 1;
                            }
                            catch
                            {
                                newRank = 1;
                            }

                            temp.StoreID = storeID;
                            temp.StoreRank = newRank;
                            temp.StoreAddress1 = storeAddress1;
                            temp.StoreAddress2 = storeAddress2;
                            temp.StoreCity = storeCity;
                            temp.StoreState = storeState;
                            temp.StoreZip = storePostalCode;
                            temp.StorePhone1 = storePhone1;
                            temp.StorePhone2 = storePhone2;
                            temp.StoreStockDescription = inStock;
                            temp.StoreName = storeName;
                            databaseLocalStockLocationContainer.Add(temp);
                        }
                    }
                    parsedData.LocalProductInfo = databaseLocalStockLocationContainer.ConvertAll<WeldeMex.PriteRel.PSWS.SellerLocation>(ConvertSellerLocationWS_Local).ToArray();
                    break;
                case 1224249:
                    // The base URL for per-store pages is the text between the Crawler URL comment
                    // markers.
                    String crawlerURL = Regex.Match(webData, "<!-----Crawler URL----->\\s*(?<result>.+?)\\s*<!-----Crawler URL END----->", RegexOptions.IgnoreCase).Groups["result"].ToString().Trim();
                    crawlerURL = crawlerURL.Replace("/00871/", string.Empty);
                    // Each selectStoreFromModal('<digits>') call in the page is one store. Its
                    // digits are both the store ID and the last path segment of the request.
                    foreach (Match storeLinkMatch in Regex.Matches(webData, "onclick=\"javascript:selectStoreFromModal\\('(?<result>\\d+?)'\\);", RegexOptions.IgnoreCase | RegexOptions.Singleline))
                    {
                        // The query string is cut off before the store number is appended. After
                        // the first pass no '?' is left, so this changes the URL only once. The >
                        // 0 check keeps a URL that starts with '?' unchanged.
                        if (crawlerURL.Contains("?"))
                        {
                            int queryIndex = crawlerURL.IndexOf("?");
                            if (queryIndex > 0)
                            {
                                crawlerURL = crawlerURL.Substring(0, queryIndex);
                            }
                        }
                        // The store page URL is the base, the number and a trailing slash; for
                        // example, a base ending in /p/ and store 123 gives …/p/123/.
                        String storeURL = string.Format("{0}{1}/", crawlerURL, storeLinkMatch.Groups["result"].ToString());
                        String storeURLOut = string.Empty;
                        String referer = string.Empty;
                        // One GET per store with page type BOPIS and an empty referer argument.
                        // storeURLOut receives the ref output and is not read.
                        String storeWebData = _webHelper.GetWebData(storeURL, string.Empty, sellerID, ref storeURLOut, "GET", referer, ParsePageTypes.BOPIS);
                        storeID = string.Empty;
                        storeName = string.Empty;
                        inStock = string.Empty;
                        storeCity = string.Empty;
                        storeState = string.Empty;
                        storePostalCode = string.Empty;
                        storeAddress1 = string.Empty;
                        try
                        {
                            storeID = storeLinkMatch.Groups["result"].ToString().Trim();
                        }
                        catch
                        {
                            storeID = string.Empty;
                        }
                        // A missing ID is logged with the seller and the time, and the store is
                        // still merged.
                        if (string.IsNullOrEmpty(storeID))
                        {
                            WeldeMex.PriteRel.ErrorManager.ErrorManager.LogError(new LocalStockCrawlerFailedParseException(String.Format("SellerID: {0} - Failed to Parse local stock storeID @ {1}", sellerID, DateTime.Now)));
                        }

                        try
                        {
                            // Stock is the text after 'In Store:' and a line break inside the
                            // availabilityHidden div, with optional <strong> tags around it. The
                            // pattern requires a space before <div.
                            inStock = Regex.Match(storeWebData, " <div class=\"availabilityHidden\".+?<div>\\s*In Store: <br />\\s*(<strong>)?(?<result>.+?)(</strong>)?\\s*</div>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();
                        }
                        catch
                        {
                            inStock = string.Empty;
                        }

                        // A missing status is logged the same way, and the store keeps an empty
                        // stock text.
                        if (string.IsNullOrEmpty(inStock))
                        {
                            WeldeMex.PriteRel.ErrorManager.ErrorManager.LogError(new LocalStockCrawlerFailedParseException(String.Format("SellerID: {0} - Failed to Parse local stock status @ {1}", sellerID, DateTime.Now)));
                        }

                        found = false;
                        // A repeated store number overwrites its earlier status.
                        if (databaseLocalStockLocationContainer != null && databaseLocalStockLocationContainer.Count >= 1)
                        {
                            foreach (SellerLocation item in databaseLocalStockLocationContainer)
                            {
                                if (item.StoreID == storeID)
                                {
                                    found = true;
                                    item.StoreName = storeName;
                                    item.StoreAddress1 = storeAddress1;
                                    item.StoreAddress2 = string.Empty;
                                    item.StoreCity = storeCity;
                                    item.StoreState = storeState;
                                    item.StoreZip = storePostalCode.ToString();
                                    item.StoreStockDescription = inStock.ToString();
                                    break;
                                }
                            }
                        }
                        if (!found)
                        {
                            SellerLocation temp = new SellerLocation();

                            try
                            {
                                // The next rank is the list size plus one.
                                newRank = databaseLocalStockLocationContainer.Count + 1;
                            }
                            catch
                            {
                                newRank = 1;
                            }

                            temp.StoreID = storeID;
                            temp.StoreName = storeName;
                            temp.StoreAddress1 = storeAddress1;
                            temp.StoreAddress2 = string.Empty;
                            temp.StoreCity = storeCity;
                            temp.StoreState = storeState;
                            temp.StoreZip = storePostalCode.ToString();
                            temp.StoreStockDescription = inStock.ToString();
                            temp.StoreRank = newRank;
                            databaseLocalStockLocationContainer.Add(temp);
                        }
                    }
                    parsedData.LocalProductInfo = databaseLocalStockLocationContainer.ConvertAll<WeldeMex.PriteRel.PSWS.SellerLocation>(ConvertSellerLocationWS_Local).ToArray();
                    break;
                case 1461006:
                    // Each row starts with a numeric first cell and runs to its </tr>.
                    foreach (Match rowMatch in Regex.Matches(webData, "(?<result><tr>\\s*<td>\\d+?</td>.+?</tr>)", RegexOptions.IgnoreCase | RegexOptions.Singleline))
                    {
                        storeID = string.Empty;
                        storeName = string.Empty;
                        inStock = string.Empty;
                        storeCity = string.Empty;
                        storeState = string.Empty;
                        storePostalCode = string.Empty;
                        storeAddress1 = string.Empty;
                        string rowString = string.Empty;
                        rowString = rowMatch.Groups["result"].ToString().Trim();
                        // First layout: the address cells after a script cell, ending with the ZIP
                        // cell. A ZIP+4 suffix sits outside the group, so 12345-6789 keeps 12345.
                        Match addressMatch = Regex.Match(rowString, "</script>\\s*</td>\\s*<td>(?<address1>.+?)</td>\\s*<td>(?<city>.+?)</td>\\s*<td>(?<state>\\w\\w)</td>\\s*<td>(?<postalCode>[0-9]+?)(-[0-9]+?)?</td>\\s*</tr>", RegexOptions.IgnoreCase);
                        // A zero-length Match means the cell layout missed, so the <address> block
                        // layout is tried instead.
                        if (addressMatch.Length < 1)
                        {
                            addressMatch = Regex.Match(rowString, "<div class=\"address\">\\s*<address>\\s*(?<address1>.+?)<br />\\s*(?<city>.+?),\\s*(?<state>\\w\\w)\\s*(?<postalCode>[0-9]+?)(-[0-9]+?)?\\s*</address>", RegexOptions.IgnoreCase);
                        }
                        storeAddress1 = addressMatch.Groups["address1"].Value.ToString().Trim();
                        if (!string.IsNullOrEmpty(storeAddress1))
                        {
                            // Street and city are proper-cased by LocalStoreHelper.ToProperCase
                            // only when non-empty.
                            storeAddress1 = LocalStoreHelper.ToProperCase(storeAddress1);
                        }
                        storeCity = addressMatch.Groups["city"].Value.ToString().Trim();
                        if (!string.IsNullOrEmpty(storeCity))
                        {
                            storeCity = LocalStoreHelper.ToProperCase(storeCity);
                        }
                        storeState = addressMatch.Groups["state"].Value.ToString().Trim();
                        storePostalCode = addressMatch.Groups["postalCode"].Value.ToString().Trim();
                        // The ID is built from the proper-cased street and the five-digit ZIP.
                        storeID = LocalStoreHelper.GetNormalizedStoreID(storeAddress1, storePostalCode);
                        // The leading numeric cell is read as the stock value only when an ID was
                        // built; otherwise the stock stays empty.
                        if (!string.IsNullOrEmpty(storeID))
                        {
                            try
                            {
                                // The stock text is that number as a string, kept unparsed.
                                inStock = Regex.Match(rowString, "<tr>\\s*<td>(?<result>\\d+?)</td>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();
                            }
                            catch
                            {
                            }
                        }
                        found = false;
                        // A repeated derived ID overwrites the earlier entry's address and stock.
                        if (databaseLocalStockLocationContainer != null && databaseLocalStockLocationContainer.Count >= 1)
                        {
                            foreach (SellerLocation item in databaseLocalStockLocationContainer)
                            {
                                if (item.StoreID == storeID)
                                {
                                    found = true;
                                    item.StoreName = storeName;
                                    item.StoreAddress1 = storeAddress1;
                                    item.StoreAddress2 = string.Empty;
                                    item.StoreCity = storeCity;
                                    item.StoreState = storeState;
                                    item.StoreZip = storePostalCode.ToString();
                                    item.StoreStockDescription = inStock;
                                    break;
                                }
                            }
                        }
                        if (!found)
                        {
                            SellerLocation temp = new SellerLocation();

                            try
                            {
                                // The next rank is the list size plus one.
                                newRank = databaseLocalStockLocationContainer.Count + 1;
                            }
                            catch
                            {
                                newRank = 1;
                            }

                            temp.StoreID = storeID;
                            temp.StoreName = storeName;
                            temp.StoreAddress1 = storeAddress1;
                            temp.StoreAddress2 = string.Empty;
                            temp.StoreCity = storeCity;
                            temp.StoreState = storeState;
                            temp.StoreZip = storePostalCode.ToString();
                            temp.StoreStockDescription = inStock;
                            temp.StoreRank = newRank;
                            databaseLocalStockLocationContainer.Add(temp);
                        }
                    }
                    parsedData.LocalProductInfo = databaseLocalStockLocationContainer.ConvertAll<WeldeMex.PriteRel.PSWS.SellerLocation>(ConvertSellerLocationWS_Local).ToArray();
                    break;
                case 1680116:
                    // Each tienda element up to its </li> is one store.
                    foreach (Match tiendaMatch in Regex.Matches(webData, "(?<result>class=\"tienda\".*?</li>)", RegexOptions.IgnoreCase | RegexOptions.Singleline))
                    {
                        storeName = string.Empty;
                        storeID = string.Empty;
                        storePhone1 = string.Empty;
                        storeFaxNumber = string.Empty;
                        storePhone2 = string.Empty;
                        inStock = string.Empty;
                        storeAddress1 = string.Empty;
                        storeAddress2 = string.Empty;
                        storeGeoPointY = 0;
                        storeGeoPointX = 0;

                        // The store ID is the five digits after CP in that element. An element
                        // without them gets an empty ID, and all such elements merge into one
                        // entry.
                        storeID = Regex.Match(tiendaMatch.Groups["result"].Value, "CP\\s*(?<result>\\d\\d\\d\\d\\d)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
                        // Every listed element counts as in stock; no per-store status is read.
                        inStock = "In Stock";

                        found = false;
                        // The update also copies phones and coordinates, which are empty or 0
                        // here.
                        if (databaseLocalStockLocationContainer != null && databaseLocalStockLocationContainer.Count >= 1)
                        {
                            foreach (SellerLocation item in databaseLocalStockLocationContainer)
                            {
                                if (item.StoreID == storeID)
                                {
                                    found = true;
                                    item.StoreAddress1 = storeAddress1;
                                    item.StoreAddress2 = storeAddress2;
                                    item.StoreCity = storeCity;
                                    item.StoreState = storeState;
                                    item.StoreZip = storePostalCode;
                                    item.StoreStockDescription = inStock;
                                    item.StoreName = storeName;
                                    item.StorePhone1 = storePhone1;
                                    item.StorePhone2 = storePhone2;
                                    item.GeoPointX = storeGeoPointX;
                                    item.GeoPointY = storeGeoPointY;
                                    break;
                                }
                            }
                        }
                        if (!found)
                        {
                            SellerLocation temp = new SellerLocation();

                            try
                            {
                                // The next rank is the list size plus one.
                                newRank = databaseLocalStockLocationContainer.Count + 1;
                            }
                            catch
                            {
                                newRank = 1;
                            }

                            temp.StoreID = storeID;
                            temp.StoreRank = newRank;
                            temp.StoreAddress1 = storeAddress1;
                            temp.StoreAddress2 = storeAddress2;
                            temp.StoreCity = storeCity;
                            temp.StoreState = storeState;
                            temp.StoreZip = storePostalCode;
                            temp.StorePhone1 = storePhone1;
                            temp.StorePhone2 = storePhone2;
                            temp.StoreStockDescription = inStock;
                            temp.StoreName = storeName;
                            databaseLocalStockLocationContainer.Add(temp);
                        }
                    }
                    parsedData.LocalProductInfo = databaseLocalStockLocationContainer.ConvertAll<WeldeMex.PriteRel.PSWS.SellerLocation>(ConvertSellerLocationWS_Local).ToArray();
                    break;
                case 1988293:
                    // All backslashes are removed from the page first, so escaped quotes in
                    // embedded markup read as plain quotes for the patterns below.
                    webData = webData.Replace("\\", string.Empty);
                    storeName = string.Empty;
                    storeID = string.Empty;
                    storePhone1 = string.Empty;
                    storePhone2 = string.Empty;
                    storeFaxNumber = string.Empty;
                    storeHoursMonday = string.Empty;
                    storeHoursTuesday = string.Empty;
                    storeHoursWednesday = string.Empty;
                    storeHoursThursday = string.Empty;
                    storeHoursFriday = string.Empty;
                    storeHoursSaturday = string.Empty;
                    storeHoursSunday = string.Empty;
                    inStock = string.Empty;
                    storeAddress1 = string.Empty;
                    storeAddress2 = string.Empty;
                    storeGeoPointX = 0;
                    storeGeoPointY = 0;

                    try
                    {
                        // Single-store page: the ID is the text of the <selveria> element.
                        storeID = Regex.Match(webData, "<selveria>(?<result>.+?)</selveria>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();
                    }
                    catch
                    {
                        storeID = string.Empty;
                    }
                    // Stock is the text of the green delivery-information span; when it is
                    // missing, the status is empty.
                    inStock = Regex.Match(webData, "<span class=\"green frontend_detail_delivery_information\">(?<result>.+?)</span>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim();

                    found = false;
                    // The single store still goes through the merge, so the result holds one
                    // entry.
                    if (databaseLocalStockLocationContainer != null && databaseLocalStockLocationContainer.Count >= 1)
                    {
                        foreach (SellerLocation item in databaseLocalStockLocationContainer)
                        {
                            if (item.StoreID == storeID)
                            {
                                found = true;
                                item.StoreAddress1 = storeAddress1;
                                item.StoreAddress2 = storeAddress2;
                                item.StoreCity = storeCity;
                                item.StoreState = storeState;
                                item.StoreZip = storePostalCode;
                                item.StoreStockDescription = inStock;
                                item.StoreName = storeName;
                                item.StorePhone1 = storePhone1;
                                item.StorePhone2 = storePhone2;
                                item.GeoPointX = storeGeoPointX;
                                item.GeoPointY = storeGeoPointY;
                                break;
                            }
                        }
                    }
                    if (!found)
                    {
                        SellerLocation temp = new SellerLocation();

                        try
                        {
                            // The only appended store gets rank 1.
                            newRank = databaseLocalStockLocationContainer.Count + 1;
                        }
                        catch
                        {
                            newRank = 1;
                        }

                        temp.StoreID = storeID;
                        temp.StoreRank = newRank;
                        temp.StoreAddress1 = storeAddress1;
                        temp.StoreAddress2 = storeAddress2;
                        temp.StoreCity = storeCity;
                        temp.StoreState = storeState;
                        temp.StoreZip = storePostalCode;
                        temp.StorePhone1 = storePhone1;
                        temp.StorePhone2 = storePhone2;
                        temp.StoreStockDescription = inStock;
                        temp.StoreName = storeName;
                        databaseLocalStockLocationContainer.Add(temp);
                    }
                    parsedData.LocalProductInfo = databaseLocalStockLocationContainer.ConvertAll<WeldeMex.PriteRel.PSWS.SellerLocation>(ConvertSellerLocationWS_Local).ToArray();
                    break;
                // Both seller IDs share this body: blocks between START STORE STOCK DATA and END
                // STORE STOCK DATA markers, each with storeId and stockDesc elements.
                case 1518557:
                case 4381826:
                    System.Text.RegularExpressions.Regex opticMallLocalStockRegex = new System.Text.RegularExpressions.Regex(@"START STORE STOCK DATA.+?END STORE STOCK DATA", System.Text.RegularExpressions.RegexOptions.Singleline);
                    System.Text.RegularExpressions.MatchCollection opticMallStoreNodeMatches = opticMallLocalStockRegex.Matches(webData);

                    foreach (System.Text.RegularExpressions.Match storeNodeMatch in opticMallStoreNodeMatches)
                    {
                        //Initialize values.
                        storeName = string.Empty;
                        storeID = string.Empty;
                        storePhone1 = string.Empty;
                        storePhone2 = string.Empty;
                        storeFaxNumber = string.Empty;
                        storeHoursMonday = string.Empty;
                        storeHoursTuesday = string.Empty;
                        storeHoursWednesday = string.Empty;
                        storeHoursThursday = string.Empty;
                        storeHoursFriday = string.Empty;
                        storeHoursSaturday = string.Empty;
                        storeHoursSunday = string.Empty;
                        inStock = string.Empty;
                        storeAddress1 = string.Empty;
                        storeAddress2 = string.Empty;
                        storeGeoPointX = 0;
                        storeGeoPointY = 0;

                        string caTemp = string.Empty;
                        // The block text, with String.Empty as SafeCast's fallback.
                        caTemp = SafeCast.GetValue(storeNodeMatch.Value, string.Empty);

                        System.Text.RegularExpressions.Regex storeIdNode = new System.Text.RegularExpressions.Regex("<storeId>(?<match>[^<]+)</storeId>", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline);
                        // The ID is the storeId element's text. A block without one gets an empty
                        // ID.
                        storeID = storeIdNode.Match(caTemp).Groups["match"].Value.Trim();

                        System.Text.RegularExpressions.Regex stockDescription = new System.Text.RegularExpressions.Regex("<stockDesc>(?<match>[^<]+)</stockDesc>", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline);
                        // Stock is the stockDesc element's text, kept as written.
                        inStock = stockDescription.Match(caTemp).Groups["match"].Value.Trim();

                        found = false;
                        // The update copies phones and coordinates as well, all empty or 0 here.
                        if (databaseLocalStockLocationContainer != null && databaseLocalStockLocationContainer.Count >= 1)
                        {
                            foreach (SellerLocation item in databaseLocalStockLocationContainer)
                            {
                                if (item.StoreID == storeID)
                                {
                                    found = true;
                                    item.StoreAddress1 = storeAddress1;
                                    item.StoreAddress2 = storeAddress2;
                                    item.StoreCity = storeCity;
                                    item.StoreState = storeState;
                                    item.StoreZip = storePostalCode;
                                    item.StoreStockDescription = inStock;
                                    item.StoreName = storeName;
                                    item.StorePhone1 = storePhone1;
                                    item.StorePhone2 = storePhone2;
                                    item.GeoPointX = storeGeoPointX;
                                    item.GeoPointY = storeGeoPointY;
                                    break;
                                }
                            }
                        }
                        if (!found)
                        {
                            SellerLocation temp = new SellerLocation();

                            try
                            {
                                // The next rank is the list size plus one.
                                newRank = databaseLocalStockLocationContainer.Count + 1;
                            }
                            catch
                            {
                                newRank = 1;
                            }

                            temp.StoreID = storeID;
                            temp.StoreRank = newRank;
                            temp.StoreAddress1 = storeAddress1;
                            temp.StoreAddress2 = storeAddress2;
                            temp.StoreCity = storeCity;
                            temp.StoreState = storeState;
                            temp.StoreZip = storePostalCode;
                            temp.StorePhone1 = storePhone1;
                            temp.StorePhone2 = storePhone2;
                            temp.StoreStockDescription = inStock;
                            temp.StoreName = storeName;
                            databaseLocalStockLocationContainer.Add(temp);
                        }
                    }
                    parsedData.LocalProductInfo = databaseLocalStockLocationContainer.ConvertAll<WeldeMex.PriteRel.PSWS.SellerLocation>(ConvertSellerLocationWS_Local).ToArray();
                    break;
                case 3843200:
                    // Each JSON object from {"exist" to its "phones": key. The tempered token
                    // stops one match from running into the next "exist".
                    foreach (Match itemMatches in Regex.Matches(webData, "{\"exist\"((?!\"exist\").)*\"phones\":", RegexOptions.IgnoreCase | RegexOptions.Singleline))
                    {
                        storeID = string.Empty;
                        storeName = string.Empty;
                        inStock = string.Empty;
                        storeCity = string.Empty;
                        storeState = string.Empty;
                        storePostalCode = string.Empty;
                        storeAddress1 = string.Empty;
                        string temp = itemMatches.ToString();

                        // The store ID is the raw store_id value up to the next comma, including
                        // quotes if the value is quoted.
                        storeID = Regex.Match(temp, "\"store_id\":(?<match>[^,]+),", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["match"].Value.Trim();
                        // A positive exist count becomes In stock. 0 stays as the text 0, and an
                        // empty value stays empty. The pattern captures only digits, but a run
                        // longer than Int32 allows makes int.Parse throw OverflowException.
                        inStock = Regex.Match(temp, "\"exist\":(?<match>\\d+),", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["match"].Value.Trim();
                        if (!string.IsNullOrEmpty(inStock) && int.Parse(inStock) > 0)
                        {
                            inStock = "In stock";
                        }

                        found = false;
                        // A repeated store_id overwrites the earlier entry's stock text.
                        if (databaseLocalStockLocationContainer != null && databaseLocalStockLocationContainer.Count >= 1)
                        {
                            foreach (SellerLocation item in databaseLocalStockLocationContainer)
                            {
                                if (item.StoreID == storeID)
                                {
                                    found = true;
                                    item.StoreName = storeName;
                                    item.StoreAddress1 = storeAddress1;
                                    item.StoreAddress2 = string.Empty;
                                    item.StoreCity = storeCity;
                                    item.StoreState = storeState;
                                    item.StoreZip = storePostalCode.ToString();
                                    item.StoreStockDescription = inStock.ToString();
                                    break;
                                }
                            }
                        }
                        if (!found)
                        {
                            SellerLocation temp2 = new SellerLocation();

                            try
                            {
                                // The next rank is the list size plus one.
                                newRank = databaseLocalStockLocationContainer.Count + 1;
                            }
                            catch
                            {
                                newRank = 1;
                            }

                            temp2.StoreID = storeID;
                            temp2.StoreName = storeName;
                            temp2.StoreAddress1 = storeAddress1;
                            temp2.StoreAddress2 = string.Empty;
                            temp2.StoreCity = storeCity;
                            temp2.StoreState = storeState;
                            temp2.StoreZip = storePostalCode.ToString();
                            temp2.StoreStockDescription = inStock.ToString();
                            temp2.StoreRank = newRank;
                            databaseLocalStockLocationContainer.Add(temp2);
                        }
                    }
                    parsedData.LocalProductInfo = databaseLocalStockLocationContainer.ConvertAll<WeldeMex.PriteRel.PSWS.SellerLocation>(ConvertSellerLocationWS_Local).ToArray();
                    break;
                case 3019418:
                    // Stores are seeded from marker elements ending in ';Call for Availability',
                    // keyed by the text before that suffix. Dictionary.Add throws if a key
                    // repeats.
                    Dictionary<String, String> saksOFF5thDictionary = new Dictionary<string, string>();
                    foreach (Match item in Regex.Matches(webData, "<selveriaLocalStoresFound>(?<result>.+?);Call for Availability</selveriaLocalStoresFound>", RegexOptions.IgnoreCase))
                    {
                        saksOFF5thDictionary.Add(item.Groups["result"].Value.ToString(), "Call for Availability");
                    }
                    // lookUp is declared here and is also used by the next case.
                    String lookUp = string.Empty;
                    foreach (Match itemMatches in Regex.Matches(webData, "(?<result><div class=\"quantityInStore\".+?</div>)", RegexOptions.IgnoreCase | RegexOptions.Singleline))
                    {
                        storeID = string.Empty;
                        inStock = string.Empty;
                        lookUp = itemMatches.Groups["result"].Value.ToString().Trim();

                        // Stock is the seller's InStock expression over one quantityInStore div.
                        inStock = _webHelper.EvaluateSellerLocalStockRegExGetFirstValue(sellerID, LocalStockRegExTypes.InStock, lookUp);

                        // This message is rewritten to the same wording the seeded entries use.
                        if (inStock.Equals("Check Availability with your store"))
                        {
                            inStock = "Call for Availability";
                        }
                        // The store number is the digits of the storeInfoBox span's data
                        // attribute.
                        String storeNumber = Regex.Match(lookUp, "<span class=\"storeInfoBox\" data=\"(?<result>\\d+?)\"").Groups["result"].Value.ToString().Trim();
                        // Parsing and printing again drops leading zeros, so 0042 becomes 42. A
                        // block without a number is skipped.
                        Int32 storeNumberInt;
                        if (!Int32.TryParse(storeNumber, out storeNumberInt))
                        {
                            continue;
                        }
                        storeID = storeNumberInt.ToString().Trim();

                        // The indexer overwrites a seeded key or adds a new one.
                        try
                        {
                            saksOFF5thDictionary[storeID] = inStock;
                        }
                        catch
                        {
                            saksOFF5thDictionary.Add(storeID, inStock);
                        }
                    }

                    // Merging from the dictionary gives each key one entry, with the shared, empty
                    // address fields.
                    foreach (KeyValuePair<String, String> saksResults in saksOFF5thDictionary)
                    {
                        found = false;
                        if (databaseLocalStockLocationContainer != null && databaseLocalStockLocationContainer.Count >= 1)
                        {
                            foreach (SellerLocation item in databaseLocalStockLocationContainer)
                            {
                                if (item.StoreID == saksResults.Key)
                                {
                                    found = true;
                                    item.StoreName = storeName;
                                    item.StoreAddress1 = storeAddress1;
                                    item.StoreAddress2 = string.Empty;
                                    item.StoreCity = storeCity;
                                    item.StoreState = storeState;
                                    item.StoreZip = storePostalCode.ToString();
                                    item.StoreStockDescription = saksResults.Value.ToString();
                                    break;
                                }
                            }
                        }
                        if (!found)
                        {
                            SellerLocation temp = new SellerLocation();

                            try
                            {
                                // The next rank is the list size plus one.
                                newRank = databaseLocalStockLocationContainer.Count + 1;
                            }
                            catch
                            {
                                newRank = 1;
                            }

                            temp.StoreID = saksResults.Key;
                            temp.StoreName = storeName;
                            temp.StoreAddress1 = storeAddress1;
                            temp.StoreAddress2 = string.Empty;
                            temp.StoreCity = storeCity;
                            temp.StoreState = storeState;
                            temp.StoreZip = storePostalCode.ToString();
                            temp.StoreStockDescription = saksResults.Value.ToString();
                            temp.StoreRank = newRank;
                            databaseLocalStockLocationContainer.Add(temp);
                        }
                    }
                    parsedData.LocalProductInfo = databaseLocalStockLocationContainer.ConvertAll<WeldeMex.PriteRel.PSWS.SellerLocation>(ConvertSellerLocationWS_Local).ToArray();
                    break;
                case 3842261: //Tehnosila.ru
                    String oddPlace = string.Empty;
                    // An extra GET of the seller's store-directory page, fetched through
                    // WebAccess.GetWebData; oddPlace receives the ref output and is not read.
                    String webDataTemporary = WebAccess.GetWebData(@"http://www.tehnosila.ru/info/stores", String.Empty, sellerID, ref oddPlace, "GET", String.Empty, ParsePageTypes.LocalStock);
                    Dictionary<String, String> tehmosilaStoreDictionary = new Dictionary<string, string>();

                    // Every store name in the directory is seeded as Out of Stock, so stores
                    // absent from the product page are still reported. Dictionary.Add throws on a
                    // repeated name.
                    foreach (Match item in Regex.Matches(webDataTemporary, "<div class=\"name-column\">\\s*<a href=\"http://www.tehnosila.ru/info/stores/\\d*?\">\\s*(?<result>[^<]+?)\\s*</a>\\s*</div>", RegexOptions.IgnoreCase))
                    {
                        tehmosilaStoreDictionary.Add(item.Groups["result"].Value.ToString(), "Out of Stock");
                    }

                    // Each row div up to its two closing divs is one store on the product page.
                    foreach (Match itemMatches in Regex.Matches(webData, "(?<result><div class=\"row\">.+?</div>\\s*</div>)", RegexOptions.IgnoreCase | RegexOptions.Singleline))
                    {
                        storeID = string.Empty;
                        storeName = string.Empty;
                        inStock = string.Empty;
                        storeCity = string.Empty;
                        storeState = string.Empty;
                        storePostalCode = string.Empty;
                        storeAddress1 = string.Empty;
                        lookUp = string.Empty;
                        lookUp = itemMatches.Groups["result"].ToString().Trim();
                        // The key is the title text after its last comma; for example, 'City, Mall
                        // Name' gives 'Mall Name'. A title without a comma gives an empty key.
                        storeID = Regex.Match(lookUp, "<span class=\"title\">.+,(?<result>.+?)</span>", RegexOptions.IgnoreCase).Groups["result"].Value.ToString().Trim();

                        // Only rows with a key update the dictionary. A key that matches a seeded
                        // name replaces Out of Stock, and any other key is added.
                        if (!string.IsNullOrEmpty(storeID))
                        {
                            inStock = _webHelper.EvaluateSellerLocalStockRegExGetFirstValue(sellerID, LocalStockRegExTypes.InStock, lookUp);
                            tehmosilaStoreDictionary[storeID] = inStock;
                        }
                    }

                    // Each directory or product-page key becomes one entry, with empty name and
                    // address fields.
                    foreach (KeyValuePair<String, String> kirkResults in tehmosilaStoreDictionary)
                    {
                        found = false;
                        if (databaseLocalStockLocationContainer != null && databaseLocalStockLocationContainer.Count >= 1)
                        {
                            foreach (SellerLocation item in databaseLocalStockLocationContainer)
                            {
                                if (item.StoreID == kirkResults.Key)
                                {
                                    found = true;
                                    item.StoreName = storeName;
                                    item.StoreAddress1 = storeAddress1;
                                    item.StoreAddress2 = string.Empty;
                                    item.StoreCity = storeCity;
                                    item.StoreState = storeState;
                                    item.StoreZip = storePostalCode.ToString();
                                    item.StoreStockDescription = kirkResults.Value.ToString();
                                    break;
                                }
                            }
                        }
                        if (!found)
                        {
                            SellerLocation temp = new SellerLocation();

                            try
                            {
                                // The next rank is the list size plus one.
                                newRank = databaseLocalStockLocationContainer.Count + 1;
                            }
                            catch
                            {
                                newRank = 1;
                            }

                            temp.StoreID = kirkResults.Key;
                            temp.StoreName = storeName;
                            temp.StoreAddress1 = storeAddress1;
                            temp.StoreAddress2 = string.Empty;
                            temp.StoreCity = storeCity;
                            temp.StoreState = storeState;
                            temp.StoreZip = storePostalCode.ToString();
                            temp.StoreStockDescription = kirkResults.Value.ToString();
                            temp.StoreRank = newRank;
                            databaseLocalStockLocationContainer.Add(temp);
                        }
                    }
                    parsedData.LocalProductInfo = databaseLocalStockLocationContainer.ConvertAll<WeldeMex.PriteRel.PSWS.SellerLocation>(ConvertSellerLocationWS_Local).ToArray();
                    break;
                case 3924475: //Falabella.com
                    String regions = Regex.Match(webData, "<option value=\"\">Region</option>\\s*(?<result>.+?)\\s*</select>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();
                    // The product SKU is the word text after a productsku tag; it is the same for
                    // every request.
                    String productSKU = Regex.Match(webData, "<productsku>(?<result>\\w+)<productsku>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim();

                    // Each numeric option value in the page is sent as selectRegion, and each
                    // response lists that region's pickup stores.
                    foreach (Match storeIDMatch in Regex.Matches(webData, "<option value=\"(?<result>\\d+)\">[^<]+</option>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
                    {
                        String url4 = "http://www.falabella.com/falabella-cl/browse/includes/defaultShippingMethod.jsp?isOnChcekOut=false&isPickUp=true";
                        // A form body with quantity 1, the SKU and the region value; the other
                        // fields are fixed text.
                        String dataParam = String.Format("quantity=1&skuId={0}&region=undefined&ciudad=undefined&comuna=undefined&showPage=productDetailShippingInfo.jsp&productName=undefined&selectRegion={1}", productSKU, storeIDMatch.Groups["result"].Value);
                        String output2 = string.Empty;
                        // _url is passed both by ref and as the referer-position argument, so the
                        // call may replace _url for later requests.
                        String tempWebData3 = _webHelper.GetWebData(url4, dataParam, 3925532, ref _url, "POST", _url, ParsePageTypes.BOPIS);

                        // Each store in the response runs from a columna1 div to the columna4 div.
                        foreach (Match itemMatches in Regex.Matches(tempWebData3, "(?<result><div class=\"columna1\">.+?<div class=\"columna4\">)", RegexOptions.IgnoreCase | RegexOptions.Singleline))
                        {
                            storeID = string.Empty;
                            storeName = string.Empty;
                            inStock = string.Empty;
                            storeCity = string.Empty;
                            storeState = string.Empty;
                            storePostalCode = string.Empty;
                            storeAddress1 = string.Empty;
                            string masterString = itemMatches.Groups["result"].Value;
                            try
                            {
                                // The ID is the highlighted destacado text with spaces removed and
                                // upper-cased; for example, Store North becomes STORENORTH.
                                storeID = Regex.Match(masterString, "<span class=\"destacado\">(?<result>[^<]+)</span>", RegexOptions.IgnoreCase).Groups["result"].Value.Replace(" ", String.Empty).Trim().ToUpper();
                            }
                            catch
                            {
                                storeID = string.Empty;
                            }
                            // A missing ID is only logged; the store is still merged.
                            if (string.IsNullOrEmpty(storeID))
                            {
                                WeldeMex.PriteRel.ErrorManager.ErrorManager.LogError(new LocalStockCrawlerFailedParseException(String.Format("SellerID: {0} - Failed to Parse local stock storeID @ {1}", sellerID, DateTime.Now)));
                            }

                            // Stock is read from the response starting at this store block, so each
                            // store gets the first status at or after its own block.
                            inStock = _webHelper.EvaluateSellerLocalStockRegExGetFirstValue(sellerID, LocalStockRegExTypes.InStock, tempWebData3.Substring(itemMatches.Index));

                            if (string.IsNullOrEmpty(inStock))
                            {
                                WeldeMex.PriteRel.ErrorManager.ErrorManager.LogError(new LocalStockCrawlerFailedParseException(String.Format("SellerID: {0} - Failed to Parse local stock status @ {1}", sellerID, DateTime.Now)));
                            }

                            found = false;
                            // A store listed under several regions overwrites its earlier entry,
                            // so the last region's status wins.
                            if (databaseLocalStockLocationContainer != null && databaseLocalStockLocationContainer.Count >= 1)
                            {
                                foreach (SellerLocation item in databaseLocalStockLocationContainer)
                                {
                                    if (item.StoreID == storeID)
                                    {
                                        found = true;
                                        item.StoreName = storeName;
                                        item.StoreAddress1 = storeAddress1;
                                        item.StoreAddress2 = string.Empty;
                                        item.StoreCity = storeCity;
                                        item.StoreState = storeState;
                                        item.StoreZip = storePostalCode.ToString();
                                        item.StoreStockDescription = inStock.ToString();
                                        break;
                                    }
                                }
                            }
                            if (!found)
                            {
                                SellerLocation temp = new SellerLocation();

                                try
                                {
                                    // The next rank is the list size plus one.
                                    newRank = databaseLocalStockLocationContainer.Count + 1;
                                }
                                catch
                                {
                                    newRank = 1;
                                }

                                temp.StoreID = storeID;
                                temp.StoreName = storeName;
                                temp.StoreAddress1 = storeAddress1;
                                temp.StoreAddress2 = string.Empty;
                                temp.StoreCity = storeCity;
                                temp.StoreState = storeState;
                                temp.StoreZip = storePostalCode.ToString();
                                temp.StoreStockDescription = inStock.ToString();
                                temp.StoreRank = newRank;
                                databaseLocalStockLocationContainer.Add(temp);
                            }
                        }
                    }
                    parsedData.LocalProductInfo = databaseLocalStockLocationContainer.ConvertAll<WeldeMex.PriteRel.PSWS.SellerLocation>(ConvertSellerLocationWS_Local).ToArray();
                    break;
                // Same flow as the previous case against a different site path. Here the store ID
                // keeps its original case.
                case 3925532: //Falabella.com
                    String regions2 = Regex.Match(webData, "<option value=\"\">Region</option>\\s*(?<result>.+?)\\s*</select>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();
                    String productSKU2 = Regex.Match(webData, "<productsku>(?<result>\\w+)<productsku>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim();

                    foreach (Match storeIDMatch in Regex.Matches(webData, "<option value=\"(?<result>\\d+)\">[^<]+</option>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
                    {
                        String url4 = "http://www.falabella.com.co/falabella-co/browse/includes/defaultShippingMethod.jsp?isOnChcekOut=false&isPickUp=true";
                        String dataParam = String.Format("quantity=1&skuId={0}&region=undefined&ciudad=undefined&comuna=undefined&showPage=productDetailShippingInfo.jsp&productName=undefined&selectRegion={1}", productSKU2, storeIDMatch.Groups["result"].Value);
                        String output2 = string.Empty;
                        // The same by-ref use of _url as in the previous case.
                        String tempWebData3 = _webHelper.GetWebData(url4, dataParam, 3925532, ref _url, "POST", _url, ParsePageTypes.BOPIS);

                        foreach (Match itemMatches in Regex.Matches(tempWebData3, "(?<result><div class=\"columna1\">.+?<div class=\"columna4\">)", RegexOptions.IgnoreCase | RegexOptions.Singleline))
                        {
                            storeID = string.Empty;
                            storeName = string.Empty;
                            inStock = string.Empty;
                            storeCity = string.Empty;
                            storeState = string.Empty;
                            storePostalCode = string.Empty;
                            storeAddress1 = string.Empty;
                            string masterString = itemMatches.Groups["result"].Value;
                            try
                            {
                                // Spaces are removed without upper-casing, so IDs differ in case
                                // from those of the previous case.
                                storeID = Regex.Match(masterString, "<span class=\"destacado\">(?<result>[^<]+)</span>", RegexOptions.IgnoreCase).Groups["result"].Value.Replace(" ", String.Empty).Trim();
                            }
                            catch
                            {
                                storeID = string.Empty;
                            }
                            if (string.IsNullOrEmpty(storeID))
                            {
                                WeldeMex.PriteRel.ErrorManager.ErrorManager.LogError(new LocalStockCrawlerFailedParseException(String.Format("SellerID: {0} - Failed to Parse local stock storeID @ {1}", sellerID, DateTime.Now)));
                            }

                            // As before, the status is read from the response starting at the
                            // block.
                            inStock = _webHelper.EvaluateSellerLocalStockRegExGetFirstValue(sellerID, LocalStockRegExTypes.InStock, tempWebData3.Substring(itemMatches.Index));

                            if (string.IsNullOrEmpty(inStock))
                            {
                                WeldeMex.PriteRel.ErrorManager.ErrorManager.LogError(new LocalStockCrawlerFailedParseException(String.Format("SellerID: {0} - Failed to Parse local stock status @ {1}", sellerID, DateTime.Now)));
                            }

                            found = false;
                            // A store repeated across regions is overwritten by the later region.
                            if (databaseLocalStockLocationContainer != null && databaseLocalStockLocationContainer.Count >= 1)
                            {
                                foreach (SellerLocation item in databaseLocalStockLocationContainer)
                                {
                                    if (item.StoreID == storeID)
                                    {
                                        found = true;
                                        item.StoreName = storeName;
                                        item.StoreAddress1 = storeAddress1;
                                        item.StoreAddress2 = string.Empty;
                                        item.StoreCity = storeCity;
                                        item.StoreState = storeState;
                                        item.StoreZip = storePostalCode.ToString();
                                        item.StoreStockDescription = inStock.ToString();
                                        break;
                                    }
                                }
                            }
                            if (!found)
                            {
                                SellerLocation temp = new SellerLocation();

                                try
                                {
                                    // The next rank is the list size plus one.
                                    newRank = databaseLocalStockLocationContainer.Count + 1;
                                }
                                catch
                                {
                                    newRank = 1;
                                }

                                temp.StoreID = storeID;
                                temp.StoreName = storeName;
                                temp.StoreAddress1 = storeAddress1;
                                temp.StoreAddress2 = string.Empty;
                                temp.StoreCity = storeCity;
                                temp.StoreState = storeState;
                                temp.StoreZip = storePostalCode.ToString();
                                temp.StoreStockDescription = inStock.ToString();
                                temp.StoreRank = newRank;
                                databaseLocalStockLocationContainer.Add(temp);
                            }
                        }
                    }
                    parsedData.LocalProductInfo = databaseLocalStockLocationContainer.ConvertAll<WeldeMex.PriteRel.PSWS.SellerLocation>(ConvertSellerLocationWS_Local).ToArray();
                    break;
                case 4119971:
                    // Each list item holds a store name span followed by one pdispo span. The
                    // tempered token keeps a match inside one item.
                    String tempRegex3 = "<li>\\s*<span>[^<]+</span>\\s*<span class=\"pdispo\">((?!<span class=\"pdispo\">).)*\\s*</span>\\s*</li>";
                    foreach (Match itemMatches in Regex.Matches(webData, tempRegex3, RegexOptions.IgnoreCase | RegexOptions.Singleline))
                    {
                        String storeMatch2 = itemMatches.ToString();
                        storeID = string.Empty;
                        storeName = string.Empty;
                        inStock = string.Empty;
                        storeCity = string.Empty;
                        storePostalCode = string.Empty;
                        storeAddress1 = string.Empty;
                        String city = "<li>\\s*<span>(?<match>[^<]+)</span>\\s*<span class=\"pdispo\">";
                        String stock = "<span class=\"rond-vert\"></span>\\s*(?<match>.+?)\\s*</span>";
                        // A JSON template keyed by store name. Its {0} is replaced by the name,
                        // and the result is matched against the whole page to find that store's
                        // address, postal code and city.
                        String newFormat = "\"Libelle\":\"{0}\",\"Adresse\":\"(?<address>[^\"]+)\",\"CodePostal\":\"(?<zip>\\d+)\",\"Ville\":\"(?<city>[^\"]+)\"";
                        // The store name is the first span's text in the list item.
                        storeName = Regex.Match(storeMatch2, city, RegexOptions.IgnoreCase).Groups["match"].Value;
                        // Stock is the text after the green dot span; an item without that dot
                        // gets an empty status.
                        inStock = Regex.Match(storeMatch2, stock, RegexOptions.IgnoreCase).Groups["match"].Value;
                        newFormat = String.Format(newFormat, Regex.Escape(storeName));
                        storeCity = Regex.Match(webData, newFormat, RegexOptions.IgnoreCase).Groups["city"].Value;
                        storePostalCode = Regex.Match(webData, newFormat, RegexOptions.IgnoreCase).Groups["zip"].Value;
                        storeAddress1 = Regex.Match(webData, newFormat, RegexOptions.IgnoreCase).Groups["address"].Value;
                        // Each space-separated token is capitalised and lower-cased after its
                        // first letter, and empty tokens from double spaces are skipped.
                        String[] tokens = storeAddress1.Split(' ');
                        storeAddress1 = String.Empty;
                        foreach (String tok in tokens)
                        {
                            if (tok.Length == 0)
                            {
                                continue;
                            }
                            char ch = tok[0];
                            String st = ch.ToString().ToUpper() + tok.Substring(1).ToLower();
                            storeAddress1 = storeAddress1 + st + " ";
                        }
                        // All spaces and dashes are then removed. For example, '10 RUE DU
                        // PORT-NEUF' becomes '10 Rue Du Port-neuf ' and then 10RueDuPortneuf,
                        // which is also the stored address.
                        storeAddress1 = storeAddress1.Replace(" ", String.Empty).Replace("-", String.Empty).Trim();
                        // The ID is that compact street followed by the postal code; for example,
                        // 10RueDuPortneuf12345.
                        storeID = storeAddress1 + storePostalCode;

                        found = false;
                        // A repeated derived ID overwrites the earlier entry.
                        if (databaseLocalStockLocationContainer != null && databaseLocalStockLocationContainer.Count >= 1)
                        {
                            foreach (SellerLocation item in databaseLocalStockLocationContainer)
                            {
                                if (item.StoreID == storeID)
                                {
                                    found = true;
                                    item.StoreName = storeName;
                                    item.StoreAddress1 = storeAddress1;
                                    item.StoreAddress2 = string.Empty;
                                    item.StoreCity = storeCity;
                                    item.StoreState = storeState;
                                    item.StoreZip = storePostalCode.ToString();
                                    item.StoreStockDescription = inStock.ToString();
                                    break;
                                }
                            }
                        }
                        if (!found)
                        {
                            SellerLocation temp = new SellerLocation();

                            try
                            {
                                // The next rank is the list size plus one.
                                newRank = databaseLocalStockLocationContainer.Count + 1;
                            }
                            catch
                            {
                                newRank = 1;
                            }

                            temp.StoreID = storeID;
                            temp.StoreName = storeName;
                            temp.StoreAddress1 = storeAddress1;
                            temp.StoreAddress2 = string.Empty;
                            temp.StoreCity = storeCity;
                            temp.StoreState = storeState;
                            temp.StoreZip = storePostalCode.ToString();
                            temp.StoreStockDescription = inStock.ToString();
                            temp.StoreRank = newRank;
                            databaseLocalStockLocationContainer.Add(temp);
                        }
                    }
                    parsedData.LocalProductInfo = databaseLocalStockLocationContainer.ConvertAll<WeldeMex.PriteRel.PSWS.SellerLocation>(ConvertSellerLocationWS_Local).ToArray();
                    break;
                case 4185949:  //K-Mart
                    // Each availability dot image up to the closing link and div is one store.
                    String tempRegex4 = "<img class=\"dot.+?</a>\\s*</div>";
                    foreach (Match itemMatches in Regex.Matches(webData, tempRegex4, RegexOptions.IgnoreCase | RegexOptions.Singleline))
                    {
                        String temporaryVariable = string.Empty;
                        String result2 = itemMatches.ToString();
                        // The check-availability link in the block is fetched to get the store's
                        // address and name.
                        String localStockLink = Regex.Match(result2, "<a class=\"CheckAvailabilityKMStore\" href=\"(?<match>[^\"]+)\">").Groups["match"].Value;
                        // Fetched through WebAccess.GetWebData with a fixed seller value.
                        // temporaryVariable receives the ref output and is not read.
                        String localStockLinkData = WebAccess.GetWebData(localStockLink, String.Empty, 101096, ref temporaryVariable, "GET");
                        storeID = string.Empty;
                        storeName = string.Empty;
                        inStock = string.Empty;
                        storeCity = string.Empty;
                        storePostalCode = string.Empty;
                        storeAddress1 = string.Empty;
                        storeAddress2 = string.Empty;
                        // Patterns for the dot image file name and the microdata spans: street,
                        // postal code, locality and name.
                        String nodeStock = "<img class=\"dot-.+?\" src=\"/wcsstore/Kmart/images/(?<stock>[^\\.]+)\\.jpg\" alt=";
                        String nodeAddress = "<p><span itemprop=\"streetAddress\">(?<match>[^<]+)</span></p>";
                        String nodeZip = "<span itemprop=\"postalCode\">(?<match>\\d+)\\s*</span>";
                        String nodeCity = "<p><span itemprop=\"addressLocality\">(?<match>[^<]+)</span>";
                        String nodeName = "<h1><span itemprop=\"name\">(?<match>[^<]+)</span></h1>";
                        inStock = Regex.Match(result2, nodeStock, RegexOptions.IgnoreCase).Groups["stock"].Value;
                        // The status is binary. An image file name containing green gives In
                        // stock, and anything else, including a missing image, gives Out of stock.
                        inStock = inStock.Contains("green") ? "In stock" : "Out of stock";
                        // Address and name come from the fetched store page, not from the product
                        // page block.
                        storeCity = Regex.Match(localStockLinkData, nodeCity, RegexOptions.IgnoreCase).Groups["match"].Value;
                        storePostalCode = Regex.Match(localStockLinkData, nodeZip, RegexOptions.IgnoreCase).Groups["match"].Value;
                        storeAddress1 = Regex.Match(localStockLinkData, nodeAddress, RegexOptions.IgnoreCase).Groups["match"].Value;
                        storeName = Regex.Match(localStockLinkData, nodeName, RegexOptions.IgnoreCase).Groups["match"].Value;
                        // The street is capitalised with CaptializeFirstLetters before it is
                        // stored and used for the ID.
                        storeAddress1 = storeAddress1.CaptializeFirstLetters(' ');
                        // NormalizeStoreID joins the street and postal code, and dots are removed
                        // from the result.
                        storeID = storeAddress1.NormalizeStoreID(storePostalCode).Replace(".", String.Empty);

                        found = false;
                        // A repeated derived ID overwrites the earlier entry.
                        if (databaseLocalStockLocationContainer != null && databaseLocalStockLocationContainer.Count >= 1)
                        {
                            foreach (SellerLocation item in databaseLocalStockLocationContainer)
                            {
                                if (item.StoreID == storeID)
                                {
                                    found = true;
                                    item.StoreName = storeName;
                                    item.StoreAddress1 = storeAddress1;
                                    item.StoreAddress2 = string.Empty;
                                    item.StoreCity = storeCity;
                                    item.StoreState = storeState;
                                    item.StoreZip = storePostalCode.ToString();
                                    item.StoreStockDescription = inStock.ToString();
                                    break;
                                }
                            }
                        }
                        if (!found)
                        {
                            SellerLocation temp = new SellerLocation();

                            try
                            {
                                // The next rank is the list size plus one.
                                newRank = databaseLocalStockLocationContainer.Count + 1;
                            }
                            catch
                            {
                                newRank = 1;
                            }

                            temp.StoreID = storeID;
                            temp.StoreName = storeName;
                            temp.StoreAddress1 = storeAddress1;
                            temp.StoreAddress2 = string.Empty;
                            temp.StoreCity = storeCity;
                            temp.StoreState = storeState;
                            temp.StoreZip = storePostalCode.ToString();
                            temp.StoreStockDescription = inStock.ToString();
                            temp.StoreRank = newRank;
                            databaseLocalStockLocationContainer.Add(temp);
                        }
                    }
                    parsedData.LocalProductInfo = databaseLocalStockLocationContainer.ConvertAll<WeldeMex.PriteRel.PSWS.SellerLocation>(ConvertSellerLocationWS_Local).ToArray();
                    break;
                case 4196349:
                    // Blocks sit between START STORE STOCK DATA and END STORE STOCK DATA markers,
                    // like the shared case above, but here the stock element is named stock.
                    Regex storeStockDataRegex = new Regex(@"START STORE STOCK DATA.+?END STORE STOCK DATA", RegexOptions.Singleline);

                    foreach (Match storeNodeMatch in storeStockDataRegex.Matches(webData))
                    {
                        //Initialize values.
                        storeName = string.Empty;
                        storeID = string.Empty;
                        storePhone1 = string.Empty;
                        storePhone2 = string.Empty;
                        storeFaxNumber = string.Empty;
                        storeHoursMonday = string.Empty;
                        storeHoursTuesday = string.Empty;
                        storeHoursWednesday = string.Empty;
                        storeHoursThursday = string.Empty;
                        storeHoursFriday = string.Empty;
                        storeHoursSaturday = string.Empty;
                        storeHoursSunday = string.Empty;
                        inStock = string.Empty;
                        storeAddress1 = string.Empty;
                        storeAddress2 = string.Empty;
                        storeGeoPointX = 0;
                        storeGeoPointY = 0;

                        string caTemp = string.Empty;
                        // The block text, with String.Empty as SafeCast's fallback.
                        caTemp = SafeCast.GetValue(storeNodeMatch.Value, string.Empty);

                        Regex storeIdNode = new Regex("<storeId>(?<match>[^<]+)</storeId>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                        // The ID is the storeId element's text.
                        storeID = storeIdNode.Match(caTemp).Groups["match"].Value.Trim();

                        Regex stockDescription = new Regex("<stock>(?<match>[^<]+)</stock>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                        // Stock is the stock element's text, kept as written.
                        inStock = stockDescription.Match(caTemp).Groups["match"].Value.Trim();

                        found = false;
                        // The update copies phones and coordinates too, all empty or 0 here.
                        if (databaseLocalStockLocationContainer != null && databaseLocalStockLocationContainer.Count >= 1)
                        {
                            foreach (SellerLocation item in databaseLocalStockLocationContainer)
                            {
                                if (item.StoreID == storeID)
                                {
                                    found = true;
                                    item.StoreAddress1 = storeAddress1;
                                    item.StoreAddress2 = storeAddress2;
                                    item.StoreCity = storeCity;
                                    item.StoreState = storeState;
                                    item.StoreZip = storePostalCode;
                                    item.StoreStockDescription = inStock;
                                    item.StoreName = storeName;
                                    item.StorePhone1 = storePhone1;
                                    item.StorePhone2 = storePhone2;
                                    item.GeoPointX = storeGeoPointX;
                                    item.GeoPointY = storeGeoPointY;
                                    break;
                                }
                            }
                        }
                        if (!found)
                        {
                            SellerLocation temp = new SellerLocation();

                            try
                            {
                                // The next rank is the list size plus one.
                                newRank = databaseLocalStockLocationContainer.Count + 1;
                            }
                            catch
                            {
                                newRank = 1;
                            }

                            temp.StoreID = storeID;
                            temp.StoreRank = newRank;
                            temp.StoreAddress1 = storeAddress1;
                            temp.StoreAddress2 = storeAddress2;
                            temp.StoreCity = storeCity;
                            temp.StoreState = storeState;
                            temp.StoreZip = storePostalCode;
                            temp.StorePhone1 = storePhone1;
                            temp.StorePhone2 = storePhone2;
                            temp.StoreStockDescription = inStock;
                            temp.StoreName = storeName;
                            databaseLocalStockLocationContainer.Add(temp);
                        }
                    }
                    parsedData.LocalProductInfo = databaseLocalStockLocationContainer.ConvertAll<WeldeMex.PriteRel.PSWS.SellerLocation>(ConvertSellerLocationWS_Local).ToArray();
                    break;
                case 4484277:
                    // The same marker pair as above, but each block holds JSON fields instead of
                    // elements.
                    Regex locationStockDataRegex = new Regex(@"START STORE STOCK DATA.+?END STORE STOCK DATA", RegexOptions.Singleline);

                    foreach (Match storeNodeMatch in locationStockDataRegex.Matches(webData))
                    {
                        //Initialize values.
                        storeName = string.Empty;
                        storeID = string.Empty;
                        storePhone1 = string.Empty;
                        storePhone2 = string.Empty;
                        storeFaxNumber = string.Empty;
                        storeHoursMonday = string.Empty;
                        storeHoursTuesday = string.Empty;
                        storeHoursWednesday = string.Empty;
                        storeHoursThursday = string.Empty;
                        storeHoursFriday = string.Empty;
                        storeHoursSaturday = string.Empty;
                        storeHoursSunday = string.Empty;
                        inStock = string.Empty;
                        storeAddress1 = string.Empty;
                        storeAddress2 = string.Empty;
                        storeGeoPointX = 0;
                        storeGeoPointY = 0;

                        string caTemp = string.Empty;
                        // The block text, with String.Empty as SafeCast's fallback.
                        caTemp = SafeCast.GetValue(storeNodeMatch.Value, string.Empty);

                        Regex storeIdNode = new Regex("\"location_id\":\"(?<match>[^\"]+)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                        // The ID is the quoted location_id value.
                        storeID = storeIdNode.Match(caTemp).Groups["match"].Value.Trim();

                        Regex stockDescription = new Regex("\"is_in_store\":(?<match>[^,]*),", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                        // Stock is the raw is_in_store value up to the next comma, such as true,
                        // false or a number, kept as text.
                        inStock = stockDescription.Match(caTemp).Groups["match"].Value.Trim();

                        found = false;
                        // A repeated location_id overwrites the earlier entry's stock text.
                        if (databaseLocalStockLocationContainer != null && databaseLocalStockLocationContainer.Count >= 1)
                        {
                            foreach (SellerLocation item in databaseLocalStockLocationContainer)
                            {
                                if (item.StoreID == storeID)
                                {
                                    found = true;
                                    item.StoreAddress1 = storeAddress1;
                                    item.StoreAddress2 = storeAddress2;
                                    item.StoreCity = storeCity;
                                    item.StoreState = storeState;
                                    item.StoreZip = storePostalCode;
                                    item.StoreStockDescription = inStock;
                                    item.StoreName = storeName;
                                    item.StorePhone1 = storePhone1;
                                    item.StorePhone2 = storePhone2;
                                    item.GeoPointX = storeGeoPointX;
                                    item.GeoPointY = storeGeoPointY;
                                    break;
                                }
                            }
                        }
                        if (!found)
                        {
                            SellerLocation temp = new SellerLocation();

                            try
                            {
                                // The next rank is the list size plus one.
                                newRank = databaseLocalStockLocationContainer.Count + 1;
                            }
                            catch
                            {
                                newRank = 1;
                            }

                            temp.StoreID = storeID;
                            temp.StoreRank = newRank;
                            temp.StoreAddress1 = storeAddress1;
                            temp.StoreAddress2 = storeAddress2;
                            temp.StoreCity = storeCity;
                            temp.StoreState = storeState;
                            temp.StoreZip = storePostalCode;
                            temp.StorePhone1 = storePhone1;
                            temp.StorePhone2 = storePhone2;
                            temp.StoreStockDescription = inStock;
                            temp.StoreName = storeName;
                            databaseLocalStockLocationContainer.Add(temp);
                        }
                    }
                    parsedData.LocalProductInfo = databaseLocalStockLocationContainer.ConvertAll<WeldeMex.PriteRel.PSWS.SellerLocation>(ConvertSellerLocationWS_Local).ToArray();
                    break;
                // No parsing for this seller: LocalProductInfo keeps whatever the caller passed
                // in.
                case 4414877:
                    break;
                // Generic path driven only by the seller's configured expressions in _webHelper:
                // GroupBlock splits the page, and StoreID, InStock and the alternative-ID
                // expressions read each block.
                default:
                    // Each returned string is one store block. An empty list leads to the
                    // discontinued check below.
                    List<String> outputs = _webHelper.EvaluateSellerLocalStockRegEx(sellerID, LocalStockRegExTypes.GroupBlock, webData);
                    foreach (String item in outputs)
                    {
                        // ID and stock are reset per block. Address, postal code, name and city
                        // carry over unless this block's ID mode assigns them.
                        storeID = string.Empty;
                        inStock = string.Empty;
                        output = string.Empty;
                        output = item.ToString().Trim();
                        // UseAlternativeStoreID 1 builds the ID from address and postal code, 2
                        // from name and city, and other values use the seller's StoreID
                        // expression.
                        if (sellerDetails.UseAlternativeStoreID == 1)
                        {
                            storeAddress1 = _webHelper.EvaluateSellerLocalStockRegExGetFirstValue(sellerID, LocalStockRegExTypes.AlterativeStoreAddress, item);
                            storePostalCode = _webHelper.EvaluateSellerLocalStockRegExGetFirstValue(sellerID, LocalStockRegExTypes.AlterativeStorePostalCode, item);
                            // Both parts must be non-blank; otherwise the ID stays empty, and such
                            // blocks merge into one entry with an empty ID.
                            if (!String.IsNullOrWhiteSpace(storeAddress1) && !String.IsNullOrWhiteSpace(storePostalCode))
                            {
                                storeID = StringHelper.NormalizeStoreID(storeAddress1, storePostalCode);
                            }
                        }
                        else if (sellerDetails.UseAlternativeStoreID == 2)
                        {
                            // Mode 2 reads the name and city from the raw block, and both are also
                            // stored on the entry.
                            storeName = _webHelper.EvaluateSellerLocalStockRegExGetFirstValue(sellerID, LocalStockRegExTypes.AlterativeStoreName, item);
                            storeCity = _webHelper.EvaluateSellerLocalStockRegExGetFirstValue(sellerID, LocalStockRegExTypes.AlterativeStoreCity, item);
                            if (!String.IsNullOrWhiteSpace(storeName) && !String.IsNullOrWhiteSpace(storeCity))
                            {
                                storeID = StringHelper.NormalizeStoreID(storeName, storeCity);
                            }
                        }
                        else
                        {
                            //Use Default Store ID
                            storeID = _webHelper.EvaluateSellerLocalStockRegExGetFirstValue(sellerID, LocalStockRegExTypes.StoreID, output);
                        }
                        // Stock text is read from the trimmed block in every mode.
                        inStock = _webHelper.EvaluateSellerLocalStockRegExGetFirstValue(sellerID, LocalStockRegExTypes.InStock, output);

                        found = false;
                        // A repeated ID overwrites the earlier entry, so the last block for a
                        // store decides its values.
                        if (databaseLocalStockLocationContainer != null && databaseLocalStockLocationContainer.Count >= 1)
                        {
                            foreach (SellerLocation item2 in databaseLocalStockLocationContainer)
                            {
                                if (item2.StoreID == storeID)
                                {
                                    found = true;
                                    item2.StoreName = storeName;
                                    item2.StoreAddress1 = storeAddress1;
                                    item2.StoreAddress2 = string.Empty;
                                    item2.StoreCity = storeCity;
                                    item2.StoreState = storeState;
                                    item2.StoreZip = storePostalCode.ToString();
                                    item2.StoreStockDescription = inStock;
                                    break;
                                }
                            }
                        }
                        if (!found)
                        {
                            SellerLocation temp = new SellerLocation();

                            try
                            {
                                // The next rank is the list size plus one.
                                newRank = databaseLocalStockLocationContainer.Count + 1;
                            }
                            catch
                            {
                                newRank = 1;
                            }

                            temp.StoreID = storeID;
                            temp.StoreName = storeName;
                            temp.StoreAddress1 = storeAddress1;
                            temp.StoreAddress2 = string.Empty;
                            temp.StoreCity = storeCity;
                            temp.StoreState = storeState;
                            temp.StoreZip = storePostalCode.ToString();
                            temp.StoreStockDescription = inStock;
                            temp.StoreRank = newRank;
                            databaseLocalStockLocationContainer.Add(temp);
                        }
                    }
                    // Only when no block was found does the Discontinued expression run on the
                    // whole page. A non-empty result marks the product as discontinued.
                    if (outputs.Count == 0)
                    {
                        if (!string.IsNullOrEmpty(_webHelper.EvaluateSellerLocalStockRegExGetFirstValue(sellerID, LocalStockRegExTypes.Discontinued, webData)))
                        {
                            parsedData.IsProductDiscontinued = true;
                        }
                    }

                    // The converted list replaces LocalProductInfo even when it is empty.
                    parsedData.LocalProductInfo = databaseLocalStockLocationContainer.ConvertAll<WeldeMex.PriteRel.PSWS.SellerLocation>(ConvertSellerLocationWS_Local).ToArray();
                    break;
            }
            // The same object that was passed in is returned, so the caller's reference already
            // reflects these changes.
            return parsedData;
        }
    }
}
