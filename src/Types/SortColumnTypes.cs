/*
 * Columns a listing can be sorted by; Filler0 holds 0, so Description starts at 1.
 */
namespace WeldeMex.WelleRix.Types
{
    public enum SortColumnTypes
    {
        Filler0,
        Description,
        Manufacturer,
        ManufacturerPartNumber,
        Retailer,
        Price,
        PriceDeltaDollar,
        PriceDeltaPercentage,
        RetailerPrice,
        RetailerSKU
    }
}
