/*
 * Extracts seller offers from a Google Shopping comparison page for Canada, keyed by seller name.
 * ProcessMpSellers splits the page into per-seller blocks using either of two layouts.
 * ParseMarketplaceProductBySeller reads name, price, condition and shipping from each block by
 * trying lists of alternative patterns, and skips sellers already recorded. Values are stored as
 * captured strings, and stock is fixed to "See Seller's Website".
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using WeldeMex.WelleRix.Types;

namespace WeldeMex.WelleRix.MarketPlaceCrawlers.CA
{
    public class GoogleShoppingCaMpc : MarketplaceCrawler
    {
        private readonly ParseManager _parseManager = new ParseManager();
        private readonly List<string> _marketplaceSellerRegexes;
        private readonly List<string> _sellerNameRegexes;
        private readonly List<string> _priceRegexes;
        private readonly List<string> _shippingCostRegexes;
        private readonly List<string> _productConditionRegexes;

        public GoogleShoppingCaMpc(int sellerId) : base(sellerId)
        {
             // Two block layouts: an offer table row, or a list-result div ending in the
             // closing-div and comment sequence.
             _marketplaceSellerRegexes = new List<string>
            {
                "<tr class=\"os-row\"[^>]*>.+?</tr>",
                @"<div class=""sh-dlr__list-result"".+?</a></div></div><!--n-->"
            };
            
            // The seller name is taken from the linked name, from the name with an optional link,
            // or from the text after "from".
            _sellerNameRegexes = new List <string>()
            {
                "<span class=\"os-seller-name-primary\">\\s*<a[^>]+>(?<result>[^<]+)<",
                "<span class=\"os-seller-name-primary\">(\\s*<a href=\"[^\"]+\">\\s*)?(?<result>[^<]+)<",
                "(</span>|</b>) from (?<result>[^<]+)<"
            };
            // Prices keep their commas and dots as captured, e.g. "1,299.99".
            _priceRegexes = new List<string>
            {
                "<td class=\"os-price-col\">\\s*<span class=\"tiOgyd\">\\$(?<result>[\\d\\.,]+)<",
                "<span class=\"O8U6h\">\\$(?<result>[\\d\\.,]+)[^<]*<"
            };
            
            // The first pattern captures the word "Free" from either layout. The others capture a
            // dollar amount before "shipping".
            _shippingCostRegexes = new List <string>()
            {
                "(<div class=\"os-total-description\">[^<]*(?<result>Free)\\s*shipping[^<]*</div>|,\"[^\"]*(?<result>Free)\\s*shipping[^\"]*\",)",
                "<div class=\"os-total-description\">[^<]*\\+?\\$(?<result>[\\d\\.,]+)\\s*shipping[^<]*<",
                ",\"[^\"]*\\+\\$(?<result>[\\d\\.]+) shipping[^\"]*\","
            };
            
            // Only Used or Refurbished is captured; no match becomes "New" below.
            _productConditionRegexes = new List<string>()
            {
                "<td class=\"os-details-col\">\\s*(?<result>(Used|Refurbished))\\s*<",
                "<span class=\"O8U6h\">\\$[\\d\\.,]+ (?<result>(Used|Refurbished))<"
            };
        }

        #region Marketplace Sellers Parse

        public ParsedContent ProcessMpSellers
        (
            string webData
            , int plpId
            , ref ParsedContent parsedContent
            , ConcurrentDictionary<string,
            MarketPlaceSeller> marketplaceSellerCache
            , out string errStack
        )
        {
            // errStack always comes back empty.
            errStack = string.Empty;

            foreach (Match sellerItem in _parseManager.AttemptRegexesForMatchCollection(webData, _marketplaceSellerRegexes))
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
            var mpd = new MarketplaceCrawler.MarketplaceProductData();

            var mpSellerName = _parseManager.AttemptRegexes(mpSellerData, _sellerNameRegexes.ToArray()).Trim();
            
            // Each seller is recorded once. Because the name serves as both id and name, seller
            // "ShopX" is skipped when any Misc entry contains "ShopX|ShopX^".
            if (!parsedContent.Misc.Any(x => x.Contains($"{mpSellerName}|{mpSellerName}^")))
            {
                var price = _parseManager.AttemptRegexes(mpSellerData, _priceRegexes.ToArray()).Trim();
                var productCondition = _parseManager.AttemptRegexes(mpSellerData, _productConditionRegexes.ToArray()).Trim();
                productCondition = string.IsNullOrEmpty(productCondition) ? "New" : productCondition;
                
                var shippingCost = _parseManager.AttemptRegexes(mpSellerData, _shippingCostRegexes.ToArray()).Trim();
                // Any shipping text containing "Free" becomes "0"; an unmatched shipping value
                // stays empty.
                shippingCost = shippingCost.Contains("Free") ? "0" : shippingCost;

                // The seller name fills both the id and the name slots, so no seller-id lookup is
                // made. Stock is a fixed text because this page gives none.
                mpd.AddParsedValuesToMarketplaceData(ref mpd, mpSellerName, mpSellerName, price, "-1", "-1", "-1", shippingCost, "See Seller's Website", string.Empty, productCondition, string.Empty, string.Empty, string.Empty);
                mpd.AddDataToParsedContent(ref parsedContent, mpd);
            }
        }

        #endregion
    }
}
