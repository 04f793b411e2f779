using WeldeMex.WelleRix.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.RU
{
    /// <summary>
    /// The same retailer's review pages as MyToysDe, read the same way.
    /// </summary>
    internal class MyToysRu : DE.MyToysDe
    {
        public MyToysRu(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId) { }
    }
}
