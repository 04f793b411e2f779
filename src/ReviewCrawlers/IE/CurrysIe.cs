using WeldeMex.WelleRix.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.IE
{
    /// <summary>
    /// The same retailer's review pages as CurrysUk, read the same way.
    /// </summary>
    internal class CurrysIe : UK.CurrysUk
    {
        public CurrysIe(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId) { }
    }
}
