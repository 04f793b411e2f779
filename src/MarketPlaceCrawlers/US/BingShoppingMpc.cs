/*
 * Picks Bing Shopping result cards that mention the tracked product's manufacturer part number and
 * records each card's seller and price in a ParsedContent. ProcessMPSellers looks the product up
 * through the PLWS web service, using the plpID and the inherited webServiceKey. It then splits
 * the page into cards and sends only matching cards to ParseMarketplaceProductBySeller. That
 * method reads just the seller label and the promoted price; every other field gets a fixed
 * placeholder.
 */
using System.Collections.Concurrent;
using System.Text.RegularExpressions;

using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.PSWS;

namespace WeldeMex.WelleRix.MarketPlaceCrawlers.US
{
    public class BingShoppingMpc : MarketplaceCrawler, IMarketplaceCrawler
    {
        private readonly PLWS quaneLorWebService;

        public BingShoppingMpc(int sellerId) : base(sellerId)
        {
            quaneLorWebService = new PLWS();
        }

        public ParsedContent ProcessMPSellers(string webData,
            int plpID,
            ref ParsedContent parsedContent,
            ConcurrentDictionary<string, MarketPlaceSeller> marketplaceSellerCache,
            out string errStack)
        {
            var plpData = quaneLorWebService.GetProductInformation(plpID, webServiceKey);
            errStack = string.Empty;

            // Each card runs from its br-card div to the first br-sellers div after it, so the
            // seller label is the last thing in each match.
            var sellers = Regex.Matches(webData,
                "<div class=\" br-card br-small\">.+?<div class=\"br-sellers\">[^<]+</div>",
                RegexOptions.IgnoreCase | RegexOptions.Singleline);

            foreach (Match seller in sellers)
            {
                // The lookarounds make the part number match only as a whole token, so ABC12 does
                // not match inside ABC123. With a null or empty part number only the lookarounds
                // remain, and they match at position 0 of every card because each card begins with
                // <div. In that case every card is parsed.
                if (Regex.IsMatch(seller.Value, $@"(?<!\w){Regex.Escape(plpData.ManufacturerPartNumber ?? string.Empty)}(?!\w)",
                    RegexOptions.IgnoreCase | RegexOptions.Singleline))
                {
                    ParseMarketplaceProductBySeller(seller.Value, ref parsedContent, marketplaceSellerCache);
                }
            }

            return parsedContent;
        }

        /// <summary>
        /// This parses and enters data into a ParsedContent specifically for a marketplace seller
        /// </summary>
        public void ParseMarketplaceProductBySeller(string mpSellerData, ref ParsedContent parsedContent,
            ConcurrentDictionary<string, MarketPlaceSeller> marketplaceSellerCache)
        {
            string sellerName = string.Empty;
            string sellerID = string.Empty;
            string sellerPrice = string.Empty;
            var marketplaceProductData = new MarketplaceProductData();

            sellerName =
                Regex.Match(mpSellerData, "br-sellers\">(?<result>[^<]+)<",
                    RegexOptions.IgnoreCase |
                    RegexOptions.Singleline)
                    .Groups["result"].Value;
            // Cards carry only a display name, so the name also serves as the seller id.
            sellerID = sellerName;
            // This match is case-sensitive and not single-line. The capture leaves out the leading
            // $, so $24.99 gives 24.99, and it is empty when the card has no promoted price.
            sellerPrice =
                Regex.Match(mpSellerData, "br-standardPrice promoted\">\\$(?<result>[^<]+)<")
                    .Groups["result"].Value;

            marketplaceProductData.AddParsedValuesToMarketplaceData(ref marketplaceProductData, sellerName, sellerID,
                sellerPrice,
                "-1", //mpSellerSalesTax         
                "-1", //mpSellerDeliveryCost    
                "-1", //mpSellerDeliveryCost2
                "-1", //mpSellerSalesTax2   
                "In Stock", //mpSellerAvailability   
                "-1", //mpSellerCondition      
                "New", //mpSellerOfferCondition
                string.Empty, //mpSellerURL    
                string.Empty, //mpURLOut            
                string.Empty); //mpURLIn
            marketplaceProductData.AddDataToParsedContent(ref parsedContent,
                marketplaceProductData); //adds data from above into parsedContent object
        }
    }
}
