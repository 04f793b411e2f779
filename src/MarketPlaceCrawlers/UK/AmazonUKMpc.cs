/*
 * Turns a UK marketplace offer-listing page into marketplace seller entries on a ParsedContent.
 * ProcessMPSellers first tests the page against block-page patterns and flags ISBLOCKED. It then
 * cuts each offer row out of the HTML and passes that row, along with the full page, to
 * ParseMarketplaceProductBySeller. That method resolves a numeric seller id and scrapes price,
 * condition, shipping, stock and dispatch text; for offers resolved to the inherited sellerId it
 * also reads an RRP from the full page. The two pattern lists are built in the constructor and
 * only read afterwards.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using AngleSharp.Html.Parser;
using System.Text.RegularExpressions;

using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.PSWS;

namespace WeldeMex.WelleRix.MarketPlaceCrawlers.UK
{
   /// <summary>
   /// Manages marketplace parsing logic
   /// </summary>
   public class AmazonUKMpc : MarketplaceCrawler
   {
      /// <summary>
      /// Stock patterns handed to AttemptRegexes; their results are normalised to In Stock or Out
      /// of Stock later, while Pre-order text passes through unchanged.
      /// </summary>
      private readonly List<string> _stockOptions;
      /// <summary>
      /// Patterns for captcha, robot-check and error pages; a match on any one of them marks the
      /// content as blocked.
      /// </summary>
      private readonly List<string> _blockRegexes;
      /// <summary>
      /// Constructor
      /// </summary>
      /// <param name="sellerId">Seller ID of the object that called this instance of SCC</param>
      public AmazonUKMpc(int sellerId)
         : base(sellerId)
      {
         _stockOptions = new List<string> { @"<input name=""submit\.addToCart"" class=""a-button-input"" type=""submit"" value=""(?<result>Pre-order)\s*this item"">", @"<ul class=""a-unordered-list a-vertical olpFastTrack"">\s*<li><span class=""a-list-item"">\s*(?<result>[^<]+)\s*<", @"class=""a-expander-content a-expander-partial-collapse-content"">\s*(?<result>Temporarily out of stock)", @"<input name=""submit\.addToCart"" class=""a-button-input"" type=""submit"" value=""(?<result>Add to Basket)""" };
         _blockRegexes = new List<string> { @"action=""/errors/validateCaptcha""", @"<title dir=""ltr"">Robot Check</title>", @"<title>503 - Service Unavailable Error</title>", @"<b>We're sorry(</b></font><br>\s*<b>)?An error occurred when we tried to process your request", @"<title>Sorry! Something went wrong!</title>" };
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
         // errStack stays empty; a seller that cannot be reconciled raises an exception instead.
         errStack = string.Empty;
         // Check if the page is blocked
         foreach (var regex in _blockRegexes)
            if (Regex.IsMatch(webData, regex, RegexOptions.IgnoreCase | RegexOptions.Singleline))
               parsedContent.AddParsedContent("TRUE", ParseDefinitionFieldTypes.ISBLOCKED);
         // We need to process the marketplace data
         foreach (var tmpOfferData in Regex.Matches(webData, @"<div class=""a-row a-spacing-mini olpOffer"" role=""row"">.+?<input name=""submit\.addToCart[^>]+>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
             ParseMarketplaceProductBySeller(tmpOfferData.ToString(), ref parsedContent, marketplaceSellerCache, webData);

         return parsedContent;
      }
      /// <summary>
      /// webContent is the whole page, which is needed because the RRP sits outside the offer row.
      /// </summary>
      public void ParseMarketplaceProductBySeller(string mpSellerData, ref ParsedContent parsedContent, ConcurrentDictionary<string, MarketPlaceSeller> marketplaceSellerCache, string webContent)
      {
         ParseManager pm = new ParseManager();
         MarketplaceProductData mpData = new MarketplaceProductData();
         int psMpSellerId = 0;
         string rrp = string.Empty;
         // Amazon requires unique sellerid, but amazon appear to give back country specific seller ids so we need to use the sellername
         string tmpSellerInfo = Regex.Match(mpSellerData, @"<h3 class=""a-spacing-none olpSellerName"">\s*(<span class=""[^""]+"">\s*<a href=""[^""]+"">(?<result>[^<]+)</a>|<img alt=""(?<result>[^""]+)"")", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
         // The seller= token from the offer links serves both as the fallback name and as the id
         // given to the lookup.
         string sellerData = Regex.Match(mpSellerData, @"seller=(?<result>\w+)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
         string sellerName = string.IsNullOrEmpty(tmpSellerInfo) ? sellerData : tmpSellerInfo;
         // Only the exact name Amazon.co.uk takes the inherited sellerId directly; any other name
         // must reconcile to an id of at least 1, or the exception ends parsing of the remaining
         // offers.
         if (sellerName.Equals("Amazon.co.uk"))
         {
            sellerName = "Amazon (UK)";
            psMpSellerId = sellerId;
         }
         else
         {
            psMpSellerId = pm.IdentifyAmazonMarketplaceSellerID(sellerData, sellerName, marketplaceSellerCache, CountryTypes.UnitedKingdom);
            if (psMpSellerId < 1)
               throw new Exception(string.Format("Amazon (UK) - Could not reconcile SelveRia SellerID from : {0} - {1}\n", sellerData, sellerName));
         }

             // The RRP is read only for offers resolved to the inherited sellerId; for every other
             // offer, rrp stays empty.
             if (psMpSellerId == sellerId)
             {
                 // Try to grab UK specific rrp
                 rrp = Regex.Match(webContent, @"RRP:</td>\s*<td class=""a-span12 a-color-secondary a-size-base"">\s*<span class=""a-text-strike"">\s*£(?<result>[\d\.,]+)<", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
             }

         // UK formatting is kept as is, so £1,299.99 is captured as 1,299.99; the next line turns
         // a missing price into 0.
         string offerPrice = Regex.Match(mpSellerData, @"<span class=""a-size-large a-color-price olpOfferPrice a-text-bold"">\s*£(?<result>[\d\.,]+)\s*<", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
         offerPrice = string.IsNullOrWhiteSpace(offerPrice) ? "0" : offerPrice;
         string conditions = Regex.Match(mpSellerData, @"<span class=""a-size-medium olpCondition a-text-bold"">\s*(?<result>New)\s*<", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim();
         // A numeric charge takes priority; otherwise the free-delivery phrase is captured and
         // turned into 0 on the next line, and if neither appears the field stays empty.
         string shippingPrice = Regex.Match(mpSellerData, @"<span class=""olpShippingPrice"">£(?<result>[\d\.]+)<", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
         shippingPrice = string.IsNullOrEmpty(shippingPrice) ? Regex.Match(mpSellerData, @"<p class=""olpShippingInfo"">\s*<span class=""a-color-secondary"">\s*(<b>|& Eligible for )?(?<result>FREE (UK )?Delivery)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value : shippingPrice;
         shippingPrice = Regex.IsMatch(shippingPrice, @"FREE (UK )?Delivery", RegexOptions.IgnoreCase | RegexOptions.Singleline) ? "0" : shippingPrice;
         // Trim runs before the Contains and Equals checks, so whitespace around the captured
         // list-item text cannot defeat them.
         string stock = pm.AttemptRegexes(mpSellerData, _stockOptions.ToArray()).Trim();
         // For example, a fast-track line reading Dispatched from UK becomes In Stock; text that
         // matches none of these checks passes through unchanged.
         stock = stock.Contains("Add to Basket") || stock.Contains("In stock") || stock.Contains("Dispatched from") ? "In Stock" : stock;
         stock = stock.Equals("Temporarily out of stock") ? "Out of Stock" : stock;

         // Keeps the whole Dispatched from phrase up to the full stop before the closing tag.
         string provider = Regex.Match(mpSellerData, @"<span class=""a-list-item"">\s*(?<result>Dispatched from[^\.]+)\.\s*<").Groups["result"].Value.Trim();

         // A seller id already present in Misc as :id^ is skipped, so only the first offer row for
         // each seller is recorded.
         if (!parsedContent.Misc.Any(x => x.Contains(string.Format(":{0}^", psMpSellerId))))
         {
            mpData.AddParsedValuesToMarketplaceData(ref mpData, psMpSellerId.ToString(), string.Empty, offerPrice, "-1", "-1", "-1", shippingPrice, stock, provider, conditions, string.Empty, rrp, string.Empty);
            mpData.AddDataToAmazonParsedContent(ref parsedContent, mpData);
         }
      }
      #endregion
   }
}
