/*
 * Pulls seller and buy-box owner data out of downloaded marketplace page markup and turns each
 * seller's page-level unique ID into an internal numeric seller ID. The page parsers find seller
 * blocks or owner blocks with regular expressions, extract a unique ID and a name, and hand them
 * to one of the Identify methods. Each Identify method checks a caller-supplied concurrent cache
 * first, then asks the PLWS web service, and caches only positive answers. ParseOutProductData
 * separately applies per-seller expression rules, which are held in _sellerRegularExpressions and
 * reloaded from the web service every six hours. Buy-box results are written into the shared
 * _parsedContent, and failures are reported through the errorDescription out parameter rather than
 * thrown.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Text.RegularExpressions;
using WeldeMex.InternetDataAccess;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Lib;
using WeldeMex.PSCommonLib.PSWS;
using WeldeMex.PSCommonLib.Types;
using CountryTypes = WeldeMex.PSCommonLib.PSWS.CountryTypes;

namespace WeldeMex.WelleRix
{
    public partial class ParseManager
    {
        /// <summary>
        /// Splits the page into seller entries using the main seller's configured regexes. For each
        /// entry it extracts a unique ID and a name from that entry's own text and passes them on
        /// for resolution against MPRCache. Each entry runs in its own try, so one failing entry
        /// does not stop the loop. errorDescription ends up holding only the last failing entry's
        /// message and stack trace, or stays empty when none failed.
        /// </summary>
        public void ParseMarketPlaceRetailers(string webdata,
                                              out string errorDescription,
                                              ConcurrentDictionary<string, MarketPlaceSeller> MPRCache, int plpID, int mainSellerID)
        {
            var sellerID = string.Empty;
            var sellerUniqueIDText = string.Empty;
            var sellerName = string.Empty;
            errorDescription = string.Empty;

            var sellers = WebAccess.EvaluateSellerRegEx(mainSellerID, SellerRegExTypes.MarketplaceSellerRetailer, webdata);

            if (sellers.Count > 0)
            {
                for (var i = 0; i < sellers.Count; i++)
                {
                    try
                    {
                        // Reset on every pass so values from the previous entry never carry over
                        // into this one.
                        sellerUniqueIDText = string.Empty;
                        sellerName = string.Empty;

                        // Each match becomes trimmed text, and the unique-ID and name regexes
                        // below run on this fragment rather than on the whole page.
                        sellerID = sellers[i].ToString().Trim();

                        sellerUniqueIDText = WebAccess.EvaluateSellerRegExGetFirstValue(mainSellerID, SellerRegExTypes.MarketplaceSellerRetailerUniqueID, sellerID);

                        sellerName = WebAccess.EvaluateSellerRegExGetFirstValue(mainSellerID, SellerRegExTypes.MarketplaceSellerRetailerName, sellerID);

                        // Together these three checks skip any entry whose unique ID equals the ID
                        // literal or whose name equals the name literal. Only an entry matching
                        // neither goes on, and their order does not matter because every branch
                        // ends in continue.
                        if (sellerUniqueIDText == "ATVPDKIKX0DER" && sellerName.Equals("Amazon.com"))
                        {
                            continue;
                        }

                        if (sellerUniqueIDText == "ATVPDKIKX0DER" && !sellerName.Equals("Amazon.com"))
                        {
                            continue; //hack to filter out amazon seller
                        }

                        if (sellerUniqueIDText != "ATVPDKIKX0DER" && sellerName.Equals("Amazon.com"))
                        {
                            continue; //hack to filter out amazon seller
                        }

                        // An entry with no unique ID has nothing to look up or cache, so it is
                        // dropped. A missing name is tolerated and replaced by the unique ID just
                        // below.
                        if (sellerUniqueIDText == string.Empty) continue;

                        if (string.IsNullOrEmpty(sellerName))
                        {
                            sellerName = sellerUniqueIDText;
                        }

                        // The country is fixed to the United States for every entry parsed here.
                        IdentifyAmazonMarketplaceSellerID(sellerUniqueIDText, sellerName, MPRCache, CountryTypes.UnitedStates);
                    }
                    catch (Exception ee)
                    {
                        errorDescription = ee.Message + " " + ee.StackTrace;
                    }
                }
            }
        }

        /// <summary>
        /// Gets the seller's expression rules from _sellerRegularExpressions and reloads them from
        /// the web service when they are absent or older than six hours. It then tries each rule of
        /// the requested type in view order until one captures a non-empty "result" group, and
        /// returns that capture, decorated and trimmed. If no rule hits, it returns the trimmed
        /// prepend and append text of the last rule tried. It returns an empty string when the
        /// seller has no rows or no rules of that type.
        /// </summary>
        private string ParseOutProductData(string webData, int sellerID, RegularExpressionTypes regularExpressType)
        {
            var value = string.Empty;
            var flagSellerFound = false;
            SellerRegularExpressionHolder myRegularExpressItem = null;

            // Linear search; only the first holder with a matching SellerID is used.
            foreach (var srH in _sellerRegularExpressions)
            {
                if (srH.SellerID == sellerID)
                {
                    myRegularExpressItem = srH;
                    flagSellerFound = true;

                    break;
                }
            }

            // Example: a holder loaded at 08:00 is reused until 14:00, and a call at 14:01 reloads
            // it.
            if (myRegularExpressItem == null || myRegularExpressItem.DateTimeLoaded < DateTime.Now.AddHours(-6))
            {
                DataSet ds;
                var wsLog = new PLWS();
                ds = wsLog.GetRegularExpressionList(sellerID, _webServiceKey);
                // The old holder is removed whether or not the reload returned data. When ds is
                // null, no new holder is added and the old one, if any, is still used for this
                // call, so the next call tries the web service again.
                if (flagSellerFound == true)
                {
                    _sellerRegularExpressions.Remove(myRegularExpressItem); //We want to remove the seller regular expression obj from
                }                                     //the list whichever time of the two scenarios occur

                //works for null or a DataSet object if error happened or cache expired
                if (ds != null)
                {
                    // Only the first table of the returned set is kept; its rows are the rules,
                    // and its columns are read by name below.
                    var mySeller = new SellerRegularExpressionHolder
                    {
                        RegularExpressionsDataTable = ds.Tables[0],
                        DateTimeLoaded = DateTime.Now,
                        SellerID = sellerID
                    };

                    _sellerRegularExpressions.Add(mySeller);

                    myRegularExpressItem = mySeller;

                }
            }

            if (myRegularExpressItem != null && myRegularExpressItem.RegularExpressionsDataTable.Rows.Count > 0)
            {
                var dv = myRegularExpressItem.RegularExpressionsDataTable.DefaultView;
                // The filter is set on the cached table's own default view, so the view stays
                // narrowed to this type for anyone reading it until the next call changes it.
                dv.RowFilter = $"regExTypeID={(int)regularExpressType}";
                var mainRegEx = string.Empty;
                var regExName = string.Empty;
                var prependText = string.Empty;
                var appendText = string.Empty;
                var beginLocationRegEx = string.Empty;
                var endLocationRegEx = string.Empty;
                var urlDecodePostProcess = false;
                var doTransform = false;

                for (var i = 0; i < dv.Count; i++)
                {
                    regExName = SafeCast.GetDBValue(dv[i]["regExName"], string.Empty);
                    mainRegEx = SafeCast.GetDBValue(dv[i]["regEx"], string.Empty);
                    prependText = SafeCast.GetDBValue(dv[i]["prependText"], string.Empty);
                    appendText = SafeCast.GetDBValue(dv[i]["appendText"], string.Empty);
                    beginLocationRegEx = SafeCast.GetDBValue(dv[i]["beginLocationRegEx"], string.Empty);
                    endLocationRegEx = SafeCast.GetDBValue(dv[i]["endLocationRegEx"], string.Empty);

                    // URL-decodes the web data. Needed for country-specific web data
                    var urlDecodePreProcess = SafeCast.GetDBValue(dv[i]["urlDecodePreProcess"], true);

                    // URL-decodes the final value (e.g. product title grab)
                    urlDecodePostProcess = SafeCast.GetDBValue(dv[i]["urlDecodePostProcess"], false);

                    // Each rule starts again from the original page, so one rule's decoding and
                    // narrowing never affect the next rule.
                    var webDataUrlDecode = webData;
                    var beginLocationIndex = 0;
                    var endLocationIndex = webData.Length;
                    if (urlDecodePreProcess)
                    {
                        webDataUrlDecode = System.Web.HttpUtility.UrlDecode(webDataUrlDecode);
                    }

                    if (beginLocationRegEx != string.Empty)
                    {
                        // When the pattern does not match, Regex.Match returns an empty match
                        // whose Index is 0, so the window then starts at the page start.
                        beginLocationIndex = Regex.Match(webDataUrlDecode, beginLocationRegEx, RegexOptions.IgnoreCase).Index;
                    }

                    if (endLocationRegEx != string.Empty)
                    {
                        // The end is searched from the begin match on. A failed end pattern
                        // likewise gives 0, which the check below turns into the full length. An
                        // end match at index 0 is treated the same way.
                        endLocationIndex = new Regex(endLocationRegEx, RegexOptions.IgnoreCase).Match(webDataUrlDecode, beginLocationIndex).Index;
                    }

                    if (beginLocationIndex < 0)
                    {
                        beginLocationIndex = 0;
                    }

                    // The length compared against is that of the possibly decoded text, which can
                    // be shorter than webData, so the end is clamped to it.
                    if (endLocationIndex <= 0 || endLocationIndex > webDataUrlDecode.Length)
                    {
                        endLocationIndex = webDataUrlDecode.Length;
                    }

                    // Example: 1000 characters, begin match at 200 and end match at 600 gives
                    // Substring(200, 400). That window keeps the begin match's own text and stops
                    // just before the end match.
                    webDataUrlDecode = webDataUrlDecode.Substring(beginLocationIndex, endLocationIndex - beginLocationIndex);
                    // Only the named group "result" is read, so a rule whose pattern lacks that
                    // group always yields empty and never ends the loop.
                    value = SafeCast.GetValue(Regex.Match(webDataUrlDecode, mainRegEx, RegexOptions.IgnoreCase).Groups["result"].Value, string.Empty);

                    // A hit is decided before decoding and decoration, so prepend or append text
                    // on its own never counts as a hit.
                    if (value != string.Empty)
                    {
                        doTransform = true;
                    }

                    if (urlDecodePostProcess)
                    {
                        value = System.Web.HttpUtility.UrlDecode(value);
                    }

                    // Decoration runs even when nothing was captured. For example, prepend "$"
                    // with no capture leaves value as "$" after trimming, and the loop goes on to
                    // the next rule.
                    value = $"{prependText}{value}{appendText}";
                    value = value.Trim();
                    if (doTransform)
                    {
                        break;
                    }
                }
            }

            return value;
        }

        /// <summary>
        /// Detects the buy-box owner on a US page. Two markup patterns first decide whether an
        /// owner block exists. The owner's unique ID and name are then extracted separately,
        /// resolved to an internal ID, and recorded in _parsedContent under AMAZONBUYBOXRETAILERID.
        /// Any exception is turned into text appended to errorDescription instead of propagating.
        /// </summary>
        public void ParseRakutenBuyBoxOwner(string webData, out string errorDescription, ConcurrentDictionary<string, MarketPlaceSeller> AMPSCache)
        {
            errorDescription = string.Empty;
            try
            {
                var regExBuyOwnerLookUpRakuten =
                @"<td>Ships from and sold by <a href=""/listing/sellersummary\.asp\?sellerID=(?<result>.+?)&sku=";
                // Match.ToString returns the whole matched text, or empty when there is no match,
                // so this only tests presence. The second pattern is tried only when the first
                // fails.
                var buyOwnerParseOutResult = Regex.Match(webData, regExBuyOwnerLookUpRakuten, RegexOptions.IgnoreCase | RegexOptions.Singleline).ToString();

                if (buyOwnerParseOutResult == string.Empty)
                {
                    regExBuyOwnerLookUpRakuten = @"<div style=""float: left;""><span style=""font-size: 11px;"">Ships from/sold by</span> <span id=""spanShipsFromBuy"" style=""font-size: 11px;"">(?<result>.+?)</span></div>";
                    buyOwnerParseOutResult = Regex.Match(webData, regExBuyOwnerLookUpRakuten, RegexOptions.IgnoreCase | RegexOptions.Singleline).ToString();
                }

                if (buyOwnerParseOutResult != string.Empty)
                {
                    var buyMarketPlaceSellerIDText = string.Empty;
                    var buyMarketPlaceSellerUniqueID = string.Empty;
                    var buyMarketPlaceSellerName = string.Empty;

                    var buyMarketPlaceSellerID = 0;
                    var regEx = string.Empty;
                    buyMarketPlaceSellerIDText = string.Empty;
                    regEx = "<td>Ships from and sold by <a href=\"/listing/sellersummary\\.asp\\?sellerID=(?<result>.+?)&sku=";
                    // The unique ID normally comes from the listing link's seller ID. When that is
                    // absent, the fallback takes the link text of a shop subdomain link from group
                    // "m".
                    buyMarketPlaceSellerUniqueID = Regex.Match(webData, regEx, RegexOptions.IgnoreCase).Groups["result"].Value;
                    if (string.IsNullOrEmpty(buyMarketPlaceSellerUniqueID))
                    {
                        regEx = @"href=""http://[^\.]+\.shop\.rakuten\.com/"">(?<m>[^<]+)";
                        buyMarketPlaceSellerUniqueID = Regex.Match(webData, regEx, RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["m"].Value;
                    }

                    // The name must sit in bold inside the listing link and contain only letters,
                    // digits, whitespace, hyphens and underscores, with case ignored. A name with
                    // any other character falls through to the fallback below.
                    regEx = "<td>Ships from and sold by <a href=\"/listing/sellersummary.asp\\?sellerID=\\d+?&sku=\\d+?&buy=\\d(&c=1)*\" class=\"standardText\"><b>(?<result>[0-9a-z\\s\\-_]+?)</b></a>";
                    buyMarketPlaceSellerName = Regex.Match(webData, regEx, RegexOptions.IgnoreCase).Groups["result"].Value.ToString();
                    if (buyMarketPlaceSellerName == string.Empty)
                    {
                        // The fallback reuses whichever presence pattern matched above. If the
                        // first one matched, its "result" is the seller ID, so the name becomes
                        // that ID text; if the second matched, the name is the span text.
                        buyMarketPlaceSellerName = Regex.Match(webData, regExBuyOwnerLookUpRakuten, RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString();
                    }

                    // An owner with this name gets unique ID "1", the same value the else branch
                    // below records directly for that seller's own offer.
                    if (buyMarketPlaceSellerName == "Buy.com")
                    {
                        buyMarketPlaceSellerUniqueID = "1";
                    }

                    if (buyMarketPlaceSellerUniqueID != string.Empty)
                    {
                        buyMarketPlaceSellerID = IdentifyBuyMarketplaceSellerID(buyMarketPlaceSellerUniqueID, buyMarketPlaceSellerName, AMPSCache, CountryTypes.UnitedStates);
                    }
                    else
                    {
                        buyMarketPlaceSellerIDText = string.Empty;
                        buyMarketPlaceSellerID = 0;
                    }

                    // The ID is recorded even when it is 0, so downstream code sees an unresolved
                    // owner as "0" alongside the error text.
                    if (buyMarketPlaceSellerID <= 0)
                    {
                        errorDescription += $"Seller could not be identified! sellerIDText:{buyMarketPlaceSellerIDText}";
                    }
                    _parsedContent.AddParsedContent(buyMarketPlaceSellerID.ToString(),
                                                    ParseDefinitionFieldTypes.AMAZONBUYBOXRETAILERID);
                }
                else
                {
                    //check for buydotcom
                    // style="font-size:14px; color:#cc0000;"><nobr>Buy.com Total Price:
                    var regEx = @"(?<result>style=""font-size:14px; color:#cc0000;""><nobr>Buy.com Total Price:)";
                    // With no owner block, two fixed markup signatures are checked in turn. Either
                    // one records "1"; if neither matches, nothing is recorded and
                    // errorDescription stays empty.
                    if (Regex.IsMatch(webData, regEx, RegexOptions.IgnoreCase | RegexOptions.Singleline))
                    {
                        _parsedContent.AddParsedContent("1",
                                                        ParseDefinitionFieldTypes.AMAZONBUYBOXRETAILERID);

                    }
                    else
                    {
                        // <nobr>Buy.com Total Price: </nobr></b></td><td align="right"><b style="font-size:12px; color:#cc0000">$
                        regEx = @"<nobr>Buy.com Total Price: </nobr></b></td><td align=""right""><b style=""font-size:12px; color:#cc0000"">\$";
                        if (Regex.IsMatch(webData, regEx, RegexOptions.IgnoreCase | RegexOptions.Singleline))
                        {
                            _parsedContent.AddParsedContent("1",
                                                            ParseDefinitionFieldTypes.AMAZONBUYBOXRETAILERID);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Walks the inner-exception chain from the outermost exception inward, appending
                // every message and stack trace in that order.
                for (var innerLog = ex; innerLog != null; innerLog = innerLog.InnerException)
                {
                    errorDescription += " exception:" + innerLog.Message;
                    errorDescription += " stack:" + innerLog.StackTrace;
                }
            }
        }

        /// <summary>
        /// Follows the same flow as the US buy-box parser, but for a German product page. The
        /// merchant name comes from the product_merchant block, and the unique ID comes from the
        /// bracketed text that follows that name elsewhere in the page. The lookup uses Germany as
        /// the country.
        /// </summary>
        public void ParseNonBuyDEProductPageOwner(string webData, out string errorDescription, ConcurrentDictionary<string, MarketPlaceSeller> AMPSCache)
        {
            errorDescription = string.Empty;
            try
            {
                var regExBuyOwnerLookUpRakuten =
                @"<div id=""product_merchant""><b>Anbieter des Artikels: <a href=""javascript:void\(0\);"" id=""openMerchantInner"" onclick=""scrollTo\('tabnavitem'\);"">(?<result>.+?)</a></b></div>";
                if (Regex.IsMatch(webData, regExBuyOwnerLookUpRakuten, RegexOptions.IgnoreCase))
                {
                    var buyMarketPlaceSellerIDText = string.Empty;
                    var buyMarketPlaceSellerUniqueID = string.Empty;
                    var buyMarketPlaceSellerName = string.Empty;

                    var buyMarketPlaceSellerID = 0;
                    var regEx = string.Empty;
                    buyMarketPlaceSellerIDText = string.Empty;

                    regEx =
                    @"<div id=""product_merchant""><b>Anbieter des Artikels: <a href=""javascript:void\(0\);"" id=""openMerchantInner"" onclick=""scrollTo\('tabnavitem'\);"">(?<result>.+?)</a></b></div>";
                    buyMarketPlaceSellerName = Regex.Match(webData, regEx, RegexOptions.IgnoreCase).Groups["result"].Value.ToString();

                    // Regex.Escape makes the name match literally, so dots or brackets in it are
                    // not read as pattern syntax. Example: name "Shop A" and page text "Shop
                    // A[12345]" give unique ID "12345"; the lazy .+? stops at the first closing
                    // bracket.
                    regEx = $@"{Regex.Escape(buyMarketPlaceSellerName)}\[(?<result>.+?)\]";
                    buyMarketPlaceSellerUniqueID = Regex.Match(webData, regEx, RegexOptions.IgnoreCase).Groups["result"].Value.ToString();

                    if (buyMarketPlaceSellerUniqueID == "42616")
                    {
                        buyMarketPlaceSellerID = 679660;
                    }

                    else if (buyMarketPlaceSellerUniqueID != string.Empty)
                    {
                        buyMarketPlaceSellerID = IdentifyBuyMarketplaceSellerID(buyMarketPlaceSellerUniqueID, buyMarketPlaceSellerName, AMPSCache, CountryTypes.Germany);
                    }
                    else
                    {
                        buyMarketPlaceSellerIDText = string.Empty;
                        buyMarketPlaceSellerID = 0;
                    }

                    if (buyMarketPlaceSellerID <= 0)
                    {
                        errorDescription += $"Seller could not be identified! sellerIDText:{buyMarketPlaceSellerIDText}";
                    }
                    // As in the US parser, the ID is recorded even when resolution gave 0.
                    _parsedContent.AddParsedContent(buyMarketPlaceSellerID.ToString(),
                                                    ParseDefinitionFieldTypes.AMAZONBUYBOXRETAILERID);
                }
                else
                {
                    //check for buydotcom
                    // style="font-size:14px; color:#cc0000;"><nobr>Buy.com Total Price:
                    var regEx = @"(?<result>style=""font-size:14px; color:#cc0000;""><nobr>Buy.com Total Price:)";
                    // Same fallback signatures as the US parser, each recording "1" when found.
                    if (Regex.IsMatch(webData, regEx, RegexOptions.IgnoreCase | RegexOptions.Singleline))
                    {
                        _parsedContent.AddParsedContent("1",
                                                        ParseDefinitionFieldTypes.AMAZONBUYBOXRETAILERID);
                    }
                    else
                    {
                        // <nobr>Buy.com Total Price: </nobr></b></td><td align="right"><b style="font-size:12px; color:#cc0000">$
                        regEx = @"<nobr>Buy.com Total Price: </nobr></b></td><td align=""right""><b style=""font-size:12px; color:#cc0000"">\$";
                        if (Regex.IsMatch(webData, regEx, RegexOptions.IgnoreCase | RegexOptions.Singleline))
                        {
                            _parsedContent.AddParsedContent("1",
                                                            ParseDefinitionFieldTypes.AMAZONBUYBOXRETAILERID);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                for (var innerLog = ex; innerLog != null; innerLog = innerLog.InnerException)
                {
                    errorDescription += " exception:" + innerLog.Message;
                    errorDescription += " stack:" + innerLog.StackTrace;
                }
            }
        }

        /// <summary>
        /// Blank input returns 0, and a cache hit returns the cached ID without any service call.
        /// Otherwise the web service is asked using the instance's _webServiceKey, and any
        /// exception from that call becomes 0. Only positive results are cached, keyed by the
        /// trimmed unique ID, so an unresolved seller is asked about again on every call.
        /// </summary>
        private int
            IdentifyBuyMarketplaceSellerID(string buyMarketPlaceSellerUniqueID,
                                           string buyMarketPlaceSellerName,
                                           ConcurrentDictionary<string, MarketPlaceSeller> sellerLookupCache, CountryTypes country)
        {
            if (buyMarketPlaceSellerUniqueID.Trim() == string.Empty)
            {
                return 0;
            }

            var buyMarketPlaceSellerID = 0;
            if (sellerLookupCache != null && sellerLookupCache.ContainsKey(buyMarketPlaceSellerUniqueID))
            {
                return sellerLookupCache[buyMarketPlaceSellerUniqueID].MarketPlaceAvalonSellerID;
            }

            var PLWSLog = new PLWS();
            try
            {
                buyMarketPlaceSellerID = PLWSLog.LookupBuyMarketplaceSellerID(_webServiceKey,
                    buyMarketPlaceSellerUniqueID,
                    buyMarketPlaceSellerName, country);
            }
            catch (Exception)
            {
                buyMarketPlaceSellerID = 0;
            }

            if (buyMarketPlaceSellerID > 0)
            {
                var newItem = new MarketPlaceSeller();
                newItem.MarketPlaceAvalonSellerID = buyMarketPlaceSellerID;
                newItem.MarketPlaceSellerUniqueID = buyMarketPlaceSellerUniqueID.Trim();
                // TryAdd keeps the existing entry if another thread cached the same key in the
                // meantime; the ID just fetched is still returned.
                sellerLookupCache.TryAdd(newItem.MarketPlaceSellerUniqueID, newItem);
                return buyMarketPlaceSellerID;
            }

            return 0;
        }

        /// <summary>
        /// Uses the same check-cache, ask-service, cache-positive flow, but the cache key is the
        /// unique ID with the "PG-" prefix. For example, "123" is stored as "PG-123", which keeps
        /// these entries apart from keys of other lookups sharing one cache. The country is always
        /// the United States, and the service receives the bare unique ID, not the prefixed key.
        /// </summary>
        private int
            IdentifyPGSellerID(string pgSellerUniqueID,
                               string pgSellerName,
                               ConcurrentDictionary<string, MarketPlaceSeller> sellerLookupCache)
        {
            if (pgSellerUniqueID.Trim() == string.Empty)
            {
                return 0;
            }

            var pgSellerID = 0;

            // need to identify this seller
            var lookUpID = $"PG-{pgSellerUniqueID}";
            if (sellerLookupCache != null && sellerLookupCache.ContainsKey(lookUpID))
            {
                return sellerLookupCache[lookUpID].MarketPlaceAvalonSellerID;
            }

            var PLWSLog = new PLWS();
            try
            {
                pgSellerID = PLWSLog.LookupPGSellerID(_webServiceKey,
                    pgSellerUniqueID,
                    pgSellerName, CountryTypes.UnitedStates);
            }
            catch (Exception)
            {
                pgSellerID = 0;
            }

            if (pgSellerID > 0)
            {
                var newItem = new MarketPlaceSeller();
                newItem.MarketPlaceAvalonSellerID = pgSellerID;
                newItem.MarketPlaceSellerUniqueID = lookUpID.Trim();
                sellerLookupCache.TryAdd(newItem.MarketPlaceSellerUniqueID, newItem);
                return pgSellerID;
            }

            return 0;
        }

        /// <summary>
        /// Uses the same flow as the PG lookup, with the key prefixed by the literal below and the
        /// country fixed to the United States. Blank input returns 0 before any cache or service
        /// access.
        /// </summary>
        private int
            IdentifyNTSellerID(string ntSellerUniqueId,
                               string ntSellerName,
                               ConcurrentDictionary<string, MarketPlaceSeller> sellerLookupCache)
        {
            if (string.IsNullOrEmpty(ntSellerUniqueId.Trim()))
            {
                return 0;
            }

            var ntSellerID = 0;

            // need to identify this seller
            var lookUpID = $"NexTag-{ntSellerUniqueId}";
            if (sellerLookupCache != null && sellerLookupCache.ContainsKey(lookUpID))
            {
                return sellerLookupCache[lookUpID].MarketPlaceAvalonSellerID;
            }

            var PLWSLog = new PLWS();
            try
            {
                ntSellerID = PLWSLog.LookupNTSellerID(_webServiceKey,
                    ntSellerUniqueId,
                    ntSellerName, CountryTypes.UnitedStates);
            }
            catch (Exception)
            {
                ntSellerID = 0;
            }

            if (ntSellerID > 0)
            {
                var newItem = new MarketPlaceSeller();
                newItem.MarketPlaceAvalonSellerID = ntSellerID;
                newItem.MarketPlaceSellerUniqueID = lookUpID.Trim();
                sellerLookupCache.TryAdd(newItem.MarketPlaceSellerUniqueID, newItem);
                return ntSellerID;
            }

            return 0;
        }

        /// <summary>
        /// The cache key is the ID followed by "GMS", and IsNullOrWhiteSpace also turns a null or
        /// all-space ID into 0. Unlike the other lookups, the service result is returned as is
        /// rather than mapped to 0, while only a positive result is cached.
        /// </summary>
        private int
            IdentifyGoogleMarketplaceSellerID(string googleSellerId,
                                              string googleSellerName,
                                              ConcurrentDictionary<string, MarketPlaceSeller> googleSellerLookUpCache,
                                              CountryTypes country)
        {
            if (string.IsNullOrWhiteSpace(googleSellerId))
            {
                return 0;
            }

            var gooogleMarketPlaceSellerId = 0;

            // need to identify this seller
            var uniqueId = $"{googleSellerId}GMS";
            if (googleSellerLookUpCache != null && googleSellerLookUpCache.ContainsKey(uniqueId))
            {
                return googleSellerLookUpCache[uniqueId].MarketPlaceAvalonSellerID;
            }

            var PLWSLog = new PLWS();
            try
            {
                gooogleMarketPlaceSellerId = PLWSLog.LookupFroogleMarketplaceSellerID2(_webServiceKey, googleSellerId,
                    googleSellerName, country);
            }
            catch (Exception)
            {
                gooogleMarketPlaceSellerId = 0;
            }

            if (gooogleMarketPlaceSellerId > 0)
            {
                var newItem = new MarketPlaceSeller
                {
                    MarketPlaceAvalonSellerID = gooogleMarketPlaceSellerId,
                    MarketPlaceSellerUniqueID = $"{googleSellerId}GMS"
                };
                googleSellerLookUpCache.TryAdd(newItem.MarketPlaceSellerUniqueID, newItem);
            }

            return gooogleMarketPlaceSellerId;
        }

        /// <summary>
        /// Static, so it cannot use the instance's _webServiceKey; it parses the service key from
        /// the "myKey" application setting on each uncached call. Both the ID and the name must be
        /// non-empty, and the cache key is the ID followed by "EMS".
        /// </summary>
        public static int
            IdentifyeBayMarketplaceSellerID(string eBaySellerID,
                                            string sellerName,
                                            ConcurrentDictionary<string, MarketPlaceSeller> eBaySellerLookupCache, CountryTypes country)
        {

            if (eBaySellerID.Trim() == string.Empty || sellerName == string.Empty)
            {
                return 0;
            }

            var eBayMarketPlaceSellerID = 0;

            var lookUpID = $"{eBaySellerID}EMS";
            if (eBaySellerLookupCache != null && eBaySellerLookupCache.ContainsKey(lookUpID))
            {
                return eBaySellerLookupCache[lookUpID].MarketPlaceAvalonSellerID;
            }

            var PLWSLog = new PLWS();
            try
            {
                // new Guid throws on a missing setting (null) or a malformed one, and the catch
                // below turns either case into 0.
                var myKey = new Guid(ConfigurationManager.AppSettings["myKey"]);
                eBayMarketPlaceSellerID = PLWSLog.LookupEbayMarketplaceSellerID(myKey,
                    eBaySellerID,
                    sellerName, country);
            }
            catch (Exception)
            {
                eBayMarketPlaceSellerID = 0;
            }

            if (eBayMarketPlaceSellerID > 0)
            {
                var newItem = new MarketPlaceSeller
                {
                    MarketPlaceAvalonSellerID = eBayMarketPlaceSellerID,
                    MarketPlaceSellerUniqueID = $"{eBaySellerID.Trim()}EMS"
                };
                eBaySellerLookupCache.TryAdd(newItem.MarketPlaceSellerUniqueID, newItem);
                return eBayMarketPlaceSellerID;
            }

            return 0;
        }

        /// <summary>
        /// Requires both the ID and the name to be non-empty, and keys the cache by the bare ID
        /// with no prefix or suffix. A service failure or non-positive answer returns 0 and is not
        /// cached.
        /// </summary>
        private int IdentifyWalmartMarketplaceSellerID(string walmartMPSellerID,
                                                       string sellerName,
                                                       ConcurrentDictionary<string, MarketPlaceSeller> walmartSellerLookupCache, CountryTypes country)
        {

            if (walmartMPSellerID.Trim() == string.Empty || sellerName == string.Empty)
            {
                return 0;
            }

            var walmartMarketPlaceSellerID = 0;
            if (walmartSellerLookupCache != null && walmartSellerLookupCache.ContainsKey(walmartMPSellerID))
            {
                return walmartSellerLookupCache[walmartMPSellerID].MarketPlaceAvalonSellerID;
            }

            var PLWSLog = new PLWS();
            try
            {
                walmartMarketPlaceSellerID = PLWSLog.LookupWalmartMarketplaceSellerID(_webServiceKey, walmartMPSellerID,
                    sellerName, country);
            }
            catch (Exception)
            {
                walmartMarketPlaceSellerID = 0;
            }

            if (walmartMarketPlaceSellerID > 0)
            {
                var newItem = new MarketPlaceSeller();
                newItem.MarketPlaceAvalonSellerID = walmartMarketPlaceSellerID;
                newItem.MarketPlaceSellerUniqueID = walmartMPSellerID.Trim();
                walmartSellerLookupCache.TryAdd(newItem.MarketPlaceSellerUniqueID, newItem);
                return walmartMarketPlaceSellerID;
            }

            return 0;
        }

        /// <summary>
        /// Follows the same pattern as the lookup above: both values are required, the bare ID is
        /// the cache key, and only positive service results are cached.
        /// </summary>
        private int IdentifyKMartMarketplaceSellerID(string kMartMPSellerID,
                                                     string sellerName,
                                                     ConcurrentDictionary<string, MarketPlaceSeller> kMartSellerLookupCache, CountryTypes country)
        {

            if (kMartMPSellerID.Trim() == string.Empty || sellerName == string.Empty)
            {
                return 0;
            }

            var kMartMarketPlaceSellerID = 0;

            if (kMartSellerLookupCache != null && kMartSellerLookupCache.ContainsKey(kMartMPSellerID))
            {
                return kMartSellerLookupCache[kMartMPSellerID].MarketPlaceAvalonSellerID;
            }

            var PLWSLog = new PLWS();
            try
            {
                kMartMarketPlaceSellerID = PLWSLog.LookupKMartMarketplaceSellerID(_webServiceKey, kMartMPSellerID,
                    sellerName, country);
            }
            catch (Exception)
            {
                kMartMarketPlaceSellerID = 0;
            }

            if (kMartMarketPlaceSellerID > 0)
            {
                var newItem = new MarketPlaceSeller();
                newItem.MarketPlaceAvalonSellerID = kMartMarketPlaceSellerID;
                newItem.MarketPlaceSellerUniqueID = kMartMPSellerID.Trim();
                kMartSellerLookupCache.TryAdd(newItem.MarketPlaceSellerUniqueID, newItem);
                return kMartMarketPlaceSellerID;
            }

            return 0;
        }

        /// <summary>
        /// Follows the same pattern again: a blank ID or empty name returns 0, a cache hit skips
        /// the service, and only positive IDs are stored under the trimmed ID.
        /// </summary>
        private int IdentifySearsMarketplaceSellerID(string searsSellerID,
                                                     string sellerName,
                                                     ConcurrentDictionary<string, MarketPlaceSeller> searsSellerLookupCache, CountryTypes country)
        {

            if (searsSellerID.Trim() == string.Empty || sellerName == string.Empty)
            {
                return 0;
            }

            var searsMarketPlaceSellerID = 0;
            if (searsSellerLookupCache != null && searsSellerLookupCache.ContainsKey(searsSellerID))
            {
                return searsSellerLookupCache[searsSellerID].MarketPlaceAvalonSellerID;
            }

            var PLWSLog = new PLWS();
            try
            {
                searsMarketPlaceSellerID = PLWSLog.LookupSearsMarketplaceSellerID(_webServiceKey, searsSellerID,
                    sellerName, country);
            }
            catch (Exception)
            {
                searsMarketPlaceSellerID = 0;
            }

            if (searsMarketPlaceSellerID > 0)
            {
                var newItem = new MarketPlaceSeller();
                newItem.MarketPlaceAvalonSellerID = searsMarketPlaceSellerID;
                newItem.MarketPlaceSellerUniqueID = searsSellerID.Trim();
                searsSellerLookupCache.TryAdd(newItem.MarketPlaceSellerUniqueID, newItem);
                return searsMarketPlaceSellerID;
            }

            return 0;
        }

        /// <summary>
        /// Follows the same pattern: both values are required, the cache is keyed by the bare ID,
        /// service exceptions become 0, and only positive results are cached.
        /// </summary>
        private int IdentifyNeweggMarketplaceSellerID(string neweggSellerID,
                                                      string sellerName,
                                                      ConcurrentDictionary<string, MarketPlaceSeller> neweggSellerLookupCache, CountryTypes country)
        {

            if (neweggSellerID.Trim() == string.Empty || sellerName == string.Empty)
            {
                return 0;
            }

            var neweggMarketPlaceSellerID = 0;
            if (neweggSellerLookupCache != null && neweggSellerLookupCache.ContainsKey(neweggSellerID))
            {
                return neweggSellerLookupCache[neweggSellerID].MarketPlaceAvalonSellerID;
            }

            var PLWSLog = new PLWS();
            try
            {
                neweggMarketPlaceSellerID = PLWSLog.LookupNeweggMarketplaceSellerID(_webServiceKey, neweggSellerID,
                    sellerName, country);
            }
            catch (Exception)
            {
                neweggMarketPlaceSellerID = 0;
            }

            if (neweggMarketPlaceSellerID > 0)
            {
                var newItem = new MarketPlaceSeller();
                newItem.MarketPlaceAvalonSellerID = neweggMarketPlaceSellerID;
                newItem.MarketPlaceSellerUniqueID = neweggSellerID.Trim();
                neweggSellerLookupCache.TryAdd(newItem.MarketPlaceSellerUniqueID, newItem);
                return neweggMarketPlaceSellerID;
            }

            return 0;
        }
    }
}
