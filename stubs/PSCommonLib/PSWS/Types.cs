/*
 * Stand-in for the data types of the WeldeMex.PSCommonLib.PSWS web-service proxy (PLWS, not to be
 * had). Like a web reference's generated proxy, these files are compiled into the library that
 * uses them (src/WelleRix.csproj links stubs/PSCommonLib/PSWS), so the members that
 * Lib/ParseHelper.cs copies to and from the project's twins carry the project's own enums.
 */
using System;
using WeldeMex.WelleRix.Types;

namespace WeldeMex.PSCommonLib.PSWS
{
    public enum CountryTypes
    {
        US, UnitedStates, United_States, usa, CA, Canada, Mx, BR, UnitedKingdom, Germany, FR, ES, Spain, Italy, AMAZONITALY,
        India, JP, CN, AU, eBayAU, AmazonAE, eSA = 101, AMAZON_NL = 102, AMAZON_NL_SECONDARY = 103
    }

    public class Retailer
    {
        public int RetailerID { get; set; }
        public string RetailerName { get; set; }
        public object RecordStatus { get; set; }
        public ParseDefinition[] ActiveParseDefinitions { get; set; }
    }

    public class ParseDefinition
    {
        public Guid ParseDefinitionID { get; set; }
        public string ParseDefinitionName { get; set; }
        public int RetailerID { get; set; }
        public string RetailerName { get; set; }
        public int Rank { get; set; }
        public GenreTypes Genre { get; set; }
        public bool ValidParse { get; set; }
        public ParseDefinitionRecord[] ParseDefinitionRecords { get; set; }
        public ParseDefinitionLogicRecord[] ParseDefinitionLogicRecords { get; set; }
    }

    public class ParseDefinitionLogicRecord
    {
        public int ParseDefinitionLogicRecordID { get; set; }
        public int SequenceID { get; set; }
        public bool PreProcess { get; set; }
        public string LogicA { get; set; }
        public string LogicB { get; set; }
        public string LogicC { get; set; }
        public string _Object { get; set; }
        public CompareOperatorTypes ParseCompareType { get; set; }
    }

    public class ParseDefinitionRecord
    {
        public Guid ParseDefinitionID { get; set; }
        public string ParseDefinitionName { get; set; }
        public int ParseDefinitionItemID { get; set; }
        public int SequenceID { get; set; }
        public FieldEnrollmentTypes FieldEnrollment { get; set; }
        public ParseDefinitionFieldTypes ParseDefinitionField { get; set; }
        public int ProductAttributeTypeID { get; set; }
        public int ContentSourceID { get; set; }
        public int ContentDestinationID { get; set; }
        public string StartMarker { get; set; }
        public string EndMarker { get; set; }
        public string BeginText { get; set; }
        public int BeginTextPad { get; set; }
        public string EndText { get; set; }
        public int EndTextPad { get; set; }
        public int BeginLocationBoundary { get; set; }
        public string BeginLocationBoundaryText { get; set; }
        public int EndLocationBoundary { get; set; }
        public string EndLocationBoundaryText { get; set; }
        public string RegularExpression { get; set; }
        public bool IgnoreCase { get; set; }
        public string FindText1 { get; set; }
        public string FindText2 { get; set; }
        public string FindText3 { get; set; }
        public string FindText4 { get; set; }
        public string FindText5 { get; set; }
        public string ReplaceText1 { get; set; }
        public string ReplaceText2 { get; set; }
        public string ReplaceText3 { get; set; }
        public string ReplaceText4 { get; set; }
        public string ReplaceText5 { get; set; }
        public string PrependText { get; set; }
        public string AppendText { get; set; }
        public string OverrideText { get; set; }
        public bool RemoveHTMLTags { get; set; }
        public bool RemoveWhiteSpace { get; set; }
        public bool RemoveNumbers { get; set; }
        public bool RemoveCharacters { get; set; }
        public bool TranslateHTMLEncoding { get; set; }
        public bool ConvertCurrency { get; set; }
        public bool RetrieveURLAndAppendData { get; set; }
        public bool Exists { get; set; }
        public bool NotExists { get; set; }
        public bool ValidateNumericData { get; set; }
        public bool ValidateCharacterData { get; set; }
        public bool ValidateURL { get; set; }
        public bool ValidateDate { get; set; }
        public bool ValidateNoHTMLTags { get; set; }
        public int MinimumLength { get; set; }
        public int MaximumLength { get; set; }
        public int MinimumValue { get; set; }
        public int MaximumValue { get; set; }
        public string ParsedData1 { get; set; }
        public string ParsedData2 { get; set; }
        public string VerifiedParsedContent { get; set; }
        public bool ValidParse { get; set; }
    }

    public class ParseError
    {
        public Guid ParseDefinitionID { get; set; }
        public string ParseDefinitionName { get; set; }
        public int ParseDefinitionRecordID { get; set; }
        public string ParseErrorDescription { get; set; }
        public ParseDefinitionFieldTypes ParseFieldType { get; set; }
        public int SequenceID { get; set; }
    }

    public class ParseStatistics
    {
        public long AlexandriaContentStoreItemID { get; set; }
        public long TimeToParse { get; set; }
        public long TimeToDownload { get; set; }
        public long TimeToFetchPacket { get; set; }
        public long TimeGettingRetailer { get; set; }
        public long TimeToSaveToAlexandria { get; set; }
        public long TimeToSaveScreenshot { get; set; }
        public long TimeSleeping { get; set; }
        public DateTime ParseDateTime { get; set; }
        public int PageSize { get; set; }
        public int PlpID { get; set; }
        public int ProductMatchID { get; set; }
        public int ProductUpdateID { get; set; }
        public int RetailerID { get; set; }
        public string OriginalURL { get; set; }
        public string NewURL { get; set; }
        public string CrawlerID { get; set; }
        public string CrawlerVersion { get; set; }
        public WeldeMex.PSCommonLib.Types.CountryTypes Country { get; set; }
        public string ExternalRequestIP { get; set; }
        public bool HasMAPSet { get; set; }
        public bool HasCompliance { get; set; }
        public int TotalRequestCount { get; set; }
        public int SuccessfulParseDefs { get; set; }
        public int TotalCaptchaCount { get; set; }
        public long ParseDefTime { get; set; }
        public int ScreenCaptureID { get; set; }
        public bool Reprocess { get; set; }
        public int ScreenshotCount { get; set; }
        public int SellerConfigurationVersion { get; set; }
        public bool MaintenanceModeCheckRequest { get; set; }
        public Guid BatchId { get; set; }
    }

    public class Offer
    {
        public string Title { get; set; }
        public string Details { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public string LandingPage { get; set; }
        public string Restrictions { get; set; }
        public string[] Tags { get; set; }
        public bool IsProductSpecific { get; set; }
        public string LinkToOfferDetails { get; set; }
    }

    public class ParsedContentData
    {
        public string HTML { get; set; }
        public Offer[] Offers { get; set; }
        public string[] APlusContent { get; set; }
        public string[] Attributes { get; set; }
        public string[] CategoryHTMLs { get; set; }
        public string[] Color { get; set; }
        public string[] Discounts1 { get; set; }
        public string[] Discounts2 { get; set; }
        public string[] Flavor { get; set; }
        public string[] GameDeveloperIDs { get; set; }
        public string[] GameDeveloperNames { get; set; }
        public string[] GameESRBRatings { get; set; }
        public string[] GameFormatIDs { get; set; }
        public string[] GameFormatNames { get; set; }
        public string[] Genres { get; set; }
        public string[] ListPrices { get; set; }
        public string[] LongDescriptions { get; set; }
        public string[] ManufacturerPartNumbers { get; set; }
        public string[] ManufacturerProductLinks { get; set; }
        public string[] Manufacturers { get; set; }
        public string[] MiscData { get; set; }
        public string[] Models { get; set; }
        public string[] PriceMinusRebates { get; set; }
        public string[] Prices { get; set; }
        public string[] PriceWOVat { get; set; }
        public string[] ProductImageURLs { get; set; }
        public string[] ProductRank { get; set; }
        public string[] ProductReviewAverageValues { get; set; }
        public string[] ProductReviewCounts { get; set; }
        public string[] ProductReviewTotalPossibles { get; set; }
        public string[] QuantityInStocks { get; set; }
        public string[] Rebates1 { get; set; }
        public string[] Rebates2 { get; set; }
        public string[] RetailerPartNumbers { get; set; }
        public string[] RetailerProductIDs { get; set; }
        public string[] SalesRanks { get; set; }
        public string[] SeoDescriptions { get; set; }
        public string[] SeoKeywords { get; set; }
        public string[] SeoTitles { get; set; }
        public string[] ShippingCosts { get; set; }
        public string[] ShortDescriptions { get; set; }
        public string[] ShortDescriptions2 { get; set; }
        public string[] ShortDescriptions3 { get; set; }
        public string[] ShortDescriptions4 { get; set; }
        public string[] ShortDescriptions5 { get; set; }
        public string[] Size { get; set; }
        public string[] StockDescriptions { get; set; }
        public string[] UNSPSCs { get; set; }
        public string[] Upcs { get; set; }
    }

    public class Product
    {
        public string ShortDescription { get; set; }
        public string ManufacturerPartNumber { get; set; }
        public string Barcode { get; set; }
        public string Brand { get; set; }
        public Manufacturer Manufacturer { get; set; }
        public _ManufacturerPartNumber[] AlternateManufacturerPartNumbers { get; set; }
        public Category[] Category { get; set; }
        public ProductAttribute[] ProductAttribute { get; set; }
        public SellersStats SellersStats { get; set; }
    }

    public class Manufacturer
    {
        public int ManufacturerID { get; set; }
        public string ManufacturerName { get; set; }
    }

    public class _ManufacturerPartNumber
    {
        public string ManufacturerPartNumber { get; set; }
    }

    public class Category
    {
        public string CategoryName { get; set; }
        public Category ChildCategory { get; set; }
    }

    public class ProductAttribute
    {
        public string ProductAttributeName { get; set; }
        public string ProductAttributeTypeName { get; set; }
    }

    public class SellersStats
    {
        public decimal AverageSellerBasePrice { get; set; }
    }
}
