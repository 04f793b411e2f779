using WeldeMex.WelleRix.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.GR
{
    /// <summary>
    /// The same retailer's review pages as MediaMarktDe, read the same way.
    /// </summary>
    internal class MediaMarktGr : DE.MediaMarktDe
    {
        public MediaMarktGr(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId) { }
    }
}
