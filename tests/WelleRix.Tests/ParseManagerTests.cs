/*
 * Runs ParseManager over small HTML snippets with hand-built ParseDefinitions and checks the
 * gathered content, the validity flags on each record and definition, the list of passing
 * definitions and the logged errors. Every test makes its own manager, so no parsed state is
 * shared between tests except where a test reuses definition objects on purpose. xunit builds a
 * new instance for each test, so the constructor's culture setting is in place before every parse.
 */
using System.Globalization;
using System.Linq;
using System.Threading;
using WeldeMex.WelleRix;
using WeldeMex.WelleRix.Types;
using Xunit;

namespace WelleRix.Tests
{
    /// <summary>Parse definitions over a product page; the regex and text helpers crawlers call.</summary>
    public class ParseManagerTests
    {
        /// <summary>
        /// "Blue &amp;amp; Red" inside a bold tag, followed by two spaces, makes the
        /// SHORTDESCRIPTION record strip tags, decode the entity and collapse whitespace to reach
        /// "Blue &amp; Red Widget". The page has no "UPC:" text, so the optional UPC record must
        /// fail.
        /// </summary>
        private const string Page =
            "<html><head><title>Widget</title><meta name=\"description\" content=\"A widget\"><meta property=\"og:title\" content=\"OG Widget\">" +
            "<link rel=\"canonical\" href=\"https://shop.example/widget\"></head><body><h1 class=\"name\"><b>Blue &amp; Red</b>  Widget</h1>" +
            "<span id=\"price\">$19.99</span><div id=\"specs\">Model: WX-100<br>Colour: blue</div></body></html>";

        public ParseManagerTests()
        {
            // Fixes the thread culture, so that values such as "19.99" and "1,299.50" are read
            // with '.' as the decimal point on any machine.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        }

        /// <summary>
        /// Each definition gets a fresh Guid, so ParseDefinitionStats can tell the definitions
        /// apart by ID.
        /// </summary>
        private static ParseDefinition Definition(string name, params ParseDefinitionRecord[] records)
            => new ParseDefinition { ParseDefinitionID = System.Guid.NewGuid(), ParseDefinitionName = name, ParseDefinitionRecords = records };

        [Fact]
        public void ParseAppliesEveryRecordAndOnlyPassingDefinitionsAddContent()
        {
            // The NOMATCH record stores the specs div under destination 2. The MFGPARTNUMBER
            // record comes after it and reads source 2, so its regex only sees "Model:
            // WX-100<br>Colour: blue".
            var product = Definition("product",
                new ParseDefinitionRecord { ParseDefinitionField = ParseDefinitionFieldTypes.PRICE, FieldEnrollment = FieldEnrollmentTypes.Required, RegularExpression = "<span id=\"price\">\\$(?<result>[\\d.]+)</span>" },
                new ParseDefinitionRecord { ParseDefinitionField = ParseDefinitionFieldTypes.SHORTDESCRIPTION, FieldEnrollment = FieldEnrollmentTypes.Required, BeginText = "<h1 class=\"name\">", EndText = "</h1>", RemoveHTMLTags = true, TranslateHTMLEncoding = true },
                new ParseDefinitionRecord { ParseDefinitionField = ParseDefinitionFieldTypes.UPC, FieldEnrollment = FieldEnrollmentTypes.Optional, RegularExpression = "UPC: (?<result>\\d+)" },
                new ParseDefinitionRecord { ParseDefinitionField = ParseDefinitionFieldTypes.NOMATCH, FieldEnrollment = FieldEnrollmentTypes.Ignore, BeginText = "<div id=\"specs\">", EndText = "</div>", ContentDestinationID = 2 },
                new ParseDefinitionRecord { ParseDefinitionField = ParseDefinitionFieldTypes.MFGPARTNUMBER, FieldEnrollment = FieldEnrollmentTypes.Required, ContentSourceID = 2, RegularExpression = "Model: (?<result>[\\w-]+)" });
            // The optional PRICE record matches "$19.99", but the required STOCK record finds
            // nothing. The whole definition therefore fails, and its price must not be added a
            // second time.
            var failing = Definition("failing",
                new ParseDefinitionRecord { ParseDefinitionField = ParseDefinitionFieldTypes.PRICE, FieldEnrollment = FieldEnrollmentTypes.Optional, RegularExpression = "\\$(?<result>[\\d.]+)" },
                new ParseDefinitionRecord { ParseDefinitionField = ParseDefinitionFieldTypes.STOCK, FieldEnrollment = FieldEnrollmentTypes.Required, RegularExpression = "In stock: (?<result>\\d+)" });
            var manager = new ParseManager { ParseDefinitions = new[] { product, failing } };

            manager.Parse(Page);

            var content = manager.GetParsedContent._ParsedContentData;
            Assert.Equal(new[] { "19.99" }, content.Prices);
            Assert.Equal(new[] { "Blue & Red Widget" }, content.ShortDescriptions);
            Assert.Equal(new[] { "WX-100" }, content.ManufacturerPartNumbers);
            // An optional record that finds nothing adds no value and does not fail its
            // definition.
            Assert.True(content.Upcs == null || content.Upcs.Length == 0);
            Assert.True(product.ValidParse);
            // Index 2 is the UPC record; it is marked invalid on its own.
            Assert.False(product.ParseDefinitionRecords[2].ValidParse);
            Assert.False(failing.ValidParse);
            // Only the definition that passed is listed.
            Assert.Equal(new[] { product.ParseDefinitionID }, manager.ParseDefinitionStats);
            // Only the failed required STOCK record is logged as an error; the failed optional UPC
            // record is not.
            var error = Assert.Single(manager.GetParseErrors);
            Assert.Equal(ParseDefinitionFieldTypes.STOCK, error.ParseFieldType);
            // The title, meta description, og:title and canonical link are read from the head even
            // though no record asks for them.
            Assert.Equal("Widget", content.HtmlTitle);
            Assert.Equal("A widget", content.MetaDescription);
            Assert.Equal("OG Widget", content.OpenGraphTitle);
            Assert.Equal("https://shop.example/widget", content.CanonicalUrl);
        }

        /// <summary>
        /// Traces: "&lt;b&gt;1,299.50&lt;/b&gt;" loses its tags and its comma, giving "1299.50",
        /// which is numeric and valid. "abc" is not numeric, so the record is invalid with an empty
        /// value. "12" is numeric but shorter than a MinimumLength of 3; -1 turns the length check
        /// off.
        /// </summary>
        [Theory]
        [InlineData("<b>1,299.50</b>", true, false, "1299.50")]
        [InlineData("abc", false, false, "")]
        [InlineData("12", false, true, "")]
        public void RecordRulesCleanAndCheckTheValue(string cell, bool numeric, bool tooShort, string expected)
        {
            var record = new ParseDefinitionRecord
            {
                ParseDefinitionField = ParseDefinitionFieldTypes.PRICE,
                FieldEnrollment = FieldEnrollmentTypes.Required,
                BeginText = "<td>",
                EndText = "</td>",
                RemoveHTMLTags = true,
                FindText1 = ",",
                ReplaceText1 = "",
                ValidateNumericData = true,
                MinimumLength = tooShort ? 3 : -1
            };
            var manager = new ParseManager();

            manager.Parse("<td>" + cell + "</td>", Definition("rules", record));

            Assert.Equal(numeric && !tooShort, record.ValidParse);
            // A failed check leaves VerifiedParsedContent empty rather than holding the raw cell.
            Assert.Equal(expected, record.VerifiedParsedContent);
        }

        [Fact]
        public void ConvertCurrencyRecordOnTextThatIsNoAmountFailsOnlyItself()
        {
            // Captures "1.299,00 EUR" with ConvertCurrency set.
            var euro = new ParseDefinitionRecord { ParseDefinitionField = ParseDefinitionFieldTypes.LISTPRICE, FieldEnrollment = FieldEnrollmentTypes.Optional, RegularExpression = "Preis: (?<result>[^<]+)", ConvertCurrency = true };
            var first = Definition("euro",
                new ParseDefinitionRecord { ParseDefinitionField = ParseDefinitionFieldTypes.PRICE, FieldEnrollment = FieldEnrollmentTypes.Required, RegularExpression = "\\$(?<result>[\\d.]+)" }, euro);
            var later = Definition("later",
                new ParseDefinitionRecord { ParseDefinitionField = ParseDefinitionFieldTypes.SHORTDESCRIPTION, FieldEnrollment = FieldEnrollmentTypes.Required, BeginText = "<h1>", EndText = "</h1>" });
            var manager = new ParseManager { ParseDefinitions = new[] { first, later } };

            manager.Parse("<h1>Widget</h1><span>$19.99</span><p>Preis: 1.299,00 EUR</p>");

            // Only the optional currency record fails; its definition still passes on the required
            // price.
            Assert.False(euro.ValidParse);
            // Both definitions pass, in order, so the failed record stopped neither its own
            // definition nor the later one.
            Assert.Equal(new[] { first.ParseDefinitionID, later.ParseDefinitionID }, manager.ParseDefinitionStats);
            Assert.Equal(new[] { "19.99" }, manager.GetParsedContent._ParsedContentData.Prices);
            Assert.Equal(new[] { "Widget" }, manager.GetParsedContent._ParsedContentData.ShortDescriptions);
        }

        [Fact]
        public void REv2RecordsYieldEveryMatchAsOneValueEach()
        {
            // The "!REv2" prefix makes every match a separate value instead of only the first.
            var record = new ParseDefinitionRecord { ParseDefinitionField = ParseDefinitionFieldTypes.PRODUCTIMAGEPATH, FieldEnrollment = FieldEnrollmentTypes.Optional, RegularExpression = "!REv2<img src=\"(?<result>[^\"]+)\"" };
            var manager = new ParseManager();

            manager.Parse("<img src=\"/a.jpg\"><img src=\"/b.jpg\">", Definition("images", record));

            Assert.Equal(new[] { "/a.jpg", "/b.jpg" }, record.VerifiedParsedContentList);
            // PRODUCTIMAGEPATH values land in ProductImageURLs in match order.
            Assert.Equal(new[] { "/a.jpg", "/b.jpg" }, manager.GetParsedContent._ParsedContentData.ProductImageURLs);
        }

        [Fact]
        public void OffersOfAnEarlierPageAreNotAddedAgain()
        {
            var definition = Definition("offers",
                new ParseDefinitionRecord { ParseDefinitionField = ParseDefinitionFieldTypes.PRICE, FieldEnrollment = FieldEnrollmentTypes.Required, RegularExpression = "\\$(?<result>[\\d.]+)" },
                new ParseDefinitionRecord { ParseDefinitionField = ParseDefinitionFieldTypes.OFFERTITLE, FieldEnrollment = FieldEnrollmentTypes.Optional, RegularExpression = "!REv2<li class=\"offer\">(?<result>[^<]+)</li>" });
            // A throwaway manager parses a page with two offers using the same definition objects
            // that are reused below.
            new ParseManager().Parse("<span>$19.99</span><ul><li class=\"offer\">10% off</li><li class=\"offer\">Free gift</li></ul>", definition);
            var manager = new ParseManager();

            // This page has a price but no offer items.
            manager.Parse("<span>$24.99</span>", definition);

            // Offer titles left on the shared record objects by the earlier parse must not be
            // turned into offers again.
            Assert.Empty(manager.GetParsedContent.Offers);
            Assert.Equal(new[] { "24.99" }, manager.GetParsedContent._ParsedContentData.Prices);
        }

        [Fact]
        public void OptionalProductSpecificRecordThatFindsNothingKeepsTheOffer()
        {
            var manager = new ParseManager();

            // The OFFERISPRODUCTSPECIFIC record is optional and finds nothing on this page.
            manager.Parse("<span>$19.99</span><p class=\"offer\">10% off</p>", Definition("offer",
                new ParseDefinitionRecord { ParseDefinitionField = ParseDefinitionFieldTypes.PRICE, FieldEnrollment = FieldEnrollmentTypes.Required, RegularExpression = "\\$(?<result>[\\d.]+)" },
                new ParseDefinitionRecord { ParseDefinitionField = ParseDefinitionFieldTypes.OFFERTITLE, FieldEnrollment = FieldEnrollmentTypes.Optional, RegularExpression = "<p class=\"offer\">(?<result>[^<]+)</p>" },
                new ParseDefinitionRecord { ParseDefinitionField = ParseDefinitionFieldTypes.OFFERISPRODUCTSPECIFIC, FieldEnrollment = FieldEnrollmentTypes.Optional, RegularExpression = "Product specific: (?<result>\\w+)" }));

            var offer = Assert.Single(manager.GetParsedContent.Offers);
            // The offer is kept, and the test expects IsProductSpecific to be true when no value
            // was found.
            Assert.Equal(("10% off", true), (offer.Title, offer.IsProductSpecific));
        }

        [Fact]
        public void AttemptRegexesReturnsFirstNonBlankResultWithoutTags()
        {
            var manager = new ParseManager();

            // The "Cost:" pattern finds nothing, so the second one is tried. Its lazy match up to
            // "</p>" captures "<b>12.99</b>\n\n now", and tags and the blank lines are removed to
            // give "12.99 now".
            var value = manager.AttemptRegexes("<p>Price: <b>12.99</b>\n\n now</p>", new[] { "Cost: (?<result>.+)", "Price: (?<result>.+?)</p>" });

            Assert.Equal("12.99 now", value);
        }

        [Fact]
        public void UniqueReviewIdsAreBuiltFromNameInitialsAndLocation()
        {
            var manager = new ParseManager();

            // The name is followed by the upper-cased first letter of each word: "great value,
            // fast delivery" gives GVFD.
            Assert.Equal("BobGVFD", manager.GenerateUniqueReviewIDFromDateAndReviewText("Bob", "great value, fast delivery"));
            // When a location is passed, it follows the initials.
            Assert.Equal("BobGVParis", manager.GenerateUniqueReviewIDFromDateAndReviewText("Bob", "great value", "Paris"));
            // Twelve words give only ten letters, A to J, so the initials stop at ten.
            Assert.Equal("AnnABCDEFGHIJ", manager.GenerateUniqueReviewIDFromDateAndReviewText("Ann", "a b c d e f g h i j k l"));
        }
    }
}
