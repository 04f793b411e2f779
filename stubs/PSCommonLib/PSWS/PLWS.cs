/*
 * Stand-in for the PLWS web-service proxy (WeldeMex.PSCommonLib.PSWS, not to be had). It answers
 * in-process from the local stand-in data file (StandInData, appSettings "standInDataFile") and
 * makes no network call; Url stays settable as on the proxy. It does not derive from
 * SoapHttpClientProtocol: under Mono that base constructor swaps in the web configuration system,
 * after which ConfigurationManager.AppSettings reads empty for the rest of the process.
 */
using System;
using System.Data;
using System.Linq;
using WeldeMex.PSCommonLib.Lib;

namespace WeldeMex.PSCommonLib.PSWS
{
    public class PLWS
    {
        /// <summary>The service address, kept as on the proxy.</summary>
        public string Url { get; set; } = "http://data.example/pswsv4/plws.asmx";

        /// <summary>
        /// Every lookup in this stub ignores the web-service key argument and answers from local
        /// rows, whereas the proxy, as a web-service client, sends the key to the service with its
        /// other arguments.
        /// </summary>
        public int LookupAmazonMarketplaceSellerID2(Guid webServiceKey, string amazonSellerID, string sellerName, CountryTypes country)
            => LookupSeller("Amazon", amazonSellerID, sellerName, country);

        public int LookupBuyMarketplaceSellerID(Guid webServiceKey, string buyMarketPlaceSellerUniqueID, string buyMarketPlaceSellerName, CountryTypes country)
            => LookupSeller("Buy", buyMarketPlaceSellerUniqueID, buyMarketPlaceSellerName, country);

        public int LookupEbayMarketplaceSellerID(Guid myKey, string eBaySellerID, string sellerName, CountryTypes country)
            => LookupSeller("eBay", eBaySellerID, sellerName, country);

        public int LookupFroogleMarketplaceSellerID2(Guid webServiceKey, string googleSellerId, string googleSellerName, CountryTypes country)
            => LookupSeller("Froogle", googleSellerId, googleSellerName, country);

        public int LookupKMartMarketplaceSellerID(Guid webServiceKey, string kMartMPSellerID, string sellerName, CountryTypes country)
            => LookupSeller("KMart", kMartMPSellerID, sellerName, country);

        public int LookupNeweggMarketplaceSellerID(Guid webServiceKey, string neweggSellerID, string sellerName, CountryTypes country)
            => LookupSeller("Newegg", neweggSellerID, sellerName, country);

        public int LookupNTSellerID(Guid webServiceKey, string ntSellerUniqueId, string ntSellerName, CountryTypes unitedStates)
            => LookupSeller("NT", ntSellerUniqueId, ntSellerName, unitedStates);

        public int LookupPGSellerID(Guid webServiceKey, string pgSellerUniqueID, string pgSellerName, CountryTypes unitedStates)
            => LookupSeller("PG", pgSellerUniqueID, pgSellerName, unitedStates);

        public int LookupSearsMarketplaceSellerID(Guid webServiceKey, string searsSellerID, string sellerName, CountryTypes country)
            => LookupSeller("Sears", searsSellerID, sellerName, country);

        public int LookupWalmartMarketplaceSellerID(Guid webServiceKey, string walmartMPSellerID, string sellerName, CountryTypes country)
            => LookupSeller("Walmart", walmartMPSellerID, sellerName, country);

        /// <summary>
        /// The SellerID of the Sellers row of that marketplace and country whose UniqueID is the
        /// given one (or, when no unique id is given, whose SellerName is the name); 0 if none.
        /// </summary>
        private static int LookupSeller(string marketplace, string uniqueId, string name, CountryTypes country)
        {
            var key = string.IsNullOrWhiteSpace(uniqueId) ? "SellerName" : "UniqueID";
            var value = string.IsNullOrWhiteSpace(uniqueId) ? name : uniqueId.Trim();
            var row = StandInData.Rows("Sellers", key, value)
                                 .FirstOrDefault(r => string.Equals(StandInData.Text(r, "Marketplace"), marketplace, StringComparison.OrdinalIgnoreCase)
                                                   && string.Equals(StandInData.Text(r, "Country"), country.ToString(), StringComparison.OrdinalIgnoreCase));
            return row == null ? 0 : StandInData.Text(row, "SellerID").GetValue(0);
        }

        /// <summary>The seller's rules for ParseOutProductData, typed as the web service sends them.</summary>
        public DataSet GetRegularExpressionList(int sellerID, Guid webServiceKey)
        {
            var table = new DataTable("RegularExpressions");
            table.Columns.Add("regExTypeID", typeof(int));
            foreach (var name in new[] { "regExName", "regEx", "prependText", "appendText", "beginLocationRegEx", "endLocationRegEx" })
            {
                table.Columns.Add(name, typeof(string));
            }
            table.Columns.Add("urlDecodePreProcess", typeof(bool));
            table.Columns.Add("urlDecodePostProcess", typeof(bool));
            foreach (var row in StandInData.Rows("RegularExpressions", "SellerID", sellerID))
            {
                var copy = table.NewRow();
                foreach (DataColumn column in table.Columns)
                {
                    var text = StandInData.Text(row, column.ColumnName);
                    copy[column] = text.Length == 0 ? DBNull.Value : Convert.ChangeType(text, column.DataType);
                }
                table.Rows.Add(copy);
            }
            var ds = new DataSet();
            ds.Tables.Add(table);
            return ds;
        }

        /// <summary>The catalogue product, or null when the id is unknown.</summary>
        public Product GetProductInformation(int productId, Guid webServiceKey)
        {
            var row = StandInData.Rows("Products", "ProductID", productId).FirstOrDefault();
            if (row == null)
            {
                return null;
            }
            return new Product
            {
                ShortDescription = StandInData.Text(row, "ShortDescription"),
                ManufacturerPartNumber = StandInData.Text(row, "ManufacturerPartNumber"),
                Barcode = StandInData.Text(row, "Barcode"),
                Brand = StandInData.Text(row, "Brand"),
                Manufacturer = new Manufacturer
                {
                    ManufacturerID = StandInData.Text(row, "ManufacturerID").GetValue(0),
                    ManufacturerName = StandInData.Text(row, "ManufacturerName")
                },
                SellersStats = new SellersStats { AverageSellerBasePrice = StandInData.Text(row, "AverageSellerBasePrice").GetValue(0m) },
                AlternateManufacturerPartNumbers = StandInData.Rows("ProductPartNumbers", "ProductID", productId)
                    .Select(r => new _ManufacturerPartNumber { ManufacturerPartNumber = StandInData.Text(r, "ManufacturerPartNumber") }).ToArray(),
                Category = StandInData.Rows("ProductCategories", "ProductID", productId)
                    .Select(r => new Category { ChildCategory = new Category { CategoryName = StandInData.Text(r, "CategoryName") } }).ToArray(),
                ProductAttribute = StandInData.Rows("ProductAttributes", "ProductID", productId)
                    .Select(r => new ProductAttribute
                    {
                        ProductAttributeTypeName = StandInData.Text(r, "ProductAttributeTypeName"),
                        ProductAttributeName = StandInData.Text(r, "ProductAttributeName")
                    }).ToArray()
            };
        }
    }
}
