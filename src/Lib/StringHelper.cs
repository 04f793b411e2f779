/*
 * Converts strings to and from Base64 over their UTF-16 little-endian bytes, and forwards store ID
 * normalisation to LocalStoreHelper.
 */
using System;
using System.Text;

namespace WeldeMex.WelleRix.Lib {
  public class StringHelper {
    public StringHelper() {

    }

    /// <summary>
    /// Each character takes two bytes, so "A" (41 00) encodes to QQA=, and Base64ToString turns
    /// QQA= back into "A".
    /// </summary>
    public static string StringToBase64(string src) { 
      return Convert.ToBase64String(Encoding.Unicode.GetBytes(src));
    }

    public static string Base64ToString(string src) { 
      byte[] bytes=Convert.FromBase64String(src);
      return Encoding.Unicode.GetString(bytes);
    }

    public static string NormalizeStoreID(string part1, string part2) {
      return LocalStoreHelper.GetNormalizedStoreID(part1, part2);
    }
  }
}
