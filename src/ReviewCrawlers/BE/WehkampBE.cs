using WeldeMex.WelleRix.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.BE
{
    /// <summary>
    /// The same retailer's review pages as WehkampNl, read the same way.
    /// </summary>
    internal class WehkampBE : NL.WehkampNl
    {
        public WehkampBE(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId) { }
    }
}
