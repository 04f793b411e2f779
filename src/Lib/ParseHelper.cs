/*
 * Maps data between the web-service types and the local parsing types, and pulls a retailer's
 * product SKU out of a product URL. Inbound, a retailer is converted top-down: each parse
 * definition, then that definition's records and logic records, are copied field by field into new
 * local objects. Outbound, parse errors, statistics, parsed content and offers are copied into new
 * web-service objects. Array conversions gather items in an ArrayList or List and return them in
 * input order. The class holds no state, so its methods can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.Text.RegularExpressions;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Lib;

namespace WeldeMex.WelleRix.Lib {
  public class ParseHelper {
    /// <summary>
    /// Tries each of the retailer's regexes in row order and returns the named group result from
    /// the first one that yields a non-empty value. It returns an empty string if none does. For
    /// example, the pattern id=(?&lt;result&gt;\d+) against a URL ending in ?id=123 returns 123.
    /// Matching ignores case.
    /// </summary>
    public string ExtractRetailerProductSkuFromProductPageURL(string productURL, int retailerID) {
      DbHelper dbh = new DbHelper();
      DataTable dt = dbh.GetRegExProductIDByRetailer(retailerID);
      String value = string.Empty;
      String regularExpression = string.Empty;
      // If the retailer has no regex rows, the loop never runs and the empty initial value is
      // returned.
      for (int i = 0; i < dt.Rows.Count; i++) {
        regularExpression = dt.Rows[i]["RegEx"].ToString().Trim();
        // An invalid pattern throws in the Regex constructor and a null URL throws in Match. Both
        // cases land in the catch as an empty value, and the loop moves on to the next row.
        try {
          Regex re = new Regex(regularExpression, RegexOptions.IgnoreCase);
          // A pattern that does not match, or that has no group named result, gives an empty group
          // value.
          value = SafeCast.GetValue(re.Match(productURL).Groups["result"].Value, string.Empty);
        } catch {
          value = string.Empty;
        }
        // Stops at the first non-empty value. Later rows are never tried, so row order decides
        // between overlapping patterns.
        if (value != string.Empty) {
          break;
        }
      }
      return value;
    }

    #region ParseDefinitionConverstion
    /// <summary>
    /// Converts each retailer in input order. The input array must be non-null because the foreach
    /// has no guard.
    /// </summary>
    private Retailer[] ConvertWebServiceRetailerArray(PSCommonLib.PSWS.Retailer[] wsRetailers) {
      ArrayList prArray = new ArrayList();
      foreach (PSCommonLib.PSWS.Retailer wsRetailer in wsRetailers) {
        prArray.Add(ConvertWebServiceRetailer(wsRetailer));
      }

      // ToArray with the element type produces a typed Retailer array. An empty input gives a
      // zero-length array.
      return (Retailer[])prArray.ToArray(typeof(Retailer));
    }

    /// <summary>
    /// Builds a local retailer by converting its active parse definitions first and then copying
    /// status, ID and name. ActiveParseDefinitions must be non-null, since the array converter
    /// iterates it without a check.
    /// </summary>
    public Retailer ConvertWebServiceRetailer(PSCommonLib.PSWS.Retailer wsRetailer) {
      Retailer r = new Retailer();
      r.SetActiveParseDefinitions(ConvertWebServiceParseDefinitionArray(wsRetailer.ActiveParseDefinitions));
      r.RecordStatus = wsRetailer.RecordStatus;
      r.RetailerID = wsRetailer.RetailerID;
      r.RetailerName = wsRetailer.RetailerName;
      return r;
    }

    /// <summary>
    /// Each definition is converted in input order, including its records and logic records.
    /// </summary>
    private ParseDefinition[] ConvertWebServiceParseDefinitionArray(PSCommonLib.PSWS.ParseDefinition[] wsParseDefinitions) {
      ArrayList prArray = new ArrayList();
      foreach (PSCommonLib.PSWS.ParseDefinition pdr in wsParseDefinitions) {
        prArray.Add(ConvertWebServiceParseDefinition(pdr));
      }
      return (ParseDefinition[])prArray.ToArray(typeof(ParseDefinition));
    }

    /// <summary>
    /// The definition's logic records may be null and stay null. Its records must be non-null,
    /// because their array converter iterates them without a check.
    /// </summary>
    private ParseDefinition ConvertWebServiceParseDefinition(PSCommonLib.PSWS.ParseDefinition wsParseDefinition) {
      ParseDefinition pd = new ParseDefinition();
      pd.Genre = wsParseDefinition.Genre;
      pd.ParseDefinitionID = wsParseDefinition.ParseDefinitionID;
      pd.ParseDefinitionLogicRecords = ConvertWebServiceParseDefinitionLogicRecordArray(wsParseDefinition.ParseDefinitionLogicRecords);
      pd.ParseDefinitionName = wsParseDefinition.ParseDefinitionName;
      pd.ParseDefinitionRecords = ConvertWebServiceParseDefinitionRecordArray(wsParseDefinition.ParseDefinitionRecords);
      pd.Rank = wsParseDefinition.Rank;
      pd.RetailerID = wsParseDefinition.RetailerID;
      pd.RetailerName = wsParseDefinition.RetailerName;
      pd.ValidParse = wsParseDefinition.ValidParse;
      return pd;
    }

    /// <summary>
    /// Converts each record in input order. A null array is not accepted here, unlike the
    /// logic-record converter.
    /// </summary>
    private ParseDefinitionRecord[] ConvertWebServiceParseDefinitionRecordArray(PSCommonLib.PSWS.ParseDefinitionRecord[] wsParseDefinitionRecords) {
      ArrayList prArray = new ArrayList();
      foreach (PSCommonLib.PSWS.ParseDefinitionRecord pdr in wsParseDefinitionRecords) {
        prArray.Add(ConvertWebServiceParseDefinitionRecord(pdr));
      }
      return (ParseDefinitionRecord[])prArray.ToArray(typeof(ParseDefinitionRecord));
    }

    /// <summary>
    /// Copies every setting of a parse record into a new local record: boundaries, find and replace
    /// texts, length and value limits, cleanup and validation flags, IDs and markers.
    /// </summary>
    private ParseDefinitionRecord ConvertWebServiceParseDefinitionRecord(PSCommonLib.PSWS.ParseDefinitionRecord wsParseDefinitionRecord) {
      ParseDefinitionRecord pd = new ParseDefinitionRecord();
      pd.AppendText = wsParseDefinitionRecord.AppendText;
      pd.BeginLocationBoundary = wsParseDefinitionRecord.BeginLocationBoundary;
      pd.BeginLocationBoundaryText = wsParseDefinitionRecord.BeginLocationBoundaryText;
      pd.BeginText = wsParseDefinitionRecord.BeginText;
      pd.BeginTextPad = wsParseDefinitionRecord.BeginTextPad;
      pd.ConvertCurrency = wsParseDefinitionRecord.ConvertCurrency;
      pd.EndLocationBoundary = wsParseDefinitionRecord.EndLocationBoundary;
      pd.EndLocationBoundaryText = wsParseDefinitionRecord.EndLocationBoundaryText;
      pd.EndText = wsParseDefinitionRecord.EndText;
      pd.EndTextPad = wsParseDefinitionRecord.EndTextPad;
      pd.FieldEnrollment = wsParseDefinitionRecord.FieldEnrollment;
      pd.FindText1 = wsParseDefinitionRecord.FindText1;
      pd.FindText2 = wsParseDefinitionRecord.FindText2;
      pd.FindText3 = wsParseDefinitionRecord.FindText3;
      pd.FindText4 = wsParseDefinitionRecord.FindText4;
      pd.FindText5 = wsParseDefinitionRecord.FindText5;
      pd.IgnoreCase = wsParseDefinitionRecord.IgnoreCase;
      pd.MaximumLength = wsParseDefinitionRecord.MaximumLength;
      pd.MaximumValue = wsParseDefinitionRecord.MaximumValue;
      pd.MinimumLength = wsParseDefinitionRecord.MinimumLength;
      pd.MinimumValue = wsParseDefinitionRecord.MinimumValue;
      pd.OverrideText = wsParseDefinitionRecord.OverrideText;
      pd.ParsedData1 = wsParseDefinitionRecord.ParsedData1;
      pd.ParsedData2 = wsParseDefinitionRecord.ParsedData2;

      // The field type is the only guarded step. If reading or assigning it throws, the record
      // gets NOMATCH and the rest of the definition still converts.
      try {
        pd.ParseDefinitionField = wsParseDefinitionRecord.ParseDefinitionField;
      } catch {
        pd.ParseDefinitionField = ParseDefinitionFieldTypes.NOMATCH;
      }

      pd.ParseDefinitionID = wsParseDefinitionRecord.ParseDefinitionID;
      // This item ID is the value ParseErrorManager later reports as an error's record ID.
      pd.ParseDefinitionItemID = wsParseDefinitionRecord.ParseDefinitionItemID;
      pd.ParseDefinitionName = wsParseDefinitionRecord.ParseDefinitionName;
      pd.PrependText = wsParseDefinitionRecord.PrependText;
      pd.RegularExpression = wsParseDefinitionRecord.RegularExpression;
      pd.RemoveCharacters = wsParseDefinitionRecord.RemoveCharacters;
      pd.RemoveHTMLTags = wsParseDefinitionRecord.RemoveHTMLTags;
      pd.RemoveNumbers = wsParseDefinitionRecord.RemoveNumbers;
      pd.RemoveWhiteSpace = wsParseDefinitionRecord.RemoveWhiteSpace;
      pd.ReplaceText1 = wsParseDefinitionRecord.ReplaceText1;
      pd.ReplaceText2 = wsParseDefinitionRecord.ReplaceText2;
      pd.ReplaceText3 = wsParseDefinitionRecord.ReplaceText3;
      pd.ReplaceText4 = wsParseDefinitionRecord.ReplaceText4;
      pd.ReplaceText5 = wsParseDefinitionRecord.ReplaceText5;
      pd.RetrieveURLAndAppendData = wsParseDefinitionRecord.RetrieveURLAndAppendData;
      pd.NotExists = wsParseDefinitionRecord.NotExists;
      pd.Exists = wsParseDefinitionRecord.Exists;
      pd.SequenceID = wsParseDefinitionRecord.SequenceID;
      pd.TranslateHTMLEncoding = wsParseDefinitionRecord.TranslateHTMLEncoding;
      pd.ValidateCharacterData = wsParseDefinitionRecord.ValidateCharacterData;
      pd.ValidateDate = wsParseDefinitionRecord.ValidateDate;
      pd.ValidateNoHTMLTags = wsParseDefinitionRecord.ValidateNoHTMLTags;
      pd.ValidateNumericData = wsParseDefinitionRecord.ValidateNumericData;
      pd.ValidateURL = wsParseDefinitionRecord.ValidateURL;
      pd.ValidParse = wsParseDefinitionRecord.ValidParse;
      pd.VerifiedParsedContent = wsParseDefinitionRecord.VerifiedParsedContent;
      pd.ProductAttributeTypeID = wsParseDefinitionRecord.ProductAttributeTypeID;
      pd.ContentDestinationID = wsParseDefinitionRecord.ContentDestinationID;
      pd.ContentSourceID = wsParseDefinitionRecord.ContentSourceID;
      pd.StartMarker = wsParseDefinitionRecord.StartMarker;
      pd.EndMarker = wsParseDefinitionRecord.EndMarker;

      return pd;
    }

    /// <summary>
    /// Null in gives null out, while an empty array gives an empty array, so a missing list and an
    /// empty list stay distinct.
    /// </summary>
    private ParseDefinitionLogicRecord[] ConvertWebServiceParseDefinitionLogicRecordArray(PSCommonLib.PSWS.ParseDefinitionLogicRecord[] wsParseDefinitionLogicRecords) {
      ArrayList prArray = new ArrayList();
      if (wsParseDefinitionLogicRecords!=null) {
        foreach (PSCommonLib.PSWS.ParseDefinitionLogicRecord pdr in wsParseDefinitionLogicRecords) {
          prArray.Add(ConvertWebServiceParseDefinitionLogicRecord(pdr));
        }
      } else {
        return null;
      }
      return (ParseDefinitionLogicRecord[])prArray.ToArray(typeof(ParseDefinitionLogicRecord));
    }

    /// <summary>
    /// Copies the three logic operands, the compare type, the ID, the pre-process setting, the
    /// sequence and _Object one to one.
    /// </summary>
    private ParseDefinitionLogicRecord ConvertWebServiceParseDefinitionLogicRecord(PSCommonLib.PSWS.ParseDefinitionLogicRecord wsParseDefinitionLogicRecord) {
      ParseDefinitionLogicRecord pd = new ParseDefinitionLogicRecord();
      pd.LogicA = wsParseDefinitionLogicRecord.LogicA;
      pd.LogicB = wsParseDefinitionLogicRecord.LogicB;
      pd.LogicC = wsParseDefinitionLogicRecord.LogicC;
      pd.ParseCompareType = wsParseDefinitionLogicRecord.ParseCompareType;
      pd.ParseDefinitionLogicRecordID = wsParseDefinitionLogicRecord.ParseDefinitionLogicRecordID;
      pd.PreProcess = wsParseDefinitionLogicRecord.PreProcess;
      pd.SequenceID = wsParseDefinitionLogicRecord.SequenceID;
      pd._Object = wsParseDefinitionLogicRecord._Object;

      return pd;
    }
    #endregion

    #region WebSite_Parser Conversion
    /// <summary>
    /// Converts errors such as those returned by ParseErrorManager.GetParseErrors and keeps their
    /// order. The input must be non-null, and an empty array gives an empty array.
    /// </summary>
    public PSCommonLib.PSWS.ParseError[] ConvertWelleRixParseErrorArray(ParseError[] parseErrors) {
      ArrayList array = new ArrayList();
      foreach (ParseError parseError in parseErrors) {
        array.Add(ConvertWelleRixParseError(parseError));
      }
      return (PSCommonLib.PSWS.ParseError[])array.ToArray(typeof(PSCommonLib.PSWS.ParseError));
    }
    /// <summary>
    /// Copies each statistics field one to one into a new web-service object, with no change to any
    /// value. The input must be non-null.
    /// </summary>
    public PSCommonLib.PSWS.ParseStatistics ConvertParseStatistics(ParseStatistics input) {
      return new PSCommonLib.PSWS.ParseStatistics() {
        AlexandriaContentStoreItemID = input.AlexandriaContentStoreItemID,
        TimeToParse = input.TimeToParse,
        TimeToDownload = input.TimeToDownload,
        TimeToFetchPacket = input.TimeToFetchPacket,
        TimeGettingRetailer = input.TimeGettingRetailer,
        TimeToSaveToAlexandria = input.TimeToSaveToAlexandria,
        TimeToSaveScreenshot = input.TimeToSaveScreenshot,
        TimeSleeping = input.TimeSleeping,
        ParseDateTime = input.ParseDateTime,
        PageSize = input.PageSize,
        PlpID = input.PlpID,
        ProductMatchID = input.ProductMatchID,
        ProductUpdateID = input.ProductUpdateID,
        RetailerID = input.RetailerID,
        OriginalURL = input.OriginalURL,
        NewURL = input.NewURL,
        CrawlerID = input.CrawlerID,
        CrawlerVersion = input.CrawlerVersion,
        Country = input.Country,
        ExternalRequestIP = input.ExternalRequestIP,
        HasMAPSet = input.HasMAPSet,
        HasCompliance = input.HasCompliance,
        TotalRequestCount = input.TotalRequestCount,
        SuccessfulParseDefs = input.SuccessfulParseDefs,
        TotalCaptchaCount = input.TotalCaptchaCount,
        ParseDefTime = input.ParseDefTime,
        ScreenCaptureID = input.ScreenCaptureID,
        Reprocess = input.Reprocess,
        ScreenshotCount = input.ScreenshotCount,
        SellerConfigurationVersion = input.SellerConfigurationVersion,
        MaintenanceModeCheckRequest = input.MaintenanceModeCheckRequest,
        BatchId= input.BatchId
      };
    }
    /// <summary>
    /// Carries over the same six fields that ParseErrorManager.AddParseError fills in.
    /// </summary>
    public PSCommonLib.PSWS.ParseError ConvertWelleRixParseError(ParseError parseError) {
      return new PSCommonLib.PSWS.ParseError() {
        ParseDefinitionID = parseError.ParseDefinitionID,
        ParseDefinitionName = parseError.ParseDefinitionName,
        ParseDefinitionRecordID = parseError.ParseDefinitionRecordID,
        ParseErrorDescription = parseError.ParseErrorDescription,
        ParseFieldType = parseError.ParseFieldType,
        SequenceID = parseError.SequenceID
      };
    }
    /// <summary>
    /// Copies parsed content into a new web-service object. Most collections are assigned directly.
    /// Size, Color, Flavor, APlusContent and ProductRank go through ToArray, and the
    /// null-conditional leaves a null source as null.
    /// </summary>
    public PSCommonLib.PSWS.ParsedContentData ConvertPLParsedContentData(ParsedContentData parsedContentData) {
      PSCommonLib.PSWS.ParsedContentData parsedContentData1 = new PSCommonLib.PSWS.ParsedContentData();
      parsedContentData1.CategoryHTMLs = parsedContentData.CategoryHTMLs;
      parsedContentData1.Genres = parsedContentData.Genres;
      parsedContentData1.ListPrices = parsedContentData.ListPrices;
      parsedContentData1.PriceWOVat = parsedContentData.PriceWOVat;
      parsedContentData1.LongDescriptions = parsedContentData.LongDescriptions;
      parsedContentData1.ManufacturerPartNumbers = parsedContentData.ManufacturerPartNumbers;
      parsedContentData1.Manufacturers = parsedContentData.Manufacturers;
      parsedContentData1.Prices = parsedContentData.Prices;
      parsedContentData1.ProductImageURLs = parsedContentData.ProductImageURLs;
      parsedContentData1.QuantityInStocks = parsedContentData.QuantityInStocks;
      parsedContentData1.Rebates1 = parsedContentData.Rebates1;
      parsedContentData1.Rebates2 = parsedContentData.Rebates2;
      parsedContentData1.Discounts1 = parsedContentData.Discounts1;
      parsedContentData1.Discounts2 = parsedContentData.Discounts2;
      parsedContentData1.RetailerPartNumbers = parsedContentData.RetailerPartNumbers;
      parsedContentData1.RetailerProductIDs = parsedContentData.RetailerProductIDs;
      parsedContentData1.SalesRanks = parsedContentData.SalesRanks;
      parsedContentData1.ShippingCosts = parsedContentData.ShippingCosts;
      parsedContentData1.ShortDescriptions = parsedContentData.ShortDescriptions;
      parsedContentData1.ShortDescriptions2 = parsedContentData.ShortDescriptions2;
      parsedContentData1.ShortDescriptions3 = parsedContentData.ShortDescriptions3;
      parsedContentData1.ShortDescriptions4 = parsedContentData.ShortDescriptions4;
      parsedContentData1.ShortDescriptions5 = parsedContentData.ShortDescriptions5;
      parsedContentData1.StockDescriptions = parsedContentData.StockDescriptions;
      parsedContentData1.Upcs = parsedContentData.Upcs;
      parsedContentData1.MiscData = parsedContentData.MiscData;
      parsedContentData1.UNSPSCs = parsedContentData.UNSPSCs;
      parsedContentData1.GameDeveloperNames = parsedContentData.GameDeveloperNames;
      parsedContentData1.GameDeveloperIDs = parsedContentData.GameDeveloperIDs;
      parsedContentData1.GameFormatNames = parsedContentData.GameFormatNames;
      parsedContentData1.GameFormatIDs = parsedContentData.GameFormatIDs;
      parsedContentData1.PriceMinusRebates = parsedContentData.PriceMinusRebates;
      parsedContentData1.GameESRBRatings = parsedContentData.GameESRBRatings;
      parsedContentData1.ManufacturerProductLinks = parsedContentData.ManufacturerProductLinks;
      parsedContentData1.SeoDescriptions = parsedContentData.SeoDescriptions;
      parsedContentData1.SeoTitles = parsedContentData.SeoTitles;
      parsedContentData1.SeoKeywords = parsedContentData.SeoKeywords;
      parsedContentData1.ProductReviewAverageValues = parsedContentData.ProductReviewAverageValues;
      parsedContentData1.ProductReviewCounts = parsedContentData.ProductReviewCounts;
      parsedContentData1.ProductReviewTotalPossibles = parsedContentData.ProductReviewTotalPossibles;
      parsedContentData1.Attributes = parsedContentData.Attributes;
      parsedContentData1.Models = parsedContentData.Models;
      parsedContentData1.Size = parsedContentData.Size?.ToArray();
      parsedContentData1.Color = parsedContentData.Color?.ToArray();
      parsedContentData1.Flavor = parsedContentData.Flavor?.ToArray();
      parsedContentData1.APlusContent = parsedContentData.APlusContent?.ToArray();
      parsedContentData1.ProductRank = parsedContentData.ProductRank?.ToArray();
      parsedContentData1.HTML = parsedContentData.HTML;

      // Offers are converted only when present, because ConvertPLOffersData iterates its list
      // without a null check. Otherwise the target keeps the Offers value its constructor gave it.
      if(parsedContentData.Offers != null) {
        parsedContentData1.Offers = ConvertPLOffersData(parsedContentData.Offers);
      }

      return parsedContentData1;
    }

    /// <summary>
    /// Converts offers in list order. The list must be non-null, and ConvertPLParsedContentData
    /// guards that case before calling.
    /// </summary>
    public PSCommonLib.PSWS.Offer[] ConvertPLOffersData(List<Offer> parsedOffers) {
      List<PSCommonLib.PSWS.Offer> offers = new List<PSCommonLib.PSWS.Offer> { };
      foreach(var offer in parsedOffers) {
        offers.Add(ConvertPLOfferData(offer));
      }

      return offers.ToArray();
    }

    /// <summary>
    /// Copies offer fields one to one. Tags become an array, and a null Tags list stays null
    /// instead of becoming an empty array.
    /// </summary>
    public PSCommonLib.PSWS.Offer ConvertPLOfferData(Offer parsedOffer) {
      var offer = new PSCommonLib.PSWS.Offer();
      offer.Details = parsedOffer.Details;
      offer.EndDate = parsedOffer.EndDate;
      offer.IsProductSpecific = parsedOffer.IsProductSpecific;
      offer.LandingPage = parsedOffer.LandingPage;
      offer.Restrictions = parsedOffer.Restrictions;
      offer.StartDate = parsedOffer.StartDate;
      if (parsedOffer.Tags != null) {
        offer.Tags = parsedOffer.Tags.ToArray();
      } else {
        offer.Tags =null;
      }
      offer.Title = parsedOffer.Title;
      offer.LinkToOfferDetails = parsedOffer.LinkToOfferDetails;

      return offer;
    }
    #endregion
  }
}
