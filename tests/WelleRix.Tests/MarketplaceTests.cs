using System;
using System.Collections.Concurrent;
using System.Configuration;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Threading;
using WeldeMex.WelleRix;
using WeldeMex.WelleRix.MarketPlaceCrawlers;
using WeldeMex.WelleRix.MarketPlaceCrawlers.US;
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
        public const int SearsId = 9901, EbayId = 101096, ProductId = 555;

        public StandInDataFixture()
        {
            var ds = new DataSet("StandInData");
            AddTable(ds, "Retailers", new[] { "RetailerID", "RetailerName", "IsAmazon", "IsMarketplace" },
                new object[] { SearsId, "Sears", "false", "true" }, new object[] { EbayId, "eBay", "false", "true" });
            AddTable(ds, "Sellers", new[] { "SellerID", "Marketplace", "UniqueID", "SellerName", "Country" },
                new object[] { 7001, "eBay", "goodshop", "goodshop", "US" });
            AddTable(ds, "Products", new[] { "ProductID", "ShortDescription", "ManufacturerPartNumber", "ManufacturerID", "ManufacturerName", "Barcode", "Brand", "AverageSellerBasePrice" },
                new object[] { ProductId, "Acme Drill X100", "X100", 42, "Acme", "", "Acme", "0" });
            AddTable(ds, "ProductCategories", new[] { "ProductID", "CategoryName" }, new object[] { ProductId, "Power Tools" });
            ds.WriteXml(ConfigurationManager.AppSettings["standInDataFile"]);
        }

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

    [CollectionDefinition("StandInData")]
    public class StandInDataCollection : ICollectionFixture<StandInDataFixture>
    {
    }

    [Collection("StandInData")]
    public class MarketplaceTests
    {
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
            var block = "<!-- SELVERIA START MP Seller <a data-bbypopup-name=\"marketplaceInfo\">Gadget Hub</a>"
                        + "<span>Sold & Shipped by:</span> <a href=\"/site/seller?sellerId=GH77\">x</a>"
                        + "<div class=\"mini-block-price\">$59.00</div><div class=\"ship-time-message\"> <b>Shipping</b>: Get it by Friday </div> SELVERIA END MP Seller -->";
            IMarketplaceCrawler crawler = new BestBuyMpc(StandInDataFixture.SearsId);
            var content = new ParsedContent();

            crawler.ProcessMPSellers(block + block, StandInDataFixture.ProductId, ref content, new ConcurrentDictionary<string, MarketPlaceSeller>(), out var errStack);

            Assert.Equal(string.Empty, errStack);
            Assert.Equal(new[] { "AMPRICE:GH77|Gadget Hub^59.00", "AMSTOCK:GH77|Gadget Hub^Get it by Friday", "PRODUCTCONDITION:GH77|Gadget Hub^New" }, content._ParsedContentData.MiscData);
        }
    }
}
