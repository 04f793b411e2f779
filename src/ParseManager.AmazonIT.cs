/*
 * Reads one product page and records the seller's fields in _parsedContent, each as the seller ID
 * followed by "^" and the value. A no-offers check may first record a zero-price placeholder for
 * the fixed seller ID. The main block then resolves the seller through the shared cache and
 * extracts the page price through fallbacks. When the price is hidden, it posts an add-to-cart
 * form and scans the reply for a basket price. It then works out shipping, condition, stock text
 * and rebates, and writes the fields in one pass. Within these steps -1 means not found and 0
 * means free or hidden; failures are logged and reported through errorDescription rather than
 * thrown.
 */
using System;
using System.Data;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Text.RegularExpressions;
using System.Text;
using System.Diagnostics;
using System.Collections.Concurrent;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using WeldeMex.InternetDataAccess;
using WeldeMex.WelleRix;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Lib;
using WeldeMex.PSCommonLib.PSWS;
using WeldeMex.WelleRix.Lib;


using AngleSharp;
using AngleSharp.Dom;





namespace WeldeMex.WelleRix
{
    public partial class ParseManager
    {
        /// <summary>
        /// This Method Parses out the Item page from Amazon.it The Webdata is passed in and the Amazon AMPR Cache, the errorDesciption
        /// is an out parameter for errors that encompass the entire files
        /// </summary>
        /// <param name="webData">WebPage w/ complete Contents</param>
        /// <param name="errorDescription">A free format Error Description</param>
        /// <param name="AMPRCache">AMPR Cache</param>
        /// <param name="plpID">plpID</param>
        public void ParseAmazonITMarketplaceRetailers(String webData, out String errorDescription, ConcurrentDictionary<String, MarketPlaceSeller> AMPRCache
            , int plpID)
        {
            //initialize the variables
            errorDescription = string.Empty;
            // Working values for the record; prodID stays 0 until a seller is resolved, and that 0
            // is what the error log shows if resolution fails.
            string strRetailer = string.Empty;
            String AmazonData = string.Empty;
            decimal AmazonPrice = default(decimal);
            decimal BasketPrice = default(decimal);
            int prodID = 0;
            string strStockMessage = string.Empty;
            decimal AMREBATE1 = default(decimal);
            decimal AMREBATE2 = default(decimal);
            string dataToPost = string.Empty;
            string tempBasketPage = string.Empty;
            string auth = string.Empty;

            System.Text.StringBuilder str = new System.Text.StringBuilder();

            string strCondition = string.Empty;

            // Starts at -1 for not found; each later shipping fallback runs only while the value
            // is still below zero.
            decimal shippingLowPrice = Decimal.MinusOne;

            bool shipZeroClause = true;

            // Counts the seller blocks between the marker comments; only the count is used, to
            // tell whether the page lists any sellers at all.
            MatchCollection sellerMatches = Regex.Matches(webData, @"<!-- SELVERIA START MPSELLER.+?SELVERIA END MPSELLER -->", RegexOptions.IgnoreCase | RegexOptions.Singleline);

            // Both tests must hold: the no-offers paragraph is present and there are no seller
            // blocks. The non-short-circuit & evaluates both sides, which is harmless because
            // neither has side effects.
            if (Regex.IsMatch(webData, "<p class=\"a-size-medium\">\\s*(?<result>Al momento non ci sono offerte per questo prodotto).*?\\s*</p>", RegexOptions.IgnoreCase | RegexOptions.Singleline)
                & sellerMatches.Count == 0)
            {
                //set the Amazon Linking to 0

                strStockMessage = Regex.Match(webData, "<div id=\"availability\" class=\"a-section a-spacing-none\">\\s*<span class=\"[^\"]+\">\\s*(?<result>Attualmente non disponibile)(\\.)?\\s*</span>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
                // The placeholder is written only when the "currently unavailable" text is also
                // found; in every case the main block below still runs and can add its own
                // entries.
                if (!string.IsNullOrWhiteSpace(strStockMessage))
                {
                    // This is the same fixed ID the main block assigns to the house seller, so the
                    // placeholder entries attach to that seller with price 0, shipping 0 and
                    // condition NEW.
                    prodID = 1174536;
                    AmazonPrice = 0;
                    shippingLowPrice = decimal.Zero;
                    strCondition = "NEW";

                    _parsedContent.AddParsedContent(prodID.ToString() + "^" + AmazonPrice, ParseDefinitionFieldTypes.AMPRICE);
                    _parsedContent.AddParsedContent(prodID.ToString() + "^" + strStockMessage, ParseDefinitionFieldTypes.AMSTOCK);
                    _parsedContent.AddParsedContent(prodID.ToString() + "^" + shippingLowPrice, ParseDefinitionFieldTypes.SHIPPINGCOST);
                    _parsedContent.AddParsedContent(prodID.ToString() + "^" + strCondition, ParseDefinitionFieldTypes.PRODUCTCONDITION);
                    _parsedContent.AddParsedContent(prodID.ToString(), ParseDefinitionFieldTypes.AMPSELLERID);
                }
            }


            // The rest of the method is one try block, so any exception, including the two thrown
            // for a missing seller, skips every remaining field write.
            try
            {
                //pull data from previous page

                AmazonData = webData;
                string sAmazonSellerID = string.Empty;

                //try to get merchantSellerID from the webdata
                sAmazonSellerID = Regex.Match(AmazonData, "id=\"merchantID\" name=\"merchantID\" value=\"(?<result>.+?)\">", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();

                //retailer to be pulled
                strRetailer = Regex.Match(AmazonData, "<div id=\"merchant-info\" class=\"a-section a-spacing-base\">\\s*<span>Ships from and sold by (?<result>.+?)\\.</span>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();
                // When the "ships from and sold by" line is missing, the name is taken from the
                // tabular "Venditore" row instead.
                if (string.IsNullOrEmpty(strRetailer))
                {
                    strRetailer = Regex.Match(AmazonData, "<span class=\"[^\"]+\">Venditore</span>.+?<div class=\"[^\"]+\" tabular-attribute-name=\"Venditore\">.+?<div class=\"[^\"]+\">.+?<span class=\"[^\"]+\">(?<result>.+?)</span> ", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();
                }

                // A name matching this pattern, case-insensitively, is treated as the house seller
                // and gets a fixed name, ID and prodID without a cache lookup.
                if (Regex.IsMatch(strRetailer, "Amazon", RegexOptions.IgnoreCase))
                {
                    strRetailer = "Amazon (IT)";
                    sAmazonSellerID = "A11IL2PNWYJU7H";
                    prodID = 1174536;
                }
                else if (!string.IsNullOrWhiteSpace(sAmazonSellerID) && !string.IsNullOrWhiteSpace(strRetailer))
                {
                    // Only a third-party seller with both a non-blank ID and a non-blank name is
                    // resolved through the shared cache.
                    prodID = IdentifyAmazonMarketplaceSellerID(sAmazonSellerID, strRetailer, AMPRCache, CountryTypes.AMAZONITALY);
                }
                else
                {
                    // With no usable seller, nothing is recorded for this page apart from any
                    // placeholder written above.
                    throw new Exception("AmazonSellerID or AmazonSellerName may be null");
                }

                // A lookup result of zero or below is treated as not found.
                if (prodID <= 0)
                {
                    throw new Exception("Could not find sellerID");
                }
                string basketItemTitle = string.Empty;


                //AMAZON PRICE

                try
                {
                    // Takes the text after "priceAmount": up to the next comma. For example,
                    // "priceAmount":12.5, yields 12.5. Text that does not parse sets -1.
                    if (!decimal.TryParse(Regex.Match(webData, "\"priceAmount\":(?<result>.+?),", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out AmazonPrice))
                    {
                        AmazonPrice = decimal.MinusOne;
                    }

                    // The fallback reads displayPrice, taking the number before the whitespace and
                    // euro sign.
                    if (AmazonPrice == decimal.MinusOne)
                    {
                        //try parsing euro price
                        basketItemTitle = Regex.Match(AmazonData, "\"displayPrice\":\"(?<result>.+?)\\s+€\",", RegexOptions.IgnoreCase).Groups["result"].Value;
                        if (!string.IsNullOrWhiteSpace(basketItemTitle))
                        {
                            // The stored price is the value returned by
                            // CurrencyHelper.ConvertEuroToDollar, not the raw euro figure.
                            AmazonPrice = CurrencyHelper.ConvertEuroToDollar(basketItemTitle);
                        }
                        else
                        {
                            AmazonPrice = decimal.MinusOne;
                        }
                    }

                    // The "price not displayed" text overrides any value found to 0, which makes
                    // the add-to-cart step below eligible.
                    if (Regex.IsMatch(AmazonData, @"(?<result>price not displayed)", RegexOptions.IgnoreCase))
                    {
                        AmazonPrice = decimal.Zero;
                    }
                }
                catch
                {
                    // Any exception in the price steps leaves the price at -1, which still allows
                    // the add-to-cart step.
                    AmazonPrice = decimal.MinusOne;
                }


                //try to get the basket price
                if (AmazonPrice <= decimal.Zero && Regex.IsMatch(AmazonData, @"(?<result><span>Add to cart to see price\.<span class=""tiny"">)", RegexOptions.IgnoreCase))
                {
                    // Set the url and receiving vars
                    String url = "http://www.amazon.it/gp/legacy-handle-buy-box.html";
                    // This block runs only when the price is 0 or -1 and the page shows the
                    // add-to-cart hint. The hidden field names are taken from the double-quoted
                    // markup first and the single-quoted markup second.
                    var offeringValue = "1";
                    var offeringID = Regex.Match(AmazonData, "<input type=\"hidden\" name=\"(?<result>offering-id.+?)\" value=\"1\".*?>", RegexOptions.IgnoreCase).Groups["result"].Value.ToString();
                    if (string.IsNullOrEmpty(offeringID))
                    {
                        offeringID = "offeringID.1";
                        offeringValue = Regex.Match(AmazonData, "<input type='hidden' name='offeringID.1' value='(?<result>.+?)'>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString();
                    }
                    var metricASIN = Regex.Match(AmazonData, "<input type=\"hidden\" name=\"(?<result>metric-asin.+?)\" value=\"1\".*?>", RegexOptions.IgnoreCase).Groups["result"].Value.ToString();
                    if (string.IsNullOrEmpty(metricASIN))
                    {
                        metricASIN = Regex.Match(AmazonData, "<input type='hidden' name='(?<result>metric-asin.+?)' value='1'>", RegexOptions.IgnoreCase).Groups["result"].Value.ToString();
                    }
                    var storeName = HttpUtility.UrlEncode(Regex.Match(AmazonData, "<input type=\"hidden\" name=\"store-name\" value=\"?(?<result>[^\">]*)", RegexOptions.IgnoreCase).Groups["result"].Value.ToString());

                    // Set the postData string
                    str.Append("coliid=&");
                    // The body takes the form
                    // coliid=&colid=&<offering>=<value>&<metric>=1&store-name=<s>&submit.add-to-cart.x=16&submit.add-to-cart.y=5.
                    // The store name is URL encoded; the single-quoted offering value is sent as the page
                    // gives it, already URL encoded.
                    str.Append("colid=&");
                    str.Append(offeringID);
                    str.Append("=" + offeringValue + "&");
                    str.Append(metricASIN);
                    str.Append("=1&");
                    str.Append("store-name=");
                    str.Append(storeName);
                    str.Append("&submit.add-to-cart.x=16&submit.add-to-cart.y=5");


                    dataToPost = str.ToString();

                    // Try to get the content of the offering url.
                    int retryCnt = 0;
                    // Posts at most three times and stops early once the reply lacks "your
                    // shopping cart is empty". auth is passed by ref, so whatever one call leaves
                    // in it is sent again on the retry.
                    do
                    {
                        retryCnt++;
                        tempBasketPage = WebAccess.GetWebData(url, dataToPost, 2, ref auth, "POST", string.Empty, ParsePageTypes.BASKET);
                    }
                    while (retryCnt < 3 && Regex.IsMatch(tempBasketPage, @"your shopping cart is empty", RegexOptions.IgnoreCase));

                    //try to get the basket price
                    if (BasketPrice <= decimal.Zero)
                    {
                        // Each pattern is tried only while the basket price is still zero or
                        // below, so the first positive match wins and the order sets priority.
                        // Zero is the default passed to SafeCast.GetValue.
                        BasketPrice = SafeCast.GetValue(Regex.Match(tempBasketPage, @"<td.+?>Your current subtotal:</td>\n\s+?<td.+?class=small>\$(?<result>.+?)</td>", RegexOptions.IgnoreCase).Groups["result"].Value, Decimal.Zero);
                    }
                    if (BasketPrice <= decimal.Zero)
                    {
                        BasketPrice = SafeCast.GetValue(Regex.Match(tempBasketPage, @"<b>Subtotal: <b class=""price"">\n\$(?<result>.+?)\n</b></b><br", RegexOptions.IgnoreCase).Groups["result"].Value, Decimal.Zero);
                    }
                    if (BasketPrice <= decimal.Zero)
                    {
                        BasketPrice = SafeCast.GetValue(Regex.Match(tempBasketPage, @"<b>Subtotal: <b class=""price"">\n\$(?<result>.+?)</b></b><br", RegexOptions.IgnoreCase).Groups["result"].Value, Decimal.Zero);
                    }
                    if (BasketPrice <= decimal.Zero)
                    {
                        BasketPrice = SafeCast.GetValue(Regex.Match(tempBasketPage, "Seller's Price:<span class=\"price\"><b>\\$(?<result>.+?)</b>", RegexOptions.IgnoreCase).Groups["result"].Value, Decimal.Zero);
                    }
                    if (BasketPrice <= decimal.Zero)
                    {
                        BasketPrice = SafeCast.GetValue(Regex.Match(tempBasketPage, ">Your current subtotal:</span></td>\\s*\n\\s*<td class=\"tiny\" align=\"right\" style=\"min-width:\\d{1,3}px width:10%\"><span class=\"numbers\">\\$(?<result>.+?)</span></td>", RegexOptions.IgnoreCase).Groups["result"].Value, Decimal.Zero);
                    }
                    if (BasketPrice <= decimal.Zero)//upgrade on 4_27 
                    {
                        BasketPrice = SafeCast.GetValue(Regex.Match(tempBasketPage, @"<span class=""price""><b>\$(?<result>.+?)</b></span><br /><span class=""tiny"">\-\s*quantity:\s*1</span><br />", RegexOptions.IgnoreCase).Groups["result"].Value, Decimal.Zero);
                    }
                    if (BasketPrice <= decimal.Zero)//upgrade on 4_27
                    {
                        // As a last resort, the generic price-only extractor is run over the whole
                        // basket reply.
                        BasketPrice = SafeCast.GetValue(ParseOutProductData(tempBasketPage, 2, WeldeMex.PSCommonLib.Types.RegularExpressionTypes.PRICEONLY), Decimal.Zero);
                    }
                    //if nothing is found then there is a problem with the parse and we should send an email for examination
                    if (BasketPrice <= decimal.Zero)
                    {
                        // The e-mail carries the full basket reply and the original page. The
                        // crawler ID and SMTP server come from app settings, with fallbacks.
                        // Parsing then continues, and the basket price is simply not written.
                        EmailHelper.SendEmail(string.Format("Crawler Parse Error seller:{0} plpID:{1}", prodID, plpID)
                            , string.Format("Error pulling price from basketPage at Amazon at Crawler.ParseManager." +
                            "ParseAmazonMarketPlaceRetailers sellerID:{1} crawlerID:{2} basketData:{0} webdata:{3}"
                            , tempBasketPage, prodID, SafeCast.GetValue(ConfigurationManager.AppSettings["crawlerID"], "UNKNOWN"), webData)
                            , "crawlerteam@company.example", "systems@company.example", SafeCast.GetValue(ConfigurationManager.AppSettings["SMTPServer"], "smtp.company.example"));
                    }

                }

                //get shipping
                string shippingInfo = string.Empty;
                // Shipping is taken from the first source that gives a value; an exception at this
                // stage resets it to -1 rather than aborting the page.
                try
                {
                    shippingInfo = Regex.Match(AmazonData, @"<div class=""shipping_block""><span class=""price_shipping"">\+ (?<result>.+?)</span><span class=""word_shipping"">envío</span></div>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString();
                    // Removes the EUR label so that only the amount is left for conversion.
                    shippingInfo = shippingInfo.Replace("EUR", string.Empty);

                    if (string.IsNullOrEmpty(shippingInfo))
                    {
                        shippingInfo = Regex.Match(AmazonData, "data-csa-c-delivery-price=\"a (?<result>.+?)\u00A0€\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim();
                    }

                    // A blank result keeps the -1 not-found value, so the later fallbacks still
                    // run.
                    if (string.IsNullOrWhiteSpace(shippingInfo))
                    {
                        shippingLowPrice = Decimal.MinusOne;
                    }
                    else
                    {
                        shippingLowPrice = CurrencyHelper.ConvertEuroToDollar(shippingInfo);
                    }
                }
                catch
                {
                    shippingLowPrice = Decimal.MinusOne;
                }

                //shipping for the free shipping thing
                if (shippingLowPrice < decimal.Zero)
                {
                    // The bold text after "&" is lowercased and compared with "free shipping"; an
                    // exact match sets shipping to 0.
                    if (Regex.Match(AmazonData, @"<span class=('|"")a-color-secondary('|"")>\s*?&\s*?<b>(?<result>.+?)</b>.", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString().ToLower().Equals("free shipping"))
                    {
                        shippingLowPrice = Decimal.Zero;
                    }
                }

                if (shippingLowPrice < decimal.Zero)
                {
                    try
                    {
                        // The offer-list shipping price is captured as digits, dots and commas
                        // only.
                        shippingInfo = Regex.Match(AmazonData, "<span class=\"olpShippingPrice\">\\s*EUR\\s*(?<result>[0-9\\.,]+?)</span>", RegexOptions.IgnoreCase).Groups["result"].Value.ToString().Trim();

                        if (!string.IsNullOrWhiteSpace(shippingInfo))
                        {
                            shippingLowPrice = shippingInfo == "Spedizione gratuita" ? Decimal.Zero : CurrencyHelper.ConvertEuroToDollar(shippingInfo);
                        }
                        else
                        {
                            shippingLowPrice = Decimal.MinusOne;
                        }

                    }
                    catch
                    {
                        shippingLowPrice = Decimal.MinusOne;
                    }
                }

                // This link text overrides any shipping value found earlier, setting it to 0 even
                // when a positive cost was read.
                if (Regex.IsMatch(AmazonData, "Consegna senza costi aggiuntivi</a>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
                {
                    shippingLowPrice = Decimal.Zero;
                }


                //product condition
                strCondition = Regex.Match(AmazonData, "\"buyingOptionType\":\"(?<result>.+?)\"").Groups["result"].Value.ToString().Trim().Replace("\n", string.Empty);
                // The buyingOptionType value, with newlines removed and runs of whitespace
                // collapsed to single spaces, is stored as the condition.
                strCondition = Regex.Replace(strCondition, @"\s{2,}", " ");



                //stock message
                strStockMessage = Regex.Match(AmazonData, "<div id=\"availability\" class=\"a-section a-spacing-base.+?<span class=\"[^\"]+\">\\s*(?<result>.+?)\\s*</span>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
                // Cleans the availability text in order: newlines, then HTML comments, then tags,
                // then repeated whitespace.
                strStockMessage = Regex.Replace(strStockMessage, @"\n", string.Empty).Trim();
                strStockMessage = CleanRemoveHtmlComments(strStockMessage);
                strStockMessage = CleanRemoveHtmlTags(strStockMessage).Trim();
                strStockMessage = Regex.Replace(strStockMessage, @"\s{2,}", " ");


                //Amazon Rebates
                if (prodID == 1174536)
                {
                    // For the house seller, two rebate patterns are tried in order; the second is
                    // tried only when the first gives nothing positive. Each pattern is matched
                    // twice, once to test for a value and once to parse it.
                    string pattern = @"<b>Mail-In Rebate:.{0,1}</b>.{0,1}See our <a .+?>special offer and get <{0,1}.*?>{0,1}\$(?<result>.+?)</.*?>\s{0,1}back</a> when you buy this product from Amazon\.ca</li";

                    if (!string.IsNullOrWhiteSpace(Regex.Match(AmazonData, pattern, RegexOptions.IgnoreCase).Groups["result"].Value))
                    {
                        if (!decimal.TryParse(Regex.Match(AmazonData, pattern, RegexOptions.IgnoreCase).Groups["result"].Value, out AMREBATE1))
                        {
                            AMREBATE1 = 0;
                        }
                    }
                    else
                    {
                        AMREBATE1 = 0;
                    }

                    if (AMREBATE1 <= 0)
                    {
                        pattern = @"Mail-In Rebate: See our <a href="".+?"">special offer and get <span class=""price"">\$(?<result>.+?)</span> back</a> when you buy this product from Amazon.ca";
                        if (!string.IsNullOrWhiteSpace(Regex.Match(AmazonData, pattern, RegexOptions.IgnoreCase).Groups["result"].Value))
                        {
                            if (!decimal.TryParse(Regex.Match(AmazonData, pattern, RegexOptions.IgnoreCase).Groups["result"].Value, out AMREBATE1))
                            {
                                AMREBATE1 = 0;
                            }
                        }
                        else
                        {
                            AMREBATE1 = 0;
                        }
                    }
                }
                else
                {
                    // For other sellers, the amount between "Rebates:</b> $" and "rebate" is used,
                    // and 0 is used when it is missing or does not parse.
                    string pattern = @"Rebates:</b> \$(?<result>.+?) rebate";
                    var matchResult = Regex.Match(AmazonData, pattern, RegexOptions.IgnoreCase).Groups["result"].Value;
                    if (string.IsNullOrWhiteSpace(matchResult))
                    {
                        AMREBATE1 = 0;
                    }
                    else if (!decimal.TryParse(matchResult, out AMREBATE1))
                    {
                        AMREBATE1 = 0;
                    }
                }

                //now go to the parse Dictionary and update the Data to be correct
                if (AmazonPrice > decimal.Zero)
                {
                    // The page and basket prices are written only when positive, so the 0 and -1
                    // values are never recorded here.
                    _parsedContent.AddParsedContent(prodID.ToString() + "^" + AmazonPrice.ToString(), ParseDefinitionFieldTypes.AMPRICE);
                }
                if (BasketPrice > decimal.Zero)
                {
                    _parsedContent.AddParsedContent(prodID.ToString() + "^" + BasketPrice.ToString(), ParseDefinitionFieldTypes.BASKETPRICE);
                }
                if (AmazonPrice == decimal.MinusOne && BasketPrice == decimal.Zero)
                {
                    if (!shipZeroClause)
                    {
                        _parsedContent.AddParsedContent(prodID.ToString() + "^0", ParseDefinitionFieldTypes.AMPRICE);
                    }
                }
                // Stock, shipping and condition are always written, even when empty or -1.
                // Shipping uses the overload that takes the seller ID and the decimal separately.
                _parsedContent.AddParsedContent(prodID.ToString() + "^" + strStockMessage, ParseDefinitionFieldTypes.AMSTOCK);
                _parsedContent.AddParsedContent(prodID.ToString(), shippingLowPrice, ParseDefinitionFieldTypes.SHIPPINGCOST);
                _parsedContent.AddParsedContent(prodID.ToString() + "^" + strCondition, ParseDefinitionFieldTypes.PRODUCTCONDITION);

                // Rebates are written only when positive.
                if (AMREBATE1 > decimal.Zero)
                {
                    _parsedContent.AddParsedContent(prodID + "^" + AMREBATE1.ToString(), ParseDefinitionFieldTypes.AMREBATE1);
                }

                if (AMREBATE2 > decimal.Zero)
                {
                    _parsedContent.AddParsedContent(prodID + "^" + AMREBATE2.ToString(), ParseDefinitionFieldTypes.AMREBATE2);
                }

                // The seller ID entry is written last, after all of that seller's fields.
                _parsedContent.AddParsedContent(prodID.ToString(), ParseDefinitionFieldTypes.AMPSELLERID);
            }
            catch (Exception exe)
            {
                // The log line carries plpID and prodID; prodID is still 0 if the seller was not
                // resolved.
                WeldeMex.PSCommonLib.Log.LogController.LogFileLog(string.Format("Error while parsing data for plpID:{0} sellerID:{1}", plpID, prodID),
                    exe.ToString(), WeldeMex.PSCommonLib.Log.MessageType.ERROR);
                // The caller gets the message and stack trace through errorDescription, and the
                // method returns normally.
                errorDescription = exe.Message + " " + exe.StackTrace;
            }
        }
    }
}
