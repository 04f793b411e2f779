using System.Globalization;
using System.Linq;
using System.Threading;
using WeldeMex.WelleRix;
using WeldeMex.WelleRix.Types;
using Xunit;

namespace WelleRix.Tests
{
    [Collection("StandInData")]
    public class ProductRecordTests
    {
        public ProductRecordTests()
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        }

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

            Assert.Equal(1019.99m, product.Price);
            Assert.Equal("Acme Widget 3000", product.ShortDescription);
            Assert.Equal("In Stock", product.RetailerShippingEstimate);
            Assert.Equal("AW-3000", product.ManufacturerPartNumber);
            Assert.True(product.IsValid, product.ReasonFailedParse);
        }

        [Fact]
        public void LoadDataTurnsMarketplaceOffersIntoSellers()
        {
            var manager = new ParseManager();
            manager.ParseSearsMarketplaceRetailers(MarketplaceTests.SearsPage, out _, null, StandInDataFixture.ProductId, StandInDataFixture.SearsId);
            var product = new ProductParseHelper();

            product.LoadData(manager.GetParsedContent._ParsedContentData, StandInDataFixture.SearsId, 2000);

            var sellers = product.MarketPlaceSellers;
            Assert.Equal(new[] { "S1|Acme", "S2|Bob" }, sellers.Select(s => s.MarketPlaceSellerUniqueID));
            Assert.Equal(new[] { 19.99m, 25.00m }, sellers.Select(s => s.MarketPlaceSellerPrice));
            Assert.Equal(new[] { false, true }, sellers.Select(s => s.IsBasketPrice));
            Assert.Equal(new[] { 4.99m, -1m }, sellers.Select(s => s.ShippingCost));
            Assert.Equal(new[] { "In Stock", "Ships in 2 days" }, sellers.Select(s => s.MarketPlaceSellerShippingEstimateText));
            Assert.Equal(new[] { "NEW", "USED" }, sellers.Select(s => s.ProductConditionType.ToString()));
            Assert.Equal(-1m, product.ShippingCost);
            Assert.Equal(ProductConditionTypes.NEW, product.ProductConditionType);
            Assert.True(product.IsValid, product.ReasonFailedParse);
        }
    }
}
