using System;
using System.Collections;
using System.Collections.Generic;

using System.Data;
using System.Text;
using System.Text.RegularExpressions;
using WeldeMex.PSCommonLib.Lib;
using WeldeMex.PSCommonLib.Types;
using System.Configuration;
using System.Web;

using WeldeMex.WelleRix.Types;
using WeldeMex.WelleRix.Lib;

namespace WeldeMex.WelleRix
{
    public class ProductParseHelper
    {
        /// <summary>
        /// Matches every character that is not an ASCII letter, digit, space or hyphen (the
        /// trailing "-" in the class is a literal). GetBestValue's STOCK case deletes these
        /// characters from the first two stock texts before comparing them case-insensitively, so
        /// "In Stock!" and "in stock" count as the same value and do not fail the parse.
        /// </summary>
        private Regex rgx = new Regex("[^a-zA-Z0-9 -]");
        /// <summary>
        /// Read once per process when the type is first used, from the
        /// gameFormatAliasDTMaxAgeMinutes appSetting with 60 passed as the default.
        /// GetGameFormatAliases drops its cached DataView once the load time is more than this many
        /// minutes old.
        /// </summary>
        static int gameFormatAliasDTMaxAgeMinutes = WeldeMex.PSCommonLib.Lib.SafeCast.GetValue(System.Configuration.ConfigurationManager.AppSettings["gameFormatAliasDTMaxAgeMinutes"], 60); /* minutes */
        /// <summary>
        /// Shared lock for GetGameFormatAliases; the cache is re-checked inside the lock so that
        /// only one thread runs the database load while the others wait and then reuse its result.
        /// </summary>
        static object gameFormatAliasLoadLock = new object();



    #region Member Variables
        /// <summary>
        /// -1 after every reset. IsValid reports false while this is negative; each LoadData
        /// overload copies it from ParseStatistics, and the convenience overloads put 1001 there so
        /// that test passes.
        /// </summary>
        private int plpID;
        private int productMatchID;
        private int productUpdateID;

        /// <summary>
        /// Main price, with -1 meaning none was found. It is filled from the Prices field or from a
        /// listed seller's marketplace entry, then rewritten by the derivation steps at the end of
        /// LoadData (rebates, price including shipping, basket price, VAT-free price, discounts and
        /// the rules that set it to 0).
        /// </summary>
        private decimal price;
        /// <summary>
        /// Set only by the PRICEINCLUDINGSHIPPING misc entry or by a listed seller's per-seller
        /// entry; when no price was found, LoadData subtracts shippingCost from it to get the
        /// price.
        /// </summary>
        private decimal priceIncludingShipping;
        private decimal priceNewWithNewContract;
        private decimal priceNewWithContractExtension;
        /// <summary>
        /// ResetVariables sets this to -1 and nothing else in this class writes it apart from the
        /// DisplayPrice setter.
        /// </summary>
        private decimal displayPrice;
        /// <summary>
        /// From the USEDPRICE misc entry, parsed without stripping "$" or commas; -1 when absent or
        /// unparsable.
        /// </summary>
        private decimal usedPrice;
        private string usedShippingEstimate;
        /// <summary>
        /// basketPrice comes from a BASKETPRICE misc entry or a listed seller's basket entry;
        /// either one also raises isBasketPrice, which makes LoadData copy basketPrice into price
        /// and skip the discount subtraction.
        /// </summary>
        private decimal basketPrice;
        private bool isBasketPrice;
        private decimal listPrice;
        /// <summary>
        /// -1 unless a buy-box owner misc entry holds a whole number.
        /// </summary>
        private int marketPlaceBuyBoxOwnerSellerID;

        /// <summary>
        /// -1 after reset means no rebate was given. A rebate value that fails to parse becomes 0
        /// and clears validParse, so 0 and -1 mean different things for the rebate fields.
        /// </summary>
        private decimal rebate1;
        private RebateTypes rebate1Type;
        /// <summary>
        /// The DateTime rebate fields only ever receive the 1/1/1980 placeholder from
        /// ResetVariables; the REBATE1/2 STARTDATE and ENDDATE misc entries fill the matching Text
        /// fields instead, as raw strings.
        /// </summary>
        private DateTime rebate1StartDate;
        private string rebate1StartDateText;
        private DateTime rebate1EndDate;
        private string rebate1EndDateText;
        private string rebate1Link;
        private decimal rebate2;
        private RebateTypes rebate2Type;
        private DateTime rebate2StartDate;
        private string rebate2StartDateText;
        private DateTime rebate2EndDate;
        private string rebate2EndDateText;
        private string rebate2Link;
        /// <summary>
        /// -1 when absent; only positive discounts are subtracted from price, and only when the
        /// price is not a basket price.
        /// </summary>
        private decimal discount1;
        private DiscountTypes discount1Type;
        private decimal discount2;
        private DiscountTypes discount2Type;
        private string retailerProductID;
        private string retailerPartNumber;
        /// <summary>
        /// -1 means unknown. For United States, Canada and unknown countries, a value of 0 or more
        /// lets LoadData write a shipping estimate when the page gave none.
        /// </summary>
        private int stockQuantity;

        /// <summary>
        /// Stored HTML-decoded. If it is still empty after parsing, LoadData copies in the first
        /// non-empty of descriptions 2 to 5.
        /// </summary>
        private string shortDescription;
        private string shortDescription2;
        private string shortDescription3;
        private string shortDescription4;
        private string shortDescription5;
        private string longDescription;
        private string manufacturer;
        /// <summary>
        /// -1 after reset. Filled by the manufacturer-name lookup or, failing that and if enabled,
        /// by the first-token lookup on shortDescription; the four-argument LoadData overload
        /// overwrites whatever either lookup found.
        /// </summary>
        private int manufacturerID;
        private string manufacturerPartNumber;
        private string model;
        private string productImageURL;
        private int salesRank;
        private decimal shippingCost;
        private string upc;
        private string retailerShippingEstimate;
        /// <summary>
        /// Starts true on each load and is cleared by any field that fails to parse, any mismatch
        /// GetBestValue detects and any failed CheckValidParse check; nothing sets it back to true
        /// until the next load.
        /// </summary>
        private bool validParse;
        /// <summary>
        /// Both shipping limits are -1 unless a misc entry supplies them, and both are applied to
        /// shippingCost near the end of LoadData: first the free-shipping threshold, then the
        /// minimum charge.
        /// </summary>
        private decimal freeShippingPriceThreshold;
        private decimal minimumShippingCharge;
        /// <summary>
        /// The last Category HTML value plus any text appended by CATEGORY misc entries.
        /// categoryHTMLs holds every distinct trimmed value from the field itself and is what the
        /// CategoryID lookup and the cell-phone check read; CATEGORY entries do not reach it.
        /// </summary>
        private string categoryHTML;
        private List<string> categoryHTMLs;
        /// <summary>
        /// 0 after reset; the CategoryID getter fills it lazily from the database.
        /// </summary>
        private int categoryID;
        private List<int> categoryIDs;
        private string seoKeywords;
        private string seoTitle;
        private string seoDescription;
        private string _UNSPSC;

        private string gameESRBRating;
        private string gameDeveloperName;
        private int gameDeveloperID;
        private string gameFormatName;
        private int gameFormatID;

        private string manufacturerProductLink;

        /// <summary>
        /// -1 when absent. LoadData uses it with price and rebate1 to derive whichever of the other
        /// two is absent.
        /// </summary>
        private decimal priceMinusRebate;
        private decimal productReviewAverageReview;
        private int productReviewCount;
        private decimal productReviewTotalPossible;
        /// <summary>
        /// UNKNOWN after reset. The property reports UNKNOWN as NEW, but LoadData tests the raw
        /// field to decide whether to scan the descriptions for refurbished or open-box wording.
        /// </summary>
        private ProductConditionTypes productConditionType;
        /// <summary>
        /// Both availability flags are set only from INSTORESTOCK wording and start false on each
        /// load.
        /// </summary>
        private bool notAvailableOnLine;
        private bool availableOnLineOnly;
        /// <summary>
        /// Price without VAT, -1 when absent. It becomes the price when no positive price was found
        /// and the price is not a basket price, and CheckValidParse accepts a page where either
        /// this or price is non-negative.
        /// </summary>
        private decimal priceWOVat;
        /// <summary>
        /// Replaced by an empty list on every reset, so it has to be assigned after LoadData. If
        /// this seller is on it and the price is positive, CheckValidParse returns true before most
        /// of its checks.
        /// </summary>
        private List<int> approvedSellerListForPriceOnlyUpdates;
        /// <summary>
        /// Copied from ParseStatistics.RetailerID by the core LoadData. It is compared with
        /// AMPSELLERID values and drives the category lookup and the marketplace checks in
        /// CheckValidParse.
        /// </summary>
        private int sellerID;
        private DateTime publishDate;
        private string updatedProductURL;
        private string publisher;
        private string isbn;
        private string isbn13;
        /// <summary>
        /// Standardized code written by the UPC, ISBN and ISBN13 setters whenever BarcodeHelper
        /// reports success, so the last successful setter wins.
        /// </summary>
        private string barcode;
        /// <summary>
        /// Copied from ParseStatistics.PageSize; when this.sellerID is a marketplace, a page below
        /// 1500 fails validation.
        /// </summary>
        private int pageSize;
        /// <summary>
        /// Raised only by a DOWNLOADERROR entry with non-empty text; CheckValidParse checks it
        /// first and appends that text as the reason.
        /// </summary>
        private bool crawlerErrorOccured;
        private string crawlerErrorDescription;
        /// <summary>
        /// Both flags are copied from ParseStatistics on every core load; ResetVariables clears
        /// hasMAPSet but leaves hasCompliance alone.
        /// </summary>
        private bool hasMAPSet;
        private bool hasCompliance = false;

        private string productTitle;
        private string brandLogoURL;
        private string videoURL;
        private string sku;

        private bool maintenance;
        private string size;
        private string flavor;
        private string color;
        private string aPlusContent;
        private string productRank;


    /// <summary>
    /// Set by any DOWNLOADERROR entry, even one with empty text; together with isBlocked it decides
    /// ShouldResubmit.
    /// </summary>
    private bool downloadError;
    private string packageTypeRaw;
    private int packageQuantity;
    private List<string> relatedSearchKeywords;
    private List<string> relatedProductIDs;
    private List<string> newerVersionProductIDs;

        /// <summary>
        /// Of these flags only requirePrice is reset (to true) by ResetVariables; the others keep
        /// whatever a caller assigned, across any number of loads.
        /// </summary>
        private bool requirePrice;
        private bool requireManufacturerPartNumber;
        private bool requireManufacturerPartNumberOrUPC;
        private bool requireRetailerPartNumber;
        private bool requireRetailerProductID;
        private bool requireManufacturerName;
        private bool requireManufacturerID;
        private bool requireShortDescription;
        private bool requireRetailerShippingEstimate;

    /// <summary>
    /// Both are reset to true on every load. As CheckValidParse is written, the no-price and
    /// no-shipping-estimate checks run only while the matching flag is true, and even then they
    /// pass as soon as any marketplace seller was found.
    /// </summary>
    private bool allowMPSellerAsOnlyPrice;
    private bool allowMPSellerAsOnlyStock;

        /// <summary>
        /// Raw per-seller strings of the form "sellerKey^value", collected by GetBestValue and
        /// ProcessMiscData and merged into MarketPlaceSeller entries by ProcessMarketPlaceSellers.
        /// Every load replaces each list with an empty one.
        /// </summary>
        private System.Collections.ArrayList marketPlaceHolderStock;
        private System.Collections.ArrayList marketPlaceHolderPrice;
        private System.Collections.ArrayList marketPlaceHolderPriceIncludingShipping;
        private System.Collections.ArrayList marketPlaceHolderRebate1;
        private System.Collections.ArrayList marketPlaceHolderRebate2;
        /// <summary>
        /// Merged sellers, one per MarketPlaceAvalonSellerID as the merge loops maintain it.
        /// GetMarketPlaceSellerID also adds placeholder sellers here for keys that are not numbers.
        /// </summary>
        private System.Collections.ArrayList marketPlaceSellers;
        private System.Collections.ArrayList marketPlaceHolderBasketPrice;
        private System.Collections.ArrayList marketPlaceHolderProductCondition;
        private System.Collections.ArrayList marketPlaceHolderShippingCost;
        private System.Collections.ArrayList marketPlaceHolderShipFromLocation;
        private System.Collections.ArrayList marketPlaceHolderPriceMinusRebate;
        private System.Collections.ArrayList marketPlaceHolderUpdatedProductURL;
        private System.Collections.ArrayList marketPlaceHolderSellerRatingOutOf5;
        private System.Collections.ArrayList marketPlaceHolderSellerRatingCount;
        private System.Collections.ArrayList marketPlaceHolderSellerEmail;
        private System.Collections.ArrayList marketPlaceHolderSellerPhone;
        private System.Collections.ArrayList marketPlaceHolderSellerAboutUs;
        private System.Collections.ArrayList marketPlaceHolderSellerId;

        /// <summary>
        /// Content-store IDs per seller, kept only when a CONTENTSTOREID value has a digit directly
        /// before a caret.
        /// </summary>
        private System.Collections.ArrayList marketPlaceHolderContentStoreID;

    /// <summary>
    /// True when any AMPSELLERID value equals this.sellerID written as text. Only
    /// ProcessMarketPlaceSellers sets it, so it stays false for retailers that are not
    /// marketplaces.
    /// </summary>
    private bool productisAvailableDirectFromSeller;

        /// <summary>
        /// Attribute name to value, both strings, filled from the Attributes field near the end of
        /// LoadData.
        /// </summary>
        private System.Collections.Hashtable productAttribute;
        /// <summary>
        /// Collects every failure message from LoadData, GetBestValue and each CheckValidParse
        /// call, appended back to back with no separator.
        /// </summary>
        private System.Text.StringBuilder reasonFailedParse;

        /// <summary>
        /// Database lookups for manufacturer, game developer and game format IDs; each helper
        /// instance owns one.
        /// </summary>
        private ProductParseHelperData productParseHelperData = new ProductParseHelperData();
        /// <summary>
        /// Maps condition text to ProductConditionTypes for a country, used by ProcessMiscData and
        /// by the per-seller condition merge.
        /// </summary>
        private ProductHelper productHelper = new ProductHelper();

        private bool productDiscontinued;
        /// <summary>
        /// Not touched by ResetVariables, so once a caller sets it the value holds for every later
        /// load; the constructor starts it at false.
        /// </summary>
        private bool tryToLookupManufacturerIDBasedOnFirstTokenofShortDescription;

        /// <summary>
        /// Shared by every instance; only GetGameFormatAliases loads, expires and returns it.
        /// </summary>
        private static DataView gameFormatAliasDV = null;
        /// <summary>
        /// Holds DateTime's default value until the first load, which makes the first age check in
        /// GetGameFormatAliases see an expired cache and load.
        /// </summary>
        private static DateTime gameFormatAliasLoadDateTime;

        private bool needTextIndexUpdate;

        /// <summary>
        /// From the SELLPOINTCHECK misc entry; false when absent or not a boolean.
        /// </summary>
        private bool sellPointTextFound;

        /// <summary>
        /// From the ISBLOCKED misc entry. It fails validation unless the approved-seller shortcut
        /// in CheckValidParse has already returned true.
        /// </summary>
        private bool isBlocked;
    #endregion
    #region Constructor

        public ProductParseHelper()
        {
            // Runs first so every field has its sentinel value even if the key check below throws.
            ResetVariables();
            this.tryToLookupManufacturerIDBasedOnFirstTokenofShortDescription = false; //default until otherwise set by program
            // A missing myKey setting makes ToString throw on null and a value that is not a GUID
            // makes the Guid constructor throw; both are replaced by the same generic exception,
            // so no helper can be built without a valid key.
            try
            {
                myKey = new System.Guid(System.Configuration.ConfigurationManager.AppSettings["myKey"].ToString());
            }
            catch
            {
                throw new Exception("Missing KEY application value from config file!!!");
            }
            
            // These are static ErrorManager settings, so every construction overwrites them for
            // the whole process. Errors are logged to the database log media, and each address
            // falls back to a fixed default when its appSettings key is absent.
            WeldeMex.PSCommonLib.ErrorManager.ErrorManager.SMTPServer = "mailhost01.example";
            WeldeMex.PSCommonLib.ErrorManager.ErrorManager.LogMedia = WeldeMex.PSCommonLib.Log.Media.DBLOG;
            WeldeMex.PSCommonLib.ErrorManager.ErrorManager.WebMasterEmailAddress = (System.Configuration.ConfigurationManager.AppSettings["WebmasterEmailAddress"] == null) ? "data-ops@company.example" : System.Configuration.ConfigurationManager.AppSettings["WebmasterEmailAddress"];
            WeldeMex.PSCommonLib.ErrorManager.ErrorManager.CriticalErrorEmailAddress = (System.Configuration.ConfigurationManager.AppSettings["CriticalErrorEmailAddress"] == null) ? "data-ops@company.example" : System.Configuration.ConfigurationManager.AppSettings["CriticalErrorEmailAddress"];

        }
    #endregion
    #region Public Methods
        #region Access Methods

        public int PlpID
        {
            get 
            {
                return plpID;
            }
            set
            {
                plpID = value;
            }
        }

        public int ProductMatchID
        {
            get
            {
                return productMatchID;
            }
            set
            {
                productMatchID = value;
            }
        }

        public int ProductUpdateID
        {
            get
            {
                return productUpdateID;
            }
            set
            {
                productUpdateID = value;
            }
        }

        /// <summary>
        /// Price as derived by LoadData; -1 means none was found, and 0 is written by the rules for
        /// retailers whose only offers are marketplace sellers or who have no offer at all.
        /// </summary>
        public decimal Price
        {
            get
            {
                return this.price;
            }

            set
            {
                price = value;
            }
        }

        public decimal PriceIncludingShipping
        {
            get
            {
                return this.priceIncludingShipping;
            }
            set
            {
                priceIncludingShipping = value;
            }
        }

        public decimal PriceNewWithNewContract
        {
            get
            {
                return this.priceNewWithNewContract;
            }
            set
            {
                priceNewWithNewContract = value;
            }
        }

        public decimal PriceNewWithContractExtension
        {
            get
            {
                return this.priceNewWithContractExtension;
            }
            set
            {
                priceNewWithContractExtension = value;
            }
        }

        public decimal DisplayPrice
        {
            get
            {
                return this.displayPrice;
            }
            set
            {
                displayPrice = value;
            }

        }


        public decimal BasketPrice
        {
            get
            {
                return this.basketPrice;
            }

            set
            {
                basketPrice = value;
            }
        }

        public bool IsBasketPrice
        {
            get
            {
                return this.isBasketPrice;
            }

            set
            {
                isBasketPrice = value;
            }
        }


        public decimal ListPrice
        {
            get
            {
                return this.listPrice;
            }

            set
            {
                listPrice = value;
            }
        }

        public int MarketPlaceBuyBoxOwnerSellerID
        {
            get { return this.marketPlaceBuyBoxOwnerSellerID; }
            set { this.marketPlaceBuyBoxOwnerSellerID = value; }
        }


        public decimal Rebate1
        {
            get
            {
                return rebate1;
            }

            set
            {
                rebate1 = value;
            }
        }

        public RebateTypes Rebate1Type
        {
            get
            {
                return rebate1Type;
            }

            set
            {
                rebate1Type = value;
            }
        }

        public DateTime Rebate1StartDate
        {
            get
            {
                return rebate1StartDate;
            }
            set
            {
                rebate1StartDate = value;
            }
        }

        public string Rebate1StartDateText
        {
            get
            {
                return rebate1StartDateText;
            }
            set
            {
                rebate1StartDateText = value;
            }
        }

        public DateTime Rebate1EndDate
        {
            get
            {
                return rebate1EndDate;
            }

            set
            {
                rebate1EndDate = value;
            }
        }

        public string Rebate1EndDateText
        {
            get
            {
                return rebate1EndDateText;
            }
            set
            {
                rebate1EndDateText = value;
            }
        }

        public string Rebate1Link
        {
            get
            {
                return rebate1Link;
            }
            set
            {
                rebate1Link = value;
            }
        }

        public decimal Rebate2
        {
            get
            {
                return rebate2;
            }

            set
            {
                rebate2 = value;
            }
        }

        public RebateTypes Rebate2Type
        {
            get
            {
                return rebate2Type;
            }

            set
            {
                rebate2Type = value;
            }
        }

        public DateTime Rebate2StartDate
        {
            get
            {
                return rebate2StartDate;
            }

            set
            {
                rebate2StartDate = value;
            }
        }

        public string Rebate2StartDateText
        {
            get
            {
                return rebate2StartDateText;
            }
            set
            {
                rebate2StartDateText = value;
            }
        }

        public DateTime Rebate2EndDate
        {
            get
            {
                return rebate2EndDate;
            }

            set
            {
                rebate2EndDate = value;
            }
        }

        public string Rebate2EndDateText
        {
            get
            {
                return rebate2EndDateText;
            }
            set
            {
                rebate2EndDateText = value;
            }
        }


        public string Rebate2Link
        {
            get
            {
                return rebate2Link;
            }
            set
            {
                rebate2Link = value;
            }
        }

        public decimal Discount1
        {
            get
            {
                return discount1;
            }

            set
            {
                discount1 = value;
            }
        }

        public DiscountTypes Discount1Type
        {
            get
            {
                return discount1Type;
            }

            set
            {
                discount1Type = value;
            }
        }

        public decimal Discount2
        {
            get
            {
                return discount2;
            }

            set
            {
                discount2 = value;
            }
        }

        public DiscountTypes Discount2Type
        {
            get
            {
                return discount2Type;
            }

            set
            {
                discount2Type = value;
            }
        }

        public string RetailerProductID
        {
            get
            {
                return retailerProductID;
            }

            set
            {
                retailerProductID = value;
            }
        }

        public string RetailerPartNumber
        {
            get
            {
                return retailerPartNumber;
            }

            set
            {
                retailerPartNumber = value;
            }
        }

        /// <summary>
        /// -1 unless the stock-quantity field parsed as an integer.
        /// </summary>
        public int StockQuantity
        {
            get
            {
                return this.stockQuantity;
            }

            set
            {
                stockQuantity = value;
            }
        }
        public string ShortDescription
        {
            get
            {
                return shortDescription;
            }

            set
            {
                shortDescription = value;
            }
        }

        public string ShortDescription2
        {
            get
            {
                return shortDescription2;
            }

            set
            {
                shortDescription2 = value;
            }
        }

        public string ShortDescription3
        {
            get
            {
                return shortDescription3;
            }

            set
            {
                shortDescription3 = value;
            }
        }

        public string ShortDescription4
        {
            get
            {
                return shortDescription4;
            }

            set
            {
                shortDescription4 = value;
            }
        }

        public string ShortDescription5
        {
            get
            {
                return shortDescription5;
            }

            set
            {
                shortDescription5 = value;
            }
        }

        public string LongDescription
        {
            get
            {
                return longDescription;
            }

            set
            {
                longDescription = value;
            }
        }

        public string Manufacturer
        {
            get
            {
                return manufacturer;
            }

            set
            {
                manufacturer = value;
            }
        }

        /// <summary>
        /// -1 or 0 mean no manufacturer was matched; CheckValidParse treats anything below 1 as
        /// absent when RequireManufacturerID is set.
        /// </summary>
        public int ManufacturerID
        {
            get
            {
                return manufacturerID;
            }

            set
            {
                manufacturerID = value;
            }
        }

        public string ManufacturerPartNumber
        {
            get
            {
                return manufacturerPartNumber;
            }

            set
            {
                manufacturerPartNumber = value;
            }
        }

        public string Model
        {
            get
            {
                return model;
            }

            set
            {
                model = value;
            }
        }

        /// <summary>
        /// Also raised by PRODUCTNOTFOUND entries. A true value fails CheckValidParse right after
        /// the crawler-error check.
        /// </summary>
        public bool ProductDiscontinued
        {
            get
            {
                return productDiscontinued;
            }

            set
            {
                productDiscontinued = value;
            }
        }

        public string UPC
        {
            get
            {
                return upc;
            }

            // upc is always replaced, but barcode changes only when BarcodeHelper can standardize
            // the new value; a value it rejects leaves the previous barcode as it was.
            set
            {
                upc = value;
                bool success = false;

                string theBarcode = BarcodeHelper.GetStandardizedBarcode(upc, ref success);
                if (success == true)
                {
                    barcode = theBarcode;
                }

            }
        }

        public string ProductImageURL
        {
            get
            {
                return productImageURL;
            }

            set
            {
                productImageURL = value;
            }
        }

        public int SalesRank
        {
            get
            {
                return salesRank;
            }

            set
            {
                salesRank = value;
            }
        }

        /// <summary>
        /// -1 means unknown. LoadData zeroes it when the price reaches the free-shipping threshold
        /// and afterwards raises it to the minimum charge, so a minimum charge wins over free
        /// shipping.
        /// </summary>
        public decimal ShippingCost
        {
            get
            {
                return this.shippingCost;
            }

            set
            {
                shippingCost = value;
            }
        }

        /// <summary>
        /// Either the parsed stock text or text LoadData writes itself: "In Stock", "In Stock: 0",
        /// "Not available direct from seller." or "unavailable".
        /// </summary>
        public string RetailerShippingEstimate
        {
            get
            {
                return retailerShippingEstimate;
            }

            set
            {
                retailerShippingEstimate = value;
            }
        }

        public decimal UsedPrice
        {
            get
            {
                return this.usedPrice;
            }
        }
        public string UsedShippingEstimate
        {
            get
            {
                return this.usedShippingEstimate;
            }
        }

        /// <summary>
        /// Each IsValid or IsValidSpidoParse call reruns CheckValidParse, which appends its failure
        /// reason again, so reading this after several checks can show the same reason more than
        /// once.
        /// </summary>
        public string ReasonFailedParse
        {
            get
            {
                return reasonFailedParse.ToString();
            }
        }


        public decimal FreeShippingPriceThreshold
        {
            get
            {
                return freeShippingPriceThreshold;
            }
        }

        public decimal MinimumShippingCharge
        {
            get
            {
                return minimumShippingCharge;
            }
        }

        public string CategoryHTML
        {
            get
            {
                return this.categoryHTML;
            }
        }

        public List<string> CategoryHTMLs
        {
            get
            {
                return categoryHTMLs;
            }
        }

        /// <summary>
        /// Reading this property can run a database query.
        /// </summary>
        public int CategoryID
        {
            get
            {
                // The lookup runs only once a positive sellerID and at least one category text are
                // known. A result of 0 leaves the condition true, so the next read queries the
                // database again.
                if (categoryID <= 0 && categoryHTMLs.Count > 0 && this.sellerID > 0)
                {
                    string errorDescription = string.Empty;
                    // The error text is discarded; when the lookup throws, LookupCategoryID
                    // returns whatever ID it had reached, 0 if none.
                    categoryID = LookupCategoryID(categoryHTMLs.ToArray(), sellerID, ref errorDescription);
                }
                return this.categoryID;
            }
        }

    public bool DownloadError
    {
      get
      {
        return downloadError;
      }
      set
      {
        downloadError = value;
      }
    }

        /// <summary>
        /// LoadData resets this to true, so a false value must be assigned after LoadData and
        /// before IsValid to have any effect.
        /// </summary>
        public bool RequirePrice
        {
            get
            {
                return requirePrice;
            }
            set
            {
                requirePrice = value;
            }
        }

        /// <summary>
        /// When true, CheckValidParse never consults RequireManufacturerPartNumber.
        /// </summary>
        public bool RequireManufacturerPartNumberOrUPC
        {
            get
            {
                return requireManufacturerPartNumberOrUPC;
            }
            set
            {
                requireManufacturerPartNumberOrUPC = value;
            }
        }
    


        public bool RequireManufacturerPartNumber
        {
            get
            {
                return requireManufacturerPartNumber;
            }
            set
            {
                requireManufacturerPartNumber = value;
            }
        }

        public bool RequireRetailerPartNumber
        {
            get
            {
                return requireRetailerPartNumber;
            }
            set
            {
                requireRetailerPartNumber = value;
            }
        }

        public bool RequireRetailerProductID
        {
            get
            {
                return requireRetailerProductID;
            }
            set
            {
                requireRetailerProductID = value;
            }
        }

        public bool RequireManufacturerName
        {
            get
            {
                return requireManufacturerName;
            }
            set
            {
                requireManufacturerName = value;
            }
        }

        public bool RequireManufacturerID
        {
            get
            {
                return requireManufacturerID;
            }
            set
            {
                requireManufacturerID = value;
            }
        }


        public bool RequireShortDescription
        {
            get
            {
                return requireShortDescription;
            }
            set
            {
                requireShortDescription = value;
            }
        }

        public bool RequireRetailerShippingEstimate
        {
            get
            {
                return requireRetailerShippingEstimate;
            }
            set
            {
                requireRetailerShippingEstimate = value;
            }
        }

        /// <summary>
        /// Reset to true by every load; set it after LoadData if it should be false during
        /// validation.
        /// </summary>
        public bool AllowMPSellerAsOnlyStock
        {
            get
            {
                return allowMPSellerAsOnlyStock;
            }
            set
            {
                allowMPSellerAsOnlyStock = value;
            }
        }

        public bool AllowMPSellerAsOnlyPrice
        {
            get
            {
                return allowMPSellerAsOnlyPrice;
            }
            set
            {
                allowMPSellerAsOnlyPrice = value;
            }
        }

        /// <summary>
        /// Each read copies the list into a new array whose elements are the same MarketPlaceSeller
        /// objects. ProcessMarketPlaceSellers relies on this: it updates sellers through the copy
        /// and only adds to the list after its loop, so the list is never changed while it is being
        /// enumerated.
        /// </summary>
        public MarketPlaceSeller[] MarketPlaceSellers
        {
            get
            {
                 return (MarketPlaceSeller[])marketPlaceSellers.ToArray(typeof(MarketPlaceSeller));
            }
        }

        public string SEOKeywords
        {
            get
            {
                return seoKeywords;
            }
            set
            {
                seoKeywords = value;
            }
        }
        public string SEOTitle
        {
            get
            {
                return seoTitle;
            }
            set
            {
                seoTitle = value;
            }
        }

        public string SEODescription
        {
            get
            {
                return seoDescription;
            }
            set
            {
                seoDescription = value;
            }
        }

        public string UNSPSC
        {
            get
            {
                return _UNSPSC;
            }

            set
            {
                _UNSPSC = value;
            }
        }

        public string GameESRBRating
        {
            get
            {
                return gameESRBRating;
            }

            set
            {
                gameESRBRating = value;
            }
        }

        public string GameDeveloperName
        {
            get
            {
                return gameDeveloperName;
            }

            set
            {
                gameDeveloperName = value;
            }
        }

        public int GameDeveloperID
        {
            get
            {
                return gameDeveloperID;
            }

            set
            {
                gameDeveloperID = value;
            }
        }

        public string GameFormatName
        {
            get
            {
                return gameFormatName;
            }

            set
            {
                gameFormatName = value;
            }
        }

        public int GameFormatID
        {
            get
            {
                return gameFormatID;
            }

            set
            {
                gameFormatID = value;
            }
        }

        public string ManufacturerProductLink
        {
            get
            {
                return manufacturerProductLink;
            }

            set
            {
                manufacturerProductLink = value;
            }
        }

        /// <summary>
        /// Must be set before LoadData, which consults it while parsing the manufacturer;
        /// ResetVariables leaves it as it is.
        /// </summary>
        public bool TryToLookupManufacturerIDBasedOnFirstTokenofShortDescription
        {
            get { return tryToLookupManufacturerIDBasedOnFirstTokenofShortDescription; }
            set { tryToLookupManufacturerIDBasedOnFirstTokenofShortDescription = value; }
        }

        public int ProductReviewCount
        {
            get
            {
                return productReviewCount;
            }

            set
            {
                productReviewCount = value;
            }
        }
        public decimal ProductReviewAverageReview
        {
            get
            {
                return productReviewAverageReview;

            }

            set
            {
                productReviewAverageReview = value;
            }
        }

        public decimal ProductReviewTotalPossible
        {
            get
            {
                return productReviewTotalPossible;
            }

            set
            {
                productReviewTotalPossible = value;
            }
        }

        public Hashtable ProductAttribute
        {
            get
            {
                return productAttribute;
            }

            set
            {
                productAttribute = value;
            }
        }

        public ProductConditionTypes ProductConditionType
        {
            get
            {
                // Callers see UNKNOWN as NEW, while the field itself keeps UNKNOWN.
                if (productConditionType == ProductConditionTypes.UNKNOWN)
                {
                    return ProductConditionTypes.NEW;
                }
                else
                {
                    return productConditionType;
                }
            }

            set
            {
                productConditionType = value;
            }
        }


        public bool NotAvailableOnLine
        {
            get
            {
                return notAvailableOnLine;
            }

            set
            {
                notAvailableOnLine = value;
            }
        }

        public bool AvailableOnLineOnly
        {
            get
            {
                return availableOnLineOnly;
            }

            set
            {
                availableOnLineOnly = value;
            }
        }

        public decimal PriceWOVat
        {
            get { return this.priceWOVat; }
            set { this.priceWOVat = value; }
        }

        /// <summary>
        /// The core LoadData overwrites this from ParseStatistics.RetailerID, so setting it before
        /// a load has no effect on that load.
        /// </summary>
        public int SellerID
        {
            get
            {
                return sellerID;
            }

            set
            {
                sellerID = value;
            }
        }

        public bool IsValid
        {
            get
            {
                // Before any LoadData plpID is -1, so this is false; every load sets plpID from
                // ParseStatistics.
                if (plpID < 0)
                {
                    return false;
                }

                // CheckValidParse records its first failure in validParse and reasonFailedParse,
                // so this getter changes state on each read.
                return this.CheckValidParse();
            }
        }

        public bool IsValidSpidoParse
        {
            get
            {
                // Same checks as IsValid without the plpID test.
                return CheckValidParse();
            }
        }

        public bool ProductisAvailableDirectFromSeller
        {
          // Only ProcessMarketPlaceSellers sets this to true.
          get { return this.productisAvailableDirectFromSeller; }
        }

        public DateTime PublishDate
        {
            get { return publishDate; }
            set { publishDate = value; }
        }

        public string Publisher
        {
            get
            {
                return publisher;
            }
            set
            {
                publisher = value;
            }
            
        }

        public string UpdatedProductURL
        {
            get
            {
                return updatedProductURL;
            }
            set
            {
                updatedProductURL = value;
            }
        }

        public bool HasMAPSet
        {
            get
            {
                return hasMAPSet;
            }            
        }

        public bool HasCompliance
        {
            get
            {
                return hasCompliance;
            }
        }

        public List<int> ApprovedSellerListForPriceOnlyUpdates
        {
            get
            {
                // ResetVariables replaces this with an empty list, so assign it after LoadData and
                // before calling IsValid.
                return approvedSellerListForPriceOnlyUpdates;
            }
            set
            {
                approvedSellerListForPriceOnlyUpdates = value;
            }

        }



        public List<string> RelatedSearchKeywords
        {
            get
            {
                return relatedSearchKeywords;
            }
            set
            {
                relatedSearchKeywords = value;
            }
        }

        public List<string> RelatedProductIDs
        {
            get
            {
                return relatedProductIDs;
            }
            set
            {
                relatedProductIDs = value;
            }
        }

        public bool NeedTextIndexUpdate
        {
            get { return needTextIndexUpdate; }
            set { needTextIndexUpdate = value; }

        }

        public List<string> NewerVersionProductIDs
        {
            get
            {
                return newerVersionProductIDs;
            }
            set
            {
                newerVersionProductIDs = value;
            }
        }

        public string ISBN
        {
            get
            {
                return isbn;
            }
            set
            {
                isbn = value;


                // As with UPC, barcode changes only when BarcodeHelper accepts the value. The ISBN
                // misc entry calls this setter before it clears an ISBN whose length is not 10.
                bool success = false;

                string theBarcode = BarcodeHelper.GetStandardizedBarcode(isbn, ref success);
                if (success == true)
                {
                    barcode = theBarcode;
                }

            }
        }

        public string ISBN13
        {
            get
            {
                return isbn13;
            }
            set
            {
                isbn13 = value;


                // Called by the ISBN13 misc entry before it clears values that are not 13
                // characters long.
                bool success = false;

                string theBarcode = BarcodeHelper.GetStandardizedBarcode(isbn13, ref success);
                if (success == true)
                {
                    barcode = theBarcode;
                }
            }
        }

        public string Barcode
        {
            get
            {
                // Only when no barcode was stored does this try to standardize ISBN13, then UPC,
                // then ISBN, then the manufacturer part number, returning the first success
                // without storing it; otherwise, or when all four fail, it returns the stored
                // barcode.
                bool success = false;
                if (this.ISBN13 != String.Empty && barcode == string.Empty)
                {
                    string theBarcode = BarcodeHelper.GetStandardizedBarcode(isbn13, ref success);
                    if (success == true)
                    {
                        return theBarcode;
                    }
                }
                if (this.UPC != String.Empty && barcode == string.Empty)
                {
                    string theBarcode = BarcodeHelper.GetStandardizedBarcode(upc, ref success);
                    if (success == true)
                    {
                        return theBarcode;
                    }
                }
                if (this.isbn != String.Empty && barcode == string.Empty)
                {
                    string theBarcode = BarcodeHelper.GetStandardizedBarcode(isbn, ref success);
                    if (success == true)
                    {
                        return theBarcode;
                    }
                }
                if (this.ManufacturerPartNumber != String.Empty && barcode == string.Empty)
                {
                    string theBarcode = BarcodeHelper.GetStandardizedBarcode(this.ManufacturerPartNumber, ref success);
                    if (success == true)
                    {
                        return theBarcode;
                    }
                }


                return barcode;
            }
            set
            {
                barcode = value;
            }
        }

        public int PageSize
        {
            get
            {
                return pageSize;
            }
            set
            {
                pageSize = value;
            }
        }

        public bool CrawlerErrorOccured
        {
            get
            {
                return crawlerErrorOccured;
            }
            set
            {
                crawlerErrorOccured = value;
            }
        }

        public string CrawlerErrorDescription
        {
            get
            {
                return crawlerErrorDescription;
            }
            set
            {
                crawlerErrorDescription = value;
            }
        }


    public string PackageTypeRaw
    {
      get { return packageTypeRaw; }
    }

      /// <summary>
      /// 0 when PACKAGEQUANTITY is absent or not an integer.
      /// </summary>
      public int PackageQuantity
      {
          get { return packageQuantity; }
      }

      public bool SellPointTextFound
      {
          get { return sellPointTextFound; }
      }

      public bool IsBlocked
      {
          get { return isBlocked; }
          set { isBlocked = value; }
      }

      public string ProductTitle
      {
        get { return productTitle; }
        set { productTitle = value; }
      }

      public string BrandLogoURL
      {
        get { return brandLogoURL; }
        set { brandLogoURL = value; }
      }

      public string VideoURL
      {
        get { return videoURL; }
        set { videoURL = value; }
      }

      public string SKU
      {
        get { return sku; }
        set { sku = value; }
      }

      public string Flavor
      {
          get
          {
              return flavor;
          }

          set
          {
              flavor = value;
          }
      }

      public string Color
      {
          get
          {
              return color;
          }

          set
          {
              color = value;
          }
      }

      public string APlusContent
      {
          get
          {
              return aPlusContent;
          }

          set
          {
              aPlusContent = value;
          }
      }

      public bool Maintenance {
        get { return maintenance; }
        set { maintenance = value; }
      }

      public string ProductRank
      {
          get
          {
              return productRank;
          }

          set
          {
              productRank = value;
          }
      }

        /// <summary>
        /// Replaced by each offer-type misc entry and never reset, so a value from an earlier load
        /// persists when the next page has no such entry.
        /// </summary>
        public SellerProductOfferType SellerOfferType { get; private set; }

    #endregion

        public bool ShouldResubmit {
            get {
                // True when the page was detected as blocked or carried a DOWNLOADERROR entry.
                return this.IsBlocked || this.DownloadError;
            }
        }

        public void LoadData(ParsedContentData pcd)
        {
            // The reset here clears pageSize to 0 before it is copied into stats, so this overload
            // always loads with page size 0.
            this.ResetVariables();
            WeldeMex.WelleRix.Types.ParseStatistics stats = new WeldeMex.WelleRix.Types.ParseStatistics();
            // Fixed IDs keep plpID non-negative so IsValid does not fail on it.
            stats.PlpID = 1001;
            stats.ProductMatchID = 10000;
            stats.ProductUpdateID = 10000;
            stats.RetailerID = 0;
            // The core load resets again and takes sellerID from stats.RetailerID, which is 0
            // here.
            sellerID = 0;
            stats.PageSize = this.pageSize;
            LoadData(pcd, stats);

        }

        public void LoadData(ParsedContentData pcd, int mainSellerId, int pageSize)
        {
            // Same fixed IDs as the overload above, with the retailer and page size supplied by
            // the caller.
            this.ResetVariables();
            WeldeMex.WelleRix.Types.ParseStatistics stats = new WeldeMex.WelleRix.Types.ParseStatistics();
            stats.PlpID = 1001;
            stats.ProductMatchID = 10000;
            stats.ProductUpdateID = 10000;
            stats.RetailerID = mainSellerId;
            sellerID = mainSellerId;
            stats.PageSize = pageSize;
            LoadData(pcd, stats);

        }

        public void LoadData(ParsedContentData pcd, int mainSellerId, int pageSize, int manufacturerID)
        {
            this.ResetVariables();
            WeldeMex.WelleRix.Types.ParseStatistics stats = new WeldeMex.WelleRix.Types.ParseStatistics();
            stats.PlpID = 1001;
            stats.ProductMatchID = 10000;
            stats.ProductUpdateID = 10000;
            stats.RetailerID = mainSellerId;
            sellerID = mainSellerId;
            stats.PageSize = pageSize;
            LoadData(pcd, stats);
            // Assigned after the core load, so this ID replaces any manufacturer ID the load
            // looked up, even -1 or 0.
            this.manufacturerID = manufacturerID;

        }

        public void LoadData(ParsedContentData pcd, ParseStatistics stats)
        {
            // The order below matters: fields are parsed first, the misc pairs next, marketplace
            // sellers after that, and only then the derived prices, shipping and condition, which
            // read values set by all the earlier steps.
            this.ResetVariables();
            this.pageSize = stats.PageSize;

            // The caller's stats object is changed in place: NOT_SET becomes United States, and
            // the page URL can override it below.
            if (stats.Country == WeldeMex.PSCommonLib.Types.CountryTypes.NOT_SET)
            {
                stats.Country = WeldeMex.PSCommonLib.Types.CountryTypes.UNITED_STATES;
            }

            if (stats.OriginalURL != null && stats.OriginalURL != string.Empty)
            {
                // Needs a character after the country code that is not a letter or digit, so
                // ".de/" or ".de?" match while ".dev" does not, and a URL ending exactly in ".de"
                // does not either. Germany is checked first, then France, then the Netherlands.
                if (Regex.IsMatch(stats.OriginalURL, "\\.de[^0-9a-z]", RegexOptions.IgnoreCase))
                {
                    stats.Country = WeldeMex.PSCommonLib.Types.CountryTypes.GERMANY;
                }
                else if (Regex.IsMatch(stats.OriginalURL, "\\.fr[^0-9a-z]", RegexOptions.IgnoreCase))
                {
                    stats.Country = WeldeMex.PSCommonLib.Types.CountryTypes.FRANCE;
                }
                else if (Regex.IsMatch(stats.OriginalURL, "\\.nl[^0-9a-z]", RegexOptions.IgnoreCase))
                {
                    stats.Country = WeldeMex.PSCommonLib.Types.CountryTypes.NETHERLANDS;
                }
            }

            // The parse starts out valid; the steps below only ever clear it.
            this.validParse = true;
            this.reasonFailedParse = new StringBuilder();
            this.sellerID = stats.RetailerID;
            this.plpID = stats.PlpID;
            this.productUpdateID = stats.ProductUpdateID;
            this.productMatchID = stats.ProductMatchID;
            this.hasMAPSet = stats.HasMAPSet;
            this.hasCompliance = stats.HasCompliance;

            if (pcd.Prices != null)
            {
                try
                {
                    // GetBestValue returns the first price with commas removed, but "$" is left in
                    // and Decimal.Parse rejects it, so "$19.99" ends as -1; "1,299.00" becomes
                    // "1299.00" and parses. An empty array gives "" and also -1.
                    price = Decimal.Parse(GetBestValue(pcd.Prices, ParseDefinitionFieldTypes.PRICE));
                }
                catch
                {
                    price = -1;
                }
            }

            if (pcd.ListPrices != null)
            {
                try
                {
                    // List prices use GetBestValue's default case, so the last candidate is taken
                    // and commas are not stripped.
                    listPrice = Decimal.Parse(GetBestValue(pcd.ListPrices, ParseDefinitionFieldTypes.LISTPRICE));
                }
                catch
                {
                    listPrice = -1;
                }
            }

            if (pcd.PriceWOVat != null)
            {
                decimal asDecimal = decimal.MinusOne;
                // An empty array makes GetBestValue return "", which fails TryParse and leaves -1.
                if (decimal.TryParse(GetBestValue(pcd.PriceWOVat, ParseDefinitionFieldTypes.PRICEWOVAT), out asDecimal))
                {
                    priceWOVat = asDecimal;
                }
                else
                {
                    this.priceWOVat = decimal.MinusOne;
                }
            }


            if (pcd.Rebates1 != null)
            {
                decimal asDecimal = decimal.MinusOne;
                // The rebate case strips "$", commas and hyphens from the first value, so "-$5.00"
                // parses as 5.00. A non-null but empty array gives "" and fails, which invalidates
                // the whole parse.
                if (decimal.TryParse(GetBestValue(pcd.Rebates1, ParseDefinitionFieldTypes.REBATE), out asDecimal))
                {
                    rebate1 = asDecimal;
                }
                else
                {
                    rebate1 = 0;
                    validParse = false;
                    reasonFailedParse.Append("failed when trying to parse rebate value:" + GetBestValue(pcd.Rebates1, ParseDefinitionFieldTypes.REBATE));
                }

            }

            if (pcd.Rebates2 != null)
            {
                decimal asDecimal = decimal.MinusOne;
                // Rebate 2 is read with the REBATE field type as well; GetBestValue treats REBATE
                // and REBATE2 the same way.
                if (decimal.TryParse(GetBestValue(pcd.Rebates2, ParseDefinitionFieldTypes.REBATE), out asDecimal))
                {
                    rebate2 = asDecimal;
                }
                else
                {
                    rebate2 = 0;
                    validParse = false;
                    reasonFailedParse.Append("failed when trying to parse rebate value:" + GetBestValue(pcd.Rebates2, ParseDefinitionFieldTypes.REBATE));
                }
            }

            if (pcd.PriceMinusRebates != null)
            {
                decimal asDecimal = decimal.MinusOne;
                // Uses the default case (last candidate); -1 when absent or unparsable.
                if (decimal.TryParse(GetBestValue(pcd.PriceMinusRebates, ParseDefinitionFieldTypes.PRICEMINUSREBATE), out asDecimal))
                {
                    priceMinusRebate = asDecimal;
                }
                else
                {
                    priceMinusRebate = -1;
                }
            }

            if (pcd.Discounts1 != null)
            {
                try
                {
                    // Same stripping as rebates, so "-$3" parses as 3; Decimal.Parse throws on a
                    // bad or empty value and the catch invalidates the parse.
                    discount1 = Decimal.Parse(GetBestValue(pcd.Discounts1, ParseDefinitionFieldTypes.INSTANTDISCOUNT));
                }
                catch
                {
                    validParse = false;
                    reasonFailedParse.Append("failed when trying to parse discount value:" + GetBestValue(pcd.Discounts1, ParseDefinitionFieldTypes.INSTANTDISCOUNT));
                    discount1 = 0;
                }
            }
            if (pcd.Discounts2 != null)
            {
                try
                {
                    discount2 = Decimal.Parse(GetBestValue(pcd.Discounts2, ParseDefinitionFieldTypes.INSTANTDISCOUNT2));
                }
                catch
                {
                    validParse = false;
                    reasonFailedParse.Append("failed when trying to parse discount value:" + GetBestValue(pcd.Discounts2, ParseDefinitionFieldTypes.INSTANTDISCOUNT));
                    discount2 = 0;
                }
            }

            if (pcd.RetailerPartNumbers != null)
            {
                try
                {
                    // Fails the parse through GetBestValue when the first two candidates differ
                    // after trimming.
                    RetailerPartNumber = GetBestValue(pcd.RetailerPartNumbers, ParseDefinitionFieldTypes.VENDORPARTNUMBER);
                }
                catch
                {
                    retailerPartNumber = String.Empty;
                }
            }

            if (pcd.RetailerProductIDs != null)
            {
                try
                {
                    // Default case: the last candidate wins.
                    retailerProductID = GetBestValue(pcd.RetailerProductIDs, ParseDefinitionFieldTypes.VENDORPRODUCTID);
                }
                catch
                {
                    RetailerProductID = String.Empty;
                }
            }

            if (pcd.QuantityInStocks != null)
            {
                try
                {
                    int newStockQuantity = 0;
                    // Default case, last candidate; "12 left" does not parse and gives -1.
                    if (int.TryParse(GetBestValue(pcd.QuantityInStocks, ParseDefinitionFieldTypes.QTYINSTOCK), out newStockQuantity))
                    {
                        stockQuantity = newStockQuantity;
                    }
                    else
                    {
                        stockQuantity = -1;
                    }
                }
                catch
                {
                    stockQuantity = -1;
                }
            }

            if (pcd.StockDescriptions != null)
            {
                try
                {
                    // The first candidate is used; a second one that differs in more than case and
                    // punctuation invalidates the parse.
                    retailerShippingEstimate = GetBestValue(pcd.StockDescriptions, ParseDefinitionFieldTypes.STOCK);
                }
                catch
                {
                    retailerShippingEstimate = String.Empty;
                }
            }

            if (pcd.CategoryHTMLs != null)
            {
                // categoryHTML keeps only the last value, while categoryHTMLs keeps every distinct
                // trimmed value in first-seen order.
                this.categoryHTML = GetBestValue(pcd.CategoryHTMLs, ParseDefinitionFieldTypes.CATEGORY_HTML);
                this.categoryHTMLs = GetAllValues(pcd.CategoryHTMLs, ParseDefinitionFieldTypes.CATEGORY_HTML);
            }

            if (pcd.ShortDescriptions != null)
            {
                try
                {
                    // Decoded so that, for example, "Salt &amp; Pepper" is stored as "Salt &
                    // Pepper"; descriptions 2 to 5 below are decoded the same way.
                    shortDescription = HttpUtility.HtmlDecode( GetBestValue(pcd.ShortDescriptions, ParseDefinitionFieldTypes.SHORTDESCRIPTION));
                }
                catch
                {
                    shortDescription = String.Empty;
                }
            }

            if (pcd.ShortDescriptions2 != null)
            {
                try
                {
                    shortDescription2 = HttpUtility.HtmlDecode(GetBestValue(pcd.ShortDescriptions2, ParseDefinitionFieldTypes.SHORTDESCRIPTION2));
                }
                catch
                {
                    shortDescription2 = String.Empty;
                }
            }

            if (pcd.ShortDescriptions3 != null)
            {
                try
                {
                    shortDescription3 = HttpUtility.HtmlDecode(GetBestValue(pcd.ShortDescriptions3, ParseDefinitionFieldTypes.SHORTDESCRIPTION3));
                }
                catch
                {
                    shortDescription3 = String.Empty;
                }
            }

            if (pcd.ShortDescriptions4 != null)
            {
                try
                {
                    shortDescription4 = HttpUtility.HtmlDecode(GetBestValue(pcd.ShortDescriptions4, ParseDefinitionFieldTypes.SHORTDESCRIPTION4));
                }
                catch
                {
                    shortDescription4 = String.Empty;
                }
            }

            if (pcd.ShortDescriptions5 != null)
            {
                try
                {
                    shortDescription5 = HttpUtility.HtmlDecode(GetBestValue(pcd.ShortDescriptions5, ParseDefinitionFieldTypes.SHORTDESCRIPTION5));
                }
                catch
                {
                    shortDescription5 = String.Empty;
                }
            }

            if (pcd.LongDescriptions != null)
            {
                try
                {
                    // Unlike the short descriptions, the long description is stored without HTML
                    // decoding.
                    longDescription = GetBestValue(pcd.LongDescriptions, ParseDefinitionFieldTypes.LONGDESCRIPTION);
                }
                catch
                {
                    longDescription = String.Empty;
                }
            }

            if (pcd.Manufacturers != null)
            {
                try
                {
                    manufacturer = GetBestValue(pcd.Manufacturers, ParseDefinitionFieldTypes.MFGNAME);
                    try
                    {
                        // The lookup is tried a second time if the first call throws; a second
                        // failure leaves manufacturerID at 0, which CheckValidParse treats the
                        // same as unmatched.
                        this.manufacturerID = productParseHelperData.LookupManufacturerId(manufacturer, true);
                    }
                    catch
                    {
                        try
                        {
                            this.manufacturerID = productParseHelperData.LookupManufacturerId(manufacturer, true);
                        }
                        catch
                        {
                            manufacturerID = 0;
                        }
                    }

                }
                catch
                {
                    manufacturer = String.Empty;
                }
            }


            // manufacturerID is still -1 here when the page had no manufacturer field. The
            // fallback reads shortDescription before the empty-description fill further down, so a
            // page with only ShortDescription2 gets no token lookup.
            if (manufacturerID <= 0 && tryToLookupManufacturerIDBasedOnFirstTokenofShortDescription)
            {
                string[] tokenizedString = null;

                if (this.shortDescription != String.Empty)
                {
                    try
                    {
                        // Split on single spaces keeps empty tokens: "Acme  Pro" becomes "Acme",
                        // "", "Pro". For "Acme Pro Widget 3000" the lookups try "Acme", then
                        // "Pro", then "Acme Pro", then "Acme Pro Widget", stopping at the first
                        // positive ID.
                        tokenizedString = this.shortDescription.Trim().Split(' ');
                        manufacturerID = productParseHelperData.LookupManufacturerId(tokenizedString[0], false);
                    }
                    catch
                    {
                        //ignored
                    }

                    if (manufacturerID <= 0)
                    {
                        try
                        {
                            // With a one-word description this index throws, and the catch simply
                            // moves on; the two combined lookups below check the token count
                            // first.
                            manufacturerID = productParseHelperData.LookupManufacturerId(tokenizedString[1], false);
                        }
                        catch
                        {
                            //ignored
                        }
                    }

                    if (manufacturerID <= 0 && tokenizedString.GetLength(0) >= 2)
                    {
                        try
                        {
                            manufacturerID = productParseHelperData.LookupManufacturerId(tokenizedString[0].Trim() + " " + tokenizedString[1].Trim(), false);
                            
                        }
                        catch
                        {
                            //ignored
                        }
                    }

                    if (manufacturerID <= 0 && tokenizedString.GetLength(0) >= 3)
                    {
                        try
                        {
                            manufacturerID = productParseHelperData.LookupManufacturerId(tokenizedString[0].Trim() + " " + tokenizedString[1].Trim() + " " + tokenizedString[2].Trim(), false);
                        }
                        catch
                        {
                            //ignored
                        }
                    }

                }
            }

            if (pcd.ManufacturerPartNumbers != null)
            {
                try
                {
                    // The MODEL misc entry processed later can overwrite model, but nothing
                    // overwrites the part number taken here except the "00001" rule near the end.
                    manufacturerPartNumber = GetBestValue(pcd.ManufacturerPartNumbers, ParseDefinitionFieldTypes.MFGPARTNUMBER);
                }
                catch
                {
                    manufacturerPartNumber = String.Empty;
                }
            }

            if (pcd.Models != null)
            {
                try
                {
                    model = GetBestValue(pcd.Models, ParseDefinitionFieldTypes.MODEL);
                }
                catch
                {
                    model = String.Empty;
                }
            }

            if (pcd.ProductImageURLs != null)
            {
                try
                {
                    productImageURL = GetBestValue(pcd.ProductImageURLs, ParseDefinitionFieldTypes.PRODUCTIMAGEPATH);
                }
                catch
                {
                    productImageURL = String.Empty;
                }
            }

            if (pcd.SalesRanks != null)
            {
                try
                {
                    // Commas are stripped first, so "1,234" becomes 1234; failure gives 0 rather
                    // than the -1 left by the reset.
                    this.salesRank = Int32.Parse(GetBestValue(pcd.SalesRanks, ParseDefinitionFieldTypes.SALESRANK));
                }
                catch
                {
                    salesRank = 0;
                }
            }

            if (pcd.ShippingCosts != null)
            {
                decimal asDecimal = decimal.MinusOne;
                // GetBestValue sends "sellerKey^value" entries to the marketplace shipping holder
                // and returns the last plain value with commas and hyphens removed; if every entry
                // was per-seller the result is "" and shippingCost becomes -1.
                if (decimal.TryParse(GetBestValue(pcd.ShippingCosts, ParseDefinitionFieldTypes.SHIPPINGCOST), out asDecimal))
                {
                    shippingCost = asDecimal;
                }
                else
                {
                    shippingCost = -1;

                }
            }

            if (pcd.Upcs != null)
            {
                try
                {
                    // Goes through the UPC property so barcode is refreshed as well.
                    this.UPC = GetBestValue(pcd.Upcs, ParseDefinitionFieldTypes.UPC);
                }
                catch
                {
                    upc = String.Empty;
                }
            }

            if (pcd.SeoKeywords != null)
            {
                try
                {
                    this.seoKeywords = GetBestValue(pcd.SeoKeywords, ParseDefinitionFieldTypes.SEOKEYWORDS);
                }
                catch
                {
                    this.seoKeywords = string.Empty;
                }
            }

            if (pcd.SeoTitles != null)
            {
                try
                {
                    this.seoTitle = GetBestValue(pcd.SeoTitles, ParseDefinitionFieldTypes.SEOTITLE);
                }
                catch
                {
                    this.seoTitle = string.Empty;
                }
            }

            if (pcd.SeoDescriptions != null)
            {
                try
                {
                    this.SEODescription = GetBestValue(pcd.SeoDescriptions, ParseDefinitionFieldTypes.SEODESCRIPTION);
                }
                catch
                {
                    this.SEODescription = string.Empty;
                }
            }

            if (pcd.UNSPSCs != null)
            {
                try
                {
                    this._UNSPSC = GetBestValue(pcd.UNSPSCs, ParseDefinitionFieldTypes.UNSPSC);
                }
                catch
                {
                    this._UNSPSC = string.Empty;
                }
            }

            if (pcd.GameESRBRatings != null)
            {
                try
                {
                    this.gameESRBRating = GetBestValue(pcd.GameESRBRatings, ParseDefinitionFieldTypes.GAMEESRBRATING);
                }
                catch
                {
                    this.gameESRBRating = string.Empty;
                }
            }

            if (pcd.GameDeveloperNames != null)
            {
                try
                {
                    this.gameDeveloperName = GetBestValue(pcd.GameDeveloperNames, ParseDefinitionFieldTypes.GAMEDEVELOPERNAME);
                }
                catch
                {
                    this.gameDeveloperName = string.Empty;
                }
            }

            if (pcd.GameDeveloperIDs != null)
            {
                try
                {
                    // A non-numeric ID gives -1, which lets the name lookup below run.
                    this.gameDeveloperID = Int32.Parse(GetBestValue(pcd.GameDeveloperIDs, ParseDefinitionFieldTypes.GAMEDEVELOPERID));
                }
                catch
                {
                    this.gameDeveloperID = -1;
                }
            }

            // Looks the developer up by trimmed name only when no positive ID was parsed; lookup
            // exceptions leave the ID as it was.
            if (gameDeveloperID <= 0 && gameDeveloperName != string.Empty)
            {
                try
                {
                    this.gameDeveloperID = productParseHelperData.LookupGameDeveloperId(gameDeveloperName.Trim(), true);
                }
                catch
                {
                    //ignored
                }
            }

            if (pcd.GameFormatNames != null)
            {
                try
                {
                    this.gameFormatName = GetBestValue(pcd.GameFormatNames, ParseDefinitionFieldTypes.GAMEFORMATNAME);
                }
                catch
                {
                    this.gameFormatName = string.Empty;
                }
            }

            if (pcd.GameFormatIDs != null)
            {
                try
                {
                    this.gameFormatID = Int32.Parse(GetBestValue(pcd.GameFormatIDs, ParseDefinitionFieldTypes.GAMEFORMATID));
                }
                catch
                {
                    this.gameFormatID = -1;
                }
            }

            // Same pattern as the developer: the format name is looked up only when no positive
            // format ID was parsed.
            if (gameFormatID <= 0 && this.GameFormatName != string.Empty)
            {
                try
                {
                    this.gameFormatID = productParseHelperData.LookupGameFormatId(this.GameFormatName, true);
                }
                catch (Exception)
                {
                    //ignored
                }
            }

            if (pcd.ManufacturerProductLinks != null)
            {
                try
                {
                    this.manufacturerProductLink = GetBestValue(pcd.ManufacturerProductLinks, ParseDefinitionFieldTypes.MANUFACTURERPRODUCTLINK);
                }
                catch
                {
                    this.manufacturerProductLink = string.Empty;
                }
            }

            if (pcd.ProductReviewAverageValues != null)
            {
                try
                {
                    // Each of the three rating values falls back to -1 when its text does not
                    // parse.
                    this.productReviewAverageReview = decimal.Parse(GetBestValue(pcd.ProductReviewAverageValues, ParseDefinitionFieldTypes.PRODUCTREVIEWAVERAGEVALUE));
                }
                catch
                {
                    this.productReviewAverageReview = decimal.MinusOne;
                }
            }

            if (pcd.ProductReviewCounts != null)
            {
                try
                {
                    this.productReviewCount = int.Parse(GetBestValue(pcd.ProductReviewCounts, ParseDefinitionFieldTypes.PRODUCTREVIEWCOUNT));
                }
                catch
                {
                    this.productReviewCount = -1;
                }
            }

            if (pcd.ProductReviewTotalPossibles != null)
            {
                try
                {
                    this.productReviewTotalPossible = decimal.Parse(GetBestValue(pcd.ProductReviewTotalPossibles, ParseDefinitionFieldTypes.PRODUCTREVIEWTOTALPOSSIBLE));
                }
                catch
                {
                    this.productReviewTotalPossible = decimal.MinusOne;
                }
            }

            
            if(pcd.Size !=null)
            {
                try
                {
                    // Size, flavor, color, A+ content and product rank arrive as lists and are
                    // copied to arrays for GetBestValue's default case, which takes the last
                    // candidate.
                    this.size = GetBestValue(pcd.Size.ToArray(), ParseDefinitionFieldTypes.SIZE);
                }
                catch
                {
                    this.size = string.Empty;
                }
            }
            
            if (pcd.Flavor != null)
            {
                try
                {
                    this.flavor = GetBestValue(pcd.Flavor.ToArray(), ParseDefinitionFieldTypes.FLAVOR);
                }
                catch
                {
                    this.flavor = string.Empty;
                }
            }

            if (pcd.Color != null)
            {
                try
                {
                    this.color = GetBestValue(pcd.Color.ToArray(), ParseDefinitionFieldTypes.COLOR);
                }
                catch
                {
                    this.color = string.Empty;
                }
            }

            if (pcd.APlusContent != null)
            {
                try
                {
                    this.aPlusContent = GetBestValue(pcd.APlusContent.ToArray(), ParseDefinitionFieldTypes.APLUSCONTENT);
                }
                catch
                {
                    this.aPlusContent = string.Empty;
                }
            }

            if (pcd.ProductRank != null)
            {
                try
                {
                    this.productRank = GetBestValue(pcd.ProductRank.ToArray(), ParseDefinitionFieldTypes.PRODUCTRANK);
                }
                catch
                {
                    this.productRank = string.Empty;
                }
            }


            try
            {
                // An exception inside ProcessMiscData stops it at that entry: earlier entries keep
                // their effect and later ones are skipped silently, as with an "AMPRICE" entry
                // that has no colon.
                ProcessMiscData(pcd.MiscData, stats.Country);
            }
            catch
            {
                //ignored
            }

            if (stats.Country == WeldeMex.PSCommonLib.Types.CountryTypes.NETHERLANDS || stats.Country == WeldeMex.PSCommonLib.Types.CountryTypes.SWITZERLAND || stats.Country == CountryTypes.ITALY)
            {
                // Runs before the marketplace merge, so the cleared holders contribute nothing;
                // the stock, price-including-shipping, price-minus-rebate, seller-detail and
                // content-store holders are left as they are, and price becomes 0 rather than -1.
                if (this.sellerID == 135788)
                {
                    this.price = 0;
                    this.basketPrice = 0;
                    marketPlaceHolderBasketPrice.Clear();
                    marketPlaceHolderPrice.Clear();
                    marketPlaceHolderRebate1.Clear();
                    marketPlaceHolderRebate2.Clear();
                    marketPlaceHolderShipFromLocation.Clear();
                    marketPlaceHolderShippingCost.Clear();
                    this.marketPlaceHolderProductCondition.Clear();
                }
            }

            

            if (WeldeMex.PSCommonLib.Lib.SellerHelper.IsMarketplace(stats.RetailerID))
            {
                // Joins categoryHTMLs with spaces and skips the merge when a category reads like
                // "Cell Phones & Service Plans", since "cell phone" followed anywhere by "service"
                // matches.
                if (!Regex.IsMatch(ConvertListToString(this.categoryHTMLs), "cell phone.*service", RegexOptions.IgnoreCase))
                {
                    // This call has no try/catch, so a bad per-seller number or a
                    // PriceIncludingShipping seller without shipping cost ends LoadData with that
                    // exception.
                    ProcessMarketPlaceSellers(stats.Country);
                }
            }

            // Derives the rebate from the two prices: price 100 and price-minus-rebate 80 give
            // rebate1 20. If priceMinusRebate exceeds price the difference is negative and is
            // clamped to 0.
            if (priceMinusRebate >= 0 && rebate1 <= 0 && price > 0)
            {
                this.rebate1 = price - priceMinusRebate;
                if (rebate1 <= 0)
                {
                    rebate1 = 0; //negative rebates are not allowed.
                }
            }

            // The reverse case, reached only when price is not positive: priceMinusRebate 80 and
            // rebate1 20 give price 100.
            if (priceMinusRebate >= 0 && price <= 0 && rebate1 > 0)
            {
                this.price = priceMinusRebate + rebate1;
            }

            // Price including shipping 25.99 with shipping 5.99 gives price 20.00; shipping 0 is
            // accepted, but an unknown shipping cost (-1) fails the parse instead.
            if (price < 0 && priceIncludingShipping > 0)
            {
                if (shippingCost < 0)
                {
                    this.reasonFailedParse.Append("Have PriceIncludingShipping but don't have shipping value!");
                    validParse = false;
                }
                else
                {
                    this.price = priceIncludingShipping - shippingCost;
                }

            }

            if (isBasketPrice == true)
            {
                // Both values above -1 means the page gave a normal price and a basket price; the
                // parse fails, yet the basket price still replaces the price on the next line.
                if (this.price > -1 && this.basketPrice > -1)
                {
                    this.reasonFailedParse.Append("Can not have Price and BasketPrice set in same package");
                    this.reasonFailedParse.Append(string.Format("price:{0} basketPrice:{1}", this.price, this.basketPrice));
                    validParse = false;
                }

                this.price = basketPrice;
            }
            else
            {
                // The VAT-free price is used only when the price is still not positive.
                if (this.price <= 0 && this.PriceWOVat > 0)
                {
                    this.price = this.PriceWOVat;
                }
            }

            //We do not want to subtract discounts for basket pricing since these discounts do not apply to basket pricing.
            if (!isBasketPrice)
            {
                // Price 100 with discounts 10 and 5 ends at 85; a price of -1 stays negative
                // because the discounts only lower it further.
                if (discount1 > 0)
                {
                    this.price = this.price - discount1;
                }
                if (discount2 > 0)
                {
                    this.price = this.price - discount2;
                }
            }

            if (stats.Country == WeldeMex.PSCommonLib.Types.CountryTypes.UNITED_STATES || stats.Country == WeldeMex.PSCommonLib.Types.CountryTypes.Unknown || stats.Country == WeldeMex.PSCommonLib.Types.CountryTypes.CANADA)
            {
                // Writes a stock text only when the page gave none and the quantity is known: 0
                // gives "In Stock: 0", anything above gives "In Stock".
                if (retailerShippingEstimate == string.Empty && stockQuantity > -1)
                {
                    if (stockQuantity == 0)
                    {
                        this.retailerShippingEstimate = "In Stock: 0";
                    }
                    else
                    {
                        this.RetailerShippingEstimate = "In Stock";
                    }
                }
            }

            // Threshold 35 and price 40 make shipping free; a threshold of 0 makes every
            // non-negative price ship free, while a price of -1 never qualifies.
            if (this.freeShippingPriceThreshold >= 0 && this.price >= this.freeShippingPriceThreshold)
            {
                this.shippingCost = 0;
            }

            // Runs after the free-shipping step, so a minimum charge of 4.95 turns free shipping
            // back into 4.95, and it also replaces an unknown shipping cost of -1.
            if (this.minimumShippingCharge >= 0 && shippingCost < this.minimumShippingCharge)
            {
                shippingCost = this.minimumShippingCharge;
            }

            if (pcd.Attributes != null)
            {
                try
                {
                    int attributeValue = 0;
                    string attributeKey = string.Empty;
                    for (int i = 0; i < pcd.Attributes.GetLength(0); i++)
                    {
                        // An entry "Pack[12]" gives key "Pack" and value "12"; the value goes
                        // through int.Parse, so "Pack[007]" is stored as "7". An entry without
                        // bracketed digits, or a key already in the Hashtable, throws and the
                        // catch drops that entry and every one after it.
                        attributeKey = Regex.Match(pcd.Attributes[i].ToString(), @"^(?<result>.+?)\[\d", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString();
                        attributeValue = int.Parse(Regex.Match(pcd.Attributes[i].ToString(), @"^.+?\[(?<result>\d+)\]", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString());
                        this.productAttribute.Add(attributeKey, attributeValue.ToString());
                    }
                }
                catch (Exception)
                {
                    //ignored
                }
            }
            else
            {
                // Without attributes the table is replaced by a fresh empty one.
                this.productAttribute = new System.Collections.Hashtable();
            }



            if (stats.RetailerID == 135 && this.manufacturerPartNumber == "00001" && this.retailerPartNumber != string.Empty)
            {
                // For retailer 135 only, the placeholder part number "00001" is made distinct by
                // appending the retailer part number, so "AB12" gives "00001-AB12".
                this.manufacturerPartNumber = this.manufacturerPartNumber + "-" + this.retailerPartNumber;
            }

            if (stats.RetailerID == 1 || stats.RetailerID == 198 || stats.RetailerID == 248 || stats.RetailerID == 89141 || stats.RetailerID == 101096 || stats.RetailerID == 135788 || stats.RetailerID == 141172 || stats.RetailerID == 245991 || stats.RetailerID == 679660 || stats.RetailerID == 1563788 || stats.RetailerID == 6288866 || stats.RetailerID == 5859560 || stats.RetailerID == 6456495 || stats.RetailerID == 7048671 || stats.RetailerID == 7062318)
            {
                // For these retailer IDs, a page with marketplace sellers but no price of its own
                // gets price and rebates set to 0 and a fixed shipping text, which then passes the
                // price check in CheckValidParse.
                if (marketPlaceSellers.Count > 0 && price < 0)
                {
                    this.price = 0;
                    this.rebate1 = 0;
                    this.rebate2 = 0;
                    this.retailerShippingEstimate = "Not available direct from seller.";
                }
            }
            else if (WeldeMex.PSCommonLib.Lib.SellerHelper.IsAmazon(stats.RetailerID) && marketPlaceSellers.Count > 0 && !productisAvailableDirectFromSeller)
            {
                // Reached only for retailers outside the list above: an IsAmazon retailer with
                // marketplace sellers that is not itself among the page's AMPSELLERID values is
                // treated the same way.
                this.price = 0;
                this.rebate1 = 0;
                this.rebate2 = 0;
                this.retailerShippingEstimate = "Not available direct from seller.";
            }

            // Runs when no condition was parsed, or always for the listed retailer IDs, and only
            // for United States, Canada and unknown countries; for those retailers it can
            // overwrite a parsed condition when the wording matches.
            if (this.productConditionType == ProductConditionTypes.UNKNOWN || stats.RetailerID == 1 || stats.RetailerID == 2 || stats.RetailerID == 135788 || stats.RetailerID == 141172 || stats.RetailerID == 431108 || stats.RetailerID == 415978)
            {
                if (stats.Country == WeldeMex.PSCommonLib.Types.CountryTypes.UNITED_STATES || stats.Country == WeldeMex.PSCommonLib.Types.CountryTypes.Unknown || stats.Country == WeldeMex.PSCommonLib.Types.CountryTypes.CANADA)
                {
                    // All five descriptions are joined, so wording in any of them counts, even
                    // though shortDescription has not been filled from the others yet.
                    string descriptions = String.Format("{0} {1} {2} {3} {4}", this.shortDescription,
                                                                this.shortDescription2, this.shortDescription3,
                                                                this.shortDescription4, this.shortDescription5);
                    if (Regex.IsMatch(descriptions, @"(?<result>refurbished|reconditioned|refurb)", RegexOptions.IgnoreCase))
                    {
                        this.productConditionType = ProductConditionTypes.REFURBISHED;
                    }
                    // Checked after the refurbished test, so a description with both "refurbished"
                    // and "open box" ends as USED; the pattern needs exactly one whitespace
                    // character between the words.
                    if (Regex.IsMatch(descriptions, @"(?<result>open\sbox)", RegexOptions.IgnoreCase))
                    {
                        this.productConditionType = ProductConditionTypes.USED;
                    }
                }
            }

            if (this.shortDescription == string.Empty)
            {
                // Takes the first non-empty of descriptions 2 to 5 in order.
                if (this.shortDescription2 != String.Empty)
                {
                    this.shortDescription = this.shortDescription2;
                }
                else if (this.shortDescription3 != String.Empty)
                {
                    this.shortDescription = this.shortDescription3;
                }
                else if (this.shortDescription4 != String.Empty)
                {
                    this.shortDescription = this.shortDescription4;
                }
                else if (this.shortDescription5 != String.Empty)
                {
                    this.shortDescription = this.shortDescription5;
                }
                
            }

            if (WeldeMex.PSCommonLib.Lib.SellerHelper.IsAmazon(this.sellerID) || WeldeMex.PSCommonLib.Lib.SellerHelper.IsAmazon(stats.RetailerID))
            {
                if(this.price < 0)
                {
                    // An IsAmazon seller with no price and no marketplace sellers gets price 0 and
                    // the text "unavailable", which passes the price check in CheckValidParse.
                    if (marketPlaceSellers == null || marketPlaceSellers.Count == 0)
                    {
                        this.price = 0;
                        this.retailerShippingEstimate = "unavailable";
                    }
                }
            }

        }

        
        #endregion
    #region Private Methods
        /// <summary>
        /// Puts the object back to its nothing-parsed state, where -1 means a number was not found
        /// and string.Empty means a text was not found. It leaves the Require flags other than
        /// requirePrice, the first-token lookup flag, hasCompliance, size and SellerOfferType as
        /// they were.
        /// </summary>
        private void ResetVariables()
        {
            this.plpID = -1;
            productMatchID = -1;
            productUpdateID = -1;

            this.price = -1;
            this.priceIncludingShipping = -1;
            this.priceNewWithNewContract = -1;
            this.priceNewWithContractExtension = -1;
            this.displayPrice = -1;
            this.usedPrice = -1;
            this.usedShippingEstimate = string.Empty;
            this.basketPrice = -1;
            this.listPrice = -1;
            this.isBasketPrice = false;
            this.marketPlaceBuyBoxOwnerSellerID = -1;


            rebate1 = -1;
            // "1/1/1980" reads the same in month-first and day-first cultures, so DateTime.Parse
            // gives the same placeholder in either.
            rebate1StartDate = DateTime.Parse("1/1/1980");
            rebate1StartDateText = string.Empty;
            rebate1EndDate = DateTime.Parse("1/1/1980");
            rebate1EndDateText = string.Empty;
            rebate1Link = string.Empty;
            rebate2 = -1;
            rebate2StartDate = DateTime.Parse("1/1/1980");
            rebate2StartDateText = string.Empty;
            rebate2EndDate = DateTime.Parse("1/1/1980");
            rebate2EndDateText = string.Empty;
            rebate2Link = string.Empty;
            discount1 = -1;
            discount2 = -1;

            this.stockQuantity = -1;
            shortDescription = String.Empty;
            shortDescription2 = String.Empty;
            shortDescription3 = String.Empty;
            shortDescription4 = String.Empty;
            shortDescription5 = String.Empty;
            longDescription = String.Empty;
            manufacturer = String.Empty;
            manufacturerID = -1;
            manufacturerPartNumber = String.Empty;
            model = String.Empty;
            productDiscontinued = false;
            productImageURL = String.Empty;
            salesRank = -1;
            this.shippingCost = -1;
            upc = String.Empty;
            retailerShippingEstimate = String.Empty;
            retailerPartNumber = String.Empty;
            retailerProductID = String.Empty;
            this.reasonFailedParse = new StringBuilder(string.Empty);
            validParse = true;
            this.freeShippingPriceThreshold = -1;
            this.minimumShippingCharge = -1;

            this.categoryHTML = string.Empty;
            this.categoryHTMLs = new List<string>();
            // 0 rather than -1, which the CategoryID getter treats as not yet looked up.
            this.categoryID = 0;
            this.categoryIDs = new List<int>();


            // These three are reset on every load, so caller settings for them must come after
            // LoadData.
            requirePrice = true;
            allowMPSellerAsOnlyStock = true;
            allowMPSellerAsOnlyPrice = true;
            marketPlaceSellers = new System.Collections.ArrayList();
            marketPlaceHolderStock = new System.Collections.ArrayList();
            marketPlaceHolderPrice = new System.Collections.ArrayList();
            marketPlaceHolderPriceIncludingShipping = new System.Collections.ArrayList();
            marketPlaceHolderRebate1 = new System.Collections.ArrayList();
            marketPlaceHolderRebate2 = new System.Collections.ArrayList();
            marketPlaceHolderBasketPrice = new System.Collections.ArrayList();
            marketPlaceHolderProductCondition = new System.Collections.ArrayList();
            marketPlaceHolderShippingCost = new System.Collections.ArrayList();
            marketPlaceHolderShipFromLocation = new System.Collections.ArrayList();
            marketPlaceHolderPriceMinusRebate = new System.Collections.ArrayList();
            marketPlaceHolderUpdatedProductURL = new System.Collections.ArrayList();
            marketPlaceHolderSellerRatingOutOf5 = new System.Collections.ArrayList();
            marketPlaceHolderSellerRatingCount = new System.Collections.ArrayList();
            marketPlaceHolderSellerEmail = new System.Collections.ArrayList();
            marketPlaceHolderSellerPhone = new System.Collections.ArrayList();
            marketPlaceHolderSellerAboutUs = new System.Collections.ArrayList();
            marketPlaceHolderSellerId = new System.Collections.ArrayList();
            marketPlaceHolderContentStoreID = new System.Collections.ArrayList();
            this.productisAvailableDirectFromSeller = false;

            seoKeywords = string.Empty;
            this.seoTitle = string.Empty;
            this.seoDescription = String.Empty;
            this._UNSPSC = String.Empty;

            gameESRBRating = string.Empty;
            gameDeveloperID = -1;
            gameDeveloperName = String.Empty;
            gameFormatID = -1;
            gameFormatName = string.Empty;

            manufacturerProductLink = string.Empty;
            priceMinusRebate = -1;
            productReviewAverageReview = -1;
            productReviewCount = -1;
            productReviewTotalPossible = -1;
            // Starts with room for 50 attributes; LoadData replaces it with a default-sized empty
            // table when the page has no attributes.
            productAttribute = new System.Collections.Hashtable(50);
            productConditionType = ProductConditionTypes.UNKNOWN;
            notAvailableOnLine = false;
            availableOnLineOnly = false;
            priceWOVat = -1;
            // The core LoadData then sets sellerID from stats right after this reset.
            sellerID = 0;
            approvedSellerListForPriceOnlyUpdates = new List<int>();
            relatedSearchKeywords = new List<string>();
            relatedProductIDs = new List<string>();
            publishDate = DateTime.Parse("1/1/1901");
            updatedProductURL = String.Empty;
            publisher = String.Empty;
            isbn = String.Empty;
            isbn13 = String.Empty;
            barcode = string.Empty;
            pageSize = 0;
            crawlerErrorOccured = false;
            crawlerErrorDescription = String.Empty;

            this.downloadError = false;
            this.packageTypeRaw = string.Empty;
            this.packageQuantity = 0;

            this.needTextIndexUpdate = false;
            this.sellPointTextFound = false;

            this.newerVersionProductIDs = new List<string>();

            this.isBlocked = false;
            hasMAPSet = false;

        this.productTitle = string.Empty;
        this.brandLogoURL = string.Empty;
        this.videoURL = string.Empty;
        this.sku = string.Empty;
        this.color = string.Empty;
        this.flavor = string.Empty;
        this.aPlusContent = string.Empty;
        this.productRank = string.Empty;
        this.maintenance = false;
        }

        /// <summary>
        /// Runs ordered checks and stops at the first failure, setting validParse false and
        /// appending one reason. If everything passes it returns validParse, which may already be
        /// false from LoadData, so a field that failed to parse still fails validation.
        /// </summary>
        private bool CheckValidParse()
        {
            if (this.crawlerErrorOccured)
            {
                // A crawler error outranks every other rule, including the approved-seller
                // shortcut below.
                validParse = false;
		        reasonFailedParse.Append(crawlerErrorDescription);
		        return validParse;
            }

            if (this.ProductDiscontinued == true)
            {
                validParse = false;
                reasonFailedParse.Append("Product Marked as Discontinued");
                return validParse;
            }

            // For a seller on the approved list with a positive price, this returns true even when
            // LoadData already cleared validParse and even when the page was marked blocked.
            if (approvedSellerListForPriceOnlyUpdates != null && approvedSellerListForPriceOnlyUpdates.Count > 0)
            {
                if (price > 0)
                {
                    // This loop variable hides the field, so the comparison reads the field
                    // through this.sellerID.
                    foreach (int sellerID in approvedSellerListForPriceOnlyUpdates)
                    {
                        if (this.sellerID == sellerID)
                        {
                            return true;
                        }
                    }
                }
            }

            if (this.isBlocked)
            {
                validParse = false;
                reasonFailedParse.Append("Block detected");
                return validParse;
            }

            // With AllowMPSellerAsOnlyPrice false this check is skipped altogether; with it true,
            // a page with neither price nor VAT-free price passes as long as any marketplace
            // seller was found.
            if (price < 0 && priceWOVat < 0 && requirePrice && this.allowMPSellerAsOnlyPrice)
            {
                if (marketPlaceSellers == null || marketPlaceSellers.Count == 0)
                {
    		        validParse = false;
                    reasonFailedParse.Append("No valid price!");
                    return validParse;
                }
            }

            if (WeldeMex.PSCommonLib.Lib.SellerHelper.IsMarketplace(this.sellerID))
            {
                // A marketplace retailer that appears among its own page's sellers must have a
                // price of its own.
                if (price < 0 && productisAvailableDirectFromSeller)
                {
                    validParse = false;
                    reasonFailedParse.Append(string.Format("No valid price for SellerID: {0}!", this.sellerID));
                    return validParse;
                }

                // For example a page size of 1200 fails with "Page Size was less than 1500:1200";
                // the fixed-ID LoadData overload passes page size 0.
                if (this.pageSize < 1500)
                {
                    validParse = false;
                    reasonFailedParse.Append(string.Format("Page Size was less than 1500:{0}", this.pageSize));
                    return validParse;
                }
            }

            // Fails only when an estimate is required, AllowMPSellerAsOnlyStock is true and no
            // marketplace seller was found.
            if (retailerShippingEstimate == String.Empty && requireRetailerShippingEstimate && this.allowMPSellerAsOnlyStock && this.marketPlaceSellers.Count == 0)
            {
                validParse = false;
                reasonFailedParse.Append("Retailer Shipping Estimate was null!");
                return validParse;
            }

            // When the combined requirement is on, either value is enough and
            // RequireManufacturerPartNumber is ignored.
            if (requireManufacturerPartNumberOrUPC)
            {
                if (manufacturerPartNumber == String.Empty && upc == string.Empty)
                {
                    validParse = false;
                    reasonFailedParse.Append("Both UPC and MPN was null!");
                    return validParse;
                }
            }
            else if (requireManufacturerPartNumber && manufacturerPartNumber == String.Empty)
            {
                validParse = false;
                reasonFailedParse.Append("Manufacturer Part Number was null!");
                return validParse;
            }

            if (manufacturer == String.Empty && requireManufacturerName)
            {
                validParse = false;
                reasonFailedParse.Append("Manufacturer Name was null!");
                return validParse;
            }

            // Below 1 covers both -1 (no manufacturer field) and 0 (lookup failed).
            if (manufacturerID < 1 && requireManufacturerID)
            {
                validParse = false;
                reasonFailedParse.Append("ManufacturerID was null!");
                return validParse;
            }

            if (retailerPartNumber == String.Empty && requireRetailerPartNumber)
            {
                validParse = false;
                reasonFailedParse.Append("Retailer Part Number was null!");
                return validParse;
            }

            if (retailerProductID == String.Empty && requireRetailerProductID)
            {
                validParse = false;
                reasonFailedParse.Append("Retailer ProductID was null!");
                return validParse;
            }

            if (shortDescription == String.Empty && RequireShortDescription)
            {
                this.validParse = false;
                this.reasonFailedParse.Append("Short Description was null!");
                return validParse;
            }

            return validParse;
        }

        private string GetBestValue(string[] parsedValues, ParseDefinitionFieldTypes parsedFieldType)
        {
            // A null array throws here, outside the try; LoadData checks each field for null
            // before calling. An empty array returns string.Empty, which the callers' Parse calls
            // then reject.
            if (parsedValues.Length < 1)
            {
                return string.Empty;
            }

            // Besides returning one value, this method can clear validParse, append reasons and
            // add per-seller entries to the shipping-cost or condition holders.
            string returnValue = string.Empty;

            try
            {
                switch (parsedFieldType)
                {
                    case ParseDefinitionFieldTypes.PRICE:
                        // The first price is returned; only the second is compared with it and any
                        // further candidates are ignored.
                        returnValue = parsedValues[0].Trim();
                        if (parsedValues.Length > 1)
                        {
                            // Identical texts skip parsing; "19.99" and "19.990" differ as text
                            // but parse equal and pass, while "19.99" and "21.00" fail the parse.
                            if (returnValue != parsedValues[1].Trim())
                            {
                                decimal price1 = 0;
                                try
                                {
                                    price1 = Decimal.Parse(returnValue);
                                    decimal price2 = Decimal.Parse(parsedValues[1].Trim());
                                    if (price1 != price2)
                                    {
                                        validParse = false;
                                        this.reasonFailedParse.Append("Multiple Prices do not match! :" + returnValue.ToString() + " " + parsedValues[1].Trim().ToString());
                                    }
                                }
                                catch
                                {
                                    // A candidate that does not parse, such as "$19.99", also
                                    // counts as a mismatch.
                                    validParse = false;
                                    this.reasonFailedParse.Append("Multiple Prices do not match! :" + returnValue.ToString() + " " + parsedValues[1].Trim().ToString());
                                }
                            }
                        }
                        // Commas are removed after the comparison, so "1,299.00" is returned as
                        // "1299.00".
                        returnValue = returnValue.Replace(",", "");
                        break;
                    case ParseDefinitionFieldTypes.REBATE:
                    case ParseDefinitionFieldTypes.REBATE2:
                    case ParseDefinitionFieldTypes.INSTANTDISCOUNT:
                    case ParseDefinitionFieldTypes.INSTANTDISCOUNT2:
                        // All four types use only the first candidate, with "$", commas and
                        // hyphens removed; a rebate of "-$5" comes back as "5".
                        returnValue = parsedValues[0].Trim().Replace("$", "");
                        returnValue = returnValue.Replace(",", "");
                        returnValue = returnValue.Replace("-", "");
                        break;

                    case ParseDefinitionFieldTypes.VENDORPARTNUMBER:
                        returnValue = parsedValues[0].Trim();
                        // Part numbers must match exactly after trimming; case differences also
                        // fail the parse.
                        if (parsedValues.Length > 1 && returnValue != parsedValues[1].Trim())
                        {
                            validParse = false;
                            this.reasonFailedParse.Append("Multiple Retailer Part Numbers do not match! :" + returnValue.ToString() + " " + parsedValues[1].Trim().ToString());
                        }
                        break;

                    case ParseDefinitionFieldTypes.SHIPPINGCOST:
                        foreach (string valuetoCheck in parsedValues)
                        {
                            
                            // A value with a digit or a "|name" part directly before a caret, such
                            // as "1234^5.99" or "u1|Shop^5.99", belongs to a marketplace seller
                            // and is buffered instead of returned.
                            if (Regex.IsMatch(valuetoCheck, @"(\d|\|[^^]*)\^.+", RegexOptions.IgnoreCase | RegexOptions.Singleline))
                            {
                                marketPlaceHolderShippingCost.Add(valuetoCheck);
                            }
                            else
                            {
                                // Plain values overwrite one another, so the last plain candidate
                                // wins, with commas and hyphens removed.
                                returnValue = valuetoCheck.Replace(",", "").Replace("-", "");
                            }
                        }
                        
                        break;

                    case ParseDefinitionFieldTypes.SALESRANK:

                        // Only the first candidate, with commas removed.
                        returnValue = parsedValues[0].Trim().Replace(",", "");
                        break;

                    case ParseDefinitionFieldTypes.STOCK:
                        returnValue = parsedValues[0].Trim();
                        if (parsedValues.Length > 1 && returnValue != parsedValues[1].Trim())
                        {
                            string v1 = string.Empty;
                            string v2 = string.Empty;
                            try
                            {
                                v1 = returnValue;
                                v2 = parsedValues[1].Trim();
                                // Punctuation and other symbols are removed before the
                                // case-insensitive compare, so "In Stock." and "in stock" agree
                                // while "In Stock" and "Out of Stock" fail the parse.
                                v1 = rgx.Replace(v1, "");
                                v2 = rgx.Replace(v2, "");

                                if (!v1.Equals(v2, StringComparison.OrdinalIgnoreCase))
                                {
                                    validParse = false;
                                    this.reasonFailedParse.Append("Multiple Stocks do not match! :" + returnValue.ToString() + " " + parsedValues[1].Trim().ToString());
                                }
                            }
                            catch (Exception err)
                            {
                                validParse = false;
                                this.reasonFailedParse.Append(err.Message);
                            }
                        }
                        break;
                    default:
                        // Every value that does not match the per-seller pattern overwrites
                        // returnValue, so for these field types the last candidate wins: ["Acme",
                        // "Acme Corp"] gives "Acme Corp".
                        foreach (string valuetoCheck in parsedValues)
                        {

                            if (Regex.IsMatch(valuetoCheck, @"\d+^.+", RegexOptions.IgnoreCase | RegexOptions.Singleline))
                            {
                                if (parsedFieldType == ParseDefinitionFieldTypes.PRODUCTCONDITION)
                                {
                                    marketPlaceHolderProductCondition.Add(valuetoCheck);
                                }
                            }
                            else
                            {
                                returnValue = valuetoCheck.Trim();
                            }
                        }
                        break;
                }
            }
            catch (Exception)
            {
                // Any exception inside the switch, such as a null candidate, makes the result
                // empty without touching validParse.
                returnValue = string.Empty;
            }
            return returnValue;
        }

        private List<string> GetAllValues(string[] parsedValues, ParseDefinitionFieldTypes parsedFieldType)
        {
            // Keeps each trimmed value once, in first-seen order: [" A ", "A", "B"] gives ["A",
            // "B"]. Contains compares case-sensitively, so "a" and "A" are both kept.
            List<string> retList = new List<string>();

            try
            {
                 if (parsedValues.Length >= 1)
                 {
                     for (int i = 0; i < parsedValues.Length; i++)
                     {
                        if (!retList.Contains(parsedValues[i].ToString().Trim()))
                        {
                            retList.Add(parsedValues[i].ToString().Trim());
                        }
                     }
                 }
            }
            catch (Exception )
            {
                // A null entry throws inside the loop and the whole result becomes an empty list.
                retList = new List<string>();
            }

            return retList;
        }
        private int GetOldStockValue(string[] parsedValues)
        {
            int returnValue = 0;
            // Goes through GetBestValue's STOCK case, so the first candidate is used and a
            // mismatching second one clears validParse as a side effect.
            string theStockMessage = GetBestValue(parsedValues, ParseDefinitionFieldTypes.STOCK);
            try
            {
                // Matching is exact and case-sensitive: "in-stock" gives 1 and "backorder" gives
                // 3, but "In-Stock", "11" or any other text gives 0.
                switch (theStockMessage)
                {
                    case "1":
                    case "in-stock":
                    case "Usually Ships in 1 to 2 business days.":
                        returnValue = 1;
                        break;
                    case "2":
                        returnValue = 2;
                        break;
                    case "3":
                    case "backorder":
                        returnValue = 3;
                        break;
                    case "4":
                        returnValue = 4;
                        break;
                    case "5":
                        returnValue = 5;
                        break;
                    case "6":
                        returnValue = 6;
                        break;
                    case "7":
                        returnValue = 7;
                        break;
                    case "8":
                        returnValue = 8;
                        break;
                    case "9":
                        returnValue = 9;
                        break;
                    case "10":
                        returnValue = 10;
                        break;
                    case "12":
                        returnValue = 12;
                        break;
                    case "17":
                        returnValue = 17;
                        break;
                    case "19":
                        returnValue = 19;
                        break;
                    case "20":
                        returnValue = 20;
                        break;
                    default:
                        returnValue = 0;
                        break;
                }
            }
            catch
            {
                returnValue = 0;
            }
            return returnValue;
        }


        private void ProcessMiscData(string [] miscNameValuePairs, CountryTypes country)
        {
            // Each entry has the form "NAME:value", where NAME is trimmed and matched
            // case-sensitively and unknown names are ignored. The split is on every colon, so
            // cases reading only index 1 keep just the text between the first and second colon;
            // CATEGORY, BRANDLOGOURL and VIDEOURL rejoin all later pieces, and UPDATEDPRODUCTURL
            // and the rebate links read the third piece.
            if (miscNameValuePairs == null)
                return;

            foreach (string theEntry in miscNameValuePairs)
            {
                // An entry with no colon yields a single piece, so index 1 throws; cases with
                // their own try/catch absorb that, while the others let it escape to LoadData,
                // which then skips all remaining entries.
                string[] nameValueSplitter = theEntry.Split(':');
                string theName = nameValueSplitter[0].Trim();

                switch (theName)
                {

                        case "CONTENTSTOREID":
                            // Only the per-seller form with a digit right before the caret, such
                            // as "7^123456", is kept; anything else is dropped.
                            if (Regex.IsMatch(nameValueSplitter[1], @"\d\^.+", RegexOptions.IgnoreCase | RegexOptions.Singleline))
                                marketPlaceHolderContentStoreID.Add(nameValueSplitter[1]);
                            break;
                        case "DOWNLOADERROR":
                            try
                            {
                                // downloadError is set before reading index 1, so even an entry
                                // without a colon marks the page for resubmission;
                                // crawlerErrorOccured needs non-empty text, so "DOWNLOADERROR:"
                                // sets only downloadError.
                                this.downloadError = true;
                                this.crawlerErrorDescription = nameValueSplitter[1].Trim();
                                if (this.crawlerErrorDescription != string.Empty)
                                {
                                    this.crawlerErrorOccured = true;
                                }
                            }
                            catch
                            {
                                crawlerErrorOccured = false;
                                crawlerErrorDescription = string.Empty;
                            }

                            break;
                        case "PRODUCTNOTFOUND":
                        case "PRODUCTDISCONTINUED":
                            try
                            {
                                // Both names feed the same flag; bool.Parse accepts "true" or
                                // "false" in any case, and any other text gives false. A later
                                // entry overwrites an earlier one.
                                this.productDiscontinued = bool.Parse(nameValueSplitter[1].Trim());
                            }
                            catch
                            {
                                this.productDiscontinued = false;
                            }
                            break;
                        case "SELLPOINTCHECK":
                            try
                            {
                                this.sellPointTextFound = bool.Parse(nameValueSplitter[1].Trim());
                            }
                            catch
                            {
                                this.sellPointTextFound = false;
                            }
                            break;
                        case "CATEGORY":
                            try
                            {
                                // Appends to the single categoryHTML only: with categoryHTML
                                // "Home", "CATEGORY:Kitchen:Knives" gives "Home Kitchen Knives "
                                // with a trailing space. categoryHTMLs, which the category lookup
                                // and the cell-phone check read, does not change.
                                StringBuilder categoryHTMLBuilder = new StringBuilder();
                                categoryHTMLBuilder.Append(categoryHTML);
                                categoryHTMLBuilder.Append(" ");
                                for (int i = 1; i < nameValueSplitter.GetLength(0); i++)
                                {
                                    categoryHTMLBuilder.Append(nameValueSplitter[i].ToString().Trim());
                                    categoryHTMLBuilder.Append(" ");
                                }
                                this.categoryHTML = categoryHTMLBuilder.ToString();
                            }
                            catch
                            {
                                //ignored
                            }
                            break;
                        case "BASKETPRICE":
                            try
                            {
                                // Per-seller basket prices such as "7^49.99" are buffered; a plain
                                // value has "$" and commas stripped, so "$1,049.00" becomes
                                // 1049.00 and marks the price as a basket price.
                                if (Regex.IsMatch(nameValueSplitter[1], @"(\d|\|[^^]*)\^.+", RegexOptions.IgnoreCase | RegexOptions.Singleline))
                                {
                                    marketPlaceHolderBasketPrice.Add(nameValueSplitter[1]);
                                }
                                else
                                {
                                    try
                                    {
                                        this.basketPrice = decimal.Parse(nameValueSplitter[1].Trim().Replace("$", "").Replace(",", ""));
                                        this.isBasketPrice = true;
                                    }
                                    catch
                                    {
                                        // A basket price that does not parse turns basket pricing
                                        // off for this page rather than failing the parse.
                                        this.basketPrice = 0;
                                        this.isBasketPrice = false;
                                    }
                                }
                            }
                            catch (Exception)
                            {
                                this.basketPrice = 0;
                                IsBasketPrice = false;
                            }
                            break;
                        case "PRICEINCLUDINGSHIPPING":
                            try
                            {
                                // This pattern needs a digit directly before the caret, so numeric
                                // seller keys are buffered while a "uniqueId|name" key ending in a
                                // letter falls through to the plain parse, which fails and leaves
                                // -1.
                                if (Regex.IsMatch(nameValueSplitter[1], @"\d\^.+", RegexOptions.IgnoreCase | RegexOptions.Singleline))
                                {
                                    marketPlaceHolderPriceIncludingShipping.Add(nameValueSplitter[1]);
                                }
                                else
                                {
                                    try
                                    {
                                        this.priceIncludingShipping = decimal.Parse(nameValueSplitter[1].Trim().Replace("$","").Replace(",",""));
                                    }
                                    catch
                                    {
                                        this.priceIncludingShipping = -1;
                                    }
                                }
                            }
                            catch (Exception)
                            {
                                this.priceIncludingShipping = -1;
                            }
                            break;
                        case "PRICEMINUSREBATE":
                            try
                            {
                                // Same buffering rule as price including shipping; a plain value
                                // becomes priceMinusRebate and later drives the rebate and price
                                // derivations in LoadData.
                                if (Regex.IsMatch(nameValueSplitter[1], @"\d\^.+", RegexOptions.IgnoreCase | RegexOptions.Singleline))
                                {
                                    marketPlaceHolderPriceMinusRebate.Add(nameValueSplitter[1]);
                                }
                                else
                                {
                                    try
                                    {
                                        this.priceMinusRebate = decimal.Parse(nameValueSplitter[1].Trim().Replace("$","").Replace(",",""));
                                    }
                                    catch
                                    {
                                        this.priceMinusRebate = -1;
                                    }
                                }
                            }
                            catch (Exception)
                            {
                                this.priceMinusRebate = -1;
                            }
                            break;
                        case "FREESHIPPINGPRICETHRESHOLD":
                            try
                            {
                                // "$" and commas are stripped, so "$35" gives a threshold of 35;
                                // failure leaves -1, which turns the free-shipping step off.
                                this.freeShippingPriceThreshold = decimal.Parse(nameValueSplitter[1].Trim().Replace("$", "").Replace(",", ""));
                            }
                            catch
                            {
                                this.freeShippingPriceThreshold = -1;
                            }
                            break;
                        case "MINIMUMSHIPPINGCHARGE":
                            try
                            {
                                this.minimumShippingCharge = decimal.Parse(nameValueSplitter[1].Trim().Replace("$", "").Replace(",", ""));
                            }
                            catch
                            {
                                this.minimumShippingCharge = -1;
                            }
                            break;
                        case "REBATE1STARTDATE":
                            try
                            {
                                // Dates are kept as raw text; the DateTime rebate fields are not
                                // parsed from them.
                                this.rebate1StartDateText = nameValueSplitter[1].Trim().ToString();
                            }
                            catch 
                            {
                                //ignored
                            }
                            break;
                        case "REBATE1ENDDATE":
                            try
                            {
                                this.rebate1EndDateText = nameValueSplitter[1].Trim().ToString();
                            }
                            catch
                            {
                                //ignored
                            }
                            break;
                        case "REBATE1LINK":
                            try
                            {
                                // The link is rebuilt from the piece after the second colon with
                                // "http:" in front, so a value written as a URL keeps its path
                                // while whatever scheme it had becomes http; without a third piece
                                // the index throws and the link stays empty.
                                this.rebate1Link = String.Format("http:{0}",nameValueSplitter[2].Trim().ToString());
                            }
                            catch
                            {
                                //ignored
                            }
                            break;
                        case "REBATE2STARTDATE":
                            try
                            {
                                this.rebate2StartDateText = nameValueSplitter[1].Trim().ToString();
                            }
                            catch 
                            {
                                //ignored
                            }
                            break;
                        case "REBATE2ENDDATE":
                            try
                            {
                                this.rebate2EndDateText = nameValueSplitter[1].Trim().ToString();
                            }
                            catch
                            {
                                //ignored
                            }
                            break;
                        case "REBATE2LINK":
                            try
                            {
                                this.rebate2Link = String.Format("http:{0}", nameValueSplitter[2].Trim().ToString());
                            }
                            catch
                            {
                                //ignored
                            }
                            break;
                        case "AMAZONBUYBOXRETAILERID":
                        case "AMAZONBUYBOXOWNERRETAILERID":
                            try
                            {
                                // Both names feed the same buy-box owner field; a value that is
                                // not an integer gives -1.
                                this.marketPlaceBuyBoxOwnerSellerID = Int32.Parse(nameValueSplitter[1].Trim().ToString());
                            }
                            catch
                            {
                                this.marketPlaceBuyBoxOwnerSellerID = -1;
                            }
                            break;
                        case "AMPRICE":
                            // These marketplace values are buffered as trimmed "sellerKey^value"
                            // text without any pattern check; ProcessMarketPlaceSellers splits
                            // each on the caret and parses it there.
                            marketPlaceHolderPrice.Add(nameValueSplitter[1].Trim().ToString());
                            break;
                        case "AMSTOCK":
                            marketPlaceHolderStock.Add(nameValueSplitter[1].Trim().ToString());
                            break;
                        case "AMREBATE1":
                            marketPlaceHolderRebate1.Add(nameValueSplitter[1].Trim().ToString());
                            break;
                        case "AMREBATE2":
                            marketPlaceHolderRebate2.Add(nameValueSplitter[1].Trim().ToString());
                            break;
                        case "AMRATING":
                        case "PRODUCTCONDITION":
                            // A per-seller condition is buffered; a plain one is mapped through
                            // ProductHelper for the page's country and becomes the page's own
                            // condition.
                            if (Regex.IsMatch(nameValueSplitter[1], @"(\d|\|[^^]*)\^.+", RegexOptions.IgnoreCase | RegexOptions.Singleline))
                            {
                                marketPlaceHolderProductCondition.Add(nameValueSplitter[1]);
                            }
                            else
                            {
                                this.productConditionType = productHelper.LookupProductConditionType(nameValueSplitter[1], country);
                            }
                            break;
                        case "USEDPRICE":
                            try
                            {
                                // No "$" or comma stripping here, unlike the other price entries.
                                this.usedPrice = decimal.Parse(nameValueSplitter[1].ToString());
                            }
                            catch
                            {
                                this.usedPrice = -1;
                            }
                            break;
                        case "USEDSTOCK":
                            try
                            {
                                this.usedShippingEstimate = nameValueSplitter[1].ToString().Trim();
                            }
                            catch
                            {
                                this.usedShippingEstimate = string.Empty;
                            }
                            break;
                        case "MODEL":
                            try
                            {
                                // Runs after the Models field was read, so this entry overrides
                                // it.
                                model = nameValueSplitter[1].Trim().ToString();
                            }
                            catch
                            {
                                //ignored
                            }
                            break;
                        case "SHIPFROMLOCATION":
                            marketPlaceHolderShipFromLocation.Add(nameValueSplitter[1].ToString().Trim());
                            break;
                        case "INSTORESTOCK":
                            try
                            {
                                string theStockMessage = nameValueSplitter[1].ToString().Trim();
                                // "In-Store Only" and "instoreonly" match, but "In Store Only"
                                // does not, since only hyphens may sit between "in" and "store";
                                // the second pattern treats "online" the same way.
                                if (Regex.IsMatch(theStockMessage, @"in\-*store\s*only", RegexOptions.IgnoreCase | RegexOptions.Singleline))
                                {
                                    this.notAvailableOnLine = true;
                                }
                                else if (Regex.IsMatch(theStockMessage, @"on\-*line\s*only", RegexOptions.IgnoreCase | RegexOptions.Singleline))
                                {
                                    this.availableOnLineOnly = true;
                                }

                            }
                            catch
                            {
                            }
                            break;
                        case "RELATEDSEARCHKEYWORDS":
                            // Index 1 is read before the try, so an entry without a colon escapes
                            // to LoadData; "a^^b" adds "a", "" and "b", empty pieces included.
                            string theRelatedSearchKeywords = nameValueSplitter[1].ToString().Trim();
                            try
                            {
                                if (theRelatedSearchKeywords != string.Empty)
                                {
                                    string[] mySplits = theRelatedSearchKeywords.Split('^');
                                    for (int i = 0; i < mySplits.GetLength(0); i++)
                                    {
                                        relatedSearchKeywords.Add(mySplits[i].ToString().Trim());
                                    }
                                }
                            }
                            catch
                            {
                                //ignored
                            }
                            break;
                        case "RELATEDPRODUCTSHTML":
                            // Same caret splitting as the keywords, filling relatedProductIDs.
                            string theRelatedProductIDs = nameValueSplitter[1].ToString().Trim();
                            try
                            {
                                if (theRelatedProductIDs != string.Empty)
                                {
                                    string[] mySplits = theRelatedProductIDs.Split('^');
                                    for (int i = 0; i < mySplits.GetLength(0); i++)
                                    {
                                        relatedProductIDs.Add(mySplits[i].ToString().Trim());
                                    }
                                }
                            }
                            catch
                            {
                                //ignored
                            }
                            break;
                        case "PUBLISHDATE":
                            string unparsedDate = nameValueSplitter[1].ToString().Trim();
                            try
                            {
                                if (unparsedDate != string.Empty)
                                {
                                    // DateTime.Parse follows the current culture; text that does
                                    // not parse leaves the 1/1/1901 placeholder.
                                    this.publishDate = DateTime.Parse(unparsedDate);
                                }
                            }
                            catch
                            {
                            }
                            break;
                        case "PUBLISHER":
                            string thePublisher = nameValueSplitter[1].ToString().Trim();
                            try
                            {
                                if (thePublisher != string.Empty)
                                {
                                    this.Publisher = thePublisher;
                                }
                            }
                            catch
                            {
                                //ignored
                            }
                            break;
                        case "UPDATEDPRODUCTURL":
                            try
                            {
                                if (Regex.IsMatch(nameValueSplitter[1], @"\d\^.+", RegexOptions.IgnoreCase | RegexOptions.Singleline))
                                {
                                    // Pieces 1 and 2 are rejoined with a colon so that "key^http"
                                    // plus ":" plus the rest gives back the URL;
                                    // ProcessMarketPlaceSellers later splits this on the caret.
                                    marketPlaceHolderUpdatedProductURL.Add(nameValueSplitter[1].ToString().Trim() + ":" + nameValueSplitter[2].ToString().Trim());
                                }
                                else
                                {
                                    // Any text after a third colon is not included, and the URL is
                                    // kept only if it starts with "http"; HtmlDecode then turns
                                    // "&amp;" into "&".
                                    string theUpdatedProductURL = nameValueSplitter[1].ToString().Trim() + ":" + nameValueSplitter[2].ToString().Trim();
                                    if (theUpdatedProductURL != string.Empty)
                                    {
                                        if (Regex.IsMatch(theUpdatedProductURL, @"^http.+$", RegexOptions.IgnoreCase))
                                        {
                                            theUpdatedProductURL = HttpUtility.HtmlDecode(theUpdatedProductURL);
                                            this.updatedProductURL = theUpdatedProductURL;
                                        }
                                    }
                                }
                            }
                            catch
                            {
                                //ignored
                            }
                            break;

                        case "NEWERVERSIONPRODUCTID":
                            string theNewerVersionProductIDs = nameValueSplitter[1].ToString().Trim();
                            try
                            {
                                // Each caret-separated piece is trimmed and added, empty pieces
                                // included.
                                string[] theSplits = theNewerVersionProductIDs.Split('^');
                                for (int i = 0; i < theSplits.GetLength(0); i++)
                                {
                                    newerVersionProductIDs.Add(theSplits[i].ToString().Trim());
                                }
                            }
                            catch
                            {
                                //ignored
                            }
                            break;
                        case "ISBN":
                        case "ISBN10":
                            try
                            {
                                // Hyphens are removed before the length test, so "1-23-456789-0"
                                // becomes "1234567890", ten characters, and is kept; any other
                                // length is cleared.
                                this.ISBN = nameValueSplitter[1].Trim().ToString().Replace("-",string.Empty);
                                if (isbn.Length != 10)
                                {
                                    isbn = string.Empty;
                                }
                                
                            }
                            catch
                            {
                                //ignored
                            }
                            break;
                        case "ISBN13":
                            try
                            {
                                // Same as ISBN but keeps only values that are exactly 13
                                // characters long after removing hyphens.
                                this.ISBN13 = nameValueSplitter[1].Trim().ToString().Replace("-", string.Empty);
                                if (isbn13.Length != 13)
                                {
                                    isbn13 = string.Empty;
                                }
                            }
                            catch
                            {
                                //ignored
                            }
                            break;
                        case "NEWWITHNEWCONTRACT":
                            try
                            {
                                // Parse failures leave the -1 set by the reset.
                                this.priceNewWithNewContract = decimal.Parse(nameValueSplitter[1].Trim().ToString());
                            }
                            catch 
                            {
                                //ignored
                            }
                            break;
                        case "NEWWITHCONTRACTEXTENSION":
                            try
                            {
                                this.priceNewWithContractExtension = decimal.Parse(nameValueSplitter[1].Trim().ToString());
                            }
                            catch
                            {
                                //ignored
                            }
                            break;
                        case "PACKAGETYPERAW":
                        case "PACKAGETYPE":
                            try
                            {
                                this.packageTypeRaw = nameValueSplitter[1].Trim().ToString();
                            }
                            catch
                            {
                                //ignored
                            }
                            break;
                        case "PACKAGEQUANTITY":
                            try
                            {
                                // A value that is not an integer leaves 0.
                                this.packageQuantity = int.Parse(nameValueSplitter[1].Trim().ToString());
                            }
                            catch
                            {
                                //ignored
                            }
                            break;
                        case "AMPSELLERAVGRATING":
                            try
                            {
                                // The seller detail entries are buffered as trimmed
                                // "sellerKey^value" text and only parsed in
                                // ProcessMarketPlaceSellers.
                                marketPlaceHolderSellerRatingOutOf5.Add(nameValueSplitter[1].Trim().ToString());
                            }
                            catch 
                            {
                                //ignored
                            }
                            break;
                        case "AMPSELLERRATINGCOUNT":
                            try
                            {
                                marketPlaceHolderSellerRatingCount.Add(nameValueSplitter[1].Trim().ToString());
                            }
                            catch 
                            {
                                //ignored
                            }
                            break;
                        case "AMPSELLEREMAIL":
                            marketPlaceHolderSellerEmail.Add(nameValueSplitter[1].Trim().ToString());
                            break;
                        case "AMPSELLERPHONE":
                            try
                            {
                                marketPlaceHolderSellerPhone.Add(nameValueSplitter[1].Trim().ToString());
                            }
                            catch 
                            {
                                //ignored
                            }
                            break;
                        case "AMPSELLERABOUTUS":
                            try
                            {
                                marketPlaceHolderSellerAboutUs.Add(nameValueSplitter[1].Trim().ToString());
                            }
                            catch 
                            {
                                //ignored
                            }
                            break;
                        case "AMPSELLERID":
                            try
                            {
                                marketPlaceHolderSellerId.Add(nameValueSplitter[1].Trim().ToString());
                            }
                            catch 
                            {
                                //ignored
                            }
                            break;
                        case "ISBLOCKED":
                            try
                            {
                                // Boolean.Parse accepts "true" or "false" in any case; anything
                                // else leaves the page unblocked.
                                this.isBlocked = Boolean.Parse(nameValueSplitter[1].Trim());
                            }
                            catch
                            {
                                this.isBlocked = false;
                            }
                            break;
                        case "PRODUCTTITLE":
                            try
                            {
                                this.productTitle = nameValueSplitter[1].ToString().Trim();
                            }
                            catch 
                            {
                                //ignored
                            }
                            break;
                        case "BRANDLOGOURL":
                            try
                            {
                                //the value may itself contain colons, e.g. when it is a URL
                                string logoPath = string.Empty;
                                // Pieces are trimmed before rejoining, so "x : y" gives "x:y", and
                                // TrimEnd removes every trailing colon, including any that
                                // belonged to the value.
                                for (int i = 1; i < nameValueSplitter.Length; i++)
                                {
                                    logoPath += nameValueSplitter[i].Trim().ToString() + ":";
                                }

                                this.brandLogoURL = logoPath.TrimEnd(':');
                            }
                            catch 
                            {
                                //ignored
                            }
                            break;
                        case "VIDEOURL":
                            try
                            {
                                //the value may itself contain colons, e.g. when it is a URL
                                string vidURL = string.Empty;
                                for (int i = 1; i < nameValueSplitter.Length; i++)
                                {
                                    vidURL += nameValueSplitter[i].Trim().ToString() + ":";
                                }

                                this.videoURL = vidURL.TrimEnd(':');
                            }
                            catch
                            {
                                //ignored
                            }
                            break;
                        case "SKU":
                            try
                            {
                                this.sku = nameValueSplitter[1].ToString().Trim();
                            }
                            catch 
                            {
                                //ignored
                            }
                            break;

                    case "PRIMEEXCLUSIVE":

                    bool isPrimeExclusive;
                    // Index 1 is read for the null test itself, so an entry without a colon throws
                    // here; text that is not a boolean gives false. A new SellerProductOfferType
                    // replaces the previous one each time.
                    bool.TryParse(nameValueSplitter[1] != null ? nameValueSplitter[1].ToString().Trim() : string.Empty ,out isPrimeExclusive);
                    var sellerOfferType = new SellerProductOfferType();

                    sellerOfferType.OfferType = "PrimeExclusive";
                    sellerOfferType.Offers = isPrimeExclusive;
                    this.SellerOfferType = sellerOfferType;
                    
                    break;

                        case "MAINTENANCE":
                            bool isMaintenance;

                            // TryParse leaves false for anything other than "true" or "false" in
                            // any case.
                            bool.TryParse(nameValueSplitter[1], out isMaintenance);
                            this.maintenance = isMaintenance;
                            break;

                        default:
                            //ignored
                            break;
                }
            }
        }

        private string ConvertListToString(List<string> myList)
        {
            // Joins with a space after each item, so ["A", "B"] gives "A B " and an empty list
            // gives "".
            StringBuilder returnBuilder = new StringBuilder();
            foreach (string theString in myList)
            {
                returnBuilder.Append(theString);
                returnBuilder.Append(" ");
            }

            return returnBuilder.ToString();
        }

        private void ProcessMarketPlaceSellers(CountryTypes country)
        {

            // The per-seller values are merged in a fixed order. Shipping costs come before prices
            // including shipping, which subtract them, and rebates come before prices minus
            // rebate, which read the last rebate and last price parsed in earlier loops through
            // tempDecimal and currentRebate1.
            bool found = false;
            decimal tempDecimal = -1;
            decimal tempDecimal2 = -1;
            decimal currentRebate1 = -1;
            decimal currentSellerRating = -1;
            int currentSellerRatingCount = -1;
            string currentSellerEmail = string.Empty;
            string currentSellerPhone = string.Empty;
            string currentSellerAboutUs = string.Empty;
            long currentContentStoreID = -1;
            currentRebate1 = -1;
            tempDecimal = -1;
            currentSellerRating = -1;
            currentSellerRatingCount = -1;

            // Marks the page's own retailer as one of the listed marketplace sellers, which
            // CheckValidParse and the zeroing rules in LoadData read.
            foreach (string prodID in this.marketPlaceHolderSellerId)
            {
                if (prodID == this.sellerID.ToString())
                {
                    productisAvailableDirectFromSeller = true;
                    break;
                }
            }

            // Every loop below follows one pattern: split "key^value", resolve the key with
            // GetMarketPlaceSellerID, then write either to this helper's own fields when the ID
            // satisfies IsAmazon or is one of the listed IDs, or to the MarketPlaceSeller with
            // that ID, creating one when none matches.
            foreach (string theValue in marketPlaceHolderShippingCost)
            {
                string[] theNameValues = theValue.Split('^');

                found = false;
                tempDecimal2 = -1;
                try
                {
                    // A shipping value that does not parse is kept as -1 for that seller instead
                    // of throwing, unlike the other numeric loops.
                    tempDecimal2 = decimal.Parse(theNameValues[1].ToString().Trim());
                }
                catch
                {
                    tempDecimal2 = -1;
                }

                int avalonSellerID = GetMarketPlaceSellerID(theNameValues[0]);

                if (WeldeMex.PSCommonLib.Lib.SellerHelper.IsAmazon(avalonSellerID) || avalonSellerID == 1 || avalonSellerID == 167 || avalonSellerID == 198 || avalonSellerID == 248 || avalonSellerID == 245991 || avalonSellerID == 679660)
                {
                    this.shippingCost = tempDecimal2;
                }
                else
                {
        
                    if (marketPlaceSellers.Count == 0)
                    {
                        MarketPlaceSeller newSeller = new MarketPlaceSeller();
                        newSeller.MarketPlaceAvalonSellerID = avalonSellerID;
                        newSeller.ShippingCost = tempDecimal2;
                        this.marketPlaceSellers.Add(newSeller);
                    }
                    else
                    {
                        // Updates every seller with a matching ID, not just the first; the list
                        // itself is only added to after this loop, since the loop walks a copy.
                        foreach (MarketPlaceSeller seller in this.MarketPlaceSellers)
                        {
                            if (seller.MarketPlaceAvalonSellerID == avalonSellerID)
                            {
                                seller.ShippingCost = tempDecimal2;
                                found = true;
                            }
                        }
                        if (!found)
                        {
                            MarketPlaceSeller newSeller = new MarketPlaceSeller();
                            newSeller.MarketPlaceAvalonSellerID = avalonSellerID;
                            newSeller.ShippingCost = tempDecimal2;

                            this.marketPlaceSellers.Add(newSeller);
                        }

                    }
                }
            }

            foreach (string theValue in marketPlaceHolderPriceIncludingShipping)
            {
                string[] theNameValues = theValue.Split('^');

                found = false;
                tempDecimal = -1;

                // decimal.Parse throws on a bad value and nothing here catches it, so the
                // exception ends LoadData.
                tempDecimal = decimal.Parse(theNameValues[1]);

                int avalonSellerID = GetMarketPlaceSellerID(theNameValues[0]);

                if (WeldeMex.PSCommonLib.Lib.SellerHelper.IsAmazon(avalonSellerID) || avalonSellerID == 1 || avalonSellerID == 167 || avalonSellerID == 198 || avalonSellerID == 248 || avalonSellerID == 245991 || avalonSellerID == 679660)
                {
                    this.priceIncludingShipping = tempDecimal;
                }
                else
                {

                    foreach (MarketPlaceSeller seller in this.MarketPlaceSellers)
                    {
                        if (seller.MarketPlaceAvalonSellerID == avalonSellerID)
                        {
                            // Seller 7 with shipping 5.99 and an entry "7^25.99" gets price 20.00;
                            // a seller whose shipping cost is negative throws, and a seller not
                            // yet in the list is skipped without being created.
                            if (seller.ShippingCost < 0)
                            {
                                throw new Exception("Error parsing out price from PriceIncludingShipping becuase we did not have a shipping cost!");
                            }
                            seller.MarketPlaceSellerPrice = tempDecimal - seller.ShippingCost;
                            found = true;
                        }
                    }
                }
            }

            foreach (string theValue in marketPlaceHolderPrice)
            {
                string[] theNameValues = theValue.Split('^');

                found = false;
                tempDecimal = -1;

                tempDecimal = decimal.Parse(theNameValues[1]);

                int avalonSellerID = GetMarketPlaceSellerID(theNameValues[0]);

                if (WeldeMex.PSCommonLib.Lib.SellerHelper.IsAmazon(avalonSellerID) || avalonSellerID == 1 || avalonSellerID == 167 || avalonSellerID == 198 || avalonSellerID == 248 || avalonSellerID == 245991 || avalonSellerID == 679660)
                {
                    // For the listed sellers the page price is overwritten by each entry in turn,
                    // so the last one wins.
                    this.price = tempDecimal;
                }
                else
                {
                    if (marketPlaceSellers.Count == 0)
                    {
                        MarketPlaceSeller newSeller = new MarketPlaceSeller();
                        newSeller.MarketPlaceAvalonSellerID = avalonSellerID;
                        newSeller.MarketPlaceSellerPrice = tempDecimal;
                        this.marketPlaceSellers.Add(newSeller);
                    }
                    else
                    {
                        foreach (MarketPlaceSeller seller in this.MarketPlaceSellers)
                        {
                            if (seller.MarketPlaceAvalonSellerID == avalonSellerID)
                            {
                                // An existing seller's price only goes up: entries "7^12.00" then
                                // "7^10.00" leave 12.00. The basket loop below overwrites it
                                // unconditionally.
                                if (tempDecimal > seller.MarketPlaceSellerPrice && tempDecimal >= 0)
                                {
                                    seller.MarketPlaceSellerPrice = tempDecimal;
                                }
                                found = true;

                            }
                        }
                        if (!found)
                        {
                            MarketPlaceSeller newSeller = new MarketPlaceSeller();
                            newSeller.MarketPlaceAvalonSellerID = avalonSellerID;
                            newSeller.MarketPlaceSellerPrice = tempDecimal;

                            this.marketPlaceSellers.Add(newSeller);
                        }
                    }
                }
            }

            foreach (string theValue in marketPlaceHolderBasketPrice)
            {
                string[] theNameValues = theValue.Split('^');
                found = false;
                tempDecimal2 = -1;

                tempDecimal2 = decimal.Parse(theNameValues[1]);

                int avalonSellerID = GetMarketPlaceSellerID(theNameValues[0]);

                if (WeldeMex.PSCommonLib.Lib.SellerHelper.IsAmazon(avalonSellerID) || avalonSellerID == 1 || avalonSellerID == 167 || avalonSellerID == 198 || avalonSellerID == 248 || avalonSellerID == 245991 || avalonSellerID == 679660)
                {
                    // A listed seller's basket price turns basket pricing on for the whole page,
                    // so LoadData will copy it into price.
                    this.basketPrice = tempDecimal2;
                    this.isBasketPrice = true;
                }
                else
                {
                    if (marketPlaceSellers.Count == 0)
                    {
                        MarketPlaceSeller newSeller = new MarketPlaceSeller();
                        newSeller.MarketPlaceAvalonSellerID = avalonSellerID;
                        newSeller.MarketPlaceSellerPrice = tempDecimal2;
                        newSeller.IsBasketPrice = true;
                        this.marketPlaceSellers.Add(newSeller);

                    }
                    else
                    {
                        foreach (MarketPlaceSeller seller in this.MarketPlaceSellers)
                        {
                            if (seller.MarketPlaceAvalonSellerID == avalonSellerID)
                            {
                                seller.MarketPlaceSellerPrice = tempDecimal2;
                                seller.IsBasketPrice = true;
                                found = true;
                            }
                        }
                        if (!found)
                        {
                            MarketPlaceSeller newSeller = new MarketPlaceSeller();
                            newSeller.MarketPlaceAvalonSellerID = avalonSellerID;
                            newSeller.MarketPlaceSellerPrice = tempDecimal2;
                            newSeller.IsBasketPrice = true;

                            this.marketPlaceSellers.Add(newSeller);
                        }
                    }
                }
            }

            foreach (string theValue in marketPlaceHolderStock)
            {
                string[] theNameValues = theValue.Split('^');
                found = false;
                string theSellerStockEstimateText = string.Empty;

                // The text after the caret becomes the seller's shipping estimate, or the page's
                // own estimate for the listed sellers.
                theSellerStockEstimateText = theNameValues[1].ToString().Trim();
                
                int avalonSellerID = GetMarketPlaceSellerID(theNameValues[0]);

                if (WeldeMex.PSCommonLib.Lib.SellerHelper.IsAmazon(avalonSellerID) || avalonSellerID == 1 || avalonSellerID == 167 || avalonSellerID == 198 || avalonSellerID == 248 || avalonSellerID == 245991 || avalonSellerID == 679660)
                {
                    this.retailerShippingEstimate = theSellerStockEstimateText;
                }
                else
                {

                    if (marketPlaceSellers.Count == 0)
                    {
                        MarketPlaceSeller newSeller = new MarketPlaceSeller();
                        newSeller.MarketPlaceAvalonSellerID = avalonSellerID;
                        newSeller.MarketPlaceSellerShippingEstimateText = theSellerStockEstimateText.ToString().Trim();
                        this.marketPlaceSellers.Add(newSeller);
                    }
                    else
                    {
                        foreach (MarketPlaceSeller seller in this.MarketPlaceSellers)
                        {
                            if (seller.MarketPlaceAvalonSellerID == avalonSellerID)
                            {
                                seller.MarketPlaceSellerShippingEstimateText = theSellerStockEstimateText.ToString().Trim();
                                found = true;
                            }
                        }
                        if (!found)
                        {
                            MarketPlaceSeller newSeller = new MarketPlaceSeller();
                            newSeller.MarketPlaceAvalonSellerID = avalonSellerID;
                            newSeller.MarketPlaceSellerShippingEstimateText = theSellerStockEstimateText.ToString().Trim();

                            this.marketPlaceSellers.Add(newSeller);
                        }
                    }
                }
            }

            foreach (string theValue in marketPlaceHolderRebate1)
            {
                string[] theNameValues = theValue.Split('^');

                found = false;

                // currentRebate1 keeps the last rebate parsed here and is read again by the
                // price-minus-rebate loop below, for every seller.
                currentRebate1 = decimal.Parse(theNameValues[1].ToString().Trim());

                int avalonSellerID = GetMarketPlaceSellerID(theNameValues[0]);

                if (WeldeMex.PSCommonLib.Lib.SellerHelper.IsAmazon(avalonSellerID) || avalonSellerID == 1 || avalonSellerID == 167 || avalonSellerID == 198 || avalonSellerID == 248 || avalonSellerID == 245991 || avalonSellerID == 679660)
                {
                    this.Rebate1 = currentRebate1;
                }
                else
                {

                    if (marketPlaceSellers.Count == 0)
                    {
                        MarketPlaceSeller newSeller = new MarketPlaceSeller();
                        newSeller.MarketPlaceAvalonSellerID = avalonSellerID;
                        newSeller.Rebate1 = currentRebate1;
                        this.marketPlaceSellers.Add(newSeller);
                    }
                    else
                    {
                        foreach (MarketPlaceSeller seller in this.MarketPlaceSellers)
                        {
                            if (seller.MarketPlaceAvalonSellerID == avalonSellerID)
                            {
                                seller.Rebate1 = currentRebate1;
                                found = true;
                            }
                        }
                        if (!found)
                        {
                            MarketPlaceSeller newSeller = new MarketPlaceSeller();
                            newSeller.MarketPlaceAvalonSellerID = avalonSellerID;
                            newSeller.Rebate1 = currentRebate1;

                            this.marketPlaceSellers.Add(newSeller);
                        }

                    }
                }
            }

            foreach (string theValue in marketPlaceHolderPriceMinusRebate)
            {
                string[] theNameValues = theValue.Split('^');

                found = false;

                tempDecimal2 = -1;

                tempDecimal2 = decimal.Parse(theNameValues[1]);

                int avalonSellerID = GetMarketPlaceSellerID(theNameValues[0]);

                // With a positive value and a positive carried-over rebate, the seller price is
                // value plus rebate: a last rebate of 10 and "7^90" give 100. A rebate of exactly
                // 0 takes neither branch.
                if (tempDecimal2 > 0 && currentRebate1 > 0)
                {
                    if (WeldeMex.PSCommonLib.Lib.SellerHelper.IsAmazon(avalonSellerID) || avalonSellerID == 1 || avalonSellerID == 167 || avalonSellerID == 198 || avalonSellerID == 248 || avalonSellerID == 245991 || avalonSellerID == 679660)
                    {
                        this.priceMinusRebate = tempDecimal2;
                    }
                    else
                    {
                        if (marketPlaceSellers.Count == 0)
                        {
                            MarketPlaceSeller newSeller = new MarketPlaceSeller();
                            newSeller.MarketPlaceAvalonSellerID = avalonSellerID;
                            newSeller.MarketPlaceSellerPrice = tempDecimal2 + currentRebate1;
                            this.marketPlaceSellers.Add(newSeller);
                        }
                        else
                        {
                            foreach (MarketPlaceSeller seller in this.MarketPlaceSellers)
                            {
                                if (seller.MarketPlaceAvalonSellerID == avalonSellerID)
                                {
                                    seller.MarketPlaceSellerPrice = tempDecimal2 + currentRebate1;
                                    found = true;
                                }
                            }
                            if (!found)
                            {
                                MarketPlaceSeller newSeller = new MarketPlaceSeller();
                                newSeller.MarketPlaceAvalonSellerID = avalonSellerID;
                                newSeller.MarketPlaceSellerPrice = tempDecimal2 + currentRebate1;

                                this.marketPlaceSellers.Add(newSeller);
                            }
                        }
                    }
                }
                else if (tempDecimal2 > 0 && tempDecimal > 0 && currentRebate1 < 0)
                {

                    // Here no rebate was parsed, so the rebate is the last price from the earlier
                    // loops minus this value: a last price of 100 and "7^80" give a rebate of 20.
                    if (WeldeMex.PSCommonLib.Lib.SellerHelper.IsAmazon(avalonSellerID) || avalonSellerID == 1 || avalonSellerID == 167 || avalonSellerID == 198 || avalonSellerID == 248 || avalonSellerID == 245991 || avalonSellerID == 679660)
                    {
                        this.priceMinusRebate = tempDecimal2;
                        this.Rebate1 = tempDecimal - tempDecimal2;
                    }
                    else
                    {
                        if (marketPlaceSellers.Count == 0)
                        {
                            MarketPlaceSeller newSeller = new MarketPlaceSeller();
                            newSeller.MarketPlaceAvalonSellerID = avalonSellerID;
                            newSeller.Rebate1 = tempDecimal - tempDecimal2;
                            this.marketPlaceSellers.Add(newSeller);
                        }
                        else
                        {
                            foreach (MarketPlaceSeller seller in this.MarketPlaceSellers)
                            {
                                if (seller.MarketPlaceAvalonSellerID == avalonSellerID)
                                {
                                    seller.Rebate1 = tempDecimal - tempDecimal2;
                                    found = true;
                                }
                            }
                            if (!found)
                            {
                                MarketPlaceSeller newSeller = new MarketPlaceSeller();
                                newSeller.MarketPlaceAvalonSellerID = avalonSellerID;
                                newSeller.Rebate1 = tempDecimal - tempDecimal2;

                                this.marketPlaceSellers.Add(newSeller);
                            }
                        }
                    }
                }
            }

            foreach (string theValue in marketPlaceHolderProductCondition)
            {
                string[] theNameValues = theValue.Split('^');

                found = false;
                ProductConditionTypes productConditionTypes = ProductConditionTypes.UNKNOWN;

                string productCondition = theNameValues[1].ToString().Trim();

                // Condition text is mapped for the page's country before the seller is resolved.
                productConditionTypes = productHelper.LookupProductConditionType(productCondition, country);

                int avalonSellerID = GetMarketPlaceSellerID(theNameValues[0]);

                if (WeldeMex.PSCommonLib.Lib.SellerHelper.IsAmazon(avalonSellerID) || avalonSellerID == 1 || avalonSellerID == 167 || avalonSellerID == 198 || avalonSellerID == 248 || avalonSellerID == 245991 || avalonSellerID == 679660)
                {
                    this.productConditionType = productConditionTypes;
                }
                else
                {

                    if (marketPlaceSellers.Count == 0)
                    {
                        MarketPlaceSeller newSeller = new MarketPlaceSeller();
                        newSeller.MarketPlaceAvalonSellerID = avalonSellerID;
                        newSeller.ProductConditionType = productConditionTypes;
                        this.marketPlaceSellers.Add(newSeller);
                    }
                    else
                    {
                        foreach (MarketPlaceSeller seller in this.MarketPlaceSellers)
                        {
                            if (seller.MarketPlaceAvalonSellerID == avalonSellerID)
                            {

                                seller.ProductConditionType = productConditionTypes;
                                found = true;
                                // Unlike the shipping, price and rebate loops, this one and the
                                // next few stop at the first seller with a matching ID.
                                break;
                            }
                        }
                        if (!found)
                        {
                            MarketPlaceSeller newSeller = new MarketPlaceSeller();
                            newSeller.MarketPlaceAvalonSellerID = avalonSellerID;
                            newSeller.ProductConditionType = productConditionTypes;

                            this.marketPlaceSellers.Add(newSeller);
                        }
                    }
                }
            }

            foreach (string theValue in marketPlaceHolderShipFromLocation)
            {
                string[] theNameValues = theValue.Split('^');

                found = false;
                StateTypes theLocation = StateTypes.NotSet;

                string shipFromLocation = theNameValues[1].ToString().Trim();

                // Both the parsed state and the raw text are stored; listed sellers ignore
                // ship-from locations entirely.
                theLocation = LookupState(shipFromLocation);

                int avalonSellerID = GetMarketPlaceSellerID(theNameValues[0]);

                if (WeldeMex.PSCommonLib.Lib.SellerHelper.IsAmazon(avalonSellerID) || avalonSellerID == 1 || avalonSellerID == 167 || avalonSellerID == 198 || avalonSellerID == 248 || avalonSellerID == 245991 || avalonSellerID == 679660)
                {
                }
                else
                {

                    if (marketPlaceSellers.Count == 0)
                    {
                        MarketPlaceSeller newSeller = new MarketPlaceSeller();
                        newSeller.MarketPlaceAvalonSellerID = avalonSellerID;
                        newSeller.ShipFromState = theLocation;
                        newSeller.ShipFromLocation = shipFromLocation;
                        this.marketPlaceSellers.Add(newSeller);
                    }
                    else
                    {
                        foreach (MarketPlaceSeller seller in this.MarketPlaceSellers)
                        {
                            if (seller.MarketPlaceAvalonSellerID == avalonSellerID)
                            {
                                seller.ShipFromState = theLocation;
                                seller.ShipFromLocation = shipFromLocation;
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                        {
                            MarketPlaceSeller newSeller = new MarketPlaceSeller();
                            newSeller.MarketPlaceAvalonSellerID = avalonSellerID;
                            newSeller.ShipFromState = theLocation;
                            newSeller.ShipFromLocation = shipFromLocation;

                            this.marketPlaceSellers.Add(newSeller);
                        }

                    }
                }
            }

            foreach (string theValue in marketPlaceHolderUpdatedProductURL)
            {
                string[] theNameValues = theValue.Split('^');

                found = false;
                string completeURL = string.Empty;

                completeURL = theNameValues[1].ToString().Trim();

                int avalonSellerID = GetMarketPlaceSellerID(theNameValues[0]);

                // Updated URLs for the listed sellers are ignored here; the page's own URL comes
                // only from the plain UPDATEDPRODUCTURL form.
                if (WeldeMex.PSCommonLib.Lib.SellerHelper.IsAmazon(avalonSellerID) || avalonSellerID == 1 || avalonSellerID == 167 || avalonSellerID == 198 || avalonSellerID == 248 || avalonSellerID == 245991 || avalonSellerID == 679660)
                {
                }
                else
                {
                    if (marketPlaceSellers.Count == 0)
                    {
                        MarketPlaceSeller newSeller = new MarketPlaceSeller();
                        newSeller.MarketPlaceAvalonSellerID = avalonSellerID;
                        newSeller.UpdateProductURL = completeURL;
                        this.marketPlaceSellers.Add(newSeller);
                    }
                    else
                    {
                        foreach (MarketPlaceSeller seller in this.MarketPlaceSellers)
                        {
                            if (seller.MarketPlaceAvalonSellerID == avalonSellerID)
                            {
                                seller.UpdateProductURL = completeURL;
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                        {
                            MarketPlaceSeller newSeller = new MarketPlaceSeller();
                            newSeller.MarketPlaceAvalonSellerID = avalonSellerID;
                            newSeller.UpdateProductURL = completeURL;

                            this.marketPlaceSellers.Add(newSeller);
                        }

                    }
                }
            }

            foreach (string theValue in marketPlaceHolderSellerRatingOutOf5)
            {
                string[] theNameValues = theValue.Split('^');

                found = false;
                
                // GetValue is given -1 as its default here, and -1 again for the rating count
                // below.
                currentSellerRating = SafeCast.GetValue(theNameValues[1], -1M);
                int avalonSellerID = GetMarketPlaceSellerID(theNameValues[0]);

                if (WeldeMex.PSCommonLib.Lib.SellerHelper.IsAmazon(avalonSellerID) || avalonSellerID == 1 || avalonSellerID == 167 || avalonSellerID == 198 || avalonSellerID == 248 || avalonSellerID == 245991 || avalonSellerID == 679660)
                {
                    //ignored
                }
                else
                {
                    if (marketPlaceSellers.Count == 0)
                    {
                        MarketPlaceSeller newSeller = new MarketPlaceSeller();
                        newSeller.MarketPlaceAvalonSellerID = avalonSellerID;
                        newSeller.SellerRatingOutOf5 = currentSellerRating;
                        this.marketPlaceSellers.Add(newSeller);
                    }
                    else
                    {
                        foreach (MarketPlaceSeller seller in this.MarketPlaceSellers)
                        {
                            if (seller.MarketPlaceAvalonSellerID == avalonSellerID)
                            {
                                seller.SellerRatingOutOf5 = currentSellerRating;
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                        {
                            MarketPlaceSeller newSeller = new MarketPlaceSeller();
                            newSeller.MarketPlaceAvalonSellerID = avalonSellerID;
                            newSeller.SellerRatingOutOf5 = currentSellerRating;

                            this.marketPlaceSellers.Add(newSeller);
                        }
                    }
                }
            }

            foreach (string theValue in marketPlaceHolderSellerRatingCount)
            {
                string[] theNameValues = theValue.Split('^');

                found = false;

                currentSellerRatingCount = SafeCast.GetValue(theNameValues[1],-1);
                int avalonSellerID = GetMarketPlaceSellerID(theNameValues[0]);

                if (WeldeMex.PSCommonLib.Lib.SellerHelper.IsAmazon(avalonSellerID) || avalonSellerID == 1 || avalonSellerID == 167 || avalonSellerID == 198 || avalonSellerID == 248 || avalonSellerID == 245991 || avalonSellerID == 679660)
                {
                    //ignored
                }
                else
                {
                    if (marketPlaceSellers.Count == 0)
                    {
                        MarketPlaceSeller newSeller = new MarketPlaceSeller();
                        newSeller.MarketPlaceAvalonSellerID = avalonSellerID;
                        newSeller.SellerRatingCount = currentSellerRatingCount;
                        this.marketPlaceSellers.Add(newSeller);
                    }
                    else
                    {
                        foreach (MarketPlaceSeller seller in this.MarketPlaceSellers)
                        {
                            if (seller.MarketPlaceAvalonSellerID == avalonSellerID)
                            {
                                seller.SellerRatingCount = currentSellerRatingCount;
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                        {
                            MarketPlaceSeller newSeller = new MarketPlaceSeller();
                            newSeller.MarketPlaceAvalonSellerID = avalonSellerID;
                            newSeller.SellerRatingCount = currentSellerRatingCount;

                            this.marketPlaceSellers.Add(newSeller);
                        }
                    }
                }
            }

            foreach (string theValue in marketPlaceHolderSellerEmail)
            {
                string[] theNameValues = theValue.Split('^');

                found = false;

                currentSellerEmail = string.Empty;
                currentSellerEmail = theNameValues[1].ToString().Trim();
                int avalonSellerID = GetMarketPlaceSellerID(theNameValues[0]);

                if (WeldeMex.PSCommonLib.Lib.SellerHelper.IsAmazon(avalonSellerID) || avalonSellerID == 1 || avalonSellerID == 167 || avalonSellerID == 198 || avalonSellerID == 248 || avalonSellerID == 245991 || avalonSellerID == 679660)
                {
                    //ignored
                }
                else
                {
                    if (marketPlaceSellers.Count == 0)
                    {
                        MarketPlaceSeller newSeller = new MarketPlaceSeller();
                        newSeller.MarketPlaceAvalonSellerID = avalonSellerID;
                        newSeller.MarketPlaceSellerEmail = currentSellerEmail;
                        this.marketPlaceSellers.Add(newSeller);
                    }
                    else
                    {
                        foreach (MarketPlaceSeller seller in this.MarketPlaceSellers)
                        {
                            if (seller.MarketPlaceAvalonSellerID == avalonSellerID)
                            {
                                seller.MarketPlaceSellerEmail = currentSellerEmail;
                                found = true;
                            }
                        }
                        if (!found)
                        {
                            MarketPlaceSeller newSeller = new MarketPlaceSeller();
                            newSeller.MarketPlaceAvalonSellerID = avalonSellerID;
                            newSeller.MarketPlaceSellerEmail = currentSellerEmail;

                            this.marketPlaceSellers.Add(newSeller);
                        }
                    }
                }
            }

            foreach (string theValue in marketPlaceHolderSellerPhone)
            {
                string[] theNameValues = theValue.Split('^');

                found = false;

                currentSellerPhone = string.Empty;
                currentSellerPhone = theNameValues[1].ToString().Trim();
                int avalonSellerID = GetMarketPlaceSellerID(theNameValues[0]);

                if (WeldeMex.PSCommonLib.Lib.SellerHelper.IsAmazon(avalonSellerID) || avalonSellerID == 1 || avalonSellerID == 167 || avalonSellerID == 198 || avalonSellerID == 248 || avalonSellerID == 245991 || avalonSellerID == 679660)
                {
                    //ignored
                }
                else
                {
                    if (marketPlaceSellers.Count == 0)
                    {
                        MarketPlaceSeller newSeller = new MarketPlaceSeller();
                        newSeller.MarketPlaceAvalonSellerID = avalonSellerID;
                        newSeller.MarketPlaceSellerPhone = currentSellerPhone;
                        this.marketPlaceSellers.Add(newSeller);
                    }
                    else
                    {
                        foreach (MarketPlaceSeller seller in this.MarketPlaceSellers)
                        {
                            if (seller.MarketPlaceAvalonSellerID == avalonSellerID)
                            {
                                seller.MarketPlaceSellerPhone = currentSellerPhone;
                                found = true;
                            }
                        }
                        if (!found)
                        {
                            MarketPlaceSeller newSeller = new MarketPlaceSeller();
                            newSeller.MarketPlaceAvalonSellerID = avalonSellerID;
                            newSeller.MarketPlaceSellerPhone = currentSellerPhone;

                            this.marketPlaceSellers.Add(newSeller);
                        }
                    }
                }
            }

            foreach (string theValue in marketPlaceHolderSellerAboutUs)
            {
                string[] theNameValues = theValue.Split('^');

                found = false;

                currentSellerAboutUs = string.Empty;
                currentSellerAboutUs = theNameValues[1].ToString().Trim();
                int avalonSellerID = GetMarketPlaceSellerID(theNameValues[0]);

                if (WeldeMex.PSCommonLib.Lib.SellerHelper.IsAmazon(avalonSellerID) || avalonSellerID == 1 || avalonSellerID == 167 || avalonSellerID == 198 || avalonSellerID == 248 || avalonSellerID == 245991 || avalonSellerID == 679660)
                {
                    //ignored
                }
                else
                {
                    if (marketPlaceSellers.Count == 0)
                    {
                        MarketPlaceSeller newSeller = new MarketPlaceSeller();
                        newSeller.MarketPlaceAvalonSellerID = avalonSellerID;
                        newSeller.MarketPlaceSellerAboutUs = currentSellerAboutUs;
                        this.marketPlaceSellers.Add(newSeller);
                    }
                    else
                    {
                        foreach (MarketPlaceSeller seller in this.MarketPlaceSellers)
                        {
                            if (seller.MarketPlaceAvalonSellerID == avalonSellerID)
                            {
                                seller.MarketPlaceSellerAboutUs = currentSellerAboutUs;
                                found = true;
                            }
                        }
                        if (!found)
                        {
                            MarketPlaceSeller newSeller = new MarketPlaceSeller();
                            newSeller.MarketPlaceAvalonSellerID = avalonSellerID;
                            newSeller.MarketPlaceSellerAboutUs = currentSellerAboutUs;

                            this.marketPlaceSellers.Add(newSeller);
                        }
                    }
                }
            }

            foreach (string theValue in marketPlaceHolderContentStoreID)
            {
                string[] theNameValues = theValue.Split('^');

                found = false;

                currentContentStoreID = -1;

                currentContentStoreID = long.Parse(theNameValues[1]);

                int avalonSellerID = GetMarketPlaceSellerID(theNameValues[0]);

                // Unlike the other loops, there is no branch for the listed seller IDs, so a
                // content-store entry for any key, the page's own retailer included, creates or
                // updates a MarketPlaceSeller and adds to the seller count that later rules read.
                if (marketPlaceSellers.Count == 0)
                {
                    MarketPlaceSeller newSeller = new MarketPlaceSeller();
                    newSeller.MarketPlaceAvalonSellerID = avalonSellerID;
                    newSeller.ContentStoreID = currentContentStoreID;
                    this.marketPlaceSellers.Add(newSeller);
                }
                else
                {
                    foreach (MarketPlaceSeller seller in this.MarketPlaceSellers)
                    {
                        if (seller.MarketPlaceAvalonSellerID == avalonSellerID)
                        {
                            seller.ContentStoreID = currentContentStoreID;
                            found = true;
                        }
                    }
                    if (!found)
                    {
                        MarketPlaceSeller newSeller = new MarketPlaceSeller();
                        newSeller.MarketPlaceAvalonSellerID = avalonSellerID;
                        newSeller.ContentStoreID = currentContentStoreID;

                        this.marketPlaceSellers.Add(newSeller);
                    }
                }
            }
        }

        // A seller key is a numeric seller ID, or "uniqueId|name" for a marketplace seller the
        // parser did not look up. Such a seller is held under that key as its unique ID, with an
        // ID below -1 that only tells this page's sellers apart.
        private int GetMarketPlaceSellerID(string sellerKey)
        {
            int avalonSellerID;
            // Numeric keys are returned as they are, without checking whether such a seller
            // exists.
            if (Int32.TryParse(sellerKey, out avalonSellerID))
            {
                return avalonSellerID;
            }
            foreach (MarketPlaceSeller seller in this.marketPlaceSellers)
            {
                if (seller.MarketPlaceSellerUniqueID == sellerKey.Trim())
                {
                    return seller.MarketPlaceAvalonSellerID;
                }
            }
            MarketPlaceSeller newSeller = new MarketPlaceSeller();
            // With three sellers already in the list the new ID is -2 - 3 = -5; each addition
            // lowers the next ID, so placeholder IDs stay distinct within one page while sellers
            // are only added.
            newSeller.MarketPlaceAvalonSellerID = -2 - this.marketPlaceSellers.Count;
            newSeller.MarketPlaceSellerUniqueID = sellerKey;
            this.marketPlaceSellers.Add(newSeller);
            return newSeller.MarketPlaceAvalonSellerID;
        }

        private int LookupCategoryID(string[] parsedCategoryList, int sellerID, ref string errorDescription)
        {
            // Each non-empty category text is sent to the lookup procedure; a later result that
            // differs from an earlier positive one records both IDs in errorDescription and
            // replaces it, so the last match wins.
            int returnInt = 0;
            int returnedInt;
            string theBestValue = string.Empty;
            errorDescription = string.Empty;
            WeldeMex.WelleRix.Lib.DbHelper dbHelper = new WeldeMex.WelleRix.Lib.DbHelper();

            if (parsedCategoryList == null)
            {
                // Only a null list gives -1; an empty list or no matches give 0.
                return -1;
            }

            try
            {
                foreach (string valuetoCheck in parsedCategoryList)
                {
                    theBestValue = valuetoCheck.Trim();
                    if (!String.IsNullOrEmpty(valuetoCheck))
                    {
                        if (theBestValue.Length > 500)
                        {
                            // Texts over 500 characters are cut to their first 500 before the
                            // query.
                            theBestValue = theBestValue.Substring(0, 500);
                        }

                        // Single quotes are doubled so the category text stays one quoted argument
                        // inside the command string.
                        string theCommand = String.Format("CM.dbo.spCategoryAutoAssignLookupCategory @rawCategory='{0}', @sellerID={1}", theBestValue.Replace("'", "''"), sellerID);
                        DataView theResultsDV = dbHelper.ExecuteCommand(theCommand, 60).DefaultView;
                        if (theResultsDV.Count > 0)
                        {
                            returnedInt = Convert.ToInt32(theResultsDV[0]["categoryID"].ToString());
                            // A first result of 0 or below is replaced by the next one without any
                            // mismatch note.
                            if (returnInt <= 0 )
                            {
                                returnInt = returnedInt;
                            }
                            else if (returnInt > 0 && returnInt != returnedInt)
                            {
                                errorDescription = string.Format("Multiple categoryID's found that do not match: {0} {1}",returnInt,returnedInt);
                                returnInt = returnedInt;
                            }
                        }
               }
            }

            }
            catch(Exception err)
            {
                // The message and stack trace go back through errorDescription, and the ID reached
                // so far is still returned.
                errorDescription = string.Format("Error occured: {0} {1}", err.Message, err.StackTrace);
            }
            return returnInt;
        }

        private static DataView GetGameFormatAliases()
        {
            // Expiry is checked outside the lock and only clears the shared reference; the load
            // itself happens under the lock below.
            if (DateTime.Now.Subtract(gameFormatAliasLoadDateTime).TotalMinutes > gameFormatAliasDTMaxAgeMinutes)
            {
                gameFormatAliasDV = null;
            }

            if (gameFormatAliasDV == null)
            {
                lock (gameFormatAliasLoadLock)
                {
                    // Checked again inside the lock so that threads that were waiting reuse the
                    // view the first thread loaded.
                    if (gameFormatAliasDV == null)
                    {
                        DbHelper dbHelper = new DbHelper();
                        gameFormatAliasDV = dbHelper.ExecuteCommand("WeldeMex_dev.dbo.spGameFormatAliasListActiveAndPrimary", 90).DefaultView;
                        // Longest aliases come first, so anything walking the view meets longer
                        // aliases before shorter ones they contain.
                        gameFormatAliasDV.Sort = "length DESC";
                        gameFormatAliasLoadDateTime = DateTime.Now;
                    }
                }
            }
            return gameFormatAliasDV;
        }

        private StateTypes LookupState(string rawData)
        {
            
            StateTypes returnState = StateTypes.NotSet;
            // Empty text returns NotSet without running the regex.
            if (rawData == string.Empty)
            {
                return returnState;
            }

            try
            {
                StateTypes theState;

                //remove the comma since it is possible the data might be NS,CAN and it will errror out on the parse

                if (Enum.TryParse<StateTypes>(Regex.Match(rawData, @"(?<result>[a-z]{2,2}),", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim(), out theState))
                {
                    // The two letters directly before the first comma are taken, so "NS,CAN" gives
                    // "NS". Enum.TryParse here is case-sensitive, so it succeeds only when
                    // StateTypes has a member with exactly that spelling, and text without a comma
                    // gives an empty match and NotSet.
                    returnState = theState;
                }
                else
                {
                    returnState = StateTypes.NotSet;
                }

            }
            catch
            {
                returnState = StateTypes.NotSet;
            }

            return returnState;
        }
        /// <summary>
        /// Parsed from the myKey appSetting in the constructor, which throws when the setting is
        /// absent or not a GUID.
        /// </summary>
        private System.Guid myKey;
    #endregion

    }
}
