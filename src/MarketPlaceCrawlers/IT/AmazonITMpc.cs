/*
 * Turns an Italian marketplace offer page into marketplace seller entries appended to a
 * ParsedContent. ProcessMPSellers looks for blocks wrapped in SELVERIA START/END MARKETPLACE
 * SELLER markers and hands each block to ParseMarketplaceProductBySeller. When there are no such
 * blocks, it treats the whole page as a single product page and passes it to ParseProductPage.
 * Both parsers resolve a numeric seller id, scrape price, shipping, stock and condition text with
 * regexes, and pass the values to MarketplaceProductData, which writes them into parsedContent.
 * The _stockOptions patterns are built once in the constructor and only read afterwards.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using AngleSharp.Html.Parser;
using System.Text.RegularExpressions;

using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.PSWS;

namespace WeldeMex.WelleRix.MarketPlaceCrawlers.IT
{
   /// <summary>
   /// Manages marketplace parsing logic
   /// </summary>
   public class AmazonITMpc : MarketplaceCrawler, IMarketplaceCrawler
   {
      /// <summary>
      /// Stock patterns handed to AttemptRegexes by ParseMarketplaceProductBySeller; each one
      /// captures its text into a group named result.
      /// </summary>
      private readonly List<string> _stockOptions;
      /// <summary>
      /// Constructor
      /// </summary>
      /// <param name="sellerId">Seller ID of the object that called this instance of SCC</param>
      public AmazonITMpc(int sellerId)
         : base(sellerId)
      {
         // These patterns cover a delivery-date line, two guaranteed-delivery lines and an
         // unavailable notice; guaranteed-delivery text is later mapped to Disponibile, while the
         // other captures pass through unchanged.
         _stockOptions = new List<string> { @"class=""a-expander-content a-expander-partial-collapse-content"">\s*<b>(?<result>Arriva tra</b>[^<]+)\s*<", @"<span class=""a-list-item"">\s*<span[^>]+><b>(?<result>Vuoi la consegna garantita entro giovedì[^<]+</b>", @"<li><span class=""a-list-item"">\s*<span id=""[^""]+""><b>(?<result>Vuoi la consegna[^<]+)<", @"class=""a-expander-content a-expander-partial-collapse-content"">\s*(?<result>Attualmente non disponibile)" };
      }
      #region Methods
      /// <summary>
      /// Processes and prepares current offer settings
      /// </summary>
      /// <param name="webData">HTML containing product data from the shopping cart</param>
      /// <param name="plpID">PLP ID</param>
      /// <param name="parsedContent">ParsedContent containing merchant Ids and parsed data</param>
      /// <param name="marketplaceSellerCache">Cache contining seller data to use when processing offers</param>
      /// <param name="errStack">Error stack</param>
      /// <returns>ParsedContent containing merchant Ids and parsed data</returns>
      public ParsedContent ProcessMPSellers(string webData, Int32 plpID, ref ParsedContent parsedContent, ConcurrentDictionary<string, MarketPlaceSeller> marketplaceSellerCache, out string errStack)
      {
         // errStack is set to empty and not filled in this method; a seller id that cannot be
         // reconciled instead raises an exception from the parsers.
         errStack = string.Empty;
         // Check if the page contains marketplace seller offers
         MatchCollection mpSellers = Regex.Matches(webData, @"SELVERIA START MARKETPLACE SELLER.+?SELVERIA END MARKETPLACE SELLER", RegexOptions.IgnoreCase | RegexOptions.Singleline);
         // We need to process the marketplace URI data
         if (mpSellers.Count > 0)
         {
            // Each marker block holds one seller's offer, so each block yields at most one
            // marketplace entry.
            foreach (Match tmpOfferData in mpSellers)
            {
               ParseMarketplaceProductBySeller(tmpOfferData.ToString(), ref parsedContent, marketplaceSellerCache);
            }
         }
         //We were brought directly to the product page
         else
         {
            // With no marker blocks there is no offer list, so the product page's buy box supplies
            // the single seller entry.
            ParseProductPage(webData, ref parsedContent, marketplaceSellerCache);
         }
         return parsedContent;
      }
      /// <summary>
      /// A field whose regex finds nothing comes out as an empty string, because a failed Match
      /// gives an empty group value; only an unreconciled seller id stops parsing.
      /// </summary>
      public void ParseMarketplaceProductBySeller(string mpSellerData, ref ParsedContent parsedContent, ConcurrentDictionary<string, MarketPlaceSeller> marketplaceSellerCache)
      {
         ParseManager pm = new ParseManager();
         MarketplaceProductData mpData = new MarketplaceProductData();
         int psMpSellerId = 0;
         // Amazon requires unique sellerid, but amazon appear to give back country specific seller ids so we need to use the sellername
         string sellerId = Regex.Match(mpSellerData, @"seller=(?<result>\w+)").Groups["result"].Value;
         // The name comes from the seller link text or from a logo image's alt text, and both
         // alternatives share the result group; if neither matches, the seller= token is used as
         // the name.
         string tmpSellerInfo = Regex.Match(mpSellerData, @"<h3 class=""a-spacing-none olpSellerName"">\s*(<span class=""[^""]+"">\s*<a href=""[^""]+"">(?<result>[^<]+)</a>|<img alt=""(?<result>[^""]+)"")").Groups["result"].Value;
         string sellerName = string.IsNullOrEmpty(tmpSellerInfo) ? sellerId : tmpSellerInfo;
         // Only the exact name Amazon.it skips the lookup and gets fixed ids; every other seller
         // is resolved through the cache by id and name.
         if (sellerName.Equals("Amazon.it"))
         {
            sellerName = "Amazon (IT)";
            sellerId = "01BEpuOpTOL";
            psMpSellerId = 1174536;
         }
         else
         {
            psMpSellerId = pm.IdentifyAmazonMarketplaceSellerID(sellerId, sellerName, marketplaceSellerCache, CountryTypes.Italy);
            // An id below 1 means reconciliation failed; the exception leaves this method and ends
            // the offer loop in ProcessMPSellers, so the remaining blocks are not parsed.
            if (psMpSellerId < 1)
               throw new Exception(string.Format("Amazon (IT) - Could not reconcile SelveRia SellerID from : {0} - {1}\n", sellerId, sellerName));
         }
         // Italian formatting uses dots for thousands and a comma for decimals: EUR 1.234,56 loses
         // the dot to become 1234,56, and the comma then becomes a point, giving 1234.56.
         string offerPrice = Regex.Match(mpSellerData, @"<span class=""a-size-large a-color-price olpOfferPrice a-text-bold"">\s*EUR\s*(?<result>[\d\.,]+)\s*<", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Replace(".", "").Replace(",",".");
         // Only the condition Nuovo is captured; any other condition leaves conditions empty.
         string conditions = Regex.Match(mpSellerData, @"<span class=""a-size-medium olpCondition a-text-bold"">\s*(?<result>Nuovo)\s*<", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim();
         string shippingPrice = Regex.Match(mpSellerData, @"<span class=""olpShippingPrice"">EUR\s*(?<result>[\d,]+)<", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Replace(",",".");
         // When no numeric charge is found, the free-shipping phrase is looked for instead, and
         // the next line turns that phrase into 0; if neither appears, shippingPrice stays empty.
         shippingPrice = string.IsNullOrEmpty(shippingPrice) ? Regex.Match(mpSellerData, @"<p class=""olpShippingInfo"">\s*<span class=""a-color-secondary"">\s*<b>(?<result>Spedizione GRATUITA)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value : shippingPrice;
         shippingPrice = Regex.IsMatch(shippingPrice, @"Spedizione GRATUITA", RegexOptions.IgnoreCase | RegexOptions.Singleline) ? "0" : shippingPrice;
         string stock = pm.AttemptRegexes(mpSellerData, _stockOptions.ToArray());
         // A missing stock match is reported as Disponibile, and so is guaranteed-delivery text.
         stock = string.IsNullOrEmpty(stock) || stock.Contains("Vuoi la consegna garantita") ? "Disponibile" : stock;

         string provider = Regex.Match(mpSellerData, @"<span class=""a-list-item"">\s*Spedizione da:(?<result>.+?)\.").Groups["result"].Value;
         // Entries are found in Misc by the pattern :id^, so a seller already recorded is not
         // added twice; for example, a second offer from id 42 finds :42^ and is skipped.
         if (!parsedContent.Misc.Any(x => x.Contains(string.Format(":{0}^", psMpSellerId))))
         {
            mpData.AddParsedValuesToMarketplaceData(ref mpData, psMpSellerId.ToString(), string.Empty, offerPrice, "-1", "-1", "-1", shippingPrice, stock, provider, conditions, string.Empty, string.Empty, string.Empty);
            mpData.AddDataToAmazonParsedContent(ref parsedContent, mpData);
         }
      }

      /// <summary>
      /// Reads the buy box of a plain product page; unlike the offer parser, it has no duplicate
      /// check against Misc and passes an empty shipping price and provider.
      /// </summary>
      public void ParseProductPage(string mpSellerData, ref ParsedContent parsedContent, ConcurrentDictionary<string, MarketPlaceSeller> marketplaceSellerCache)
      {
         ParseManager pm = new ParseManager();
         MarketplaceProductData mpData = new MarketplaceProductData();
         int psMpSellerId = 0;
         string sellerNFO = string.Empty;
         string sellerId = String.Empty;
         string offerPrice = string.Empty;
         // The seller id comes from the merchantID form field, and the name from the text after
         // Venduto e spedito da, up to the first full stop.
         sellerId = Regex.Match(mpSellerData, @"merchantID"" name=""merchantID"" value=""(?<result>[^""]+)""", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
         sellerNFO = Regex.Match(mpSellerData, @"<div id=""merchant-info"" class=""[^""]*"">\s*Venduto e spedito da (?<result>[^\.]+)\.", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;

         // Any name containing Amazon takes the fixed id here, which is a broader test than the
         // exact Amazon.it match in ParseMarketplaceProductBySeller.
         if (sellerNFO.Contains("Amazon"))
         {
            sellerNFO = "Amazon (IT)";
                psMpSellerId = 1174536;
         }
         else if ((psMpSellerId = pm.IdentifyAmazonMarketplaceSellerID(sellerId, sellerNFO, marketplaceSellerCache, CountryTypes.Italy)) < 1)
            throw new Exception(string.Format("Amazon (IT) - Could not reconcile SelveRia SellerID from : {0} - {1}\n", sellerId, sellerNFO));
         // Uses the same Italian-to-decimal conversion as the offer price, so 12,90 becomes 12.90.
         offerPrice = Regex.Match(mpSellerData, @"<span id=""price_inside_buybox"" class=""a-size-medium a-color-price"">\s*(?<result>[\d\.\,]+)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Replace(".", "").Replace(",",".");
         string dutch = mpSellerData;
         string stock = Regex.Match(dutch, @"<div id=""availability"" class=""[^""]+"">\s*<span class=""a-size-medium a-color-success"">\s*(?<result>[^<]+)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
         // Availability text containing ancora is reported as Preordine; other text is kept as
         // captured, and no match leaves stock empty.
         stock = stock.Contains("ancora") ? "Preordine" : stock;

         mpData.AddParsedValuesToMarketplaceData(ref mpData, psMpSellerId.ToString(), string.Empty, offerPrice, "-1", "-1", "-1", string.Empty, stock, string.Empty, "Nuovo", string.Empty, string.Empty, string.Empty);
         mpData.AddDataToAmazonParsedContent(ref parsedContent, mpData);
      }
      #endregion Methods
   }
}
