using WeldeMex.WelleRix.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.BE
{
    /// <summary>
    /// The same retailer's review pages as BolBe, read the same way.
    /// </summary>
    internal class BolNl : BolBe
    {
        public BolNl(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId) { }
    }
}
