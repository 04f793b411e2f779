/*
 * Maps free-text product condition wording to a ProductConditionTypes value by scanning for
 * country-specific keywords. The text is lowercased and trimmed once, and the country picks a
 * keyword list. Within each list, keywords are tried in a fixed order and the first hit returns
 * immediately. If nothing matches, or any exception is thrown, the result is UNKNOWN, so callers
 * never see an exception from this lookup.
 */
using System;

namespace WeldeMex.WelleRix.Lib
{
    public class ProductHelper
    {
        /// <summary>
        /// Returns UNKNOWN when the text contains none of the keywords for the given country;
        /// matching is substring-based, so a keyword can hit anywhere in the text.
        /// </summary>
        public WeldeMex.WelleRix.Types.ProductConditionTypes LookupProductConditionType(String productConditionText, WeldeMex.PSCommonLib.Types.CountryTypes country)
        {
            // Stays UNKNOWN unless a keyword branch returns early, which is what the final return
            // hands back for unmatched text.
            Types.ProductConditionTypes productConditionReturn = Types.ProductConditionTypes.UNKNOWN;
            try
            {

                // Normalising here lets the English checks use plain IndexOf on lowercase
                // keywords; a null productConditionText throws here and the catch turns that into
                // UNKNOWN.
                productConditionText = productConditionText.ToLower().Trim();

                switch (country)
                {
                    // Although listed first, default only runs for countries without their own
                    // case below, so every country other than Germany, France, Italy and Spain
                    // gets these English keywords.
                    default:
                        {
                            // Used-type words are checked before "new" so mixed text resolves to
                            // the earlier keyword; for example "like new, used" hits "used" first
                            // and returns USED.
                            if (productConditionText.IndexOf("used") > -1)
                            {
                                productConditionReturn = WeldeMex.WelleRix.Types.ProductConditionTypes.USED;
                                return productConditionReturn;
                            }
                            else if (productConditionText.IndexOf("preplayed") > -1)
                            {
                                productConditionReturn = WeldeMex.WelleRix.Types.ProductConditionTypes.USED;
                                return productConditionReturn;
                            }
                            else if (productConditionText.IndexOf("pre-played") > -1)
                            {
                                productConditionReturn = WeldeMex.WelleRix.Types.ProductConditionTypes.USED;
                                return productConditionReturn;
                            }
                            else if (productConditionText.IndexOf("ref") > -1)
                            {
                                productConditionReturn = WeldeMex.WelleRix.Types.ProductConditionTypes.REFURBISHED;
                                return productConditionReturn;
                            }
                            else if (productConditionText.IndexOf("remanu") > -1)
                            {
                                productConditionReturn = WeldeMex.WelleRix.Types.ProductConditionTypes.REFURBISHED;
                                return productConditionReturn;
                            }
                            else if (productConditionText.IndexOf("oem") > -1)
                            {
                                productConditionReturn = WeldeMex.WelleRix.Types.ProductConditionTypes.OEM;
                                return productConditionReturn;
                            }
                            else if (productConditionText.IndexOf("brok") > -1)
                            {
                                productConditionReturn = WeldeMex.WelleRix.Types.ProductConditionTypes.BROKEN;
                                return productConditionReturn;
                            }
                            else if (productConditionText.IndexOf("open box") > -1)
                            {
                                productConditionReturn = WeldeMex.WelleRix.Types.ProductConditionTypes.USED;
                                return productConditionReturn;
                            }
                            else if (productConditionText.IndexOf("new") > -1)
                            {
                                productConditionReturn = WeldeMex.WelleRix.Types.ProductConditionTypes.NEW;
                                return productConditionReturn;
                            }
                        }
                        // Reached when no English keyword matched, leaving the UNKNOWN value for
                        // the final return.
                        break;
                    case WeldeMex.PSCommonLib.Types.CountryTypes.GERMANY:
                        {
                            // The German patterns are unanchored regular expressions, so each
                            // matches anywhere in the lowercased text; IgnoreCase applies on top
                            // of the earlier lowercasing.
                            if (System.Text.RegularExpressions.Regex.IsMatch(productConditionText, "verwendet", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                            {
                                productConditionReturn = WeldeMex.WelleRix.Types.ProductConditionTypes.USED;
                                return productConditionReturn;
                            }
                            else if (System.Text.RegularExpressions.Regex.IsMatch(productConditionText, "gebraucht", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                            {
                                productConditionReturn = WeldeMex.WelleRix.Types.ProductConditionTypes.USED;
                                return productConditionReturn;
                            }
                            else if (System.Text.RegularExpressions.Regex.IsMatch(productConditionText, "(geüberholt|Überholt)", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                            {
                                productConditionReturn = WeldeMex.WelleRix.Types.ProductConditionTypes.REFURBISHED;
                                return productConditionReturn;
                            }
                            else if (System.Text.RegularExpressions.Regex.IsMatch(productConditionText, "neu", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                            {
                                productConditionReturn = WeldeMex.WelleRix.Types.ProductConditionTypes.NEW;
                                return productConditionReturn;
                            }
                        }
                        break;
                    case WeldeMex.PSCommonLib.Types.CountryTypes.FRANCE:
                        {
                            // The French keywords keep their accents, so text must contain the
                            // accented spelling to match; "utilise" without the accent falls
                            // through to UNKNOWN.
                            if (System.Text.RegularExpressions.Regex.IsMatch(productConditionText, "utilisé", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                            {
                                productConditionReturn = WeldeMex.WelleRix.Types.ProductConditionTypes.USED;
                                return productConditionReturn;
                            }
                            else if (System.Text.RegularExpressions.Regex.IsMatch(productConditionText, "rénové", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                            {
                                productConditionReturn = WeldeMex.WelleRix.Types.ProductConditionTypes.REFURBISHED;
                                return productConditionReturn;
                            }
                            else if (System.Text.RegularExpressions.Regex.IsMatch(productConditionText, "neuf", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                            {
                                productConditionReturn = WeldeMex.WelleRix.Types.ProductConditionTypes.NEW;
                                return productConditionReturn;
                            }
                        }
                        break;
                    case WeldeMex.PSCommonLib.Types.CountryTypes.ITALY:
                        {
                            // The Italian list follows the same order as the others: used, then
                            // refurbished, then new, with the first match returned.
                            if (System.Text.RegularExpressions.Regex.IsMatch(productConditionText, "usato", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                            {
                                productConditionReturn = WeldeMex.WelleRix.Types.ProductConditionTypes.USED;
                                return productConditionReturn;
                            }
                            else if (System.Text.RegularExpressions.Regex.IsMatch(productConditionText, "ristrutturato", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                            {
                                productConditionReturn = WeldeMex.WelleRix.Types.ProductConditionTypes.REFURBISHED;
                                return productConditionReturn;
                            }
                            else if (System.Text.RegularExpressions.Regex.IsMatch(productConditionText, "nuovo", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                            {
                                productConditionReturn = WeldeMex.WelleRix.Types.ProductConditionTypes.NEW;
                                return productConditionReturn;
                            }
                        }
                        break;
                    case WeldeMex.PSCommonLib.Types.CountryTypes.SPAIN:
                        {
                            // The Spanish list uses the same order, so "nuevo" only decides the
                            // result when neither "utilizado" nor "reformado" is present.
                            if (System.Text.RegularExpressions.Regex.IsMatch(productConditionText, "utilizado", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                            {
                                productConditionReturn = WeldeMex.WelleRix.Types.ProductConditionTypes.USED;
                                return productConditionReturn;
                            }
                            else if (System.Text.RegularExpressions.Regex.IsMatch(productConditionText, "reformado", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                            {
                                productConditionReturn = WeldeMex.WelleRix.Types.ProductConditionTypes.REFURBISHED;
                                return productConditionReturn;
                            }
                            else if (System.Text.RegularExpressions.Regex.IsMatch(productConditionText, "nuevo", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                            {
                                productConditionReturn = WeldeMex.WelleRix.Types.ProductConditionTypes.NEW;
                                return productConditionReturn;
                            }
                        }
                        break;
                }

            }
            catch
            {
                // Any exception, including the null input case, is swallowed and reported as
                // UNKNOWN rather than passed to the caller.
                productConditionReturn = Types.ProductConditionTypes.UNKNOWN;
            }

            // Only reached when no branch returned early or after the catch, so the value here is
            // always UNKNOWN.
            return productConditionReturn;

        }


    }
}
