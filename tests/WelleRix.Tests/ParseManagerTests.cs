using System.Globalization;
using System.Threading;
using WeldeMex.WelleRix;
using WeldeMex.WelleRix.Types;
using Xunit;

namespace WelleRix.Tests
{
    public class ParseManagerTests
    {
        public ParseManagerTests()
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        }

        [Fact]
        public void ParseWithDefinitionFillsContentAndMetadata()
        {
            var page = "<html><head><title>Widget</title><meta name=\"description\" content=\"A widget\"></head><body><span id=\"price\">$19.99</span></body></html>";
            var definition = new ParseDefinition
            {
                ParseDefinitionName = "product",
                ParseDefinitionRecords = new[]
                {
                    new ParseDefinitionRecord
                    {
                        ParseDefinitionField = ParseDefinitionFieldTypes.PRICE,
                        FieldEnrollment = FieldEnrollmentTypes.Required,
                        RegularExpression = "<span id=\"price\">\\$(?<result>[\\d.]+)</span>"
                    }
                }
            };
            var manager = new ParseManager();

            manager.Parse(page, definition);

            var content = manager.GetParsedContent._ParsedContentData;
            Assert.Equal(new[] { "19.99" }, content.Prices);
            Assert.Equal("Widget", content.HtmlTitle);
            Assert.Equal("A widget", content.MetaDescription);
            Assert.Single(manager.ParseDefinitionStats);
        }
    }
}
