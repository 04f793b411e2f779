/*
 * A serializable record of one page parse that holds identifiers, URLs, flags, counts and per-step
 * elapsed times as plain settable properties with no logic of their own, so every value is
 * whatever the code that fills it sets. Because the class is marked Serializable, all of its
 * backing fields are serialized with it, so a property added here is carried along with the rest.
 */
using System;
using WeldeMex.PSCommonLib.Types;

namespace WeldeMex.WelleRix.Types
{
    /// <summary>
    /// Figures about one parse of a page: what was parsed, for which product and retailer, and how
    /// long each step took.
    /// </summary>
    [Serializable]
    public class ParseStatistics
    {
        public int PlpID { get; set; }
        public int ProductMatchID { get; set; }
        public int ProductUpdateID { get; set; }
        public int RetailerID { get; set; }
        public int PageSize { get; set; }
        public CountryTypes Country { get; set; }
        public string OriginalURL { get; set; }
        public string NewURL { get; set; }
        public bool HasMAPSet { get; set; }
        public bool HasCompliance { get; set; }
        public long AlexandriaContentStoreItemID { get; set; }
        /// <summary>
        /// The timing values are plain longs with no unit fixed by this type, so the code that
        /// fills them and the code that reads them must agree on one.
        /// </summary>
        public long TimeToParse { get; set; }
        public long TimeToDownload { get; set; }
        public long TimeToFetchPacket { get; set; }
        public long TimeGettingRetailer { get; set; }
        public long TimeToSaveToAlexandria { get; set; }
        public long TimeToSaveScreenshot { get; set; }
        public long TimeSleeping { get; set; }
        public DateTime ParseDateTime { get; set; }
        public string CrawlerID { get; set; }
        public string CrawlerVersion { get; set; }
        public string ExternalRequestIP { get; set; }
        public int TotalRequestCount { get; set; }
        public int SuccessfulParseDefs { get; set; }
        public int TotalCaptchaCount { get; set; }
        public long ParseDefTime { get; set; }
        public int ScreenCaptureID { get; set; }
        public bool Reprocess { get; set; }
        public int ScreenshotCount { get; set; }
        public int SellerConfigurationVersion { get; set; }
        public bool MaintenanceModeCheckRequest { get; set; }
        public Guid BatchId { get; set; }
    }
}
