/*
 * Checks the key under which marketplace parsers in ParseManager record an offer. Each test builds
 * a page fragment, seeds a ConcurrentDictionary seller cache keyed by the id found on the page,
 * parses, and compares the entries in MiscData and ShippingCosts. When the page id is in the
 * cache, the expected key is the cached MarketPlaceAvalonSellerID. When the cache is null or has
 * no entry, the expected key is built from the page itself.
 */
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Threading;
using WeldeMex.WelleRix;
using WeldeMex.WelleRix.Types;
using Xunit;

namespace WelleRix.Tests
{
    /// <summary>
    /// Offers are keyed by the seller id the parser resolved, and a seller listed twice is
    /// recorded once. Sellers are put into the cache handed in, so no lookup service is asked.
    /// </summary>
    public class MarketplaceSellerIdTests
    {
        public MarketplaceSellerIdTests()
        {
            // Keeps number formatting on a dot, so expected prices such as 34.99 hold whatever the
            // machine culture is.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        }

        /// <summary>
        /// In the first row the seller link carries sellerID=12345, which is cached as 8801, so the
        /// offer is keyed 8801. In the second row the seller has no link, and the expected key is
        /// 1.
        /// </summary>
        [Theory]
        [InlineData("<b>Seller: </b><a href=\"/listing/sellersummary.asp?sellerID=12345&amp;s=1\" class=\"blueText\">Gizmo Store</a>", "8801")]
        [InlineData("<b>Seller: </b>Buy.com&nbsp;", "1")]
        public void BuyListingIsKeyedByItsSellerId(string seller, string key)
        {
            // The offer sits between the ~morebuyingchoices~ markers. Price 34.99 goes into
            // MiscData and shipping 4.99 into ShippingCosts, both under the same key.
            var page = "<html>~morebuyingchoices~<table cellspacing=\"4\" cellpadding=\"0\" border=\"0\" width=\"95%\"><tr><td>" + seller
                       + "<br /><b>Availability: </b>In Stock; Ships from CA, United States.<br /></td><td><table><tr><td valign=\"top\" align=\"left\"><b>Price:</b></td><td valign=\"top\" align=\"right\"><b>$34.99</b></td><tr>"
                       + "<tr><td valign=\"top\" align=\"left\"><b>Shipping:</b></td><td valign=\"top\" align=\"right\"><b>$4.99</b></td></tr></table><div></div></td></tr></table></td></tr>~endmorebuyingchoices~</html>";
            var cache = new ConcurrentDictionary<string, MarketPlaceSeller>();
            cache["12345"] = new MarketPlaceSeller { MarketPlaceAvalonSellerID = 8801 };
            var manager = new ParseManager();

            manager.ParsePixmaniaUKMarketplaceRetailers(page, out var error, cache, 1);

            var content = manager.GetParsedContent._ParsedContentData;
            Assert.Equal(string.Empty, error);
            Assert.Equal(new[] { "AMPRICE:" + key + "^34.99", "AMSTOCK:" + key + "^In Stock", "AMPSELLERID:" + key }, content.MiscData);
            Assert.Equal(new[] { key + "^4.99" }, content.ShippingCosts);
        }

        [Fact]
        public void BuyDeOfferIsKeyedByTheLookedUpSellerId()
        {
            // The seller's id appears only in the hidden input, in brackets after the name (4711).
            // The cache maps it to 8802, which keys every entry.
            var page = "<div id=\"product_merchant\"><b>Anbieter des Artikels: <a href=\"javascript:void(0);\" id=\"openMerchantInner\" onclick=\"scrollTo('tabnavitem');\">Technik Shop</a></b></div>"
                       + "<p class=\"product_price\" itemprop=\"price\">49,99 &euro;</p>"
                       + "<p class=\"product_delivery\"><link itemprop=\"availability\" href=\"http://schema.org/InStock\" /><b class=\"green\">Sofort lieferbar</b></b><span></span></p>"
                       + "<input type=\"hidden\" value=\"Technik Shop[4711]\" />";
            var cache = new ConcurrentDictionary<string, MarketPlaceSeller>();
            cache["4711"] = new MarketPlaceSeller { MarketPlaceAvalonSellerID = 8802 };
            var manager = new ParseManager();

            manager.ParseBuyDEMarketplaceRetailers(page, out var error, cache, 1);

            Assert.Equal(string.Empty, error);
            Assert.Equal(new[] { "AMPRICE:8802^54.99", "AMSTOCK:8802^Sofort lieferbar", "AMPSELLERID:8802" }, manager.GetParsedContent._ParsedContentData.MiscData);
        }

        /// <summary>
        /// The parentheses in the seller name must not stop the bracketed id 4711 from being found
        /// and looked up.
        /// </summary>
        [Fact]
        public void BuyDeSellerNamedWithParenthesesIsLookedUpByItsSku()
        {
            var page = "<div id=\"product_merchant\"><b>Anbieter des Artikels: <a href=\"javascript:void(0);\" id=\"openMerchantInner\" onclick=\"scrollTo('tabnavitem');\">Technik Shop (Berlin)</a></b></div>"
                       + "<p class=\"product_price\" itemprop=\"price\">49,99 &euro;</p><input type=\"hidden\" value=\"Technik Shop (Berlin)[4711]\" />";
            var cache = new ConcurrentDictionary<string, MarketPlaceSeller>();
            cache["4711"] = new MarketPlaceSeller { MarketPlaceAvalonSellerID = 8802 };
            var manager = new ParseManager();

            manager.ParseBuyDEMarketplaceRetailers(page, out var error, cache, 1);

            Assert.Equal(string.Empty, error);
            Assert.Contains("AMPSELLERID:8802", manager.GetParsedContent._ParsedContentData.MiscData);
        }

        [Theory]
        [InlineData("Loja Boa", "123456|Loja Boa")]
        [InlineData("APC", "4833752")]
        public void MercadoLivreSellerListedTwiceIsRecordedOnce(string name, string key)
        {
            // Each block has one seller. Parsing the block twice in a row must still produce a
            // single set of entries. The price text 1299.90 keeps its trailing zero.
            var block = "<h2 class=\"ui-pdp-seller__header__title\">" + name + "</h2><script>{\"sellerId\":123456,\"item_condition\":\"new\",\"offers\": {\"price\":1299.90,\"availability\":\"http://schema.org/InStock\"}}</script>";
            var manager = new ParseManager();

            // No cache is passed, so the key comes from the page: sellerId|name for "Loja Boa",
            // and a different fixed key for "APC".
            manager.ParseMercadoLivreBrMarketplaceRetailers(block + block, out var error, null, 1, 2);

            Assert.Equal(string.Empty, error);
            Assert.Equal(new[] { "AMPRICE:" + key + "^1299.90", "AMSTOCK:" + key + "^InStock", "PRODUCTCONDITION:" + key + "^new", "AMPSELLERID:" + key },
                manager.GetParsedContent._ParsedContentData.MiscData);
        }
    }
}
