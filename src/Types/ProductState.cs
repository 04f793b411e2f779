namespace WeldeMex.WelleRix.Types
{
    public enum ProductState
    {
        PreRelease = 1,                             // Between the ReleaseDate and the LastReleaseDate, but the StartDateTime is not filled
        NewProductYoungerThan1Month = 2,            // ReleaseDate is less than 30 days ago
        ProductYoungerThan6Months = 3,              // ReleaseDate is less than 180 days ago
        ProductOlderThan6Months = 4,                // ReleaseDate is greater than or equal to 180 days ago
        ProductOlderThan12Months = 5,               // ReleaseDate is greater than or equal to 365 days ago
        ProductOlderThan6MonthsNoMatches = 6,       // ReleaseDate is more than 180 days ago and has no Assignments and Footprints
        FullAuditOfMatches = 7,                     // CatalogProduct.Product is not filled and Part Number and Mfg Name are matched to catalog partnumber and mfg name
        Retired = 8                                 // Release Date is greater than 12 months ago and there are no matches.
    }
}
