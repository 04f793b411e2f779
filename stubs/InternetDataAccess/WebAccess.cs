/*
 * Stand-in for WeldeMex.InternetDataAccess.WebAccess, CookieManager and parsehelper (the maker's
 * fetch library, not to be had). Fetches for real with HttpWebRequest; the seller patterns come
 * from the local stand-in data file (StandInData).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using WeldeMex.PSCommonLib.PSWS;

namespace WeldeMex.InternetDataAccess
{
    /// <summary>Cookie jar kept across requests.</summary>
    public class CookieManager
    {
        public CookieContainer Cookies { get; } = new CookieContainer();
    }

    public class WebAccess
    {
        private readonly CookieManager _cookies = new CookieManager();

        public string GetWebData(string url, string postData, int sellerId, ref string responseInfo,
            string method = "GET", string referer = "", ParsePageTypes pageType = default)
        {
            CookieManager cookieManager = _cookies;
            return GetWebData(url, postData, sellerId, ref responseInfo, method, referer, pageType, ref cookieManager);
        }

        /// <summary>
        /// Fetches url (GET, or POST with postData as a form body), with the referer, the cookie
        /// manager's cookies and the extra query-string pairs appended. Returns the body and hands
        /// the final URL back through responseInfo.
        /// </summary>
        public string GetWebData(string url, string postData, int sellerId, ref string responseInfo, string method,
            string referer, ParsePageTypes pageType, ref CookieManager cookieManager, List<Pair> extraQueryStringPairs = null)
        {
            if (extraQueryStringPairs != null && extraQueryStringPairs.Count > 0)
            {
                var query = new StringBuilder();
                foreach (var pair in extraQueryStringPairs)
                {
                    query.Append(query.Length == 0 ? "" : "&")
                         .Append(HttpUtility.UrlEncode(Convert.ToString(pair.First)))
                         .Append('=')
                         .Append(HttpUtility.UrlEncode(Convert.ToString(pair.Second)));
                }
                url += (url.Contains("?") ? "&" : "?") + query;
            }
            if (cookieManager == null)
            {
                cookieManager = new CookieManager();
            }
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = string.IsNullOrEmpty(method) ? "GET" : method.ToUpperInvariant();
            request.CookieContainer = cookieManager.Cookies;
            request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
            request.AllowAutoRedirect = true;
            if (!string.IsNullOrEmpty(referer) && Uri.IsWellFormedUriString(referer, UriKind.Absolute))
            {
                request.Referer = referer;
            }
            if (request.Method == "POST")
            {
                var body = Encoding.UTF8.GetBytes(postData ?? string.Empty);
                request.ContentType = "application/x-www-form-urlencoded";
                request.ContentLength = body.Length;
                using (var stream = request.GetRequestStream())
                {
                    stream.Write(body, 0, body.Length);
                }
            }
            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException ex) when (ex.Response is HttpWebResponse errorResponse)
            {
                response = errorResponse;
            }
            using (response)
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                responseInfo = response.ResponseUri.ToString();
                return reader.ReadToEnd();
            }
        }

        /// <summary>Posts the bytes to url and returns the reply text.</summary>
        public string POSTHttp(string url, byte[] postData, int timeout)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.Timeout = timeout;
            request.ContentType = "application/octet-stream";
            request.ContentLength = postData.Length;
            using (var stream = request.GetRequestStream())
            {
                stream.Write(postData, 0, postData.Length);
            }
            using (var response = request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        public List<string> EvaluateSellerRegEx(int sellerId, SellerRegExTypes regExType, string webData)
            => Evaluate(sellerId, regExType.ToString(), webData, false);

        public string EvaluateSellerRegExGetFirstValue(int sellerId, SellerRegExTypes regExType, string webData)
            => First(Evaluate(sellerId, regExType.ToString(), webData, true));

        public List<string> EvaluateSellerLocalStockRegEx(int sellerId, LocalStockRegExTypes regExType, string webData)
            => Evaluate(sellerId, regExType.ToString(), webData, false);

        public string EvaluateSellerLocalStockRegExGetFirstValue(int sellerId, LocalStockRegExTypes regExType, string webData)
            => First(Evaluate(sellerId, regExType.ToString(), webData, true));

        private static string First(List<string> values) => values.Count > 0 ? values[0] : string.Empty;

        /// <summary>
        /// Runs the seller's patterns of the named type over the text, in file order, and returns
        /// the "result" captures (the whole match where a pattern has no such group).
        /// </summary>
        private static List<string> Evaluate(int sellerId, string regExType, string webData, bool firstOnly)
        {
            var values = new List<string>();
            if (string.IsNullOrEmpty(webData))
            {
                return values;
            }
            foreach (var pattern in StandInData.SellerPatterns(sellerId, regExType))
            {
                var regex = new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
                foreach (Match match in regex.Matches(webData))
                {
                    var value = regex.GroupNumberFromName("result") >= 0 ? match.Groups["result"].Value : match.Value;
                    if (value.Length == 0)
                    {
                        continue;
                    }
                    values.Add(value);
                    if (firstOnly)
                    {
                        return values;
                    }
                }
            }
            return values;
        }
    }

    /// <summary>Text helper of the fetch library.</summary>
    public static class parsehelper
    {
        public static string RemoveHtmlTags(string text)
            => text == null ? string.Empty : Regex.Replace(text, "<[^>]*>", string.Empty);
    }
}
