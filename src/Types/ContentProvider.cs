/*
 * Mutable settings holder for one content provider: its identity, processing priority, parse
 * helper, raw content, country and whether it is a price engine. Every property wraps a plain
 * field with no checks, so a value is whatever the caller last set.
 */
using System.Collections.Generic;
using WeldeMex.PSCommonLib.Types;


namespace WeldeMex.WelleRix.Types
{
    public class ContentProvider
    {
        #region Public Properties
        /// <summary>
        /// Auto-property with no initializer, so it stays null until a caller assigns a list.
        /// </summary>
        public List<string> ProductImageURLs { get; set; }

        public int ContentProviderID
        {
            get { return contentProviderID; }
            set { contentProviderID = value; }
        }

        public string ContentProviderName
        {
            get { return contentProviderName; }
            set { contentProviderName = value; }
        }

        public int RetailerIDToEmulate
        {
            get { return retailerIDToEmulate; }
            set { retailerIDToEmulate = value; }
        }

        public int ProcessPriority
        {
            get { return processPriority; }
            set { processPriority = value; }
        }

        public ProductParseHelper ParseHelper
        {
            get { return productParseHelper; }
            set { productParseHelper = value; }
        }
        public string RawContent
        {
            get { return rawContent; }
            set { rawContent = value; }
        }

        public bool IsPriceEngine
        {
            get { return isPriceEngine; }
            set { isPriceEngine = value; }
        }
        public CountryTypes Country
        {
            get { return country; }
            set { country = value; }
        }
        #endregion

        #region Member Variables
        /// <summary>
        /// Numeric fields start at zero and strings at null, since no constructor sets them.
        /// </summary>
        int contentProviderID;
        string contentProviderName;
        int retailerIDToEmulate;
        int processPriority;
        /// <summary>
        /// Stays null until ParseHelper is set; nothing in this class creates one.
        /// </summary>
        ProductParseHelper productParseHelper;
        string rawContent;

        bool isPriceEngine;

        CountryTypes country;

        #endregion
    }
}
