/*
 * Splits the page in webData into seller blocks bounded by SELVERIA START MPSELLER and SELVERIA END
 * MPSELLER comments. When there are none, it reads the single buy box of the whole page instead.
 * Each block then goes through a fixed order: seller ID, offer price, an optional cart post,
 * shipping, condition, stock text and rebate, and ends in one HandleAddParsedContent call; the
 * single-box paths write straight to _parsedContent instead. Numeric fields use -1 for "not found"
 * and 0 for a price the page hides. A failing block is logged and skipped, while a failure outside
 * the loop ends the method and is returned through errorDescription.
 */
using System;
using System.Data;
using System.Web.Services;
using System.Web;
using System.Configuration;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using AngleSharp.Dom;
using System.Data.Sql;
using System.Data.SqlClient;
using Newtonsoft.Json.Linq;
using PSWS = WeldeMex.PSCommonLib.PSWS;
using EmailHelper = WeldeMex.WelleRix.Lib.EmailHelper;
using SafeCast = WeldeMex.PSCommonLib.Lib.SafeCast;

using WeldeMex.PSCommonLib.Log;

using Types = WeldeMex.WelleRix.Types;

namespace WeldeMex.WelleRix
{
    public partial class ParseManager
    {
        /// <summary>
        /// Results are not returned but accumulate in the class field _parsedContent, so the caller
        /// reads them after the call; errorDescription stays empty on success. AMPRCache is only
        /// handed on to IdentifyAmazonMarketplaceSellerID, and plpID appears only in log and mail
        /// text.
        /// </summary>
        public void ParseAmazonESMarketplaceRetailers(string webData, out string errorDescription, System.Collections.Concurrent.ConcurrentDictionary<string, WeldeMex.WelleRix.Types.MarketPlaceSeller> AMPRCache, int plpID)
        {
            //5-14-09
            //This was tested against the following page sets:
            //http://www.amazon.es/Apple-iPod-Touch-16GB/dp/B003O5VAU2/ref=sr_1_8?ie=UTF8&s=electronics&qid=1355245242&sr=1-8#tabsetContent6
            //http://www.amazon.es/Microsoft-Windows-Home-Premium-Anual/dp/B008FTNKHA/ref=lp_284266031_1_4?s=software&ie=UTF8&qid=1355245668&sr=1-4

            errorDescription = string.Empty;

            // Holds the match for the offering field name in the cart-post path further down.
            Match productconditionregex;

            // Raw seller ID text taken from the markup; in the cart-post path the same variable is
            // reused to hold a form field name.
            string sellerIDValue = string.Empty;

            // Raw text of every marked seller block, in page order; its count decides which of the
            // branches below run.
            System.Collections.ArrayList parsedOutResultSet = new System.Collections.ArrayList();

            System.Text.RegularExpressions.Regex reg1;

            // The outer try covers block collection and both single-offer branches, so an
            // exception there skips every remaining step and only fills errorDescription.
            try
            {

                //get seller data

                //<!-- SELVERIA START MPSELLER 01041MBBDK9M6D7M1KDE -->  <TABLE CELLSPACING="0" CELLPADDING="4" BORDER="0" WIDTH="426"> <TR><TD BGCOLOR="#FF9900"    CLASS="resultsHeader" ALIGN="LEFT" VALIGN="CENTER" COLSPAN="4" NOWRAP=""> <!--Do not include a-link-normal here!--> <a name="refinements"> </a>Comprar nuevo: </TD></TR>  <TR><TD BGCOLOR="#FFFFFF"  valign=TOP wrap=true WIDTH="18%" ALIGN="CENTER">  <a href="/gp/aag/main/ref=lp_284266031_1_4?nodeId=545414&amp;ie=UTF8&amp;seller=01041MBBDK9M6D7M1KDE"><img align="center" src="http://ecx.images-amazon.com/images/G/30/nav/images/merchants/logos/amazones-logo._01041MBBDK9M6D7M1KDE_.gif" width="90" alt="SoluTelec" title="SoluTelec" border="0"></a>  </TD> <TD BGCOLOR="#FFFFFF" valign=TOP wrap=true WIDTH="55%">  <a href="/gp/aag/main/ref=lp_284266031_1_4?nodeId=545414&amp;ie=UTF8&amp;seller=01041MBBDK9M6D7M1KDE"><b>SoluTelec</b></a>  <ul><li> <FONT COLOR="#990000">**</FONT> <b>303 valoraciones</b> en los últimos 3 meses <FONT COLOR="#990000">**</FONT>Valoración al vendedore<img src="http://g-ecx.images-amazon.com/images/G/30/customer-reviews/star-4-0-sprite._V517196592_.gif" alt="(4 de 5 estrellas)" width="102" height="17" border="0"></li><li> Sólo aceptamos pagos en euros (€)</li><li> <b> 33% </b> de las transacciones son calificadas positivamente. </li><li><span id="priceblock_ourprice" class="a-size-base a-color-price olpCondWrapper">Condición del producto: Renovado con Amazon Espagna</span></li></ul> <ul><li> </li></ul> </TD>  <TD BGCOLOR="#FFFFFF"  nowrap ALIGN="LEFT" WIDTH="19%">  <span class="a-size-large a-color-price olpOfferPrice a-text-bold">EUR 74,98</span>  <li>Es una venta, en la que también recibirás un cupón amarillo Amazon.es Miles para acumular Puntos Miles en tu cuenta.</li></TD></TR><TR><TD BGCOLOR="#FFFFFF"  nowrap valign="TOP" ALIGN="CENTER"><!--Empty seller image column--></TD><TD  nowrap BGCOLOR="#FFFFFF" valign="TOP"> <span class="availability">  – Consulta los detalles para envíos a Suiza </span> Añadir a la cesta <form method="post" action="http://www.amazon.es/gp/legacy-handle-buy-box.html"> <input type="hidden" name="offering-id.1" value="LCDQ%2BSjj7PY0eWar2gPoir%2FKvFHp1l%2F}1S0WYlVe4y7E89j4iKUkyomF5BhIInU8' 3v5163n7l69D4kr0wPyfThinBuGMfXwbDmCXKQtBc0gy%2BswFahnlZQ2NUNpTi6N5jG%2FGfhbbE%3D"/>'; <input type="hidden" name="session-id" value="257-9895025-2046266"/>'; <input type="hidden" name="metric-asin.1" value="B008FTHXNY"/>'; <span class="buyingDetailsGridLeftItem  aokButtonPadding "><span class="a-button a-button-normal a-button-primary"><span class="a-button-inner"><input name="submit.add-to-cart" class="a-button-input" type="submit" value="Añadir a la cesta"><span class="a-button-text" aria-hidden="true"> Añadir a la cesta </span></span></span></span> </form>  </TD>  <TD  nowrap BGCOLOR="#FFFFFF" valign="TOP">  <!--Empty condition image--> </TD>  <TD  nowrap BGCOLOR="#FFFFFF" valign="TOP">  <ul class="bullets bulletsLoose">  <p class="olpSellerColumn a-spacing-none"><span class="a-list-item">  <span class="h3color tiny">+ €23,31 envío</span>  </span></p>  <span class="primeStore"> </span>   </ul></TD></TR><!-- SELVERIA END MPSELLER -->

                //<!-- SELVERIA START MPSELLER 03443AMXASO7JFSN73TZ -->  <TABLE CELLSPACING="0" CELLPADDING="4" BORDER="0" WIDTH="426"> <TR><TD BGCOLOR="#FF9900"    CLASS="resultsHeader" ALIGN="LEFT" VALIGN="CENTER" COLSPAN="4" NOWRAP=""> <!--Do not include a-link-normal here!--> Comprar nuevo: </TD></TR>    <TR><TD BGCOLOR="#FFFFFF"   valign=TOP wrap=true WIDTH="10%" ALIGN="CENTER"> <img align="center" src="http://g-ecx.images-amazon.com/images/G/30/nav/images/merchants/logos/amazon-logo._03443AMXASO7JFSN73TZ_.gif" width="90" alt="PCCOMPONENTES" title="PCCOMPONENTES" border="0">  </TD> <TD BGCOLOR="#FFFFFF" valign=TOP wrap=true WIDTH="55%"> <ul><li> <b>34 valoraciones</b> en los últimos 3 meses Valoración al vendedor<img src="http://g-ecx.images-amazon.com/images/G/30/customer-reviews/star-4-5-sprite.gif" alt="(4,5 de 5 estrellas)" width="100" height="17" border="0"></li><li> Sólo aceptamos pagos en euros (€)</li></ul> </TD>  <TD BGCOLOR="#FFFFFF"  nowrap ALIGN="LEFT" WIDTH="19%">  <span class="a-size-large a-color-price olpOfferPrice a-text-bold">EUR 67,56</span>    </TD></TR><TR><TD BGCOLOR="#FFFFFF"  nowrap valign="TOP" ALIGN="CENTER"><!--Empty seller image column--></TD><TD  nowrap BGCOLOR="#FFFFFF" valign="TOP"> <span class="availability">  En stock. Gastos de envío nacionales e internacionales  </span> Añadir a la cesta <form method="post" action="http://www.amazon.es/gp/legacy-handle-buy-box.html"> <input type="hidden" name="offering-id.1" value="ne6yTCscKJI0yaDld6a8rHLr3iZVUXp9MMLS5WIGOvzx4htpvH0eHUQJMmLP%2B7glD8IKr0p52bBXDAV7Vjx5MoItyLDX5BYds2rYY439b2%2BT7o4WYh%2FCz6F4h3OrhsDEBo8Nk4jcpo37H9Pn5KIAbfkrpwTlXPWxtsv9w0B8fWMV1Leh0N2k5Q%3D%3D"/>; <input type="hidden" name="session-id" value="257-9895025-2046266"/>; <input type="hidden" name="ASIN" value="B008DK0BJ8"/>; <input type="hidden" name="seller-id" value="A1W5NX9J41UPE8"/>; <span class="buyingDetailsGridLeftItem  aokButtonPadding "><span class="a-button a-button-normal a-button-primary"><span class="a-button-inner"><input name="submit.add-to-cart" class="a-button-input" type="submit" value="Añadir a la cesta"><span class="a-button-text" aria-hidden="true"> Añadir a la cesta </span></span></span></span> </form>  </TD> <input type='hidden' name='offeringID.1' value='ne6yTCscKJI0yaDld6a8rHLr3iZVUXp9MMLS5WIGOvzx4htpvH0eHUQJMmLP%2B7glD8IKr0p52bBXDAV7Vjx5MoItyLDX5BYds2rYY439b2%2BT7o4WYh%2FCz6F4h3OrhsDEBo8Nk4jcpo37H9Pn5KIAbfkrpwTlXPWxtsv9w0B8fWMV1Leh0N2k5Q%3D%3D'> <input type="hidden" name="metric-asin.1" value="B008DK0BJ8"> <input type="hidden" name="submit.add-to-cart.x" value="27"/> <input type="hidden" name="submit.add-to-cart.y" value="11"/> <input type="hidden" name="store-name" value="HardwareZone"> </form>  </TD> <TD  nowrap BGCOLOR="#FFFFFF" valign="TOP">   </TD>  <TD  nowrap BGCOLOR="#FFFFFF" valign="TOP">  <ul class="bullets bulletsLoose"> <p class="olpSellerColumn a-spacing-none"><span class="a-list-item"> <span class="h3color tiny">+ €18,71 envío</span> </span></p> <span class="primeStore"> </span>  </ul> </TD></TR>  <!-- SELVERIA END MPSELLER -->

                //Amazon.es is a fulfillment railed...but occasionally, if you take a look at the page, it will actually sell units out right from amazon with a different geographical marketplace seller name.
                //Let's try regex writing for that scenario and also for marketplace sellers that feature parseable patterns

                reg1 = new Regex("<\\!-- SELVERIA START MPSELLER.+?SELVERIA END MPSELLER -->", RegexOptions.IgnoreCase | RegexOptions.Singleline);

                // Attempt to match the regular expression patterns
                MatchCollection matches1 = reg1.Matches(webData);

                // Iterate through the matched strings and add them to the ArrayList
                foreach (Match matchedValue in matches1)
                {
                    // Each block is copied as its own string so the loop can run its patterns on
                    // one offer at a time, without markup from other offers matching.
                    parsedOutResultSet.Add(matchedValue.Value);
                }

                // These locals are shared by the single-offer branches and the per-block loop; the
                // loop resets them at the start of every block.
                int sellerID = 0;
                decimal price = 0;
                // Only the cart post fills this; it stays 0 for any offer that does not go through
                // that path.
                decimal basketPrice = 0;
                decimal shippingCost = 0;
                string availabilityStatement = string.Empty;
                string parsedContent = string.Empty;
                string productCondition = string.Empty;
                decimal rebate;
                // Filled only for blocks credited to seller 1396508, from the page-wide
                // struck-through price, and passed on with the other offer values.
                decimal commitedPrice;
                string url = string.Empty;
                string data = string.Empty;
                string response = string.Empty;
                // A new builder is made for every block, so a post body never carries the fields
                // of an earlier offer.
                StringBuilder dataBuilder;
                string basketData = string.Empty;
                string sellerName = string.Empty;


                //grade of product, e.g. renewed, used, etc
                //<span class="a-size-large a-color-price olpOfferPrice a-text-bold">EUR 167,10</span>

                string stringValue = string.Empty;
                string parsedseller = string.Empty;
                // -1 is the "shipping not found" value used throughout; 0 means a shipping cost
                // that was found and is free.
                shippingCost = decimal.MinusOne;  //default value
                productCondition = string.Empty;

                bool primeOnlySoldByAmazon = Regex.IsMatch(webData, "<span id=\"pantryPrimeMsgBB\" class=\"a-text-bold\">\\s*Este producto es exclusivo para miembros Prime\\.\\s*</span>", RegexOptions.IgnoreCase) &&
                    Regex.IsMatch(webData, "<div id=\"merchant-info\" class=\"[^\"]+\">\\s*Vendido y enviado por Amazon\\.\\s*</div>", RegexOptions.IgnoreCase);

                // No marked blocks means the page shows one buy box and no offer list, so seller,
                // shipping, condition, price and stock are all read from the whole page.
                if (matches1.Count == 0 && !primeOnlySoldByAmazon)
                {
                    //attempt to parse for single seller results
                    parsedseller = Regex.Match(webData, "<div class=\"tabular-buybox-text a-spacing-none\">.+?<span class=\"[^\"]+\">(?<result>.+?)</span>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim();

                    // The merchantID hidden input gives the raw seller ID that the cache lookup
                    // below needs; it is an empty string when the input is absent.
                    sellerIDValue = Regex.Match(webData, "id=\"merchantID\" name=\"merchantID\" value=\"(?<result>.+?)\">", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();

                    // A seller text containing "amazon" in any case, or a merchant-info div whose
                    // content starts with whitespace and then a span, is taken as the fixed
                    // "Amazon (ES)" seller with ID 1396508, and no cache lookup is made.
                    if (parsedseller.ToLower().Contains("amazon") || Regex.IsMatch(webData, "<div id=\"merchant-info\" class=\"a-section a-spacing-mini\">(?<result>\\s+)<span"))
                    {
                        parsedseller = "Amazon (ES)";
                        sellerID = 1396508;
                    }
                    else
                    {
                        // Every other seller is resolved from its raw ID and parsed name through
                        // the shared AMPRCache, for the Spain country type.
                        sellerID = IdentifyAmazonMarketplaceSellerID(sellerIDValue, parsedseller, AMPRCache, WeldeMex.PSCommonLib.PSWS.CountryTypes.Spain);
                    }


                    //<span class="a-size-base a-color-secondary">
                    //            Una tarifa de envío plana de 5,99 EUR por cada caja de Amazon. 
                    //            <a href="/gp/help/customer/display.html?ie=UTF8&amp;nodeId=1161216">Más información</a>
                    //        </span>

                    if (!decimal.TryParse(Regex.Match(webData, "<span class=\"a-size-base a-color-secondary\">\\s*Una tarifa de envío plana de (?<result>[\\d\\,]+) EUR por cada caja de Amazon").Groups["result"].Value.Replace(",", "."), out shippingCost))
                    {
                        // A captured amount such as "5,99" becomes "5.99" before decimal.TryParse
                        // reads it under the current culture. A failed parse leaves 0 in the out
                        // value, so the value is set back to -1 to keep its "not found" meaning.
                        shippingCost = decimal.MinusOne;
                    }

                    // The delivery-price attribute is tried only when the flat-rate text is absent
                    // or unreadable.
                    if (shippingCost == decimal.MinusOne)
                    {
                        //data-csa-c-delivery-price="por 4,99&nbsp;€"

                        string shippingCostString = Regex.Match(webData, "data-csa-c-delivery-price=\"por (?<result>.+?)\u00A0€\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim();

                        // An attribute such as "por 4,99 €", with a non-breaking space before the
                        // euro sign, yields "4,99"; an empty capture leaves shipping at -1.
                        if (!string.IsNullOrEmpty(shippingCostString))
                        {
                            try
                            {
                                // Any exception from CurrencyHelper.ConvertEuroToDollar is caught,
                                // so a bad amount only leaves shipping unknown and the
                                // single-offer parse continues.
                                shippingCost = CurrencyHelper.ConvertEuroToDollar(shippingCostString);
                            }
                            catch
                            {
                                shippingCost = decimal.MinusOne;
                            }
                        }
                    }



                    // The condition comes from the buyingOptionType value in the JSON text
                    // embedded in the page.
                    productCondition = Regex.Match(webData, "\"buyingOptionType\":\"(?<result>.+?)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;

                    if (string.IsNullOrEmpty(productCondition))
                    {
                        // A page without that value is recorded as NEW, so PRODUCTCONDITION always
                        // gets an entry in this branch.
                        productCondition = "NEW";
                    }

                    // The lazy capture stops at the first comma, so "priceAmount":74.35,"currency"
                    // gives "74.35", which is then parsed with the current culture.
                    if (!decimal.TryParse(Regex.Match(webData, "\"priceAmount\":(?<result>.+?),", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out price))
                    {
                        // TryParse writes 0 on failure, so the price is forced to -1 to keep "not
                        // found" apart from a real zero.
                        price = decimal.MinusOne;
                    }

                    // The lazy capture plus the optional period drops one trailing full stop, so
                    // "En stock." becomes "En stock"; a missing availability block gives an empty
                    // string.
                    availabilityStatement = Regex.Match(webData, "<div id=\"availability\" class=\"[^\"]+\">\\s*<span class=\"[^\"]+\">\\s*(?<result>.+?)(\\.)?\\s*</span>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim();

                    // Each entry joins the numeric seller ID and its value with a caret, such as
                    // "1396508^74.35". Unlike the members-only branch below, this branch writes
                    // the price even when it is -1.
                    _parsedContent.AddParsedContent(sellerID + "^" + price.ToString(), Types.ParseDefinitionFieldTypes.AMPRICE);
                    _parsedContent.AddParsedContent(sellerID + "^" + availabilityStatement, Types.ParseDefinitionFieldTypes.AMSTOCK);
                    // Shipping goes through the overload that takes the ID and the decimal
                    // separately, so a -1 is passed on as a number and not as text.
                    _parsedContent.AddParsedContent(sellerID.ToString(), shippingCost, Types.ParseDefinitionFieldTypes.SHIPPINGCOST);
                    _parsedContent.AddParsedContent(sellerID + "^" + productCondition, Types.ParseDefinitionFieldTypes.PRODUCTCONDITION);
                    // The seller entry carries only the ID, which records that this seller was
                    // found on the page.
                    _parsedContent.AddParsedContent(sellerID.ToString(), Types.ParseDefinitionFieldTypes.AMPSELLERID);


                }

                // When no blocks exist and the page shows both the members-only message and the
                // sold-and-shipped notice, this branch runs in place of the branch above and adds
                // the entries for seller 1396508.
                if (primeOnlySoldByAmazon && parsedOutResultSet.Count < 1)
                {
                    sellerID = 1396508;
                    // The condition is fixed to NEW here and is not read from the page.
                    productCondition = "NEW";

                    //<span id="priceblock_ourprice" class="a-size-large a-color-price">EUR 74,35</span>
                    Match priceMatch = Regex.Match(webData, "<span id=\"priceblock_ourprice\" class=\"[^\"]+\">EUR (?<euro>[\\d\\.]+),(?<pence>\\d+)</span>");
                    // The integer part has its thousands dots turned into commas and is joined to
                    // the cents with a period, so "EUR 1.299,95" becomes "1,299.95", which is read
                    // under the current culture. The TryParse result is ignored, so a failure
                    // leaves the price at 0.
                    decimal.TryParse(string.Format("{0}.{1}", priceMatch.Groups["euro"].Value.Replace(".", ","), priceMatch.Groups["pence"].Value), out price);

                    //<span class="a-size-base a-color-secondary">
                    //            Una tarifa de envío plana de 5,99 EUR por cada caja de Amazon. 
                    //            <a href="/gp/help/customer/display.html?ie=UTF8&amp;nodeId=1161216">Más información</a>
                    //        </span>

                    if (!decimal.TryParse(Regex.Match(webData, "<span class=\"a-size-base a-color-secondary\">\\s*Una tarifa de envío plana de (?<result>[\\d\\,]+) EUR por cada caja de Amazon").Groups["result"].Value.Replace(",", "."), out shippingCost))
                    {
                        // Same flat-rate shipping read as in the single-offer branch, with -1 when
                        // the text is missing or unreadable.
                        shippingCost = decimal.MinusOne;
                    }

                    // Unlike the single-offer pattern, this one stops at the first tag and the
                    // result is not trimmed, so the whitespace around the text is kept.
                    availabilityStatement = Regex.Match(webData, "<div id=\"availability\" class=\"[^\"]+\">\\s*<span class=\"[^\"]+\">(?<result>[^<]+)\\s*</span>\\s*</div>", RegexOptions.IgnoreCase).Groups["result"].Value;


                    // Only a positive price is recorded, so a 0 left by a failed parse adds no
                    // AMPRICE entry; stock, shipping, condition and seller are still added.
                    if (price > decimal.Zero)
                    {
                        _parsedContent.AddParsedContent(sellerID + "^" + price.ToString(), Types.ParseDefinitionFieldTypes.AMPRICE);
                    }
                    _parsedContent.AddParsedContent(sellerID + "^" + availabilityStatement, Types.ParseDefinitionFieldTypes.AMSTOCK);
                    _parsedContent.AddParsedContent(sellerID.ToString(), shippingCost, Types.ParseDefinitionFieldTypes.SHIPPINGCOST);
                    _parsedContent.AddParsedContent(sellerID + "^" + productCondition, Types.ParseDefinitionFieldTypes.PRODUCTCONDITION);
                    _parsedContent.AddParsedContent(sellerID.ToString(), Types.ParseDefinitionFieldTypes.AMPSELLERID);

                }


                // Each marked block is handled as a separate offer. A failure in one block is
                // logged by the catch at the end of the loop, and the loop goes on with the next
                // block.
                if (parsedOutResultSet.Count > 0)
                {
                    for (int i = 0; i < parsedOutResultSet.Count; i++)
                    {
                        try
                        {

                            // The block text is the input for most patterns below; the few reads
                            // that need page-wide values use webData instead.
                            parsedContent = parsedOutResultSet[i].ToString().Trim();
                            // Every per-offer value is reset so nothing carries over from the
                            // previous block. Shipping ends at -1 because the later assignment
                            // overrides the 0.
                            commitedPrice = 0;
                            price = 0;
                            basketPrice = 0;
                            shippingCost = 0;
                            sellerID = 0;
                            sellerIDValue = string.Empty;
                            parsedseller = string.Empty;
                            sellerName = string.Empty;
                            rebate = 0;
                            dataBuilder = new StringBuilder();
                            productCondition = string.Empty;
                            shippingCost = decimal.MinusOne;
                            availabilityStatement = string.Empty;


                            // Seller identification has its own catch. Any exception here,
                            // including the one thrown for an unnamed seller, clears sellerIDValue
                            // and leaves sellerID at 0. The seller check below then throws, and
                            // the block is logged and skipped.
                            try
                            {
                                // The first choice is a seller= parameter of 6 to 20 letters or
                                // digits that ends at a closing quote, as in the seller links of
                                // the sample markup above.
                                sellerIDValue = Regex.Match(parsedContent, "seller=(?<result>[0-9a-z]{6,20})\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();

                                // Each later ID pattern runs only while all earlier ones gave
                                // nothing, so the first markup that matches wins.
                                if (sellerIDValue == string.Empty)
                                {
                                    // <img align="center" src="http://g-ecx.images-amazon.com/images/G/30/nav/images/merchants/logos/0117BU2QD9C699A6FMEW_.gif" width="90" alt="LG Electronics USA" title="LG Electronics USA" border="0">
                                    sellerIDValue = Regex.Match(parsedContent, "logo._(?<result>[0-9a-z]{6,20})_.gif\" width=\"90\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();
                                }

                                if (sellerIDValue == string.Empty)
                                {
                                    //try using the logo image
                                    sellerIDValue = Regex.Match(parsedContent, "merchants/logos/amazones-logo._(?<result>[0-9a-z]+?)_\\.gif\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();
                                }


                                if (string.IsNullOrEmpty(sellerIDValue))
                                {
                                    //using a different page layout seller=A2R55VMXN1HI7O&amp;
                                    sellerIDValue = Regex.Match(parsedContent, "seller=(?<result>[0-9a-z]{6,20})&amp;", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();
                                }

                                // The last resort takes the image path of an img tag that closes
                                // with " />" and has alt and title attributes. The result can then
                                // hold slashes, dashes and percent signs from the path, not just a
                                // bare seller code.
                                if (string.IsNullOrEmpty(sellerIDValue))
                                {
                                    //attempt to parse for an alternative ad served markup style
                                    //<img align="center" src="http://ecx.images-amazon.com/images/I/11Y15WhkaLL.png" width="90" alt="PC Household Co.,Ltd." title="PC Household Co.,Ltd." border="0"> 
                                    //ecx.images-amazon.com/images/I/11Y15WhkaLL.png
                                    sellerIDValue = Regex.Match(parsedContent, "ecx\\.images\\-amazon\\.com/images/[0-9a-z]/(?<result>([0-9a-z\\-_/]+._[0-9a-z]+?_)|([0-9a-z\\-%/])+)\\.(gif|jpg|jpeg|bmp|tif|tiff|png)\"(\\s*(width|height)=\"\\d+\")*\\s*alt=\".+?\"\\s*title=\".+\"(\\s*(width|height)=\"\\d+\")*\\s*border=\"0\" />", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();

                                }


                                // The seller name is taken from the alt text of a merchant-logo
                                // image; the pattern needs the tag to end with a space and "/>".
                                parsedseller = Regex.Match(parsedContent, "ecx\\.images-amazon\\.com/images/[0-9a-z]/\\d+/merchants/logos/(([0-9a-z\\-_]+._[0-9a-z]+?_)|([0-9a-z\\-%])+)\\.(gif|jpg|jpeg|bmp|tif|tiff|png)\"(\\s*width=\"\\d+\")*\\s*alt=\"(?<result>.+?)\"(\\s*height=\"\\d+\")*\\s*border=\"0\" />", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();

                                if (parsedseller == string.Empty)
                                {
                                    // The next try is the link text after a seller= parameter,
                                    // optionally in bold; a name with characters outside the
                                    // listed set gives no match.
                                    parsedseller = Regex.Match(parsedContent, "seller=[0-9a-z]+\">(<b>)?(?<result>[0-9a-z\\s\\w\\-_,\\.!'/&]+?)(</b>)?</a>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();

                                }

                                if (parsedseller == string.Empty)
                                {
                                    // Layout with a "Vendedor:" header followed by a bold link.
                                    parsedseller = Regex.Match(parsedContent, "<div class=\"seller\"><span class=\"sellerHeader\">Vendedor:</span> <a href=\"/.+\"><b>(?<result>.+?)</b></a></div>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();
                                }

                                //this may need to be needed if the seller attribute is once again in the results
                                //it's a false assumption, but should yield better results overall

                                if (parsedseller == string.Empty)
                                {
                                    //attempt to parse for an alternative ad served markup style
                                    //<img align="center" src="http://ecx.images-amazon.com/images/I/11Y15WhkaLL.png" width="90" alt="PC Household Co.,Ltd." title="PC Household Co.,Ltd." border="0"> 
                                    //ecx.images-amazon.com/images/I/11Y15WhkaLL.png
                                    parsedseller = Regex.Match(parsedContent, "ecx\\.images\\-amazon\\.com/images/[0-9a-z]/(([0-9a-z\\-_/]+._[0-9a-z]+?_)|([0-9a-z\\-%/])+)\\.(gif|jpg|jpeg|bmp|tif|tiff|png)\"(\\s*(width|height)=\"\\d+\")*\\s*alt=\"(?<result>.+?)\"\\s*title=\".+\"(\\s*(width|height)=\"\\d+\")*\\s*border=\"0\" />", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();

                                }

                                // A block that contains this image token anywhere is assigned to
                                // the fixed "Amazon (ES)" seller 1396508, overriding whatever ID
                                // and name were parsed above.
                                if (Regex.IsMatch(parsedContent, "01wAQlVb5sL", RegexOptions.IgnoreCase))
                                {
                                    parsedseller = "Amazon (ES)";
                                    sellerIDValue = "01wAQlVb5sL";
                                    sellerID = 1396508;
                                }
                                else if (sellerIDValue != string.Empty && sellerID <= 0 && parsedseller != string.Empty)
                                {
                                    // The cache lookup needs both an ID and a name. sellerID is
                                    // still 0 at this point because it was reset for this block.
                                    sellerID = IdentifyAmazonMarketplaceSellerID(sellerIDValue, parsedseller, AMPRCache, WeldeMex.PSCommonLib.PSWS.CountryTypes.Spain);
                                }


                                // An ID with no name and no resolved seller is treated as an
                                // error, which the catch below turns into an empty ID.
                                if (!string.IsNullOrEmpty(sellerIDValue) && sellerID <= 0 && string.IsNullOrEmpty(parsedseller))
                                {
                                    throw new Exception("Seller name could not be identified");
                                }

                                // A block with neither ID nor name reaches here with 0 and is
                                // marked -1. Only -1 can be rescued by the no-new-listing check
                                // below, so blocks that failed inside the try stay at 0.
                                if (sellerID == 0)
                                {
                                    sellerID = -1;
                                }



                            }
                            catch
                            {
                                // sellerID is not touched here, so a block that failed during
                                // identification reaches the seller check with 0 and is skipped.
                                sellerIDValue = string.Empty;
                            }


                            //FIRST! does this item require a visit to the basket page to get the "real" price for product AMSELLERID^AMPRICE?

                            if (Regex.IsMatch(parsedContent, "Lo sentimos. No hay ningún Nuevo listado para", RegexOptions.IgnoreCase) && sellerID == -1)
                            {
                                parsedseller = "Amazon (ES)";
                                sellerIDValue = "01wAQlVb5sL";
                                sellerID = 1396508;
                            }

                            // For seller 1396508 a committed price is read from the whole product
                            // page, not from the block, so every block credited to this seller
                            // gets the same value.
                            if (sellerID == 1396508)
                            {
                                //attempt to identify price value from page

                                try
                                {
                                    // The first try is the struck-through sale price next to
                                    // "Precio:", where "EUR 74,35" gives "74,35".
                                    string parsedPriceValue = Regex.Match(webData, "Precio:</td>\\s*<td class=\"a-span12\">\\s*<span id=\"priceblock_saleprice\" class=\"a-size-base a-color-base a-text-strike\">EUR\\s*(?<result>[\\d,\\.]+)<", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;

                                    // The recommended struck-through price is used when the first
                                    // capture is empty or blank.
                                    parsedPriceValue = string.IsNullOrWhiteSpace(parsedPriceValue) ? Regex.Match(webData, "Precio recomendado:</td>\\s*<td class=\"a-span12 a-color-secondary a-size-base\">\\s*<span class=\"a-text-strike\"> EUR\\s*(?<result>[\\d,\\.]+)<", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value : parsedPriceValue;

                                    // When both patterns fail, the empty string goes to
                                    // CurrencyHelper.ConvertEuroToDollar unchanged; any exception
                                    // from it leaves the committed price at -1.
                                    commitedPrice = CurrencyHelper.ConvertEuroToDollar(parsedPriceValue);


                                }
                                catch
                                {
                                    commitedPrice = decimal.MinusOne;
                                }
                            }

                            // Any block still without a positive seller ID is abandoned here,
                            // before price and shipping are read. The loop's catch logs it with
                            // sellerID 0 or -1.
                            if (sellerID <= 0)
                            {
                                throw new Exception("Seller could not be identified!");
                            }


                            // Cleared so that a capture from the previous block can never be taken
                            // as this block's price.
                            stringValue = string.Empty;

                            //99.00;  old parse
                            //first try to gather a price value from the page html
                            try
                            {
                                //<span class="a-size-large a-color-price olpOfferPrice a-text-bold">EUR 167,10</span>
                                //5-14-09; //<span class="a-size-large a-color-price olpOfferPrice a-text-bold">EUR 1.599,00 </span>

                                //<span class="a-size-large a-color-price olpOfferPrice a-text-bold">EUR 92,00 </span>
                                //<span class='a-size-large a-color-price olpOfferPrice a-text-bold'>EUR 239,97</span>
                                //<span class='a-size-large a-color-price olpOfferPrice a-text-bold'>EUR 132,60</span>

                                //old parsepattern;  we'll see if it can still work here
                                stringValue = Regex.Match(parsedContent, "<span class=('|\")a-size-large a-color-price olpOfferPrice a-text-bold('|\")>\\s*?EUR\\s*(?<result>[\\d,\\.]+?)\\s*?</span>", RegexOptions.IgnoreCase).Groups["result"].Value.ToString();

                                // -1 marks a block that shows no offer price in the olpOfferPrice
                                // span.
                                if (string.IsNullOrWhiteSpace(stringValue))
                                {
                                    price = decimal.MinusOne;
                                }
                                else
                                {
                                    // The captured text keeps its dots and commas as written, for
                                    // example "1.599,00" from "EUR 1.599,00 ", and the conversion
                                    // helper does all the number reading.
                                    price = CurrencyHelper.ConvertEuroToDollar(stringValue);
                                }

                                //stock out products with no listed price
                                //<td align="right" nowrap class="olpPriceColumn">
                                //    <span class="price  olpOfferPrice ">          <span class="olpOffer">Toner HP 'Oferta Asesor laser color magenta elite Pack' CC533A Capacidad de hasta 2800 páginas con una cobertura de página estándar al 5%.</span>          </span>
                                //</td>
                                if (Regex.IsMatch(parsedContent, "(?<result>price not displayed)", RegexOptions.IgnoreCase))
                                {
                                    // The "price not displayed" text overrides any parsed price
                                    // with 0. Like -1, this lets the cart-price path below run.
                                    price = 0;
                                }




                            }
                            catch
                            {
                                // A conversion error also leaves the price at -1, so the cart path
                                // can still run when its marker is present.
                                price = decimal.MinusOne;
                            }


                            //could be an unlisted price item...requiring cart basket view...this is a crappy thing for amazon to do when it is not necessary

                            //Add to cart to see price.

                            //<span> Add to cart to see price. <span class="tiny"> <form method="post" action="http://www.amazon.co.uk/gp/legacy-handle-buy-box.html"> <input type="hidden" name="coliid" value=""> <input type="hidden" name="colid" value=""> <input type="hidden" name="add-to-cart" value="1"> <input type="hidden" name="session-id" value="202-7904771-9001405"> <input type="hidden" name="offering-id.1" value="KwEDodPGKlcd7s%2FhD8Zai%2FdIpFKAtUctlOr%2BbCsn70UUaQGRVet3Tw%2B5e3CdsPtlD3MKpY29a7iucTB63HR5zLrfDFihkr2biGf65eVE%2B%2BWC5%2FRnx3qUMjq6AXtUDoYp">  <input type="hidden" name="metric-asin.1" value="B003NEWJQ0">  <span class="buyingDetailsGridLeftItem aokButtonNoPadding value"> <span class="buyingDetailsButtonGap"> &nbsp; </span> <span class="a-button a-button-normal a-button-primary"> <span class="a-button-inner"> <input name="submit.add-to-cart" class="a-button-input" type="submit" value="Añadir a la cesta"> <span class="a-button-text" aria-hidden="true"> Añadir a la cesta 

                            if (price <= 0 && Regex.IsMatch(parsedContent, "(?<result><span>Add to cart to see price\\.<span class=\"tiny\">)", RegexOptions.IgnoreCase))
                            {

                                // The cart is read by posting the hidden fields of the block's
                                // add-to-cart form to this endpoint, which is the form action in
                                // the sample markup.
                                url = "http://www.amazon.es/gp/legacy-handle-buy-box.html";


                                //from the basket we will then parse the subtotal from the shopping cart
                                //parse out form data

                                //extract offering id value
                                //<input type="hidden" name="offering-id.1" value="&#39;Krl+bnTAL6bL/2qHMb3Q7Fyuu+WQ4oB65oKP2jFS9ot5An1beffJY+pyY8145HSI8RPpjkiTMM/iyqLuIPUENJnL+ICrop+BEwnJLQEuFuxGn6jMcPf0QqLsmhF35Rgsb6WvZIhJooH6X+MswTsJlHjF9BTtnduqi/Q95T3GztZ+61wJQEEPUAW21hQQUNwgXHvJgnKvixUic7U0QJiCOx3gV9w3epMWXLZUK+lSsn5pEDMKHQKasDAOXVxc96obT0Nd+4asV63+aMyc5YEkLOl9fejfblkq+O0gh5lCrbUc=&#39;"/>
                                string offeringValue = "1";
                                productconditionregex = Regex.Match(parsedContent, "<input type=\"hidden\" name=\"(?<result>offering-id.+?)\" value=\"1\".*?>", RegexOptions.IgnoreCase);
                                // productCondition holds the name of the offering-id field whose
                                // value attribute is "1". The real condition is parsed into the
                                // same variable further down, after the post.
                                productCondition = productconditionregex.Groups["result"].Value.ToString();

                                // This pattern captures the value of a single-quoted offeringID.1
                                // input, and that value is then posted under the offeringID.1 name.
                                if (string.IsNullOrEmpty(productCondition))
                                {
                                    //<input type='hidden' name='offeringID.1' value='XXwKWOSzJXK%2FfTsx1SVAwbgVF7NvjRh783Flp%2FMY0aETO2ChsDOalpzuJoXIgd%2F6rFj4BJfBq5p1FrPJwnfO2Xob%2BIhbCsHkme7w4m2ELLJ7ShdPRop0QrzJ093xi7No3bJ9pyAWrQkdLNLF%2FmbgKMfYy9fD44emMM7S8HXHo%2FzHm9%2BsY4mK1Bd4yd%2Bomw1QNWHL3UIT4VPlM9riqlux8%2Bl0hmOskhfVVFI0SHt6jFDAdUOFCGm4%2B%2FwQYfB3%2Fd1eF9bV8qjoMwR0UdbxXiUS7kBykKDVHdep9wxPmV4vYTNLw%3D%27'>
                                    productCondition = "offeringID.1";
                                    offeringValue = Regex.Match(parsedContent, "<input type='hidden' name='offeringID.1' value='(?<result>.+?)'>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString();
                                }

                                //<input type="hidden" name="metric-asin.1" value="B008KNWAUG">

                                //old parse pattern
                                sellerIDValue = Regex.Match(parsedContent, "<input type=\"hidden\" name=\"(?<result>metric-asin.+?)\" value=\"1\".*?>", RegexOptions.IgnoreCase).Groups["result"].Value.ToString();

                                // sellerIDValue likewise holds the metric-asin field name here,
                                // first from a double-quoted input and then from a single-quoted
                                // one.
                                if (string.IsNullOrEmpty(sellerIDValue))
                                {
                                    //<input type='hidden' name='metric-asin.1' value='1'>
                                    sellerIDValue = Regex.Match(parsedContent, "<input type='hidden' name='(?<result>metric-asin.+?)' value='1'>", RegexOptions.IgnoreCase).Groups["result"].Value.ToString();
                                }

                                //5-13-14 case 40137603 onward
                                parsedseller = HttpUtility.UrlEncode(Regex.Match(parsedContent, "<input type=\"hidden\" name=\"store-name\" value=\"?(?<result>[^\">]*)", RegexOptions.IgnoreCase).Groups["result"].Value.ToString());


                                //create raw post data
                                dataBuilder.Append("coliid=&");
                                // The body takes the form "coliid=&colid=&<offering field>=<value>&<asin
                                // field>=1&store-name=<name>&submit.add-to-cart.x=16&submit.add-to-cart.y=5".
                                // The store name is captured without quotes and URL encoded.
                                dataBuilder.Append("colid=&");
                                dataBuilder.Append(productCondition);
                                dataBuilder.Append("=" + offeringValue + "&");
                                dataBuilder.Append(sellerIDValue);
                                dataBuilder.Append("=1&");
                                dataBuilder.Append("store-name=");
                                dataBuilder.Append(parsedseller);
                                // The submit.add-to-cart.x and .y pair is appended as fixed
                                // numbers and is not read from the block.
                                dataBuilder.Append("&submit.add-to-cart.x=16&submit.add-to-cart.y=5");

                                data = dataBuilder.ToString();

                                //we will fetch from basket iteratively if we cannot obtain valid data in the shopping cart
                                int attempt = 0;

                                // The same post is sent up to three times in all. Retrying stops
                                // as soon as the response no longer contains "your shopping cart
                                // is empty", in any case.
                                do
                                {
                                    attempt++;

                                    // GetWebData gets the post body, a 2, the ref response and the
                                    // CART page type; only the returned body is parsed below.
                                    basketData = WebAccess.GetWebData(url, data, 2, ref response, "POST", string.Empty, WeldeMex.InternetDataAccess.ParsePageTypes.CART);

                                } while (attempt < 3 && Regex.IsMatch(basketData, "your shopping cart is empty", RegexOptions.IgnoreCase));

                                // Each subtotal pattern below runs only while the cart price is
                                // still zero or less. SafeCast.GetValue gets 0 as its fallback, so
                                // an empty or unreadable capture moves on to the next pattern.
                                if (basketPrice <= 0)
                                {
                                    //attempt
                                    basketPrice = WeldeMex.PSCommonLib.Lib.SafeCast.GetValue<decimal>(Regex.Match(basketData, "<td.+?>Your current subtotal:</td>\n\\s+?<td.+?class=small>\\$(?<result>.+?)</td>", RegexOptions.IgnoreCase).Groups["result"].Value, 0);
                                }


                                // This variant has a newline both before and after the amount; the
                                // next one has a newline only before it.
                                if (basketPrice <= 0)
                                {
                                    //attempt
                                    basketPrice = WeldeMex.PSCommonLib.Lib.SafeCast.GetValue<decimal>(Regex.Match(basketData, "<b>Subtotal: <b class=\"price\">\n\\$(?<result>.+?)\n</b></b><br", RegexOptions.IgnoreCase).Groups["result"].Value, 0);
                                }


                                if (basketPrice <= 0)
                                {
                                    //attempt
                                    basketPrice = WeldeMex.PSCommonLib.Lib.SafeCast.GetValue<decimal>(Regex.Match(basketData, "<b>Subtotal: <b class=\"price\">\n\\$(?<result>.+?)</b></b><br", RegexOptions.IgnoreCase).Groups["result"].Value, 0);
                                }

                                // Form that shows the amount after a "Seller's Price:" label.
                                if (basketPrice <= 0)
                                {
                                    //attempt
                                    basketPrice = WeldeMex.PSCommonLib.Lib.SafeCast.GetValue<decimal>(Regex.Match(basketData, "Seller's Price:<span class=\"price\"><b>\\$(?<result>.+?)</b>", RegexOptions.IgnoreCase).Groups["result"].Value, 0);
                                }

                                // Subtotal cell holding a numbers span, with a min-width style of
                                // one to three digits.
                                if (basketPrice <= 0)
                                {
                                    //attempt
                                    basketPrice = WeldeMex.PSCommonLib.Lib.SafeCast.GetValue<decimal>(Regex.Match(basketData, ">Your current subtotal:</span></td>\\s*\n\\s*<td class=\"tiny\" align=\"right\" style=\"min-width:\\d{1,3}px width:10%\"><span class=\"numbers\">\\$(?<result>.+?)</span></td>", RegexOptions.IgnoreCase).Groups["result"].Value, 0);
                                }


                                // Price line followed by a quantity-1 note.
                                if (basketPrice <= 0)
                                {
                                    //attempt
                                    basketPrice = WeldeMex.PSCommonLib.Lib.SafeCast.GetValue<decimal>(Regex.Match(basketData, "<span class=\"price\"><b>\\$(?<result>.+?)</b></span><br /><span class=\"tiny\">\\-\\s*quantity:\\s*1</span><br />", RegexOptions.IgnoreCase).Groups["result"].Value, 0);
                                }

                                // The last attempt hands the whole cart page to
                                // ParseOutProductData with PRICEPATTERN1.
                                if (basketPrice <= 0)
                                {
                                    //attempt
                                    basketPrice = WeldeMex.PSCommonLib.Lib.SafeCast.GetValue<decimal>(ParseOutProductData(basketData, 2, WeldeMex.PSCommonLib.Types.RegularExpressionTypes.PRICEPATTERN1), 0);
                                }


                                //Pricing Issue please investigate.
                                //11-7-12

                                if (basketPrice <= 0)
                                {
                                    // When no pattern found a cart price, a mail is sent. Its
                                    // subject holds the seller and plpID, and its body holds the
                                    // full cart and product HTML plus the crawlerID setting, or
                                    // "UNKNOWN" when that setting is absent. The offer is still
                                    // recorded afterwards with a cart price of 0.
                                    EmailHelper.SendEmail(string.Format("Crawler Parse Error seller:{0} plpID:{1}", sellerID, plpID), string.Format(
                                    "Error pulling price from basketPage at Amazon at Crawler.ParseManager.ParseAmazonMarketPlaceRetailers sellerID:{1} crawlerID:{2} basketData:{0} webdata:{3}", basketData, sellerID, SafeCast.GetValue<string>(ConfigurationManager.AppSettings["crawlerID"], "UNKNOWN"), webData),
                                    "crawlerteam@mail.example", "systems@mail.example", SafeCast.GetValue<string>(ConfigurationManager.AppSettings["SMTPServer"], "mailhost.example"));
                                }

                            }



                            //this section of code is supposed to identify the shipping cost, because there is not enough information on the page to glean it at this point
                            //e.g. .GetSellerStockInfo and .GetSellerShippingInfo
                            string shippingCostValue = string.Empty;

                            // Shipping is read from three markups in turn, and each later one is
                            // tried only while the cost is below zero; -1 remains when none of
                            // them matches.
                            try
                            {
                                // <span class="a-size-small olpShippingPrice">Envío: €35.00</span>
                                //5-14-09 old parse pattern
                                shippingCostValue = Regex.Match(parsedContent, "<div class=\"shipping_block\"><span class=\"price_shipping\">\\+ (?<result>.+?)</span><span class=\"word_shipping\">envío</span></div>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString();

                                // Removing "EUR" leaves text such as "35,00", which may have a
                                // leading space, for the conversion helper.
                                shippingCostValue = shippingCostValue.Replace("EUR", string.Empty);

                                // Text that is blank after the removal means no shipping price was
                                // shown in this markup.
                                if (string.IsNullOrWhiteSpace(shippingCostValue))
                                {
                                    shippingCost = decimal.MinusOne;
                                }
                                else
                                {
                                    // Exceptions from the helper fall to the catch below, which
                                    // sets -1 so the later markups are still tried.
                                    shippingCost = CurrencyHelper.ConvertEuroToDollar(shippingCostValue);
                                }



                            }
                            catch
                            {
                                shippingCost = decimal.MinusOne;
                            }

                            //this is an alternative ad-served free shipping format
                            //<span class="a-color-secondary"> & <b>FREE Shipping</b>. </span>


                            if (shippingCost < decimal.Zero)
                            {

                                //parse alternative ad-served markup
                                string sponsoredSites = string.Empty;

                                // The ad-served form puts the text in bold after an ampersand; the
                                // trailing dot in the pattern matches any character.
                                sponsoredSites = Regex.Match(parsedContent, "<span class=('|\")a-color-secondary('|\")>\\s*?&\\s*?<b>(?<result>.+?)</b>.", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString();
                                // The comparison goes through ToLower, so "FREE Shipping" sets the
                                // cost to 0. Any other bold text leaves it at -1.
                                if (sponsoredSites.ToLower().Equals("free shipping"))
                                {
                                    // Check for free shipping cost instead of Manual Review
                                    shippingCost = 0;

                                }
                            }

                            if (shippingCost < decimal.Zero)
                            {
                                try
                                {
                                    // The last shipping markup is an olpShippingPrice span with an
                                    // EUR amount made of digits, dots and commas.
                                    shippingCostValue = Regex.Match(parsedContent, "<span class=\"olpShippingPrice\">\\s*EUR\\s*(?<result>[0-9\\.,]+?)</span>", RegexOptions.IgnoreCase).Groups["result"].Value.ToString().Trim();

                                    if (!string.IsNullOrWhiteSpace(shippingCostValue))
                                    {
                                        // A non-empty capture goes through the conversion helper,
                                        // and an exception falls back to -1 in the catch.
                                        shippingCost = shippingCostValue == "Spedizione gratuita" ? 0 : CurrencyHelper.ConvertEuroToDollar(shippingCostValue);
                                    }
                                    else
                                    {
                                        shippingCost = decimal.MinusOne;
                                    }
                                }
                                catch
                                {
                                    shippingCost = decimal.MinusOne;
                                }
                            }

                            

                            //5-14-09  old parse pattern
                            try
                            {
                                // This overwrites the field name that productCondition held for
                                // the cart post, which is why the condition is read only after
                                // that post. The pattern takes the text of a condition div up to a
                                // newline before its closing tag.
                                productCondition = Regex.Match(parsedContent, "<div class=\"condition\">(?<result>.+?)\\s*\\n\\s*</div", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();
                            }
                            catch
                            {
                                productCondition = string.Empty;

                            }


                            // Markup with the condition in a medium bold span, limited to letters,
                            // digits, spaces and hyphens; newlines inside the text are removed.
                            if (string.IsNullOrEmpty(productCondition))
                            {
                                //<span class="a-size-small olpCondition a-text-bold">New</span>
                                productCondition = Regex.Match(parsedContent, "<span class=('|\")a-size-medium olpCondition a-text-bold('|\")>\\s*?(?<result>[0-9a-zA-Z\\s-]+?)\\s*?</span>").Groups["result"].Value.ToString().Trim().Replace("\n", string.Empty);
                            }

                            // An h3 heading form of the same condition markup; when all three fail
                            // the condition is passed on empty.
                            if (string.IsNullOrWhiteSpace(productCondition))
                            {
                                //<h3 class='a-spacing-small olpCondition'>New</h3>
                                productCondition = Regex.Match(parsedContent, "<h3 class=('|\")a-spacing-small olpCondition('|\")>\\s*?(?<result>[0-9a-zA-Z\\s-]+?)\\s*?</h3>").Groups["result"].Value.ToString().Trim().Replace("\n", string.Empty);
                            }

                            //11-21-08
                            //We can intelligently parse out backorder and stackable dates

                            //5-14-09  old parse pattern

                            availabilityStatement = Regex.Match(parsedContent, "class=\"availability\">\n\\s*<ul>\n\\s*<li>(<strong>)*(?<result>.+?)(</strong>)*\\n*\\s*?</li>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString();

                            // Stock text comes from the first of many markups that yields any
                            // text, and each later pattern runs only while the result is still
                            // empty.
                            if (availabilityStatement == string.Empty)
                            {
                                // The text after a bold "Shipping:" label, up to the end of its
                                // line.
                                availabilityStatement = Regex.Match(parsedContent, "<div class=\"availability\">\\n\\s*<b>Shipping:</b>(?<result>.+?)\n", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString();

                            }
                            // Otherwise the text runs up to the first period, so the sample gives
                            // "8 - 17 Oct".
                            if (availabilityStatement == string.Empty)
                            {
                                //<div class="availability">\n        8 - 17 Oct\n
                                availabilityStatement = Regex.Match(parsedContent, "<div class=\"availability\">\\n\\s*(?<result>.+?)\\.", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString();
                            }

                            if (availabilityStatement == string.Empty)
                            {
                                // A block stating that no offer of the requested kind exists is
                                // normalised to "No disponible", as is one stating that there is
                                // no new listing.
                                availabilityStatement = Regex.Match(parsedContent, "(?<result>Actualmente no existe ninguna oferta de tipo)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString();

                                if (availabilityStatement == "Actualmente no existe ninguna oferta de tipo")
                                {
                                    availabilityStatement = "No disponible";
                                }

                                // The no-new-listing wording is checked only when the first
                                // wording was absent, and both map to the same text.
                                if (string.IsNullOrEmpty(availabilityStatement))
                                {
                                    availabilityStatement = Regex.Match(parsedContent, "(?<result>Lo sentimos. No hay ningún Nuevo listado)", RegexOptions.IgnoreCase).Groups["result"].Value.ToString();

                                    if (availabilityStatement == "Lo sentimos. No hay ningún Nuevo listado")
                                    {
                                        availabilityStatement = "No disponible";
                                    }
                                }



                            }

                            // A fast-track list item whose text comes before the
                            // shippingMessage_ftinfo span.
                            if (string.IsNullOrEmpty(availabilityStatement))
                            {
                                //<ul class=\"a-vertical olpFastTrack\">\\s*<li><span class=\"a-list-item\">\\s*<span\\s*id=\"[^\"]+\">(?<match>[^<]+)<span id=\"shippingMessage_ftinfo"
                                availabilityStatement = Regex.Match(parsedContent, "<ul class=\"a-vertical olpFastTrack\">\\s*<li><span class=\"a-list-item\">\\s*<span\\s*id=\"[^\"]+\">(?<match>[^<]+)<span id=\"shippingMessage_ftinfo", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["match"].Value.Trim();
                            }


                            // Text in an olpAvailability div, up to the next span that has an id.
                            if (string.IsNullOrEmpty(availabilityStatement))
                            {
                                //<div class=\"olpAvailability\">\\s*?(?<result>.+?)\\s*?<span id="
                                availabilityStatement = Regex.Match(parsedContent, "<div class=\"olpAvailability\">\\s*?(?<result>.+?)\\s*?<span id=", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString().Trim();
                            }

                            // The same div with text ending at a br; a trailing "Se envía" or "Haz
                            // tu pedido ahora y" sentence is left out. The sample gives "7
                            // Diciembre.".
                            if (string.IsNullOrEmpty(availabilityStatement))
                            {
                                //<div class="olpAvailability">\\s*?(?<result>.+?)\\s*?(Se envía.*?|Haz tu pedido ahora y.*?)?<br>
                                //<div class="olpAvailability">\n                            7 Diciembre. <br>\n                        </div>
                                availabilityStatement = Regex.Match(parsedContent, "<div class=\"olpAvailability\">\\s*?(?<result>.+?)\\s*?(Se envía.+?|Haz tu pedido ahora y.+?)?<br>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString().Trim();
                            }

                            // Plain form of the same div, taking everything before the br.
                            if (string.IsNullOrEmpty(availabilityStatement))
                            {
                                //<div class="olpAvailability">\n (?<result>.+?) <br>
                                availabilityStatement = Regex.Match(parsedContent, "<div class=\"olpAvailability\">\\s*?(?<result>.+?)\\s*?<br>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString().Trim();
                            }

                            // A fast-track item with a "Ver detalles" link. This match has a
                            // ten-second timeout, and a timeout exception is not caught here, so
                            // it abandons the whole block through the loop's catch.
                            if (string.IsNullOrEmpty(availabilityStatement))
                            {
                                //<li class=\"olpFastTrack\">
                                //<span class="a-list-item">
                                //<span id="shippingMessage_fastTrack">
                                //mañana, si encargas un total de 2 horas, 43 minutos.
                                //<a class="a-link-normal" href="/gp/help/customer/display.html?nodeId=200660170&ref_=dp_olp_load_delivery">
                                //Ver detalles</a>
                                //</span>
                                //</span>
                                //</span>
                                //</li>

                                availabilityStatement = Regex.Match(parsedContent, "<li class=\"olpFastTrack\"><span class=\"a-list-item\">\\s*<span id=\"[^\"]+\">(?<match>.+?)</span>\\s*<a.+?>Ver detalles</a>\\s*</span>\\s*</span></li>", RegexOptions.IgnoreCase | RegexOptions.Singleline, TimeSpan.FromSeconds(10)).Groups["match"].Value.Trim();
                            }


                            // A paragraph with class a-spacing-mini, with or without
                            // olpAvailability, whose text ends at a br.
                            if (string.IsNullOrEmpty(availabilityStatement))
                            {
                                //<p class='a-spacing-mini ' olpAvailability ''><
                                availabilityStatement = Regex.Match(parsedContent, "<p class=('|\")a-spacing-mini (olpAvailability)?('|\")>\\s*?(?<result>.+?)\\s*?(Se envía.+?|Haz tu pedido ahora y.+?)?<br>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString().Trim();
                            }

                            // The same paragraph holding a one-item list, as in the sample above.
                            if (string.IsNullOrEmpty(availabilityStatement))
                            {
                                //<p class="ail="'a-spacing-mini  olpAvailability'">
                                //    <ul class="a-vertical">
                                //      <li><span class="a-list-item">
                                //          List of 50 books 1000-page minimum - DUE Aug 1, 2016 Bilingual English/Spanish
                                //          </span></li>
                                //    </ul>

                                availabilityStatement = Regex.Match(parsedContent, "<p class=('|\")a-spacing-mini\\s*(olpAvailability)?('|\")>\\s*?<ul class=\"a-vertical\">\\s*?<li><span class=\"a-list-item\">\\s*?(?<result>.+?)\\s*?</span></li>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString().Trim();
                            }

                            // Any single fast-track list item. As the sample shows, this can pick
                            // up promotional text and not stock wording.
                            if (string.IsNullOrEmpty(availabilityStatement))
                            {
                                // <li class="olpFastTrack"><span class="a-list-item">Ganarás €919.80 Puntos Miles.</span></li></ul>
                                availabilityStatement = Regex.Match(parsedContent, "<li class=\"olpFastTrack\"><span class=\"a-list-item\">(?<match>.+?)</span></li>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["match"].Value.ToString().Trim();
                            }


                            // A fast-track list directly inside an olpAvailability paragraph,
                            // allowing the a-unordered-list class; the text stops at the first
                            // tag.
                            if (string.IsNullOrEmpty(availabilityStatement))
                            {
                                //STRATEGY SESSION

                                //<p class="a-spacing-mini olpAvailability">
                                //    <ul class="a-vertical olpFastTrack"><li><span class="a-list-item">
                                //        Die 1 Kopiersätze schwarz 3000 Seiten 30x2 Garantie 3 Jahre.
                                //        </span></li></ul></p>
                                //</li></ul></div>

                                // in latest markup we have to account for class="a-unordered-list a-vertical olpFastTrack"
                                availabilityStatement = Regex.Match(parsedContent, "<p class=\"a-spacing-mini olpAvailability\">\\s*<ul class=\"(a-unordered-list )?a-vertical olpFastTrack\">\\s*<li><span class=\"a-list-item\">(?<match>[^<]+)\\s*</span></li>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["match"].Value.Trim();
                            }

                            //STRATEGY SESSION
                            //<p class="a-spacing-mini olpAvailability">
                            //    <ul class="a-vertical olpFastTrack">
                            //        <li>
                            //            <span class="a-list-item"> <a href="/gp/help/customer/display.html?nodeId=200660180&amp;ref_=dp_olp_load_free_shipping_info">Free Shipping</a>and <a href="/gp/help/customer/display.html?nodeId=12011942.&amp;ref_=dp_olp_load_free_returns_info">Free Returns</a>.
                            //            </span> </li>
                            //        <li> 
                            //        <span class="a-list-item">
                            //        <span id="shippingMessage_ftinfo">
                            //            Find out when Prime members can get this item.<a href="/gp/help/customer/display.html?nodeId=201482830&amp;ref_=dp_olp_load_amazonPrime_30">
                            //            Ver detalles</a>
                            //        </span></span>
                            //        </li>
                            //    </ul>
                            //</p>

                            //5-16-14 new parse pattern
                            if (string.IsNullOrEmpty(availabilityStatement))
                            {
                                // A fast-track item that starts with a link. The negative
                                // lookahead rejects text that begins with "Tarifas", and the
                                // capture runs to the closing span, so it can include link markup
                                // that is removed later.
                                availabilityStatement = Regex.Match(parsedContent, "<p class=\"a-spacing-mini olpAvailability\">\\s*<ul class=\"(a-unordered-list )?a-vertical olpFastTrack\">\\s*<li><span class=\"a-list-item\">\\s*<a href=\"[^\"]+\">(?<result>(?!Tarifas).+?)</span>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim();
                            }


                            //6-10-15
                            //new parse pattern
                            //<p class="a-spacing-mini olpAvailability">
                            //    <ul class="a-unordered-list a-vertical olpFastTrack">
                            //        <li>
                            //            <span class="a-list-item">
                            //Find out when Prime members can get this item.<a href="/gp/help/customer/display.html?ie=UTF8&amp;nodeId=201482830" role="button" class="a-link-normal info-icon a-declarative info-icon-Primo-Esperanto" data-a-modal="{&quot;name&quot;:&quot;olpFindOutPrimeModal&quot;,&quot;width&quot;:&quot;9&quot;,&quot;height&quot;:&quot;5&quot;}">

                            if (string.IsNullOrEmpty(availabilityStatement))
                            {
                                // A fast-track item whose text sits inside a span with an id,
                                // captured up to the closing li.
                                availabilityStatement = Regex.Match(parsedContent, "<p class=\"a-spacing-mini olpAvailability\">\\s*<ul class=\"(a-unordered-list )?a-vertical olpFastTrack\">\\s*<li><span class=\"a-list-item\">\\s*<span id=\"[^\"]+\">(?<match>.+?)</li>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["match"].Value.Trim();
                            }

                            if (string.IsNullOrEmpty(availabilityStatement))
                            {
                                // When no text was found, an addToCart submit button in the block
                                // is enough to record "In Stock".
                                availabilityStatement = Regex.IsMatch(parsedContent, "<input name=\"submit\\.addToCart\" class=\"a-button-input\" type=\"submit\" value=\"(?<result>[^\"]+)\">", RegexOptions.IgnoreCase | RegexOptions.Singleline) ? "In Stock" : string.Empty;
                            }

                            //Temporalmente agotado.



                            if (string.IsNullOrWhiteSpace(availabilityStatement))
                            {
                                //<div aria-expanded="false" class="a-box-inner">
                                //    Estará disponible el 1 de Julio. Pídelo hoy y se enviará el día 1 de Julio.        </div>
                                availabilityStatement = Regex.Match(parsedContent, "<div aria-expanded=\"false\" class=\"[^\"]+\">\\s*(?<result>Estar. disponible[^<]*)\\s*</div>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
                            }


                            // Only the words "Temporalmente agotado" are kept, and the rest of the
                            // sentence is dropped.
                            if (string.IsNullOrWhiteSpace(availabilityStatement))
                            {
                                //<div aria-expanded="false" class="a-box-inner">
                                //Temporalmente agotado.</div>
                                availabilityStatement = Regex.Match(parsedContent, "<div aria-expanded=\"false\" class=\"[^\"]+\">\\s*(?<result>Temporalmente agotado)[^<]*\\s*</div>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
                            }


                            //remove newlines

                            availabilityStatement = Regex.Replace(availabilityStatement, "\n", string.Empty).Replace("  ", " ").Replace("  ", " ").Trim();


                            // Before this point, newlines are removed and double spaces are halved
                            // twice, so three spaces become two and then one. HTML comments are
                            // then stripped before tags, by the class's own helpers.
                            availabilityStatement = CleanRemoveHtmlComments(availabilityStatement);

                            availabilityStatement = CleanRemoveHtmlTags(availabilityStatement).Trim();
                            // Collapses any remaining run of two or more whitespace characters
                            // into one space, such as the gaps left where tags were removed.
                            availabilityStatement = Regex.Replace(availabilityStatement, "\\s{2,}", " ");


                            //Ships with Free Expanded Shipping (Intl. restrictions may apply).
                            //in the a-text-mirror classing, which is a markup paradigm I do not want to pay attention to at this point for 2012

                            if (availabilityStatement.Equals("Gastos de envío nacionales e internacionales") || availabilityStatement.Equals("Gastos de envío nacionales"))
                            {


                                //try to identify if the item is available (add to cart button) and this seller offer
                                //<input name="submit.addToCart" class="a-button-input" type="submit" value="Añadir a la cesta"> or 
                                //<span class="a-button-text" aria-hidden="true"> Añadir a la cesta </span>
                                if (Regex.IsMatch(parsedContent, "<span class=\"a-button a-button-normal a-spacing-micro a-button-primary a-button-icon\"><span class=\"a-button-inner\"><i class=\"a-icon a-icon-cart\"></i><input name=\"submit.addToCart\" class=\"a-button-input\" type=\"submit\" value=\"A&ntilde;adir a la cesta\"><span class=\"a-button-text\" aria-hidden=\"true\">\\s*Añadir a la cesta\\s*</span></span></span>", RegexOptions.IgnoreCase) &&
                                    Regex.IsMatch(parsedContent, "<ul class=\"(a-unordered-list )?a-vertical olpFastTrack\">\\s*<li><span class=\"a-list-item\">\\s*<a href=\"[^\"]+\">Gastos de envío nacionales[^<]*</a>\\s*y <a href=\"[^\"]+\">política de devoluciones</a>.\\s*</span></li>\\s*</ul>", RegexOptions.IgnoreCase))
                                {
                                    // "Gastos de envío nacionales..." is shipping wording and not
                                    // stock. When the block has both the cart button and that
                                    // shipping link list, the stock text is taken from the product
                                    // page: "En stock" when the page shows a third-party price3P
                                    // block.
                                    if (Regex.IsMatch(webData, "<div class=\"a-section a-spacing-none a-padding-none\">\\s*<div id=\"soldByThirdParty\" class=\"a-section a-spacing-small a-text-left\">\\s*<span class=\"a-color-price price3P\\s*a-text-bold\">", RegexOptions.IgnoreCase))
                                    {
                                        //#902 parse fix
                                        availabilityStatement = "En stock";
                                    }
                                    else
                                    {
                                        // Otherwise the page's availability span is used. Because
                                        // this reads webData, every block that gets here receives
                                        // the same page-wide text, or an empty string when the
                                        // span is absent.
                                        availabilityStatement = Regex.Match(webData, "<div id=\"availability\" class=\"a-section a-spacing-none\">\\s*<span class=\"a-size-medium a-color-state\">(?<result>[^<]+)</span>\\s*</div>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim();
                                    }
                                }


                            }


                            //Ok, here is another anomoly - LOusy webpage - Help!
                            if (sellerID == 1174536)
                            {                                                                
                                // Mail-In Rebate: See our <a href="/b/ref=olp_bb_mir?node=117369011">special offer and get <span class="price">$30.00</span> back</a> when you buy this product from Amazon.ca</li>
                                //<b>Mail-In Rebate:&nbsp;</b>See our <a href="/b/ref=olp_bb_mir?node=117369011">special offer and get <span class="price">$30.00</span> back</a> when you buy this product from Amazon.ca</li><li>                                    
                                //<li><input type="hidden" name="exact-condition-match" value="new"></input></li>
                                string regexPattern = "<b>Mail-In Rebate:.{0,1}</b>.{0,1}See our <a .+?>special offer and get <{0,1}.*?>{0,1}\\$(?<result>.+?)</.*?>\\s{0,1}back</a> when you buy this product from Amazon\\.ca</li";

                                // Only for sellerID 1174536 is a mail-in rebate read, from a
                                // dollar amount. decimal.Parse of an empty capture throws, and the
                                // catch turns that into a rebate of 0.
                                try
                                {
                                    rebate = decimal.Parse(Regex.Match(parsedContent,regexPattern, RegexOptions.IgnoreCase).Groups["result"].Value.ToString());
                                }
                                catch
                                {
                                    rebate = 0;
                                }

                                // The second pattern is tried only when the first gave nothing
                                // positive.
                                if (rebate <= 0)
                                {
                                    //second shot alternative
                                    //w/o the &nbsp; after the rebate: text
                                    regexPattern = "Mail-In Rebate: See our <a href=\".+?\">special offer and get <span class=\"price\">\\$(?<result>.+?)</span> back</a> when you buy this product from Amazon.ca";

                                    try
                                    {
                                        rebate = decimal.Parse(Regex.Match(parsedContent, regexPattern, RegexOptions.IgnoreCase).Groups["result"].Value.ToString());
                                    }
                                    catch
                                    {
                                        rebate = 0;
                                    }
                                }
                            }
                            else
                            {
                                //Parse for rebates in the new markup

                                //<p class="a-spacing-mini olpRebatesMessagePadding"><b>Rebates:</b> $50.00 rebate if qualified.

                                string parseRegexPattern = "Rebates:</b> \\$(?<result>.+?) rebate";
                                // For every other seller, the amount after "Rebates:</b> $" and
                                // before " rebate" is used. "$50.00 rebate if qualified." gives
                                // 50.00 under a culture that uses a period as decimal separator.
                                string rebateString = Regex.Match(parsedContent, parseRegexPattern, RegexOptions.IgnoreCase).Groups["result"].Value;

                                // A missing rebate is recorded as 0, never as -1.
                                if (string.IsNullOrWhiteSpace(rebateString))
                                {
                                    rebate = 0;
                                }
                                else
                                {
                                    try
                                    {
                                        // Parsing uses the current culture; a failure is caught
                                        // and gives 0.
                                        rebate = decimal.Parse(rebateString);

                                    }
                                    catch
                                    {
                                        rebate = 0;
                                    }
                                }


                            }


                            // All values for this offer go out in one call: the block price (-1
                            // not found, 0 hidden), the cart price (0 unless the cart path ran),
                            // stock text, shipping (-1 not found), condition, sellerName (still
                            // the empty string set for the block), rebate, a 0, the seller ID and
                            // the committed price.
                            HandleAddParsedContent(ref _parsedContent, price, basketPrice, availabilityStatement, shippingCost, productCondition, sellerName, rebate, 0, sellerID, commitedPrice);

                        }
                        catch (Exception ex)
                        {
                            // The log line names plpID and whatever sellerID held when the
                            // exception occurred, which is 0 or -1 for blocks whose seller was
                            // never identified.
                            LogController.LogFileLog(string.Format("Error while parsing data for plpID:{0} sellerID:{1}", plpID, sellerID), ex.ToString(), MessageType.ERROR);
                        }
                    }
                }


            }
            catch (Exception ex)
            {
                // Entries added before the failure stay in _parsedContent, and the caller learns
                // of the error only through this message and stack trace text.
                errorDescription = ex.Message + " " + ex.StackTrace;

            }

        }

    }
}
