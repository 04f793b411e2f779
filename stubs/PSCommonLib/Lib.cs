/*
 * Stand-in for WeldeMex.PSCommonLib.Lib (the maker's shared library, not to be had): the helpers
 * src calls, each doing the work its name says.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using WeldeMex.PSCommonLib.Log;
using WeldeMex.PSCommonLib.PSWS;

namespace WeldeMex.PSCommonLib.Lib
{
    public static class SafeCast
    {
        /// <summary>The value converted to T, else the default (null, empty or unconvertible).</summary>
        public static T GetValue<T>(this object value, T defaultValue)
        {
            if (value == null || value is DBNull)
            {
                return defaultValue;
            }
            if (value is T typed)
            {
                return typed;
            }
            var text = value as string;
            if (text != null && text.Trim().Length == 0)
            {
                return defaultValue;
            }
            try
            {
                var target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
                if (target.IsEnum)
                {
                    return text != null ? (T)Enum.Parse(target, text.Trim(), true) : (T)Enum.ToObject(target, value);
                }
                if (target == typeof(Guid))
                {
                    return (T)(object)Guid.Parse(Convert.ToString(value));
                }
                if (text != null && target != typeof(string))
                {
                    return (T)TypeDescriptor.GetConverter(target).ConvertFromString(null, CultureInfo.CurrentCulture, text.Trim());
                }
                return (T)Convert.ChangeType(value, target, CultureInfo.CurrentCulture);
            }
            catch
            {
                return defaultValue;
            }
        }

        /// <summary>A database value converted to T; DBNull and failures give the default.</summary>
        public static T GetDBValue<T>(this object value, T defaultValue) => GetValue(value, defaultValue);
    }

    public static class BarcodeHelper
    {
        /// <summary>
        /// The code as a GTIN-13 (UPC-A, EAN-8 and GTIN-14 with a leading zero padded or cut,
        /// ISBN-10 moved to 978), digits only; success says whether the check digit held.
        /// </summary>
        public static string GetStandardizedBarcode(string upc, ref bool success)
        {
            success = false;
            if (string.IsNullOrWhiteSpace(upc))
            {
                return string.Empty;
            }
            var code = new string(upc.Where(c => char.IsDigit(c) || c == 'X' || c == 'x').ToArray()).ToUpperInvariant();
            if (code.Length == 10)
            {
                if (!IsbnTenValid(code))
                {
                    return code;
                }
                code = "978" + code.Substring(0, 9);
                code += CheckDigit(code);
            }
            if (code.Contains("X"))
            {
                return code;
            }
            if (code.Length == 14 && code[0] == '0')
            {
                code = code.Substring(1);
            }
            if (code.Length != 8 && code.Length != 12 && code.Length != 13 && code.Length != 14)
            {
                return code;
            }
            if (CheckDigit(code.Substring(0, code.Length - 1)) != code[code.Length - 1])
            {
                return code;
            }
            success = true;
            return code.Length < 13 ? code.PadLeft(13, '0') : code;
        }

        private static char CheckDigit(string body)
        {
            var sum = 0;
            for (var i = 0; i < body.Length; i++)
            {
                var digit = body[body.Length - 1 - i] - '0';
                sum += i % 2 == 0 ? digit * 3 : digit;
            }
            return (char)('0' + (10 - sum % 10) % 10);
        }

        private static bool IsbnTenValid(string code)
        {
            var sum = 0;
            for (var i = 0; i < 10; i++)
            {
                if (!char.IsDigit(code[i]) && !(i == 9 && code[i] == 'X'))
                {
                    return false;
                }
                sum += (10 - i) * (code[i] == 'X' ? 10 : code[i] - '0');
            }
            return sum % 11 == 0;
        }
    }

    public class CompressionHelper
    {
        /// <summary>The text as UTF-8, GZip-compressed (compressionType=1).</summary>
        public byte[] Compress(string content)
        {
            using (var output = new MemoryStream())
            {
                using (var gzip = new GZipStream(output, CompressionMode.Compress))
                {
                    var bytes = Encoding.UTF8.GetBytes(content ?? string.Empty);
                    gzip.Write(bytes, 0, bytes.Length);
                }
                return output.ToArray();
            }
        }
    }

    public class LogHelper
    {
        public void LogErrorToCentralizedLogging(string message) => LogController.LogFileLog(message, string.Empty, MessageType.Error);

        public void LogErrorToCentralizedLogging(string message, Exception ex) => LogController.LogFileLog(message, ex?.ToString(), MessageType.Exception);
    }

    public static class SellerHelper
    {
        public static bool IsAmazon(int retailerID) => Flag(retailerID, "IsAmazon");

        public static bool IsMarketplace(int retailerID) => Flag(retailerID, "IsMarketplace");

        private static bool Flag(int retailerID, string column)
            => StandInData.Rows("Retailers", "RetailerID", retailerID).Any(r => StandInData.Text(r, column).GetValue(false));
    }

    /// <summary>Named by aliases in src only.</summary>
    public class Utility
    {
    }
}
