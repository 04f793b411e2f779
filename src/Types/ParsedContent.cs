/*
 * Collects values pulled out for one product and files each under a field-type code, keeping every
 * value in a private list and also refreshing a matching member of a ParsedContentData object
 * after each add. The AddParsedContent overloads are the main write path: the seller-aware ones
 * prefix the value as "seller^value" and forward to the enum or custom-name overloads, and the
 * enum overload's switch picks the target list. Field types with no list of their own, and custom
 * names, end up in a shared misc list as "NAME:value" entries. Callers build an instance, add
 * values in any order, then read them back through the getters or through _ParsedContentData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.XPath;
using System.Security.Principal;
using Microsoft.Win32;


namespace WeldeMex.WelleRix.Types
{
    /// <summary>
    /// Holds two views of the same values: the private lists below, and parsedContentData, which
    /// the AddParsedContent overloads and AddParsedOfferContent refresh on every add. Writes
    /// through the property setters, the ManufacturerPartNumber setter or the live
    /// List&lt;string&gt; getters change only this object's side.
    /// </summary>
    public class ParsedContent
    {
        /// <summary>
        /// The ArrayList fields only ever receive strings from the add paths in this class. Their
        /// getters convert with ToArray(typeof(string)), which would throw InvalidCastException if
        /// anything else were put in.
        /// </summary>
        private ArrayList shortDescription;
        private ArrayList shortDescription2;
        private ArrayList shortDescription3;
        private ArrayList shortDescription4;
        private ArrayList shortDescription5;
        private ArrayList longDescription;
        private ArrayList price;
        private ArrayList listPrice;
        private ArrayList stockDescription;
        private ArrayList quantityInStock;
        private ArrayList genre;
        /// <summary>
        /// Takes values of both REBATE and MAILINREBATE, interleaved in call order, so the two
        /// cannot be told apart once stored.
        /// </summary>
        private ArrayList rebate1;
        private ArrayList rebate2;
        /// <summary>
        /// Takes values of both INSTANTREBATE and INSTANTDISCOUNT in call order.
        /// </summary>
        private ArrayList discount1;
        private ArrayList discount2;
        private ArrayList shippingCost;
        private ArrayList salesRank;
        private ArrayList retailerProductID;
        private ArrayList retailerPartNumber;
        private ArrayList upc;
        private ArrayList manufacturerPartNumber;
        private ArrayList manufacturer;
        private ArrayList productImageURL;
        /// <summary>
        /// Takes values of both CATEGORY and CATEGORY_HTML.
        /// </summary>
        private ArrayList categoryHTML;
        /// <summary>
        /// Catch-all list of "NAME:value" strings. It holds custom-named fields, every field type
        /// without a list of its own, and a second copy of a few typed fields such as SKU and
        /// PRODUCTTITLE.
        /// </summary>
        private ArrayList misc;
        private ArrayList _UNSPSC;
        private ArrayList gameDeveloperName;
        private ArrayList gameDeveloperID;
        private ArrayList gameFormatName;
        private ArrayList gameFormatID;
        private ArrayList priceMinusRebate;
        private ArrayList gamesESRBRating;
        private ArrayList manufacturerProductLink;
        private ArrayList seoDescription;
        private ArrayList seoTitle;
        private ArrayList seoKeywords;
        private ArrayList productReviewAverageValue;
        private ArrayList productReviewCount;
        private ArrayList productReviewTotalPossible;
        private ArrayList model;
        /// <summary>
        /// Entries are stored as "value[attributeTypeID]", with -1 as the ID when the caller used
        /// an overload that takes no ID.
        /// </summary>
        private ArrayList attribute;
        /// <summary>
        /// The MAINTENANCE field type is routed to misc, not here. Within this class, this list
        /// changes only when a caller adds to it through the Maintenance getter.
        /// </summary>
        private List<string> maintenance;
        private List<Offer> offers;
        /// <summary>
        /// Unlike the ArrayList fields, these List&lt;string&gt; fields are returned live by their
        /// getters, so callers see later adds and can modify them directly.
        /// </summary>
        private List<string> basketPrice;
        private List<string> newWithContractExtension;
        private List<string> newWithNewContract;
        /// <summary>
        /// Only gets values that Boolean.Parse accepts; any other text sent as PRODUCTNOTFOUND is
        /// dropped.
        /// </summary>
        private List<string> productNotFound;
        private List<string> productDiscontinued;
        private ArrayList priceWOVat;
        private ArrayList productTitle;
        private ArrayList brandLogoURL;
        private ArrayList videoURL;
        private ArrayList sku;
        /// <summary>
        /// These four lists are mirrored by appending each value to the matching list on
        /// parsedContentData, not by reassigning a snapshot.
        /// </summary>
        private List<string> color;
        private List<string> flavor;
        private List<string> aPlusContent;
        private List<string> productRank;

        /// <summary>
        /// Assigned only in the constructor and never replaced. A reference taken once from
        /// _ParsedContentData therefore keeps seeing the members updated by later adds.
        /// </summary>
        private ParsedContentData parsedContentData;

        /// <summary>
        /// Set only through the HTML property and never copied into parsedContentData.
        /// </summary>
        private string html;

        /// <summary>
        /// Every collection field is allocated here because the add paths call Add on them without
        /// null checks. parsedContentData must exist before the first add, for the same reason.
        /// </summary>
        public ParsedContent()
        {
            this.shortDescription = new ArrayList();
            this.shortDescription2 = new ArrayList();
            this.shortDescription3 = new ArrayList();
            this.shortDescription4 = new ArrayList();
            this.shortDescription5 = new ArrayList();
            this.longDescription = new ArrayList();
            this.price = new ArrayList();
            this.listPrice = new ArrayList();
            this.priceWOVat = new ArrayList();
            this.stockDescription = new ArrayList();
            this.quantityInStock = new ArrayList();
            this.genre = new ArrayList();
            this.rebate1 = new ArrayList();
            this.rebate2 = new ArrayList();
            this.discount1 = new ArrayList();
            this.discount2 = new ArrayList();
            this.shippingCost = new ArrayList();
            this.salesRank = new ArrayList();
            this.retailerProductID = new ArrayList();
            this.retailerPartNumber = new ArrayList();
            this.upc = new ArrayList();
            this.manufacturerPartNumber = new ArrayList();
            this.manufacturer = new ArrayList();
            this.productImageURL = new ArrayList();
            this.categoryHTML = new ArrayList();
            this.misc = new ArrayList();
            this._UNSPSC = new ArrayList();
            this.gameDeveloperName = new ArrayList();
            this.gameDeveloperID = new ArrayList();
            this.gameFormatName = new ArrayList();
            this.gameFormatID = new ArrayList();
            this.priceMinusRebate = new ArrayList();
            this.gamesESRBRating = new ArrayList();
            this.manufacturerProductLink = new ArrayList();
            this.seoDescription = new ArrayList();
            this.seoTitle = new ArrayList();
            this.seoKeywords = new ArrayList();
            this.productReviewAverageValue = new ArrayList();
            this.productReviewCount = new ArrayList();
            this.productReviewTotalPossible = new ArrayList();
            this.model = new ArrayList();
            this.attribute = new ArrayList();
            this.offers = new List<Offer>();
            this.basketPrice = new List<string>();
            this.newWithContractExtension = new List<string>();
            this.newWithNewContract = new List<string>();
            this.productNotFound = new List<string>();
            this.productDiscontinued = new List<string>();
            this.productTitle = new ArrayList();
            this.brandLogoURL = new ArrayList();
            this.videoURL = new ArrayList();
            this.sku = new ArrayList();
            this.aPlusContent = new List<string>();
            this.maintenance = new List<string>();
            this.flavor = new List<string>();
            this.color = new List<string>();
            this.productRank = new List<string>();
            parsedContentData = new ParsedContentData();
        }

        /// <summary>
        /// Exposes the single data object that each add refreshes. Values set only through the
        /// setters or the live list getters of this class are not reflected in it.
        /// </summary>
        public ParsedContentData  _ParsedContentData
    {
          get { return parsedContentData; }
    }


        /// <summary>
        /// Each read builds a new array from the list, so editing the returned array changes
        /// nothing here. With no values added, the result is a zero-length array, not null.
        /// </summary>
        public string[] Price
        {
            get
            {
                return (string[])this.price.ToArray(typeof(string));
            }
        }

        /// <summary>
        /// Values sent as SHORTDESCRIPTION, in call order; ShortDescription2 to ShortDescription5
        /// below follow the same pattern with their own field types.
        /// </summary>
        public string[] ShortDescription
        {
            get
            {
                return (string[])this.shortDescription.ToArray(typeof(string));
            }
        }

        public string[] ShortDescription2
        {
            get
            {
                return (string[])this.shortDescription2.ToArray(typeof(string));
            }
        }

        public string[] ShortDescription3
        {
            get
            {
                return (string[])this.shortDescription3.ToArray(typeof(string));
            }
        }

        public string[] ShortDescription4
        {
            get
            {
                return (string[])this.shortDescription4.ToArray(typeof(string));
            }
        }

        public string[] ShortDescription5
        {
            get
            {
                return (string[])this.shortDescription5.ToArray(typeof(string));
            }
        }

        public string[] LongDescription
        {
            get
            {
                return (string[])this.longDescription.ToArray(typeof(string));
            }
        }

        /// <summary>
        /// Values sent as STOCK.
        /// </summary>
        public string[] StockDescription
        {
            get
            {
                return (string[])this.stockDescription.ToArray(typeof(string));
            }
        }

        public string[] ShippingCost
        {
            get
            {
                return (string[])this.shippingCost.ToArray(typeof(string));
            }
        }

        /// <summary>
        /// Values sent as VENDORPRODUCTID.
        /// </summary>
        public string[] RetailerProductID
        {
            get
            {
                return (string[])this.retailerProductID.ToArray(typeof(string));
            }
        }

        /// <summary>
        /// Values sent as VENDORPARTNUMBER.
        /// </summary>
        public string[] RetailerPartNumber
        {
            get
            {
                return (string[])this.retailerPartNumber.ToArray(typeof(string));
            }
        }

        public string[] SalesRank
        {
            get
            {
                return (string[])this.salesRank.ToArray(typeof(string));
            }
        }

        /// <summary>
        /// Values sent as UPC, kept as text, so leading zeros and formatting survive.
        /// </summary>
        public string[] UPC
        {
            get
            {
                return (string[])this.upc.ToArray(typeof(string));
            }
        }

        public string[] QuantityInStock
        {
            get
            {
                return (string[])this.quantityInStock.ToArray(typeof(string));
            }
        }

        /// <summary>
        /// Values sent as MFGPARTNUMBER, unless replaced through the setter below.
        /// </summary>
        public string[] ManufacturerPartNumber
        {
            get
            {
                return (string[])this.manufacturerPartNumber.ToArray(typeof(string));
            }
            // Replaces the whole list with a copy of the given array, so later MFGPARTNUMBER adds
            // append to that copy. parsedContentData.ManufacturerPartNumbers is not touched here
            // and changes only on the next MFGPARTNUMBER add. A null value makes the ArrayList
            // constructor throw ArgumentNullException.
            set
            {
                this.manufacturerPartNumber = new ArrayList(value);
            }
        }

        /// <summary>
        /// Values sent as MFGNAME.
        /// </summary>
        public string[] Manufacturer
        {
            get
            {
                return (string[])this.manufacturer.ToArray(typeof(string));
            }
        }


        public string[] ListPrice
        {
            get
            {
                return (string[])this.listPrice.ToArray(typeof(string));
            }
        }

        public string[] PriceWOVat
        {
            get
            {
                return (string[])this.priceWOVat.ToArray(typeof(string));
            }
        }

        /// <summary>
        /// Combined REBATE and MAILINREBATE values.
        /// </summary>
        public string[] Rebate1
        {
            get
            {
                return (string[])this.rebate1.ToArray(typeof(string));
            }
        }

        public string[] Rebate2
        {
            get
            {
                return (string[])this.rebate2.ToArray(typeof(string));
            }
        }

        /// <summary>
        /// Combined INSTANTREBATE and INSTANTDISCOUNT values.
        /// </summary>
        public string[] Discount1
        {
            get
            {
                return (string[])this.discount1.ToArray(typeof(string));
            }
        }

        public string[] Discount2
        {
            get
            {
                return (string[])this.discount2.ToArray(typeof(string));
            }
        }

        /// <summary>
        /// Values sent as PRODUCTIMAGEPATH.
        /// </summary>
        public string[] ProductImageURL
        {
            get
            {
                return (string[])this.productImageURL.ToArray(typeof(string));
            }
        }

        /// <summary>
        /// Combined CATEGORY and CATEGORY_HTML values.
        /// </summary>
        public string[] CategoryHTML
        {
            get
            {
                return (string[])this.categoryHTML.ToArray(typeof(string));
            }
        }

        /// <summary>
        /// Every "NAME:value" entry in the order added, including the copies made for SKU,
        /// PRODUCTTITLE and the other dual-stored fields.
        /// </summary>
        public string[] Misc
        {
            get
            {
                return (string[])this.misc.ToArray(typeof(string));
            }
        }

        /// <summary>
        /// Values sent as UNSPSC, read from the field named _UNSPSC.
        /// </summary>
        public string[] UNSPSC
        {
            get
            {
                return (string[])this._UNSPSC.ToArray(typeof(string));
            }
        }

        public string[] GameDeveloperName
        {
            get
            {
                return (string[])this.gameDeveloperName.ToArray(typeof(string));
            }
        }

        public string[] GameDeveloperID
        {
            get
            {
                return (string[])this.gameDeveloperID.ToArray(typeof(string));
            }
        }

        public string[] GameFormatName
        {
            get
            {
                return (string[])this.gameFormatName.ToArray(typeof(string));
            }
        }

        public string[] GameFormatID
        {
            get
            {
                return (string[])this.gameFormatID.ToArray(typeof(string));
            }
        }

        /// <summary>
        /// Stored exactly as extracted; nothing in this class subtracts a rebate from a price.
        /// </summary>
        public string[] PriceMinusRebate
        {
            get
            {
                return (string[])this.priceMinusRebate.ToArray(typeof(string));
            }
        }

        public string[] GamesESRBRating
        {
            get
            {
                return (string[])this.gamesESRBRating.ToArray(typeof(string));
            }
        }

        public string[] ManufacturerProductLink
        {
            get
            {
                return (string[])this.manufacturerProductLink.ToArray(typeof(string));
            }
        }

        public string[] SeoDescription
        {
            get
            {
                return (string[])this.seoDescription.ToArray(typeof(string));
            }
        }

        public string[] SeoTitle
        {
            get
            {
                return (string[])this.seoTitle.ToArray(typeof(string));
            }
        }

        public string[] SeoKeywords
        {
            get
            {
                return (string[])this.seoKeywords.ToArray(typeof(string));
            }
        }

        public string[] ProductReviewAverageValue
        {
            get
            {
                return (string[])this.productReviewAverageValue.ToArray(typeof(string));
            }
        }

        public string[] ProductReviewCount
        {
            get
            {
                return (string[])this.productReviewCount.ToArray(typeof(string));
            }
        }

        public string[] ProductReviewTotalPossible
        {
            get
            {
                return (string[])this.productReviewTotalPossible.ToArray(typeof(string));
            }
        }

        public string[] Model
        {
            get
            {
                return (string[])this.model.ToArray(typeof(string));
            }
        }

        /// <summary>
        /// Each element has the form "value[id]". For example, "Red" added with attribute type 7
        /// reads back as "Red[7]".
        /// </summary>
        public string[] Attribute
        {
            get
            {
                return (string[])this.attribute.ToArray(typeof(string));
            }
        }

        /// <summary>
        /// Returns the live offer list that AddParsedOfferContent appends to.
        /// </summary>
        public List<Offer> Offers
        {
            get
            {
                return this.offers;
            }
        }

        /// <summary>
        /// Live list; values are untrimmed here but trimmed in their misc copy.
        /// </summary>
        public List<string> BasketPrice
        {
            get
            {
                return this.basketPrice;
            }
        }

        public List<string> NewWithContractExtension
        {
            get
            {
                return this.newWithContractExtension;
            }
        }

        public List<string> NewWithNewContract
        {
            get
            {
                return this.newWithNewContract;
            }
        }

        /// <summary>
        /// Live list of the raw accepted strings, for example " true " with its spaces kept.
        /// </summary>
        public List<string> ProductNotFound
        {
            get
            {
                return this.productNotFound;
            }
        }

        public List<string> ProductDiscontinued
        {
            get
            {
                return this.productDiscontinued;
            }
        }

        /// <summary>
        /// Plain storage for a caller-supplied string; no add path reads or writes it.
        /// </summary>
        public string HTML
        {
            get
            {
                return this.html;
            }
            set
            {
                this.html = value;
            }
        }

        /// <summary>
        /// Values sent as PRODUCTTITLE. Each one is also recorded in misc as "PRODUCTTITLE:value".
        /// </summary>
        public string[] ProductTitle
        {
            get
            {
                return (string[])this.productTitle.ToArray(typeof(string));
            }
        }

        public string[] BrandLogoURL
        {
            get
            {
                return (string[])this.brandLogoURL.ToArray(typeof(string));
            }
        }

        public string[] VideoURL
        {
            get
            {
                return (string[])this.videoURL.ToArray(typeof(string));
            }
        }

        /// <summary>
        /// Values sent as SKU, also recorded in misc.
        /// </summary>
        public string[] SKU
        {
            get
            {
                return (string[])this.sku.ToArray(typeof(string));
            }
        }

        /// <summary>
        /// Color of the product [multiple variants possible]
        /// </summary>
        public List<string> Color
        {
            // Live list; duplicates are kept, since nothing checks for values already present.
            get
            {
                return this.color;
            }
        }


        /// <summary>
        /// Flavor of the product [multiple variants possible]
        /// </summary>
        public List<string> Flavor
        {
            get
            {
                return this.flavor;
            }
        }

        /// <summary>
        /// Amazon A+ Content of the product [multiple variants possible]
        /// </summary>
        public List<string> APlusContent
        {
            get
            {
                return this.aPlusContent;
            }
        }

        /// <summary>
        /// Amazon Product Rank of the product [multiple variants possible]
        /// </summary>
        public List<string> ProductRank
        {
            get
            {
                return this.productRank;
            }
        }

        /// <summary>
        /// Live list that no field type fills; see the maintenance field.
        /// </summary>
        public List<string> Maintenance
    {
        get
      {
        return this.maintenance;
      }
    }

    /// <summary>
    /// The eight string properties from here on hold one value each. A later add of the same field
    /// type overwrites the earlier one. Setting them directly does not update parsedContentData.
    /// </summary>
    private String _htmlTitle;
    /// <summary>
    /// Filled by HTMLTITLE adds, which also copy the value into parsedContentData.HtmlTitle.
    /// </summary>
    public string HtmlTitle
        {
            get
            {
                return this._htmlTitle;
            }
            set
            {
                this._htmlTitle = value;
            }
        }

    /// <summary>
    /// Filled by METADESCRIPTION adds.
    /// </summary>
    private String _metaDescription;
    public string MetaDescription
        {
            get
            {
                return this._metaDescription;
            }
            set
            {
                this._metaDescription = value;
            }
        }

    /// <summary>
    /// Filled by METAKEYWORDS adds.
    /// </summary>
    private String _metaKeywords;
    public string MetaKeywords
        {
            get
            {
                return this._metaKeywords;
            }
            set
            {
                this._metaKeywords = value;
            }
        }

    private String _openGraphTitle;
    public string OpenGraphTitle
        {
            get
            {
                return this._openGraphTitle;
            }
            set
            {
                this._openGraphTitle = value;
            }
        }

    private String _openGraphImage;
    public string OpenGraphImage
        {
            get
            {
                return this._openGraphImage;
            }
            set
            {
                this._openGraphImage = value;
            }
        }

    /// <summary>
    /// Filled by OPENGRAPHPAGETYPE adds.
    /// </summary>
    private String _openGraphType;
    public string OpenGraphType
        {
            get
            {
                return this._openGraphType;
            }
            set
            {
                this._openGraphType = value;
            }
        }

    /// <summary>
    /// Filled by CANONICALURL adds.
    /// </summary>
    private String _canonicalUrl;
    public string CanonicalUrl
        {
            get
            {
                return this._canonicalUrl;
            }
            set
            {
                this._canonicalUrl = value;
            }
        }

    private String _openGraphDescription;
    public string OpenGraphDescription
        {
            get
            {
                return this._openGraphDescription;
            }
            set
            {
                this._openGraphDescription = value;
            }
        }

    /// <summary>
    /// Convenience overload that passes -1 as the attribute type ID. Only ATTRIBUTE entries show
    /// that ID, as "value[-1]".
    /// </summary>
    public void AddParsedContent(object parsedContent, ParseDefinitionFieldTypes fieldType)
        {
            AddParsedContent(parsedContent, fieldType, -1);
        }

        /// <summary>
        /// Tags a custom-named value with the seller before filing it in misc. For example, seller
        /// "S1", content "4.5" and name "Rating" give "Rating:S1^4.5".
        /// </summary>
        public void AddParsedContent(string marketplaceSellerID, string parsedContent, string customFieldType)
        {
            string pc = string.Empty;

            // The formatted string always contains "^", so it is never empty. An empty content
            // still produces an entry such as "Rating:S1^".
            pc = string.Format("{0}^{1}", marketplaceSellerID, parsedContent);
            // Both arguments are strings, so this resolves to the (string, string) overload, which
            // writes to misc.
            AddParsedContent(pc, customFieldType);
        }

        /// <summary>
        /// Enum-typed counterpart: the seller-prefixed string goes through the normal switch. For
        /// example, "S1" and PRICE "9.99" add "S1^9.99" to the price list.
        /// </summary>
        public void AddParsedContent(string marketplaceSellerID, object parsedContent, ParseDefinitionFieldTypes fieldType)
        {
            string pc = string.Empty;

            // string.Format renders a null parsedContent as empty, giving "S1^". The null and
            // empty checks in the main overload therefore never trigger on this path, and a value
            // is always recorded.
            pc = string.Format("{0}^{1}", marketplaceSellerID, parsedContent);
            // pc is a string and fieldType an enum, so this resolves to the two-argument (object,
            // ParseDefinitionFieldTypes) overload, which adds -1 as the attribute ID.
            AddParsedContent(pc, fieldType);
        }

        /// <summary>
        /// Appends the offer as given, with no null or duplicate check. It then reassigns
        /// parsedContentData.Offers from the offers list after each add.
        /// </summary>
        public void AddParsedOfferContent(Offer o)
        {
            offers.Add(o);
            parsedContentData.Offers = offers;
        }



        /// <summary>
        /// Files a value under a caller-chosen name, bypassing the enum switch. Both arguments must
        /// be non-null: ToString and Trim on null throw NullReferenceException. Unlike the enum
        /// path, empty content is not skipped.
        /// </summary>
        public void AddParsedContent(string parsedContent, string customFieldType)
        {
            // Only the content is trimmed, not the name. For example, ("  4.5 ", "Rating") becomes
            // "Rating:4.5".
            misc.Add(customFieldType.ToString() + ":" + parsedContent.Trim());
            // Rebuilds the whole misc snapshot so parsedContentData.MiscData matches the list
            // after this add.
            parsedContentData.MiscData = (string[])this.misc.ToArray(typeof(string));
        }

        /// <summary>
        /// Central dispatcher. It turns the value into a string, drops null, unconvertible or empty
        /// input, then files it by field type. Most cases append to a list and copy that whole list
        /// into parsedContentData as a fresh array, so each add costs time in proportion to the
        /// list's current length.
        /// </summary>
        public void AddParsedContent(object _parsedContent, ParseDefinitionFieldTypes fieldType, int productAttributeTypeID)
        {
            string parsedContent = string.Empty;

            // A null value is ignored silently, with no misc entry.
            if (_parsedContent == null)
                return;

            // An exception thrown by the value's own ToString is swallowed, and the value is
            // dropped.
            try
            {
                parsedContent = _parsedContent.ToString();
            }
            catch
            {
                return;
            }


            // Only the exact empty string is dropped. Whitespace-only text such as " " passes: it
            // is stored as " " in a typed list, and as "NAME:" in misc, where the value is
            // trimmed.
            if (parsedContent == string.Empty)
                return;

            // Typed lists store the string untrimmed, while misc copies use the trimmed text. For
            // example, BASKETPRICE "  5 " is stored as "  5 " in basketPrice and as
            // "BASKETPRICE:5" in misc.
            switch (fieldType)
            {
                // Pattern for most list cases: append, then replace the parsedContentData member
                // with a new array of all values so far. Two PRICE adds of "10" and "12" leave
                // Prices as ["10", "12"].
                case ParseDefinitionFieldTypes.SHORTDESCRIPTION:
                    this.shortDescription.Add(parsedContent);
                    parsedContentData.ShortDescriptions = (string[])this.shortDescription.ToArray(typeof(string));
                    break;
                case ParseDefinitionFieldTypes.SHORTDESCRIPTION2:
                    this.shortDescription2.Add(parsedContent);
                    parsedContentData.ShortDescriptions2 = (string[])this.shortDescription2.ToArray(typeof(string));
                    break;
                case ParseDefinitionFieldTypes.SHORTDESCRIPTION3:
                    this.shortDescription3.Add(parsedContent);
                    parsedContentData.ShortDescriptions3 = (string[])this.shortDescription3.ToArray(typeof(string));
                    break;
                case ParseDefinitionFieldTypes.SHORTDESCRIPTION4:
                    this.shortDescription4.Add(parsedContent);
                    parsedContentData.ShortDescriptions4 = (string[])this.shortDescription4.ToArray(typeof(string));
                    break;
                case ParseDefinitionFieldTypes.SHORTDESCRIPTION5:
                    this.shortDescription5.Add(parsedContent);
                    parsedContentData.ShortDescriptions5 = (string[])this.shortDescription5.ToArray(typeof(string));
                    break;
                case ParseDefinitionFieldTypes.LONGDESCRIPTION:
                    this.longDescription.Add(parsedContent);
                    parsedContentData.LongDescriptions = (string[])this.longDescription.ToArray(typeof(string));
                    break;
                case ParseDefinitionFieldTypes.STOCK:
                    this.stockDescription.Add(parsedContent);
                    parsedContentData.StockDescriptions = (string[])this.stockDescription.ToArray(typeof(string));
                    break;
                case ParseDefinitionFieldTypes.SHIPPINGCOST:
                    this.shippingCost.Add(parsedContent);
                    parsedContentData.ShippingCosts = (string[])this.shippingCost.ToArray(typeof(string));
                    break;
                case ParseDefinitionFieldTypes.PRICE:
                    this.price.Add(parsedContent);
                    parsedContentData.Prices = (string[])this.price.ToArray(typeof(string));
                    break;
                case ParseDefinitionFieldTypes.LISTPRICE:
                    this.listPrice.Add(parsedContent);
                    parsedContentData.ListPrices = (string[])this.listPrice.ToArray(typeof(string));
                    break;
                // Both rebate field types share rebate1 and Rebates1.
                case ParseDefinitionFieldTypes.REBATE:
                case ParseDefinitionFieldTypes.MAILINREBATE:
                    this.rebate1.Add(parsedContent);
                    parsedContentData.Rebates1 = (string[])this.rebate1.ToArray(typeof(string));
                    break;
                case ParseDefinitionFieldTypes.REBATE2:
                    this.rebate2.Add(parsedContent);
                    parsedContentData.Rebates2 = (string[])this.rebate2.ToArray(typeof(string));
                    break;
                // Both instant field types share discount1 and Discounts1.
                case ParseDefinitionFieldTypes.INSTANTREBATE:
                case ParseDefinitionFieldTypes.INSTANTDISCOUNT:
                    this.discount1.Add(parsedContent);
                    parsedContentData.Discounts1 = (string[])this.discount1.ToArray(typeof(string));
                    break;
                case ParseDefinitionFieldTypes.INSTANTDISCOUNT2:
                    this.discount2.Add(parsedContent);
                    parsedContentData.Discounts2 = (string[])this.discount2.ToArray(typeof(string));
                    break;
                case ParseDefinitionFieldTypes.MFGNAME:
                    this.manufacturer.Add(parsedContent);
                    parsedContentData.Manufacturers = (string[])this.manufacturer.ToArray(typeof(string));
                    break;
                case ParseDefinitionFieldTypes.MFGPARTNUMBER:
                    this.manufacturerPartNumber.Add(parsedContent);
                    parsedContentData.ManufacturerPartNumbers = (string[])this.manufacturerPartNumber.ToArray(typeof(string));
                    break;
                case ParseDefinitionFieldTypes.QTYINSTOCK:
                    this.quantityInStock.Add(parsedContent);
                    parsedContentData.QuantityInStocks = (string[])this.quantityInStock.ToArray(typeof(string));
                    break;
                case ParseDefinitionFieldTypes.UPC:
                    this.upc.Add(parsedContent);
                    parsedContentData.Upcs = (string[])this.upc.ToArray(typeof(string));
                    break;
                case ParseDefinitionFieldTypes.SALESRANK:
                    this.salesRank.Add(parsedContent);
                    parsedContentData.SalesRanks = (string[])this.salesRank.ToArray(typeof(string));
                    break;
                case ParseDefinitionFieldTypes.VENDORPRODUCTID:
                    this.retailerProductID.Add(parsedContent);
                    parsedContentData.RetailerProductIDs = (string[])this.retailerProductID.ToArray(typeof(string));
                    break;
                case ParseDefinitionFieldTypes.VENDORPARTNUMBER:
                    this.retailerPartNumber.Add(parsedContent);
                    parsedContentData.RetailerPartNumbers = (string[])this.retailerPartNumber.ToArray(typeof(string));
                    break;
                case ParseDefinitionFieldTypes.PRODUCTIMAGEPATH:
                    this.productImageURL.Add(parsedContent);
                    parsedContentData.ProductImageURLs = (string[])this.productImageURL.ToArray(typeof(string));
                    break;
                // Both category field types share categoryHTML and CategoryHTMLs.
                case ParseDefinitionFieldTypes.CATEGORY:
                case ParseDefinitionFieldTypes.CATEGORY_HTML:
                    this.categoryHTML.Add(parsedContent);
                    parsedContentData.CategoryHTMLs = (string[])this.categoryHTML.ToArray(typeof(string));
                    break;
                // Accepts only text that parses as a boolean. The parsed result itself is
                // discarded, and the original string is stored.
                case ParseDefinitionFieldTypes.PRODUCTNOTFOUND:
                    try
                    {
                        // Boolean.Parse accepts "true" or "false" in any letter case. Text like
                        // "1" or "yes" throws FormatException, which the empty catch swallows, so
                        // nothing is recorded anywhere, not even in misc.
                        Boolean.Parse(parsedContent.Trim());
                        productNotFound.Add(parsedContent);
                        parsedContentData.ProductNotFound = productNotFound;
                        // This misc entry keeps the untrimmed value, unlike the other misc
                        // entries. For example, " true " gives "PRODUCTNOTFOUND: true ".
                        this.misc.Add(fieldType.ToString() + ":" + parsedContent.ToString());
                        parsedContentData.MiscData = (string[])this.misc.ToArray(typeof(string));
                    }
                    catch
                    {
                    }
                    break;
                // Same parse-then-store rule as PRODUCTNOTFOUND, applied to the discontinued list.
                case ParseDefinitionFieldTypes.PRODUCTDISCONTINUED:
                    try
                    {
                        Boolean.Parse(parsedContent.Trim());
                        productDiscontinued.Add(parsedContent);
                        parsedContentData.ProductDiscontinued = productDiscontinued;
                        this.misc.Add(fieldType.ToString() + ":" + parsedContent.ToString());
                        parsedContentData.MiscData = (string[])this.misc.ToArray(typeof(string));
                    }
                    catch
                    {
                    }
                    break;
                case ParseDefinitionFieldTypes.UNSPSC:
                    this._UNSPSC.Add(parsedContent);
                    parsedContentData.UNSPSCs = (string[])this._UNSPSC.ToArray(typeof(string));
                    break;
                case ParseDefinitionFieldTypes.GAMEDEVELOPERNAME:
                    this.gameDeveloperName.Add(parsedContent);
                    parsedContentData.GameDeveloperNames = (string[])this.gameDeveloperName.ToArray(typeof(string));
                    break;
                case ParseDefinitionFieldTypes.GAMEDEVELOPERID:
                    this.gameDeveloperID.Add(parsedContent);
                    parsedContentData.GameDeveloperIDs = (string[])this.gameDeveloperID.ToArray(typeof(string));
                    break;
                case ParseDefinitionFieldTypes.GAMEFORMATNAME:
                    this.gameFormatName.Add(parsedContent);
                    parsedContentData.GameFormatNames = (string[])this.gameFormatName.ToArray(typeof(string));
                    break;
                case ParseDefinitionFieldTypes.GAMEFORMATID:
                    this.gameFormatID.Add(parsedContent);
                    parsedContentData.GameFormatIDs = (string[])this.gameFormatID.ToArray(typeof(string));
                    break;
                case ParseDefinitionFieldTypes.PRICEMINUSREBATE:
                    this.priceMinusRebate.Add(parsedContent);
                    parsedContentData.PriceMinusRebates = (string[])this.priceMinusRebate.ToArray(typeof(string));
                    break;
                case ParseDefinitionFieldTypes.GAMEESRBRATING:
                    this.gamesESRBRating.Add(parsedContent);
                    parsedContentData.GameESRBRatings = (string[])this.gamesESRBRating.ToArray(typeof(string));
                    break;
                case ParseDefinitionFieldTypes.MANUFACTURERPRODUCTLINK:
                    this.manufacturerProductLink.Add(parsedContent);
                    parsedContentData.ManufacturerProductLinks = (string[])this.manufacturerProductLink.ToArray(typeof(string));
                    break;
                case ParseDefinitionFieldTypes.SEODESCRIPTION:
                    this.seoDescription.Add(parsedContent);
                    parsedContentData.SeoDescriptions = (string[])this.seoDescription.ToArray(typeof(string));
                    break;
                case ParseDefinitionFieldTypes.SEOTITLE:
                    this.seoTitle.Add(parsedContent);
                    parsedContentData.SeoTitles = (string[])this.seoTitle.ToArray(typeof(string));
                    break;
                case ParseDefinitionFieldTypes.SEOKEYWORDS:
                    this.seoKeywords.Add(parsedContent);
                    parsedContentData.SeoKeywords = (string[])this.seoKeywords.ToArray(typeof(string));
                    break;
                case ParseDefinitionFieldTypes.PRODUCTREVIEWAVERAGEVALUE:
                    this.productReviewAverageValue.Add(parsedContent);
                    parsedContentData.ProductReviewAverageValues = (string[])this.productReviewAverageValue.ToArray(typeof(string));
                    break;
                case ParseDefinitionFieldTypes.PRODUCTREVIEWCOUNT:
                    this.productReviewCount.Add(parsedContent);
                    parsedContentData.ProductReviewCounts = (string[])this.productReviewCount.ToArray(typeof(string));
                    break;
                case ParseDefinitionFieldTypes.PRODUCTREVIEWTOTALPOSSIBLE:
                    this.productReviewTotalPossible.Add(parsedContent);
                    parsedContentData.ProductReviewTotalPossibles = (string[])this.productReviewTotalPossible.ToArray(typeof(string));
                    break;
                case ParseDefinitionFieldTypes.MODEL:
                    this.model.Add(parsedContent);
                    parsedContentData.Models = (string[])this.model.ToArray(typeof(string));
                    break;
                // The only case that uses productAttributeTypeID.
                case ParseDefinitionFieldTypes.ATTRIBUTE:
                    // For example, "Blue" with ID 12 is stored as "Blue[12]". The same value added
                    // through the two-argument overload becomes "Blue[-1]".
                    this.attribute.Add(string.Format("{0}[{1}]", parsedContent, productAttributeTypeID));
                    parsedContentData.Attributes = (string[])this.attribute.ToArray(typeof(string));
                    break;
                // These three contract and basket cases store the value twice: untrimmed in their
                // live list, and trimmed in misc.
                case ParseDefinitionFieldTypes.BASKETPRICE:
                    basketPrice.Add(parsedContent);
                    parsedContentData.BasketPrice = basketPrice;
                    this.misc.Add(fieldType.ToString() + ":" + parsedContent.Trim());
                    parsedContentData.MiscData = (string[])this.misc.ToArray(typeof(string));
                    break;
                case ParseDefinitionFieldTypes.NEWWITHCONTRACTEXTENSION:
                    newWithContractExtension.Add(parsedContent);
                    parsedContentData.NewWithContractExtension = newWithContractExtension;
                    this.misc.Add(fieldType.ToString() + ":" + parsedContent.Trim());
                    parsedContentData.MiscData = (string[])this.misc.ToArray(typeof(string));
                    break;
                case ParseDefinitionFieldTypes.NEWWITHNEWCONTRACT:
                    newWithNewContract.Add(parsedContent);
                    parsedContentData.NewWithNewContract = newWithNewContract;
                    this.misc.Add(fieldType.ToString() + ":" + parsedContent.Trim());
                    parsedContentData.MiscData = (string[])this.misc.ToArray(typeof(string));
                    break;
                case ParseDefinitionFieldTypes.PRICEWOVAT:
                    this.priceWOVat.Add(parsedContent);
                    parsedContentData.PriceWOVat = (string[])this.priceWOVat.ToArray(typeof(string));
                    break;
                // PRODUCTTITLE, BRANDLOGOURL, VIDEOURL and SKU also keep a trimmed "NAME:value"
                // copy in misc alongside their own list.
                case ParseDefinitionFieldTypes.PRODUCTTITLE:
                    this.productTitle.Add(parsedContent);
                    parsedContentData.ProductTitles = (string[])this.productTitle.ToArray(typeof(string));
                    this.misc.Add(fieldType.ToString() + ":" + parsedContent.Trim());
                    parsedContentData.MiscData = (string[])this.misc.ToArray(typeof(string));
                    break;
                case ParseDefinitionFieldTypes.BRANDLOGOURL:
                    this.brandLogoURL.Add(parsedContent);
                    parsedContentData.BrandLogoURLs = (string[])this.brandLogoURL.ToArray(typeof(string));
                    this.misc.Add(fieldType.ToString() + ":" + parsedContent.Trim());
                    parsedContentData.MiscData = (string[])this.misc.ToArray(typeof(string));
                    break;
                case ParseDefinitionFieldTypes.VIDEOURL:
                    this.videoURL.Add(parsedContent);
                    parsedContentData.VideoURLs = (string[])this.videoURL.ToArray(typeof(string));
                    this.misc.Add(fieldType.ToString() + ":" + parsedContent.Trim());
                    parsedContentData.MiscData = (string[])this.misc.ToArray(typeof(string));
                    break;
                case ParseDefinitionFieldTypes.SKU:
                    this.sku.Add(parsedContent);
                    parsedContentData.SKUs = (string[])this.sku.ToArray(typeof(string));
                    this.misc.Add(fieldType.ToString() + ":" + parsedContent.Trim());
                    parsedContentData.MiscData = (string[])this.misc.ToArray(typeof(string));
                    break;
                // These four cases append straight into the lists parsedContentData exposes, so
                // each add costs no more than a single append.
                case ParseDefinitionFieldTypes.COLOR:
                    this.color.Add(parsedContent);
                    parsedContentData.Color.Add(parsedContent);
                    break;
                case ParseDefinitionFieldTypes.FLAVOR:
                    this.flavor.Add(parsedContent);
                    parsedContentData.Flavor.Add(parsedContent);
                    break;
                case ParseDefinitionFieldTypes.APLUSCONTENT:
                    this.aPlusContent.Add(parsedContent);
                    parsedContentData.APlusContent.Add(parsedContent);
                    break;
                case ParseDefinitionFieldTypes.PRODUCTRANK:
                    this.productRank.Add(parsedContent);
                    parsedContentData.ProductRank.Add(parsedContent);
                    break;
                // Single-valued cases: the value is set through the property and then copied from
                // it. Adds of "A" then "B" leave both HtmlTitle and parsedContentData.HtmlTitle as
                // "B".
                case ParseDefinitionFieldTypes.HTMLTITLE:
                    this.HtmlTitle = parsedContent;
                    parsedContentData.HtmlTitle = HtmlTitle;
                    break;
                case ParseDefinitionFieldTypes.METADESCRIPTION:
                    this.MetaDescription = parsedContent;
                    parsedContentData.MetaDescription = MetaDescription;
                    break;
                case ParseDefinitionFieldTypes.METAKEYWORDS:
                    this.MetaKeywords = parsedContent;
                    parsedContentData.MetaKeywords = MetaKeywords;
                    break;
                case ParseDefinitionFieldTypes.OPENGRAPHTITLE:
                    this.OpenGraphTitle = parsedContent;
                    parsedContentData.OpenGraphTitle = OpenGraphTitle;
                    break;
                case ParseDefinitionFieldTypes.OPENGRAPHIMAGE:
                    this.OpenGraphImage = parsedContent;
                    parsedContentData.OpenGraphImage = OpenGraphImage;
                    break;
                case ParseDefinitionFieldTypes.OPENGRAPHPAGETYPE:
                    this.OpenGraphType = parsedContent;
                    parsedContentData.OpenGraphType = OpenGraphType;
                    break;
                case ParseDefinitionFieldTypes.OPENGRAPHDESCRIPTION:
                    this.OpenGraphDescription = parsedContent;
                    parsedContentData.OpenGraphDescription = OpenGraphDescription;
                    break;
                case ParseDefinitionFieldTypes.CANONICALURL:
                    this.CanonicalUrl = parsedContent;
                    parsedContentData.CanonicalUrl = CanonicalUrl;
                    break;
                // These explicit labels share the default body, so each listed type lands in misc
                // as "NAME:value". Removing a label from this group changes nothing, because
                // default catches it anyway.
                case ParseDefinitionFieldTypes.PROUDUCTGENRE:
                case ParseDefinitionFieldTypes.MFGID:
                case ParseDefinitionFieldTypes.SPECIFICATIONS:
                case ParseDefinitionFieldTypes.NOMATCH:
                case ParseDefinitionFieldTypes.PUBLISHER:
                case ParseDefinitionFieldTypes.AUTHORS:
                case ParseDefinitionFieldTypes.ISBN:
                case ParseDefinitionFieldTypes.FORMAT:
                case ParseDefinitionFieldTypes.PUBLISHDATE:
                case ParseDefinitionFieldTypes.PAGES:
                case ParseDefinitionFieldTypes.FEATURES:
                case ParseDefinitionFieldTypes.USEDPRICE:
                case ParseDefinitionFieldTypes.HANDLINGCOST:
                case ParseDefinitionFieldTypes.TAXCOST:
                case ParseDefinitionFieldTypes.USEDSTOCK:
                case ParseDefinitionFieldTypes.DEVELOPER:
                case ParseDefinitionFieldTypes.PLATFORM:
                case ParseDefinitionFieldTypes.WEIGHT:
                case ParseDefinitionFieldTypes.PRODUCTCONDITION:
                case ParseDefinitionFieldTypes.REBATEINPRICE:
                case ParseDefinitionFieldTypes.DOWNLOADERROR:
                case ParseDefinitionFieldTypes.FILLER48:
                case ParseDefinitionFieldTypes.FREESHIPPINGPRICETHRESHOLD:
                case ParseDefinitionFieldTypes.MINIMUMSHIPPINGCHARGE:
                case ParseDefinitionFieldTypes.REBATE1STARTDATE:
                case ParseDefinitionFieldTypes.REBATE1ENDDATE:
                case ParseDefinitionFieldTypes.REBATE2STARTDATE:
                case ParseDefinitionFieldTypes.REBATE2ENDDATE:
                case ParseDefinitionFieldTypes.REBATE1LINK:
                case ParseDefinitionFieldTypes.REBATE2LINK:
                case ParseDefinitionFieldTypes.AMPRICE:
                case ParseDefinitionFieldTypes.AMSTOCK:
                case ParseDefinitionFieldTypes.AMAZONBUYBOXRETAILERID:
                case ParseDefinitionFieldTypes.AMREBATE1:
                case ParseDefinitionFieldTypes.AMREBATE2:
                case ParseDefinitionFieldTypes.AMREBATE1STARTDATE:
                case ParseDefinitionFieldTypes.AMREBATE1ENDDATE:
                case ParseDefinitionFieldTypes.AMREBATE2STARTDATE:
                case ParseDefinitionFieldTypes.AMREBATE2ENDDATE:
                case ParseDefinitionFieldTypes.AMREBATE1LINK:
                case ParseDefinitionFieldTypes.AMREBATE2LINK:
                case ParseDefinitionFieldTypes.PACKAGETYPE:
                case ParseDefinitionFieldTypes.PACKAGEQUANTITY:
                case ParseDefinitionFieldTypes.SELLPOINTCHECK:
                case ParseDefinitionFieldTypes.AMPSELLERID:
                case ParseDefinitionFieldTypes.AMPSELLERAVGRATING:
                case ParseDefinitionFieldTypes.AMPSELLERRATINGCOUNT:
                case ParseDefinitionFieldTypes.AMPSELLEREMAIL:
                case ParseDefinitionFieldTypes.AMPSELLERPHONE:
                case ParseDefinitionFieldTypes.AMPSELLERABOUTUS:
                case ParseDefinitionFieldTypes.ISBLOCKED:
                case ParseDefinitionFieldTypes.AMPSHIPPINGTHRESHOLD:
                case ParseDefinitionFieldTypes.FILLER145:
                case ParseDefinitionFieldTypes.FILLER146:
                case ParseDefinitionFieldTypes.PRIMEEXCLUSIVE:
                case ParseDefinitionFieldTypes.SIZE:
                case ParseDefinitionFieldTypes.MAINTENANCE:
                default:
                    // fieldType.ToString() gives the enum member name, for example "WEIGHT:2 kg".
                    // A numeric value with no named member prints as its number, for example
                    // "999:2 kg".
                    this.misc.Add(fieldType.ToString() + ":" + parsedContent.Trim());
                    parsedContentData.MiscData = (string[])this.misc.ToArray(typeof(string));
                    break;
                // Case labels match regardless of their position after default. AUTHOR values are
                // therefore discarded and never reach misc, while AUTHORS values do reach misc.
                case ParseDefinitionFieldTypes.AUTHOR:
                    break;
            }
        }

        private string CleanParsedContent(string data)
        {
            try
            {
                data = data.Replace('\t', ' ');
                data = data.Replace('\v', ' ');
                data = data.Replace('\v', ' ');
                data = data.Replace("\v", " ");

                data = data.Replace('\f', ' ');
                data = data.Replace('\n', ' ');
                data = data.Replace('\r', ' ');

            }
            catch
            {
                data = string.Empty;
            }
            return data;
        }



    }
}
