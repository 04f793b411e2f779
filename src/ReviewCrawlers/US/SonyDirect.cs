using WeldeMex.WelleRix.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.US
{
    /// <summary>
    /// The same retailer's review pages as SonyStore, read the same way.
    /// </summary>
    internal class SonyDirect : SonyStore
    {
        public SonyDirect(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId) { }
    }
}
