/*
 * Collects seller offers from NexTag comparison listings, following each listing to its product
 * comparison page before recording it. ProcessMpSellers splits the page into listings,
 * HTML-decodes each one and passes it, with the plpID and Retailer, to
 * ParseMarketplaceProductBySeller. That method fetches the listing's /product/ page and stops
 * unless CheckContentForProductMatch accepts it. It then reads name, id and price from the listing
 * and scans the fetched page's seller rows for the one naming that seller, to get condition,
 * availability and shipping. The mpParsedContent field is created once per instance and passed by
 * ref into every match check, so it carries state across listings.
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
    public class NexTagMpc : MarketplaceCrawler
    {
        private readonly WebAccess _webAccess;

        private ParsedContent mpParsedContent;

        public NexTagMpc(int sellerId) : base(sellerId)
        {
            _webAccess = new WebAccess();
            mpParsedContent = new ParsedContent();
        }

        public ParsedContent ProcessMpSellers(string webData, int plpID, ref ParsedContent parsedContent,
            ConcurrentDictionary<string, MarketPlaceSeller> marketplaceSellerCache, Retailer currentRetailer,
            out string errStack)
        {
            errStack = string.Empty;

            // A listing starts at a data-ptitle div and ends at the first See Details or Compare
            // at text after it.
            var mpSellers = Regex.Matches(webData, "<div data-ptitle=\".+?(See Details|Compare at)",
                RegexOptions.IgnoreCase |
                RegexOptions.Singleline);

            foreach (Match match in mpSellers)
            {
                ParseMarketplaceProductBySeller(HttpUtility.HtmlDecode(match.Value), ref parsedContent,
                    marketplaceSellerCache, currentRetailer, plpID);
            }

            return parsedContent;
        }

        public void ParseMarketplaceProductBySeller(string mpSellerData, ref ParsedContent parsedContent,
            ConcurrentDictionary<string, MarketPlaceSeller> marketplaceSellerCache, Retailer currentRetailer, int plpId)
        {
            var marketplaceProductData = new MarketplaceProductData();
            var mpSellerCondition = string.Empty;
            var mpSellerAvailability = string.Empty;
            var mpSellerDelCostString = string.Empty;

            // If no Compare prices link is found, the URL is only the site root, and that root
            // page is what gets fetched and checked.
            var switchUrl = string.Format("http://www.nextag.com{0}",
                Regex.Match(mpSellerData,
                    "<a title=\"Compare prices[^\"]+\"[^>]+href=\"(?<result>\\/product\\/[^\"]+)\"",
                    RegexOptions.IgnoreCase |
                    RegexOptions.Singleline)
                    .Groups["result"]
                    .Value);

            var responseUrl = string.Empty;
            // This request runs for every listing, before the duplicate check below, so a seller
            // that is already recorded still costs one fetch.
            var newData = _webAccess.GetWebData(switchUrl, string.Empty, sellerId, ref responseUrl, "GET");

            // if a perfect match wasn't possible, then don't bother capturing a seller here, as it won't be cheap enough
            if (!CheckContentForProductMatch(newData, plpId, currentRetailer, ref parsedContent, ref mpParsedContent))
            {
                return;
            }

            // An optional leading The is dropped from the logo's alt text, so The Foo Store
            // becomes Foo Store.
            var mpSellerName = Regex.Match(mpSellerData,
                "sellerInfo[^>]+><div class=\"sellerInfoBlock[^>]+><div[^>]+><a href=\"\\/click\\/[^>]+><img[^>]+alt=\"(The )?(?<result>[^\"]+)\"",
                RegexOptions.IgnoreCase |
                RegexOptions.Singleline).Groups["result"].Value;

            // This takes the raw sids JSON value up to the next comma, so any quotes around the
            // value stay in the id.
            var mpSellerId = Regex.Match(mpSellerData, "\"sids\":(?<result>[^,]+),", RegexOptions.IgnoreCase |
                                                                                     RegexOptions.Singleline)
                .Groups["result"].Value;

            if (parsedContent.Misc.Any(x => x.Contains($"{mpSellerId}|{mpSellerName}^")))
            {
                return;
            }

            var mpSellerPrice = Regex.Match(mpSellerData, "component=Price\"[^>]+>\\$(?<result>[^<]+)<",
                RegexOptions.IgnoreCase |
                RegexOptions.Singleline).Groups["result"].Value;

            foreach (Match match in Regex.Matches(newData, "<tr class=\"sellerRows dypsqualifierPixel.+?<\\/tr>",
                                    RegexOptions.IgnoreCase |
                                    RegexOptions.Singleline))
            {
                // A row must name the seller either as written or with spaces turned into hyphens,
                // such as Foo Store or Foo-Store. An empty name skips every row, which leaves
                // condition, availability and shipping empty.
                if (mpSellerName.Length == 0
                    || (!Regex.IsMatch(match.Value, Regex.Escape(mpSellerName), RegexOptions.IgnoreCase | RegexOptions.Singleline)
                    && !Regex.IsMatch(match.Value, Regex.Escape(mpSellerName.Replace(" ", "-")),
                        RegexOptions.IgnoreCase | RegexOptions.Singleline)))
                {
                    continue;
                }

                // Only a row that also contains the seller id supplies the details, and the break
                // makes the first such row win. If no row qualifies, the three fields keep their
                // empty defaults.
                if (mpSellerId.Length != 0
                    && Regex.IsMatch(match.Value, Regex.Escape(mpSellerId), RegexOptions.IgnoreCase | RegexOptions.Singleline))
                {
                    mpSellerCondition = Regex.Match(match.Value,
                        "<div class=\"tag-description\"[^>]+><span[^>]+>(?<result>[^<]+)<",
                        RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
                    mpSellerAvailability = Regex.Match(match.Value,
                        "<div class=\"tag-availability\"[^>]+><span[^>]+>(?<result>[^<]+)<",
                        RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
                    mpSellerDelCostString = Regex.Match(match.Value,
                        "<div class=\"shippingMessage blue\"[^>]+>(?<result>[^<]+)<",
                        RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
                    mpSellerDelCostString = mpSellerDelCostString.Contains("Free") ? "0" : mpSellerDelCostString;
                    break;
                }
            }

            // The condition read from the row goes into the offer-condition argument while the
            // plain condition argument stays empty. The comparison URL is kept as the URL to
            // follow.
            marketplaceProductData.AddParsedValuesToMarketplaceData(ref marketplaceProductData, mpSellerId,
                mpSellerName, mpSellerPrice,
                "-1", //mpSellerSalesTax,
                "-1", //mpSellerDeliveryCost,
                "-1", //mpSellerSalesTax2,
                mpSellerDelCostString, //mpSellerDeliveryCost2,
                mpSellerAvailability, //mpSellerAvailability
                string.Empty, //mpSellerCondition,
                mpSellerCondition, //mpSellerOfferCondition,
                switchUrl, //urls to follow
                string.Empty, //mpRouterURLOut
                string.Empty); //mpRouterURLIn
            marketplaceProductData.AddDataToParsedContent(ref parsedContent,
                marketplaceProductData); //adds data from above into parsedContent object
        }
    }
}
