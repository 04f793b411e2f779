using System;
using System.Configuration;
using System.Globalization;

namespace WeldeMex.WelleRix
{
    /// <summary>
    /// Converts euro amounts read from European pages into dollars.
    /// </summary>
    public static class CurrencyHelper
    {
        private static readonly NumberFormatInfo EuropeanFormat = new NumberFormatInfo { NumberDecimalSeparator = ",", NumberGroupSeparator = "." };

        /// <summary>
        /// Reads an amount in European format ("1.599,00", "74,98") and converts it at the rate in
        /// appSettings "euroToDollarRate". Empty or malformed text throws, as callers expect.
        /// </summary>
        public static decimal ConvertEuroToDollar(string euroShippingText)
        {
            decimal euros = decimal.Parse(euroShippingText.Trim(), NumberStyles.Number, EuropeanFormat);
            decimal rate = decimal.Parse(ConfigurationManager.AppSettings["euroToDollarRate"], CultureInfo.InvariantCulture);
            return Math.Round(euros * rate, 2);
        }
    }
}
