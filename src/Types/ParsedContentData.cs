/*
 * Collects the values extracted from one page of product content. Most product attributes are
 * string arrays, one array per attribute. Lists hold offers, basket prices, contract details,
 * not-found and discontinued markers and a few product attributes. The object also carries the raw
 * HTML and page metadata strings. The constructor leaves every array and most lists null but
 * creates five lists empty, so readers must null-check the first kind and can add straight to the
 * second. SetValue is the one method that writes by field type, and it handles only three field
 * types.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace WeldeMex.WelleRix.Types
{

    /// <summary>
    /// Marked Serializable, but unlike the parse definition types it carries no XmlRoot namespace.
    /// </summary>
    [Serializable]
    public class ParsedContentData
    {
        /// <summary>
        /// Each array holds the values found for one attribute. None is allocated here, so a null
        /// array means that attribute was never set.
        /// </summary>
        private string[] shortDescriptions;

        private string[] shortDescriptions2;

        private string[] shortDescriptions3;

        private string[] shortDescriptions4;

        private string[] shortDescriptions5;

        private string[] longDescriptions;

        private string[] prices;

        private string[] listPrices;

        private string[] priceWOVat;

        private string[] stockDescriptions;

        private string[] quantityInStocks;

        private string[] genres;

        private string[] rebates1;

        private string[] rebates2;

        private string[] discounts1;

        private string[] discounts2;

        private string[] shippingCosts;

        private string[] salesRanks;

        private string[] retailerProductIDs;

        private string[] retailerPartNumbers;

        private string[] upcs;

        private string[] manufacturerPartNumbers;

        private string[] manufacturers;

        private string[] gameDeveloperNames;

        private string[] gameDeveloperIDs;

        private string[] gameFormatNames;

        private string[] gameFormatIDs;

        private string[] releaseDates;

        private string[] productImageURLs;

        private string[] categoryHTMLs;

        private string[] seoKeywords;

        private string[] seoTitles;

        private string[] seoDescriptions;

        private string[] _UNSPSCs;

        private string[] gameESRBRatings;

        private string[] priceMinusRebates;

        private string[] manufacturerProductLinks;

        private string[] productReviewAverageValues;

        private string[] productReviewCounts;

        private string[] productReviewTotalPossibles;

        private string[] models;

        private string[] attributes;

        private string[] miscData;

        private string[] productTitles;

        private string[] brandLogoURLs;

        private string[] videoURLs;

        private string[] skus;
        // Offers
        private List<Offer> offers;
        // BasketPrice
        private List<string> basketPrice;
        // Contract Info
        private List<string> newWithContractExtension;
        // Contract Info
        private List<string> newWithNewContract;
        // Product not Found
        private List<string> productNotFound;
        // Product Discontinued
        private List<string> productDiscontinued;
        // Original HTML from Source 
        private string html;

        // Attributes in professional pricer
        private List<string> color;
        private List<string> flavor;
        private List<string> size;

        /// <summary>
        /// These two lists, together with color, flavor and size, are the only collections the
        /// constructor creates.
        /// </summary>
        private List<string> aPlusContent;
        private List<string> productRank;

        // Constructor
        public ParsedContentData()
        {
            // These explicit nulls only repeat the default value. shortDescriptions2 to
            // shortDescriptions5, html and the metadata auto-properties are not listed, but they
            // start null just the same.
            shortDescriptions = null;
            longDescriptions = null;
            prices = null;
            listPrices = null;
            stockDescriptions = null;
            quantityInStocks = null;
            genres = null;
            rebates1 = null;
            rebates2 = null;
            discounts1 = null;
            discounts2 = null;
            shippingCosts = null;
            salesRanks = null;
            retailerProductIDs = null;
            retailerPartNumbers = null;
            upcs = null;
            manufacturerPartNumbers = null;
            manufacturers = null;
            gameDeveloperNames = null;
            gameDeveloperIDs = null;
            gameFormatNames = null;
            gameFormatIDs = null;
            releaseDates = null;
            productImageURLs = null;
            categoryHTMLs = null;
            seoKeywords = null;
            seoTitles = null;
            seoDescriptions = null;
            _UNSPSCs = null;
            gameESRBRatings = null;
            priceMinusRebates = null;
            manufacturerProductLinks = null;
            productReviewAverageValues = null;
            productReviewCounts = null;
            productReviewTotalPossibles = null;
            models = null;
            attributes = null;
            miscData = null;
            offers = null;
            basketPrice = null;
            newWithContractExtension = null;
            newWithNewContract = null;
            productNotFound = null;
            productDiscontinued = null;
            priceWOVat = null;
            productTitles = null;
            brandLogoURLs = null;
            videoURLs = null;
            skus = null;

            // Created empty so that callers can Add to them without a null check. The setters
            // still accept null.
            color = new List<string>();
            flavor = new List<string>();
            size = new List<string>();

            aPlusContent = new List<string>();
            productRank = new List<string>();
        }

        /// <summary>
        /// Each setter stores the caller's array reference itself; nothing here copies it.
        /// </summary>
        public string[] ShortDescriptions
        {
            get { return shortDescriptions; }
            set { shortDescriptions = value; }
        }

        /**************** Was added to support multiple short descriptions *****/
        public string[] ShortDescriptions2
        {
            get { return shortDescriptions2; }
            set { shortDescriptions2 = value; }
        }

        public string[] ShortDescriptions3
        {
            get { return shortDescriptions3; }
            set { shortDescriptions3 = value; }
        }

        public string[] ShortDescriptions4
        {
            get { return shortDescriptions4; }
            set { shortDescriptions4 = value; }
        }

        public string[] ShortDescriptions5
        {
            get { return shortDescriptions5; }
            set { shortDescriptions5 = value; }
        }

        public string[] LongDescriptions
        {
            get { return longDescriptions; }
            set { longDescriptions = value; }
        }

        public string[] Prices
        {
            get { return prices; }
            set { prices = value; }
        }

        public string[] ListPrices
        {
            get { return listPrices; }
            set { listPrices = value; }
        }

        public string[] PriceWOVat
        {
            get { return priceWOVat; }
            set { priceWOVat = value; }
        }

        public string[] StockDescriptions
        {
            get { return stockDescriptions; }
            set { stockDescriptions = value; }
        }

        public string[] QuantityInStocks
        {
            get { return quantityInStocks; }
            set { quantityInStocks = value; }
        }

        public string[] Genres
        {
            get { return genres; }
            set { genres = value; }
        }

        public string[] Rebates1
        {
            get { return rebates1; }
            set { rebates1 = value; }
        }

        public string[] Rebates2
        {
            get { return rebates2; }
            set { rebates2 = value; }
        }

        public string[] Discounts1
        {
            get { return discounts1; }
            set { discounts1 = value; }
        }

        public string[] Discounts2
        {
            get { return discounts2; }
            set { discounts2 = value; }
        }

        public string[] ShippingCosts
        {
            get { return shippingCosts; }
            set { shippingCosts = value; }
        }

        public string[] SalesRanks
        {
            get { return salesRanks; }
            set { salesRanks = value; }
        }

        public string[] RetailerProductIDs
        {
            get { return retailerProductIDs; }
            set { retailerProductIDs = value; }
        }

        public string[] RetailerPartNumbers
        {
            get { return retailerPartNumbers; }
            set { retailerPartNumbers = value; }
        }

        public string[] Upcs
        {
            get { return upcs; }
            set { upcs = value; }
        }

        public string[] ManufacturerPartNumbers
        {
            get { return manufacturerPartNumbers; }
            set { manufacturerPartNumbers = value; }
        }

        public string[] Manufacturers
        {
            get { return manufacturers; }
            set { manufacturers = value; }
        }

        public string[] GameDeveloperNames
        {
            get { return gameDeveloperNames; }
            set { gameDeveloperNames = value; }
        }

        public string[] GameDeveloperIDs
        {
            get { return gameDeveloperIDs; }
            set { gameDeveloperIDs = value; }
        }

        public string[] GameFormatNames
        {
            get { return gameFormatNames; }
            set { gameFormatNames = value; }
        }

        public string[] GameFormatIDs
        {
            get { return gameFormatIDs; }
            set { gameFormatIDs = value; }
        }

        public string[] ReleaseDates
        {
            get { return releaseDates; }
            set { releaseDates = value; }
        }

        public string[] ProductImageURLs
        {
            get { return productImageURLs; }
            set { productImageURLs = value; }
        }

        public string[] CategoryHTMLs
        {
            get { return categoryHTMLs; }
            set { categoryHTMLs = value; }
        }

        public string[] SeoKeywords
        {
            get { return seoKeywords; }
            set { seoKeywords = value; }
        }

        /******** Was Added for the SEO Title Scraping logic ********/
        public string[] SeoTitles
        {
            get { return seoTitles; }
            set { seoTitles = value; }
        }
        /******** Was Added for the SEO description parsing logic ********/
        public string[] SeoDescriptions
        {
            get { return seoDescriptions; }
            set { seoDescriptions = value; }
        }

        // Was Added for the ESRB Rating.
        public string[] GameESRBRatings
        {
            get { return gameESRBRatings; }
            set { gameESRBRatings = value; }
        }

        public string[] UNSPSCs
        {
            get { return _UNSPSCs; }
            set { _UNSPSCs = value; }
        }
        public string[] PriceMinusRebates
        {
            get { return priceMinusRebates; }
            set { priceMinusRebates = value; }
        }
        public string[] ManufacturerProductLinks
        {
            get { return manufacturerProductLinks; }
            set { manufacturerProductLinks = value; }
        }

        public string[] ProductReviewAverageValues
        {
            get { return productReviewAverageValues; }
            set { productReviewAverageValues = value; }
        }

        public string[] ProductReviewCounts
        {
            get { return productReviewCounts; }
            set { productReviewCounts = value; }
        }

        public string[] ProductReviewTotalPossibles
        {
            get { return productReviewTotalPossibles; }
            set { productReviewTotalPossibles = value; }
        }

        public string[] Models
        {
            get { return models; }
            set { models = value; }
        }

        public string[] Attributes
        {
            get { return attributes; }
            set { attributes = value; }
        }
        public string[] MiscData
        {
            get { return miscData; }
            set { miscData = value; }
        }

        /// <summary>
        /// Offers and the other lists that follow start null, unlike Color, Flavor, Size,
        /// APlusContent and ProductRank.
        /// </summary>
        public List<Offer> Offers
        {
            get { return offers; }
            set { offers = value; }
        }
        public List<string> BasketPrice
        {
            get { return basketPrice; }
            set { basketPrice = value; }
        }
        public List<string> NewWithContractExtension
        {
            get { return newWithContractExtension; }
            set { newWithContractExtension = value; }
        }
        public List<string> NewWithNewContract
        {
            get { return newWithNewContract; }
            set { newWithNewContract = value; }
        }

        /// <summary>
        /// The only list SetValue appends to, for both PRODUCTNOTFOUND and NOMATCH.
        /// </summary>
        public List<string> ProductNotFound
        {
            get { return productNotFound; }
            set { productNotFound = value; }
        }
        public List<string> ProductDiscontinued
        {
            get { return productDiscontinued; }
            set { productDiscontinued = value; }
        }

        /// <summary>
        /// Raw source HTML. Nothing in this class fills it.
        /// </summary>
        public string HTML
        {
            get { return html; }
            set { html = value; }
        }

        public string[] ProductTitles
        {
            get { return productTitles; }
            set { productTitles = value; }
        }

        public string[] BrandLogoURLs
        {
            get { return brandLogoURLs; }
            set { brandLogoURLs = value; }
        }

        public string[] VideoURLs
        {
            get { return videoURLs; }
            set { videoURLs = value; }
        }

        public string[] SKUs
        {
            get { return skus; }
            set { skus = value; }
        }

        /// <summary>
        /// These list properties return the list itself, so a caller's Add changes this object
        /// directly.
        /// </summary>
        public List<string> Color
        {
            get { return color; }
            set { color = value; }
        }

        public List<string> Flavor
        {
            get { return flavor; }
            set { flavor = value; }
        }

        public List<string> APlusContent
        {
            get { return aPlusContent; }
            set { aPlusContent = value; }
        }
        public List<string> ProductRank
        {
            get { return productRank; }
            set { productRank = value; }
        }

        public List<string> Size
        {
            get { return size; }
            set { size = value; }
        }

        /// <summary>
        /// Auto-properties for page metadata. They start null, and SetValue never writes them.
        /// </summary>
        public string HtmlTitle { get; set; }

        public string MetaDescription { get; set; }

        public string MetaKeywords { get; set; }

        public string OpenGraphTitle { get; set; }

        public string OpenGraphImage { get; set; }

        public string OpenGraphType { get; set; }

        public string OpenGraphDescription { get; set; }

        public string CanonicalUrl { get; set; }

        /// <summary>
        /// Stores one value by field type. Product id and part number are treated as single-value
        /// fields. A null array becomes a one-element array; otherwise the last element is
        /// overwritten, so {"A","B"} with value "C" becomes {"A","C"} and the length never grows.
        /// Not-found and no-match values are appended instead, so two calls leave two entries. Any
        /// other field type matches no case, and the value is dropped.
        /// </summary>
        public void SetValue(ParseDefinitionFieldTypes fieldType, string value)
        {
            switch (fieldType)
            {
                case ParseDefinitionFieldTypes.VENDORPRODUCTID:
                    // Only null is checked. An allocated array is assumed to have a slot to
                    // overwrite.
                    if (this.retailerProductIDs == null)
                    {
                        retailerProductIDs = new string[] { value };
                    }
                    else
                    {
                        // Overwrites rather than appends. A non-null array must hold at least one
                        // element, because for an empty array Length - 1 is -1 and the index
                        // throws.
                        retailerProductIDs[retailerProductIDs.Length - 1] = value;
                    }
                    break;

                case ParseDefinitionFieldTypes.VENDORPARTNUMBER:
                    // Follows the same rule as product ids: a one-element array on first use, then
                    // the last slot is overwritten.
                    if (this.retailerPartNumbers == null)
                    {
                        retailerPartNumbers = new string[] { value };
                    }
                    else
                    {
                        retailerPartNumbers[retailerPartNumbers.Length - 1] = value;
                    }
                    break;

                case ParseDefinitionFieldTypes.PRODUCTNOTFOUND:
                // Both field types share one list, so their entries cannot be told apart
                // afterwards.
                case ParseDefinitionFieldTypes.NOMATCH:
                    if (this.productNotFound == null)
                    {
                        productNotFound = new List<string> { value };
                    }
                    else
                    {
                        productNotFound.Add(value);
                    }
                    break;
            }
        }
    }
}
