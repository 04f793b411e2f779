using System.Collections.Generic;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.US
{
    /// <summary>
    /// Reads the schema.org reviews of the page and keeps the reviews handed in.
    /// </summary>
    internal class AutoTruckToys : AbstractReviewCrawler
    {
        public AutoTruckToys(string webData, Retailer seller, List<ProductReview> productReviews, string url, int plpId) : base(webData, seller, url, plpId)
        {
            _productReviews.AddRange(productReviews ?? new List<ProductReview>());
        }

        public override List<ProductReview> Parse() => ParseSchemaOrgReviews();
    }
}
