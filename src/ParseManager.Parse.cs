/*
 * Turns a retailer product page into collected content by running configured parse definitions
 * over it. Parse(string) first records page-level metadata from an HTML parser. It then walks each
 * definition's records in order, picks one of five content slots as input for each record, and
 * hands that input to ParseField or ParseFieldAdvanced, which can fill the other slots for later
 * records. A definition whose required records all parsed, and which had at least one success,
 * adds its values and any promotional offers to the shared ParsedContent, which keeps growing
 * across calls. Helpers format seller-keyed price and shipping values, run lists of regular
 * expressions under a two-minute timeout, build review identifiers, and turn relative review dates
 * and Spanish or German month names into English forms.
 */
using System;
using System.Linq;
using System.Text;
using System.Web;
using System.Data.SqlClient;

using System.Xml.XPath;
using System.Xml.Serialization;
using System.Collections.Concurrent;
using System.Collections.Generic;

using System.Net.Http;
using System.Net.Http.Headers;

using System.Text.RegularExpressions;

using WeldeMex.PSCommonLib.Log;
using WeldeMex.PSCommonLib.Types;

using WeldeMex.InternetDataAccess;

using WeldeMex.WelleRix.Types;
using WeldeMex.WelleRix.Lib;

using WeldeMex.PSCommonLib.PSWS;
using System.Runtime.Serialization.Json;
using Scrapper = WeldeMex.WelleRix;
using ParseError = WeldeMex.WelleRix.Types.ParseError;
using ParseDefinition = WeldeMex.WelleRix.Types.ParseDefinition;
using ParseDefinitionRecord = WeldeMex.WelleRix.Types.ParseDefinitionRecord;
using Offer = WeldeMex.WelleRix.Types.Offer;


namespace WeldeMex.WelleRix
{
    public partial class ParseManager
    {
        #region Public Parse Methods

        /// <summary>
        /// Builds an identifier by appending to reviewName the upper-cased first letters of up to
        /// the first ten whitespace-separated words of reviewText. For example "Bob" with "great
        /// value, fast delivery" gives "BobGVFD". When the text starts with whitespace the first
        /// split item is empty, neither branch runs, and only reviewName is returned.
        /// </summary>
        public string GenerateUniqueReviewIDFromDateAndReviewText(string reviewName, string reviewText)
        {
            StringBuilder stbReviewIDFromText = new StringBuilder();
            // Splitting on runs of whitespace leaves empty items only at the ends, which is why
            // each word is checked before its first character is read.
            string[] arrReviewText = Regex.Split(reviewText, @"\s+");
            // Ten or more words take this branch and contribute only ten initials, so texts that
            // share their first ten words give the same identifier.
            if (arrReviewText.Length > 9 && arrReviewText[0].ToString().Length != 0)
            {
                for (int i = 0; i < 10; i++)
                {
                    if (!string.IsNullOrEmpty(arrReviewText[i].ToString()))
                    {
                        stbReviewIDFromText.Append(arrReviewText[i][0].ToString().ToUpper());
                    }
                }
            }
            else
            {
                // With fewer than ten words, each non-empty word contributes one initial.
                if (arrReviewText.Length < 10 && arrReviewText[0].ToString().Length != 0)
                {
                    for (int i = 0; i < arrReviewText.Length; i++)
                    {
                        if (!string.IsNullOrEmpty(arrReviewText[i].ToString()))
                        {
                            stbReviewIDFromText.Append(arrReviewText[i][0].ToString().ToUpper());
                        }
                    }
                }
            }
            Regex.Replace(reviewText, @"\s+", "");
            return string.Format("{0}{1}", reviewName, stbReviewIDFromText.ToString());
        }

        /// <summary>
        /// Uses the same initials scheme as the two-argument overload, with reviewLocation appended
        /// after the initials: "Bob", "great value", "Paris" gives "BobGVParis".
        /// </summary>
        public string GenerateUniqueReviewIDFromDateAndReviewText(string reviewName, string reviewText, string reviewLocation)
        {
            StringBuilder stbReviewIDFromText = new StringBuilder();
            string[] arrReviewText = Regex.Split(reviewText, @"\s+");
            if (arrReviewText.Length > 9 && arrReviewText[0].ToString().Length != 0)
            {
                for (int i = 0; i < 10; i++)
                {
                    if (!string.IsNullOrEmpty(arrReviewText[i].ToString()))
                    {
                        stbReviewIDFromText.Append(arrReviewText[i][0].ToString().ToUpper());
                    }
                }
            }
            else
            {
                if (arrReviewText.Length < 10 && arrReviewText[0].ToString().Length != 0)
                {
                    for (int i = 0; i < arrReviewText.Length; i++)
                    {
                        if (!string.IsNullOrEmpty(arrReviewText[i].ToString()))
                        {
                            stbReviewIDFromText.Append(arrReviewText[i][0].ToString().ToUpper());
                        }
                    }
                }
            }
            Regex.Replace(reviewText, @"\s+", "");
            return string.Format("{0}{1}{2}", reviewName, stbReviewIDFromText.ToString(), reviewLocation);
        }

        /// <summary>
        /// Rewrites a relative date such as "3 days ago" as an absolute local date-time string,
        /// taking the first token as the count and the second as the unit. "2 weeks ago" subtracts
        /// 14 days from now. A unit that contains none of hour, day, week or month, such as
        /// "minutes", returns the input unchanged. The result is DateTime.ToString in the current
        /// culture.
        /// </summary>
        private string ConvertToDateFromTimeAgo(string reviewDate)
        {
            DateTime currentDateTime = DateTime.Now;
            // The input needs at least two tokens: a single word such as "yesterday" has no second
            // item and indexing it throws, and a non-numeric count makes Convert.ToInt16 throw.
            string[] timeAgoSplitArray = Regex.Split(reviewDate, @"\s+");
            string timeAgo = timeAgoSplitArray[1];

            // Contains matches singular and plural alike, so "1 hour ago" and "5 hours ago" both
            // land here.
            if (timeAgo.Contains("hour"))
            {
                int hour = Convert.ToInt16(timeAgoSplitArray[0]);
                reviewDate = currentDateTime.AddHours(-hour).ToString();
            }
            else if (timeAgo.Contains("day"))
            {
                int day = Convert.ToInt16(timeAgoSplitArray[0]);
                reviewDate = currentDateTime.AddDays(-day).ToString();
            }
            else if (timeAgo.Contains("week"))
            {
                int week = Convert.ToInt16(timeAgoSplitArray[0]);
                reviewDate = currentDateTime.AddDays(-week * 7).ToString();
            }
            else if (timeAgo.Contains("month"))
            {
                int month = Convert.ToInt16(timeAgoSplitArray[0]);
                reviewDate = currentDateTime.AddMonths(-month).ToString();
            }
            return reviewDate;
        }

        /// <summary>
        /// Uses seller ID 0 and an empty seller name; all other setup is shared with the
        /// two-argument constructor.
        /// </summary>
        public ParseManager()
            : this(0, string.Empty)
        {
        }

        #endregion Public Parse Methods

        #region local variables
        /// <summary>
        /// Working content slots 2 to 5. ParseField receives them by ref, so one record can store
        /// extracted text that a later record in the same definition reads by setting its
        /// ContentSourceID. Parse(string) clears them at the start of every definition.
        /// </summary>
        private string _content2 = string.Empty;
        private string _content3 = string.Empty;
        private string _content4 = string.Empty;
        private string _content5 = string.Empty;
        /// <summary>
        /// Shared timeout for every regex the helper methods run. A match that runs longer raises
        /// RegexMatchTimeoutException, which those helpers catch and log.
        /// </summary>
        private TimeSpan maxRegexTimeout = TimeSpan.FromMinutes(2);
        #endregion

        #region Properties
        /// <summary>
        /// Slot 1. Parse(string) resets it to the unmodified page before each definition, so every
        /// definition starts from the full page.
        /// </summary>
        public string Content1 { get; private set; } = string.Empty;
        public string Content2
        {
            get { return _content2; }
        }
        public string Content3
        {
            get { return _content3; }
        }
        public string Content4
        {
            get { return _content4; }
        }
        public string Content5
        {
            get { return _content5; }
        }
        public Boolean Content1Modified { get; private set; }
        public Boolean Content2Modified { get; private set; }
        public Boolean Content3Modified { get; private set; }
        public Boolean Content4Modified { get; private set; }
        public Boolean Content5Modified { get; private set; }
        /// <summary>
        /// Errors gathered by the error manager, including one for every Required record that
        /// failed to parse.
        /// </summary>
        public ParseError[] GetParseErrors
        {
            get { return _parseErrorManager.GetParseErrors; }
        }
        /// <summary>
        /// Parse(string) enumerates this array directly and the constructor leaves it null, so it
        /// must be assigned, or an overload that sets it must be used, before parsing.
        /// </summary>
        public ParseDefinition[] ParseDefinitions { get; set; }
        /// <summary>
        /// Write-only. A manager left null here is replaced with a new one at the start of
        /// Parse(string).
        /// </summary>
        public CookieManager SetCookieManager { set { _cookieManager = value; } }

        public int SellerId { get; set; }
        public string SellerName { get; set; }

        /// <summary>
        /// Results of every Parse call are appended to this object and it is not cleared between
        /// calls or definitions, so assigning a new instance here starts a fresh result set for
        /// later calls.
        /// </summary>
        public ParsedContent GetParsedContent
        {
            get { return _parsedContent; }
            set { _parsedContent = value; }
        }
        /// <summary>
        /// IDs of the definitions that passed in the most recent Parse(string) call; the list is
        /// replaced at the start of each call.
        /// </summary>
        public List<Guid> ParseDefinitionStats { get; private set; }
        public string CurrentProductPageUrl
        {
            get
            {
                return _url;
            }
            set
            {
                _url = value;
            }
        }
        #endregion Properties
        #region local variables
        /// <summary>
        /// This exposed client and the private _webHelper are created as two distinct WebAccess
        /// objects.
        /// </summary>
        public WebAccess WebAccess { get; }
        #endregion
        #region Constructor
        /// <summary>
        /// Configuration must hold a "myKey" app setting in GUID format; otherwise the Guid
        /// constructor throws and no manager is created.
        /// </summary>
        public ParseManager(int sellerId, string sellerName)
        {
            this.SellerName = sellerName;
            this.SellerId = sellerId;
            this._cookieManager = null;
            _webData = string.Empty;
            _parsedContent = new ParsedContent();
            this.ParseDefinitions = null;
            _parseErrorManager = new ParseErrorManager();            
            this.WebAccess = new WebAccess();
            _webServiceKey = new Guid(System.Configuration.ConfigurationManager.AppSettings["myKey"]);
            _sellerRegularExpressions = new List<SellerRegularExpressionHolder>();
            this._webService = new PLWS { Url = "http://data.example/pswsv4/plws.asmx" };
            ParseDefinitionStats = new List<Guid>();
            _parseDefinitionInfo = new List<ParsedValueDetail>();
            _webHelper = new WebAccess();
            _url = string.Empty;
            _alexandriaHelper = new AlexandriaHelper();
        }

        #endregion Constructor
        #region Public Methods
        public Guid GetWebServiceKey()
        {
            return _webServiceKey;
        }


        /// <summary>
        /// Reparses whatever text _webData currently holds. That is empty on a new manager and,
        /// after a parse, is whatever the last record left there.
        /// </summary>
        public void Parse()
        {
            Parse(_webData);
        }

        /// <summary>
        /// The loaded definitions replace ParseDefinitions and stay set for later calls.
        /// </summary>
        public void Parse(string webData, int sellerId)
        {
            this.ParseDefinitions = this.LoadRetailer(sellerId).GetClonedActiveParseDefinitions();
            Parse(webData);
        }

        /// <summary>
        /// Makes pd the only definition for this call and for later calls, until ParseDefinitions
        /// is replaced.
        /// </summary>
        public void Parse(string webData,ParseDefinition pd)
        {
            ParseDefinitions = new ParseDefinition[1];
            ParseDefinitions[0] = pd;
            Parse(webData);
        }

        /// <summary>
        /// The given cookie manager stays in use for later parses as well.
        /// </summary>
        public void Parse(string webData, CookieManager cookieManager)
        {
            _cookieManager = cookieManager;
            Parse(webData);
        }
        #endregion Public Methods
        #region Big Daddy Parse
        /// <summary>
        /// For each definition, times it, runs its records in order, decides whether it passed, and
        /// if so copies values and offers into the parsed content. A definition passes when at
        /// least one record parsed and no Required record failed; a failed optional record only
        /// blanks its own verified content.
        /// </summary>
        public void Parse(string webData)
        {
            #region Parse Definition

            // Reset on each call, unlike _parsedContent and _parseDefinitionInfo, which keep
            // earlier results.
            ParseDefinitionStats = new List<Guid>();

            if (this._cookieManager == null)
            {
                _cookieManager = new CookieManager();
            }

            // _originalWebData keeps the untouched page for resetting slot 1, while _webData is
            // the working text passed by ref, which each record may change.
            _originalWebData = webData;
            _webData = webData;
            HtmlParser parser = new HtmlParser();
            // Page-level metadata is recorded once per call, independent of any definition, so it
            // is collected even when every definition fails.
            IHtmlParseResult parseResult = parser.Parse(_webData);
            _parsedContent.AddParsedContent(parseResult.Title, ParseDefinitionFieldTypes.HTMLTITLE);
            _parsedContent.AddParsedContent(parseResult.MetaDescription, ParseDefinitionFieldTypes.METADESCRIPTION);
            _parsedContent.AddParsedContent(parseResult.MetaKeywords, ParseDefinitionFieldTypes.METAKEYWORDS);
            _parsedContent.AddParsedContent(parseResult.OpenGraphTitle, ParseDefinitionFieldTypes.OPENGRAPHTITLE);
            _parsedContent.AddParsedContent(parseResult.OpenGraphPageType, ParseDefinitionFieldTypes.OPENGRAPHPAGETYPE);
            _parsedContent.AddParsedContent(parseResult.OpenGraphImageUrl, ParseDefinitionFieldTypes.OPENGRAPHIMAGE);
            _parsedContent.AddParsedContent(parseResult.OpenGraphDescription, ParseDefinitionFieldTypes.OPENGRAPHDESCRIPTION);
            _parsedContent.AddParsedContent(parseResult.CanonicalUrl, ParseDefinitionFieldTypes.CANONICALURL);
            System.Diagnostics.Stopwatch stopwatchParseDefinition = new System.Diagnostics.Stopwatch();
            foreach (ParseDefinition parseDefinition in this.ParseDefinitions)
            {
                stopwatchParseDefinition.Restart();
                // Holds the parse ordinal of the last record that succeeded in the current content
                // slot; after a slot change the next ordinal is rebuilt from it.
                int lastSuccessfulParseRecordIndex = 0;
                bool definitionParse = true;
                // Despite its name, this becomes true once any record parses. A definition with no
                // successful record fails after the loop.
                bool nothingFound = false;
                this.Content1 = _originalWebData;
                this._content2 = string.Empty;
                this._content3 = string.Empty;
                this._content4 = string.Empty;
                this._content5 = string.Empty;
                // Holds the ContentSourceID of the previous record and starts at 1, so the first
                // record that reads another slot counts as a slot change.
                Int32 content1ContentSourceId = 1;
                foreach (ParseDefinitionRecord pdr in parseDefinition.ParseDefinitionRecords)
                {
                    //Filler solution because we are changing over from 2016
                    if (pdr.ParseDefinitionField == ParseDefinitionFieldTypes.FILLER145)
                    {
                        // The remapping is written back onto the record object itself, so it
                        // persists in the definition after this call.
                        pdr.ParseDefinitionField = ParseDefinitionFieldTypes.PRICEWOVAT;
                    }


                    bool fieldParse = true;
                    String currentParse = String.Empty;
                    List<String> multipleParsedContent = new List<string>();
                    int currentContentParseOrdinal = 0;

                    string parsedContent;

                    //REv2 Manager Parse System
                    if ((pdr.RegularExpression != null) && (Regex.IsMatch(pdr.RegularExpression, @"!REv2", RegexOptions.IgnoreCase)))
                    {
                        // Records whose expression contains the "!REv2" marker, in any letter
                        // case, go to ParseFieldAdvanced. It works on _webData as the previous
                        // record left it, without a content slot being selected, and can return
                        // several values.
                        multipleParsedContent = ParseFieldAdvanced(ref _webData, pdr, out currentParse, ref fieldParse, ref currentContentParseOrdinal, parseDefinition.RetailerID);
                        pdr.ParsedData1 = currentParse;


                        // Joins the values with CRLF. A separator is added only once something is
                        // in the builder, so empty leading values add no blank lines; for example
                        // ["A","B"] becomes "A\r\nB".
                        StringBuilder sb = new StringBuilder();
                        foreach (string st in multipleParsedContent)
                        {
                            if (sb.ToString() != String.Empty)
                            {
                                sb.Append("\r\n");
                            }
                            sb.Append(st);
                        }
                        pdr.ParsedData2 = parsedContent = sb.ToString();
                    }
                    else
                    {
                        //Assigning the correct starting content field
                        switch (pdr.ContentSourceID)
                        {
                            // Source IDs outside 1 to 5 match no case and leave _webData as the
                            // previous record left it.
                            case 1:
                                _webData = this.Content1;
                                break;
                            case 2:
                                _webData = this._content2;
                                break;
                            case 3:
                                _webData = this._content3;
                                break;
                            case 4:
                                _webData = this._content4;
                                break;
                            case 5:
                                _webData = this._content5;
                                break;
                        }

                        // On a move to a different slot, the ordinal and the last-success index
                        // start at zero before ParseField runs.
                        if (pdr.ContentSourceID != content1ContentSourceId)
                        {
                            currentContentParseOrdinal = 0;
                            lastSuccessfulParseRecordIndex = 0;
                        }

                        //PRIMARY PARSE ENGINE
                        parsedContent = ParseField(ref _webData, pdr, ref currentParse, ref fieldParse, ref currentContentParseOrdinal, ref _content2, ref _content3, ref _content4, ref _content5, ref _cookieManager);
                        // ParsedData1 and ParsedData2 are stored whether or not the parse
                        // succeeded; only the verified fields below depend on success.
                        pdr.ParsedData1 = currentParse;
                        pdr.ParsedData2 = parsedContent;
                    }


                    //On a content field switch, set to -2 to flag we changed content field slots
                    if (pdr.ContentSourceID != content1ContentSourceId)
                    {
                        // -2 is the marker that the block below turns into a resume position.
                        currentContentParseOrdinal = -2;
                    }
                    //Handles parse fallback indexing on content fields with left over 'not successful' property
                    if (currentContentParseOrdinal == -2)
                    {
                        // Resumes one past the last successful ordinal. After a slot change in the
                        // classic path, lastSuccessfulParseRecordIndex was reset to 0, so the
                        // ordinal becomes 1. An index of -5 would give -4, which the clamp raises
                        // to 0.
                        currentContentParseOrdinal = lastSuccessfulParseRecordIndex + 1;
                        if (currentContentParseOrdinal < 0)
                        {
                            currentContentParseOrdinal = 0;
                        }
                    }

                    pdr.VerifiedParsedContentList = null;
                    if (fieldParse)
                    {
                        // The chained assignment marks the record valid and notes that the
                        // definition has at least one success.
                        pdr.ValidParse = nothingFound = true;

                        if (multipleParsedContent.Count > 0)
                        {
                            // Only REv2 records fill multipleParsedContent, so only they get a
                            // value list; the copy stages below prefer that list over the single
                            // joined value.
                            pdr.VerifiedParsedContentList = multipleParsedContent;

                        }

                        pdr.VerifiedParsedContent = parsedContent;
                        // A success stores its ordinal so that the next slot change resumes after
                        // it.
                        lastSuccessfulParseRecordIndex = currentContentParseOrdinal;
                    }
                    else
                    {
                        if ((fieldParse == false) && (pdr.FieldEnrollment == FieldEnrollmentTypes.Required))
                        {
                            // A failed Required record fails the whole definition, but later
                            // records still run, so their data and errors are still captured.
                            pdr.ValidParse = false;
                            pdr.VerifiedParsedContent = string.Empty;
                            definitionParse = false;
                            _parseErrorManager.AddParseError("Required Field failed parse!", pdr);
                        }
                        else if ((fieldParse == false) && (pdr.FieldEnrollment != FieldEnrollmentTypes.Required))
                        {
                            // An optional failure only clears the verified value; the definition
                            // can still pass.
                            pdr.VerifiedParsedContent = string.Empty;
                            pdr.ValidParse = false;
                        }
                    }
                    // Stored so the next record can detect a slot change.
                    content1ContentSourceId = Convert.ToInt32(pdr.ContentSourceID);
                }

                if (nothingFound == false)
                {
                    definitionParse = false;
                }

                stopwatchParseDefinition.Stop();
                // Covers only the record loop, not the copying of results below.
                parseDefinition.ParseTimeMS = stopwatchParseDefinition.ElapsedMilliseconds;
                if (definitionParse)
                {
                    #region Populate ParsedContent object
                    // Only passing definitions reach this block, so failed ones add nothing to the
                    // parsed content or the detail info.
                    parseDefinition.ValidParse = true;
                    this.ParseDefinitionStats.Add(parseDefinition.ParseDefinitionID);



                    // Adds one detail entry per record, preferring OverrideText, then ParsedData2,
                    // then ParsedData1; records with none of these are skipped. Because the
                    // ParsedData fields are set whether or not a record parsed, raw data from a
                    // failed optional record can appear here.
                    foreach (ParseDefinitionRecord pdtemp in parseDefinition.ParseDefinitionRecords)
                    {
                        if (!string.IsNullOrEmpty(pdtemp.OverrideText))
                        {
                            _parseDefinitionInfo.Add(new ParsedValueDetail()
                            {
                                ParseDefinitionName = parseDefinition.ParseDefinitionName,
                                ParseDefinitionId = parseDefinition.ParseDefinitionID,
                                ParsedValue = pdtemp.OverrideText,
                                FieldType = pdtemp.ParseDefinitionField
                            });
                        }
                        else if (!string.IsNullOrEmpty(pdtemp.ParsedData2))
                        {
                            _parseDefinitionInfo.Add(new ParsedValueDetail()
                            {
                                ParseDefinitionName = parseDefinition.ParseDefinitionName,
                                ParseDefinitionId = parseDefinition.ParseDefinitionID,
                                ParsedValue = pdtemp.ParsedData2,
                                FieldType = pdtemp.ParseDefinitionField                              
                            });
                        }
                        else if (!string.IsNullOrEmpty(pdtemp.ParsedData1))
                        {
                            _parseDefinitionInfo.Add(new ParsedValueDetail()
                            {
                                ParseDefinitionName = parseDefinition.ParseDefinitionName,
                                ParseDefinitionId = parseDefinition.ParseDefinitionID,
                                ParsedValue = pdtemp.ParsedData1,
                                FieldType = pdtemp.ParseDefinitionField                              
                            });
                        }
                    }

                    #region Parse Out Offer fields, then save them all to a list of Offer type, hopefully iterate 'em.
                    // Offer records are merged into a single Offer created on the first offer
                    // field seen; all other records go to parsed content according to their
                    // enrollment.
                    Offer offer = null;
                    foreach (ParseDefinitionRecord pdr in parseDefinition.ParseDefinitionRecords)
                    {
                        if ((pdr.ParseDefinitionField == ParseDefinitionFieldTypes.OFFERTITLE) ||
                            (pdr.ParseDefinitionField == ParseDefinitionFieldTypes.OFFERDETAIL) ||
                            (pdr.ParseDefinitionField == ParseDefinitionFieldTypes.OFFERSTARTDATE) ||
                            (pdr.ParseDefinitionField == ParseDefinitionFieldTypes.OFFERENDDATE) ||
                            (pdr.ParseDefinitionField == ParseDefinitionFieldTypes.OFFERLANDINGPAGE) ||
                            (pdr.ParseDefinitionField == ParseDefinitionFieldTypes.OFFERRESTRICTIONS) ||
                            (pdr.ParseDefinitionField == ParseDefinitionFieldTypes.OFFERTAGS) ||
                            (pdr.ParseDefinitionField == ParseDefinitionFieldTypes.OFFERISPRODUCTSPECIFIC) ||
                            (pdr.ParseDefinitionField == ParseDefinitionFieldTypes.OFFERDETAILLINK)
                            )
                        {
                            if (offer == null)
                            {
                                // The first offer defaults to product-specific; offers created
                                // after multi-title entries use the Offer class default.
                                offer = new Offer { IsProductSpecific = true };
                            }

                            if (pdr.VerifiedParsedContentList != null && pdr.VerifiedParsedContentList.Count > 0)
                            {
                                // Each title in a multi-value list becomes its own offer and is
                                // added at once. Any single-value offer fields that come later
                                // fill the fresh Offer left after the last title.
                                if (pdr.ParseDefinitionField == ParseDefinitionFieldTypes.OFFERTITLE)
                                {
                                    foreach (var content in pdr.VerifiedParsedContentList)
                                    {
                                        offer.Title = content;
                                        _parsedContent.AddParsedOfferContent(offer);
                                        offer = new Offer();
                                    }
                                }
                                else
                                {
                                    // Multi-value lists are handled only for titles; any other
                                    // offer field with a list stops the whole parse with an
                                    // exception.
                                    throw new Exception("Unhandled Offer field type in multiple parse !rev2");
                                }
                            }
                            else
                            {
                                switch (pdr.ParseDefinitionField)
                                {
                                    case ParseDefinitionFieldTypes.OFFERTITLE:
                                        offer.Title = pdr.VerifiedParsedContent;
                                        break;
                                    case ParseDefinitionFieldTypes.OFFERDETAIL:
                                        offer.Details = pdr.VerifiedParsedContent;
                                        break;
                                    case ParseDefinitionFieldTypes.OFFERSTARTDATE:
                                        offer.StartDate = pdr.VerifiedParsedContent;
                                        break;
                                    case ParseDefinitionFieldTypes.OFFERENDDATE:
                                        offer.EndDate = pdr.VerifiedParsedContent;
                                        break;
                                    case ParseDefinitionFieldTypes.OFFERLANDINGPAGE:
                                        offer.LandingPage = pdr.VerifiedParsedContent;
                                        break;
                                    case ParseDefinitionFieldTypes.OFFERRESTRICTIONS:
                                        offer.Restrictions = pdr.VerifiedParsedContent;
                                        break;
                                    case ParseDefinitionFieldTypes.OFFERTAGS:
                                        // Tags accumulate, so several OFFERTAGS records add
                                        // several tags to the same offer.
                                        offer.Tags.Add(pdr.VerifiedParsedContent);
                                        break;
                                    case ParseDefinitionFieldTypes.OFFERISPRODUCTSPECIFIC:
                                        // After lower-casing, yes and no are mapped to true and
                                        // false, so "Yes" parses as true; empty text keeps the
                                        // default, and any other text makes bool.Parse throw.
                                        if (!string.IsNullOrEmpty(pdr.VerifiedParsedContent))
                                            offer.IsProductSpecific = bool.Parse(pdr.VerifiedParsedContent.ToLower().Replace("yes", "true").Replace("no", "false"));
                                        break;
                                    case ParseDefinitionFieldTypes.OFFERDETAILLINK:
                                        offer.LinkToOfferDetails = pdr.VerifiedParsedContent;
                                        break;
                                }
                            }
                            // Offer records never reach the general content path below.
                            continue;
                        }

                        // Records with an enrollment type other than Required or Optional are not
                        // copied to parsed content.
                        if (pdr.FieldEnrollment == FieldEnrollmentTypes.Required || pdr.FieldEnrollment == FieldEnrollmentTypes.Optional)
                        {
                            // NOMATCH records and empty values are skipped even when the parse
                            // succeeded.
                            if (pdr.ValidParse == true && pdr.VerifiedParsedContent != string.Empty && pdr.ParseDefinitionField != ParseDefinitionFieldTypes.NOMATCH)
                            {
                                if (pdr.VerifiedParsedContentList != null && pdr.VerifiedParsedContentList.Count > 0)
                                {
                                    foreach (var content in pdr.VerifiedParsedContentList)
                                    {
                                        // List values are added without the record's
                                        // ProductAttributeTypeID, unlike the single value below.
                                        _parsedContent.AddParsedContent(content, pdr.ParseDefinitionField);
                                    }
                                }
                                else
                                {
                                    _parsedContent.AddParsedContent(pdr.VerifiedParsedContent, pdr.ParseDefinitionField, pdr.ProductAttributeTypeID);
                                }
                            }
                        }
                    }

                    // The pending offer is added only if it has a title, so offer fields parsed
                    // without a title are dropped.
                    if (offer?.Title != null && offer.Title != string.Empty)
                    {
                        _parsedContent.AddParsedOfferContent(offer);
                    }
                    #endregion
                    #endregion

                }
                else
                {
                    // A failed definition is flagged, and its records keep the per-record results
                    // set above.
                    parseDefinition.ValidParse = false;
                }
            }
            #endregion
        }

        #endregion

        #region Helpers
        /// <summary>
        /// Parse Helper for V3 Data-Fields
        /// </summary>
        public void HandleAddParsedContent(ref ParsedContent parsedContent, decimal price, decimal basketPrice, string shippingEstimate, decimal shippingCost, string productConditionType, string shipFromLocation, decimal rebate1, decimal rebate2, int sellerId)
        {
            // This form passes a zero list price, so it never adds a LISTPRICE value.
            HandleAddParsedContent(ref parsedContent, price, basketPrice, shippingEstimate, shippingCost, productConditionType, shipFromLocation, rebate1, rebate2, sellerId, decimal.Zero);
        }

        /// <summary>
        /// Parse Helper for V4 Data-Fields
        /// </summary>
        private void HandleAddParsedContent(ref ParsedContent parsedContent, decimal price, decimal basketPrice, string shippingEstimate, decimal shippingCost, string productConditionType, string shipFromLocation, decimal rebate1, decimal rebate2, int sellerId, decimal listPrice)
        {
            // Values are keyed by seller as "sellerId^value"; for example seller 42 with price
            // 19.99 gives "42^19.99". Prices, list price and rebates are added only when above
            // zero, while stock, shipping cost, condition, ship-from location and seller ID are
            // always added, even when empty or zero.
            if (price > decimal.Zero) { parsedContent.AddParsedContent(sellerId + "^" + price, ParseDefinitionFieldTypes.AMPRICE); }
            if (basketPrice > decimal.Zero) { parsedContent.AddParsedContent(sellerId + "^" + basketPrice, ParseDefinitionFieldTypes.BASKETPRICE); }
            if (listPrice > decimal.Zero) { parsedContent.AddParsedContent(listPrice, ParseDefinitionFieldTypes.LISTPRICE); }
            parsedContent.AddParsedContent(sellerId + "^" + shippingEstimate, ParseDefinitionFieldTypes.AMSTOCK);
            // Shipping cost and ship-from location use the overload that takes the seller key and
            // the value separately, instead of a caret-joined string.
            parsedContent.AddParsedContent(sellerId.ToString(), shippingCost, ParseDefinitionFieldTypes.SHIPPINGCOST);
            parsedContent.AddParsedContent(sellerId + "^" + productConditionType, ParseDefinitionFieldTypes.PRODUCTCONDITION);
            parsedContent.AddParsedContent(sellerId.ToString(), shipFromLocation, ParseDefinitionFieldTypes.SHIPFROMLOCATION);
            if (rebate1 > decimal.Zero) { parsedContent.AddParsedContent(sellerId + "^" + rebate1, ParseDefinitionFieldTypes.AMREBATE1); }
            if (rebate2 > decimal.Zero) { parsedContent.AddParsedContent(sellerId + "^" + rebate2, ParseDefinitionFieldTypes.AMREBATE2); }
            parsedContent.AddParsedContent(sellerId.ToString(), ParseDefinitionFieldTypes.AMPSELLERID);
        }

        /// <summary>
        /// Parse Helper for V5 Data-Fields
        /// </summary>
        private void HandleAddMarketplaceParsedContent(ref ParsedContent parsedContent, decimal price, decimal basketPrice, string shippingEstimate, decimal shippingCost, string productConditionType, string shipFromLocation, decimal rebate1, decimal rebate2, decimal listPrice, string mpSellerId, string mpSellerName, string primarySellerId, string updateUrl, string contentStoreId)
        {
            // The seller key is primarySellerId when present; otherwise it is
            // "mpSellerId|mpSellerName" when both are present, such as "A1|Shop", and empty in all
            // other cases.
            var useToString = string.Empty;

            if (string.IsNullOrEmpty(primarySellerId))
            {
                useToString = (!string.IsNullOrEmpty(mpSellerId)) && (!string.IsNullOrEmpty(mpSellerName)) ? string.Format("{0}|{1}", mpSellerId, mpSellerName) : useToString;
            }
            else
            {
                useToString = primarySellerId;
            }

            // With the key "A1|Shop", a price of 9.5 is stored as "A1|Shop^9.5". With an empty key
            // the values are still added with nothing before the caret, but the seller ID entry at
            // the end is not.
            if (price > decimal.Zero) { parsedContent.AddParsedContent(string.Format("{0}^{1}", useToString, price), ParseDefinitionFieldTypes.AMPRICE); }
            if (basketPrice > decimal.Zero) { parsedContent.AddParsedContent(string.Format("{0}^{1}", useToString, basketPrice), ParseDefinitionFieldTypes.BASKETPRICE); }
            if (listPrice > decimal.Zero) { parsedContent.AddParsedContent(listPrice, ParseDefinitionFieldTypes.LISTPRICE); }
            if (rebate1 > decimal.Zero) { parsedContent.AddParsedContent(string.Format("{0}^{1}", useToString, rebate1), ParseDefinitionFieldTypes.AMREBATE1); }
            if (rebate2 > decimal.Zero) { parsedContent.AddParsedContent(string.Format("{0}^{1}", useToString, rebate2), ParseDefinitionFieldTypes.AMREBATE2); }
            if (!string.IsNullOrEmpty(shippingEstimate)) { parsedContent.AddParsedContent(string.Format("{0}^{1}", useToString, shippingEstimate), ParseDefinitionFieldTypes.AMSTOCK); }
            // Unlike the V4 helper, every value here is optional: zero amounts and empty strings
            // add nothing, including a zero shipping cost.
            if (shippingCost > decimal.Zero) { parsedContent.AddParsedContent(string.Format("{0}", useToString), shippingCost, ParseDefinitionFieldTypes.SHIPPINGCOST); }
            if (!string.IsNullOrEmpty(productConditionType)) { parsedContent.AddParsedContent(string.Format("{0}^{1}", useToString, productConditionType), ParseDefinitionFieldTypes.PRODUCTCONDITION); }
            if (!string.IsNullOrEmpty(shipFromLocation)) { parsedContent.AddParsedContent(string.Format("{0}", useToString), shipFromLocation, ParseDefinitionFieldTypes.SHIPFROMLOCATION); }
            if (!string.IsNullOrEmpty(updateUrl)) { parsedContent.AddParsedContent(string.Format("{0}", useToString), updateUrl, ParseDefinitionFieldTypes.UPDATEDPRODUCTURL); }
            // The store ID is added under a literal field name rather than a
            // ParseDefinitionFieldTypes value.
            if (!string.IsNullOrEmpty(contentStoreId)) { parsedContent.AddParsedContent(string.Format("{0}", useToString), contentStoreId, "CONTENTSTOREID"); }
            if (!string.IsNullOrWhiteSpace(useToString)) { parsedContent.AddParsedContent(string.Format("{0}", useToString), ParseDefinitionFieldTypes.AMPSELLERID); }
        }
        #endregion

        #region Regex Executions with built-in error tolerance

        #region Using Net's Regex
        /// <summary>
        /// Tries each pattern in order and returns the first non-blank value of the named group
        /// "result", with tags removed and whitespace runs collapsed. A pattern without that group
        /// yields an empty value, so the next pattern is tried. An empty list returns an empty
        /// string; if no pattern yields text, the last pattern's value is returned, which is blank,
        /// or null if that pattern threw.
        /// </summary>
        public string AttemptRegexes(string sellerData, string[] regexList)
        {
            string result = string.Empty;

            foreach (string regexStr in regexList)
            {
                try
                {
                    // Singleline lets "." cross line breaks, so a pattern can span several HTML
                    // lines.
                    result = Regex.Match(sellerData, regexStr, RegexOptions.IgnoreCase | RegexOptions.Singleline, maxRegexTimeout).Groups["result"].Value.Trim();
                    // The lazy match removes each tag on its own, so "<b>12.99</b>" becomes
                    // "12.99". Trim ran before this step, so spaces exposed at the ends by tag
                    // removal remain.
                    result = Regex.Replace(result, "<.*?>", "", RegexOptions.None, maxRegexTimeout);
                    // Runs of two or more whitespace characters become one space, then any lone
                    // newline left is replaced too: "a\n\nb\nc" becomes "a b c".
                    result = Regex.Replace(result, @"\s{2,}", " ", RegexOptions.None, maxRegexTimeout).Replace("\n", " ");
                }
                catch (RegexMatchTimeoutException exTimeout)
                {
                    // A failing pattern is logged and skipped instead of ending the search.
                    result = null;

                    LogController.LogMessage(
                        string.Format("AttemptRegexes: Regex time out for '{0}'", regexStr),
                        exTimeout.Message,
                        MessageType.Exclamation,
                        Media.Colorful);
                }
                catch (Exception ex)
                {
                    result = null;

                    LogController.LogMessage(
                        string.Format("AttemptRegexes: error running regex '{0}'", regexStr),
                        ex.Message,
                        MessageType.Exclamation,
                        Media.Colorful);
                }

                if (!string.IsNullOrWhiteSpace(result))
                {
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the MatchCollection of the first pattern with at least one match, using
        /// FirstOrDefault only to stop at that pattern. When none matches, the caller gets the last
        /// collection assigned, with Count zero, or null if no pattern produced one, so both cases
        /// must be checked.
        /// </summary>
        public MatchCollection AttemptRegexesForMatchCollection(string content, List<string> regexes)
        {
            MatchCollection result = null;

            regexes.FirstOrDefault
            (regex =>
            {
                try
                {
                    result = Regex.Matches(content, regex, RegexOptions.IgnoreCase | RegexOptions.Singleline, maxRegexTimeout);

                    // A MatchCollection is filled lazily, and reading Count here forces the
                    // matching inside the try, so a timeout is caught and logged for this pattern.
                    return result.Count > 0;
                }
                catch (RegexMatchTimeoutException exTimeout)
                {
                    LogController.LogMessage(
                        string.Format("AttemptRegexesForMatchCollection: Regex time out for '{0}'", regex),
                        exTimeout.Message,
                        MessageType.Exclamation,
                        Media.Colorful);
                }
                catch (Exception ex)
                {
                    LogController.LogMessage(
                        string.Format("AttemptRegexesForMatchCollection: error running regex '{0}'", regex),
                        ex.Message,
                        MessageType.Exclamation,
                        Media.Colorful);
                }

                return false;
            });

            return result;
        }

        /// <summary>
        /// Tries the patterns in order and returns the first "result" group that decimal.TryParse
        /// accepts in the current culture; for example "1,299.00" gives 1299.00 under a culture
        /// that uses commas for thousands. An empty or non-numeric group, a timeout or an invalid
        /// pattern moves on to the next pattern, and defaultValue is returned when all of them
        /// fail.
        /// </summary>
        private decimal HandleNestedTryParse(string content, string[] regexes, decimal defaultValue)
        {
            foreach (string regex in regexes)
            {
                decimal result;

                try
                {
                    if (decimal.TryParse(Regex.Match(content, regex, RegexOptions.IgnoreCase | RegexOptions.Singleline, maxRegexTimeout).Groups["result"].Value, out result))
                    {
                        return result;
                    }
                }
                catch (RegexMatchTimeoutException exTimeout)
                {
                    LogController.LogMessage(
                        string.Format("HandleNestedTryParse: Regex time out for '{0}'", regex),
                        exTimeout.Message,
                        MessageType.Exclamation,
                        Media.Colorful);
                }
                catch (Exception ex)
                {
                    LogController.LogMessage(
                         string.Format("HandleNestedTryParse: error running regex '{0}'", regex),
                         ex.Message,
                         MessageType.Exclamation,
                         Media.Colorful);
                }
            }

            return defaultValue;
        }
        #endregion
        #endregion

        /// <summary>
        /// Get content to be diff-ed from productContentDescription depending on parse field
        /// </summary>
        public string GetFieldToCompare(string parseDefinitionFieldName, ref ParsedContent parsedContentForeBay)
        {
            // Only SHORTDESCRIPTION is handled; any other name returns an empty string. For that
            // name the first short description is returned, so the list must hold at least one
            // entry or the indexer throws.
            string fieldToCompare = string.Empty;

            if (parseDefinitionFieldName == "SHORTDESCRIPTION")
            {
                //There shouldn't be more than one, but just in case
                fieldToCompare = parsedContentForeBay.ShortDescription[0];
            }
            return fieldToCompare;
        }

        /// <summary>
        /// Will attempt to convert given month into english
        /// </summary>
        private string ConvertForeignMonthToEnglish(string month, Language monthLanguage)
        {
            // Spanish and German names match in any letter case. The German entry for March needs
            // the umlaut, so "Maerz" returns empty, as do other languages and unlisted spellings.
            month = month.ToLower();
            if (monthLanguage == Language.Spanish)
            {
                switch (month)
                {
                    case "enero":
                        return "January";
                    case "febrero":
                        return "February";
                    case "marzo":
                        return "March";
                    case "abril":
                        return "April";
                    case "mayo":
                        return "May";
                    case "junio":
                        return "June";
                    case "julio":
                        return "July";
                    case "agosto":
                        return "August";
                    case "septiembre":
                        return "September";
                    case "octubre":
                        return "October";
                    case "noviembre":
                        return "November";
                    case "diciembre":
                        return "December";
                }
            }
            // This is not an else-if, so a Spanish name with no match fails this check too and
            // reaches the empty-string return.
            if (monthLanguage == Language.German)
            {
                switch (month)
                {
                    case "januar":
                        return "January";
                    case "februar":
                        return "February";
                    case "märz":
                        return "March";
                    case "april":
                        return "April";
                    case "mai":
                        return "May";
                    case "juni":
                        return "June";
                    case "juli":
                        return "July";
                    case "august":
                        return "August";
                    case "september":
                        return "September";
                    case "oktober":
                        return "October";
                    case "november":
                        return "November";
                    case "dezember":
                        return "December";
                }
            }

            return string.Empty;
        }

        }
    }
