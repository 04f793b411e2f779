using WeldeMex.WelleRix.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.NL
{
    /// <summary>
    /// The same retailer's review pages as MediaMarktDe, read the same way.
    /// </summary>
    internal class MediaMarktNl : DE.MediaMarktDe
    {
        public MediaMarktNl(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId) { }
    }
}
