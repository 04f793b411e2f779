/*
 * Holds the working state a ParseManager instance keeps while parsing a fetched page: the page
 * text, cookie and parse-error tracking, web service access with its key, seller patterns, parse
 * definition details and the sold-by-Amazon flag, plus one fixed set of regex options.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text.RegularExpressions;
using AngleSharp;
using WeldeMex.InternetDataAccess;
using WeldeMex.WelleRix.Lib;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib;
using WeldeMex.PSCommonLib.Lib;
using WeldeMex.PSCommonLib.PSWS;
using WeldeMex.PSCommonLib.Types;

namespace WeldeMex.WelleRix
{
    /// <summary>
    /// Manager for parsing web data based upon ParseDefinition information pulled from the database. Parses content returned from a web request.
    /// </summary>
    /// <remarks>Data is loaded into a ParsedContent object</remarks>
    [SuppressMessage("Style", "IDE1006:Naming Styles")]
    [SuppressMessage("Style", "IDE0028:Simplify collection initialization")]
    [SuppressMessage("Style", "IDE0090:Use 'new(...)'")]
    [SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Not Used")]
    public partial class ParseManager
    {
        private string _webData;
        private string _originalWebData;
        /// <summary>
        /// Not readonly, so the cookie manager and parsed content can be replaced after
        /// construction.
        /// </summary>
        private CookieManager _cookieManager;
        private ParsedContent _parsedContent;
        /// <summary>
        /// Readonly fixes these references after construction, but the two lists below can still
        /// have items added or removed.
        /// </summary>
        private readonly ParseErrorManager _parseErrorManager;
        private readonly WebAccess _webHelper;
        private readonly PLWS _webService;
        private readonly System.Guid _webServiceKey;
        private readonly AlexandriaHelper _alexandriaHelper;
        private readonly List<SellerRegularExpressionHolder> _sellerRegularExpressions;
        private readonly List<ParsedValueDetail> _parseDefinitionInfo;
        private bool _soldByAmazon;
        private string _url;

        /// <summary>
        /// Singleline lets "." match newlines, so one pattern can span several lines of page
        /// markup; IgnoreCase ignores letter case.
        /// </summary>
        private const System.Text.RegularExpressions.RegexOptions Options =
            RegexOptions.IgnoreCase | RegexOptions.Singleline;
    }
}
