/*
 * Drives ParseManager's marketplace offer, buy-box owner, seller-id and local-stock parsing with
 * hand-built page strings. xUnit creates a new instance per test, so the constructor rewrites the
 * shared data file before every test with the seller rows, the cart subtotal rule and the
 * per-seller patterns that the parsers look up. Each test passes a page and a seller cache to one
 * parse method, then checks the Misc entries, the ShippingCosts entries, the returned id or the
 * store list. Tests whose parse makes HTTP requests run inside a LoopbackProxy: they first assert
 * that the target URL routes to it, and they check the recorded requests before the proxy is
 * disposed.
 */
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Threading;
using WeldeMex.PriteRel.PSWS;
using WeldeMex.WelleRix;
using WeldeMex.WelleRix.Types;
using Xunit;
using PSWS = WeldeMex.PSCommonLib.PSWS;

namespace WelleRix.Tests
{
    /// <summary>The tests write the shared stand-in data file and may set the process-wide web proxy, so they run alone.</summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class StandInDataCollection
    {
        /// <summary>
        /// The definition and the Collection attribute are tied together only by this string, so
        /// both must use the same value for the tests to run one at a time.
        /// </summary>
        public const string Name = "stand-in data file";
    }

    /// <summary>Amazon marketplace offers, buy-box owners, seller ids and local stock.</summary>
    [Collection(StandInDataCollection.Name)]
    public class AmazonAndSellerTests
    {
        /// <summary>
        /// Merchant text used by both Italian cart tests to mark the page as sold by the
        /// marketplace itself.
        /// </summary>
        private const string SoldByAmazonIt = "<div id=\"merchant-info\" class=\"a-section a-spacing-base\"> <span>Ships from and sold by Amazon.it.</span></div>";
        /// <summary>
        /// Text shown when the price is visible only in the cart; the cart tests pair it with the
        /// hidden form inputs that end up posted.
        /// </summary>
        private const string CartOnlyPrice = "<span>Add to cart to see price.<span class=\"tiny\">(Why don't we show the price?)</span></span>";

        public AmazonAndSellerTests()
        {
            // Invariant culture makes culture-sensitive number formatting and parsing on this
            // thread use a dot, so expected amounts such as "24.99" do not depend on the machine.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            // Sellers rows map a marketplace unique id and country to a SellerID; for example,
            // A2FRSELLER with country FR gives 4321 in the French tests. RegularExpressions holds
            // the cart subtotal rule under seller 2. SellerPatterns holds named patterns per
            // seller, and the parsers read each pattern's result group.
            new DataFileBuilder()
                .Row("Sellers", "SellerID", 4321, "Marketplace", "Amazon", "UniqueID", "A2FRSELLER", "SellerName", "Boutique Deux", "Country", "FR")
                .Row("Sellers", "SellerID", 3003, "Marketplace", "Amazon", "UniqueID", "A3SHOPTHREE", "SellerName", "Shop Three", "Country", "US")
                .Row("Sellers", "SellerID", 1, "Marketplace", "Amazon", "UniqueID", "A5CACHED", "SellerName", "Cached Shop", "Country", "US")
                .Row("Sellers", "SellerID", 7007, "Marketplace", "Amazon", "UniqueID", "A7ITSELLER", "SellerName", "Negozio Sette", "Country", "AMAZONITALY")
                .Row("Sellers", "SellerID", 8008, "Marketplace", "Amazon", "UniqueID", "A4NLSELLER", "SellerName", "Winkel Vier", "Country", "AMAZON_NL")
                .Row("Sellers", "SellerID", 6006, "Marketplace", "Amazon", "UniqueID", "A6SASELLER", "SellerName", "Matjar Sitta", "Country", "eSA")
                .Row("Sellers", "SellerID", 909, "Marketplace", "Amazon", "UniqueID", "A9SELLER", "SellerName", "Shop Nine", "Country", "UnitedStates")
                .Row("Sellers", "SellerID", 4242, "Marketplace", "Buy", "UniqueID", "12345", "SellerName", "Gadget Hub", "Country", "UnitedStates")
                .Row("Sellers", "SellerID", 5151, "Marketplace", "Buy", "UniqueID", "98765", "SellerName", "Elektro Markt", "Country", "Germany")
                .Row("Sellers", "SellerID", 6060, "Marketplace", "eBay", "UniqueID", "bay_seller", "SellerName", "Bay Seller", "Country", "US")
                .Row("RegularExpressions", "SellerID", 2, "regExTypeID", (int)WeldeMex.PSCommonLib.Types.RegularExpressionTypes.AmazonSubTotal, "regExName", "subtotal", "regEx", @"Subtotal \(1 item\):\s*\$(?<result>[\d.]+)", "beginLocationRegEx", "Subtotal", "endLocationRegEx", "</span>")
                .Row("SellerPatterns", "SellerID", 2, "RegExType", "MarketplaceSellerRetailer", "RegEx", "<div class=\"olpOffer\">.+?</div>")
                .Row("SellerPatterns", "SellerID", 2, "RegExType", "MarketplaceSellerRetailerUniqueID", "RegEx", "seller=(?<result>[A-Z0-9]+)")
                .Row("SellerPatterns", "SellerID", 2, "RegExType", "MarketplaceSellerRetailerName", "RegEx", "<b>(?<result>[^<]+)</b>")
                .Row("SellerPatterns", "SellerID", 5001, "RegExType", "GroupBlock", "RegEx", "<li class=\"store\".+?</li>")
                .Row("SellerPatterns", "SellerID", 5001, "RegExType", "StoreID", "RegEx", "data-store=\"(?<result>\\d+)\"")
                .Row("SellerPatterns", "SellerID", 5001, "RegExType", "InStock", "RegEx", "<em>(?<result>[^<]+)</em>")
                .Row("SellerPatterns", "SellerID", 5001, "RegExType", "Discontinued", "RegEx", "(?<result>no longer available)")
                .Row("SellerPatterns", "SellerID", 5002, "RegExType", "GroupBlock", "RegEx", "<li class=\"store\".+?</li>")
                .Row("SellerPatterns", "SellerID", 5002, "RegExType", "AlterativeStoreAddress", "RegEx", "<address>(?<result>[^<]+)</address>")
                .Row("SellerPatterns", "SellerID", 5002, "RegExType", "AlterativeStorePostalCode", "RegEx", "<zip>(?<result>[^<]+)</zip>")
                .Row("SellerPatterns", "SellerID", 5002, "RegExType", "InStock", "RegEx", "<em>(?<result>[^<]+)</em>")
                .Row("SellerPatterns", "SellerID", 5003, "RegExType", "StoreID", "RegEx", "store #(?<result>\\d+)")
                .Row("SellerPatterns", "SellerID", 5003, "RegExType", "StoreQualityAndMedia", "RegEx", "<q>(?<result>[^<]+)</q>")
                .Row("SellerPatterns", "SellerID", 5003, "RegExType", "StoreQualityAndMediaPart2", "RegEx", "<m>(?<result>[^<]+)</m>")
                .Row("SellerPatterns", "SellerID", 5003, "RegExType", "StoreAvailability", "RegEx", "<p class=\"avail\">(?<result>[^<]+)</p>")
                .Row("SellerPatterns", "SellerID", 2124594, "RegExType", "InStock", "RegEx", "<em>(?<result>[^<]+)</em>")
                .Row("SellerPatterns", "SellerID", 862411, "RegExType", "InStock", "RegEx", "<em>(?<result>[^<]+)</em>")
                .Row("SellerPatterns", "SellerID", 3019418, "RegExType", "InStock", "RegEx", "<em>(?<result>[^<]+)</em>")
                .Row("SellerPatterns", "SellerID", 3924475, "RegExType", "InStock", "RegEx", "<em>(?<result>[^<]+)</em>")
                .Save();
        }

        /// <summary>
        /// Returns an empty cache, or one that already maps uniqueId to sellerId so the parser can
        /// answer without the data file; sellerId defaults to 0.
        /// </summary>
        private static ConcurrentDictionary<string, MarketPlaceSeller> Cache(string uniqueId = null, int sellerId = 0)
        {
            var cache = new ConcurrentDictionary<string, MarketPlaceSeller>();
            if (uniqueId != null)
            {
                cache[uniqueId] = new MarketPlaceSeller { MarketPlaceSellerUniqueID = uniqueId, MarketPlaceAvalonSellerID = sellerId };
            }
            return cache;
        }

        /// <summary>
        /// One offer card: hidden merchantID input, seller link, dollar price, $4.49 shipping,
        /// condition New, availability "In Stock." and the divider div that follows each card.
        /// </summary>
        private static string UsOfferCard(string merchantId, string name, string price) =>
            $"<div id=\"aod-offer-heading\" class=\"a-row\"><input type=\"hidden\" id=\"merchantID\" name=\"merchantID\" value=\"{merchantId}\">" +
            $"<a href=\"/gp/aag/main?seller={merchantId}\">{name}</a><span class=\"price\">${price}</span>" +
            "<span class=\"olpShippingPrice\">$4.49</span><span class=\"a-size-medium olpCondition a-text-bold\">New</span>" +
            "<div class=\"olpAvailability\">In Stock.<br></div><div class=\"a-section aod-offer-divider aod-clear-float\">";

        // ---- Amazon marketplace offers ----

        [Fact]
        public void UsOffersAreRecordedUnderTheResolvedSeller()
        {
            // The ~morebuyingchoices~ markers bound the offers block.
            var page = "<html>~morebuyingchoices~" + UsOfferCard("A1B2C3D4E5", "Shop One", "24.99") + "~endmorebuyingchoices~</html>";
            var manager = new ParseManager();

            // The merchant is already cached as 777, so no data-file lookup is involved.
            manager.ParseAmazonMarketplaceRetailers(ref page, out var error, Cache("A1B2C3D4E5", 777), 11, out var downloadMs);

            var content = manager.GetParsedContent;
            Assert.Equal("", error);
            Assert.Equal(0, downloadMs);
            // Expected order per offer: price, stock, condition, an empty ship-from, then the
            // seller id. All are keyed by the cached 777.
            Assert.Equal(new[] { "AMPRICE:777^24.99", "AMSTOCK:777^In Stock.", "PRODUCTCONDITION:777^New", "SHIPFROMLOCATION:777^", "AMPSELLERID:777" }, content.Misc);
            // Shipping comes from the card's olpShippingPrice span, $4.49.
            Assert.Equal(new[] { "777^4.49" }, content._ParsedContentData.ShippingCosts);
        }

        [Fact]
        public void UsSecondOfferOfAnAlreadyRecordedSellerIsSkipped()
        {
            // Two cards from the same merchant, at 24.99 and then 19.99.
            var page = "~morebuyingchoices~" + UsOfferCard("A1B2C3D4E5", "Shop One", "24.99") + UsOfferCard("A1B2C3D4E5", "Shop One", "19.99") + "~endmorebuyingchoices~";
            var manager = new ParseManager();

            manager.ParseAmazonMarketplaceRetailers(ref page, out _, Cache("A1B2C3D4E5", 777), 11, out _);

            // Only the first card's price is expected; the later, cheaper offer of an already
            // recorded seller adds nothing.
            Assert.Equal(new[] { "AMPRICE:777^24.99" }, manager.GetParsedContent.Misc.Where(m => m.StartsWith("AMPRICE:")));
        }

        [Fact]
        public void UsBlockWithNeitherOffersNorBuyBoxEndsTheParseWithAnError()
        {
            // A block with neither an offer card nor buy-box text.
            var page = "~morebuyingchoices~<div>no offers here</div>~endmorebuyingchoices~";
            var manager = new ParseManager();

            manager.ParseAmazonMarketplaceRetailers(ref page, out var error, Cache(), 11, out _);

            // The fixed error text is expected, and nothing is recorded.
            Assert.Contains("Error parsing MP sellers or Buy Box owner.", error);
            Assert.Empty(manager.GetParsedContent.Misc);
        }

        [Fact]
        public void UsFreeShippingAboveAWholeDollarThresholdIsNotGivenToACheaperOffer()
        {
            // Swaps the shipping span for free shipping on orders over $25, while the offer itself
            // costs 19.99.
            var card = UsOfferCard("A1B2C3D4E5", "Shop One", "19.99").Replace("<span class=\"olpShippingPrice\">$4.49</span>",
                "<span class=\"a-color-secondary\">& <b>FREE Shipping</b> on orders over $25 <a href=\"/gp/help\">Details</a></span>");
            var page = "<html>~morebuyingchoices~" + card + "~endmorebuyingchoices~</html>";
            var manager = new ParseManager();

            manager.ParseAmazonMarketplaceRetailers(ref page, out _, Cache("A1B2C3D4E5", 777), 11, out _);

            // Because 19.99 is below the $25 threshold, free shipping is not given, and the test
            // expects -1 rather than 0.
            Assert.Equal(new[] { "777^-1" }, manager.GetParsedContent._ParsedContentData.ShippingCosts);
        }

        [Fact]
        public void UsOutOfStockPageRecordsOnlyTheMarketplaceItself()
        {
            // The unavailable marker comes before an otherwise valid offer card.
            var page = "<SELVERIA AVAIL>isCurrentlyUnavailable</SELVERIA AVAIL>~morebuyingchoices~" + UsOfferCard("A1B2C3D4E5", "Shop One", "24.99") + "~endmorebuyingchoices~";
            var manager = new ParseManager();

            manager.ParseAmazonMarketplaceRetailers(ref page, out _, Cache("A1B2C3D4E5", 777), 11, out _);

            // Only entries for seller 2 are expected, with price 0 and "Out of Stock". Nothing is
            // recorded for the card's seller 777, and no AMPSELLERID entry appears.
            Assert.Equal(new[] { "AMPRICE:2^0", "AMSTOCK:2^Out of Stock", "PRODUCTCONDITION:2^", "SHIPFROMLOCATION:2^" }, manager.GetParsedContent.Misc);
        }

        /// <summary>
        /// One offer between the START and END MPSELLER markers: a seller link with its seller id,
        /// price $129.00, shipping $9.50, condition Nuevo and a delivery-date list item.
        /// </summary>
        private const string MxMarketplaceBlock =
            "<!-- SELVERIA START MPSELLER --><h3 class=\"a-spacing-none olpSellerName\"> <span class=\"a-size-medium a-text-bold\"> <a href=\"/gp/aag/main?seller=AVDBXBAVVSXLQ\">Amazon</a></h3>\n" +
            "<span class=\"a-size-large a-color-price olpOfferPrice a-text-bold\">$129.00</span><span class=\"olpShippingPrice\">$9.50</span>\n" +
            "<span class=\"a-size-medium olpCondition a-text-bold\">Nuevo</span>\n" +
            "<p class=\"a-spacing-mini olpAvailability\"> <ul class=\"a-unordered-list a-vertical olpFastTrack\"> <li><span class=\"a-list-item\">Llega el lunes</span>\n" +
            "SELVERIA END MPSELLER -->";

        [Fact]
        public void MxOfferOfTheMarketplaceItselfGetsItsFixedSeller()
        {
            var manager = new ParseManager();

            // One leading character puts the start marker past index 0; the cache is empty.
            manager.ParseAmazonMXMarketplaceRetailers("x" + MxMarketplaceBlock, out var error, Cache(), 12);

            var content = manager.GetParsedContent;
            Assert.Equal("", error);
            // 4262341 is neither cached nor in the data file; it is the fixed seller of the test
            // name. Stock is the delivery list item's text.
            Assert.Equal(new[] { "AMPRICE:4262341^129.00", "AMSTOCK:4262341^Llega el lunes", "PRODUCTCONDITION:4262341^Nuevo", "SHIPFROMLOCATION:4262341^", "AMPSELLERID:4262341" }, content.Misc);
            Assert.Equal(new[] { "4262341^9.50" }, content._ParsedContentData.ShippingCosts);
        }

        [Fact]
        public void MxSkipsABlockWithoutSellerAndConvertsEuroShipping()
        {
            // A block with a price but no seller link, placed before a valid block.
            var noSeller = "<!-- SELVERIA START MPSELLER --><span class=\"a-size-large a-color-price olpOfferPrice a-text-bold\">$99.00</span> SELVERIA END MPSELLER -->";
            // The same valid block, with shipping given as EUR 5,00.
            var euroShipping = MxMarketplaceBlock.Replace("<span class=\"olpShippingPrice\">$9.50</span>", "<span class=\"olpShippingPrice\">EUR 5,00</span>");
            var manager = new ParseManager();

            manager.ParseAmazonMXMarketplaceRetailers(noSeller + euroShipping, out var error, Cache(), 12);

            Assert.Equal("", error);
            // The block without a seller yields no price, and the valid block's $129.00 stays
            // unconverted.
            Assert.Equal(new[] { "AMPRICE:4262341^129.00" }, manager.GetParsedContent.Misc.Where(m => m.StartsWith("AMPRICE:")));
            // EUR 5,00 is expected as 5.50, which is 5.00 times 1.1; the French and Dutch euro
            // amounts below follow the same ratio.
            Assert.Equal(new[] { "4262341^5.50" }, manager.GetParsedContent._ParsedContentData.ShippingCosts);
        }

        [Fact]
        public void DePantryPriceWithAThousandsSeparatorIsRead()
        {
            // Pantry badge, Prime-only message, merchant text for the marketplace itself, and a
            // price with a dot for thousands and a comma for decimals.
            var page = "<span id=\"pantryBadge\" class=\"pantryBadge inlineBlock-display\"><img alt=\"Amazon Pantry\" src=\"/pantry.png\" class=\"pantryBadge\" id=\"pantry-badge\"></span>" +
                       "<span id=\"pantryPrimeMsgBB\" class=\"a-text-bold\">Dieser Artikel ist exklusiv für Prime-Mitglieder.</span>" +
                       "<div id=\"merchant-info\">Verkauf und Versand durch Amazon.</div>" +
                       "<span id=\"priceblock_ourprice\" class=\"a-size-large a-color-price\">EUR 1.299,00</span>";
            var manager = new ParseManager();

            manager.ParseAmazonDEMarketplaceRetailers(page, out var error, Cache(), 22);

            Assert.Equal("", error);
            // EUR 1.299,00 is expected as 1299.00 under 415978: the thousands dot is dropped and
            // the decimal comma becomes a dot. Unlike the French and Dutch prices, the amount is
            // not scaled.
            Assert.Equal(new[] { "AMPRICE:415978^1299.00" }, manager.GetParsedContent.Misc.Where(m => m.StartsWith("AMPRICE:")));
        }

        [Fact]
        public void EsPrimeOnlyPageSoldByTheMarketplaceIsRecordedOnce()
        {
            // Prime-only message, merchant text for the marketplace, a euro price and an
            // availability span.
            var page = "<span id=\"pantryPrimeMsgBB\" class=\"a-text-bold\">Este producto es exclusivo para miembros Prime.</span>" +
                       "<div id=\"merchant-info\" class=\"a-section a-spacing-mini\">Vendido y enviado por Amazon.</div>" +
                       "<span id=\"priceblock_ourprice\" class=\"a-size-large a-color-price\">EUR 74,35</span>" +
                       "<div id=\"availability\" class=\"a-section\"><span class=\"a-size-medium a-color-success\">En stock.</span></div>";
            var manager = new ParseManager();

            manager.ParseAmazonESMarketplaceRetailers(page, out var error, Cache(), 23);

            Assert.Equal("", error);
            // EUR 74,35 becomes 74.35 and the condition is NEW. Unlike the US parse, no
            // SHIPFROMLOCATION entry is expected.
            Assert.Equal(new[] { "AMPRICE:1396508^74.35", "AMSTOCK:1396508^En stock.", "PRODUCTCONDITION:1396508^NEW", "AMPSELLERID:1396508" }, manager.GetParsedContent.Misc);
        }

        [Fact]
        public void InOfferSoldByTheMarketplaceUnderABoldLinkAndEndingAtTheSignInIsRecorded()
        {
            // The seller name is bold inside the link, and the price follows a hidden currency
            // span. With no add-to-cart button, the offer ends at the sign-in paragraph.
            var page = "x~morebuyingchoices~<div id=\"olpOfferList\" class=\"a-section a-spacing-double-large\"><h1>Other Sellers on Amazon</h1>" +
                       "<div class=\"a-row a-spacing-mini olpOffer\"><h3 class=\"a-spacing-none olpSellerName\"><span class=\"a-size-medium a-text-bold\"><a href=\"/gp/aag/main?seller=A14CZOWI0VEHLG\"><b>Amazon.in</b></a></span></h3>" +
                       "<span class=\"currencyINRFallback\" style=\"display:none\">Rs. </span>1,299.00</span>" +
                       "<p class=\"a-spacing-none a-text-center olpSignIn\">Sign in to turn on 1-Click ordering.</p>~endmorebuyingchoices~";
            var manager = new ParseManager();

            manager.ParseAmazonINMarketplaceRetailers(page, out var error, Cache(), 24);

            Assert.Equal("", error);
            // 1,299.00, with a comma for thousands, is expected as 1299.00 under 3843881.
            Assert.Equal(new[] { "AMPRICE:3843881^1299.00" }, manager.GetParsedContent.Misc.Where(m => m.StartsWith("AMPRICE:")));
        }

        [Fact]
        public void FrOfferIsResolvedAsAFrenchSellerAndConvertedFromEuros()
        {
            // The seller comes from the hidden merchantID, the price from the displayPrice JSON
            // field, shipping from the price_shipping span and stock from the availability span.
            var page = "<input type=\"hidden\" id=\"merchantID\" name=\"merchantID\" value=\"A2FRSELLER\">" +
                       "<span class=\"a-size-small\">Vendu par</span> <div class=\"tabular-buybox-text\" tabular-attribute-name=\"Vendu par\"> <div class=\"a-row\"> <span class=\"a-size-small\">Boutique Deux</span></div></div>" +
                       "{\"displayPrice\":\"19,99 €\",\"buyingOptionType\":\"NEW\"}" +
                       "<span class=\"price_shipping\">+ EUR 4,50</span><span class=\"word_shipping\">de frais de livraison</span>" +
                       "<div id=\"availability\" class=\"a-section a-spacing-base\"><span class=\"a-size-medium a-color-success\">En stock.</span></div>";
            var manager = new ParseManager();

            // The cache is empty, so A2FRSELLER is resolved through the data-file row with country
            // FR.
            manager.ParseAmazonFRMarketplaceRetailers(page, out var error, Cache(), 13);

            var content = manager.GetParsedContent;
            Assert.Equal("", error);
            // 19,99 € is expected as 21.99, the euro amount times 1.1 rounded to cents. Stock
            // loses its trailing period and also fills the ship-from entry.
            Assert.Equal(new[] { "AMPRICE:4321^21.99", "AMSTOCK:4321^En stock", "PRODUCTCONDITION:4321^NEW", "SHIPFROMLOCATION:4321^En stock", "AMPSELLERID:4321" }, content.Misc);
            // + EUR 4,50 shipping is expected as 4.95, again times 1.1.
            Assert.Equal(new[] { "4321^4.95" }, content._ParsedContentData.ShippingCosts);
        }

        [Fact]
        public void NlOfferOfAThirdPartySellerIsResolvedForTheDutchMarket()
        {
            // A third-party offer whose seller id sits in the link query as seller=A4NLSELLER,
            // with a price padded by spaces.
            var page = "x~morebuyingchoices~<div class=\"a-row a-spacing-mini olpOffer\"><h3 class=\"a-spacing-none olpSellerName\"><span class=\"a-size-medium a-text-bold\">" +
                       "<a href=\"/gp/aag/details/ref=olp_merch_name_1?ie=UTF8&amp;asin=B0NL000001&amp;isAmazonFulfilled=0&amp;seller=A4NLSELLER\">Winkel Vier</a></span></h3>" +
                       "<span class=\"a-size-large a-color-price olpOfferPrice a-text-bold\">  EUR 45,00  </span><span class=\"olpShippingPrice\">EUR 4,00</span>" +
                       "<span class=\"a-size-medium olpCondition a-text-bold\">Nieuw</span><div class=\"olpAvailability\">Op voorraad.<br></div>" +
                       "<input name=\"submit.addToCart\" class=\"a-button-input\" type=\"submit\" value=\"In winkelwagen\">~endmorebuyingchoices~";
            var manager = new ParseManager();

            // A4NLSELLER resolves through the data-file row with country AMAZON_NL to 8008.
            manager.ParseAmazonNLMarketplaceRetailers(page, out var error, Cache(), 20);

            Assert.Equal("", error);
            // EUR 45,00 is trimmed and expected as 49.50, times 1.1.
            Assert.Equal(new[] { "AMPRICE:8008^49.50", "AMSTOCK:8008^Op voorraad.", "PRODUCTCONDITION:8008^Nieuw", "SHIPFROMLOCATION:8008^", "AMPSELLERID:8008" }, manager.GetParsedContent.Misc);
            // EUR 4,00 shipping is expected as 4.40.
            Assert.Equal(new[] { "8008^4.40" }, manager.GetParsedContent._ParsedContentData.ShippingCosts);
        }

        [Fact]
        public void NlOwnPrimeOfferIsConvertedFromEurosLikeTheRowOffers()
        {
            // Merchant text for the marketplace itself, a Prime badge style and a buy-box price
            // with a euro sign.
            var page = "<div id=\"merchant-info\">Verzonden en verkocht door Amazon.</div><style>.olp-prime-badge{}</style>" +
                       "<span id=\"price_inside_buybox\" class=\"a-size-medium a-color-price\">€ 45,00</span>";
            var manager = new ParseManager();

            manager.ParseAmazonNLMarketplaceRetailers(page, out var error, Cache(), 20);

            Assert.Equal("", error);
            // The marketplace's own offer goes to 11971347, and € 45,00 becomes 49.50, the same
            // factor of 1.1 used for third-party offers.
            Assert.Equal(new[] { "AMPRICE:11971347^49.50" }, manager.GetParsedContent.Misc.Where(m => m.StartsWith("AMPRICE:")));
        }

        [Fact]
        public void SaOfferOfAThirdPartySellerIsResolvedForTheSaudiMarket()
        {
            // No shipping span and no availability text; the offer ends at the English add-to-cart
            // button.
            var page = "x~morebuyingchoices~<div class=\"a-row a-spacing-mini olpOffer\"><h3 class=\"a-spacing-none olpSellerName\"><span class=\"a-size-medium a-text-bold\">" +
                       "<a href=\"/gp/aag/details/ref=olp_merch_name_1?ie=UTF8&amp;asin=B0SA000001&amp;isAmazonFulfilled=0&amp;seller=A6SASELLER\">Matjar Sitta</a></span></h3>" +
                       "<span class=\"a-size-large a-color-price olpOfferPrice a-text-bold\">  SAR 120.00  </span><span class=\"a-size-medium olpCondition a-text-bold\">New</span>" +
                       "<input name=\"submit.addToCart\" class=\"a-button-input\" type=\"submit\" value=\"Add to cart\">~endmorebuyingchoices~";
            var manager = new ParseManager();

            manager.ParseAmazonSaMarketplaceRetailers(page, out var error, Cache(), 21);

            Assert.Equal("", error);
            // SAR 120.00 stays 120.00, and stock is an empty string because the page has no
            // availability text.
            Assert.Equal(new[] { "AMPRICE:6006^120.00", "AMSTOCK:6006^", "PRODUCTCONDITION:6006^New", "SHIPFROMLOCATION:6006^", "AMPSELLERID:6006" }, manager.GetParsedContent.Misc);
        }

        [Fact]
        public void SaOfferEndingAtTheArabicAddToCartButtonIsRecorded()
        {
            // The same offer, but the add-to-cart label is in Arabic; the price is still expected,
            // so finding the offer's end does not depend on the English label.
            var page = "x~morebuyingchoices~<div class=\"a-row a-spacing-mini olpOffer\"><h3 class=\"a-spacing-none olpSellerName\"><span class=\"a-size-medium a-text-bold\">" +
                       "<a href=\"/gp/aag/details/ref=olp_merch_name_1?ie=UTF8&amp;asin=B0SA000001&amp;isAmazonFulfilled=0&amp;seller=A6SASELLER\">Matjar Sitta</a></span></h3>" +
                       "<span class=\"a-size-large a-color-price olpOfferPrice a-text-bold\">  SAR 120.00  </span><span class=\"a-size-medium olpCondition a-text-bold\">New</span>" +
                       "<input name=\"submit.addToCart\" class=\"a-button-input\" type=\"submit\" value=\"أضف إلى العربة\">~endmorebuyingchoices~";
            var manager = new ParseManager();

            manager.ParseAmazonSaMarketplaceRetailers(page, out var error, Cache(), 21);

            Assert.Equal("", error);
            Assert.Equal(new[] { "AMPRICE:6006^120.00" }, manager.GetParsedContent.Misc.Where(m => m.StartsWith("AMPRICE:")));
        }

        [Fact]
        public void ItCartFallbackFetchesTheCartFromTheItalianShop()
        {
            // Sold by the marketplace, with the price shown only in the cart. The hidden
            // offering-id, metric-asin and unquoted store-name inputs are what gets posted, and
            // the last link says delivery costs nothing extra.
            var page = SoldByAmazonIt + CartOnlyPrice +
                       "<input type=\"hidden\" name=\"offering-id.ITOFFER1\" value=\"1\"><input type=\"hidden\" name=\"metric-asin.B0IT000001\" value=\"1\">" +
                       "<input type=\"hidden\" name=\"store-name\" value=electronics>{\"buyingOptionType\":\"NEW\"}" +
                       "<div id=\"availability\" class=\"a-section a-spacing-base\"> <span class=\"a-size-medium a-color-success\">Disponibile.</span></div>" +
                       "<a href=\"/gp/help\">Consegna senza costi aggiuntivi</a>";
            var manager = new ParseManager();
            using (var shop = new LoopbackProxy((url, body) => url.Host == "www.amazon.it"
                       ? "<table><tr><td>Seller's Price:<span class=\"price\"><b>$31.50</b></span></td></tr></table>"
                       : "<h1>Your Shopping Cart is empty.</h1>"))
            {
                // Checks the routing before parsing, so a failure here points at the proxy setup
                // rather than at the parse.
                Assert.True(shop.Serves("http://www.amazon.it/gp/legacy-handle-buy-box.html"));

                manager.ParseAmazonITMarketplaceRetailers(page, out var error, Cache(), 14);

                Assert.Equal("", error);
                // Exactly one request: the first reply already holds a price, so there is no
                // retry.
                var request = Assert.Single(shop.Requests);
                Assert.Equal("POST", request.Method);
                Assert.Equal("http://www.amazon.it/gp/legacy-handle-buy-box.html", request.Url.ToString());
                // Form fields in order: empty coliid and colid, each hidden input in page order,
                // then the fixed add-to-cart click coordinates 16 and 5.
                Assert.Equal("coliid=&colid=&offering-id.ITOFFER1=1&metric-asin.B0IT000001=1&store-name=electronics&submit.add-to-cart.x=16&submit.add-to-cart.y=5", request.Body);
            }
            // Checked after the proxy is gone, since parsing has finished. The cart price is
            // recorded as BASKETPRICE, not AMPRICE: $31.50 as 31.50 under 1174536.
            Assert.Equal(new[] { "BASKETPRICE:1174536^31.50", "AMSTOCK:1174536^Disponibile.", "PRODUCTCONDITION:1174536^NEW", "AMPSELLERID:1174536" }, manager.GetParsedContent.Misc);
            // With the no-extra-cost delivery link, shipping is expected as 0.
            Assert.Equal(new[] { "1174536^0" }, manager.GetParsedContent._ParsedContentData.ShippingCosts);
        }

        [Fact]
        public void ItCartFallbackPostsTheSingleQuotedOfferingAndAQuotedStoreName()
        {
            // Single-quoted attributes with an offering value that is already percent-encoded,
            // plus a double-quoted store-name.
            var page = SoldByAmazonIt + CartOnlyPrice +
                       "<input type='hidden' name='offeringID.1' value='Kx%2FAb%2B1'><input type='hidden' name='metric-asin.B0IT000001' value='1'>" +
                       "<input type=\"hidden\" name=\"store-name\" value=\"electronics\">";
            using (var shop = new LoopbackProxy((url, body) => "<table><tr><td>Seller's Price:<span class=\"price\"><b>$31.50</b></span></td></tr></table>"))
            {
                new ParseManager().ParseAmazonITMarketplaceRetailers(page, out _, Cache(), 14);

                // Quotes are stripped, and Kx%2FAb%2B1 is posted as it stands, not encoded a
                // second time.
                Assert.Equal("coliid=&colid=&offeringID.1=Kx%2FAb%2B1&metric-asin.B0IT000001=1&store-name=electronics&submit.add-to-cart.x=16&submit.add-to-cart.y=5", Assert.Single(shop.Requests).Body);
            }
        }

        [Fact]
        public void FrCartFallbackRetriesAnEmptyCartAndReadsTheSubtotalRule()
        {
            // A1X6FK5RDHNB96 has no row in the data file. The page carries the cart-only price
            // text, the hidden inputs and free-delivery text.
            var page = "<input type=\"hidden\" id=\"merchantID\" name=\"merchantID\" value=\"A1X6FK5RDHNB96\">" + CartOnlyPrice +
                       "<input type=\"hidden\" name=\"offering-id.FROFFER1\" value=\"1\"><input type=\"hidden\" name=\"metric-asin.B0FR000001\" value=\"1\">LIVRAISON GRATUITE";
            // Interlocked because the reply function runs on the proxy's accept thread, not the
            // test thread.
            var replies = 0;
            var manager = new ParseManager();
            // The first reply is an empty cart; every later reply has a subtotal line.
            using (var shop = new LoopbackProxy((url, body) => Interlocked.Increment(ref replies) == 1
                       ? "<h1>Your Shopping Cart is empty.</h1>"
                       : "<span class=\"cart\">Cart</span><span class=\"subtotal\">Subtotal (1 item): $27.80</span>"))
            {
                Assert.True(shop.Serves("http://www.amazon.fr/gp/legacy-handle-buy-box.html"));

                manager.ParseAmazonFRMarketplaceRetailers(page, out var error, Cache(), 15);

                Assert.Equal("", error);
                // Two requests: the empty cart in the first reply causes one retry.
                Assert.Equal(2, shop.Requests.Count);
                Assert.All(shop.Requests, r => Assert.Equal("www.amazon.fr", r.Url.Host));
            }
            // Read with the RegularExpressions rule for seller 2: "Subtotal (1 item): $27.80"
            // gives 27.80. It is recorded under 431108, the same id the French marketplace-sold
            // buy box gives.
            Assert.Contains("BASKETPRICE:431108^27.80", manager.GetParsedContent.Misc);
            // The free-delivery text gives shipping 0.
            Assert.Equal(new[] { "431108^0" }, manager.GetParsedContent._ParsedContentData.ShippingCosts);
        }

        [Fact]
        public void CaOfferRecordsNoCurrencyCodeAsShipFromLocation()
        {
            // The price is the bare priceAmount number 49.99 with no currency code, and delivery
            // is a FREE link.
            var page = "<div id=\"merchant-info\" class=\"a-section a-spacing-base\"> <span>Ships from and sold by Amazon.ca.</span></div>" +
                       "{\"priceAmount\":49.99,\"buyingOptionType\":\"NEW\"}<a href=\"/ship\">FREE delivery</a> <span class=\"x\"></span>" +
                       "<div id=\"availability\" class=\"a-section\"><span class=\"a-size-medium a-color-success\">In Stock.</span></div>";
            var manager = new ParseManager();

            manager.ParseAmazonCAMarketplaceRetailers(page, out var error, Cache(), 16);

            Assert.Equal("", error);
            // Ship-from is expected to be empty, and stock loses its trailing period.
            Assert.Equal(new[] { "AMPRICE:141172^49.99", "AMSTOCK:141172^In Stock", "PRODUCTCONDITION:141172^NEW", "SHIPFROMLOCATION:141172^", "AMPSELLERID:141172" }, manager.GetParsedContent.Misc);
            // The FREE delivery link gives shipping 0.
            Assert.Equal(new[] { "141172^0" }, manager.GetParsedContent._ParsedContentData.ShippingCosts);
        }

        [Fact]
        public void UkFreeDeliveryIsRecordedAsZeroShipping()
        {
            // The delivery price is carried in the data-csa-c-delivery-price attribute.
            var page = "<div id=\"merchant-info\">Dispatched from and sold by Amazon.</div>{\"priceAmount\":12.99,\"buyingOptionType\":\"NEW\"}" +
                       "<span data-csa-c-delivery-price=\"FREE\"></span><span class=\"a-size-medium a-color-success\">In stock.</span>";
            var manager = new ParseManager();

            manager.ParseAmazonUKMarketplaceRetailers(page, out var error, Cache(), 17);

            Assert.Equal("", error);
            Assert.Equal(new[] { "AMPRICE:135788^12.99", "AMSTOCK:135788^In stock", "PRODUCTCONDITION:135788^NEW", "SHIPFROMLOCATION:135788^", "AMPSELLERID:135788" }, manager.GetParsedContent.Misc);
            // FREE in that attribute is recorded as shipping 0.
            Assert.Equal(new[] { "135788^0" }, manager.GetParsedContent._ParsedContentData.ShippingCosts);
        }

        [Fact]
        public void UkPageNotSoldByTheMarketplaceEndsWithAnError()
        {
            var manager = new ParseManager();

            // The merchant text names another seller, and there is no offers block.
            manager.ParseAmazonUKMarketplaceRetailers("<div id=\"merchant-info\">Dispatched from and sold by Shop One.</div>", out var error, Cache(), 17);

            // StartsWith because text may follow the fixed message; nothing is recorded.
            Assert.StartsWith("No EndMoreBuyingChoices end tag could not be found in data.", error);
            Assert.Empty(manager.GetParsedContent.Misc);
        }

        [Fact]
        public void JpBuyBoxShippingIsReadFromTheDeliveryMessage()
        {
            // Marketplace merchant text, a yen price with a thousands comma, a delivery message
            // holding 350 and an availability span.
            var page = "<div id=\"merchant-info\" class=\"a-section a-spacing-mini\">  <span>Amazon.co.jp が販売、発送します。</span></div>" +
                       "<span id=\"price_inside_buybox\" class=\"a-size-medium\">￥1,980</span>" +
                       "<div id=\"ddmDeliveryMessage\" class=\"a-section\"><span class=\"a-size-base\">350</span></div>" +
                       "<div id=\"availability\" class=\"a-section\"><span class=\"a-size-medium a-color-success\">在庫あり。</span></div>";
            var manager = new ParseManager();

            manager.ParseAmazonJPMarketplaceRetailers(page, out var error, Cache(), 18);

            Assert.Equal("", error);
            // ￥1,980 is expected as 1980, with no decimal part; the availability text keeps its
            // full stop.
            Assert.Equal(new[] { "AMPRICE:1809570^1980", "AMSTOCK:1809570^在庫あり。", "PRODUCTCONDITION:1809570^NEW", "AMPSELLERID:1809570" }, manager.GetParsedContent.Misc);
            // Shipping is read from the ddmDeliveryMessage span as 350.
            Assert.Equal(new[] { "1809570^350" }, manager.GetParsedContent._ParsedContentData.ShippingCosts);
        }

        [Fact]
        public void JpOfferWithoutAnAddToCartButtonEndsAtTheSignInParagraph()
        {
            // An offer card with a single-quoted class, the price before the seller link, a
            // condition heading and no add-to-cart button, so the offer ends at the sign-in
            // paragraph.
            var offer = "<div class='a-row a-spacing-medium olpOffer'><span class=\"price\">￥ 1280</span>" +
                        "<a href=\"/shops?seller=A8JPSELLER\"><b>Mise Hachi</b></a><h3 class=\"a-spacing-small olpCondition\">新品</h3>" +
                        "<p class='a-spacing-none a-text-center olpSignIn'>";
            // The offers block is followed by merchant text for the marketplace itself.
            var page = "<html>~morebuyingchoices~<div class=\"a-section a-spacing-double-large\"><h1 class=\"a-size-large a-spacing-none a-text-normal\">出品者一覧</h1></div>" +
                       offer + "~endmorebuyingchoices~" +
                       "<div id=\"merchant-info\" class=\"a-section a-spacing-mini\">  <span>Amazon.co.jp が販売、発送します。</span></div>";
            var manager = new ParseManager();

            // A8JPSELLER is cached as 8118.
            manager.ParseAmazonJPMarketplaceRetailers(page, out var error, Cache("A8JPSELLER", 8118), 19);

            Assert.Equal("", error);
            // Only the first four entries, those of the third-party offer, are checked: ￥ 1280 as
            // 1280, empty stock, and the condition heading expected as New.
            Assert.Equal(new[] { "AMPRICE:8118^1280", "AMSTOCK:8118^", "PRODUCTCONDITION:8118^New", "AMPSELLERID:8118" }, manager.GetParsedContent.Misc.Take(4));
        }

        // ---- buy-box owner ----

        [Fact]
        public void AmazonBuyBoxOwnerIsTheLinkedSeller()
        {
            // The link query holds seller=A1B2C3D4, which is cached as 777.
            var page = "<div>Ships from and sold by <a href=\"/gp/help/seller/at-a-glance.html?ie=UTF8&amp;seller=A1B2C3D4\">Shop One</a></div>";
            var manager = new ParseManager();

            manager.ParseAmazonBuyBoxOwner(page, out var error, Cache("A1B2C3D4", 777));

            Assert.Equal("", error);
            Assert.Equal(new[] { "AMAZONBUYBOXRETAILERID:777" }, manager.GetParsedContent.Misc);
        }

        /// <summary>
        /// Text saying the marketplace itself sells the item gives a fixed id per site: 2 for the
        /// .com wording, 431108 for the French wording.
        /// </summary>
        [Theory]
        [InlineData("<div>Ships from and sold by <b>Amazon.com</b></div>", "2")]
        [InlineData("<div>Expédié et vendu par <b>Amazon.fr</b></div>", "431108")]
        public void AmazonBuyBoxSoldByTheMarketplaceRecordsItsFixedId(string page, string expected)
        {
            var manager = new ParseManager();

            // An empty cache: no seller lookup is involved.
            manager.ParseAmazonBuyBoxOwner(page, out var error, Cache());

            Assert.Equal("", error);
            Assert.Equal(new[] { "AMAZONBUYBOXRETAILERID:" + expected }, manager.GetParsedContent.Misc);
        }

        [Fact]
        public void ItalianBuyBoxSellerIsLookedUpInItaly()
        {
            // The Italian wording selects the Italian lookup; A7ITSELLER exists only with country
            // AMAZONITALY, which gives 7007.
            var page = "<div>Venduto e spedito da <a href=\"/gp/help/seller/at-a-glance.html?ie=UTF8&amp;seller=A7ITSELLER\">Negozio Sette</a></div>";
            var manager = new ParseManager();

            manager.ParseAmazonBuyBoxOwner(page, out var error, Cache());

            Assert.Equal("", error);
            Assert.Equal(new[] { "AMAZONBUYBOXRETAILERID:7007" }, manager.GetParsedContent.Misc);
        }

        [Fact]
        public void FrenchBuyBoxSellerIsLookedUpInFrance()
        {
            // A2FRSELLER is in the data file only under country FR, which gives 4321.
            var page = "<div>Expédié et vendu par <a href=\"/gp/help/seller/at-a-glance.html?ie=UTF8&amp;seller=A2FRSELLER\">Boutique Deux</a></div>";
            var manager = new ParseManager();

            manager.ParseAmazonBuyBoxOwner(page, out var error, Cache());

            Assert.Equal("", error);
            Assert.Equal(new[] { "AMAZONBUYBOXRETAILERID:4321" }, manager.GetParsedContent.Misc);
        }

        [Fact]
        public void UnknownBuyBoxSellerIsRecordedAsZeroWithAnError()
        {
            // AUNKNOWN1 is neither cached nor in the data file.
            var page = "<div>Ships from and sold by <a href=\"/gp/help/seller/at-a-glance.html?ie=UTF8&amp;seller=AUNKNOWN1\">Nobody</a></div>";
            var manager = new ParseManager();

            manager.ParseAmazonBuyBoxOwner(page, out var error, Cache());

            // The error quotes the matched seller= text.
            Assert.Equal("Seller could not be identified! sellerIDText:seller=AUNKNOWN1", error);
            // Id 0 is still recorded even though identification failed.
            Assert.Equal(new[] { "AMAZONBUYBOXRETAILERID:0" }, manager.GetParsedContent.Misc);
        }

        [Fact]
        public void RakutenBuyBoxOwnerIsResolvedThroughTheService()
        {
            // The seller id 12345 sits in the link's sellerID query parameter.
            var page = "<table><tr><td>Ships from and sold by <a href=\"/listing/sellersummary.asp?sellerID=12345&sku=678&buy=1\" class=\"standardText\"><b>Gadget Hub</b></a></td></tr></table>";
            var cache = Cache();
            var manager = new ParseManager();

            // 12345 resolves through the Buy row for UnitedStates to 4242.
            manager.ParseRakutenBuyBoxOwner(page, out var error, cache);

            Assert.Equal("", error);
            Assert.Equal(new[] { "AMAZONBUYBOXRETAILERID:4242" }, manager.GetParsedContent.Misc);
            // The resolved seller is also written to the cache under its unique id.
            Assert.Equal(4242, cache["12345"].MarketPlaceAvalonSellerID);
        }

        [Fact]
        public void RakutenPageSoldByTheShopItselfRecordsOne()
        {
            // A total-price row for the shop and no seller link.
            var page = "<tr><td><b><nobr>Buy.com Total Price: </nobr></b></td><td align=\"right\"><b style=\"font-size:12px; color:#cc0000\">$19.99</b></td></tr>";
            var manager = new ParseManager();

            manager.ParseRakutenBuyBoxOwner(page, out var error, Cache());

            Assert.Equal("", error);
            // The shop selling the item itself is recorded as 1.
            Assert.Equal(new[] { "AMAZONBUYBOXRETAILERID:1" }, manager.GetParsedContent.Misc);
        }

        [Fact]
        public void GermanProductPageOwnerIsResolvedFromTheBracketedId()
        {
            // The link text is only a name; the numeric id comes from the brackets after the name
            // in the tab block, [98765].
            var page = "<div id=\"product_merchant\"><b>Anbieter des Artikels: <a href=\"javascript:void(0);\" id=\"openMerchantInner\" onclick=\"scrollTo('tabnavitem');\">Elektro Markt</a></b></div>" +
                       "<div id=\"tabnavitem\">Elektro Markt[98765]</div>";
            var manager = new ParseManager();

            manager.ParseNonBuyDEProductPageOwner(page, out var error, Cache());

            Assert.Equal("", error);
            // 98765 matches the Buy row with country Germany, which gives 5151.
            Assert.Equal(new[] { "AMAZONBUYBOXRETAILERID:5151" }, manager.GetParsedContent.Misc);
        }

        [Fact]
        public void GermanProductPageOwnerWithTheKnownShopIdGetsItsFixedSeller()
        {
            // The same layout with bracketed id 42616, which has no row in the data file.
            var page = "<div id=\"product_merchant\"><b>Anbieter des Artikels: <a href=\"javascript:void(0);\" id=\"openMerchantInner\" onclick=\"scrollTo('tabnavitem');\">Buy Shop</a></b></div>" +
                       "<div id=\"tabnavitem\">Buy Shop[42616]</div>";
            var manager = new ParseManager();

            manager.ParseNonBuyDEProductPageOwner(page, out var error, Cache());

            Assert.Equal("", error);
            // 42616 maps to 679660 without any data-file row, the fixed seller of the test name.
            Assert.Equal(new[] { "AMAZONBUYBOXRETAILERID:679660" }, manager.GetParsedContent.Misc);
        }

        // ---- seller ids ----

        [Fact]
        public void AmazonSellerIsResolvedThroughTheServiceAndCached()
        {
            var cache = Cache();

            // The cache is empty, so the id comes from the data-file row with country US.
            var id = new ParseManager().IdentifyAmazonMarketplaceSellerID("A3SHOPTHREE", "Shop Three", cache, PSWS.CountryTypes.US);

            Assert.Equal(3003, id);
            // The resolved seller is cached under its unique id for later lookups.
            Assert.Equal(3003, cache["A3SHOPTHREE"].MarketPlaceAvalonSellerID);
        }

        [Fact]
        public void CachedSellerIsAnsweredFromTheCache()
        {
            // A5CACHED has SellerID 1 in the data file but 555 in the cache, so the answer 555
            // shows the cache is consulted first.
            var id = new ParseManager().IdentifyAmazonMarketplaceSellerID("A5CACHED", "Cached Shop", Cache("A5CACHED", 555), PSWS.CountryTypes.US);

            Assert.Equal(555, id);
        }

        /// <summary>
        /// Neither an unknown unique id nor a known one given with an empty name resolves.
        /// </summary>
        [Theory]
        [InlineData("AUNKNOWN1", "Nobody")]
        [InlineData("A3SHOPTHREE", "")]
        public void UnknownOrUnnamedSellerGivesZeroAndIsNotCached(string uniqueId, string name)
        {
            var cache = Cache();

            var id = new ParseManager().IdentifyAmazonMarketplaceSellerID(uniqueId, name, cache, PSWS.CountryTypes.US);

            Assert.Equal(0, id);
            // A failed lookup leaves the cache empty rather than storing 0.
            Assert.Empty(cache);
        }

        [Fact]
        public void EbaySellerIsResolvedAndCachedUnderItsOwnKey()
        {
            var cache = Cache();

            // The static lookup resolves through the row with marketplace eBay to 6060.
            var id = ParseManager.IdentifyeBayMarketplaceSellerID("bay_seller", "Bay Seller", cache, PSWS.CountryTypes.US);

            Assert.Equal(6060, id);
            // The cache key is the unique id with EMS appended, so it differs from the key a
            // marketplace seller with the same unique id would get.
            Assert.Equal(6060, cache["bay_sellerEMS"].MarketPlaceAvalonSellerID);
        }

        [Fact]
        public void MarketplaceSellerListWarmsTheCacheWithoutTheMarketplaceItself()
        {
            // Two olpOffer blocks: the first links the marketplace's own seller id, the second
            // A9SELLER. They match seller 2's patterns for offer block, seller= id and bold name.
            var page = "<div class=\"olpOffer\"><a href=\"/shops?seller=ATVPDKIKX0DER\"><b>Amazon.com</b></a></div>" +
                       "<div class=\"olpOffer\"><a href=\"/shops?seller=A9SELLER\"><b>Shop Nine</b></a></div>";
            var cache = Cache();

            new ParseManager().ParseMarketPlaceRetailers(page, out var error, cache, 19, 2);

            Assert.Equal("", error);
            // Only A9SELLER is cached; the marketplace's own seller id is left out.
            Assert.Equal(new[] { "A9SELLER" }, cache.Keys);
            // A9SELLER resolves through the UnitedStates row to 909.
            Assert.Equal(909, cache["A9SELLER"].MarketPlaceAvalonSellerID);
        }

        // ---- local stock ----

        private static ShopLocalParsedData ParseShopLocal(string page, int sellerId, int alternativeStoreId = 0)
        {
            // Each call starts from an empty ShopLocalParsedData and fails the test on any error
            // text.
            var details = new SellerLocalStockDetails { SellerID = sellerId, UseAlternativeStoreID = alternativeStoreId };
            var result = new ParseManager().ParseShopLocal(page, details, new ShopLocalParsedData(), out var error);
            Assert.Equal("", error);
            return result;
        }

        [Fact]
        public void ShopLocalRepeatedStoreOverwritesItsEarlierEntryAndKeepsItsRank()
        {
            // Three blocks between the START and END STORE STOCK DATA markers; store 0042 appears
            // first and third.
            var page = "START STORE STOCK DATA<storeId>0042</storeId><stock>3 in stock</stock>END STORE STOCK DATA" +
                       "START STORE STOCK DATA<storeId>0077</storeId><stock>1 in stock</stock>END STORE STOCK DATA" +
                       "START STORE STOCK DATA<storeId>0042</storeId><stock>sold out</stock>END STORE STOCK DATA";

            var result = ParseShopLocal(page, 4196349);

            // The third block replaces the first one's stock, but 0042 keeps rank 1 and 0077 keeps
            // rank 2. The leading zeros stay in the id.
            Assert.Equal(new[] { ("0042", "sold out", 1), ("0077", "1 in stock", 2) },
                result.LocalProductInfo.Select(s => (s.StoreID, s.StoreStockDescription, s.StoreRank)));
        }

        [Fact]
        public void ShopLocalDefaultFollowsTheSellerRules()
        {
            // Seller 5001's patterns: each li.store is a group, data-store gives the id and em
            // gives the stock text.
            var page = "<ul><li class=\"store\" data-store=\"101\"><em>In stock</em></li><li class=\"store\" data-store=\"102\"><em>Out of stock</em></li></ul>";

            var result = ParseShopLocal(page, 5001);

            Assert.False(result.IsProductDiscontinued);
            // Ranks follow page order from 1. The Discontinued pattern does not match, so the flag
            // stays false.
            Assert.Equal(new[] { ("101", "In stock", 1), ("102", "Out of stock", 2) },
                result.LocalProductInfo.Select(s => (s.StoreID, s.StoreStockDescription, s.StoreRank)));
        }

        [Fact]
        public void ShopLocalDefaultBuildsTheStoreIdFromAddressAndPostalCode()
        {
            // Seller 5002, with alternative store id 1, reads address and zip instead of a store
            // id.
            var result = ParseShopLocal("<li class=\"store\"><address>12 Main St</address><zip>10001</zip><em>2 left</em></li>", 5002, 1);

            var store = Assert.Single(result.LocalProductInfo);
            // The id is the address uppercased with spaces removed, an underscore, then the zip:
            // 12 Main St and 10001 give 12MAINST_10001.
            Assert.Equal(("12MAINST_10001", "12 Main St", "10001", "2 left"), (store.StoreID, store.StoreAddress1, store.StoreZip, store.StoreStockDescription));
        }

        [Fact]
        public void ShopLocalDefaultWithoutStoresMarksADiscontinuedProduct()
        {
            // No li.store group, but the Discontinued pattern matches.
            var result = ParseShopLocal("<p>This product is no longer available.</p>", 5001);

            Assert.True(result.IsProductDiscontinued);
            Assert.Empty(result.LocalProductInfo);
        }

        [Fact]
        public void ShopLocalReadsEveryStoreRowThroughItsInformationPage()
        {
            // Two table rows, each with a store name, a Store Info link and a stock span; seller
            // 30627 has no SellerPatterns rows.
            var page = "<table><tr ><td width=\"25%\">North</td><td><a class=\"pop-up button small gray\" href=\"http://www.northerntool.com/stores/north.htm\" target=\"_storeinfo\">Store Info</a><span class=\"in-stock-small\">In Stock</span></td></tr>" +
                       "<tr ><td width=\"25%\">South</td><td><a class=\"pop-up button small gray\" href=\"http://www.northerntool.com/stores/south.htm\" target=\"_storeinfo\">Store Info</a><span class=\"in-stock-small\">Limited Stock</span></td></tr></table>";
            // Each Store Info page returns its own address: a street line, then city, state and
            // zip.
            using (var shop = new LoopbackProxy((url, body) => url.AbsolutePath.EndsWith("north.htm")
                       ? "<address><b>Address:</b><br>12 Main St<br>Springfield, IL 62701</address>"
                       : "<address><b>Address:</b><br>9 Oak Ave<br>Peoria, IL 61602</address>"))
            {
                Assert.True(shop.Serves("http://www.northerntool.com/stores/north.htm"));

                // The expected ids can only come from the info pages, so each row's page is
                // fetched through the proxy.
                var result = ParseShopLocal(page, 30627);

                // Street uppercased without spaces, an underscore, then the zip from the info
                // page: 12 Main St and 62701 give 12MAINST_62701.
                Assert.Equal(new[] { ("12MAINST_62701", "In Stock"), ("9OAKAVE_61602", "Limited Stock") },
                    result.LocalProductInfo.Select(s => (s.StoreID, s.StoreStockDescription)));
            }
        }

        [Fact]
        public void ShopLocalFindsStoresNamedWithParenthesesAndKeepsEachName()
        {
            // Names and ids come from the vcard list items, and stock from the table rows whose
            // store cell has the same name; Downtown (Main St.) contains parentheses.
            var page = "<ul><li class=\"vcard\" data-store='11' data-host='1'><span class=\"org\"><span class=\"x\"></span>Downtown (Main St.)</span> <a class=\"jsDirections right\" data-store='11'>Get Directions</a></li>" +
                       "<li class=\"vcard\" data-store='12' data-host='1'><span class=\"org\"><span class=\"x\"></span>Mall</span> <a class=\"jsDirections right\" data-store='12'>Get Directions</a></li></ul>" +
                       "<table><tr><td nowrap=\"nowrap\" axis=\"string\" headers=\"store\">Downtown (Main St.)</td><td><em>In stock</em></td></tr>" +
                       "<tr class=\"even\"><td nowrap=\"nowrap\" axis=\"string\" headers=\"store\">Mall</td><td><em>Limited stock</em></td></tr></table>";

            var result = ParseShopLocal(page, 2124594);

            // Each table row is joined to its list item by name, parentheses included, so 11 gets
            // In stock and 12 gets Limited stock.
            Assert.Equal(new[] { ("11", "Downtown (Main St.)", "In stock"), ("12", "Mall", "Limited stock") },
                result.LocalProductInfo.Select(s => (s.StoreID, s.StoreName, s.StoreStockDescription)));
        }

        [Fact]
        public void ShopLocalMatchesAStoreAtAFractionalLocatorDistance()
        {
            // One store block between the BEGIN and END Store markers, holding a street address
            // and stock text.
            var page = "~~~BEGIN Store~~~<span class=\"address\">100 Main St, Springfield</span><em>In stock</em>~~~END Store~~~";
            // The map host answers with a latitude and longitude. Every other host answers with a
            // store list whose only entry is 2.5 away, with KEY 1234.
            using (var shop = new LoopbackProxy((url, body) => url.Host == "maps.google.com"
                       ? "<location><lat>39.78</lat><lng>-89.65</lng></location>"
                       : "[{\"DIST\":2.5,\"ADDR\":\"100 Main St\",\"KEY\":\"1234\",\"showProductLocations\":true}]"))
            {
                Assert.True(shop.Serves("http://www.lowes.com/IntegrationServices/resources/storeLocator/json/v2_0/stores"));

                var result = ParseShopLocal(page, 862411);

                // The store at the fractional distance 2.5 with the matching address is taken, and
                // its KEY 1234 becomes the store id.
                Assert.Equal(new[] { ("1234", "In stock") }, result.LocalProductInfo.Select(s => (s.StoreID, s.StoreStockDescription)));
            }
        }

        [Fact]
        public void ShopLocalSkipsAQuantityBlockWithoutAStoreNumber()
        {
            // The first quantityInStore block has no storeInfoBox; the second carries data 0042.
            var page = "<div class=\"quantityInStore\"><em>Call the store</em></div>" +
                       "<div class=\"quantityInStore\"><span class=\"storeInfoBox\" data=\"0042\"></span><em>2 left</em></div>";

            var result = ParseShopLocal(page, 3019418);

            // Only the second block is kept, and 0042 is recorded as 42, unlike the repeated-store
            // test, where the leading zeros remain.
            Assert.Equal(new[] { ("42", "2 left") }, result.LocalProductInfo.Select(s => (s.StoreID, s.StoreStockDescription)));
        }

        [Fact]
        public void ShopLocalGivesEachRegionStoreItsOwnStatus()
        {
            // A region select whose first option is empty and whose second is 13, plus the sku
            // SKU1 between productsku tags.
            var page = "<option value=\"\">Region</option><option value=\"13\">Metropolitana</option></select><productsku>SKU1<productsku>";
            // Every request gets the same page of two store columns, each with a name and a
            // status.
            using (var shop = new LoopbackProxy((url, body) =>
                       "<div class=\"columna1\"><span class=\"destacado\">Store North</span></div><div class=\"columna4\"><em>Disponible</em></div>" +
                       "<div class=\"columna1\"><span class=\"destacado\">Store South</span></div><div class=\"columna4\"><em>Agotado</em></div>"))
            {
                Assert.True(shop.Serves("http://www.falabella.com/falabella-cl/browse/includes/defaultShippingMethod.jsp"));

                var result = ParseShopLocal(page, 3924475);

                // Ids are the store names uppercased without spaces, and each store keeps its own
                // status: Store North is Disponible, Store South is Agotado.
                Assert.Equal(new[] { ("STORENORTH", "Disponible"), ("STORESOUTH", "Agotado") },
                    result.LocalProductInfo.Select(s => (s.StoreID, s.StoreStockDescription)));
            }
        }

        [Fact]
        public void ShopLocalFindsTheAddressOfAStoreNamedWithParentheses()
        {
            // A list entry named with parentheses, with a status, and a script array holding the
            // same name with address, postal code and city.
            var page = "<ul><li><span>Paris (Rivoli)</span><span class=\"pdispo\"><span class=\"rond-vert\"></span>En stock</span></li></ul>" +
                       "<script>var stores = [{\"Libelle\":\"Paris (Rivoli)\",\"Adresse\":\"10 RUE DE RIVOLI\",\"CodePostal\":\"75004\",\"Ville\":\"PARIS\"}];</script>";

            var result = ParseShopLocal(page, 4119971);

            var store = Assert.Single(result.LocalProductInfo);
            // The address in title case without spaces, then the postal code with no separator: 10
            // RUE DE RIVOLI and 75004 give 10RueDeRivoli75004. The city stays uppercase.
            Assert.Equal(("10RueDeRivoli75004", "PARIS", "En stock"), (store.StoreID, store.StoreCity, store.StoreStockDescription));
        }

        [Fact]
        public void ShopOneLocalStockReadsStoreAndAvailability()
        {
            // Seller 5003's StoreID pattern reads 314 from "store #314", and StoreAvailability
            // reads the avail paragraph.
            var location = new ParseManager().ParseShopOneLocalStock("<h2>Our store #314</h2><p class=\"avail\">Available today</p>", new SellerLocalStockDetails { SellerID = 5003 }, out var error);

            Assert.Equal("", error);
            Assert.Equal(("314", "Available today"), (location.StoreID, location.StoreStockDescription));
        }

        [Fact]
        public void ShopOneLocalStockBuildsTheStoreIdFromQualityAndMedia()
        {
            // With no "store #" match, the id is built from the quality and media patterns
            // instead.
            var location = new ParseManager().ParseShopOneLocalStock("<q>Used Good</q><m>DVD</m><p class=\"avail\">In store</p>", new SellerLocalStockDetails { SellerID = 5003 }, out _);

            // Used Good and DVD become USEDGOOD_DVD: each is uppercased without spaces, and the
            // two are joined by an underscore.
            Assert.Equal(("USEDGOOD_DVD", "In store"), (location.StoreID, location.StoreStockDescription));
        }
    }
}
