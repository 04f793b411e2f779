/*
 * Builds Walmart marketplace offers from SELVERIA START and END MP SELLER blocks in a crawled
 * page, including prices that only show in the cart. ProcessMPSellers first stores the page's
 * URLin value in the productUrl field and then parses each block. ParseMarketplaceProductBySeller
 * reads that field when it has to query the guest cart API, so it depends on ProcessMPSellers
 * having run for the same page. Each block yields seller, list price, basket price, stock and
 * shipping, and one MarketplaceProductData is added per block with no duplicate check.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Web.UI;

using WeldeMex.InternetDataAccess;
using WeldeMex.WelleRix.Types;

namespace WeldeMex.WelleRix.MarketPlaceCrawlers.US
{
    public class WalmartMpc : MarketplaceCrawler, IMarketplaceCrawler
    {
        private readonly WebAccess _webAccess;
        /// <summary>
        /// Holds the product URL of the page most recently passed to ProcessMPSellers, and is
        /// shared by every block parse of that page.
        /// </summary>
        private string productUrl = string.Empty;

        public WalmartMpc(int sellerId) : base(sellerId)
        {
            _webAccess = new WebAccess();
        }

        public ParsedContent ProcessMPSellers(string webData, int plpID,
            ref ParsedContent parsedContent, ConcurrentDictionary<string, MarketPlaceSeller> marketplaceSellerCache,
            out string errStack)
        {
            errStack = string.Empty;
            // The lazy capture stops at the first URLout, and the \s* keeps trailing whitespace
            // out of the URL.
            productUrl = Regex.Match(webData,
                "URLin:(?<result>.+?)\\s*URLout").Groups["result"].Value;
            var mpSellers = Regex.Matches(webData, "SELVERIA START MP SELLER.+?SELVERIA END MP SELLER",
                RegexOptions.IgnoreCase | RegexOptions.Singleline);

            foreach (Match match in mpSellers)
            {
                ParseMarketplaceProductBySeller(match.Value, ref parsedContent, marketplaceSellerCache);
            }

            return parsedContent;
        }

        public void ParseMarketplaceProductBySeller(string mpSellerData, ref ParsedContent parsedContent,
            ConcurrentDictionary<string, MarketPlaceSeller> marketplaceSellerCache)
        {
            var marketplaceProductData = new MarketplaceProductData();
            var parseManager = new ParseManager();
            var data = Regex.Match(mpSellerData,
                "Sold[^<]+Shipped by<\\/span><\\/span><a class=\"seller-shipping-msg[^\"]+\" data-tl-id=\"ProductSellerInfo-SellerName\"[^>]+>(?<result>[^<]+)<",
                RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
            var mpSellerName = data;

            var mpSellerId = Regex.Match(mpSellerData,
                    "ProductSellerInfo-SellerName\" href=\"\\/reviews\\/seller\\/(?<result>[^\\?]+)\\?",
                    RegexOptions.IgnoreCase | RegexOptions.Singleline)
                .Groups["result"].Value;
            // A seller without a /reviews/seller/ link uses its display name as the id.
            mpSellerId = string.IsNullOrEmpty(mpSellerId) ? data : mpSellerId;
            var mpSellerPrice = Regex.Match(mpSellerData,
                    "<span class=\"Price-characteristic\" itemprop=\"price\" content=\"(?<result>[^\"]+)\"",
                    RegexOptions.IgnoreCase |
                    RegexOptions.Singleline)
                .Groups["result"].Value;
            var basketPriceMatch = Regex.Match(mpSellerData,
                    "\"basketPrice\":\"(\\$)?(?<result>[^\"]+)\"",
                    RegexOptions.IgnoreCase | RegexOptions.Singleline)
                .Groups["result"].Value;
            var priceAtCheckOut = Regex.Match(mpSellerData,
                    "<span class=\"Price-old-text\">(?<result>See price in cart)<",
                    RegexOptions.IgnoreCase | RegexOptions.Singleline)
                .Groups["result"].Value;

            // The cart lookup runs only when there is no list price, the page says See price in
            // cart, and no basketPrice value is embedded already.
            if (string.IsNullOrEmpty(mpSellerPrice) && priceAtCheckOut.Contains("See price in cart") &&
                string.IsNullOrEmpty(basketPriceMatch))
            {
                var _cookieManager = new CookieManager();
                var mpSellerUrl = Regex.Match(mpSellerData, "\"Market Place URL\":\"(?<result>[^\"]+)\"").Groups["result"]
                    .Value;
                var mpSellerOfferId = Regex.Match(mpSellerData,
                        "ProductSellerInfo-SellerName\" href=\"[^\"]+offerId=(?<result>[^\"]+)\"",
                        RegexOptions.IgnoreCase | RegexOptions.Singleline)
                    .Groups["result"].Value;

                // These pairs go to GetWebData along with the cart endpoint; the payload asks for
                // one unit of the seller's offerId using SHIP_RULE_1.
                var extraQsPairs = new List<Pair>
                {
                    new Pair("mpSellerUrl", mpSellerUrl),
                    new Pair("productUrl", productUrl),
                    new Pair("payload",
                        string.Format(
                            "{{\"quantity\":1,\"shipMethodDefaultRule\":\"SHIP_RULE_1\",\"offerId\":\"{0}\"}}",
                            mpSellerOfferId))
                };

                // get hidden price to add to cart
                basketPriceMatch = _webAccess.GetWebData("https://www.walmart.com/api/v3/cart/guest/:CID/items",
                    string.Empty, sellerId, ref mpSellerUrl, "GET", productUrl, ParsePageTypes.Walmart, ref _cookieManager, extraQsPairs);

                // This keeps the digits and dots just before the first ~ in the response, so
                // ...54.99~ gives 54.99. If there is no such run, the value is left empty.
                basketPriceMatch = Regex.Match(basketPriceMatch, "(?<result>[\\d\\.]+)\\~",
                    RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
            }

            // A missing basket price becomes -1 and a missing list price becomes 0, so the two
            // defaults differ.
            basketPriceMatch = string.IsNullOrEmpty(basketPriceMatch) ? "-1" : basketPriceMatch;
            mpSellerPrice = string.IsNullOrEmpty(mpSellerPrice) ? "0" : mpSellerPrice;

            //Marketplace Seller Availability
            var mpSellerAvailability = Regex.Match(mpSellerData,
                    "<button type=\"button\" aria-disabled=\"false\"[^>]+>(?<result>Add to Cart)<",
                    RegexOptions.IgnoreCase | RegexOptions.Singleline)
                .Groups["result"].Value;
            // Only an enabled Add to Cart button, one marked aria-disabled false, counts as In
            // Stock.
            mpSellerAvailability = mpSellerAvailability.Equals("Add to Cart") ? "In Stock" : "Out of Stock";

            // Delivery Cost
            var mpSellerDelCostString = CleanRemoveHTMLTags(Regex.Match(mpSellerData,
                    "shipping-price display-inline-block\">.+?(font-semibold|Price-characteristic)\">(?<result>.+?secondaryMessage\">.+?hide-content\">)",
                    RegexOptions.IgnoreCase | RegexOptions.Singleline)
                .Groups["result"].Value).Replace("shipping", " Shipping").Trim();
            // Free Shipping becomes 0, and text containing a number loses the word Shipping, so
            // $5.99 Shipping becomes $5.99. Anything else is kept as it is.
            mpSellerDelCostString = mpSellerDelCostString.Equals("Free Shipping")
                ? "0"
                : Regex.IsMatch(mpSellerDelCostString,
                    "\\d+(\\.\\d+)?",
                    RegexOptions.IgnoreCase | RegexOptions.Singleline)
                    ? mpSellerDelCostString.Replace("Shipping", "").Trim()
                    : mpSellerDelCostString;

            // Offers sold by Walmart itself, under either display name, get a fixed seller id in
            // place of the one parsed.
            if (mpSellerName.Equals("Walmart") || mpSellerName.Equals("Walmart.com"))
            {
                mpSellerId = "F55CDC31AB754BB68FE0B39041159D63";
            }

            // The basket price is passed right after the list price, and the offer condition is
            // fixed to NEW.
            marketplaceProductData.AddParsedValuesToMarketplaceData(ref marketplaceProductData, mpSellerId,
                mpSellerName, mpSellerPrice, basketPriceMatch, "-1",
                "-1", mpSellerDelCostString, mpSellerAvailability,
                string.Empty, "NEW",
                string.Empty, string.Empty, string.Empty);
            marketplaceProductData.AddDataToParsedContent(ref parsedContent,
                marketplaceProductData);
        }
    }
}
