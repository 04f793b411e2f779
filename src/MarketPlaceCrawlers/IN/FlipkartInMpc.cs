using AngleSharp.Html.Parser;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.PSWS;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Text.RegularExpressions;
using System.Collections.Concurrent;
using System.Linq;

namespace WeldeMex.WelleRix.MarketPlaceCrawlers.IN
{
   public class FlipkartInMpc : MarketplaceCrawler
   {
      public FlipkartInMpc(int sellerId) 
         : base(sellerId) 
      { }

      #region Methods
      /// <summary>
      /// Processes and prepares marketplace seller data
      /// </summary>
      /// <param name="webData">HTML containing product data from the sellers</param>
      /// <param name="plpID">PLP ID</param>
      /// <param name="parsedContent">ParsedContent containing merchant Ids and parsed data</param>
      /// <param name="marketplaceSellerCache">Cache contining seller data to use when processing offers</param>
      /// <param name="errStack">Error stack</param>
      /// <returns>ParsedContent containing merchant Ids and parsed data</returns>
      public ParsedContent ProcessMpSellers(string webData, Int32 plpId, ref ParsedContent parsedContent, ConcurrentDictionary<string, MarketPlaceSeller> marketplaceSellerCache, out string errStack)
      {
         errStack = string.Empty;

         // Find offers
         MatchCollection offers = Regex.Matches(Regex.Match(webData, "SELVERIA START MARKETPLACE.+?SELVERIA END MARKETPLACE", RegexOptions.IgnoreCase | RegexOptions.Singleline).Value, "\"url\":\"/seller/[^\\}]+\\},.+?\"type\":\"SellerInfoValue\"[^\\}]+\\}", RegexOptions.IgnoreCase | RegexOptions.Singleline);

         // Parse offers
         foreach (Match tmpOfferData in offers)
         {
            ParseMarketpalceProductBySeller(tmpOfferData.Value, ref parsedContent, marketplaceSellerCache);
         }

         // Return data
         return parsedContent;
      }

      /// <summary>
      /// Parses product offers by marketplace sellers
      /// </summary>
      /// <param name="mpSellerData">HTML</param>
      /// <param name="parsedContent">Parsed Content</param>
      /// <param name="marketplaceSellerCache">Seller cache</param>
      public void ParseMarketpalceProductBySeller(string mpSellerData, ref ParsedContent parsedContent, ConcurrentDictionary<string, MarketPlaceSeller> marketplaceSellerCache)
      {
         ParseManager pm = new ParseManager();
         MarketplaceProductData mpData = new MarketplaceProductData();
         string provider = string.Empty;

         // Get Seller
         string mpSellerId = Regex.Match(mpSellerData, "\"sellerId\":\"(?<result>[^\"]+)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
         string mpSellerName = Regex.Match(mpSellerData, "\"type\":\"SellerInfoValue\"[^\\}]+\"name\":\"(?<result>[^\"]+)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value; // New format
         if (mpSellerName.ToLower().Contains("flipkart"))
            mpSellerName = "Flipkart (IN)";

         // Offer Price
         string offerPrice = Regex.Match(mpSellerData, "\"metadata\":\\{\"averageRating\"[^\\}]+\"price\":(?<result>[^,]+),", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value; // New format

         // Shipping Price
         string shippingPrice = Regex.Match(mpSellerData, "\"freeDelivery\":(?<result>[^,]+),", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value; // New format
         shippingPrice = shippingPrice.Equals("true") ? "0" : Regex.Match(mpSellerData, "\"deliveryCharge\":\\{[^\\}]+\"decimalValue\":\"(?<result>[^\"]+)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value; // New format

         // Stock
         string stock = Regex.Match(mpSellerData, "\"actionType\":\"ADD_TO_CART\",\"enabled\":(?<result>[^,]+),", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value; // New format
         stock = stock.Contains("true") ? "In Stock" : "Out of Stock";

         // Add data
         if (!parsedContent.Misc.Any(x => x.Contains(string.Format("{0}|{1}^", mpSellerId, mpSellerName))))
         {
            mpData.AddParsedValuesToMarketplaceData(ref mpData, mpSellerId, mpSellerName, offerPrice, "-1", "-1", "-1", shippingPrice, stock, provider, "New", string.Empty, string.Empty, string.Empty);
            mpData.AddDataToParsedContent(ref parsedContent, mpData);
         }
      }
      #endregion Methods
   }
}
