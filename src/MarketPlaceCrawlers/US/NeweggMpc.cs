/*
 * Reads Newegg marketplace seller rows from a crawled page and records new-condition offers in a
 * ParsedContent. ProcessMPSellers splits the page on START MPSELLER and SELVERIA END markers and
 * reads each row's condition text. It forwards only rows whose condition begins with the word New
 * to ParseMarketplaceProductBySeller. That method extracts id, name, price, availability and
 * delivery cost by pattern and adds one MarketplaceProductData per row, with no duplicate check in
 * this class.
 */
using System.Collections.Concurrent;
using System.Text.RegularExpressions;

using WeldeMex.WelleRix.Types;

namespace WeldeMex.WelleRix.MarketPlaceCrawlers.US
{
    public class NeweggMpc : MarketplaceCrawler, IMarketplaceCrawler
    {
        public NeweggMpc(int sellerId) : base(sellerId)
        {
        }

        public ParsedContent ProcessMPSellers(string webData,
            int plpID,
            ref ParsedContent parsedContent,
            ConcurrentDictionary<string, MarketPlaceSeller> marketplaceSellerCache,
            out string errStack)
        {
            errStack = string.Empty;
            var mpSellers = Regex.Matches(webData, "START MPSELLER\\s*(?<result>.+?)\\s*SELVERIA END",
                RegexOptions.IgnoreCase |
                RegexOptions.Singleline);
            foreach (Match match in mpSellers)
            {
                var condition = Regex.Match(match.Value, "td-condition\">\\s*<strong>(?<result>[^<]+)<",
                    RegexOptions.IgnoreCase |
                    RegexOptions.Singleline).Groups["result"]
                    .Value;

                // The \b requires New to be a whole word, so New and New - Open Box pass while
                // Newer or Refurbished do not. The full match is parsed, not the inner result
                // group.
                if (Regex.IsMatch(condition, "^\\s*New\\b", RegexOptions.IgnoreCase | RegexOptions.Singleline))
                {
                    ParseMarketplaceProductBySeller(match.Value, ref parsedContent, marketplaceSellerCache);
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
            string mpSellerName, mpSellerId, mpSellerPrice, mpSellerAvailability;
            var marketplaceProductData = new MarketplaceProductData();
            var parseManager = new ParseManager();

            //MPSeller Id
            mpSellerId =
                Regex.Match(mpSellerData, "<input type=\"text\" name=\"sellerId\" id=\"sellerId\" value=\"(?<result>[^\"]+)\"",
                    RegexOptions.IgnoreCase |
                    RegexOptions.Singleline).Groups["result"].Value;

            //MPSeller Name
            var sellerRegexes = new[]
            {
                "<span class=\"seller-name\">\\s*(?<result>[^<]+)<",
                "td-seller'>\\s*<a href='[^']+'\\s*class='[^']+'\\s*title='(?<result>[^']+)'",
                "td-seller\">\\s*<a href=\"http[^\"]+\" class=\"[^\"]+\" title=\"(?<result>[^\"]+)\""
            };
            mpSellerName = parseManager.AttemptRegexes(mpSellerData, sellerRegexes);

            //MPSeller Price
            mpSellerPrice = CleanRemoveHTMLTags(Regex.Match(mpSellerData,
                "price-current-label\">[^\\$]+\\$<strong>(?<result>\\d+(</strong><sup>)?\\.\\d+)<",
                RegexOptions.IgnoreCase |
                RegexOptions.Singleline).Groups["result"].Value);

            // A row that hides its price behind a login link gets 0 instead of an empty price. A
            // row with no price and no such link keeps the empty string.
            if (string.IsNullOrWhiteSpace(mpSellerPrice) && Regex.IsMatch(mpSellerData,
                "title=\"Login to see price\">Request Price</a>",
                RegexOptions.IgnoreCase |
                RegexOptions.Singleline))
            {
                mpSellerPrice = "0";
            }

            //MPSeller Availability
            mpSellerAvailability = Regex.IsMatch(mpSellerData, "onClick=\"javascript:Biz\\.Product\\.AddToCart",
                RegexOptions.IgnoreCase |
                RegexOptions.Singleline)
                ? "In Stock"
                : "Out of Stock";

            //MPSeller DeliveryCost
            var mpSellerDelCostString =
                Regex.Match(mpSellerData, "td-delivery\">\\s*<p>(?<result>[^<]+)</p>",
                    RegexOptions.IgnoreCase |
                    RegexOptions.Singleline).Groups["result"].Value;
            // Any delivery text containing Free becomes 0. Other text, such as $4.99 Shipping, is
            // passed on unchanged.
            mpSellerDelCostString = mpSellerDelCostString.Contains("Free") ? "0" : mpSellerDelCostString;
            marketplaceProductData.AddParsedValuesToMarketplaceData(ref marketplaceProductData, mpSellerId,
                mpSellerName, mpSellerPrice,
                "-1", //mpSellerSalesTax,
                "-1", //mpSellerDeliveryCost,
                "-1", //mpSellerSalesTax2,
                mpSellerDelCostString, //mpSellerDeliveryCost2,
                mpSellerAvailability, //mpSellerAvailability
                string.Empty, //mpSellerCondition,
                "NEW", //mpSellerOfferCondition,
                string.Empty, //urls to follow
                string.Empty, //mpRouterURLOut
                string.Empty); //mpRouterURLIn
            marketplaceProductData.AddDataToParsedContent(ref parsedContent,
                marketplaceProductData); //adds data from above into parsedContent object
        }
    }
}
