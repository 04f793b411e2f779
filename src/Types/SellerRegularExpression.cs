using System;

namespace WeldeMex.WelleRix.Types
{
    /// <summary>
    /// One of a seller's configured regular expressions (the value is the "result" group).
    /// </summary>
    [Serializable]
    public class SellerRegularExpression
    {
        public int RegExID { get; set; }
        public int SellerID { get; set; }
        public int RegExTypeID { get; set; }
        public string RegExTypeName { get; set; }
        public string RegExName { get; set; }
        public string RegEx { get; set; }
        public string PrependText { get; set; }
        public string AppendText { get; set; }
        public string BeginLocationRegEx { get; set; }
        public string EndLocationRegEx { get; set; }
        public bool UrlDecodePreProcess { get; set; }
        public bool UrlDecodePostProcess { get; set; }
        public bool UrlEncodePreProcess { get; set; }
        public bool UrlEncodePostProcess { get; set; }
        public bool HtmlDecodeURL { get; set; }
        public DateTime DateEntered { get; set; }
        public DateTime DateModified { get; set; }
        public string EnteredBy { get; set; }
        public string LastModifiedBy { get; set; }
    }

    /// <summary>
    /// A seller's expressions as loaded from the web service, with the time they were loaded.
    /// </summary>
    public class SellerRegularExpressionHolder
    {
        public int SellerID { get; set; }
        public DateTime DateTimeLoaded { get; set; }
        public System.Data.DataTable RegularExpressionsDataTable { get; set; }
    }
}
