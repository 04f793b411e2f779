/*
 * Stand-in for WeldeMex.PSCommonLib.Types (the maker's shared types, not to be had): the enums
 * and data types src uses, with the members it names.
 */
using System;
using System.Collections.Generic;

namespace WeldeMex.PSCommonLib.Types
{
    public enum CountryTypes { Unknown, NOT_SET, UNITED_STATES, CANADA, FRANCE, GERMANY, ITALY, NETHERLANDS, SPAIN, SWITZERLAND }

    public enum CrawlerType { }

    public enum ImageFormat { Png }

    public enum ScreenShotType { MapViolation }

    public enum RegExTypes { Unknown, ProductId }

    /// <summary>Kinds of seller rule ParseOutProductData reads (regExTypeID).</summary>
    public enum RegularExpressionTypes
    {
        AmazonPriceFromBasket = 1, AmazonSubTotal = 2, BasketPrice = 3, NEWSUBTOTALPRICE = 4, NewPrice = 5,
        PRICEONLY = 6, PRICEPATTERN1 = 7, cart_price = 8
    }

    public enum UserGenderTypes { Unknown, Male, Female }

    public enum ProductReviewTypes
    {
        External, ClientReview, CommonProvider, CustomerReview, ExternalReviews, IsInternetWeb, Merchant, MerchantReview,
        RETAILER, RetailWebsite, ReviewDetailPage, Seller, SellerReview, Shop, Site, UserStore, VendorStore, Verified
    }

    /// <summary>Not set, unknown, and the US state and Canadian province codes.</summary>
    public enum StateTypes
    {
        NotSet, UNKNOWN,
        AL, AK, AZ, AR, CA, CO, CT, DE, DC, FL, GA, HI, ID, IL, IN, IA, KS, KY, LA, ME, MD, MA, MI, MN, MS, MO, MT, NE, NV,
        NH, NJ, NM, NY, NC, ND, OH, OK, OR, PA, RI, SC, SD, TN, TX, UT, VT, VA, WA, WV, WI, WY,
        AB, BC, MB, NB, NL, NS, NT, NU, ON, PE, QC, SK, YT
    }

    public class ProductReview
    {
        public string UniqueReviewId { get; set; }
        public int ProductId { get; set; }
        public int SellerId { get; set; }
        public string ParsedVendorProductId { get; set; }
        public string ReviewTitle { get; set; }
        public string ReviewBodyHtml { get; set; }
        public string ReviewerName { get; set; }
        public string ReviewerLocation { get; set; }
        public UserGenderTypes ReviewerGender { get; set; }
        public DateTime ReviewDate { get; set; }
        public string ReviewDetailLink { get; set; }
        public decimal ReviewRatingPoints { get; set; }
        public decimal ReviewRatingPointsPossible { get; set; }
        public int UsersFoundReviewHelpfulCount { get; set; }
        public int UsersFoundReviewHelpfulSampleCount { get; set; }
        public ProductReviewTypes ProductReviewType { get; set; }
        public List<string> ReviewTag { get; set; }
        public bool? IsSyndicated { get; set; }
    }

    public class SellerLocation
    {
        public string StoreID { get; set; }
        public string StoreStockDescription { get; set; }
    }
}
