/*
 * Decides whether a marketplace product page describes the same item as a catalog product, and
 * turns one marketplace offer into parsed-content entries. CheckContentForProductMatch fetches the
 * catalog product from a web service and parses the page with the retailer's active parse
 * definitions. It then scores agreement on manufacturer, part number and color, and returns true
 * on a barcode hit or on a score of at least 3 for a NEW-condition listing. The nested
 * MarketplaceProductData is filled by AddParsedValuesToMarketplaceData and then emits seller-keyed
 * values through AddDataToParsedContent or AddDataToAmazonParsedContent. The remaining helpers run
 * regexes with shared options and a ten-second timeout, or strip HTML tags.
 */
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Lib;
using WeldeMex.PSCommonLib.PSWS;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Text.RegularExpressions;
using AngleSharp.Html.Dom;
using AngleSharp;
using AngleSharp.Xhtml;
using AngleSharp.Common;
using Retailer = WeldeMex.WelleRix.Types.Retailer;

namespace WeldeMex.WelleRix.MarketPlaceCrawlers
{
    public class MarketplaceCrawler
    {
        /// <summary>
        /// Carries one seller's offer as raw strings. Price, basket price and rebate values must be
        /// decimal text when not blank, because the emit methods pass them to Convert.ToDecimal,
        /// which throws on any other text.
        /// </summary>
        protected class MarketplaceProductData
        {
            public string mpSellerId { get; set; }
            public string mpSellerName { get; set; }
            public string price { get; set; }
            public string listPrice { get; set; }
            public string basketPrice { get; set; }
            public string shippingEstimate { get; set; }
            public string shippingCost { get; set; }
            public string productCondition { get; set; }
            public string shipFromLocation { get; set; }
            public string rebate1 { get; set; }
            public string rebate2 { get; set; }
            public string updateProductUrl { get; set; }
            public string contentStoreId { get; set; }
            public MarketplaceProductData()
            {

            }

            /// <summary>
            /// Emits each filled field as a parsed-content entry shaped
            /// "sellerId|sellerName^value", reading this instance's properties. When either the id
            /// or the name is empty, the prefix is empty and entries start with "^". A positive
            /// price wins over basket price. For seller A1, name Shop and price "19.99", the single
            /// price entry is "A1|Shop^19.99" as AMPRICE. With price "0", a positive basketPrice
            /// goes in as BASKETPRICE instead.
            /// </summary>
            public void AddDataToParsedContent(ref ParsedContent parsedContent, MarketplaceProductData data)
            {
                string mpProductData = string.Empty;

                if (!string.IsNullOrEmpty(mpSellerId) && !string.IsNullOrEmpty(mpSellerName))
                {
                    mpProductData = $"{mpSellerId}|{mpSellerName}";
                }

                if (!string.IsNullOrWhiteSpace(price) && Convert.ToDecimal(price) > decimal.Zero)
                {
                    parsedContent.AddParsedContent($"{mpProductData}^{price}", ParseDefinitionFieldTypes.AMPRICE);
                }
                else if (!string.IsNullOrWhiteSpace(basketPrice) && Convert.ToDecimal(basketPrice) > decimal.Zero)
                {
                    parsedContent.AddParsedContent($"{mpProductData}^{basketPrice}", ParseDefinitionFieldTypes.BASKETPRICE);
                }
                // List price goes in without the seller prefix.
                if (!string.IsNullOrEmpty(listPrice))
                {
                    parsedContent.AddParsedContent(listPrice, ParseDefinitionFieldTypes.LISTPRICE);
                }
                if (!string.IsNullOrEmpty(shippingEstimate))
                {
                    parsedContent.AddParsedContent($"{mpProductData}^{shippingEstimate}", ParseDefinitionFieldTypes.AMSTOCK);
                }
                if (!string.IsNullOrEmpty(shippingCost))
                {
                    parsedContent.AddParsedContent($"{mpProductData}^{shippingCost}", ParseDefinitionFieldTypes.SHIPPINGCOST);
                }
                if (!string.IsNullOrEmpty(productCondition))
                {
                    parsedContent.AddParsedContent($"{mpProductData}^{productCondition}", ParseDefinitionFieldTypes.PRODUCTCONDITION);
                }
                if (!string.IsNullOrEmpty(shipFromLocation))
                {
                    parsedContent.AddParsedContent($"{mpProductData}^{shipFromLocation}", ParseDefinitionFieldTypes.SHIPFROMLOCATION);
                }
                if (!string.IsNullOrWhiteSpace(rebate1) && Convert.ToDecimal(rebate1) > decimal.Zero)
                {
                    parsedContent.AddParsedContent($"{mpProductData}^{rebate1}", ParseDefinitionFieldTypes.AMREBATE1);
                }
                if (!string.IsNullOrWhiteSpace(rebate2) && Convert.ToDecimal(rebate2) > decimal.Zero)
                {
                    parsedContent.AddParsedContent($"{mpProductData}^{rebate2}", ParseDefinitionFieldTypes.AMREBATE2);
                }
                // The URL and the content store id are passed as a separate argument after the
                // prefix rather than joined to it with "^".
                if (!string.IsNullOrEmpty(updateProductUrl))
                {
                    parsedContent.AddParsedContent($"{mpProductData}", updateProductUrl, ParseDefinitionFieldTypes.UPDATEDPRODUCTURL);
                }
                // A content store id of "0" is skipped just like an empty one.
                if (!string.IsNullOrEmpty(contentStoreId) && !contentStoreId.Equals("0"))
                {
                    parsedContent.AddParsedContent($"{mpProductData}", contentStoreId, "CONTENTSTOREID");
                }
            }

            /// <summary>
            /// Copies the given values onto marketplaceData, not onto this instance;
            /// shippingLocation lands in shipFromLocation. The emit methods read their own
            /// instance, so they must be called on the object filled here.
            /// </summary>
            public void AddParsedValuesToMarketplaceData(ref MarketplaceProductData marketplaceData, string mpSellerId, string mpSellerName, string price, string basketPrice,
                string rebate1, string rebate2, string shippingCost, string shippingEstimate, string shippingLocation, string productCondition, string updateProductUrl,
                string listPrice, string contentStoreId)
            {
                marketplaceData.mpSellerId = mpSellerId;
                marketplaceData.mpSellerName = mpSellerName;
                marketplaceData.price = price;
                marketplaceData.basketPrice = basketPrice;
                marketplaceData.shippingEstimate = shippingEstimate;
                marketplaceData.shippingCost = shippingCost;
                marketplaceData.productCondition = productCondition;
                marketplaceData.shipFromLocation = shippingLocation;
                marketplaceData.rebate1 = rebate1;
                marketplaceData.rebate2 = rebate2;
                marketplaceData.updateProductUrl = updateProductUrl;
                marketplaceData.listPrice = listPrice;
                marketplaceData.contentStoreId = contentStoreId;
            }

            /// <summary>
            /// Emits like AddDataToParsedContent but keys each value by the seller id alone, e.g.
            /// "A1^19.99". Blank-only shipping cost, condition and location values are also
            /// skipped. An AMPSELLERID entry is added on every call, even when the id is empty.
            /// </summary>
            public void AddDataToAmazonParsedContent(ref ParsedContent parsedContent, MarketplaceProductData data)
            {
                if (!string.IsNullOrWhiteSpace(price) && Convert.ToDecimal(price) > decimal.Zero)
                {
                    parsedContent.AddParsedContent($"{mpSellerId}^{price}", ParseDefinitionFieldTypes.AMPRICE);
                }
                else if (!string.IsNullOrWhiteSpace(basketPrice) && Convert.ToDecimal(basketPrice) > decimal.Zero)
                {
                    parsedContent.AddParsedContent($"{mpSellerId}^{basketPrice}", ParseDefinitionFieldTypes.BASKETPRICE);
                }
                if (!string.IsNullOrEmpty(listPrice))
                {
                    parsedContent.AddParsedContent(listPrice, ParseDefinitionFieldTypes.LISTPRICE);
                }
                if (!string.IsNullOrEmpty(shippingEstimate))
                {
                    parsedContent.AddParsedContent($"{mpSellerId}^{shippingEstimate}", ParseDefinitionFieldTypes.AMSTOCK);
                }
                if (!string.IsNullOrWhiteSpace(shippingCost))
                {
                    parsedContent.AddParsedContent($"{mpSellerId}^{shippingCost}", ParseDefinitionFieldTypes.SHIPPINGCOST);
                }
                if (!string.IsNullOrWhiteSpace(productCondition))
                {
                    parsedContent.AddParsedContent($"{mpSellerId}^{productCondition}", ParseDefinitionFieldTypes.PRODUCTCONDITION);
                }
                if (!string.IsNullOrWhiteSpace(shipFromLocation))
                {
                    parsedContent.AddParsedContent($"{mpSellerId}^{shipFromLocation}", ParseDefinitionFieldTypes.SHIPFROMLOCATION);
                }
                parsedContent.AddParsedContent($"{mpSellerId}", ParseDefinitionFieldTypes.AMPSELLERID);
                if (!string.IsNullOrWhiteSpace(rebate1) && Convert.ToDecimal(rebate1) > decimal.Zero)
                {
                    parsedContent.AddParsedContent($"{mpSellerId}^{rebate1}", ParseDefinitionFieldTypes.AMREBATE1);
                }
                if (!string.IsNullOrWhiteSpace(rebate2) && Convert.ToDecimal(rebate2) > decimal.Zero)
                {
                    parsedContent.AddParsedContent($"{mpSellerId}^{rebate2}", ParseDefinitionFieldTypes.AMREBATE2);
                }
            }
        }

        public int sellerId;
        /// <summary>
        /// Key sent with each product-information web service call, read from the myKey app
        /// setting.
        /// </summary>
        public Guid webServiceKey;

        /// <summary>
        /// Shared by the regex helpers and the scoring regexes: matching is case-insensitive, and
        /// '.' also matches newlines.
        /// </summary>
        public const RegexOptions Options = RegexOptions.IgnoreCase | RegexOptions.Singleline;
        /// <summary>
        /// Bounds each match made by TryRegexMatch, TestRegexMatch and TryRegexCollection; the
        /// static Regex calls in the scoring code run without it.
        /// </summary>
        private static TimeSpan RX_TIMEOUT = TimeSpan.FromSeconds(10);

        public MarketplaceCrawler(int sellerId)
        {
            this.sellerId = sellerId;
            // A missing or malformed myKey setting makes the Guid constructor throw, so
            // construction fails before any crawling.
            webServiceKey = new Guid(ConfigurationManager.AppSettings["myKey"]);
        }

        /// <summary>
        /// Scores how well page content matches catalog product productId. Agreement on
        /// manufacturer is required and gives 1 point. An exact primary part-number match adds 2,
        /// which reaches the threshold of 3. Otherwise, alternate part numbers and description
        /// clues add points, and a color check adds or removes one. A non-NEW listing is rejected,
        /// but a barcode match returns true before the condition is checked. mpParsedContent
        /// receives the page's parsed fields.
        /// </summary>
        public bool CheckContentForProductMatch(string mpProductContent, int productId, Retailer currentRetailer, ref ParsedContent parsedContent, ref ParsedContent mpParsedContent)
        {
            var matchLevel = 0;
            var productMfgPartNumber = string.Empty;
            var productColor = string.Empty;
            var mpProductColor = string.Empty;
            var mpProductMfgPartNumber = string.Empty;
            string mpProductMfgName = string.Empty;
            var productMfgName = string.Empty;
            var productPartNumbers = string.Empty;
            var shortDescription = string.Empty;

            var logger = new LogHelper();

            var pWS = new PLWS();
            Product productInformation = pWS.GetProductInformation(productId, webServiceKey);
            // Without catalog data nothing can be compared, so this throws instead of returning
            // false.
            if (productInformation == null) { throw new Exception($"Error obtaining product information from webservice for {currentRetailer.RetailerName}. Cannot continue Marketplace match"); }

            // Lowercased because the page's part number is also lowercased before the two are
            // compared.
            productMfgPartNumber = productInformation.ManufacturerPartNumber.ToLower();
            productMfgName = productInformation.Manufacturer.ManufacturerName;

            // Empty content leaves matchLevel at 0, so the method returns false.
            if (!string.IsNullOrEmpty(mpProductContent))
            {
                var mpParseManager = new ParseManager(currentRetailer.RetailerID, currentRetailer.RetailerName);
                mpParseManager.ParseDefinitions = currentRetailer.GetClonedActiveParseDefinitions();
                mpParseManager.Parse(mpProductContent);
                mpParsedContent = mpParseManager.GetParsedContent;

                var mpProductParseHelper = new ProductParseHelper();
                mpProductParseHelper.LoadData(mpParsedContent._ParsedContentData);

                mpProductMfgPartNumber = mpProductParseHelper.ManufacturerPartNumber.ToLower();
                mpProductMfgName = System.Web.HttpUtility.HtmlDecode(mpProductParseHelper.Manufacturer);
                productPartNumbers = mpProductParseHelper.Model.ToLower();
                shortDescription = mpProductParseHelper.ShortDescription;

                // The page barcode is used as a regex pattern against the catalog barcode, so it
                // counts when it occurs anywhere inside it. A hit returns at once and skips the
                // condition check.
                if (!string.IsNullOrEmpty(mpProductParseHelper.Barcode) && !string.IsNullOrEmpty(productInformation.Barcode) && Regex.IsMatch(productInformation.Barcode, mpProductParseHelper.Barcode, Options))
                {
                    return true;
                }

                if (!string.IsNullOrEmpty(mpProductMfgName))
                {
                    // This switch can raise matchLevel to at most 1; an empty page manufacturer or
                    // a miss here rejects the match.
                    switch (productMfgName)
                    {
                        // For this group, any of three things counts as a match. The full catalog
                        // name may appear in the page, or the page's manufacturer may be a
                        // substring of that name. Otherwise the page's manufacturer must contain a
                        // listed brand as a whole word, so "Selmer Paris" matches via "Selmer".
                        case "Conn-Selmer":
                            if (Regex.IsMatch(mpProductContent, productMfgName, Options) || Regex.IsMatch(productMfgName, Regex.Escape(mpProductMfgName), Options))
                            {
                                matchLevel++;
                            }
                            else
                            {
                                var availableNames = new List<string>()
                                {
                                    "Ludwig", "Yanagisawa", "Armstrong",
                                    "Bach", "Helleburg", "Holton",
                                    "Leblanc", "Musser", "Pbone", "Prelude", "Vito", "Conn", "Selmer"
                                };

                                var match = availableNames.Cast<string>().FirstOrDefault(x => mpProductMfgName.Equals(x.ToString()) || Regex.IsMatch(mpProductMfgName, $@"\b{x.ToString()}\b", Options));
                                matchLevel += string.IsNullOrEmpty(match) ? 0 : 1;
                            }
                            break;
                        case "GE":
                        case "General Electric":
                            // Either spelling on the page counts for either catalog spelling,
                            // compared without regard to case.
                            matchLevel += (mpProductMfgName.ToUpper().Equals("GE") || mpProductMfgName.ToUpper().Equals("GENERAL ELECTRIC")) ? 1 : 0;
                            break;
                        default:
                            // Needs the catalog manufacturer to appear in the page text and the
                            // two names to be exactly equal, with case counted.
                            matchLevel += (Regex.IsMatch(mpProductContent, Regex.Escape(productMfgName), Options) && mpProductMfgName.Equals(productMfgName)) ? 1 : 0;
                            break;
                    }

                    if (matchLevel < 1)
                    {
                        return false;
                    }
                }
                else { return false; }

                // Part-number scoring runs only when the page supplied a part number or a model.
                if (!string.IsNullOrEmpty(mpProductMfgPartNumber) || !string.IsNullOrEmpty(productPartNumbers))
                {
                    // An exact match lifts the score from 1 to 3, which skips both the alternate
                    // check and the color check.
                    matchLevel += productMfgPartNumber.Equals(mpProductMfgPartNumber) ? 2 : 0;

                    if (matchLevel <= 2)
                    {
                        // Each alternate can add 2 for an exact match and 2 more when equal after
                        // spaces, dots and commas are removed. It adds 1 when the page description
                        // holds it as a standalone token along with the manufacturer name. It adds
                        // 1 when it contains the page model as a standalone token. Example:
                        // alternate "AB 12.3" against page "ab123" gains 2 from normalizing alone,
                        // giving a score of 3.
                        foreach (_ManufacturerPartNumber productPartNumber in productInformation.AlternateManufacturerPartNumbers)
                        {
                            matchLevel += productPartNumber.ManufacturerPartNumber.ToLower().Equals(mpProductMfgPartNumber) ? 2 : 0;
                            matchLevel += Regex.Replace(productPartNumber.ManufacturerPartNumber.ToLower(), "[\\s\\.,]+", "", Options) == Regex.Replace(mpProductMfgPartNumber.ToLower(), "[\\s\\.,]+", "", Options) ? 2 : 0;
                            matchLevel += Regex.IsMatch(shortDescription, $@"(?<!\w){Regex.Escape(productPartNumber.ManufacturerPartNumber)}(?!\w)", Options) && Regex.IsMatch(shortDescription, Regex.Escape(productMfgName), Options) ? 1 : 0;
                            matchLevel += (Regex.IsMatch(productPartNumber.ManufacturerPartNumber, $@"(?<!\w){Regex.Escape(productPartNumbers)}(?!\w)", Options) && !string.IsNullOrWhiteSpace(productPartNumbers)) ? 1 : 0;

                            // Stops at the first alternate that lifts the score past 2.
                            if (matchLevel > 2) { break; }
                        }

                        // The color check runs only when the primary part number did not match,
                        // even if an alternate did.
                        productColor = CheckProductColorFromDescription(productInformation.ShortDescription);
                        mpProductColor = CheckProductColorFromDescription(shortDescription);

                        //Color check
                        if (!string.IsNullOrWhiteSpace(productColor) || !string.IsNullOrWhiteSpace(mpProductColor))
                        {
                            // Each description must contain the other's color as a whole word, or
                            // a point is lost. Catalog black against page white turns a score of 3
                            // into 2 and rejects the match.
                            matchLevel += (Regex.IsMatch(productInformation.ShortDescription, $@"\b{mpProductColor}\b", Options) && Regex.IsMatch(shortDescription, $@"\b{productColor}\b", Options)) ? 1 : -1;
                        }
                    }

                }

                // Any condition other than NEW zeroes the score, rejecting the listing whatever
                // else matched.
                if (!mpProductParseHelper.ProductConditionType.ToString().Contains("NEW")) { matchLevel = 0; }
            }

            return matchLevel >= 3;

        }

        /// <summary>
        /// Returns the palette color found in the last whitespace-separated word that names one, or
        /// empty if none does. "red and blue" gives "blue" because later words overwrite the
        /// result. Word boundaries let "black," count but not "blackberry".
        /// </summary>
        private string CheckProductColorFromDescription(string shortDescription)
        {
            var result = string.Empty;
            var productColors = new List<string>()
            { "black", "white", "blue", "yellow", "red", "orange", "purple", "green", "pink" };
            var splitDescription = shortDescription.Split();


            foreach (var word in splitDescription)
            {
                foreach (var color in productColors)
                {
                    if (Regex.IsMatch(word, $@"\b{color}\b", Options))
                    {
                        result = color;
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the trimmed named group, or the whole match when groupName is null; no match
        /// gives an empty string. A pattern that cannot compile throws from the constructor, which
        /// sits outside the try.
        /// </summary>
        public string TryRegexMatch(string regex, string input, string groupName)
        {
            string result = string.Empty;
            Regex rx = new Regex(regex, Options, RX_TIMEOUT);

            try
            {
                if (groupName != null)
                {
                    result = rx.Match(input).Groups[groupName].Value.Trim();
                }
                else
                {
                    result = rx.Match(input).Value.Trim();
                }
            }
            catch (RegexMatchTimeoutException)
            {
                // A timeout returns this text rather than empty, so callers receive it as if it
                // were the extracted value.
                result = "Code side regex match timed out";
            }
            return result;
        }

        public bool TestRegexMatch(string regex, string input)
        {
            bool result = false;
            Regex rx = new Regex(regex, Options, RX_TIMEOUT);
            try
            {
                result = rx.IsMatch(input);
            }
            catch (RegexMatchTimeoutException)
            {
                // A timeout reads the same as no match.
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Nothing is caught here, so a timeout reaches the caller. Because MatchCollection fills
        /// lazily, the timeout can surface while the caller enumerates.
        /// </summary>
        public MatchCollection TryRegexCollection(string regex, string input)
        {
            Regex rx = new Regex(regex, Options, RX_TIMEOUT);
            return rx.Matches(input);
        }

        /// <summary>
        /// Removes everything between angle brackets. Without Singleline the pattern cannot span a
        /// line break, so tags that run over several lines stay. Any exception, such as one from
        /// null input, returns the text unchanged.
        /// </summary>
        public string CleanRemoveHTMLTags(string oldText)
        {
            try
            {
                return Regex.Replace(oldText, @"<(.+?)>", "");
            }
            catch
            {
                return oldText;
            }

        }
    }
}
