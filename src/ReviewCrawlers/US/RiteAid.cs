using System.Collections.Generic;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.US
{
    /// <summary>
    /// Reads the schema.org reviews of the page.
    /// </summary>
    internal class RiteAid : AbstractReviewCrawler
    {
        public RiteAid(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId) { }

        public override List<ProductReview> Parse() => ParseSchemaOrgReviews();
    }
}
