/*
 * Describes one extraction rule inside a parse definition and carries that rule's working results.
 * The settings cover where to look (location boundaries, begin and end text with pads, a regular
 * expression) and how to reshape the match (override, prepend and append text, five
 * find-and-replace pairs, removal and translation flags). Further settings cover how to check the
 * match (length and value limits, validation flags). Change tracking works by snapshot:
 * CalculateState stores the XML-serialized bytes, and HasChanged re-serializes and compares them,
 * so CalculateState must run before HasChanged can report false. Clone copies the record but gives
 * the copy its own list of verified values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace WeldeMex.WelleRix.Types
{

    [Serializable]
    [XmlRoot(Namespace = "www.catalogtools.example")]
    public class ParseDefinitionRecord
    {
        private Guid parseDefinitionID;
        private int parseDefinitionItemID;
        private string parseDefinitionName;
        private int sequenceID;
        private ParseDefinitionFieldTypes parseDefinitionField;
        private FieldEnrollmentTypes fieldEnrollment;
        /// <summary>
        /// Each location boundary is a number paired with a text. The constructor sets neither, so
        /// the numbers start at 0 and the texts start at null.
        /// </summary>
        private int beginLocationBoundary;
        private string beginLocationBoundaryText;
        private int endLocationBoundary;
        private string endLocationBoundaryText;
        private string beginText;
        private int beginTextPad;
        private string endText;
        private int endTextPad;
        private string regularExpression;
        private string overrideText;
        private string prependText;
        private string appendText;
        /// <summary>
        /// The four limits start at -1 rather than 0, so an unset limit can be told apart from a
        /// limit of 0.
        /// </summary>
        private int minimumLength;
        private int maximumLength;
        private int minimumValue;
        private int maximumValue;
        /// <summary>
        /// Exactly five find-and-replace pairs exist, as fixed fields. All of them start as empty
        /// strings, not null.
        /// </summary>
        private string findText1;
        private string replaceText1;
        private string findText2;
        private string replaceText2;
        private string findText3;
        private string replaceText3;
        private string findText4;
        private string replaceText4;
        private string findText5;
        private string replaceText5;
        private bool ignoreCase;
        /// <summary>
        /// The removal, translation and validation flags all start false. Only a few of them are
        /// also assigned false explicitly in the constructor.
        /// </summary>
        private bool removeHTMLTags;
        private bool removeWhiteSpace;
        private bool removeNumbers;
        private bool removeCharacters;
        private bool translateHTMLEncoding;
        private bool validateNumericData;
        private bool validateCharacterData;
        private bool validateURL;
        private bool validateDate;
        private bool validateNoHTMLTags;
        private bool retrieveURLAndAppendData;
        private bool notExists;
        private bool exists;
        private bool convertCurrency;
        private int productAttributeTypeID;
        private string notes;

        // Temporary Working Records
        private string parsedData1;		// Initial Parsed Data for displaying in test pages
        private string parsedData2;		// Final Parsed Data delivered to product catalog
        private string verifiedParsedContent;	// Final Parsed Data delivered to End Users
        /// <summary>
        /// Holds several verified values where one string is not enough. The constructor makes it
        /// an empty list, but the setter accepts null and Clone copes with that.
        /// </summary>
        private List<string> verifiedParsedContentList;
        private bool validParse;
        private int contentSourceID;
        private int contentDestinationID;
        private string startMarker;
        private string endMarker;

        /// <summary>
        /// Holds the bytes captured by CalculateState. The field is private, so XmlSerializer
        /// leaves it out of its own output, and NonSerialized keeps it out of runtime
        /// serialization.
        /// </summary>
        [NonSerialized]
        private byte[] _originalState;

        /// <summary>
        /// Most string settings start as empty strings. parseDefinitionName, overrideText,
        /// prependText, appendText and both boundary texts are never set here and stay null. Code
        /// that concatenates or compares these fields must allow for that mix.
        /// </summary>
        public ParseDefinitionRecord()
        {

            regularExpression = string.Empty;
            parseDefinitionItemID = 0;    // to indicate new record
            beginText = string.Empty;
            endText = string.Empty;
            beginTextPad = 0;
            endTextPad = 0;

            findText1 = string.Empty;
            replaceText1 = string.Empty;
            findText2 = string.Empty;
            replaceText2 = string.Empty;
            findText3 = string.Empty;
            replaceText3 = string.Empty;
            findText4 = string.Empty;
            replaceText4 = string.Empty;
            findText5 = string.Empty;
            replaceText5 = string.Empty;

            minimumLength = -1;
            maximumLength = -1;
            minimumValue = -1;
            maximumValue = -1;
            notExists = false;
            exists = false;
            validateNoHTMLTags = false;
            // The product attribute type also starts at -1, like the limits.
            productAttributeTypeID = -1;
            notes = string.Empty;
            convertCurrency = false;

            parsedData1 = string.Empty;
            parsedData2 = string.Empty;
            verifiedParsedContent = string.Empty;
            verifiedParsedContentList = new List<string>();
            // A new record counts as a valid parse until something sets this to false.
            validParse = true;

            // Source and destination ids both start at 1, not 0.
            contentSourceID = 1;
            contentDestinationID = 1;

            startMarker = string.Empty;
            endMarker = string.Empty;

        }

        //---------------------------------------------------------------------
        // Property Accessors
        //---------------------------------------------------------------------

        public string ParseDefinitionName
        {
            get { return parseDefinitionName; }
            set { parseDefinitionName = value; }
        }

        public Guid ParseDefinitionID
        {
            get { return parseDefinitionID; }
            set { parseDefinitionID = value; }
        }

        public int ParseDefinitionItemID
        {
            get { return parseDefinitionItemID; }
            set { parseDefinitionItemID = value; }
        }

        public string BeginText
        {
            get { return beginText; }
            set { beginText = value; }
        }

        public string EndText
        {
            get { return endText; }
            set { endText = value; }
        }

        public int BeginTextPad
        {
            get { return beginTextPad; }
            set { beginTextPad = value; }
        }

        public int EndTextPad
        {
            get { return endTextPad; }
            set { endTextPad = value; }
        }

        public string RegularExpression
        {
            get { return regularExpression; }
            set { regularExpression = value; }
        }
        public int SequenceID
        {
            get { return sequenceID; }
            set { sequenceID = value; }
        }
        public ParseDefinitionFieldTypes ParseDefinitionField
        {
            get { return parseDefinitionField; }
            set { parseDefinitionField = value; }
        }
        public FieldEnrollmentTypes FieldEnrollment
        {
            get { return fieldEnrollment; }
            set { fieldEnrollment = value; }
        }

        public int BeginLocationBoundary
        {
            get { return beginLocationBoundary; }
            set { beginLocationBoundary = value; }
        }

        public string BeginLocationBoundaryText
        {
            get { return beginLocationBoundaryText; }
            set { beginLocationBoundaryText = value; }
        }

        public int EndLocationBoundary
        {
            get { return endLocationBoundary; }
            set { endLocationBoundary = value; }
        }

        public string EndLocationBoundaryText
        {
            get { return endLocationBoundaryText; }
            set { endLocationBoundaryText = value; }
        }

        public string OverrideText
        {
            get { return overrideText; }
            set { overrideText = value; }
        }

        public string PrependText
        {
            get { return prependText; }
            set { prependText = value; }
        }

        public string AppendText
        {
            get { return appendText; }
            set { appendText = value; }
        }

        public int MinimumLength
        {
            get { return minimumLength; }
            set { minimumLength = value; }
        }

        public int MaximumLength
        {
            get { return maximumLength; }
            set { maximumLength = value; }
        }

        public int MinimumValue
        {
            get { return minimumValue; }
            set { minimumValue = value; }
        }

        public int MaximumValue
        {
            get { return maximumValue; }
            set { maximumValue = value; }
        }

        public string FindText1
        {
            get { return findText1; }
            set { findText1 = value; }
        }

        public string ReplaceText1
        {
            get { return replaceText1; }
            set { replaceText1 = value; }
        }

        public string FindText2
        {
            get { return findText2; }
            set { findText2 = value; }
        }

        public string ReplaceText2
        {
            get { return replaceText2; }
            set { replaceText2 = value; }
        }

        public string FindText3
        {
            get { return findText3; }
            set { findText3 = value; }
        }

        public string ReplaceText3
        {
            get { return replaceText3; }
            set { replaceText3 = value; }
        }

        public string FindText4
        {
            get { return findText4; }
            set { findText4 = value; }
        }

        public string ReplaceText4
        {
            get { return replaceText4; }
            set { replaceText4 = value; }
        }

        public string FindText5
        {
            get { return findText5; }
            set { findText5 = value; }
        }

        public string ReplaceText5
        {
            get { return replaceText5; }
            set { replaceText5 = value; }
        }

        public bool IgnoreCase
        {
            get { return ignoreCase; }
            set { ignoreCase = value; }
        }

        public bool RemoveHTMLTags
        {
            get { return removeHTMLTags; }
            set { removeHTMLTags = value; }
        }

        public bool RemoveWhiteSpace
        {
            get { return removeWhiteSpace; }
            set { removeWhiteSpace = value; }
        }

        public bool RemoveNumbers
        {
            get { return removeNumbers; }
            set { removeNumbers = value; }
        }

        public bool RemoveCharacters
        {
            get { return removeCharacters; }
            set { removeCharacters = value; }
        }

        public bool RetrieveURLAndAppendData
        {
            get { return retrieveURLAndAppendData; }
            set { retrieveURLAndAppendData = value; }
        }

        public bool NotExists
        {
            get { return notExists; }
            set { notExists = value; }
        }

        public bool Exists
        {
            get { return exists; }
            set { exists = value; }
        }

        public bool ConvertCurrency
        {
            get { return convertCurrency; }
            set { convertCurrency = value; }
        }

        public int ProductAttributeTypeID
        {
            get { return productAttributeTypeID; }
            set { productAttributeTypeID = value; }
        }

        public string Notes
        {
            get { return notes; }
            set { notes = value; }
        }

        public bool TranslateHTMLEncoding
        {
            get { return translateHTMLEncoding; }
            set { translateHTMLEncoding = value; }
        }

        public bool ValidateNumericData
        {
            get { return validateNumericData; }
            set { validateNumericData = value; }
        }

        public bool ValidateCharacterData
        {
            get { return validateCharacterData; }
            set { validateCharacterData = value; }
        }

        public bool ValidateURL
        {
            get { return validateURL; }
            set { validateURL = value; }
        }

        public bool ValidateDate
        {
            get { return validateDate; }
            set { validateDate = value; }
        }

        public bool ValidateNoHTMLTags
        {
            get { return validateNoHTMLTags; }
            set { validateNoHTMLTags = value; }
        }

        // Temporary Working Fields
        public string ParsedData1
        {
            get { return parsedData1; }
            set { parsedData1 = value; }
        }

        public string ParsedData2
        {
            get { return parsedData2; }
            set { parsedData2 = value; }
        }

        public string VerifiedParsedContent
        {
            get { return verifiedParsedContent; }
            set { verifiedParsedContent = value; }
        }

        /// <summary>
        /// The getter returns the live list. A caller that adds to it changes this record, and
        /// through HasChanged, its change state.
        /// </summary>
        public List<string> VerifiedParsedContentList
        {
            get { return verifiedParsedContentList; }
            set { verifiedParsedContentList = value; }
        }

        public bool ValidParse
        {
            get { return validParse; }
            set { validParse = value; }
        }

        public int ContentSourceID
        {
            get { return contentSourceID; }
            set { contentSourceID = value; }
        }

        public int ContentDestinationID
        {
            get { return contentDestinationID; }
            set { contentDestinationID = value; }
        }

        public string StartMarker
        {
            get { return startMarker; }
            set { startMarker = value; }
        }

        public string EndMarker
        {
            get { return endMarker; }
            set { endMarker = value; }
        }

        //---------------------------------------------------------------------
        // Return the HasChanged state
        //---------------------------------------------------------------------
        public void CalculateState()
        {
            _originalState = SerializeThis();
        }
        /// <summary>
        /// Compares a fresh serialization with the baseline byte for byte. The working fields such
        /// as ParsedData1, ValidParse and VerifiedParsedContentList are public properties, so
        /// XmlSerializer includes them. Storing parse results therefore also makes the record count
        /// as changed. Each read of this property serializes the whole record.
        /// </summary>
        public bool HasChanged
        {
            get
            {
                // Without a baseline the record is treated as changed, so a record never passed to
                // CalculateState always reports true.
                if (_originalState == null)
                    return true;
                else
                    return !_originalState.SequenceEqual(SerializeThis());
            }
        }
        //---------------------------------------------------------------------
        // Serialize to XML Stream Format
        //---------------------------------------------------------------------
        private byte[] SerializeThis()
        {
            using (var memoryStream = new MemoryStream())
            {
                // XmlSerializer writes only public read/write properties and fields, which is why
                // the snapshot field itself never affects the comparison.
                var xmlSerializer = new XmlSerializer(typeof(ParseDefinitionRecord));
                xmlSerializer.Serialize(memoryStream, this);
                // ToArray returns every byte written, regardless of the stream's current position.
                return memoryStream.ToArray();
            }
        }
        /// <summary>
        /// MemberwiseClone also copies the reference to the snapshot array. The copy is therefore
        /// measured against the source's baseline until CalculateState runs on the copy. The
        /// snapshot array is only ever replaced, never written into, so the two records cannot
        /// alter each other's baseline.
        /// </summary>
        public ParseDefinitionRecord Clone()
        {
            var clone = (ParseDefinitionRecord)this.MemberwiseClone();
            if (verifiedParsedContentList != null)
                clone.verifiedParsedContentList = new List<string>(verifiedParsedContentList);
            return clone;
        }
    }
}
