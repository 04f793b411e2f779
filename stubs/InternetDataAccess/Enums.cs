/*
 * Stand-in for WeldeMex.InternetDataAccess (the maker's fetch library, not to be had): the enums
 * src passes to WebAccess. Members are the ones src names.
 */
namespace WeldeMex.InternetDataAccess
{
    /// <summary>Kind of page a fetch is for.</summary>
    public enum ParsePageTypes
    {
        AJAX_POST, AMAZONBASKETPAGE, AMAZON_BUYING, AMPR, AmazonUKMarketPlaceRetailerBasket, BASKET, BOPIS,
        BasketPage, CART, DynamicPriceIndicatorBasketPostData, LocalStock, LocalStockWithCookies, ShoppingCart, Walmart
    }

    /// <summary>Kinds of seller pattern for marketplace seller lists.</summary>
    public enum SellerRegExTypes
    {
        MarketplaceSellerRetailer, MarketplaceSellerRetailerName, MarketplaceSellerRetailerUniqueID
    }

    /// <summary>Kinds of seller pattern for local store stock.</summary>
    public enum LocalStockRegExTypes
    {
        AlterativeStoreAddress, AlterativeStoreCity, AlterativeStoreName, AlterativeStorePostalCode, Discontinued,
        GroupBlock, InStock, StoreAvailability, StoreID, StoreQualityAndMedia, StoreQualityAndMediaPart2
    }
}
