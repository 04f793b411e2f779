/*
 * The record engine behind Parse(string): ParseField applies one parse definition record to the
 * current text (narrowing, extraction, clean-up, validation, fetching and hand-off to the content
 * slots), ParseFieldAdvanced does the same for every match of a "!REv2" expression, and
 * LoadRetailer reads a retailer's active definitions. Also the text and date helpers the
 * marketplace parsers and review crawlers share.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Web;
using WeldeMex.InternetDataAccess;
using WeldeMex.WelleRix.Lib;
using WeldeMex.WelleRix.Types;

namespace WeldeMex.WelleRix
{
    public partial class ParseManager
    {
        #region Record engine
        /// <summary>
        /// Applies one record to webData. currentParse receives the text first extracted
        /// (ParsedData1) and the return value is the text after clean-up (ParsedData2). fieldParse
        /// is set false when nothing is extracted or a check fails. The ordinal names which
        /// occurrence of the expression or begin text is taken (0 is the first). A value is handed
        /// to the slot ContentDestinationID names (2 to 5).
        /// </summary>
        public string ParseField(ref string webData, ParseDefinitionRecord pdr, ref string currentParse, ref bool fieldParse, ref int currentContentParseOrdinal,
                                 ref string content2, ref string content3, ref string content4, ref string content5, ref CookieManager cookieManager)
        {
            string text = NarrowByRecord(webData ?? string.Empty, pdr);
            string extracted = ExtractByRecord(text, pdr, currentContentParseOrdinal);
            currentParse = extracted ?? string.Empty;

            string value;
            if (pdr.NotExists)
            {
                fieldParse = extracted == null;
                value = fieldParse ? (pdr.OverrideText ?? string.Empty) : string.Empty;
            }
            else if (extracted == null)
            {
                fieldParse = false;
                value = string.Empty;
            }
            else
            {
                value = CleanByRecord(extracted, pdr);
                fieldParse = ValidateByRecord(value, pdr);
            }

            if (fieldParse && pdr.RetrieveURLAndAppendData && !string.IsNullOrEmpty(value))
            {
                string responseUrl = string.Empty;
                string page = _webHelper.GetWebData(HttpUtility.HtmlDecode(value), string.Empty, SellerId, ref responseUrl, "GET", _url, default(ParsePageTypes), ref cookieManager);
                webData = webData + page;
                value = page;
            }

            if (fieldParse)
            {
                switch (pdr.ContentDestinationID)
                {
                    case 2:
                        content2 = value;
                        break;
                    case 3:
                        content3 = value;
                        break;
                    case 4:
                        content4 = value;
                        break;
                    case 5:
                        content5 = value;
                        break;
                }
            }
            return value;
        }

        /// <summary>
        /// For records whose expression carries "!REv2": every match of the expression (marker
        /// removed), each cleaned and checked like a single value, as the list of values.
        /// currentParse receives the raw matches joined by CRLF.
        /// </summary>
        public List<string> ParseFieldAdvanced(ref string webData, ParseDefinitionRecord pdr, out string currentParse, ref bool fieldParse, ref int currentContentParseOrdinal, int retailerID)
        {
            List<string> values = new List<string>();
            List<string> raw = new List<string>();
            string pattern = Regex.Replace(pdr.RegularExpression, "!REv2", string.Empty, RegexOptions.IgnoreCase);
            Regex regex = new Regex(pattern, RecordRegexOptions(pdr), maxRegexTimeout);
            foreach (Match match in regex.Matches(NarrowByRecord(webData ?? string.Empty, pdr)))
            {
                string extracted = MatchValue(regex, match);
                raw.Add(extracted);
                string value = CleanByRecord(extracted, pdr);
                if (ValidateByRecord(value, pdr))
                {
                    values.Add(value);
                }
            }
            currentParse = string.Join("\r\n", raw);
            fieldParse = values.Count > 0;
            return values;
        }

        private static RegexOptions RecordRegexOptions(ParseDefinitionRecord pdr)
        {
            return pdr.IgnoreCase ? RegexOptions.Singleline | RegexOptions.IgnoreCase : RegexOptions.Singleline;
        }

        private static string MatchValue(Regex regex, Match match)
        {
            return regex.GroupNumberFromName("result") >= 0 ? match.Groups["result"].Value : match.Value;
        }

        /// <summary>
        /// The part of the text the record works on: between StartMarker and the next EndMarker,
        /// then after BeginLocationBoundaryText and before EndLocationBoundaryText (a start text
        /// that is absent leaves nothing, an end text that is absent leaves the rest), then from the
        /// BeginLocationBoundary character up to the EndLocationBoundary character (when above 0).
        /// </summary>
        private string NarrowByRecord(string text, ParseDefinitionRecord pdr)
        {
            StringComparison comparison = pdr.IgnoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            text = TextAfter(text, pdr.StartMarker, comparison);
            text = TextBefore(text, pdr.EndMarker, comparison);
            text = TextAfter(text, pdr.BeginLocationBoundaryText, comparison);
            text = TextBefore(text, pdr.EndLocationBoundaryText, comparison);
            if (pdr.EndLocationBoundary > 0 && pdr.EndLocationBoundary < text.Length)
            {
                text = text.Substring(0, pdr.EndLocationBoundary);
            }
            if (pdr.BeginLocationBoundary > 0)
            {
                text = pdr.BeginLocationBoundary < text.Length ? text.Substring(pdr.BeginLocationBoundary) : string.Empty;
            }
            return text;
        }

        private static string TextAfter(string text, string marker, StringComparison comparison)
        {
            if (string.IsNullOrEmpty(marker))
            {
                return text;
            }
            int index = text.IndexOf(marker, comparison);
            return index < 0 ? string.Empty : text.Substring(index + marker.Length);
        }

        private static string TextBefore(string text, string marker, StringComparison comparison)
        {
            if (string.IsNullOrEmpty(marker))
            {
                return text;
            }
            int index = text.IndexOf(marker, comparison);
            return index < 0 ? text : text.Substring(0, index);
        }

        /// <summary>
        /// The occurrence the ordinal names of the expression's "result" group (the whole match
        /// when it has none), or of the text between BeginText and EndText moved by their pads;
        /// the whole text when the record names neither. Null when nothing is found.
        /// </summary>
        private string ExtractByRecord(string text, ParseDefinitionRecord pdr, int ordinal)
        {
            ordinal = Math.Max(ordinal, 0);
            if (!string.IsNullOrEmpty(pdr.RegularExpression))
            {
                Regex regex = new Regex(pdr.RegularExpression, RecordRegexOptions(pdr), maxRegexTimeout);
                MatchCollection matches = regex.Matches(text);
                return ordinal < matches.Count ? MatchValue(regex, matches[ordinal]) : null;
            }
            if (!string.IsNullOrEmpty(pdr.BeginText))
            {
                StringComparison comparison = pdr.IgnoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
                int begin = -1;
                for (int i = 0, from = 0; i <= ordinal; i++, from = begin + 1)
                {
                    begin = from <= text.Length ? text.IndexOf(pdr.BeginText, from, comparison) : -1;
                    if (begin < 0)
                    {
                        return null;
                    }
                }
                int start = Math.Min(Math.Max(begin + pdr.BeginText.Length + pdr.BeginTextPad, 0), text.Length);
                int end = text.Length;
                if (!string.IsNullOrEmpty(pdr.EndText))
                {
                    end = text.IndexOf(pdr.EndText, start, comparison);
                    if (end < 0)
                    {
                        return null;
                    }
                }
                end = Math.Min(Math.Max(end + pdr.EndTextPad, start), text.Length);
                return text.Substring(start, end - start);
            }
            return text.Length > 0 ? text : null;
        }

        /// <summary>
        /// The record's clean-up, in order: tags, HTML entities, white space, numbers, other
        /// characters, find/replace 1 to 5, prepend/append, override text, currency.
        /// </summary>
        private string CleanByRecord(string value, ParseDefinitionRecord pdr)
        {
            if (pdr.RemoveHTMLTags)
            {
                value = CleanRemoveHtmlTags(value);
            }
            if (pdr.TranslateHTMLEncoding)
            {
                value = HttpUtility.HtmlDecode(value);
            }
            if (pdr.RemoveWhiteSpace)
            {
                value = Regex.Replace(value, @"\s+", string.Empty);
            }
            if (pdr.RemoveNumbers)
            {
                value = Regex.Replace(value, @"\d", string.Empty);
            }
            if (pdr.RemoveCharacters)
            {
                value = Regex.Replace(value, @"[^\d\.,\-]", string.Empty);
            }
            string[,] replacements =
            {
                { pdr.FindText1, pdr.ReplaceText1 }, { pdr.FindText2, pdr.ReplaceText2 }, { pdr.FindText3, pdr.ReplaceText3 },
                { pdr.FindText4, pdr.ReplaceText4 }, { pdr.FindText5, pdr.ReplaceText5 }
            };
            for (int i = 0; i < replacements.GetLength(0); i++)
            {
                if (!string.IsNullOrEmpty(replacements[i, 0]))
                {
                    value = value.Replace(replacements[i, 0], replacements[i, 1] ?? string.Empty);
                }
            }
            value = (pdr.PrependText ?? string.Empty) + value.Trim() + (pdr.AppendText ?? string.Empty);
            if (!string.IsNullOrEmpty(pdr.OverrideText))
            {
                value = pdr.OverrideText;
            }
            if (pdr.ConvertCurrency)
            {
                try
                {
                    value = CurrencyHelper.ConvertEuroToDollar(value).ToString(CultureInfo.InvariantCulture);
                }
                catch (FormatException)
                {
                    // Not a plain amount: the empty value fails the record's checks.
                    value = string.Empty;
                }
            }
            return value.Trim();
        }

        /// <summary>
        /// The record's checks: not empty, length and value limits (-1 is off), numeric,
        /// character, URL, date and no-HTML data.
        /// </summary>
        private static bool ValidateByRecord(string value, ParseDefinitionRecord pdr)
        {
            decimal number;
            bool isNumber = decimal.TryParse(value, NumberStyles.Number, CultureInfo.CurrentCulture, out number);
            return value.Length > 0
                && (pdr.MinimumLength < 0 || value.Length >= pdr.MinimumLength)
                && (pdr.MaximumLength < 0 || value.Length <= pdr.MaximumLength)
                && (pdr.MinimumValue < 0 || (isNumber && number >= pdr.MinimumValue))
                && (pdr.MaximumValue < 0 || (isNumber && number <= pdr.MaximumValue))
                && (!pdr.ValidateNumericData || isNumber)
                && (!pdr.ValidateCharacterData || Regex.IsMatch(value, @"\p{L}"))
                && (!pdr.ValidateURL || Uri.IsWellFormedUriString(value, UriKind.RelativeOrAbsolute) && Regex.IsMatch(value, @"^(https?://|/)", RegexOptions.IgnoreCase))
                && (!pdr.ValidateDate || DateTime.TryParse(value, out DateTime _))
                && (!pdr.ValidateNoHTMLTags || !Regex.IsMatch(value, @"<[a-z/!][^>]*>", RegexOptions.IgnoreCase));
        }

        /// <summary>
        /// The retailer with its name and its active parse definitions, read through
        /// ParseDefinitionHelper.
        /// </summary>
        public Retailer LoadRetailer(int sellerId)
        {
            Retailer retailer = new Retailer();
            retailer.RetailerID = sellerId;
            retailer.RetailerName = new DbHelper().GetRetailerName(sellerId);
            retailer.SetActiveParseDefinitions(new ParseDefinitionHelper().LoadParseDefinitionsForRetailer(sellerId));
            return retailer;
        }
        #endregion

        #region Text helpers
        /// <summary>The text without tags, with white-space runs made one space, trimmed.</summary>
        public string CleanRemoveHtmlTags(string availability)
        {
            if (string.IsNullOrEmpty(availability))
            {
                return string.Empty;
            }
            return Regex.Replace(Regex.Replace(availability, "<[^>]*>", " "), @"\s+", " ").Trim();
        }

        /// <summary>The text without HTML comments, trimmed.</summary>
        public string CleanRemoveHtmlComments(string availability)
        {
            if (string.IsNullOrEmpty(availability))
            {
                return string.Empty;
            }
            return Regex.Replace(availability, "<!--.*?-->", string.Empty, RegexOptions.Singleline).Trim();
        }

        /// <summary>
        /// Review text without scripts, styles, comments and tags other than line and paragraph
        /// breaks, trimmed.
        /// </summary>
        public string RemoveNonNeededHtml(string reviewText)
        {
            if (string.IsNullOrEmpty(reviewText))
            {
                return string.Empty;
            }
            reviewText = Regex.Replace(reviewText, @"<(script|style)\b.*?</\1\s*>", string.Empty, RegexOptions.IgnoreCase | RegexOptions.Singleline);
            reviewText = Regex.Replace(reviewText, "<!--.*?-->", string.Empty, RegexOptions.Singleline);
            return Regex.Replace(reviewText, @"<(?!/?(br|p)\b)[^>]*>", string.Empty, RegexOptions.IgnoreCase).Trim();
        }

        /// <summary>
        /// Non-breaking, zero-width, tab and line-break spaces (also as entities) made one
        /// space each run, trimmed.
        /// </summary>
        public string RemoveKnownWhiteSpaces(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }
            text = Regex.Replace(text, "&nbsp;|&#160;|[\u00A0\u200B\u200C\u200D\uFEFF]", " ", RegexOptions.IgnoreCase);
            return Regex.Replace(text, @"\s+", " ").Trim();
        }
        #endregion

        #region Date helpers
        /// <summary>
        /// A review date from its text: ISO or invariant forms, the current culture, Spanish or
        /// German month names, or "N days ago" style text. DateTime.MinValue when none fits.
        /// </summary>
        public DateTime ConvertTextToDate(string dateText)
        {
            DateTime date;
            if (string.IsNullOrWhiteSpace(dateText))
            {
                return DateTime.MinValue;
            }
            dateText = HttpUtility.HtmlDecode(dateText).Trim();
            if (DateTime.TryParse(dateText, CultureInfo.InvariantCulture, DateTimeStyles.None, out date)
                || DateTime.TryParse(dateText, CultureInfo.CurrentCulture, DateTimeStyles.None, out date))
            {
                return date;
            }
            foreach (Language language in Enum.GetValues(typeof(Language)))
            {
                string english = Regex.Replace(dateText, @"\p{L}+", m => ConvertForeignMonthToEnglish(m.Value, language) is string month && month.Length > 0 ? month : m.Value);
                english = Regex.Replace(english, @"\b(de|del|der|den)\b\.?", " ", RegexOptions.IgnoreCase);
                if (english != dateText && DateTime.TryParse(english, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                {
                    return date;
                }
            }
            if (Regex.IsMatch(dateText, @"^\d+\s+(hour|day|week|month)", RegexOptions.IgnoreCase)
                && DateTime.TryParse(ConvertToDateFromTimeAgo(dateText.ToLowerInvariant()), out date))
            {
                return date;
            }
            return DateTime.MinValue;
        }

        /// <summary>
        /// As ConvertTextToDate, but read with the given exact format first when there is one.
        /// </summary>
        public DateTime ConvertTextToDate(string dateText, string format)
        {
            DateTime date;
            if (!string.IsNullOrEmpty(format) && DateTime.TryParseExact(dateText?.Trim(), format, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out date))
            {
                return date;
            }
            return ConvertTextToDate(dateText);
        }

        /// <summary>
        /// A review date read in the seller's culture: appSettings "culture_{retailerID}", else
        /// en-US; falls back to ConvertTextToDate.
        /// </summary>
        public DateTime ConvertTextToDateBySellerIdUsingCultureInfo(string reviewDateTime, int retailerID)
        {
            DateTime date;
            CultureInfo culture = new CultureInfo(ConfigurationManager.AppSettings["culture_" + retailerID] ?? "en-US");
            if (DateTime.TryParse(reviewDateTime, culture, DateTimeStyles.None, out date))
            {
                return date;
            }
            return ConvertTextToDate(reviewDateTime);
        }

        /// <summary>The local time of a Unix time in milliseconds.</summary>
        public static DateTime ConvertFromMillisecondsToDate(double milliseconds)
        {
            return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(milliseconds).ToLocalTime();
        }
        #endregion

        /// <summary>A store location copied field by field into its web-service form.</summary>
        private PriteRel.PSWS.SellerLocation ConvertSellerLocationWS_Local(PriteRel.Types.SellerLocation location)
        {
            return new PriteRel.PSWS.SellerLocation
            {
                StoreID = location.StoreID,
                StoreName = location.StoreName,
                StoreAddress1 = location.StoreAddress1,
                StoreAddress2 = location.StoreAddress2,
                StoreCity = location.StoreCity,
                StoreState = location.StoreState,
                StoreZip = location.StoreZip,
                StorePhone1 = location.StorePhone1,
                StorePhone2 = location.StorePhone2,
                StoreStockDescription = location.StoreStockDescription,
                StoreRank = location.StoreRank,
                GeoPointX = location.GeoPointX,
                GeoPointY = location.GeoPointY,
                NumberOfDaysMin = location.NumberOfDaysMin,
                NumberOfDaysMax = location.NumberOfDaysMax,
                StoreHoursMonday = location.StoreHoursMonday,
                StoreHoursTuesday = location.StoreHoursTuesday,
                StoreHoursWednesday = location.StoreHoursWednesday,
                StoreHoursThursday = location.StoreHoursThursday,
                StoreHoursFriday = location.StoreHoursFriday,
                StoreHoursSaturday = location.StoreHoursSaturday,
                StoreHoursSunday = location.StoreHoursSunday
            };
        }
    }
}
