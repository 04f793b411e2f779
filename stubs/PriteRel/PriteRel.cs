/*
 * Stand-in for WeldeMex.PriteRel (the maker's second shared library, not to be had): the Lib,
 * Log, Types, PSWS, ZENRIVIA and ErrorManager members src uses. Logging goes to the same log file
 * as the PSCommonLib stand-in.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using WeldeMex.PSCommonLib.Types;

namespace WeldeMex.PriteRel.Lib
{
    public static class SafeCast
    {
        public static T GetValue<T>(object value, T defaultValue) => WeldeMex.PSCommonLib.Lib.SafeCast.GetValue(value, defaultValue);
    }

    public static class CommonFunctions
    {
        /// <summary>The text without its HTML tags.</summary>
        public static string RemoveHTMLTags(string reviewText)
            => reviewText == null ? string.Empty : Regex.Replace(reviewText, "<[^>]*>", string.Empty);
    }

    public static class StringHelper
    {
        /// <summary>One store key from two parts: whitespace removed, upper case, joined by '_'.</summary>
        public static string NormalizeStoreID(this string part1, string part2)
            => Regex.Replace($"{part1}_{part2}", @"\s+", string.Empty).ToUpperInvariant();

        /// <summary>Each separated word with its first letter upper case and the rest lower.</summary>
        public static string CaptializeFirstLetters(this string value, char separator)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            var words = value.ToLower(CultureInfo.CurrentCulture).Split(separator);
            for (var i = 0; i < words.Length; i++)
            {
                if (words[i].Length > 0)
                {
                    words[i] = char.ToUpper(words[i][0], CultureInfo.CurrentCulture) + words[i].Substring(1);
                }
            }
            return string.Join(separator.ToString(), words);
        }

        /// <summary>The text after the first marker; empty when the marker is absent.</summary>
        public static string EverythingAfter(this string value, string marker)
        {
            var index = value?.IndexOf(marker, StringComparison.Ordinal) ?? -1;
            return index < 0 ? string.Empty : value.Substring(index + marker.Length);
        }

        /// <summary>The text between the first start and the next end; empty when either is absent.</summary>
        public static string EverythingBetween(this string value, string start, string end)
        {
            var after = value.EverythingAfter(start);
            var index = after.IndexOf(end, StringComparison.Ordinal);
            return index < 0 ? string.Empty : after.Substring(0, index);
        }
    }
}

namespace WeldeMex.PriteRel.Log
{
    public enum MessageType { exception, info }

    public static class LogController
    {
        public static void LogFileLog(string message, string details) => LogFileLog(message, details, MessageType.info);

        public static void LogFileLog(string message, string details, MessageType messageType)
            => WeldeMex.PSCommonLib.Log.LogController.Write($"{messageType}\t{message}\t{details}");
    }
}

namespace WeldeMex.PriteRel.ErrorManager
{
    public static class ErrorManager
    {
        public static void LogError(Exception ex) => WeldeMex.PSCommonLib.Log.LogController.Write($"exception\t{ex.Message}\t{ex}");
    }
}

namespace WeldeMex.PriteRel.ZENRIVIA
{
    public enum CountryTypes { eSA = 101 }
}

namespace WeldeMex.PriteRel.Types
{
    public enum CountryTypes { AMAZON_NL = 102, AMAZON_NL_SECONDARY = 103 }

    public enum RegularExpressionTypes { DynamicPriceIndicatorPostResponse = 101, CDATA_TAG_CompleteData = 102 }

    public class ProductReviewParsedData
    {
        public int ProductId { get; set; }
        public List<ProductReview> ProductReviews { get; set; }
    }

    public class SellerLocation
    {
        public string StoreID { get; set; }
        public string StoreName { get; set; }
        public string StoreAddress1 { get; set; }
        public string StoreAddress2 { get; set; }
        public string StoreCity { get; set; }
        public string StoreState { get; set; }
        public string StoreZip { get; set; }
        public string StorePhone1 { get; set; }
        public string StorePhone2 { get; set; }
        public string StoreStockDescription { get; set; }
        public int StoreRank { get; set; }
        public decimal GeoPointX { get; set; }
        public decimal GeoPointY { get; set; }
        public int NumberOfDaysMin { get; set; }
        public int NumberOfDaysMax { get; set; }
        public string StoreHoursMonday { get; set; }
        public string StoreHoursTuesday { get; set; }
        public string StoreHoursWednesday { get; set; }
        public string StoreHoursThursday { get; set; }
        public string StoreHoursFriday { get; set; }
        public string StoreHoursSaturday { get; set; }
        public string StoreHoursSunday { get; set; }
    }
}

namespace WeldeMex.PriteRel.PSWS
{
    /// <summary>The web-service form of a store location.</summary>
    public class SellerLocation : WeldeMex.PriteRel.Types.SellerLocation
    {
    }

    public class ShopLocalParsedData
    {
        public SellerLocation[] LocalProductInfo { get; set; }
        public bool IsProductDiscontinued { get; set; }
    }
}
