/*
 * Extracts one record per seller offer from a Canadian Amazon offer-listing page. ProcessMpSellers
 * splits the page into offer blocks and passes each to ParseMarketplaceProductBySeller. That
 * method resolves the seller id and skips sellers already present in parsedContent.Misc. Otherwise
 * it reads price, condition, shipping, stock and origin as raw strings and appends them. An
 * unresolved seller throws and stops the rest of the page.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.PSWS;

namespace WeldeMex.WelleRix.MarketPlaceCrawlers.CA
{
    public class AmazonCaMpc : MarketplaceCrawler
    {
        /// <summary>
        /// Tried in order by AttemptRegexes: first the fast-track list text, then the "Temporarily
        /// out of stock" expander text, then the literal "Add to cart" from the button.
        /// </summary>
        private readonly List<string> _stockOptions;

        public AmazonCaMpc(int sellerId) : base(sellerId)
        {
            _stockOptions = new List<string>
            {
                "<ul class=\"a-unordered-list a-vertical olpFastTrack\">\\s*<li><span class=\"a-list-item\">\\s*(?<result>[^<]+)\\s*<",
                "class=\"a-expander-content a-expander-partial-collapse-content\">\\s*(?<result>Temporarily out of stock)",
                "<input name=\"submit\\.addToCart\" class=\"a-button-input\" type=\"submit\" value=\"(?<result>Add to cart)\">"
            };
        }
        
        #region Marketplace Sellers Parse

        /// <summary>
        ///     The main driver of the parser flow for parsing the marketplace
        /// </summary>
        /// <param name="webData"> The web data. </param>
        /// <param name="plpID"> The SelveRia product Id. </param>
        /// <param name="parsedContent"> The parsed content. </param>
        /// <returns> The filled out Parsed Content. </returns>
        public ParsedContent ProcessMpSellers
        (
            string webData
            , int plpID
            , ref ParsedContent parsedContent
            , ConcurrentDictionary<string, MarketPlaceSeller> marketplaceSellerCache
            , out string errStack
        )
        {
            // errStack always comes back empty; an unresolved seller surfaces as an exception.
            errStack = string.Empty;

            // One lazy match per offer, ending at the nearest Prime "Cancel anytime" text or
            // add-to-cart input. Each match is parsed in turn into the same parsedContent.
            foreach (Match sellerItem in Regex.Matches(webData, 
                                                        "<div class=\"a-row a-spacing-mini olpOffer\" role=\"row\">.+?(Join Prime\\s*(<\\/a><\\/span><\\/span>\\s*</span>\\s*)?<span class=[^>]+>\\s*Cancel anytime|<input name=\"submit\\.addToCart[^>]+>)",
                                                        RegexOptions.IgnoreCase | RegexOptions.Singleline ))
                ParseMarketplaceProductBySeller(sellerItem.Value, ref parsedContent, marketplaceSellerCache);

            return parsedContent;
        }

        /// <summary>
        ///     The secondary level parse that will parse out the full product data for a single seller
        /// </summary>
        /// <param name="mpSellerData"> The content for a single seller on a marketplace page </param>
        /// <param name="parsedContent"> The container for the to-be marketplace data collected. </param>
        public void ParseMarketplaceProductBySeller
        (
            string mpSellerData
            , ref ParsedContent parsedContent
            , ConcurrentDictionary<string, MarketPlaceSeller> marketplaceSellerCache
        )
        {
            // A new ParseManager is created for every seller block.
            ParseManager pm = new ParseManager();
            MarketplaceProductData mpd = new MarketplaceProductData();

            int psMpSellerId = 0;
            string sellerID = string.Empty;
            string sellerName = string.Empty;
            string price = string.Empty;
            string shippingCost = string.Empty;
            string productCondition = string.Empty;
            string availability = string.Empty;
            string shipsFrom = string.Empty;

            // Unlike most patterns here this one has no options, so "seller=" must match case
            // exactly.
            sellerID = Regex.Match(mpSellerData, "seller=(?<result>\\w+)").Groups["result"].Value;
            sellerName = Regex.Match(mpSellerData, "<h3 class=\"a-spacing-none olpSellerName\">\\s*(<span class=\"[^\"]+\">\\s*<a href=\"[^\"]+\">(?<result>[^<]+)</a>|<img alt=\"(?<result>[^\"]+)\")").Groups["result"].Value;
            // Only an empty name falls back to the seller id; a whitespace-only name is kept as it
            // is.
            sellerName = string.IsNullOrEmpty(sellerName) ? sellerID : sellerName;
            
            // When the seller is Amazon.ca and there is no seller= value, the seller gets a fixed
            // name and id 141172 without a lookup. An Amazon.ca entry that does carry a seller id
            // goes through the cache lookup like any other seller.
            if (sellerName.Equals("Amazon.ca") && string.IsNullOrWhiteSpace(sellerID))
            {
                sellerName = "Amazon (CA)";
                psMpSellerId = 141172;
            }
            else if ((psMpSellerId = pm.IdentifyAmazonMarketplaceSellerID(sellerID, sellerName, marketplaceSellerCache, CountryTypes.CA)) < 1)
                throw new Exception(string.Format("Amazon (CA) - Could not reconcile SelveRia SellerID from : {0} - {1}\n", sellerID, sellerName));

            // Each seller is recorded once per parsedContent. For id 141172, any Misc entry
            // containing ":141172^" makes this block a no-op, so later offers from the same seller
            // are dropped.
            if (!parsedContent.Misc.Any(x => x.Contains(string.Format(":{0}^", psMpSellerId))))
            {
                // The price is kept exactly as captured, commas included, e.g. "1,299.99"; no
                // numeric parsing happens here.
                price = Regex.Match(mpSellerData, "<span class=\"a-size-large a-color-price olpOfferPrice a-text-bold\">\\s*CDN\\$\\s*(?<result>[\\d\\.,]+)\\s*<", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
                // Only "New" is captured; any other condition leaves an empty string.
                productCondition = Regex.Match(mpSellerData, "<span class=\"a-size-medium olpCondition a-text-bold\">\\s*(?<result>New)\\s*<", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim();
                // "FREE Shipping" gives "0". Otherwise the value is the digits and dots after the
                // currency text in olpShippingPrice, e.g. "CDN$ 5.99" gives "5.99". No match gives
                // an empty string.
                shippingCost = Regex.IsMatch(mpSellerData, "<p class=\"olpShippingInfo\">\\s*<span class=\"a-color-secondary\">\\s*([^<]+<b>)?(?<result>FREE Shipping)", RegexOptions.IgnoreCase | RegexOptions.Singleline) ? "0" : Regex.Match(mpSellerData, "<span class=\"olpShippingPrice\">[^\\d]+\\s*(?<result>[\\d\\.]+)<", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
                availability = pm.AttemptRegexes(mpSellerData, _stockOptions.ToArray()).Trim();

                // An empty stock result counts as in stock. So do fast-track texts containing "In
                // stock" or "Dispatched from", and the add-to-cart capture.
                availability = string.IsNullOrEmpty(availability) || availability.Contains("In stock") || availability.Contains("Dispatched from") || availability.Contains("Add to cart") ? "In Stock" : availability;
                // Only the exact expander text maps to "Out of Stock"; any other fast-track text
                // passes through unchanged.
                availability = availability.Equals("Temporarily out of stock") ? "Out of Stock" : availability;

                // No options are set, so "Ships from" is case sensitive; the capture runs up to
                // the first period.
                shipsFrom = Regex.Match(mpSellerData, "<span class=\"a-list-item\">\\s*Ships from\\s*(?<result>[^\\.]+)\\.\\s*<").Groups["result"].Value;

                mpd.AddParsedValuesToMarketplaceData(ref mpd, psMpSellerId.ToString(), string.Empty, price, "-1", "-1", "-1", shippingCost, availability, shipsFrom, productCondition, string.Empty, string.Empty, string.Empty);
                mpd.AddDataToAmazonParsedContent(ref parsedContent, mpd);
            }
        }

        #endregion
    }
}
