/*
 * Reads one German marketplace product page as raw HTML and writes price, stock, shipping,
 * condition and seller-ID entries into the shared parsed-content store, mostly as a numeric seller
 * ID joined to the value with a caret. Three regex tests first decide whether the page is a
 * Prime-only pantry item sold and shipped by the marketplace itself; if so, a fixed seller ID is
 * used and only price and stock are read. Otherwise the seller name and merchant ID are scraped
 * and mapped to an ID through IdentifyAmazonMarketplaceSellerID and the AMPRCache cache. Price,
 * shipping, condition and stock are then read from page markup and embedded data text. Any
 * exception is turned into errorDescription text instead of propagating.
 */
using AngleSharp;
using AngleSharp.Html.Parser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.PSWS;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace WeldeMex.WelleRix
{
    public partial class ParseManager
    {
        /// <summary>
        /// errorDescription ends empty on success, or holds the exception message plus stack trace
        /// on failure; parsed values leave only through _parsedContent.
        /// </summary>
        public void ParseAmazonDEMarketplaceRetailers(
            string webData,
            out string errorDescription,
            ConcurrentDictionary<string, MarketPlaceSeller> AMPRCache,
            int plpID
        )
        {
            errorDescription = string.Empty;
            List<string> sellers = new List<string>();

            bool isPantryPrimeOnly;
            // All three markers must match: the pantry badge image, the Prime-exclusive notice
            // (the dot in "f.r" accepts any character), and the sold-and-shipped-by-marketplace
            // text; if any is missing, the general seller path runs.
            if (
                Regex.IsMatch(
                    webData,
                    "<span id=\"pantryBadge\" class=\"pantryBadge inlineBlock-display\">\\s*<img alt=\"Amazon Pantry\" src=\"[^\"]+\" class=\"pantryBadge\" id=\"pantry-badge\"",
                    RegexOptions.IgnoreCase | RegexOptions.Singleline
                )
                && Regex.IsMatch(
                    webData,
                    "<span id=\"pantryPrimeMsgBB\" class=\"a-text-bold\">\\s*Dieser Artikel ist exklusiv f.r Prime-Mitglieder\\.\\s*</span>",
                    RegexOptions.IgnoreCase | RegexOptions.Singleline
                )
                && Regex.IsMatch(
                    webData,
                    "Verkauf und Versand durch Amazon\\.",
                    RegexOptions.IgnoreCase | RegexOptions.Singleline
                )
            )
            {
                isPantryPrimeOnly = true;
            }
            else
            {
                isPantryPrimeOnly = false;
            }
            try
            {
                // Defaults when a field is not found: price 0, shipping -1 and empty text; -1
                // marks a value that could not be read.
                decimal Amazonprice = 0M;
                int MarketplaceSellerID = 0;
                string AvailabilityStatus = string.Empty;
                decimal AmazonRebate1 = 0M;
                decimal AmazonRebate2 = 0M;
                string productCondition = string.Empty;
                decimal shippingCost = -1M;
                string ShipFromLocation = string.Empty;
                string AmazonMarketPlaceSellerName = string.Empty;
                string merchantId = string.Empty;

                if(isPantryPrimeOnly)
                {
                    Amazonprice = 0M;
                    // Same fixed ID that the other branch assigns when the scraped seller name
                    // equals the marketplace's own name.
                    MarketplaceSellerID = 415978;
                    AvailabilityStatus = string.Empty;
                    AmazonRebate1 = 0M;
                    AmazonRebate2 = 0M;
                    productCondition = string.Empty;
                    shippingCost = -1M;
                    ShipFromLocation = string.Empty;
                    AmazonMarketPlaceSellerName = string.Empty;

                    // Dots in the text after "EUR " are dropped as thousands separators and commas
                    // become dots before an invariant-culture parse; with no match
                    // the group is empty, TryParse fails and the price becomes -1.
                    if(!Decimal.TryParse(Regex.Match(webData, "<span id=\"priceblock_ourprice\" class=\"a-size-large a-color-price\">EUR (?<m>[^<]+)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["m"].Value.Replace(".", "").Replace(",", "."), System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out Amazonprice))
                    {
                        Amazonprice = -1M;
                    }

                    // Only the success-styled availability span counts; other markup leaves the
                    // status empty, and it is still written as AMSTOCK.
                    AvailabilityStatus = Regex.Match(webData, "<div id=\"availability\" class=\"a-section a-spacing-none\">\\s*<span class=\"a-size-medium a-color-success\">(?<result>[^<]+)</span>\\s*</div>", RegexOptions.Singleline).Groups["result"].Value.Trim();
                    AvailabilityStatus = CleanRemoveHtmlTags(AvailabilityStatus);

                    // Price is stored only when positive, so a -1 from a failed parse writes no
                    // price, while stock, shipping, condition and ship-from are always written.
                    if (Amazonprice > 0M)
                        this._parsedContent.AddParsedContent((object)(MarketplaceSellerID.ToString() + "^" + Amazonprice.ToString()), ParseDefinitionFieldTypes.AMPRICE);
                    this._parsedContent.AddParsedContent((object)(MarketplaceSellerID.ToString() + "^" + AvailabilityStatus), ParseDefinitionFieldTypes.AMSTOCK);
                    this._parsedContent.AddParsedContent(MarketplaceSellerID.ToString(), (object)shippingCost, ParseDefinitionFieldTypes.SHIPPINGCOST);
                    this._parsedContent.AddParsedContent((object)(MarketplaceSellerID.ToString() + "^" + productCondition), ParseDefinitionFieldTypes.PRODUCTCONDITION);
                    this._parsedContent.AddParsedContent(MarketplaceSellerID.ToString(), (object)ShipFromLocation, ParseDefinitionFieldTypes.SHIPFROMLOCATION);
                    // Both rebates are still 0 at this point, so no rebate entry is written and
                    // the early return ends the method.
                    if (AmazonRebate1 > 0M)
                        this._parsedContent.AddParsedContent((object)(MarketplaceSellerID.ToString() + "^" + AmazonRebate1.ToString()), ParseDefinitionFieldTypes.AMREBATE1);
                    if (!(AmazonRebate2 > 0M))
                        return;
                    this._parsedContent.AddParsedContent((object)(MarketplaceSellerID.ToString() + "^" + AmazonRebate2.ToString()), ParseDefinitionFieldTypes.AMREBATE2);
                }
                else if (sellers.Count == 0)
                {
                    // Seller name comes from the merchant-info line, first in German and then in
                    // English wording; the lazy group stops at the first period before the closing
                    // span.
                    AmazonMarketPlaceSellerName = Regex.Match(webData, "<div id=\"merchant-info\" class=\"a-section a-spacing-base\">\\s*<span>Verkauf und Versand durch (?<result>.+?)\\.</span>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim();
                    if (string.IsNullOrEmpty(AmazonMarketPlaceSellerName))
                        AmazonMarketPlaceSellerName = Regex.Match(webData, "<div id=\"merchant-info\" class=\"a-section a-spacing-base\">\\s*<span>Dispatched from and sold by (?<result>.+?)\\.</span>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim();
                    // With no seller line in either language, the entry falls back to the
                    // marketplace itself with a fixed merchant ID and "Out of stock"; the price of
                    // 0 is later overwritten by the priceAmount read.
                    if (string.IsNullOrEmpty(AmazonMarketPlaceSellerName))
                    {
                        AmazonMarketPlaceSellerName = "Amazon";
                        merchantId = "A3JWKAKR8XB7XF";
                        AvailabilityStatus = "Out of stock";
                        Amazonprice = 0M;
                    }
                    if (string.IsNullOrEmpty(merchantId))
                        merchantId = Regex.Match(webData, "name=\"merchantID\" value=\"(?<result>.+?)\">", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();
                    // A case-insensitive match of the seller name against the marketplace's own
                    // name gets the fixed ID; any other name is resolved through the cache with
                    // Germany as the country.
                    if (AmazonMarketPlaceSellerName.ToLower().Equals("amazon"))
                    {
                        AmazonMarketPlaceSellerName = "Amazon (DE)";
                        MarketplaceSellerID = 415978;
                    }
                    else
                        MarketplaceSellerID = this.IdentifyAmazonMarketplaceSellerID(merchantId, AmazonMarketPlaceSellerName, AMPRCache, CountryTypes.Germany);
                    // Shipping is read from the delivery-price attribute after the euro sign, so
                    // "€3.99" gives 3.99 and a missing attribute gives -1.
                    if (!Decimal.TryParse(Regex.Match(webData, "data-csa-c-delivery-price=\"€(?<result>.+?)\"").Groups["result"].Value, out shippingCost))
                        shippingCost = -1M;
                    // As a fallback, the DELIVERY link text is checked for free-delivery wording
                    // in German or English, which gives 0; otherwise the value stays -1.
                    if (shippingCost == -1M)
                        shippingCost = Regex.IsMatch(Regex.Match(webData, "data-csa-c-mir-type=\"DELIVERY\".+?href=\"[^\"]+\">(?<result>.+?)</a>").Groups["result"].Value.ToLower(), "kostenlose lieferung|free delivery", RegexOptions.IgnoreCase | RegexOptions.Singleline) ? 0M : -1M;
                    productCondition = Regex.Match(webData, "\"buyingOptionType\":\"(?<result>.+?)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
                    // Price is the first "priceAmount" value up to the next comma:
                    // "\"priceAmount\":12.5," yields 12.5, and an absent field yields -1.
                    if (!Decimal.TryParse(Regex.Match(webData, "\"priceAmount\":(?<result>.+?),", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out Amazonprice))
                        Amazonprice = -1M;
                    // This read runs only when the no-seller fallback has not already set "Out of
                    // stock".
                    if (string.IsNullOrEmpty(AvailabilityStatus))
                        AvailabilityStatus = Regex.Match(webData, "<div id=\"availability\" class=\"[^\"]+\">\\s*<span class=\"[^\"]+\">(?<result>[^<]+)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim();
                    // An empty availability span still counts as "In stock." if the page has a
                    // buy-now checkout header or an add-to-basket or add-to-cart button, but only
                    // when the status is still empty.
                    if (string.IsNullOrEmpty(AvailabilityStatus) && Regex.IsMatch(webData, "<div id=\"availability\" class=\"[^\"]+\">\\s*<span class=\"[^\"]+\">\\s*</span>", RegexOptions.IgnoreCase | RegexOptions.Singleline) && Regex.IsMatch(webData, "\"TURBO_CHECKOUT_HEADER\":\"Buy now:", RegexOptions.IgnoreCase | RegexOptions.Singleline))
                        AvailabilityStatus = "In stock.";
                    if (string.IsNullOrEmpty(AvailabilityStatus) && Regex.IsMatch(webData, "<div id=\"availability\" class=\"[^\"]+\">\\s*<span class=\"[^\"]+\">\\s*</span>", RegexOptions.IgnoreCase | RegexOptions.Singleline) && Regex.IsMatch(webData, "class=\"a-button-input\" type=\"submit\" value=\"Add to (Basket|Cart)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline))
                        AvailabilityStatus = "In stock.";
                    // Unlike the pantry path, every field is written unconditionally as a
                    // caret-joined string, including a -1 price or shipping, and the seller ID is
                    // also recorded alone.
                    this._parsedContent.AddParsedContent((object)string.Format("{0}^{1}", (object)MarketplaceSellerID, (object)Amazonprice), ParseDefinitionFieldTypes.AMPRICE);
                    this._parsedContent.AddParsedContent((object)string.Format("{0}^{1}", (object)MarketplaceSellerID, (object)AvailabilityStatus), ParseDefinitionFieldTypes.AMSTOCK);
                    this._parsedContent.AddParsedContent((object)string.Format("{0}^{1}", (object)MarketplaceSellerID, (object)shippingCost), ParseDefinitionFieldTypes.SHIPPINGCOST);
                    this._parsedContent.AddParsedContent((object)string.Format("{0}^{1}", (object)MarketplaceSellerID, (object)productCondition), ParseDefinitionFieldTypes.PRODUCTCONDITION);
                    this._parsedContent.AddParsedContent((object)string.Format("{0}", (object)MarketplaceSellerID), ParseDefinitionFieldTypes.AMPSELLERID);
                }
            }
            catch (Exception ex)
            {
                // Entries written before the throw stay in the store; the failure is reported only
                // through this text.
                errorDescription = ex.Message + " " + ex.StackTrace;
            }
        }
    }
}
