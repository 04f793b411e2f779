/*
 * Stand-in data source shared by the PLWS web-service stand-in and WebAccess's seller patterns: a
 * local XML DataSet file named by appSettings "standInDataFile" (DataSet.WriteXml form), read on
 * each call. Tables: Sellers (SellerID, Marketplace, UniqueID, SellerName, Country), Retailers
 * (RetailerID, RetailerName, IsAmazon, IsMarketplace), RegularExpressions (SellerID, regExTypeID,
 * regExName, regEx, prependText, appendText, beginLocationRegEx, endLocationRegEx,
 * urlDecodePreProcess, urlDecodePostProcess), SellerPatterns (SellerID, RegExType, RegEx),
 * Products (ProductID, ShortDescription, ManufacturerPartNumber, ManufacturerID, ManufacturerName,
 * Barcode, Brand, AverageSellerBasePrice), ProductPartNumbers (ProductID, ManufacturerPartNumber),
 * ProductCategories (ProductID, CategoryName), ProductAttributes (ProductID,
 * ProductAttributeTypeName, ProductAttributeName). A missing file or table reads as empty.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;

namespace WeldeMex.PSCommonLib.PSWS
{
    public static class StandInData
    {
        public static DataTable Table(string name)
        {
            var path = ConfigurationManager.AppSettings["standInDataFile"];
            var ds = new DataSet();
            if (!string.IsNullOrEmpty(path) && File.Exists(path))
            {
                ds.ReadXml(path);
            }
            return ds.Tables.Contains(name) ? ds.Tables[name] : new DataTable(name);
        }

        public static IEnumerable<DataRow> Rows(string table, string column, object value)
        {
            var t = Table(table);
            if (!t.Columns.Contains(column))
            {
                return Enumerable.Empty<DataRow>();
            }
            return t.Rows.Cast<DataRow>().Where(r => string.Equals(Convert.ToString(r[column]), Convert.ToString(value), StringComparison.OrdinalIgnoreCase));
        }

        public static string Text(DataRow row, string column)
            => row.Table.Columns.Contains(column) ? Convert.ToString(row[column]) : string.Empty;

        public static IEnumerable<string> SellerPatterns(int sellerId, string regExType)
            => Rows("SellerPatterns", "SellerID", sellerId).Where(r => string.Equals(Text(r, "RegExType"), regExType, StringComparison.OrdinalIgnoreCase))
                                                           .Select(r => Text(r, "RegEx"));
    }
}
