namespace WeldeMex.WelleRix.Types
{
    /// <summary>
    /// The seller a local-stock page belongs to, and how its store IDs are built: 1 from address
    /// and postal code, 2 from name and city, otherwise from the seller's StoreID expression.
    /// </summary>
    public class SellerLocalStockDetails
    {
        public int SellerID { get; set; }
        public int UseAlternativeStoreID { get; set; }
    }

    /// <summary>The kind of offer a seller makes for a product, and whether it makes any.</summary>
    public class SellerProductOfferType
    {
        public string OfferType { get; set; }
        public bool Offers { get; set; }
    }

    public enum ModifiedByTypes
    {
        AutoMatch = 1
    }

    public enum Language
    {
        Spanish,
        German
    }
}
