/*
 * Extracts Best Buy marketplace seller offers from a crawled page and adds them to a
 * ParsedContent. ProcessMPSellers cuts the page into blocks marked by SELVERIA START and END MP
 * Seller comments. It hands each trimmed block to ParseMarketplaceProductBySeller, which reads
 * name, id, price and shipping text by regex and records the offer through MarketplaceProductData.
 * Both methods write into the caller's ParsedContent, passed by ref. A block is skipped when its
 * price cannot be parsed or its id|name key is already present.
 */
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

using WeldeMex.WelleRix.Types;

namespace WeldeMex.WelleRix.MarketPlaceCrawlers.US
{
    public class BestBuyMpc : MarketplaceCrawler, IMarketplaceCrawler
    {
        public BestBuyMpc(int sellerId) : base(sellerId)
        {
        }

        public ParsedContent ProcessMPSellers(string webData, int plpId, ref ParsedContent parsedContent,
            ConcurrentDictionary<string, MarketPlaceSeller> marketplaceSellerCache, out string errStack)
        {
            // The lazy .+? keeps each match to one seller block; a greedy pattern would take in
            // everything between the first START and the last END when the page lists several
            // sellers.
            var mpSellers = TryRegexCollection("<!-- SELVERIA START MP Seller.+?SELVERIA END MP Seller -->",
                webData);

            errStack = string.Empty;
            if (mpSellers.Count > 0)
            {
                // The try wraps the whole loop, so the first seller that throws ends processing of
                // the rest. Sellers recorded before it stay in parsedContent, and the message plus
                // stack trace are returned in errStack.
                try
                {
                    foreach (Match match in mpSellers)
                    {
                        ParseMarketplaceProductBySeller(match.Value.Trim(), ref parsedContent, marketplaceSellerCache);
                    }
                }
                catch (Exception exception)
                {
                    errStack = $"{exception.Message} {exception.StackTrace}";
                }
            }

            return parsedContent;
        }

        public void ParseMarketplaceProductBySeller(string mpSellerData, ref ParsedContent parsedContent,
            ConcurrentDictionary<string, MarketPlaceSeller> marketplaceSellerCache)
        {
            var marketplaceProductData = new MarketplaceProductData();

            var mpSellerDeliveryCost = 0.00m;
            var mpSellerSalesTax = 0.00m;
            var mpSellerCondition = string.Empty;
            var mpSellerDeliveryCost2 = 0.00m;
            var mpSellerSalesTax2 = -1m;

            //Find stuff
            var mpSellerName =
                TryRegexMatch("data-bbypopup-name=\"marketplaceInfo\">(?<match>.+?)</a>", mpSellerData, "match");
            var mpSellerId = TryRegexMatch("Sold & Shipped by:</span>.+?sellerId=(?<match>[^\"]+)\"", mpSellerData,
                "match");
            decimal mpSellerPrice;
            // The pattern covers both the plain and the On Sale price layouts, so a block showing
            // On Sale: $129.99 yields 129.99. A seller without a parseable price is dropped here,
            // before the duplicate check.
            if (!decimal.TryParse(TryRegexMatch(
                "<div class=\"mini-block(-sale)?-price\">(On Sale:)?\\s*\\$(?<match>[^<]+)</div>", mpSellerData,
                "match").Replace("$", string.Empty), out mpSellerPrice))
            {
                return;
            }
            var mpSellerAvailability = TryRegexMatch(
                "<div class=\"ship-time-message\">\\s*<b>Shipping</b>:(?<match>.+?)\\s*</div>", mpSellerData,
                "match");
            var mpBoFilter = TryRegexMatch(
                "class=\"bo-filters tab-link\" data-tab-link=\"buyingOptions\" data-bo-filter=\"(?<match>.+?)\"",
                mpSellerData, "match");

            // Skips the seller when any Misc entry already contains its id|name^ key, so the same
            // seller seen in two blocks is recorded once.
            if (parsedContent.Misc.Any(x => x.Contains($"{mpSellerId}|{mpSellerName}^")))
            {
                return;
            }

            marketplaceProductData.AddParsedValuesToMarketplaceData(ref marketplaceProductData, mpSellerId,
                mpSellerName, mpSellerPrice.ToString(CultureInfo.InvariantCulture),
                mpSellerSalesTax.ToString(CultureInfo.InvariantCulture),
                mpSellerDeliveryCost.ToString(CultureInfo.InvariantCulture),
                mpSellerDeliveryCost2.ToString(CultureInfo.InvariantCulture),
                mpSellerSalesTax2.ToString(CultureInfo.InvariantCulture),
                mpSellerAvailability, mpSellerCondition, "New", string.Empty, string.Empty, string.Empty);
            marketplaceProductData.AddDataToParsedContent(ref parsedContent, marketplaceProductData);
        }
    }
}
