/*
 * Serializable container that bundles one parse result with its errors, statistics and the content
 * store, seller, product and match ids it belongs to.
 */
using System;
using System.Xml.Serialization;

namespace WeldeMex.WelleRix.Types
{
    /// <summary>
    /// XmlSerializer names elements after the public properties, so the underscore-prefixed ones
    /// appear as _ParsedContentData and _ParseStatistics under the given root namespace.
    /// </summary>
    [Serializable]
    [XmlRoot(Namespace = "www.catalogwatch.example")]
    public class DataCollectionObject
    {
        #region Member Variables

        private ParsedContentData parsedContentData;
        /// <summary>
        /// Null until assigned; no empty array is created here.
        /// </summary>
        private ParseError[] parseErrors;
        private ParseStatistics parseStatistics;

        #endregion

        #region Public Properties

        public ParsedContentData _ParsedContentData
        {
            get { return parsedContentData; }
            set { parsedContentData = value; }
        }


        public ParseError[] ParseErrors
        {
            get { return parseErrors; }
            set { parseErrors = value; }
        }

        public ParseStatistics _ParseStatistics
        {
            get { return parseStatistics; }
            set { parseStatistics = value; }
        }
        public Int64 ContentStoreId { get; set; }

        public Int32 SellerId { get; set; }

        public Int32 ProductId { get; set; }

        public Int64 ProductMatchId { get; set; }

        #endregion
    }
}
