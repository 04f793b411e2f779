/*
 * Records Reverb listing offers by fetching each listing page named in the crawled data.
 * ProcessMPSellers pulls every https URL placed between START MARKETPLACE URL and SELVERIA END
 * markers, downloads it and hands the page to ParseMarketplaceProductBySeller. That method goes on
 * only when CheckContentForProductMatch accepts the page. It then reads price, seller, stock and
 * shipping and adds one offer unless its id|name key is already in Misc. The mpParsedContent field
 * lives as long as the instance, is passed by ref to each match check, and its stock quantity is
 * read right after that check.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;

using WeldeMex.InternetDataAccess;
using WeldeMex.WelleRix.Types;

namespace WeldeMex.WelleRix.MarketPlaceCrawlers.US
{
    public class ReverbMpc : MarketplaceCrawler
    {
        private readonly WebAccess _webAccess;
        private readonly ParseManager _parseManager;
        private ParsedContent mpParsedContent;

        public ReverbMpc(int sellerId) : base(sellerId)
        {
            _webAccess = new WebAccess();
            _parseManager = new ParseManager(sellerId, "Reverb");
            mpParsedContent = new ParsedContent();
        }

        public ParsedContent ProcessMPSellers(string webData, int plpId, ref ParsedContent parsedContent,
            ConcurrentDictionary<string, MarketPlaceSeller> marketplaceSellerCache, Retailer currentRetailer,
            out string errStack)
        {
            errStack = string.Empty;
            var sellerLink = string.Empty;

            // Capture website that contain the product listings
            var mpSellers = Regex.Matches(webData, "START MARKETPLACE URL\\s*(?<result>https.+?)\\s*SELVERIA END",
                RegexOptions.IgnoreCase |
                RegexOptions.Singleline);
            foreach (Match match in mpSellers)
            {
                // Parse each product url to see that product listings
                ParseMarketplaceProductBySeller(_webAccess.GetWebData(match.Groups["result"].Value, string.Empty,
                        sellerId, ref sellerLink, "GET"), ref parsedContent, marketplaceSellerCache, currentRetailer, plpId);
            }

            return parsedContent;
        }

        /// <summary>
        /// This parses and enters data into a ParsedContent specifically for a marketplace seller
        /// </summary>
        public void ParseMarketplaceProductBySeller(string mpSellerData, ref ParsedContent parsedContent,
            ConcurrentDictionary<string, MarketPlaceSeller> marketplaceSellerCache, Retailer currentRetailer, int plpId)
        {
            string mpSellerId;
            string mpSellerName;

            //Check Content For Perfect Product Match
            if (!CheckContentForProductMatch(mpSellerData, plpId, currentRetailer, ref parsedContent,
                ref mpParsedContent))
            {
                return;
            }

            var marketplaceProductData = new MarketplaceProductData();
            const string mpOfferCondition = "New";
            var mpSellerAvailability = string.Empty;
            var mpSellerCondition = string.Empty;
            var mpDeliveryCost2 = string.Empty;
            // This matches either price layout and allows a struck-through old price before the
            // current one, so a sale listing yields the current price; for example, $1,299.00
            // gives 1,299.00.
            var mpPriceString = Regex.Match(mpSellerData,
                    "(<div class='big-price'>|<div class='listing-price'>)(\\s*<div>\\s*<strike>[^<]+</strike>\\s*</div>\\s*)?\\s*<span itemprop=\"price\">\\$(?<result>[^<]+)<",
                    RegexOptions.IgnoreCase | RegexOptions.Singleline)
                .Groups["result"].Value;
            // Index 0 is read with no count check, so this depends on the match check above having
            // put at least one quantity into mpParsedContent.
            var totalInventory = mpParsedContent.QuantityInStock[0];
            // The seller link is the text after URLout: up to the next ~ marker.
            var mpSellerLink = Regex.Match(mpSellerData,
                "URLout:(?<result>https.+?)~",
                RegexOptions.IgnoreCase |
                RegexOptions.Singleline).Groups["result"].Value;

            mpSellerId = Regex.Match(mpSellerData,
                    "data-sellerblock-message=\"[^\"]+\" href=\"[^\"]+to=(?<result>[^\"]+)\"",
                    RegexOptions.IgnoreCase |
                    RegexOptions.Singleline)
                .Groups["result"].Value;
            mpSellerName = HttpUtility.HtmlDecode(Regex.Match(mpSellerData, "Listed by <a href=[^>]+>(?<result>[^<]+)<",
                    RegexOptions.IgnoreCase |
                    RegexOptions.Singleline)
                .Groups["result"].Value);

            // A listing without a to= link uses the seller name as its id, so the id|name
            // duplicate key still tells sellers apart by name.
            mpSellerId = string.IsNullOrEmpty(mpSellerId) ? mpSellerName : mpSellerId;

            if (parsedContent.Misc.Any(x => x.Contains($"{mpSellerId}|{mpSellerName}^")))
            {
                return;
            }

            // An empty or 0 quantity means Out of Stock; any other value, for example 3, means In
            // Stock.
            mpSellerAvailability = string.IsNullOrEmpty(totalInventory)
                ? "Out of Stock"
                : totalInventory == "0"
                    ? "Out of Stock"
                    : "In Stock";

            // The Ships from location fills the condition argument, while the offer condition is
            // fixed to New.
            mpSellerCondition = Regex.Match(mpSellerData,
                    "Ships from <strong>(?<result>[^<]+)</strong>")
                .Groups["result"].Value;

            // The optional + and the free-two-day span are skipped, so + $25.00 gives $25.00. Any
            // text containing Free becomes 0.
            mpDeliveryCost2 = Regex.Match(mpSellerData,
                    "<span class='strong ship-price'>\\s*\\+?\\s*(<span class='free-two-day-shipping'>)?(?<result>[^<]+)(\\s*)?<")
                .Groups["result"].Value.Trim();
            mpDeliveryCost2 = mpDeliveryCost2.Contains("Free") ? "0" : mpDeliveryCost2;

            marketplaceProductData.AddParsedValuesToMarketplaceData(ref marketplaceProductData, mpSellerId,
                mpSellerName, mpPriceString,
                "-1", //mpSellerSalesTax,
                "-1", //mpSellerDeliveryCost,
                "-1", //mpSellerSalesTax2,
                mpDeliveryCost2, //mpSellerDeliveryCost2,
                mpSellerAvailability, //mpSellerAvailability
                mpSellerCondition, //mpSellerCondition,
                mpOfferCondition, //mpSellerOfferCondition,
                mpSellerLink, //urls to follow
                string.Empty, //mpRouterURLOut
                string.Empty); //mpRouterURLIn
            marketplaceProductData.AddDataToParsedContent(ref parsedContent,
                marketplaceProductData); //adds data from above into parsedContent object
        }
    }
}
