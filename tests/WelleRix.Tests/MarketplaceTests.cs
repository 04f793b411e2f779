using System;
using System.Collections.Concurrent;
using System.Configuration;
using System.Data;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using WeldeMex.WelleRix;
using WeldeMex.WelleRix.MarketPlaceCrawlers;
using WeldeMex.WelleRix.MarketPlaceCrawlers.AU;
using WeldeMex.WelleRix.MarketPlaceCrawlers.CA;
using WeldeMex.WelleRix.MarketPlaceCrawlers.IT;
using WeldeMex.WelleRix.MarketPlaceCrawlers.US;
using WeldeMex.WelleRix.Lib;
using WeldeMex.WelleRix.Types;
using Xunit;

namespace WelleRix.Tests
{
    /// <summary>
    /// Writes the stand-in data file (appSettings "standInDataFile") that the PLWS and seller
    /// stand-ins read: the retailers, sellers and catalogue product these tests use.
    /// </summary>
    public class StandInDataFixture
    {
        /// <summary>
        /// These ids are written into the data file and also used by the tests. The three products
        /// share part number X100 but differ in description, manufacturer id and attributes, so the
        /// match tests can choose which one a listing is checked against.
        /// </summary>
        public const int SearsId = 9901, EbayId = 101096, ProductId = 555, StrictProductId = 556, FinishProductId = 557;

        public StandInDataFixture()
        {
            // Every column is added by name only, so each is a string column. Ints and the
            // "true"/"false" flags are stored as text.
            var ds = new DataSet("StandInData");
            AddTable(ds, "Retailers", new[] { "RetailerID", "RetailerName", "IsAmazon", "IsMarketplace" },
                new object[] { SearsId, "Sears", "false", "true" }, new object[] { EbayId, "eBay", "false", "true" });
            // Seller 7001 has UniqueID goodshop. With an empty cache, listings by goodshop are
            // expected under 7001.
            AddTable(ds, "Sellers", new[] { "SellerID", "Marketplace", "UniqueID", "SellerName", "Country" },
                new object[] { 7001, "eBay", "goodshop", "goodshop", "US" });
            AddTable(ds, "Products", new[] { "ProductID", "ShortDescription", "ManufacturerPartNumber", "ManufacturerID", "ManufacturerName", "Barcode", "Brand", "AverageSellerBasePrice" },
                new object[] { ProductId, "Acme Drill X100", "X100", 42, "Acme", "", "Acme", "0" },
                new object[] { StrictProductId, "Acme Drill X100 (Tool Only)", "X100", 1632, "Acme", "", "Acme", "0" },
                new object[] { FinishProductId, "Acme Drill X100", "X100", 40301, "Acme", "", "Acme", "0" });
            AddTable(ds, "ProductCategories", new[] { "ProductID", "CategoryName" }, new object[] { ProductId, "Power Tools" },
                new object[] { StrictProductId, "Power Tools" }, new object[] { FinishProductId, "Power Tools" });
            // Only FinishProductId has an attribute, and that attribute is Colour, not Finish.
            AddTable(ds, "ProductAttributes", new[] { "ProductID", "ProductAttributeTypeName", "ProductAttributeName" }, new object[] { FinishProductId, "Colour", "Red" });
            // The path comes from appSettings. As a collection fixture, this runs once before the
            // first test of the StandInData collection.
            ds.WriteXml(ConfigurationManager.AppSettings["standInDataFile"]);
        }

        /// <summary>
        /// Each row's values must line up with the columns by position.
        /// </summary>
        private static void AddTable(DataSet ds, string name, string[] columns, params object[][] rows)
        {
            var table = ds.Tables.Add(name);
            foreach (var column in columns)
            {
                table.Columns.Add(column);
            }
            foreach (var row in rows)
            {
                table.Rows.Add(row);
            }
        }
    }

    /// <summary>
    /// Every class marked with the StandInData collection shares one StandInDataFixture, so the
    /// data file exists before any of their tests run.
    /// </summary>
    [CollectionDefinition("StandInData")]
    public class MarketplaceDataCollection : ICollectionFixture<StandInDataFixture>
    {
    }

    [Collection("StandInData")]
    public class MarketplaceTests
    {
        /// <summary>
        /// Two offers. S1 has a price of 19.99 and shipping of 4.99. S2 has a price and shipping of
        /// 0 with a basket price of $25.00. The expected output gives S1 an AMPRICE and a shipping
        /// entry. S2 gets only a BASKETPRICE of 25.00, and its zero shipping is not recorded.
        /// </summary>
        public const string SearsPage =
            "<script>var offers = {\"ps-mp1\": {\"sellerId\": \"S1\", \"sellerName\": \"Acme\", \"stock\": \"In Stock\", \"basketPrice\": \"$0\", \"price\": \"19.99\", \"shippingCost\": \"4.99\", \"condition\": \"New\"},\n"
            + "\"ps-mp2\": {\"sellerId\": \"S2\", \"sellerName\": \"Bob\", \"stock\": \"Ships in 2 days\", \"basketPrice\": \"$25.00\", \"price\": \"0\", \"shippingCost\": \"0\", \"condition\": \"Used\"}};</script>";

        public MarketplaceTests()
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        }

        [Fact]
        public void SearsOffersAreKeyedByMarketplaceSeller()
        {
            var manager = new ParseManager();

            // A null cache means the key is sellerId|sellerName taken from the page, as in
            // "S1|Acme".
            manager.ParseSearsMarketplaceRetailers(SearsPage, out var error, null, StandInDataFixture.ProductId, StandInDataFixture.SearsId);

            var content = manager.GetParsedContent._ParsedContentData;
            Assert.Equal(string.Empty, error);
            Assert.Equal(new[]
            {
                "AMPRICE:S1|Acme^19.99", "AMSTOCK:S1|Acme^In Stock", "PRODUCTCONDITION:S1|Acme^New", "AMPSELLERID:S1|Acme",
                "BASKETPRICE:S2|Bob^25.00", "AMSTOCK:S2|Bob^Ships in 2 days", "PRODUCTCONDITION:S2|Bob^Used", "AMPSELLERID:S2|Bob"
            }, content.MiscData);
            Assert.Equal(new[] { "S1|Acme^4.99" }, content.ShippingCosts);
        }

        [Fact]
        public void BestBuyCrawlerRecordsEachSellerOnceThroughTheInterface()
        {
            // Each block sits between the START and END marker comments. The id GH77 comes from
            // the seller link, and the stock comes from the text after "Shipping</b>:" with
            // surrounding spaces trimmed. The page holds the block twice, yet one set of entries
            // is expected, with condition New and no AMPSELLERID.
            var block = "<!-- SELVERIA START MP Seller <a data-bbypopup-name=\"marketplaceInfo\">Gadget Hub</a>"
                        + "<span>Sold & Shipped by:</span> <a href=\"/site/seller?sellerId=GH77\">x</a>"
                        + "<div class=\"mini-block-price\">$59.00</div><div class=\"ship-time-message\"> <b>Shipping</b>: Get it by Friday </div> SELVERIA END MP Seller -->";
            // Called through IMarketplaceCrawler, so this checks the interface method the crawler
            // exposes.
            IMarketplaceCrawler crawler = new BestBuyMpc(StandInDataFixture.SearsId);
            var content = new ParsedContent();

            crawler.ProcessMPSellers(block + block, StandInDataFixture.ProductId, ref content, new ConcurrentDictionary<string, MarketPlaceSeller>(), out var errStack);

            Assert.Equal(string.Empty, errStack);
            Assert.Equal(new[] { "AMPRICE:GH77|Gadget Hub^59.00", "AMSTOCK:GH77|Gadget Hub^Get it by Friday", "PRODUCTCONDITION:GH77|Gadget Hub^New" }, content._ParsedContentData.MiscData);
        }

        [Fact]
        public void BestBuyCrawlerSkipsASellerWithoutAPriceAndRecordsTheNext()
        {
            // "See price in cart" gives no number. The first seller is expected to be skipped
            // without stopping the loop, so the second seller still gets its AMPRICE.
            var page = "<!-- SELVERIA START MP Seller <a data-bbypopup-name=\"marketplaceInfo\">Quiet Deals</a><span>Sold & Shipped by:</span> <a href=\"/site/seller?sellerId=QD11\">x</a>"
                       + "<div class=\"mini-block-price\">See price in cart</div> SELVERIA END MP Seller -->"
                       + "<!-- SELVERIA START MP Seller <a data-bbypopup-name=\"marketplaceInfo\">Gadget Hub</a><span>Sold & Shipped by:</span> <a href=\"/site/seller?sellerId=GH77\">x</a>"
                       + "<div class=\"mini-block-price\">$59.00</div> SELVERIA END MP Seller -->";
            var content = new ParsedContent();

            new BestBuyMpc(StandInDataFixture.SearsId).ProcessMPSellers(page, StandInDataFixture.ProductId, ref content, new ConcurrentDictionary<string, MarketPlaceSeller>(), out var errStack);

            Assert.Equal(new[] { "AMPRICE:GH77|Gadget Hub^59.00" }, content.Misc.Cast<string>().Where(entry => entry.StartsWith("AMPRICE:")));
        }

        [Fact]
        public void NeweggCrawlerRecordsOnlyNewOffers()
        {
            // Builds one offer block. The price is split into dollars in strong and cents in sup,
            // and the two are expected joined as 24.50.
            string Offer(string condition, string sellerId, string seller) => "START MPSELLER <td class=\"td-condition\"> <strong>" + condition + "</strong></td><span class=\"seller-name\">" + seller + "</span>"
                + "<input type=\"text\" name=\"sellerId\" id=\"sellerId\" value=\"" + sellerId + "\"><li class=\"price-current-label\">Now $<strong>24</strong><sup>.50</sup></li> SELVERIA END";
            var content = new ParsedContent();

            // The used offer comes first. Only the offer whose condition is exactly New should
            // produce an AMPRICE.
            new NeweggMpc(StandInDataFixture.SearsId).ProcessMPSellers(Offer("Used - Like New", "U1", "Second Hand Co") + Offer("New", "N1", "Acme"), StandInDataFixture.ProductId, ref content, new ConcurrentDictionary<string, MarketPlaceSeller>(), out var errStack);

            Assert.Equal(new[] { "AMPRICE:N1|Acme^24.50" }, content.Misc.Cast<string>().Where(entry => entry.StartsWith("AMPRICE:")));
        }

        /// <summary>
        /// In the first row the price keeps its thousands comma, giving 1,299.99. In the second row
        /// "Call for price" is skipped and the next listing is recorded. The key repeats the seller
        /// name taken after "from".
        /// </summary>
        [Theory]
        [InlineData("<div class=\"sh-dlr__list-result\"><span class=\"O8U6h\">$1,299.99</span> from Tool Barn</a></div></div><!--n-->", "AMPRICE:Tool Barn|Tool Barn^1,299.99")]
        [InlineData("<div class=\"sh-dlr__list-result\"><span class=\"O8U6h\">Call for price</span> from Gadget Co</a></div></div><!--n--><div class=\"sh-dlr__list-result\"><span class=\"O8U6h\">$24.50</span> from Tool Barn</a></div></div><!--n-->", "AMPRICE:Tool Barn|Tool Barn^24.50")]
        public void GoogleShoppingCaRecordsEachSellersListedPrice(string page, string expected)
        {
            var content = new ParsedContent();

            new GoogleShoppingCaMpc(StandInDataFixture.SearsId).ProcessMpSellers(page, StandInDataFixture.ProductId, ref content, new ConcurrentDictionary<string, MarketPlaceSeller>(), out var errStack);

            Assert.Equal(new[] { expected }, content._ParsedContentData.MiscData.Where(entry => entry.StartsWith("AMPRICE:")));
        }

        /// <summary>
        /// Two page forms, a seller block and a buy box. Both use a dot for thousands and a comma
        /// for decimals, and 1.234,56 is expected to be recorded as 1234.56.
        /// </summary>
        [Theory]
        [InlineData("SELVERIA START MARKETPLACE SELLER <h3 class=\"a-spacing-none olpSellerName\"><img alt=\"Amazon.it\"></h3><span class=\"a-size-large a-color-price olpOfferPrice a-text-bold\"> EUR 1.234,56 </span> SELVERIA END MARKETPLACE SELLER")]
        [InlineData("<div id=\"merchant-info\" class=\"a-section\"> Venduto e spedito da Amazon.</div><span id=\"price_inside_buybox\" class=\"a-size-medium a-color-price\">1.234,56</span>")]
        public void AmazonItPriceWithAThousandsSeparatorIsRecordedWhole(string page)
        {
            var content = new ParsedContent();

            new AmazonITMpc(StandInDataFixture.SearsId).ProcessMPSellers(page, StandInDataFixture.ProductId, ref content, new ConcurrentDictionary<string, MarketPlaceSeller>(), out var errStack);

            Assert.Equal(new[] { "AMPRICE:1174536^1234.56" }, content._ParsedContentData.MiscData.Where(entry => entry.StartsWith("AMPRICE:")));
        }
    }

    /// <summary>Serves the given pages by path over HTTP on a free 127.0.0.1 port until disposed.</summary>
    public sealed class LoopbackPages : IDisposable
    {
        /// <summary>
        /// Port 0 lets the operating system pick a free loopback port. The real port is read back
        /// after Start.
        /// </summary>
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);

        public LoopbackPages(IDictionary<string, string> pages)
        {
            // Start must run before LocalEndpoint is read, or the port would still be 0.
            _listener.Start();
            Root = $"http://127.0.0.1:{((IPEndPoint)_listener.LocalEndpoint).Port}";
            // A background thread answers one request per connection. It does not keep the test
            // process alive, and it ends when Dispose stops the listener.
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        using (var client = _listener.AcceptTcpClient())
                        using (var stream = client.GetStream())
                        {
                            var request = new StringBuilder();
                            var buffer = new byte[4096];
                            // Reads until the blank line that ends the request headers, or until
                            // the client closes the stream (Read returns 0). Any request body is
                            // ignored.
                            while (!request.ToString().Contains("\r\n\r\n"))
                            {
                                var read = stream.Read(buffer, 0, buffer.Length);
                                if (read == 0)
                                {
                                    break;
                                }
                                request.Append(Encoding.ASCII.GetString(buffer, 0, read));
                            }
                            // The path is the second space-separated token of the request line, so
                            // "GET /itm/1 HTTP/1.1" gives "/itm/1". A query string stays part of
                            // the token, so keys must match it exactly.
                            var path = request.ToString().Split(' ').ElementAtOrDefault(1) ?? "/";
                            var found = pages.TryGetValue(path, out var page);
                            // An unknown path gets a 404 with an empty body.
                            var body = Encoding.UTF8.GetBytes(page ?? string.Empty);
                            // Content-Length is the UTF-8 byte count, not the character count.
                            // "Connection: close" tells the client not to reuse the socket, which
                            // the using block closes after the write.
                            var head = Encoding.ASCII.GetBytes($"HTTP/1.1 {(found ? "200 OK" : "404 Not Found")}\r\nContent-Type: text/html; charset=utf-8\r\nContent-Length: {body.Length}\r\nConnection: close\r\n\r\n");
                            stream.Write(head, 0, head.Length);
                            stream.Write(body, 0, body.Length);
                        }
                    }
                }
                catch (Exception)
                {
                    // The listener was stopped.
                }
            }) { IsBackground = true }.Start();
        }

        public string Root { get; }

        /// <summary>
        /// Stopping the listener makes the blocked AcceptTcpClient throw. The catch in the thread
        /// then ends the loop.
        /// </summary>
        public void Dispose() => _listener.Stop();
    }

    [Collection("StandInData")]
    public class EbayMatchTests
    {
        public EbayMatchTests()
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        }

        /// <summary>
        /// The markup matches the regular expressions in EbayRetailer: title, mpn, price and stock.
        /// The seller name appears both in the /usr/ link and in its span.
        /// </summary>
        private static string Listing(string title, string mpn, string price, string seller)
            => "<html><body><h1 class=x-item-title__mainTitle><span class=\"ux-textspans ux-textspans--BOLD\">" + title + "</span></h1>"
               + "<div id=\"mpn\">" + mpn + "</div><div id=\"price\">US $" + price + "</div><div id=\"stock\">More than 10 available</div>"
               + "<div>Seller information <a href=\"https://www.ebay.com/usr/" + seller + "?_trksid=1\"><span class=\"mbg-nw\">" + seller + "</span></a></div></body></html>";

        /// <summary>
        /// One RSS item per path, each a Buy It Now item whose link is the server root plus the
        /// path inside CDATA.
        /// </summary>
        private static string Feed(string root, params string[] paths)
            => "<rss><channel>" + string.Concat(paths.Select(p => "<item><title>x</title><rx:AuctionType>Buy It Now</rx:AuctionType><link><![CDATA[" + root + p + "]]></link></item>")) + "</channel></rss>";

        /// <summary>
        /// One active definition. Price is required; part number, stock and short description are
        /// optional. All four read content source 1, which is the fetched listing page.
        /// </summary>
        private static Retailer EbayRetailer()
        {
            var retailer = new Retailer { RetailerID = StandInDataFixture.EbayId, RetailerName = "eBay" };
            retailer.SetActiveParseDefinitions(new[]
            {
                new ParseDefinition
                {
                    ParseDefinitionName = "listing",
                    ParseDefinitionRecords = new[]
                    {
                        new ParseDefinitionRecord { ParseDefinitionField = ParseDefinitionFieldTypes.PRICE, FieldEnrollment = FieldEnrollmentTypes.Required, ContentSourceID = 1, RegularExpression = "<div id=\"price\">US \\$(?<result>[\\d.]+)</div>" },
                        new ParseDefinitionRecord { ParseDefinitionField = ParseDefinitionFieldTypes.MFGPARTNUMBER, FieldEnrollment = FieldEnrollmentTypes.Optional, ContentSourceID = 1, RegularExpression = "<div id=\"mpn\">(?<result>[^<]+)</div>" },
                        new ParseDefinitionRecord { ParseDefinitionField = ParseDefinitionFieldTypes.STOCK, FieldEnrollment = FieldEnrollmentTypes.Optional, ContentSourceID = 1, RegularExpression = "<div id=\"stock\">(?<result>[^<]+)</div>" },
                        new ParseDefinitionRecord { ParseDefinitionField = ParseDefinitionFieldTypes.SHORTDESCRIPTION, FieldEnrollment = FieldEnrollmentTypes.Optional, ContentSourceID = 1, RegularExpression = "--BOLD\">(?<result>[^<]+)</span>" }
                    }
                }
            });
            return retailer;
        }

        /// <summary>
        /// Serves the pages, builds a feed listing every served path, and parses it for ProductId.
        /// It asserts no error and returns MiscData, or an empty array when nothing was recorded.
        /// The server is disposed only after parsing, because the pages are fetched during the
        /// parse.
        /// </summary>
        private static string[] ParseFeed(IDictionary<string, string> pages, ConcurrentDictionary<string, MarketPlaceSeller> cache, params AutoMatchRegularExpression[] rules)
        {
            using (var server = new LoopbackPages(pages))
            {
                var manager = new ParseManager();
                manager.ParseEbayMarketplaceRetailers(Feed(server.Root, pages.Keys.ToArray()), out var error, cache, StandInDataFixture.ProductId, EbayRetailer(), false, "tests", "127.0.0.1", rules.ToList());
                Assert.Equal(string.Empty, error);
                return manager.GetParsedContent._ParsedContentData.MiscData ?? new string[0];
            }
        }

        /// <summary>
        /// The cache is empty, so goodshop resolves to 7001 from the data file. Condition NEW is
        /// expected even though the listing states none.
        /// </summary>
        [Fact]
        public void MatchingListingIsRecordedForItsSeller()
        {
            var misc = ParseFeed(new Dictionary<string, string> { ["/itm/1"] = Listing("Acme Drill X100 cordless", "X100", "59.99", "goodshop") },
                new ConcurrentDictionary<string, MarketPlaceSeller>());

            Assert.Contains("AMPRICE:7001^59.99", misc);
            Assert.Contains("AMSTOCK:7001^More than 10 available", misc);
            Assert.Contains("PRODUCTCONDITION:7001^NEW", misc);
            Assert.Contains("AMPSELLERID:7001", misc);
        }

        [Fact]
        public void AutoMatchRuleOnTheTitleRejectsAListing()
        {
            // The rule's pattern is tested against the short description.
            // noMatchConditionOnTrueEvaluation set to true means a listing whose title matches is
            // expected to be rejected.
            var forParts = new AutoMatchRegularExpression { ParseDefinitionFieldName = "SHORTDESCRIPTION", regularExpression = "for parts", appliedRankOnTrueEvaluation = 100, noMatchConditionOnTrueEvaluation = true };

            var cache = new ConcurrentDictionary<string, MarketPlaceSeller>();
            // The cache keys seen in these tests are the seller name followed by EMS. Here
            // othershop maps to 7002.
            cache["othershopEMS"] = new MarketPlaceSeller { MarketPlaceAvalonSellerID = 7002 };

            var misc = ParseFeed(new Dictionary<string, string>
            {
                ["/itm/4"] = Listing("Acme Drill X100 for parts", "X100", "59.99", "goodshop"),
                ["/itm/5"] = Listing("Acme Drill X100 cordless", "X100", "61.50", "othershop")
            }, cache, forParts);

            // The "for parts" listing by goodshop must leave no entry mentioning 7001. The other
            // listing is still recorded.
            Assert.DoesNotContain(misc, entry => entry.Contains("7001"));
            Assert.Contains("AMPRICE:7002^61.50", misc);
        }

        [Fact]
        public void ListingOfAnotherProductIsNotRecorded()
        {
            var cache = new ConcurrentDictionary<string, MarketPlaceSeller>();
            cache["othershopEMS"] = new MarketPlaceSeller { MarketPlaceAvalonSellerID = 7002 };

            var misc = ParseFeed(new Dictionary<string, string>
            {
                ["/itm/2"] = Listing("Bolt Saw Z999", "Z999", "59.99", "othershop"),
                ["/itm/1"] = Listing("Acme Drill X100 cordless", "X100", "61.50", "goodshop")
            }, cache);

            // The title and part number Z999 do not fit product 555 (X100), so the othershop
            // listing adds nothing. The matching goodshop listing is recorded.
            Assert.DoesNotContain(misc, entry => entry.Contains("7002"));
            Assert.Contains("AMPRICE:7001^61.50", misc);
        }

        /// <summary>
        /// The first row checks a product description that ends in "(Tool Only)". The second row
        /// checks a product whose only attribute is Colour while the page offers a Finish selector.
        /// In both cases the listing is expected to match.
        /// </summary>
        [Theory]
        [InlineData(StandInDataFixture.StrictProductId, "")]
        [InlineData(StandInDataFixture.FinishProductId, "<select name=\"Finish\" id=\"msku-sel-1\"><option>Black</option></select>")]
        public void ListingIsMatchedForAStrictDescriptionInParenthesesOrAProductWithoutFinish(int productId, string selector)
        {
            // Replace puts a space between the h1 tag and the title span. The title then has to
            // match with that space present.
            var pages = new Dictionary<string, string> { ["/itm/7"] = Listing("Acme Drill X100 (Tool Only)", "X100", "59.99", "goodshop").Replace("mainTitle><span", "mainTitle> <span") + selector };
            using (var server = new LoopbackPages(pages))
            {
                var manager = new ParseManager();
                manager.ParseEbayMarketplaceRetailers(Feed(server.Root, "/itm/7"), out var error, new ConcurrentDictionary<string, MarketPlaceSeller>(), productId, EbayRetailer(), false, "tests", "127.0.0.1", new List<AutoMatchRegularExpression>());

                Assert.Equal(string.Empty, error);
                Assert.Contains("AMPRICE:7001^59.99", manager.GetParsedContent._ParsedContentData.MiscData ?? new string[0]);
            }
        }

        [Theory]
        [InlineData("AU")]
        [InlineData("CA")]
        public void CrawlerLeavesTheRetailersDefinitionsUntouched(string market)
        {
            // The same Retailer instance is passed in and inspected afterwards, so anything the
            // crawler writes into its definitions shows up here.
            var retailer = EbayRetailer();
            var content = new ParsedContent();
            var pages = new Dictionary<string, string> { ["/itm/3"] = Listing("Bolt Saw Z999", "Z999", "59.99", "othershop") };
            using (var server = new LoopbackPages(pages))
            {
                var feed = Feed(server.Root, "/itm/3");
                var cache = new ConcurrentDictionary<string, MarketPlaceSeller>();
                if (market == "AU")
                {
                    new EbayAUMPC(StandInDataFixture.EbayId).ProcessMpSellers(feed, StandInDataFixture.ProductId, ref content, cache, retailer, new List<AutoMatchRegularExpression>(), "tests", "127.0.0.1");
                }
                else
                {
                    new EbayCaMpc(StandInDataFixture.EbayId).ProcessMpSellers(feed, StandInDataFixture.ProductId, ref content, cache, retailer, new List<AutoMatchRegularExpression>(), "tests", "127.0.0.1");
                }
            }

            // After a listing that does not match, every record's ParsedData2 is expected to be
            // empty, meaning the crawler did not leave its parse results in the retailer's
            // definitions.
            Assert.All(retailer.ActiveParseDefinitions[0].ParseDefinitionRecords, record => Assert.Equal(string.Empty, record.ParsedData2));
        }

        [Fact]
        public void EbayCaFeedItemWithoutALinkAddsNoSecondListing()
        {
            var content = new ParsedContent();
            var cache = new ConcurrentDictionary<string, MarketPlaceSeller>();
            // A cached entry under goodshopEMS is expected to win over seller 7001 in the data
            // file, so the price is keyed 7003.
            cache["goodshopEMS"] = new MarketPlaceSeller { MarketPlaceAvalonSellerID = 7003 };
            var pages = new Dictionary<string, string> { ["/itm/6"] = Listing("Acme Drill X100 cordless", "X100", "59.99", "goodshop") };
            using (var server = new LoopbackPages(pages))
            {
                // Adds a second feed item that has no link element. It must not produce another
                // listing or repeat the first one.
                var feed = Feed(server.Root, "/itm/6").Replace("</channel>", "<item><title>y</title><rx:AuctionType>Buy It Now</rx:AuctionType></item></channel>");
                new EbayCaMpc(StandInDataFixture.EbayId).ProcessMpSellers(feed, StandInDataFixture.ProductId, ref content, cache, EbayRetailer(), new List<AutoMatchRegularExpression>(), "tests", "127.0.0.1");
            }

            Assert.Equal(new[] { "AMPRICE:7003^59.99" }, content._ParsedContentData.MiscData.Where(entry => entry.StartsWith("AMPRICE:")));
        }
    }

    [Collection("StandInData")]
    public class MarketplaceRuleTests
    {
        public MarketplaceRuleTests()
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        }

        /// <summary>
        /// Wraps the same seller object under two keys, ps-mp1 and ps-mp2, with a space after each
        /// key's colon.
        /// </summary>
        private static string Twice(string body) => "{\"ps-mp1\": {" + body + "}, \"ps-mp2\": {" + body + "}}";

        /// <summary>
        /// Rows cover each parser's own field names. In the later rows the seller name is the
        /// retailer itself. Every row expects exactly one AMPRICE, ending in 24.50 after the dollar
        /// sign is stripped.
        /// </summary>
        [Theory]
        [InlineData("Kmart", "\"sellerName\": \"Acme\", \"sellerId\": \"77\", \"price\": \"$24.50\", \"stock\": \"In Stock\"")]
        [InlineData("Target", "\"mpSellerName\": \"Acme\", \"mpSellerId\": \"77\", \"inStock\": true, \"price\": \"$24.50\"")]
        [InlineData("GoogleExpress", "\"sellerName\": \"Acme\", \"sellerId\": \"77\", \"price\": \"$24.50\", \"stock\": \"In Stock\"")]
        [InlineData("SlickDeals", "\"sellerName\": \"Acme\", \"sellerId\": \"77\", \"price\": \"$24.50\", \"stock\": \"In Stock\"")]
        [InlineData("RakutenUS", "\"sellerName\": \"Acme\", \"sellerId\": \"77\", \"price\": \"$24.50\", \"stock\": \"In Stock\"")]
        [InlineData("Bing", "\"sellerName\": \"Acme\", \"price\": \"24.50\", \"stock\": \"In Stock\"")]
        [InlineData("Reverb", "\"mpSellerName\": \"Acme\", \"mpPrice\": \"$24.50\", \"mpStock\": \"3 in stock\"")]
        [InlineData("Kmart", "\"sellerName\": \"Kmart\", \"sellerId\": \"77\", \"price\": \"$24.50\", \"stock\": \"In Stock\"")]
        [InlineData("Target", "\"mpSellerName\": \"Target\", \"mpSellerId\": \"77\", \"inStock\": true, \"price\": \"$24.50\"")]
        [InlineData("GoogleExpress", "\"sellerName\": \"GoogleExpress\", \"sellerId\": \"77\", \"price\": \"$24.50\", \"stock\": \"In Stock\"")]
        [InlineData("Bing", "\"sellerName\": \"Bing\", \"price\": \"24.50\", \"stock\": \"In Stock\"")]
        [InlineData("WalmartCa", "\"mpSellerName\": \"Walmart\", \"mpSellerId\": \"77\", \"mpPrice\": \"$24.50\", \"mpStock\": \"In stock\"")]
        [InlineData("Overstock", "\"mpSellerName\": \"Overstock\", \"mpPrice\": \"$24.50\", \"mpStock\": \"In stock\"")]
        [InlineData("Sears", "\"sellerId\": \"77\", \"sellerName\": \"Sears\", \"price\": \"24.50\", \"stock\": \"In Stock\"")]
        [InlineData("Walmart", "<!-- SELVERIA START MP SELLER \"catalogSellerId\":77,\"sellerDisplayName\":\"Walmart.com\",\"sellerType\" \"currentPrice\":{\"price\":24.50, SELVERIA END MP SELLER -->")]
        [InlineData("Houzz", "\"ps-mp1\":\"{\"mpSeller\":\"Houzz\",\"mpPrice\":\"$24.50\",\"mpStock\":\"In_Stock\"}\"")]
        [InlineData("NeweggCa", "\"sellerName\": \"Newegg\", \"sellerId\": \"N1\", \"price\": 24.50, \"inStock\": true,")]
        [InlineData("Newegg", "\"mpCondition\": \"New\", \"mpSellerName\": \"Newegg\", \"mpSellerId\": \"N1\", \"mpPrice\": \"$24.50\"")]
        [InlineData("Reverb", "\"mpSellerName\": \"Reverb\", \"mpPrice\": \"$24.50\", \"mpStock\": \"3 in stock\"")]
        public void SellerListedTwiceIsRecordedOnce(string parser, string block)
        {
            var manager = new ParseManager();
            var page = Twice(block);
            string error;
            switch (parser)
            {
                case "Kmart": manager.ParseKmartMarketplaceRetailers(page, out error, null, 1, StandInDataFixture.SearsId); break;
                case "Target": manager.ParseTargetMarketplaceRetailers(page, out error, null, 1, StandInDataFixture.SearsId); break;
                case "GoogleExpress": manager.ParseGoogleExpressMarketplaceRetailers(page, out error, null, 1, StandInDataFixture.SearsId); break;
                case "SlickDeals": manager.ParseSlickDealsMarketplaceRetailers(page, out error, null, 1); break;
                case "RakutenUS": manager.ParseRakutenUSMarketplaceRetailers(page, out error, null, 1); break;
                case "Bing": manager.ParseBingMarketplaceRetailers(page, out error, null, 1, StandInDataFixture.SearsId); break;
                case "WalmartCa": manager.ParseWalmartCaMarketplaceRetailers(page, out error, null, 1, StandInDataFixture.SearsId); break;
                case "Overstock": manager.ParseOverstockMarketplaceRetailers(page, out error, null, 1, StandInDataFixture.SearsId); break;
                case "Sears": manager.ParseSearsMarketplaceRetailers(page, out error, null, 1, StandInDataFixture.SearsId); break;
                case "Walmart": manager.ParseWalmartMarketplaceRetailers(page, out error, null, 1, StandInDataFixture.SearsId); break;
                case "Houzz": manager.ParseHouzzMarketplaceRetailers(page, out error, null, 1, StandInDataFixture.SearsId); break;
                case "NeweggCa": manager.ParseNeweggCaMarketplaceRetailers(page, out error, null, 1, StandInDataFixture.SearsId); break;
                case "Newegg": manager.ParseNeweggMarketplaceRetailers(page, out error, null, 1, StandInDataFixture.SearsId); break;
                // Reverb is the default, so any parser name not matched by a case goes to it.
                default: manager.ParseReverbMarketplaceRetailers(page, out error, null, 1, StandInDataFixture.SearsId); break;
            }

            Assert.Equal(string.Empty, error);
            // Single with a predicate allows other entries but requires exactly one price entry
            // for 24.50, so the repeated seller must not be recorded twice.
            Assert.Single(manager.GetParsedContent.Misc.Cast<string>(), entry => entry.StartsWith("AMPRICE:") && entry.EndsWith("^24.50"));
        }

        [Theory]
        [InlineData("RakutenUS", "\"sellerName\": \"Acme\", \"sellerId\": \"77\", \"price\": \"$24.50\", \"stock\": \"In Stock\"")]
        [InlineData("Bing", "\"sellerName\": \"Acme\", \"price\": \"24.50\", \"stock\": \"In Stock\"")]
        [InlineData("Kmart", "\"sellerName\": \"Acme\", \"sellerId\": \"77\", \"price\": \"$24.50\", \"stock\": \"In Stock\"")]
        [InlineData("Target", "\"mpSellerName\": \"Acme\", \"mpSellerId\": \"77\", \"inStock\": true, \"price\": \"$24.50\"")]
        [InlineData("GoogleExpress", "\"sellerName\": \"Acme\", \"sellerId\": \"77\", \"price\": \"$24.50\", \"stock\": \"In Stock\"")]
        [InlineData("SlickDeals", "\"sellerName\": \"Acme\", \"sellerId\": \"77\", \"price\": \"$24.50\", \"stock\": \"In Stock\"")]
        [InlineData("WalmartCa", "\"mpSellerName\": \"Acme\", \"mpSellerId\": \"77\", \"mpPrice\": \"$24.50\", \"mpStock\": \"In stock\"")]
        [InlineData("Overstock", "\"mpSellerName\": \"Acme\", \"mpPrice\": \"$24.50\", \"mpStock\": \"In stock\"")]
        public void SellerObjectWithoutASpaceAfterItsKeyIsFound(string parser, string block)
        {
            var manager = new ParseManager();
            // No space after "ps-mp1": — the parsers must find the seller object in this tighter
            // spacing too.
            var page = "{\"ps-mp1\":{" + block + "}}";
            string error;
            switch (parser)
            {
                case "RakutenUS": manager.ParseRakutenUSMarketplaceRetailers(page, out error, null, 1); break;
                case "Bing": manager.ParseBingMarketplaceRetailers(page, out error, null, 1, StandInDataFixture.SearsId); break;
                case "Kmart": manager.ParseKmartMarketplaceRetailers(page, out error, null, 1, StandInDataFixture.SearsId); break;
                case "Target": manager.ParseTargetMarketplaceRetailers(page, out error, null, 1, StandInDataFixture.SearsId); break;
                case "GoogleExpress": manager.ParseGoogleExpressMarketplaceRetailers(page, out error, null, 1, StandInDataFixture.SearsId); break;
                case "SlickDeals": manager.ParseSlickDealsMarketplaceRetailers(page, out error, null, 1); break;
                case "WalmartCa": manager.ParseWalmartCaMarketplaceRetailers(page, out error, null, 1, StandInDataFixture.SearsId); break;
                default: manager.ParseOverstockMarketplaceRetailers(page, out error, null, 1, StandInDataFixture.SearsId); break;
            }

            Assert.Equal(string.Empty, error);
            Assert.Single(manager.GetParsedContent.Misc.Cast<string>(), entry => entry.StartsWith("AMPRICE:") && entry.EndsWith("^24.50"));
        }

        /// <summary>
        /// Houzz must read $1,299.99 as 1299.99, with the comma dropped rather than cutting the
        /// number short. Reverb must take 25.50 from "+ $25.50 Shipping" and record it as shipping.
        /// </summary>
        [Theory]
        [InlineData("Houzz", "{\"ps-mp1\":\"{\"mpSeller\":\"Acme\",\"mpPrice\":\"$1,299.99\",\"mpStock\":\"In_Stock\"}\"}", "AMPRICE:Acme|Acme^1299.99")]
        [InlineData("Reverb", "{\"ps-mp1\": {\"mpSellerName\": \"Acme\", \"mpPrice\": \"$24.50\", \"mpShippingPrice\": \"+ $25.50 Shipping\", \"mpStock\": \"3 in stock\"}}", "Acme|Acme^25.50")]
        public void AmountWithAThousandsCommaOrCentsIsReadWhole(string parser, string page, string expected)
        {
            var manager = new ParseManager();
            string error;

            if (parser == "Houzz")
            {
                manager.ParseHouzzMarketplaceRetailers(page, out error, null, 1, StandInDataFixture.SearsId);
            }
            else
            {
                manager.ParseReverbMarketplaceRetailers(page, out error, null, 1, StandInDataFixture.SearsId);
            }

            var content = manager.GetParsedContent._ParsedContentData;
            Assert.Equal(string.Empty, error);
            // The expected entry may be in MiscData or ShippingCosts, and ShippingCosts may be
            // null.
            Assert.Contains(expected, content.MiscData.Concat(content.ShippingCosts ?? new string[0]));
        }

        /// <summary>
        /// The KMart JSON carries seller id S77. The PriceGrabber offer has no id, so its cache key
        /// is "PG-" plus the image alt name. Both keys map to 8801, which must key the price and
        /// the AMPSELLERID entry.
        /// </summary>
        [Theory]
        [InlineData("KMart", "[{\"id\":\"o1\",\"rank\":1,\"sellerId\":\"S77\",\"sellerName\":\"Acme\",\"totalPrice\":34.99,\"availability\":1,\"catalog\":{}}]", "S77", "8801^34.99")]
        [InlineData("PriceGrabber", "<ul><li itemprop=\"offers\" itemscope=\"\" itemtype=\"http://schema.org/Offer\"><img alt=\"Gizmo Store\" /><span itemprop=\"price\">34.99</span> free shipping</li></ul>", "PG-Gizmo Store", "8801^34.99")]
        public void LookedUpSellerIdKeysTheOffer(string parser, string page, string cacheKey, string expectedPrice)
        {
            var cache = new ConcurrentDictionary<string, MarketPlaceSeller>();
            cache[cacheKey] = new MarketPlaceSeller { MarketPlaceAvalonSellerID = 8801 };
            var manager = new ParseManager();
            string error;

            if (parser == "KMart")
            {
                manager.ParseKMartMarketplaceRetailers(page, out error, cache, 1);
            }
            else
            {
                manager.ParsePriceGrabberSellers(page, out error, cache, 1);
            }

            var misc = manager.GetParsedContent._ParsedContentData.MiscData;
            Assert.Equal(string.Empty, error);
            Assert.Contains("AMPRICE:" + expectedPrice, misc);
            Assert.Contains("AMPSELLERID:8801", misc);
        }

        [Fact]
        public void YahooStoreOfferIsRecordedUnderTheStoreName()
        {
            // The block gives a price of 24.99 and shipping of 4.99, and the store name comes from
            // the text after "Go to". The expected AMPRICE is 24.99 − 4.99 = 20.00, with shipping
            // recorded separately and stock and condition filled with defaults.
            var page = "<!-- SELVERIA START MP SELLER <a class=\"price\" target=\"_blank\" upstrackindex=\"1\"><strong>$24.99</strong></a> {\"shippingPrice\":4.99} Go to Acme Store SELVERIA END MP SELLER -->";
            var content = new ParsedContent();

            new ParseManager().ParseYahooMarketplaceSellers(page, out var error, null, 1, ref content);

            Assert.Equal(string.Empty, error);
            Assert.Equal(new[] { "AMPRICE:Acme Store|Acme Store^20.00", "AMSTOCK:Acme Store|Acme Store^In stock", "PRODUCTCONDITION:Acme Store|Acme Store^New", "AMPSELLERID:Acme Store|Acme Store" },
                content._ParsedContentData.MiscData);
            Assert.Equal(new[] { "Acme Store|Acme Store^4.99" }, content._ParsedContentData.ShippingCosts);
        }

        [Fact]
        public void YahooMapOfferWithoutAPromoPriceTakesTheRegularPrice()
        {
            // The MAP details flag a violation with an empty promo price. The regular price of
            // $49.99 is expected as BASKETPRICE 49.99.
            var page = "<!-- SELVERIA START MP SELLER {\"map-details\":{\"violation\":true,\"promo-price\":\"\",\"regular-price\":\"$49.99\",\"seller\":1}} Go to Acme Store SELVERIA END MP SELLER -->";
            var content = new ParsedContent();

            new ParseManager().ParseYahooMarketplaceSellers(page, out var error, null, 1, ref content);

            Assert.Equal(string.Empty, error);
            Assert.Contains("BASKETPRICE:Acme Store|Acme Store^49.99", content._ParsedContentData.MiscData);
        }
    }
}
