/*
 * Turns a marketplace's offer-listing page into per-seller offer entries on a shared
 * ParsedContent. ProcessMPSellers first isolates the block between the SELVERIA "more buying
 * choices" marker comments and then splits it into offer rows. ParseMarketplaceProductBySeller
 * reads each row with case-sensitive patterns. It resolves the seller to a system id through
 * ParseManager and the shared cache, converts price and shipping to decimal text, and appends one
 * marketplace entry per row with no duplicate check.
 */
#region Using directives

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Web;
using WeldeMex.InternetDataAccess;
using WeldeMex.WelleRix.Lib;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Lib;
using WeldeMex.PSCommonLib.PSWS;
using Utility = WeldeMex.PSCommonLib.Lib.Utility;
#endregion

namespace WeldeMex.WelleRix.MarketPlaceCrawlers.AU
{
    public class AmazonAUMPC : MarketplaceCrawler, IMarketplaceCrawler
    {
        private readonly List<string> _stockOptions;
        private readonly WebAccess _webAccess;
        private readonly ParseManager _parseManager;

        public AmazonAUMPC(int sellerId) : base(sellerId)
        {
            this._webAccess = new WebAccess();
            this._parseManager = new ParseManager();
            // Delivery and stock text candidates tried by AttemptRegexes in list order: arrival
            // window, shipping message, pre-order button, and delivery-rates link.
            this._stockOptions = new List<string>
                                     {
                                         @"<span class=\""a-list-item\"">\s*(?<result><b>Arrives between</b>[^<]+)\s*</span>",
                                         @"<span id=\""[^\""]+\"">(?<result>[^<]+)\s*<span id=\""shippingMessage",
                                         @"type=\""submit\"" value=\""(?<result>Pre-order) this item",
                                         @"<span class=\""a-list-item\"">\s*<a href=\""[^\""]+\"">(?<result>Delivery rates.+?</a>)\.?\s*</span>",
                                     };
        }


        /// <summary>
        /// Throws when the seller cannot be resolved. ProcessMPSellers does not catch this, so the
        /// remaining rows are not parsed.
        /// </summary>
        public void ParseMarketplaceProductBySeller(string mpSellerData, ref ParsedContent parsedContent, ConcurrentDictionary<string, MarketPlaceSeller> marketplaceSellerCache)
        {
            var mpProductData = new MarketplaceCrawler.MarketplaceProductData();
            var psMarketplaceSellerId = 0;

            var sellerId = string.Empty;
            string sellerName;
            string sellerPrice;
            string sellerShippingPrice;
            var sellerRebatePrice = 0.0M;
            var sellerSalePrice = 0.0M;
            var sellerBasketPrice = 0.0M;
            var mpSellerShippingEstimate = string.Empty;

            // These patterns use no RegexOptions, so the markup must match case exactly.
            sellerId = Regex.Match(mpSellerData, @"seller=(?<result>\w+)").Groups["result"].Value;
            sellerName =
                Regex.Match(mpSellerData,
                                @"<h3 class=\""a-spacing-none olpSellerName\"">\s*(<span class=\""[^\""]+\"">\s*<a href=\""[^\""]+\"">(?<result>[^<]+)</a>|<img alt=\""(?<result>[^\""]+)\"")")
                    .Groups["result"].Value;
            // Falls back to the raw seller id when no name or logo text is found.
            if (String.IsNullOrWhiteSpace(sellerName)) sellerName = sellerId;

            // A row named "Amazon AU" with no seller link gets fixed seller identifiers without a
            // lookup. Every other row must resolve to a system id of 1 or more.
            if (sellerName.Equals("Amazon AU") && String.IsNullOrWhiteSpace(sellerId))
            {
                sellerId = "ANEGB3WVEVKZB";
                psMarketplaceSellerId = 4839789;
            }
            else if ((psMarketplaceSellerId = _parseManager.IdentifyAmazonMarketplaceSellerID(sellerId, sellerName, marketplaceSellerCache, CountryTypes.AU)) < 1)
            {
                throw new Exception(String.Format("Amazon (CA) - Could not reconcile SelveRia SellerID from : {0} - {1}\n", sellerId, sellerName));
            }


            // Decimal.TryParse with the current culture allows group separators, so "$1,299.00"
            // yields 1299.00. A missing or unparsable price becomes -1.
            if (!Decimal.TryParse(Regex.Match(mpSellerData, @"<span class=\""a-size-large a-color-price olpOfferPrice a-text-bold\"">\s*\$(?<result>[\d\.(,)?]+)\s*</span>").Groups["result"].Value, out decimal result))
            {
                result = -1.0M;
            }
            sellerPrice = result.ToString();

            // Shipping is -1 when no dollar charge is shown.
            if (!Decimal.TryParse(Regex.Match(mpSellerData, @"<span class=\""olpShippingPrice\"">\$(?<result>[\d\.]+)</span>").Groups["result"].Value, out decimal headToHead_DollarsOff))
            {
                headToHead_DollarsOff = -1.0M;
            }
            // "FREE Delivery" anywhere in the row, in any case, overrides any parsed charge with
            // zero.
            headToHead_DollarsOff = Regex.IsMatch(mpSellerData, @"FREE Delivery", RegexOptions.IgnoreCase | RegexOptions.Singleline) ? Decimal.Zero : headToHead_DollarsOff;
            sellerShippingPrice = headToHead_DollarsOff.ToString();


            var headToHead_ShipsFrom = Regex.Match(mpSellerData, @"<span class=\""a-list-item\"">\s*Ships from (?<result>[\w\s]+)").Groups["result"].Value;
            var mpCondition = Regex.Match(mpSellerData, @"<span class=\""a-size-medium olpCondition a-text-bold\"">\s*(?<result>New)\s*</span>").Groups["result"].Value;


            // Left empty when none of the stock patterns match.
            mpSellerShippingEstimate = _parseManager.AttemptRegexes(mpSellerData, this._stockOptions.ToArray());

            // The seller name is passed empty. Rebate, sale and basket prices are always the zero
            // decimals declared above.
            mpProductData.AddParsedValuesToMarketplaceData(ref mpProductData, psMarketplaceSellerId.ToString(), string.Empty, sellerPrice, sellerRebatePrice.ToString(), sellerSalePrice.ToString(), sellerBasketPrice.ToString(), sellerShippingPrice,
                                                                 mpSellerShippingEstimate, headToHead_ShipsFrom, mpCondition, string.Empty, string.Empty, string.Empty);
            mpProductData.AddDataToAmazonParsedContent(ref parsedContent, mpProductData);
        }


        public ParsedContent ProcessMPSellers(string webData, int plpID, ref ParsedContent parsedContent, ConcurrentDictionary<string, MarketPlaceSeller> marketplaceSellerCache, out string errStack)
        {
            errStack = String.Empty;
            // If the marker comments are absent, m.Value is empty and no offers are parsed.
            var m = Regex.Match(webData, @"<!-- SELVERIA START MORE BUYING CHOICES.+?SELVERIA END MORE BUYING CHOICES -->", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            // A row ends at the closing form and three divs, or at the divider that separates
            // offers, whichever comes first after the row div.
            foreach (Match entry in Regex.Matches(m.Value, @"<div class=\""a-row a-spacing-mini olpOffer\"" role=\""row\"">.+?(</form>\s*</div>\s*</div>\s*</div>|<hr class=\""a-spacing-mini a-divider-normal\"">)", RegexOptions.IgnoreCase | RegexOptions.Singleline))
            ParseMarketplaceProductBySeller(entry.Value, ref parsedContent, marketplaceSellerCache);

            return parsedContent;
        }
    }
}
