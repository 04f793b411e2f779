/*
 * Accepts a manufacturer part number unless it contains a '<' character, so AB<1 fails and AB-1
 * passes.
 */
using System;
using System.Text.RegularExpressions;

namespace WeldeMex.WelleRix.Lib {
  public static class Validator {
    public static bool IsValidManufacturerPartNumber(string potentialManufacturerPartNumber) {
      Boolean validManPartNum = true;

      // A null input throws ArgumentNullException from Regex.IsMatch rather than returning false.
      if (System.Text.RegularExpressions.Regex.IsMatch(potentialManufacturerPartNumber, @"\<", RegexOptions.Singleline | RegexOptions.IgnoreCase)) {
        validManPartNum = false;
      }

      return validManPartNum;
    }
  }
}
