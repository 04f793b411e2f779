using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using WeldeMex.PSCommonLib.Types;
using WeldeMex.Stubs.SqlServer;
using WeldeMex.WelleRix;
using WeldeMex.WelleRix.Lib;
using WeldeMex.WelleRix.Types;
using Xunit;

namespace WelleRix.Tests
{
    /// <summary>
    /// The database jobs against the SQL Server stand-in. Each test works on
    /// its own retailer, seller and product ids, so the shared store keeps them apart.
    /// </summary>
    [Collection(nameof(DatabaseCollection))]
    public class DatabaseJobsTests
    {
        /// <summary>
        /// Client address passed to the queue, check-code and match-list calls of DbHelper.
        /// </summary>
        private const string Ip = "127.0.0.1";
        private readonly SqlStore db;

        /// <summary>
        /// xUnit injects the single collection-wide fixture here, so every test instance sees the
        /// same store.
        /// </summary>
        public DatabaseJobsTests(DatabaseFixture fixture)
        {
            // Invariant culture makes decimals such as 19.99 format and parse with a dot, as the
            // expected strings assume.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            db = fixture.Store;
        }

        /// <summary>
        /// Round trip: the definition is saved and loaded back, then a page is parsed for the same
        /// retailer. The price regex captures 19.99 from "$19.99". The short description is the
        /// text between the h1 tags, "Widget Deluxe", with FindText1 replaced by ReplaceText1,
        /// giving "Widget DLX".
        /// </summary>
        [Fact]
        public void ParseDefinitionIsSavedLoadedAndParsesAPage()
        {
            const int retailer = 1010;
            // Seeds a Vendor row so the retailer id the definition refers to exists in the store.
            db.Insert("Vendor", new { vendor_id = retailer, vendor_name = "Widget World" });
            var definition = new ParseDefinition
            {
                ParseDefinitionName = "product page", RetailerID = retailer, Rank = 1, Genre = GenreTypes.Electronics, CurrentUser = "tester",
                ParseDefinitionRecords = new[]
                {
                    new ParseDefinitionRecord { SequenceID = 1, ParseDefinitionField = ParseDefinitionFieldTypes.PRICE, FieldEnrollment = FieldEnrollmentTypes.Required, RegularExpression = "<span id=\"price\">\\$(?<result>[\\d.]+)</span>" },
                    new ParseDefinitionRecord { SequenceID = 2, ParseDefinitionField = ParseDefinitionFieldTypes.SHORTDESCRIPTION, BeginText = "<h1>", EndText = "</h1>", FindText1 = "Deluxe", ReplaceText1 = "DLX" },
                },
                ParseDefinitionLogicRecords = new[] { new ParseDefinitionLogicRecord { SequenceID = 1, LogicA = "PRICE", LogicB = "0", ParseCompareType = CompareOperatorTypes.Greater, _Object = "PRICE" } },
            };

            var helper = new ParseDefinitionHelper();
            helper.SaveParseDefinition(definition);
            var loaded = Assert.Single(helper.LoadParseDefinitionsForRetailer(retailer));
            var manager = new ParseManager();
            // The definition is not handed to ParseManager, so the asserted output depends on the
            // saved definition being read back from the store for this retailer id.
            manager.Parse("<html><body><h1>Widget Deluxe</h1><span id=\"price\">$19.99</span></body></html>", retailer);

            Assert.Equal(new object[] { "product page", retailer, GenreTypes.Electronics }, new object[] { loaded.ParseDefinitionName, loaded.RetailerID, loaded.Genre });
            Assert.Equal(new[] { ParseDefinitionFieldTypes.PRICE, ParseDefinitionFieldTypes.SHORTDESCRIPTION }, loaded.ParseDefinitionRecords.Select(r => r.ParseDefinitionField).ToArray());
            var logic = Assert.Single(loaded.ParseDefinitionLogicRecords);
            Assert.Equal(new object[] { "PRICE", "0", CompareOperatorTypes.Greater }, new object[] { logic.LogicA, logic.LogicB, logic.ParseCompareType });
            var content = manager.GetParsedContent._ParsedContentData;
            Assert.Equal(new[] { "19.99" }, content.Prices);
            Assert.Equal(new[] { "Widget DLX" }, content.ShortDescriptions);
        }

        /// <summary>
        /// Checks the fallback in which the configuration has only the appSettings key
        /// dbConnectionString and no named connection string. Configuration cannot be swapped
        /// inside the running domain, so a second AppDomain is given its own configuration file.
        /// </summary>
        [Fact]
        public void DefinitionsLoadWhenTheConfigurationNamesOnlyTheDbConnectionStringSetting()
        {
            const int retailer = 1012;
            new ParseDefinitionHelper().SaveParseDefinition(new ParseDefinition
            {
                ParseDefinitionName = "setting only", RetailerID = retailer, Rank = 1, Genre = GenreTypes.Electronics, CurrentUser = "tester",
                ParseDefinitionRecords = new[] { new ParseDefinitionRecord { SequenceID = 1, ParseDefinitionField = ParseDefinitionFieldTypes.PRICE, RegularExpression = "\\$(?<result>[\\d.]+)" } },
            });
            var config = Path.Combine(Path.GetTempPath(), "wellerix-dbconnectionstring.config");
            new XElement("configuration", new XElement("appSettings", new XElement("add", new XAttribute("key", "dbConnectionString"),
                new XAttribute("value", ConfigurationManager.ConnectionStrings["Avalon"].ConnectionString)))).Save(config);
            // ApplicationBase is the test directory so the new domain can load the same
            // assemblies. ConfigurationFile points it at the file written above.
            var domain = AppDomain.CreateDomain("dbConnectionString only", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config });
            try
            {
                // DefinitionLoader derives from MarshalByRefObject, so this returns a proxy and
                // Names runs inside the other domain, reading that domain's configuration.
                var loader = (DefinitionLoader)domain.CreateInstanceAndUnwrap(typeof(DefinitionLoader).Assembly.FullName, typeof(DefinitionLoader).FullName);

                Assert.Equal(new[] { "setting only" }, loader.Names(retailer));
            }
            finally
            {
                // Unloading in finally releases the domain even when the assertion fails.
                AppDomain.Unload(domain);
            }
        }

        /// <summary>Loads definitions in an app domain of its own, which reads its own configuration file.</summary>
        public sealed class DefinitionLoader : MarshalByRefObject
        {
            /// <summary>
            /// Returns a string array, which crosses the domain boundary by value.
            /// </summary>
            public string[] Names(int retailer) => new ParseDefinitionHelper().LoadParseDefinitionsForRetailer(retailer).Select(d => d.ParseDefinitionName).ToArray();
        }

        /// <summary>
        /// A definition with no records is expected to fail while saving. The helper reports the
        /// failure through the ErrorManager passed by ref rather than by throwing, and leaves
        /// nothing stored for retailer 1020.
        /// </summary>
        [Fact]
        public void SavingADefinitionThatFailsRollsBackAndReportsTheError()
        {
            var errors = new ErrorManager();
            // This constructor takes the connection string and the error collector explicitly
            // instead of reading them from configuration.
            var helper = new ParseDefinitionHelper(ConfigurationManager.ConnectionStrings["Avalon"].ConnectionString, ref errors);

            helper.SaveParseDefinition(new ParseDefinition { ParseDefinitionName = "no records", RetailerID = 1020, CurrentUser = "tester" });

            Assert.True(errors.HasErrors());
            Assert.Empty(helper.LoadParseDefinitionsForRetailer(1020));
        }

        /// <summary>
        /// An id of 0 creates a row; passing the returned RegExID updates that same row. Single
        /// checks that the update did not add a second row.
        /// </summary>
        [Fact]
        public void SellerRegularExpressionsAreUpsertedAndListed()
        {
            const int seller = 1030;
            // RegExTypeName in the listing is expected to come from this type row, joined on type
            // id 4.
            db.Insert("SiteSpyRegExType", new { RegExTypeID = 4, regExTypeName = "Price" });
            var helper = new ParseDefinitionHelper();

            helper.SellerRegularExpressionUpsert(0, "price", "\\$(?<result>[\\d.]+)", "", "", "", "", "", seller, 4, true, false, false, true, false, false, "ann");
            var created = Assert.Single(helper.LoadSellerRegularExpressions(seller));
            helper.SellerRegularExpressionUpsert(created.RegExID, "price", "USD (?<result>[\\d.]+)", "", "", "", "", "", seller, 4, true, false, false, true, false, false, "bob");
            // The update is expected to keep the id, replace the pattern, and record the second
            // user as LastModifiedBy, while EnteredBy stays with the first.
            var updated = Assert.Single(helper.LoadSellerRegularExpressions(seller));

            Assert.Equal(new object[] { "price", "\\$(?<result>[\\d.]+)", "Price", true, "ann" }, new object[] { created.RegExName, created.RegEx, created.RegExTypeName, created.UrlDecodePreProcess, created.EnteredBy });
            Assert.Equal(new object[] { created.RegExID, "USD (?<result>[\\d.]+)", "bob" }, new object[] { updated.RegExID, updated.RegEx, updated.LastModifiedBy });
        }

        /// <summary>
        /// Both patterns are ProductId expressions for the same retailer. The URL has no "/item/"
        /// segment, so only the "/dp/" pattern matches. Its ten-character class stops before
        /// "?ref=x", giving B00ABC1234.
        /// </summary>
        [Fact]
        public void ProductIdIsTakenFromTheUrlByTheFirstMatchingPattern()
        {
            const int retailer = 1110;
            var helper = new ParseDefinitionHelper();
            helper.SellerRegularExpressionUpsert(0, "item", "/item/(?<result>\\d+)", "", "", "", "", "", retailer, (int)RegExTypes.ProductId, true, false, false, false, false, false, "ann");
            helper.SellerRegularExpressionUpsert(0, "dp", "/dp/(?<result>[A-Z0-9]{10})", "", "", "", "", "", retailer, (int)RegExTypes.ProductId, true, false, false, false, false, false, "ann");

            Assert.Equal("B00ABC1234", new ParseHelper().ExtractRetailerProductSkuFromProductPageURL("https://shop.example/widget/dp/B00ABC1234?ref=x", retailer));
        }

        /// <summary>
        /// Seeds crawl limits for seller 1310; seller 1319 is left without a limits row on purpose.
        /// </summary>
        [Fact]
        public void PriceRequestsArePushedPoppedAndChecked()
        {
            const int seller = 1310;
            db.Insert("SellerCrawlerLimit", new { sellerID = seller, ipMinuteLimit = 50, ipHourLimit = 500, globalMinuteLimit = 100, globalHourLimit = 1000 });
            var dbHelper = new DbHelper();
            // The sixth argument is 1, 5 and 1 for the three messages. The single pop expects
            // payload-b, so the message with 5 comes out ahead of the earlier ones.
            dbHelper.AddMessageToPriceRequestDBQueue(seller, 11, 131, "https://shop.example/a", "payload-a", 1, 60, "a");
            dbHelper.AddMessageToPriceRequestDBQueue(seller, 12, 132, "https://shop.example/b", "payload-b", 5, 60, "b");
            dbHelper.AddMessageToPriceRequestDBQueue(seller, 13, 133, "https://shop.example/c", "payload-c", 1, 60, "c");

            Assert.Equal("payload-b", dbHelper.PopNextPriceUpdateRequest(Ip, "p13"));
            // The batch pop is expected to return the remaining URLs in insertion order. Each
            // entry carries "^PDLU=" and more after the URL, which is cut off before comparing.
            Assert.Equal(new[] { "https://shop.example/a", "https://shop.example/c" }, dbHelper.PopNextPriceUpdateRequestBatch(Ip, "p13").Select(r => r.Substring(0, r.IndexOf("^PDLU=", StringComparison.Ordinal))));
            // With the queue empty, the batch pop returns a single "0" rather than an empty list.
            Assert.Equal(new[] { "0" }, dbHelper.PopNextPriceUpdateRequestBatch(Ip, "p13"));
            // Product 132 was just popped, so a check within the 60 window is expected to give
            // TIME_THRESHOLD. Product 139 was never queued and gives OK. Seller 1319 has no limits
            // row and gives SELLER_NOT_CONFIGURED_IPU.
            Assert.Equal((int)CheckCodeTypes.TIME_THRESHOLD, dbHelper.GetIPUCheckCode(Ip, "p13", seller, 132, 60, "price"));
            Assert.Equal((int)CheckCodeTypes.OK, dbHelper.GetIPUCheckCode(Ip, "p13", seller, 139, 60, "price"));
            Assert.Equal((int)CheckCodeTypes.SELLER_NOT_CONFIGURED_IPU, dbHelper.GetIPUCheckCode(Ip, "p13", 1319, 139, 60, "price"));
        }

        /// <summary>
        /// A seller with an active match for the product is left out of the potential-seller list
        /// but appears in the reaudit list with MatchExists and its URL. Once the match is
        /// deactivated, the seller is listed again.
        /// </summary>
        [Fact]
        public void AutoMatchListsFollowMatchesAndDeactivation()
        {
            const int product = 1410, matched = 1411, other = 1412;
            db.Insert("Vendor", new { vendor_id = matched, vendor_name = "Matched Shop" });
            db.Insert("Vendor", new { vendor_id = other, vendor_name = "Other Shop" });
            var dbHelper = new DbHelper();
            int matchID = dbHelper.ProductMatchInsertAll(product, ProductConditionTypes.NEW, "sku-1", "part-1", matched, 9.99m, "2 days", "https://matched.example/p", "https://matched.example/p?aff=1", 1);

            var before = dbHelper.ListPotentialSellersToMatch(product, Ip, "p14").Select(s => s.SellerID).ToList();
            var reaudit = dbHelper.ListPotentialSellersToMatchReaudit(product, Ip, "p14").Single(s => s.SellerID == matched);
            dbHelper.AutoMatchDeactivateMatch(product, "Matched Shop", matched, 3, "https://matched.example/p", "p14");
            var after = dbHelper.ListPotentialSellersToMatch(product, Ip, "p14").Select(s => s.SellerID).ToList();

            Assert.True(matchID > 0);
            Assert.Contains(other, before);
            Assert.DoesNotContain(matched, before);
            Assert.Equal(new object[] { true, "https://matched.example/p" }, new object[] { reaudit.MatchExists, reaudit.Url });
            Assert.Contains(matched, after);
        }

        /// <summary>
        /// Storage row 15 supplies the prefixes. Each returned path is a prefix plus the folder
        /// plus the file name, for example "//shots/" + folder + "p1.png".
        /// </summary>
        [Fact]
        public void ScreenshotsAreInsertedAndLookedUp()
        {
            db.Insert("ScreenCaptureStorage", new { screenCaptureStorageID = 15, internalPath = "//shots/", externalPath = "https://shots.example/", virtualDirectory = "shots" });
            var dbHelper = new DbHelper();
            long first = dbHelper.InsertScreenShot(1501, 1502, 1503, "https://shop.example/p", "p1.png", "2026/12/", 15, ImageFormat.Png, ScreenShotType.MapViolation,
                DateTime.Now.AddMinutes(-5), out var internalPath, out var externalPath, out var virtualDirectory, 0, 1);
            // The second capture passes the first capture's id and page number 2, so both are
            // listed under the first id.
            long second = dbHelper.InsertScreenShot(1501, 1502, 1503, "", "p2.png", "2026/12/", 15, ImageFormat.Png, ScreenShotType.MapViolation,
                DateTime.Now, out _, out _, out _, first, 2);

            Assert.Equal(new[] { "//shots/2026/12/p1.png", "https://shots.example/2026/12/p1.png", "shots" }, new[] { internalPath, externalPath, virtualDirectory });
            Assert.Equal(new[] { "2026/12/p1.png", "2026/12/p2.png" }, dbHelper.ScreenCaptureList(first));
            Assert.Equal(new[] { "1", "2" }, dbHelper.SellerScreenCapturePageNumbers(1502, first));
            // Index 1 of the MAP monitor status for product 1503 is expected to be the id of the
            // newest capture.
            Assert.Equal(second.ToString(), dbHelper.CheckProductMatchInMAPMonitorStatusCurrent(1503)[1]);
            dbHelper.UpdateScreenShotFailure(second);
            // A capture marked as failed drops out of the list.
            Assert.Equal(new[] { "2026/12/p1.png" }, dbHelper.ScreenCaptureList(first));
        }

        [Fact]
        public void RetailerNameAndApplicationStateAreReadAndKept()
        {
            // The vendor name has trailing spaces, and GetRetailerName is expected to return it
            // trimmed.
            db.Insert("Vendor", new { vendor_id = 1610, vendor_name = "Corner Store  " });
            var dbHelper = new DbHelper();

            // Two updates to the same key leave one row holding the later value. After the delete,
            // a read returns an empty table.
            dbHelper.ApplicationStateUpdate("crawler.pause", "true");
            dbHelper.ApplicationStateUpdate("crawler.pause", "false");
            var state = dbHelper.ApplicationStateGet("crawler.pause");
            dbHelper.ApplicationStateDelete("crawler.pause");

            Assert.Equal("Corner Store", dbHelper.GetRetailerName(1610));
            Assert.Equal("false", Assert.Single(state.Rows.Cast<DataRow>())["applicationStateValue"]);
            Assert.Empty(dbHelper.ApplicationStateGet("crawler.pause").Rows);
        }

        /// <summary>
        /// A call to a procedure that does not exist fails in two ways, depending on the method.
        /// ExecuteScalerInt absorbs the failure and returns -1. ExecuteCommand lets the
        /// SqlException through with SQL Server error 2812, the error for a stored procedure that
        /// cannot be found.
        /// </summary>
        [Fact]
        public void UnknownProcedureReachesTheCallersErrorHandling()
        {
            var dbHelper = new DbHelper();

            Assert.Equal(-1, dbHelper.ExecuteScalerInt("WeldeMex_dev.dbo.spNoSuchProcedure 1", 30));
            Assert.Equal(2812, Assert.Throws<SqlException>(() => dbHelper.ExecuteCommand("WeldeMex_dev.dbo.spNoSuchProcedure 1", 30)).Number);
        }
    }
}
