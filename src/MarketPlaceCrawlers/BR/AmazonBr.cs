/*
 * Extracts one record per seller offer from a Brazilian Amazon offer-listing page.
 * ProcessMpSellers cuts the page into offer blocks and hands each block to
 * ParseMarketplaceProductBySeller. That method resolves the seller to an internal id, reads price,
 * shipping, condition, origin and stock, and appends the result to the ParsedContent passed by
 * reference. Seller ids come from marketplaceSellerCache through ParseManager. An offer whose
 * seller cannot be resolved throws, which stops parsing of the whole page.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.PSWS;

namespace WeldeMex.WelleRix.MarketPlaceCrawlers.BR
{
    public class AmazonBr : MarketplaceCrawler
    {
        private readonly ParseManager _parseManager;
        /// <summary>
        /// Stock patterns passed in order to AttemptRegexes. The first captures the text of the
        /// first fast-track list item. The second captures the literal "Adicionar ao carrinho" only
        /// when an add-to-cart button is present.
        /// </summary>
        private readonly List<string> _stockOptions;

        public AmazonBr(int sellerId) : base(sellerId)
        {
            _parseManager = new ParseManager();
            _stockOptions = new List<string>
            {
                "<ul class=\"a-unordered-list a-vertical olpFastTrack\">\\s*<li><span class=\"a-list-item\">\\s*(?<result>[^<]+)\\s*<",
                "<input name=\"submit\\.addToCart\" class=\"a-button-input\" type=\"submit\" value=\"(?<result>Adicionar ao carrinho)\">"
            };
        }
        
        #region Marketplace Sellers Parse

        /// <summary>
        ///     The main driver of the parser flow for parsing the marketplace
        /// </summary>
        /// <param name="webData"> The web data. </param>
        /// <param name="productId"> The SelveRia product Id. </param>
        /// <param name="parsedContent"> The parsed content. </param>
        /// <returns> The filled out Parsed Content. </returns>
        public ParsedContent ProcessMpSellers
        (
              string webData
            , int productId
            , ref ParsedContent parsedContent
            , ConcurrentDictionary<string, MarketPlaceSeller> marketplaceSellerCache
            , out string errStack
        )
        {
            // errStack always comes back empty; a failure for a seller surfaces as an exception
            // instead.
            errStack = string.Empty;

            // Each lazy match runs from an olpOffer row to the nearest Prime "Cancel anytime" text
            // or add-to-cart input, so one match is one seller's offer. Singleline lets a block
            // span lines. An offer with neither ending produces no match and is not parsed.
            foreach (Match sellerItem in Regex.Matches(webData, "<div class=\"a-row a-spacing-mini olpOffer\" role=\"row\">.+?(Join Prime\\s*(<\\/a><\\/span><\\/span>\\s*</span>\\s*)?<span class=[^>]+>\\s*Cancel anytime|<input name=\"submit\\.addToCart[^>]+>)",
                RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                ParseMarketplaceProductBySeller(sellerItem.Value, ref parsedContent, marketplaceSellerCache);
            }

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
            MarketplaceCrawler.MarketplaceProductData mpd = new MarketplaceCrawler.MarketplaceProductData();

            int psMpSellerId = 0;
            string sellerId = String.Empty;
            string sellerName = String.Empty;
            string price = String.Empty;
            decimal shippingCost = 0.0m;
            decimal numericPrice = 0.0m;
            string productCondition = String.Empty;
            string availability = String.Empty;
            string shipsFrom = string.Empty;

            sellerId = Regex.Match(mpSellerData, "seller=(?<result>\\w+)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
            sellerName = Regex.Match(mpSellerData, "<h3 class=\"a-spacing-none olpSellerName\">\\s*(<span class=\"[^\"]+\">\\s*<a href=\"[^\"]+\">(?<result>[^<]+)</a>|<img alt=\"(?<result>[^\"]+)\")").Groups["result"].Value;
            // A missing or blank name falls back to the raw seller= value, so the lookup below
            // still has a key.
            sellerName = string.IsNullOrWhiteSpace(sellerName) ? sellerId : sellerName;

            // A name of exactly "Amazon.com.br" takes this crawler's own seller id without a
            // lookup. Any other seller needs an id of at least 1 from the cache lookup. Otherwise
            // the exception leaves ProcessMpSellers and no later offers on the page are parsed.
            if (sellerName.Equals("Amazon.com.br"))
                psMpSellerId = this.sellerId;
            else if ((psMpSellerId = _parseManager.IdentifyAmazonMarketplaceSellerID(sellerId, sellerName, marketplaceSellerCache, CountryTypes.BR)) < 1)
                throw new Exception(String.Format("Amazon (BR) - Could not reconcile SelveRia SellerID from : {0} - {1}\n", sellerId, sellerName));

            // The Brazilian number format is normalized before parsing: "R$ 1.234,56" drops its
            // dots to give "1234,56", then the comma becomes a dot, giving "1234.56". A missing or
            // unparsable price becomes -1.
            price = Regex.Match(mpSellerData, "<span class=\"a-size-large a-color-price olpOfferPrice a-text-bold\">\\s*R\\$\\s*(?<result>[\\d\\.,]+)\\s*<", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Replace(".", String.Empty).Replace(",", ".");
            if (!Decimal.TryParse(price, out numericPrice))
                numericPrice = -1.0m;

            // Shipping only swaps the comma, e.g. "12,90" becomes "12.90". No match gives an empty
            // string, which fails parsing and yields -1.
            price = Regex.Match(mpSellerData, "<span class=\"olpShippingPrice\">R\\$\\s*(?<result>[\\d\\.,]+)<", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Replace(",", ".");
            if (!Decimal.TryParse(price, out shippingCost))
                shippingCost = -1.0m;

            // Free-shipping text wins over any parsed amount, including the -1 fallback.
            shippingCost = mpSellerData.Contains("Frete GRÁTIS") ? 0.0m : shippingCost;

            productCondition = Regex.Match(mpSellerData, "<span class=\"a-size-medium olpCondition a-text-bold\">\\s*(?<result>[^<]+)<", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim();

            // Origin is the letters and spaces after "País de envio:" up to the first period. The
            // "Origem do envio:" label is tried only when the first finds nothing.
            shipsFrom = Regex.Match(mpSellerData, "<span class=\"a-list-item\">\\s*País de envio: (?<result>[\\w\\s]+)\\.", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
            if (String.IsNullOrEmpty(shipsFrom))
                shipsFrom = Regex.Match(mpSellerData, "<span class=\"a-list-item\">\\s*Origem do envio: (?<result>[\\w\\s]+)\\.", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;

            availability = _parseManager.AttemptRegexes(mpSellerData, _stockOptions.ToArray()).Trim();
            // Only add-to-cart text or a Brazil origin phrase inside the captured stock text
            // counts as in stock. Everything else, including an empty result, is out of stock.
            availability = availability.Contains("Adicionar ao carrinho") || availability.Contains("País de envio: Brasil") || availability.Contains("Origem do envio: Brasil") ? "Em Estoque" : "Fora De Estoque";

            // Numbers are passed as strings, so failed parses travel as "-1". The three "-1"
            // literals and the empty strings fill slots this page does not supply.
            mpd.AddParsedValuesToMarketplaceData(ref mpd, psMpSellerId.ToString(), string.Empty, numericPrice.ToString(), "-1", "-1", "-1", shippingCost.ToString(), availability, shipsFrom, productCondition, string.Empty, string.Empty, string.Empty);
            mpd.AddDataToAmazonParsedContent(ref parsedContent, mpd);
        }

        #endregion
    }
}
