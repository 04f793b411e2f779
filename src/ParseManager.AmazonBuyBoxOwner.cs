/*
 * Works out which seller holds a product page's main offer by matching the page HTML against fixed
 * text patterns, then writes one numeric id under the buy-box field of _parsedContent for each
 * pattern group that matches. ParseAmazonBuyBoxOwner runs two independent checks and then one
 * else-if chain, so a single page can add that field more than once. Sellers found through a
 * profile link are turned into internal ids by IdentifyAmazonMarketplaceSellerID. That method
 * reads the caller's shared ConcurrentDictionary first, calls the SOAP pricing service only on a
 * miss, and stores positive answers. The instance field _soldByAmazon is set by the second check
 * and read by the first and third, so the order of the checks matters, and failures come back
 * through errorDescription rather than as exceptions.
 */
#region using

using System;
using System.Collections.Concurrent;
using System.Text.RegularExpressions;
using System.IO.Compression;
using System.Security;
using PSWS = WeldeMex.PSCommonLib.PSWS;
using System.IO.Ports;

using System.Linq;
using Newtonsoft.Json;
using System.Collections.Generic;
using WeldeMex.WelleRix.Types;

#endregion

namespace WeldeMex.WelleRix
{
    public partial class ParseManager
    {
        #region Functions -> ParseAmazonBuyBoxOwner
        /// <summary>
        /// A null webData makes Regex.IsMatch throw ArgumentNullException, which the catch below
        /// turns into error text. A later block that fails to identify its seller overwrites the
        /// error text left by an earlier block. AMPSCache may be null, because the lookup method
        /// then simply skips caching.
        /// </summary>
        public void ParseAmazonBuyBoxOwner( string webData, out string errorDescription, ConcurrentDictionary<string, MarketPlaceSeller> AMPSCache )
        {
            // Starting empty means an empty description on return signals that every matched block
            // identified its seller and nothing threw.
            errorDescription = string.Empty;
            try
            {
                //seller has marketplace id and sold by Amazon.com, and sold by amazon.com
                string _regEx = "Ships from and sold by\\s*(<b>)*<a href=(\"|')/gp/help/seller/.+?\\.html.+?&amp;seller=.+?(\"|')>.+?</a>";
                // This second layout names the seller and shipper in one span, and its seller link
                // may sit elsewhere on the page, which is why three id patterns are tried below.
                string _regEx2 = "<span class=\\\"a-size-base a-color-secondary a-nowrap\\\">Sold by .+? and ships from .+?\\.</span>";
                if ( Regex.IsMatch( webData, _regEx, RegexOptions.IgnoreCase ) || Regex.IsMatch( webData, _regEx2, RegexOptions.IgnoreCase ) )
                {
                    string _sellerDataRaw = string.Empty;
                    string _sellerData = string.Empty;
                    int _sellerID = 0;

                    string asinNumber = string.Empty;
                    string amazonSellerName = string.Empty;
                    string amazonSellerID = string.Empty;

                    //re-initialize variables
                    _sellerID = 0;
                    amazonSellerName = string.Empty;

                    // Each pattern yields an empty string when it does not match, so the next one
                    // runs. The order is: the link inside the "Ships from and sold by" text, then
                    // the /sp?marketplaceID merchant link, then the sellerProfileTriggerId link
                    // with isAmazonFulfilled=1. For example, a link ending
                    // "&amp;seller=X1\">Shop</a>" yields X1.
                    amazonSellerID = Regex.Match( webData, "Ships from and sold by\\s*(<b>)*<a href=(\"|')/gp/help/seller/.+?\\.html.+?&amp;seller=(?<result>.+?)(\"|')>.+?</a>", RegexOptions.IgnoreCase ).Groups[ "result" ].Value.ToString();
                    if ( string.IsNullOrEmpty( amazonSellerID ) )
                    {
                        amazonSellerID = Regex.Match( webData, "<a class=\\\"a-link-normal\\\" href=\\\"/sp\\?marketplaceID=.+?seller=(?<result>.+?)&amp;isAmazonFulfilled=.+?ref=dp_merchant_link\\\"><span>", RegexOptions.IgnoreCase ).Groups[ "result" ].Value.ToString();
                    }
                    if ( string.IsNullOrEmpty( amazonSellerID ) )
                    {
                        amazonSellerID = Regex.Match( webData, "<a href=(\"|')/gp/help/seller/.+?html/ref=dp_merchant_link\\?ie=UTF8&amp;seller=(?<result>.+?)&amp;isAmazonFulfilled=1(\"|') id=(\"|')sellerProfileTriggerId(\"|')>", RegexOptions.IgnoreCase ).Groups[ "result" ].Value.ToString();
                    }

                    // _soldByAmazon is read here with whatever value it held before this block
                    // runs. The only assignment in this file is in the second check, which runs
                    // after this one.
                    if ( amazonSellerID != string.Empty && !_soldByAmazon )
                    {
                        _sellerDataRaw = string.Format( "seller={0}", amazonSellerID );

                        //seller has marketplace id and sold by Amazon.com, and sold by amazon.com
                        amazonSellerName = Regex.Match( webData, "Ships from and sold by\\s*(<b>)*<a href=(\"|')/gp/help/seller/.+?\\.html.+?&amp;seller=(?<result>.+?)(\"|')>(?<storeName>.+?)</a>", RegexOptions.IgnoreCase ).Groups[ "storeName" ].Value.ToString();
                        // The name fallbacks mirror the id fallbacks, so the name can come from a
                        // different pattern than the id. If all three return empty, the lookup
                        // returns 0 at once and this block reports an error.
                        if ( string.IsNullOrEmpty( amazonSellerName ) )
                        {
                            amazonSellerName = Regex.Match( webData, "<a class=\\\"a-link-normal\\\" href=\\\"/sp\\?marketplaceID=.+?seller=(?<result>.+?)&amp;isAmazonFulfilled=.+?ref=dp_merchant_link\\\"><span>(?<storeName>[^<]+)</span>", RegexOptions.IgnoreCase ).Groups[ "storeName" ].Value.ToString();
                        }
                        if ( string.IsNullOrEmpty( amazonSellerName ) )
                        {
                            amazonSellerName = Regex.Match( webData, "<a href=(\"|')/gp/help/seller/.+?html/ref=dp_merchant_link\\?ie=UTF8&amp;seller=(?<result>.+?)&amp;isAmazonFulfilled=1(\"|') id=(\"|')sellerProfileTriggerId(\"|')>(?<storeName>[^<]+)</a>", RegexOptions.IgnoreCase ).Groups[ "storeName" ].Value.ToString();
                        }

                        _sellerID = IdentifyAmazonMarketplaceSellerID( amazonSellerID, amazonSellerName, AMPSCache, PSWS.CountryTypes.US );
                    }
                    else if ( _soldByAmazon )
                    {
                        // When the flag is set, a fixed seller text and internal id 2 are used
                        // without a lookup. This 2 matches the value the fixed branches near the
                        // end write for the same case.
                        _sellerDataRaw = "seller=ATVPDKIKX0DER";
                        amazonSellerName = "Amazon.com";
                        _sellerID = 2;
                    }
                    else
                    {
                        _sellerDataRaw = string.Empty;
                        _sellerID = 0;
                    }

                    // Any non-positive id lands here. When no id was found the raw text is empty,
                    // giving "Seller could not be identified! sellerIDText:".
                    if ( _sellerID <= 0 )
                    { errorDescription = string.Format( "Seller could not be identified! sellerIDText:{0}", _sellerDataRaw ); }

                    // The id is written even when it is 0, so an unidentified seller is still
                    // recorded, as "0".
                    _parsedContent.AddParsedContent( _sellerID.ToString(), ParseDefinitionFieldTypes.AMAZONBUYBOXRETAILERID );
                }

                // The second check looks for the main offer being sold and shipped by the retailer
                // itself, in either of two markups.
                _regEx = @"<div id=""merchant-info"" class=""a-section a-spacing-mini"">\s*Ships from and sold by Amazon.com.";
                _regEx2 = @"<span class=""a-size-base a-color-secondary a-nowrap"">Ships from and sold by Amazon.com.</span>";
                if ( Regex.IsMatch( webData, _regEx, RegexOptions.IgnoreCase ) || Regex.IsMatch( webData, _regEx2, RegexOptions.IgnoreCase ) )
                {
                    string _sellerDataRaw = string.Empty;
                    string _sellerData = string.Empty;
                    int _sellerID = 0;

                    string asinNumber = string.Empty;
                    string amazonSellerName = string.Empty;
                    string amazonSellerID = string.Empty;

                    //re-initialize variables
                    _sellerID = 0;
                    amazonSellerName = string.Empty;

                    // Unlike the first block, this extraction accepts only double-quoted hrefs.
                    amazonSellerID = Regex.Match( webData, "Ships from and sold by\\s*(<b>)*<a href=\"/gp/help/seller/.+?\\.html.+?&amp;seller=(?<result>.+?)\">.+?</a>", RegexOptions.IgnoreCase ).Groups[ "result" ].Value.ToString();
                    // This repeats the entry test on the same input, so it always succeeds and
                    // sets the flag. The block therefore always takes the fixed branch and records
                    // 2. Nothing in this method clears the flag, so the third check below sees it
                    // set too.
                    if ( Regex.IsMatch( webData, _regEx, RegexOptions.IgnoreCase ) || Regex.IsMatch( webData, _regEx2, RegexOptions.IgnoreCase ) )
                    { _soldByAmazon = true; }

                    if ( amazonSellerID != string.Empty && !_soldByAmazon )
                    {
                        _sellerDataRaw = string.Format( "seller={0}", amazonSellerID );

                        //seller has marketplace id and sold by Amazon.com, and sold by amazon.com
                        amazonSellerName = Regex.Match( webData, "Ships from and sold by\\s*(<b>)*<a href=\"/gp/help/seller/.+?\\.html.+?&amp;seller=(?<result>.+?)\">(?<storeName>.+?)</a>", RegexOptions.IgnoreCase ).Groups[ "storeName" ].Value.ToString();

                        _sellerID = IdentifyAmazonMarketplaceSellerID( amazonSellerID, amazonSellerName, AMPSCache, PSWS.CountryTypes.US );
                    }
                    else if ( _soldByAmazon )
                    {
                        _sellerDataRaw = "seller=ATVPDKIKX0DER";
                        amazonSellerName = "Amazon.com";
                        _sellerID = 2;
                    }
                    else
                    {
                        _sellerDataRaw = string.Empty;
                        _sellerID = 0;
                    }

                    if ( _sellerID <= 0 )
                    { errorDescription = string.Format( "Seller could not be identified! sellerIDText:{0}", _sellerDataRaw ); }

                    _parsedContent.AddParsedContent( _sellerID.ToString(), ParseDefinitionFieldTypes.AMAZONBUYBOXRETAILERID );
                }

                // The format string has no {0}, so string.Format returns the pattern as written
                // and ignores the extra argument. Singleline lets the detection span line breaks.
                _regEx = string.Format( "Sold by <b><a\\s*href=(\"|')/gp/help/seller/.+?\">(?<result>.+?)</a></b> and <a\\s*href=\"/gp/help/customer/.+?\" id=\"SSOFpopoverLink(\"|')><strong>Fulfilled by Amazon</strong></a>", @"\x60" );
                if ( Regex.IsMatch( webData, _regEx, RegexOptions.IgnoreCase | RegexOptions.Singleline ) )
                {
                    string _sellerDataRaw = string.Empty;
                    string _sellerData = string.Empty;
                    int _sellerID = 0;

                    string asinNumber = string.Empty;
                    string amazonSellerName = string.Empty;
                    string amazonSellerID = string.Empty;

                    //re-initialize variables
                    _sellerID = 0;
                    amazonSellerName = string.Empty;

                    // Extraction also runs with Singleline, so matched text that spans a line break
                    // still yields the id.
                    amazonSellerID = Regex.Match( webData, "Sold by <b><a\\s*href=(\"|')/gp/help/seller/.+?;seller=(?<result>.+?)(\"|')>.+?</a></b> and <a\\s*href=(\"|')/gp/help/customer/.+?\" id=\"SSOFpopoverLink(\"|')><strong>Fulfilled by Amazon</strong></a>", RegexOptions.IgnoreCase | RegexOptions.Singleline ).Groups[ "result" ].Value.ToString();

                    // If the second check ran earlier in this call, the flag is already set and
                    // this block records 2 instead of looking up the seller.
                    if ( amazonSellerID != string.Empty && !_soldByAmazon )
                    {
                        _sellerDataRaw = string.Format( "seller={0}", amazonSellerID );

                        //seller has marketplace id and sold by Amazon.com, and sold by amazon.com
                        amazonSellerName = Regex.Match( webData, "Sold by <b><a\\s*href=(\"|')/gp/help/seller/.+?;seller=(?<result>.+?)(\"|')>(?<storeName>.+?)</a>", RegexOptions.IgnoreCase | RegexOptions.Singleline ).Groups[ "storeName" ].Value.ToString();

                        _sellerID = IdentifyAmazonMarketplaceSellerID( amazonSellerID, amazonSellerName, AMPSCache, PSWS.CountryTypes.US );
                    }
                    else if ( _soldByAmazon )
                    {
                        _sellerDataRaw = "seller=ATVPDKIKX0DER";
                        amazonSellerName = "Amazon.com";
                        _sellerID = 2;
                    }
                    else
                    {
                        _sellerDataRaw = string.Empty;
                        _sellerID = 0;
                    }

                    if ( _sellerID <= 0 )
                    { errorDescription = string.Format( "Seller could not be identified! sellerIDText:{0}", _sellerDataRaw ); }

                    _parsedContent.AddParsedContent( _sellerID.ToString(), ParseDefinitionFieldTypes.AMAZONBUYBOXRETAILERID );
                }
                else if ( Regex.IsMatch( webData, "Enviado y vendido por\\s*(<b>)*<a href=(\"|')/gp/help/seller/.+?\\.html.+?&amp;seller=.+?(\"|')>.+?</a>", RegexOptions.IgnoreCase ) )
                {
                    string _sellerDataRaw = string.Empty;
                    string _sellerData = string.Empty;
                    int _sellerID = 0;

                    string asinNumber = string.Empty;
                    string amazonSellerName = string.Empty;
                    string amazonSellerID = string.Empty;

                    //re-initialize variables
                    _sellerID = 0;
                    amazonSellerName = string.Empty;

                    // The locale branches do not consult the flag. Any seller link found is always
                    // looked up, with the country value passed in the call below.
                    amazonSellerID = Regex.Match( webData, "Enviado y vendido por\\s*(<b>)*<a href=(\"|')/gp/help/seller/.+?\\.html.+?&amp;seller=(?<result>.+?)(\"|')>.+?</a>", RegexOptions.IgnoreCase ).Groups[ "result" ].Value.ToString();

                    if ( amazonSellerID != string.Empty )
                    {
                        _sellerDataRaw = string.Format( "seller={0}", amazonSellerID );

                        //seller has marketplace id and sold by Amazon.com, and sold by amazon.com
                        amazonSellerName = Regex.Match( webData, "Enviado y vendido por\\s*(<b>)*<a href=(\"|')/gp/help/seller/.+?\\.html.+?&amp;seller=(?<result>.+?)(\"|')>(?<storeName>.+?)</a>", RegexOptions.IgnoreCase ).Groups[ "storeName" ].Value.ToString();

                        _sellerID = IdentifyAmazonMarketplaceSellerID( amazonSellerID, amazonSellerName, AMPSCache, PSWS.CountryTypes.ES );
                    }
                    else
                    {
                        _sellerDataRaw = string.Empty;
                        _sellerID = 0;
                    }

                    if ( _sellerID <= 0 )
                    { errorDescription = string.Format( "Seller could not be identified! sellerIDText:{0}", _sellerDataRaw ); }

                    _parsedContent.AddParsedContent( _sellerID.ToString(), ParseDefinitionFieldTypes.AMAZONBUYBOXRETAILERID );
                }
                else if ( Regex.IsMatch( webData, "Venduto e spedito da\\s*(<b>)*<a href=(\"|')/gp/help/seller/.+?\\.html.+?&amp;seller=.+?(\"|')>.+?</a>", RegexOptions.IgnoreCase ) )
                {
                    string _sellerDataRaw = string.Empty;
                    string _sellerData = string.Empty;
                    int _sellerID = 0;

                    string asinNumber = string.Empty;
                    string amazonSellerName = string.Empty;
                    string amazonSellerID = string.Empty;

                    //re-initialize variables
                    _sellerID = 0;
                    amazonSellerName = string.Empty;

                    amazonSellerID = Regex.Match( webData, "Venduto e spedito da\\s*(<b>)*<a href=(\"|')/gp/help/seller/.+?\\.html.+?&amp;seller=(?<result>.+?)(\"|')>.+?</a>", RegexOptions.IgnoreCase ).Groups[ "result" ].Value.ToString();

                    if ( amazonSellerID != string.Empty )
                    {
                        _sellerDataRaw = string.Format( "seller={0}", amazonSellerID );

                        //seller has marketplace id and sold by Amazon.com, and sold by amazon.com
                        amazonSellerName = Regex.Match( webData, "Venduto e spedito da\\s*(<b>)*<a href=(\"|')/gp/help/seller/.+?\\.html.+?&amp;seller=(?<result>.+?)(\"|')>(?<storeName>.+?)</a>", RegexOptions.IgnoreCase ).Groups[ "storeName" ].Value.ToString();

                        _sellerID = IdentifyAmazonMarketplaceSellerID( amazonSellerID, amazonSellerName, AMPSCache, PSWS.CountryTypes.AMAZONITALY );
                    }
                    else
                    {
                        _sellerDataRaw = string.Empty;
                        _sellerID = 0;
                    }

                    if ( _sellerID <= 0 )
                    { errorDescription = string.Format( "Seller could not be identified! sellerIDText:{0}", _sellerDataRaw ); }

                    _parsedContent.AddParsedContent( _sellerID.ToString(), ParseDefinitionFieldTypes.AMAZONBUYBOXRETAILERID );
                }
                else if ( Regex.IsMatch( webData, "Expédié et vendu par (<b>)*<a href=(\"|')/gp/help/seller/.+?\\.html.+?&amp;seller=.+?(\"|')>.+?</a>", RegexOptions.IgnoreCase ) )
                {
                    string _sellerDataRaw = string.Empty;
                    string _sellerData = string.Empty;
                    int _sellerID = 0;

                    string asinNumber = string.Empty;
                    string amazonSellerName = string.Empty;
                    string amazonSellerID = string.Empty;

                    //re-initialize variables
                    _sellerID = 0;
                    amazonSellerName = string.Empty;

                    // The extraction also accepts an optional "<br />" earlier on the same line,
                    // so the id is found whether or not that tag is present.
                    amazonSellerID = Regex.Match( webData, "(<br />.+?)?Expédié et vendu par (<b>)*<a href=(\"|')/gp/help/seller/.+?\\.html.+?&amp;seller=(?<result>.+?)(\"|')>.+?</a>", RegexOptions.IgnoreCase ).Groups[ "result" ].Value.ToString();

                    if ( amazonSellerID != string.Empty )
                    {
                        _sellerDataRaw = string.Format( "seller={0}", amazonSellerID );

                        //seller has marketplace id and sold by Amazon.com, and sold by amazon.com
                        amazonSellerName = Regex.Match( webData, "(<br />.+?)?Expédié et vendu par (<b>)*<a href=(\"|')/gp/help/seller/.+?\\.html.+?&amp;seller=(?<result>.+?)(\"|')>(?<storeName>.+?)</a>", RegexOptions.IgnoreCase ).Groups[ "storeName" ].Value.ToString();

                        _sellerID = IdentifyAmazonMarketplaceSellerID( amazonSellerID, amazonSellerName, AMPSCache, PSWS.CountryTypes.FR );
                    }
                    else
                    {
                        _sellerDataRaw = string.Empty;
                        _sellerID = 0;
                    }

                    if ( _sellerID <= 0 )
                    { errorDescription = string.Format( "Seller could not be identified! sellerIDText:{0}", _sellerDataRaw ); }

                    _parsedContent.AddParsedContent( _sellerID.ToString(), ParseDefinitionFieldTypes.AMAZONBUYBOXRETAILERID );
                }
                else if ( Regex.IsMatch( webData, "<b>Availability:</b>.+?Ships from and sold by Amazon.com.", RegexOptions.IgnoreCase | RegexOptions.Singleline ) )
                {
                    _parsedContent.AddParsedContent( "2", ParseDefinitionFieldTypes.AMAZONBUYBOXRETAILERID );
                }
                else if ( Regex.IsMatch( webData, "Ships from and sold by <b>Amazon.com</b>", RegexOptions.IgnoreCase | RegexOptions.Singleline ) )
                {
                    _parsedContent.AddParsedContent( "2", ParseDefinitionFieldTypes.AMAZONBUYBOXRETAILERID );
                }
                else if ( Regex.IsMatch( webData, "Enviado y vendido por <b>Amazon.es</b>", RegexOptions.IgnoreCase | RegexOptions.Singleline ) )
                {
                    // This is the fixed id written when the Spanish page shows the retailer's own
                    // Spanish site as seller. The French, Italian, Dutch and Arabic branches below
                    // do the same with their own ids.
                    _parsedContent.AddParsedContent( "1396508", ParseDefinitionFieldTypes.AMAZONBUYBOXRETAILERID );
                }
                else if ( Regex.IsMatch( webData, "Venduto e spedito da <b>Amazon.it</b>", RegexOptions.IgnoreCase | RegexOptions.Singleline ) )
                {
                    _parsedContent.AddParsedContent( "1174536", ParseDefinitionFieldTypes.AMAZONBUYBOXRETAILERID );
                }
                else if ( Regex.IsMatch( webData, "Expédié et vendu par <b>Amazon.fr</b>", RegexOptions.IgnoreCase | RegexOptions.Singleline ) )
                {
                    _parsedContent.AddParsedContent( "431108", ParseDefinitionFieldTypes.AMAZONBUYBOXRETAILERID );
                }
                else if ( Regex.IsMatch( webData, "Verzonden en verkocht door <b>Amazon.nl</b>", RegexOptions.IgnoreCase | RegexOptions.Singleline ) )
                {
                    _parsedContent.AddParsedContent( "11971347", ParseDefinitionFieldTypes.AMAZONBUYBOXRETAILERID );
                }
                else if ( Regex.IsMatch( webData, "(يُشحن ويُباع من|Ships from and sold by) <a href='[^']+' id='[^']+'>Amazon.sa</a>", RegexOptions.IgnoreCase | RegexOptions.Singleline ) )
                {
                    _parsedContent.AddParsedContent( "12957705", ParseDefinitionFieldTypes.AMAZONBUYBOXRETAILERID );
                }
                else if ( Regex.IsMatch( webData, "Available from <b><a href=(\"|')http://www.amazon.com.+?(\"|') .+?>these sellers</a></b>\\.", RegexOptions.IgnoreCase | RegexOptions.Singleline ) )
                {
                    // A page that only lists other sellers records 0, the same value used above
                    // for an unidentified seller, but with no error text.
                    _parsedContent.AddParsedContent( "0", ParseDefinitionFieldTypes.AMAZONBUYBOXRETAILERID );
                }
            }
            catch ( Exception ex )
            {
                // Walking the InnerException chain appends every nested message and stack trace
                // after any error text already set, so wrapped SOAP or regex failures stay
                // visible.
                for ( var e = ex; e != null; e = e.InnerException )
                {
                    errorDescription += $" exception:{e.Message}";
                    errorDescription += $" stack:{e.StackTrace}";
                }
            }
        }
        #endregion

        #region MarketPlaceSeller Functions
        /// <summary>
        /// Returns the internal id for a seller, or 0 when it cannot be determined. The result is
        /// found through the cache first and the pricing service second, and no exception from the
        /// service reaches the caller.
        /// </summary>
        public int IdentifyAmazonMarketplaceSellerID( string amazonSellerID, string sellerName, ConcurrentDictionary<string, MarketPlaceSeller> amazonSellerLookupCache, PSWS.CountryTypes country )
        {
            // A blank id or an empty name returns 0 before the cache or the service is touched. A
            // null amazonSellerID would throw at Trim, but every caller in this file passes regex
            // group values, which are never null.
            if ( amazonSellerID.Trim() == string.Empty || sellerName == string.Empty )
            { return 0; }

            int marketPlaceSellerAvalonID = 0;

            #region Retrieve From Cache
            // The lookup uses the id exactly as given, while entries are stored under the trimmed
            // id further down. These two match whenever the id carries no surrounding spaces.
            if ( amazonSellerLookupCache != null && amazonSellerLookupCache.ContainsKey( amazonSellerID ) )
            {
                return amazonSellerLookupCache[ amazonSellerID ].MarketPlaceAvalonSellerID;
            }
            #endregion

            // Each uncached lookup creates its own SOAP client instance, and _webServiceKey is
            // sent along with the request.
            PSWS.PLWS plws = new PSWS.PLWS();

            #region Ask Web Service
            try
            {
                marketPlaceSellerAvalonID = plws.LookupAmazonMarketplaceSellerID2( _webServiceKey, amazonSellerID, sellerName, country );
            }
            catch ( Exception )
            {
                // Any service failure is treated the same as "not found", so the caller sees 0 and
                // records its "could not be identified" error.
                marketPlaceSellerAvalonID = 0;
            }
            #endregion

            // Only positive ids are cached. Zero and failed answers are asked again on the next
            // call for the same seller.
            if ( marketPlaceSellerAvalonID > 0 )
            {
                MarketPlaceSeller amps = new MarketPlaceSeller();
                amps.MarketPlaceAvalonSellerID = marketPlaceSellerAvalonID;
                amps.MarketPlaceSellerUniqueID = amazonSellerID.Trim();
                // If another thread stored the same key first, TryAdd leaves that entry and
                // returns false, and the id from this call is still returned. A null cache skips
                // storing entirely.
                amazonSellerLookupCache?.TryAdd( amps.MarketPlaceSellerUniqueID, amps );

                return marketPlaceSellerAvalonID;
            }
            else
            {
                return 0;
            }
        }
        #endregion

        /// <summary>
        /// Returns an ASIN taken from _sellerData only when both the seller id and the name are
        /// empty; otherwise it returns an empty string. The sellerID argument plays no part in the
        /// result.
        /// </summary>
        private string IfNoMPSellersCheckForAsinNumber( string _sellerData, string amazonSellerID, string amazonSellerName, string asinNumber, int sellerID )
        {
            if ( string.IsNullOrEmpty( amazonSellerID ) && string.IsNullOrEmpty( amazonSellerName ) )
            {
                // The capture runs from ";asin=" up to the first "\">". For example,
                // "...;asin=AB12\">" returns "AB12", and no match returns an empty string.
                // Assigning to asinNumber changes only the local parameter, so callers get the
                // value through the return.
                return asinNumber = Regex.Match( _sellerData, @";asin=(?<result>.+?)"">", RegexOptions.IgnoreCase | RegexOptions.Singleline ).Groups[ "result" ].ToString().Trim();
            }
            return asinNumber = string.Empty;
        }
    }
}
