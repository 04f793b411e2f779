/*
 * Checks the product side of the parser. Page text goes through ParseManager, either by a
 * ParseDefinition of regex records or by the marketplace offer parse, and
 * ProductParseHelper.LoadData turns the resulting ParsedContentData into typed fields plus IsValid
 * and ReasonFailedParse. A theory builds ParsedContentData by hand to reach each rejection reason
 * without parsing a page. The last test checks what a single ParseManager keeps across two Parse
 * calls.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using WeldeMex.WelleRix;
using WeldeMex.WelleRix.Lib;
using WeldeMex.WelleRix.Types;
using Xunit;

namespace WelleRix.Tests
{
    /// <summary>
    /// Classes in one xUnit collection never run in parallel with each other; these tests read ids
    /// from StandInDataFixture and a page from MarketplaceTests.
    /// </summary>
    [Collection("StandInData")]
    public class ProductRecordTests
    {
        public ProductRecordTests()
        {
            // xUnit makes a new instance for each test, so every test starts under the invariant
            // culture whatever the machine's setting.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        }

        /// <summary>
        /// Builds a definition record with ContentSourceID 1 and Optional enrollment unless told
        /// otherwise; each regex puts the wanted text in a group named 'result'.
        /// </summary>
        private static ParseDefinitionRecord Record(ParseDefinitionFieldTypes field, string regex, FieldEnrollmentTypes enrollment = FieldEnrollmentTypes.Optional)
            => new ParseDefinitionRecord { ParseDefinitionField = field, FieldEnrollment = enrollment, ContentSourceID = 1, RegularExpression = regex };

        [Fact]
        public void LoadDataTurnsDefinitionParseIntoValidRecord()
        {
            var page = "<html><head><title>Widget</title></head><body><h1>Acme Widget 3000</h1><span id=\"price\">$1,019.99</span>"
                       + "<span id=\"stock\">In Stock</span><span id=\"mpn\">AW-3000</span></body></html>";
            var definition = new ParseDefinition
            {
                ParseDefinitionName = "product",
                ParseDefinitionRecords = new[]
                {
                    Record(ParseDefinitionFieldTypes.PRICE, "<span id=\"price\">\\$(?<result>[\\d.,]+)</span>", FieldEnrollmentTypes.Required),
                    Record(ParseDefinitionFieldTypes.SHORTDESCRIPTION, "<h1>(?<result>[^<]+)</h1>", FieldEnrollmentTypes.Required),
                    Record(ParseDefinitionFieldTypes.STOCK, "<span id=\"stock\">(?<result>[^<]+)</span>"),
                    Record(ParseDefinitionFieldTypes.MFGPARTNUMBER, "<span id=\"mpn\">(?<result>[^<]+)</span>")
                }
            };
            var manager = new ParseManager();
            manager.Parse(page, definition);
            var product = new ProductParseHelper();

            product.LoadData(manager.GetParsedContent._ParsedContentData);

            // The captured text '1,019.99' must lose its thousands separator to give 1019.99.
            Assert.Equal(1019.99m, product.Price);
            Assert.Equal("Acme Widget 3000", product.ShortDescription);
            // The STOCK field fills RetailerShippingEstimate.
            Assert.Equal("In Stock", product.RetailerShippingEstimate);
            Assert.Equal("AW-3000", product.ManufacturerPartNumber);
            Assert.True(product.IsValid, product.ReasonFailedParse);
        }

        [Fact]
        public void LoadDataTurnsMarketplaceOffersIntoSellers()
        {
            var manager = new ParseManager();
            // The out value is discarded; the product and retailer ids come from
            // StandInDataFixture.
            manager.ParseSearsMarketplaceRetailers(MarketplaceTests.SearsPage, out _, null, StandInDataFixture.ProductId, StandInDataFixture.SearsId);
            var product = new ProductParseHelper();

            // The last argument is checked against the 1500 threshold named in a rejection reason
            // in InvalidRecords: 2000 clears it, while the 900 used there does not.
            product.LoadData(manager.GetParsedContent._ParsedContentData, StandInDataFixture.SearsId, 2000);

            var sellers = product.MarketPlaceSellers;
            Assert.Equal(new[] { "S1|Acme", "S2|Bob" }, sellers.Select(s => s.MarketPlaceSellerUniqueID));
            Assert.Equal(new[] { 19.99m, 25.00m }, sellers.Select(s => s.MarketPlaceSellerPrice));
            Assert.Equal(new[] { false, true }, sellers.Select(s => s.IsBasketPrice));
            // The second offer has no shipping cost, shown as -1, and it is the only one flagged
            // as a basket price.
            Assert.Equal(new[] { 4.99m, -1m }, sellers.Select(s => s.ShippingCost));
            Assert.Equal(new[] { "In Stock", "Ships in 2 days" }, sellers.Select(s => s.MarketPlaceSellerShippingEstimateText));
            Assert.Equal(new[] { "NEW", "USED" }, sellers.Select(s => s.ProductConditionType.ToString()));
            // The product keeps ShippingCost -1 and condition NEW, although one seller offers a
            // USED item.
            Assert.Equal(-1m, product.ShippingCost);
            Assert.Equal(ProductConditionTypes.NEW, product.ProductConditionType);
            Assert.True(product.IsValid, product.ReasonFailedParse);
        }
    
        /// <summary>
        /// Each row gives a hand-built ParsedContentData, the retailer id and a phrase the
        /// rejection reason must contain. The rows are: a description but no price, two differing
        /// prices, a discontinued flag, a download error whose text is passed on, and an AMPRICE
        /// entry with no page price for the retailer from StandInDataFixture.
        /// </summary>
        public static IEnumerable<object[]> InvalidRecords()
        {
            yield return new object[] { new ParsedContentData { ShortDescriptions = new[] { "Widget" } }, 0, "No valid price!" };
            yield return new object[] { new ParsedContentData { Prices = new[] { "19.99", "21.00" } }, 0, "Multiple Prices do not match!" };
            yield return new object[] { new ParsedContentData { Prices = new[] { "19.99" }, MiscData = new[] { "PRODUCTDISCONTINUED:true" } }, 0, "Product Marked as Discontinued" };
            yield return new object[] { new ParsedContentData { Prices = new[] { "19.99" }, MiscData = new[] { "DOWNLOADERROR:timed out" } }, 0, "timed out" };
            yield return new object[] { new ParsedContentData { MiscData = new[] { "AMPRICE:S1|Acme^19.99" } }, StandInDataFixture.SearsId, "Page Size was less than 1500" };
        }

        [Theory]
        [MemberData(nameof(InvalidRecords))]
        public void IsValidRejectsRecord(ParsedContentData pcd, int retailerId, string reason)
        {
            var product = new ProductParseHelper();

            product.LoadData(pcd, retailerId, 900);

            Assert.False(product.IsValid);
            // Only a substring match is required, so the expected phrase need not be the whole
            // reason.
            Assert.Contains(reason, product.ReasonFailedParse);
        }

        [Fact]
        public void DefinitionParseKeepsOfferTagsContractPricesAndErrors()
        {
            // The page has no <em> element, so the MODEL record cannot match.
            var page = "<p class=\"offer\">Spring sale</p><i>sale</i><b>clearance</b><span id=\"new\">99.00</span><span id=\"ext\">79.00</span>";
            var definition = new ParseDefinition
            {
                ParseDefinitionName = "offers",
                ParseDefinitionRecords = new[]
                {
                    Record(ParseDefinitionFieldTypes.OFFERTITLE, "<p class=\"offer\">(?<result>[^<]+)</p>"),
                    Record(ParseDefinitionFieldTypes.OFFERTAGS, "<i>(?<result>[^<]+)</i>"),
                    Record(ParseDefinitionFieldTypes.OFFERTAGS, "<b>(?<result>[^<]+)</b>"),
                    Record(ParseDefinitionFieldTypes.NEWWITHNEWCONTRACT, "<span id=\"new\">(?<result>[^<]+)</span>"),
                    Record(ParseDefinitionFieldTypes.NEWWITHCONTRACTEXTENSION, "<span id=\"ext\">(?<result>[^<]+)</span>"),
                    Record(ParseDefinitionFieldTypes.MODEL, "<em>(?<result>[^<]+)</em>", FieldEnrollmentTypes.Required)
                }
            };
            var manager = new ParseManager();

            manager.Parse(page, definition);
            // Index 5 is the MODEL record. The first pass, with it Required, records the failure;
            // the second, with it Optional, adds none. The assertions then expect one offer and
            // one error, so the offer is not added twice and the first pass's error is still
            // reported.
            definition.ParseDefinitionRecords[5].FieldEnrollment = FieldEnrollmentTypes.Optional;
            manager.Parse(page, definition);

            var content = manager.GetParsedContent._ParsedContentData;
            var offer = Assert.Single(content.Offers);
            Assert.Equal("Spring sale", offer.Title);
            // The two OFFERTAGS records both add to the same offer, giving 'sale' and then
            // 'clearance'.
            Assert.Equal(new[] { "sale", "clearance" }, offer.Tags);
            Assert.Equal(new[] { "99.00" }, content.NewWithNewContract);
            Assert.Equal(new[] { "79.00" }, content.NewWithContractExtension);
            // Converts the manager's errors into objects that carry a description and the failing
            // field type.
            var error = Assert.Single(new ParseHelper().ConvertWelleRixParseErrorArray(manager.GetParseErrors));
            Assert.Equal("Required Field failed parse!", error.ParseErrorDescription);
            Assert.Equal(ParseDefinitionFieldTypes.MODEL, error.ParseFieldType);
        }
    }
}
