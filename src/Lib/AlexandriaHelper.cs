/*
 * Stores a captured page in a remote content service and returns the numeric id the service
 * assigns to it, or -1 if it gets none. The service address and key are read once, from
 * application settings, when the helper is built. Each save compresses the content and posts it to
 * a query-string URL. It tries up to five times with a five-second pause after each failed try.
 * When no positive id comes back, the failure is written to the file log and to centralized
 * logging, and the error out-parameters are set.
 */
#region Using directives

using System;
using System.Configuration;
using System.IO.Compression;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using WeldeMex.InternetDataAccess;
using WeldeMex.PSCommonLib.PSWS;
using WeldeMex.PSCommonLib.Lib;
using WeldeMex.PSCommonLib.Log;
using Utility = WeldeMex.PSCommonLib.Lib.Utility;
#endregion

namespace WeldeMex.WelleRix.Lib
{
    public class AlexandriaHelper
    {
        private readonly string alexandriaServiceAddress;
        private readonly Guid alexandriaServiceKey;
        /// <summary>
        /// Used only on failure, to push a summary of the lost save to centralized logging.
        /// </summary>
        private LogHelper lh = new LogHelper();

        public AlexandriaHelper()
        {
            // new Guid throws FormatException if the configured key text is not in GUID form, so a
            // malformed setting fails construction rather than a later save.
            this.alexandriaServiceAddress = ConfigurationManager.AppSettings["alexandriaServiceURL"].GetValue("http://alexandria.example/AlexandriaDataService.svc/");
            this.alexandriaServiceKey = new Guid(ConfigurationManager.AppSettings["alexandriaServiceKey"].GetValue("00000000-0000-0000-0000-000000000000"));
        }

        /// <summary>
        /// Returns the positive ContentStoreItemID, or -1. errorOccured ends true whenever no
        /// positive id was obtained. errorDescription gains one message for each attempt whose
        /// reply held no id, plus the exception text if the retry loop is aborted.
        /// </summary>
        public Int64 SaveDataToAlexandriaDataStore(string webContent, int sellerID, int productID, int productMatchID, DateTime dateCollected, string ipAddress, string processID,
                                                     out bool errorOccured, out string errorDescription)
        {
            Int64 contentStoreId = -1;
            // With the post-increment test, attempts run while the count is 1 through 5, so there
            // are at most five posts. After five failures the count reads 6.
            var retryCount = 1;

            // Collects the reply or exception text of every failed attempt for the final
            // centralized report.
            var logSb = new StringBuilder();
            var cH = new CompressionHelper();
            var wa = new WebAccess();

            errorOccured = false;
            errorDescription = string.Empty;
            try
            {
                do
                {
                    // The collection date is formatted with the current culture's ToString and
                    // then URL-encoded. The content itself goes in the POST body, not the query.
                    var requestUrl = string.Format(
                        "{0}SaveContentCompressedAsync?ipAddress={2}&processID={3}&key={1}&compressionType=1&dateCollected={4}&sellerID={5}&productID={6}&keepUntilDateTime=1%2F1%2F2050&productMatchID={7}",
                        alexandriaServiceAddress,
                        alexandriaServiceKey,
                        ipAddress,
                        processID,
                        HttpUtility.UrlEncode(dateCollected.ToString()),
                        sellerID,
                        productID,
                        productMatchID);

                    // The content is compressed again on every attempt, so a throw from Compress
                    // lands in the outer catch and ends all retries at once.
                    var compressedwebContent = cH.Compress(webContent);

                    try
                    {
                        // A network or HTTP exception here is caught by the inner handler, which
                        // sleeps and lets the loop try again.
                        var responseDataString = wa.POSTHttp(requestUrl, compressedwebContent, 90000);

                        try
                        {
                            // If the reply lacks the ContentStoreItemID element, the group value
                            // is empty and Int64.Parse throws. That throw is turned into -1, so
                            // the attempt counts as failed.
                            contentStoreId = Int64.Parse(Regex.Match(responseDataString, @"<ContentStoreItemID>(?<result>\d+)</ContentStoreItemID>", RegexOptions.IgnoreCase).Groups["result"].Value);
                        }
                        catch
                        {
                            contentStoreId = -1;
                        }

                        // A parsed value of zero is treated as a failure as well as -1.
                        if (contentStoreId <= 0)
                        {
                            LogController.LogFileLog("Error Saving Content to Alexandria", responseDataString, MessageType.Error);
                            
                            logSb.Append(string.Format("Error Saving Content to Alexandria response:{0}", responseDataString));
                            Thread.Sleep(5000);

                            errorDescription = errorDescription + "Error Saving Content to Alexandria! check log!";

                        }
                    }
                    catch (Exception ex)
                    {
                        Thread.Sleep(5000);
                        LogController.LogFileLog("Error Save content to Alexandria Data Service", ex.Message + ex.StackTrace, MessageType.Exception);
                        logSb.AppendFormat("ex:{0} stack:{1}", ex.Message, ex.StackTrace);
                    }

                    // Breaking on success leaves the attempt counter at the number of the
                    // successful try.
                    if (contentStoreId > 0) { break; }

                } while (retryCount++ < 5);
            }
            catch (Exception ex)
            {
                // Reached only for exceptions outside the inner try, such as compression or URL
                // building. No further attempts are made.
                logSb.AppendFormat("ex:{0} stack:{1}", ex.Message, ex.StackTrace);
                LogController.LogFileLog("Failed to save data back to Alexandria Webservice (5 tries)!", ex.Message + ex.StackTrace, MessageType.Error);
                lh.LogErrorToCentralizedLogging("Failed to save data back to Alexandria Webservice(5 tries)!");
                errorDescription = errorDescription + ex.Message;
                errorOccured = true;
            }

            // After five failed posts, the RetryCount in this report shows 6, since the loop test
            // incremented past the last attempt.
            if (contentStoreId <= 0)
            {
                errorOccured = true;
                lh.LogErrorToCentralizedLogging(String.Format("Could not save Alexandria Content! Content Lost! ProcessID: {0}<br />Ext IP: {5}<br />ProductMatchID: {1}<br />{2}<br />RetryCount: {3}<br />errorMessage:{4}", processID, productMatchID, DateTime.Now, retryCount, logSb.ToString(),ipAddress));
            }
            return contentStoreId;
        }

    }

}
