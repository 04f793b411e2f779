using WeldeMex.WelleRix.Types;
using System.Collections.Concurrent;

namespace WeldeMex.WelleRix.MarketPlaceCrawlers {
  public interface IMarketplaceCrawler {
    /// <summary>
    /// To process Marketplace Sellers under the PDP
    /// </summary>
    /// <param name="webData">PDP Web data</param>
    /// <param name="plpID">plp id</param>
    /// <param name="parsedContent">Parsed Content</param>
    /// <param name="marketplaceSellerCache">Cache of marketplace sellers</param>
    ParsedContent ProcessMPSellers(string webData, int plpID, ref ParsedContent parsedContent, ConcurrentDictionary<string, MarketPlaceSeller> marketplaceSellerCache, out string errStack);

    /// <summary>
    /// To parse the marketplace products by each sellers. Mutable parameters are parsedContent and marketplaceSellerCache
    /// </summary>
    /// <param name="mpSellerData">mpSellerData</param>
    /// <param name="parsedContent">Parsed Content</param>
    /// <param name="marketplaceSellerCache">Cache of marketplace sellers</param>
    void ParseMarketplaceProductBySeller(string mpSellerData, ref ParsedContent parsedContent, ConcurrentDictionary<string, MarketPlaceSeller> marketplaceSellerCache);
  }
}
