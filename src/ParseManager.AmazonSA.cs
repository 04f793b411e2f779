/*
 * Extracts every third-party offer from an offer-listing page and records each offer's seller,
 * price, shipping, condition and availability in the class's shared _parsedContent collection.
 * ParseAmazonSaMarketplaceRetailers first cuts out the region between the more-buying-choices
 * markers. It then splits that region into offer rows, each running from its start marker to the
 * add-to-cart or sign-in marker that closes it. Each row is parsed on its own: the seller is
 * resolved to an ID through IdentifyAmazonMarketplaceSellerID and the AMPRCache cache, and a price
 * hidden until add-to-cart is read back by posting the offer to the basket with
 * WebAccess.GetWebData. A row that fails is logged and skipped, while a failure of the page as a
 * whole is reported through errorDescription.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Net.Sockets;
using System.Collections;
using WeldeMex.PriteRel.Lib;
using WeldeMex.PriteRel.Log;
using System.Text;
using System.Web;
using System.Collections.Concurrent;

namespace WeldeMex.WelleRix
{
    public partial class ParseManager
    {
        #region Amazon SA Marketplace Parse



        /// <summary>
        /// Results go into _parsedContent rather than a return value. errorDescription is empty on
        /// success and holds the message and stack trace when the page as a whole cannot be parsed.
        /// Failures inside the per-row loop never reach it, because each row has its own catch.
        /// plpID is used only to label the log entry and the alert email.
        /// </summary>
        public void ParseAmazonSaMarketplaceRetailers(string webData, out string errorDescription, ConcurrentDictionary<string, Types.MarketPlaceSeller> AMPRCache, int plpID)
        {
            errorDescription = string.Empty;
            string buyboxSection = string.Empty;

            string sectionStart = string.Empty;
            string sectionEnd = string.Empty;

            int tableStart = 0;
            int tableEnd = 0;
            int nextTableEnd = 0;

            string retailer = string.Empty;
            ArrayList saParsedRetailerList = new ArrayList();

            try
            {
                // These marker strings bound the region that holds all offer rows. Every later
                // search works on that region, so text outside it can never be taken for an offer.
                sectionStart = "~morebuyingchoices~";
                sectionEnd = "~endmorebuyingchoices~";
                //Find the first table
                tableStart = webData.IndexOf(sectionStart);
                tableEnd = webData.IndexOf(sectionEnd, tableStart);
                // This test catches a missing end marker, where IndexOf returns -1. It also treats
                // an end marker found exactly at the start position as a failure.
                if (tableEnd <= tableStart)
                {
                    throw new Exception("No EndMoreBuyingChoices end tag could not be found in data. Data length = " + webData.Length.ToString());
                }
                else
                {
                    bool timeout = true;
                    // Moves tableEnd forward to the last end marker in the page, so the region
                    // covers every offer even when the end marker occurs more than once. Example:
                    // start at 100 and end markers at 500 and 900. The first search finds 500, a
                    // search from 510 finds 900, and a search from 910 returns -1 and stops the
                    // loop, leaving the region at 100..900.
                    while (timeout)
                    {
                        nextTableEnd = webData.IndexOf(sectionEnd, tableEnd + 10);
                        if (nextTableEnd > tableEnd)
                        {
                            tableEnd = nextTableEnd;
                            timeout = true;
                        }
                        else
                        {
                            timeout = false;
                        }
                    }
                }

                //Create the WebText
                buyboxSection = webData.Substring(tableStart, tableEnd - tableStart);
                // A region of 50 characters or fewer is taken to mean the page held markers but no
                // offers, and the whole page fails with the region text in the message.
                if (buyboxSection.Length <= 50)
                {
                    throw new Exception("Could not parse out valid AmazonMarketplace New Seller data region. Data Length = " + webData.Length.ToString() + " NewSellerData:" + buyboxSection);
                }


                //Find all table-rows
                bool timeoutRows = true;
                string buyboxRow = string.Empty;
                int searchStart = 0;
                // Each pass cuts out one offer row. searchStart moves forward so the next pass
                // finds the following row, and the loop ends when a row cannot be cut or no
                // further start marker exists.
                while (timeoutRows)
                {
                    sectionStart = "<tbody class=\"result\">";
                    sectionEnd = "</tbody";
                    buyboxRow = string.Empty;
                    try
                    {
                        if (string.IsNullOrEmpty(buyboxRow))
                        {
                            // Picks the row start marker. Each later IsMatch overrides the earlier
                            // choice, so the last variant present in the region wins, and the
                            // order of these checks sets their priority.
                            sectionStart = "<div class='a-row a-spacing-medium olpOffer'>";
                            if (Regex.IsMatch(buyboxSection, "<div class='a-row a-spacing-mini olpOffer'>"))
                            {
                                sectionStart = "<div class='a-row a-spacing-mini olpOffer'>";
                            }
                            if (Regex.IsMatch(buyboxSection, "<div class=\"a-row a-spacing-mini olpOffer\">", RegexOptions.IgnoreCase | RegexOptions.Singleline))
                            {
                                sectionStart = "<div class=\"a-row a-spacing-mini olpOffer\">";
                            }
                            if (Regex.IsMatch(buyboxSection, "<div class=\"a-row a-spacing-mini olpOffer\" role=\"row\">", RegexOptions.IgnoreCase | RegexOptions.Singleline))
                            {
                                sectionStart = "<div class=\"a-row a-spacing-mini olpOffer\" role=\"row\">";
                            }
                            // Picks the row end marker. The candidates are the sign-in paragraph
                            // and add-to-cart buttons labelled in several page languages. The same
                            // last-match-wins order applies, so a button label present anywhere in
                            // the region decides the end marker for every row.
                            sectionEnd = "<p class='a-spacing-none a-text-center olpSignIn'>";
                            if (Regex.IsMatch(buyboxSection, "<p class=\"a-spacing-none a-text-center olpSignIn\">", RegexOptions.IgnoreCase | RegexOptions.Singleline))
                            {
                                sectionEnd = "<p class=\"a-spacing-none a-text-center olpSignIn\">";
                            }
                            if (Regex.IsMatch(buyboxSection, "name=\"submit.addToCart\" target=\"_blank\" rel=\"nofollow\" class=\"a-button-text a-text-center\">", RegexOptions.IgnoreCase | RegexOptions.Singleline))
                            {
                                sectionEnd = "name=\"submit.addToCart\" target=\"_blank\" rel=\"nofollow\" class=\"a-button-text a-text-center\">";
                            }
                            if (Regex.IsMatch(buyboxSection, "input name=\"submit.addToCart\" class=\"a-button-input\" type=\"submit\" value=\"Add to cart\">", RegexOptions.IgnoreCase | RegexOptions.Singleline))
                            {
                                sectionEnd = "<input name=\"submit.addToCart\" class=\"a-button-input\" type=\"submit\" value=\"Add to cart\">";
                            }
                            if (Regex.IsMatch(buyboxSection, "input name=\"submit.addToCart\" class=\"a-button-input\" type=\"submit\" value=\"Pré-commander cet article\">", RegexOptions.IgnoreCase | RegexOptions.Singleline))
                            {
                                sectionEnd = "<input name=\"submit.addToCart\" class=\"a-button-input\" type=\"submit\" value=\"Pré-commander cet article\">";
                            }
                            if (Regex.IsMatch(buyboxSection, "<input name=\"submit.addToCart\" class=\"a-button-input\" type=\"submit\" value=\"In winkelwagen\">", RegexOptions.IgnoreCase | RegexOptions.Singleline))
                            {
                                sectionEnd = "<input name=\"submit.addToCart\" class=\"a-button-input\" type=\"submit\" value=\"In winkelwagen\">";
                            }
                            if (Regex.IsMatch(buyboxSection, "<input name=\"submit.addToCart\" class=\"a-button-input\" type=\"submit\" value=\"Dit item voorbestellen\">", RegexOptions.IgnoreCase | RegexOptions.Singleline))
                            {
                                sectionEnd = "<input name=\"submit.addToCart\" class=\"a-button-input\" type=\"submit\" value=\"Dit item voorbestellen\">";
                            }

                            // tableStart lands just past the start marker and tableEnd just past
                            // the end marker. The row text therefore leaves out the opening div
                            // but keeps the closing button or paragraph.
                            tableStart = buyboxSection.IndexOf(sectionStart, searchStart);
                            if (tableStart < 0)
                            {
                                break;
                            }
                            tableStart += sectionStart.Length;
                            tableEnd = buyboxSection.IndexOf(sectionEnd, tableStart) + sectionEnd.Length;
                            // When the end marker is not found, IndexOf gives -1, so tableEnd
                            // becomes sectionEnd.Length - 1, which is normally smaller than
                            // tableStart. In that case one more search is made with an alternate
                            // end text.
                            if (tableEnd < tableStart)
                            {
                                if (Regex.IsMatch(buyboxSection, "<input name=\"submit\\.addToCart\" class=\"a-button-input\" type=\"submit\" value=\"(Add to cart|أضف إلى العربة)\">", RegexOptions.IgnoreCase | RegexOptions.Singleline))
                                {
                                    sectionEnd = new Regex("<input name=\"submit\\.addToCart\" class=\"a-button-input\" type=\"submit\" value=\"(Add to cart|أضف إلى العربة)\">", RegexOptions.IgnoreCase | RegexOptions.Singleline).Match(buyboxSection, tableStart).Value;
                                }
                                tableEnd = buyboxSection.IndexOf(sectionEnd, tableStart) + sectionEnd.Length;
                            }
                            // If tableEnd still precedes tableStart, the length is negative and
                            // Substring throws. The catch below then empties the row and ends the
                            // loop.
                            buyboxRow = buyboxSection.Substring(tableStart, tableEnd - tableStart);
                        }
                    }
                    catch
                    {
                        buyboxRow = String.Empty;
                        timeoutRows = false;
                    }
                    // A non-blank row keeps the loop running. The check at the bottom of the loop
                    // can still end it.
                    if (!string.IsNullOrWhiteSpace(buyboxRow))
                    {
                        timeoutRows = true;
                    }
                    // Only non-blank rows are stored, so a pass that cut out nothing adds no empty
                    // offer.
                    if (!String.IsNullOrWhiteSpace(buyboxRow))
                    {
                        saParsedRetailerList.Add(buyboxRow);
                    }
                    // The next search starts from just after this row's start marker, so the same
                    // row is not found twice.
                    searchStart = tableStart;
                    // Ends the loop when no further start marker follows this row's end, so the
                    // last row is not searched for again.
                    if (buyboxSection.IndexOf(sectionStart, tableEnd) < 0)//If there is no next result stop looking
                    {
                        timeoutRows = false;
                    }
                }

                string buyboxItem = string.Empty;
                decimal price = decimal.Zero;
                decimal basketPrice = decimal.Zero;
                int sellerID = 0;
                decimal surcharge = decimal.Zero;
                decimal surchargeTax = decimal.Zero;
                string offeringID = string.Empty;
                string asin = string.Empty;
                string storeName = string.Empty;
                string basketPostData = string.Empty;
                string basketResponse = string.Empty;
                string responseStatus = string.Empty;
                StringBuilder sbPostingData = new StringBuilder();
                string webURLState = string.Empty;
                decimal shipping = decimal.Zero;
                string conditionState = string.Empty;
                string shipsFrom = string.Empty;
                string availability = string.Empty;
                if (saParsedRetailerList.Count > 0)
                {
                    // Each stored row is parsed independently inside its own try. One malformed
                    // offer is logged and skipped without losing the others.
                    for (int i = 0; i < saParsedRetailerList.Count; i++)
                    {
                        try
                        {
                            // Every per-row value is reset first. Without this, a pattern that
                            // fails to match would leave the previous seller's value in place and
                            // attach it to this seller.
                            price = decimal.Zero;
                            basketPrice = decimal.Zero;
                            sellerID = 0;
                            surcharge = decimal.Zero;
                            surchargeTax = decimal.Zero;
                            offeringID = string.Empty;
                            asin = string.Empty;
                            storeName = string.Empty;
                            basketPostData = string.Empty;
                            basketResponse = string.Empty;
                            responseStatus = string.Empty;
                            sbPostingData = new StringBuilder();
                            webURLState = string.Empty;
                            shipping = decimal.Zero;
                            conditionState = string.Empty;
                            shipsFrom = string.Empty;
                            availability = string.Empty;
                            // -1 marks shipping as unknown, as distinct from 0, which means free
                            // shipping was found. The value is passed on as is when neither is
                            // found.
                            decimal handling = decimal.MinusOne;
                            buyboxItem = saParsedRetailerList[i].ToString().Trim();
                            string sellerName = string.Empty;
                            try
                            {
                                //If there is no Merchant Link (maybe just Amazon)  then check for a logo.
                                sellerName = Regex.Match(buyboxItem, "src=\"https:\\/\\/images-eu\\.ssl-images-amazon\\.com\\/images\\/I\\/(?<result>[^\\.]+)\\.gif\">", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();
                                // Further fallbacks for the seller token, tried until one gives a
                                // non-empty value. They read the seller= query value of a details
                                // link, then the same value on a main link with an optional /-/en
                                // prefix, then a token embedded in a logo file name.
                                if (sellerName == string.Empty)
                                {
                                    sellerName = Regex.Match(buyboxItem, "<a href=\"\\/gp\\/aag\\/details\\/ref=olp_merch_\\w+(?:_\\w+)?_\\d+\\?ie=UTF8&amp;asin=.+?&amp;isAmazonFulfilled=0&amp;seller=(?<result>.+?)\">", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();
                                }
                                if (sellerName == string.Empty)
                                {
                                    sellerName = Regex.Match(buyboxItem, "<a href=\"(/-/en)?/gp/aag/main/ref=olp_merch_\\w+(?:_\\w+)?_\\d+\\?ie=UTF8&amp;asin=.+?&amp;isAmazonFulfilled=0&amp;seller=(?<result>.+?)\">", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();
                                }
                                if (sellerName == string.Empty)
                                {
                                    sellerName = Regex.Match(buyboxItem, "logo._(?<result>[0-9a-z]{6,20})_.gif\" width=\"90\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();
                                }
                                if (sellerName == string.Empty)
                                {
                                    sellerName =
                                        Regex.Match(buyboxItem, "merchants/logos/amazonsa-logo._(?<result>[0-9a-z]+?)_\\.gif\"", RegexOptions.IgnoreCase | RegexOptions.Singleline)
                                            .Groups["result"].ToString()
                                            .Trim();
                                }

                                // The retailer is the seller's display name, as distinct from the
                                // token in sellerName. It is read first from the alt text of a
                                // merchant logo image. When that is empty, the alternatives below
                                // are tried in turn: other logo paths, bold or plain link text
                                // after seller=, and an image alt text.
                                retailer =
                                    Regex.Match(
                                            buyboxItem,
                                            @"ecx\.images\-amazon\.com/images/[0-9a-z]/\d+/merchants/logos/(([0-9a-z\-_]+._[0-9a-z]+?_)|([0-9a-z\-%])+)\.(gif|jpg|jpeg|bmp|tif|tiff|png)""(\s*width=""\d+"")*\s*alt=""(?<result>[0-9a-z\s\-_,\.!'/&]+?)""(\s*height=""\d+"")*\s*border=""0"" />",
                                            RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString()
                                        .Trim();


                                if (retailer == string.Empty)
                                {
                                    retailer =
                                        Regex.Match(
                                                buyboxItem,
                                                @"ecx\.images\-amazon\.com/images/[0-9a-z]/(([0-9a-z\-_/]+._[0-9a-z]+?_)|([0-9a-z\-%/])+)\.(gif|jpg|jpeg|bmp|tif|tiff|png)""(\s*(width|height)=""\d+"")*\s*alt=""(?<result>[0-9a-z\s\-_,\.!'/&]+?)""(\s*(width|height)=""\d+"")*\s*border=""0"" />",
                                                RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString()
                                            .Trim();
                                    if (retailer == string.Empty)
                                    {
                                        retailer =
                                            Regex.Match(buyboxItem,
                                                    "seller=[0-9a-z]+\"><b>(?<result>[0-9a-z\\s\\-_,\\.!'/&]+?)</b></a>",
                                                    RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString()
                                                .Trim();

                                    }
                                    if (retailer == string.Empty)
                                    {
                                        retailer =
                                            Regex.Match(buyboxItem, "seller=[0-9A-Za-z]+\">(?<result>[^<]+)</a>",
                                                    RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString()
                                                .Trim();


                                    }

                                    if (retailer.Equals(string.Empty))
                                    {
                                        retailer = Regex.Match(buyboxItem, "seller=[^\"]+\">(?<match>[^<]+)</a>\\s*</span>",
                                                RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["match"].ToString()
                                            .Trim();
                                    }

                                    if (retailer == string.Empty)
                                    {

                                        retailer =
                                            Regex.Match(buyboxItem,
                                                    "<img alt=\"(?<result>[^\"]+)\" src=\"https:\\/\\/images-eu\\.ssl-images-amazon\\.com\\/images\\/I\\/.+?\\.gif\">",
                                                    RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString()
                                                .Trim();
                                    }
                                }

                                // A last logo pattern that also allows a title attribute between
                                // alt and the size attributes. It is tried when every earlier
                                // pattern failed.
                                if (retailer == string.Empty)
                                {
                                    retailer =
                                        Regex.Match(buyboxItem,
                                                @"ecx\.images\-amazon\.com/images/[0-9a-z]/(([0-9a-z\-_/]+._[0-9a-z]+?_)|([0-9a-z\-%/])+)\.(gif|jpg|jpeg|bmp|tif|tiff|png)""(\s*(width|height)=""\d+"")*\s*alt=""(?<result>[0-9a-z\s\-_,\.!'/&]+?)""(\s*title="".+"")*(\s*(width|height)=""\d+"")*\s*border=""0"" />",
                                                RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString()
                                            .Trim();

                                }

                                // Reads the alt text of an image inside the seller-name heading.
                                // It uses IsNullOrWhiteSpace, so a retailer made only of spaces is
                                // also replaced.
                                if (string.IsNullOrWhiteSpace(retailer))
                                {
                                    retailer =
                                        Regex.Match(buyboxItem,
                                            "<h3 class=\"a-spacing-none olpSellerName\">\\s*<a href=\"[^\"]+\"><img alt=\"(?<result>[^\"]+)\"",
                                            RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
                                }


                                // This pair of fixed token and display values gets a fixed seller
                                // ID without a cache or database lookup. sellerID is still 0 here
                                // because it was reset at the top of the row.
                                if (sellerName == "11Fk99GaHSL" && sellerID <= 0 && retailer == "Amazon.sa")
                                {
                                    sellerID = 12957705;//seller check in db
                                }


                                // With both the token and the display name known, the ID is
                                // resolved for the eSA country type. AMPRCache is shared across
                                // calls, so a seller resolved on one page can be reused on later
                                // pages.
                                if (sellerName != string.Empty && sellerID <= 0 && retailer != string.Empty)
                                {
                                    sellerID = IdentifyAmazonMarketplaceSellerID(sellerName, retailer, AMPRCache, (PSCommonLib.PSWS.CountryTypes)PriteRel.ZENRIVIA.CountryTypes.eSA);
                                }

                                // When only the token was found, the token also serves as the
                                // display name, so the lookup still gets two values.
                                if (!string.IsNullOrEmpty(sellerName) && sellerID <= 0 && string.IsNullOrEmpty(retailer))
                                {
                                    if (string.IsNullOrEmpty(retailer))
                                    {
                                        retailer = sellerName;
                                    }

                                    sellerID = IdentifyAmazonMarketplaceSellerID(sellerName, retailer, AMPRCache, (PSCommonLib.PSWS.CountryTypes)PriteRel.ZENRIVIA.CountryTypes.eSA);
                                }
                                else if (sellerID == 0)
                                {
                                    sellerID = -1;
                                }
                            }
                            catch
                            {
                                sellerName = String.Empty;
                            }
                            // The exception is caught by the row's catch, logged and skipped, so
                            // an offer without a resolved seller ID is never added.
                            if (sellerID <= 0)
                            {
                                throw new Exception("Seller could not be identified!");
                            }

                            //Find the price
                            try
                            {
                                // Reads the list price, allowing optional currency text before and
                                // after the number. TryParse uses the thread's current culture:
                                // "149.00" becomes 149.00 where the decimal separator is '.'. An
                                // empty or unparsable match gives -1.
                                if (!decimal.TryParse(Regex.Match(buyboxItem, @"olpOfferPrice a-text-bold"">\s*(SAR\s*)?(?<result>[\d.\.]+)\s*(ريال)?\s*</span>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out price))
                                {
                                    price = -1;
                                }
                                // The add-to-cart hint overrides any parsed number with 0. That
                                // sends the row to the basket lookup below.
                                if (Regex.IsMatch(buyboxItem, "(?<result><span>Add to cart to see price\\.<span class=\"tiny\">)", RegexOptions.IgnoreCase | RegexOptions.Singleline))
                                {
                                    price = 0;
                                }
                            }
                            catch
                            {
                                price = -1;
                            }

                            // The basket lookup runs when there is no usable list price and the
                            // hint is present. The item is posted to the cart and the price is
                            // read back from the cart page. The result goes into basketPrice, and
                            // price is left unchanged.
                            if (price <= 0 && Regex.IsMatch(buyboxItem, "(?<result><span>Add to cart to see price\\.<span class=\"tiny\">)", RegexOptions.IgnoreCase))
                            {
                                //Still need to find the price using basket data
                                webURLState = "https://www.amazon.sa/gp/legacy-handle-buy-box.html";
                                //Need to use offering ID
                                var offeringValue = "1";
                                offeringID = Regex.Match(buyboxItem, "<input type=\"hidden\" name=\"(?<result>offering-id.+?)\" value=\"1\".*?>", RegexOptions.IgnoreCase).Groups["result"].Value.ToString();
                                // Fallback for the older single-quoted hidden input, whose value is
                                // posted below under the offeringID.1 name.
                                if (string.IsNullOrEmpty(offeringID))
                                {
                                    offeringID = "offeringID.1";
                                    offeringValue = Regex.Match(buyboxItem, @"<input type='hidden' name='offeringID.1' value='(?<result>.+?)'>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString();
                                }


                                // The ASIN is read from the details table, or else from the name
                                // of a hidden metric-asin input. Like the offering ID, it becomes
                                // a form field name with value 1.
                                asin = Regex.Match(buyboxItem, "<tr><td class='label'>ASIN<\\/td><td class='value'>(?<result>[^<]+)<\\/td><\\/tr>", RegexOptions.IgnoreCase).Groups["result"].Value.ToString();

                                if (string.IsNullOrEmpty(asin))
                                {
                                    asin = Regex.Match(buyboxItem, "<input type='hidden' name='(?<result>metric-asin.+?)' value='1'>", RegexOptions.IgnoreCase).Groups["result"].Value.ToString();
                                }

                                storeName = HttpUtility.UrlEncode(Regex.Match(buyboxItem, "<input type=\"hidden\" name=\"store-name\" value=\"?(?<result>[^\">]*)", RegexOptions.IgnoreCase).Groups["result"].Value.ToString());
                                // Builds a form body such as
                                // "coliid=&colid=&offering-id.X=1&metric-asin.Y=1&store-name=S&submit.add-to-cart.x=16&submit.add-to-cart.y=5".
                                // The fixed x and y values stand in for a click on the add-to-cart
                                // image button. Only the store name is URL-encoded here.
                                sbPostingData.Append("coliid=&");
                                sbPostingData.Append("colid=&");
                                sbPostingData.Append(offeringID);
                                sbPostingData.Append("=" + offeringValue + "&");
                                sbPostingData.Append(asin);
                                sbPostingData.Append("=1&");
                                sbPostingData.Append("store-name=");
                                sbPostingData.Append(storeName);
                                sbPostingData.Append("&submit.add-to-cart.x=16&submit.add-to-cart.y=5");

                                basketPostData = sbPostingData.ToString();

                                var retryCount = 0;
                                // Posts up to three times while the response still reports an
                                // empty cart. After the third try, parsing goes on with whatever
                                // the last response held.
                                do
                                {
                                    retryCount++;

                                    basketResponse = WebAccess.GetWebData(webURLState, basketPostData, 2, ref responseStatus, "POST",
                                        string.Empty, InternetDataAccess.ParsePageTypes.DynamicPriceIndicatorBasketPostData);
                                } while (retryCount < 3 && Regex.IsMatch(basketResponse, "your shopping cart is empty",
                                    RegexOptions.IgnoreCase));


                                //Find out subtotal value in the cart #BasketData
                                if (0 >= basketPrice)
                                {
                                    // Each subtotal pattern below runs only while basketPrice is
                                    // still zero or less, so the first positive match wins. Each
                                    // of these patterns expects a dollar sign before the amount,
                                    // and 0M is the fallback for an empty match.
                                    basketPrice =
                                        SafeCast.GetValue(
                                            Regex.Match(
                                                    basketResponse,
                                                    "<td.+?>Your current subtotal:</td>\n\\s+?<td.+?class=small>\\$(?<result>.+?)</td>",
                                                    RegexOptions.IgnoreCase
                                                ).Groups["result"].Value, 0M);

                                }

                                if (0 >= basketPrice)
                                {
                                    //New Regex catch for Subtotal                            
                                    basketPrice =
                                        SafeCast.GetValue(
                                            Regex.Match(
                                                    basketResponse,
                                                    "<b>Subtotal: <b class=\"price\">\n\\$(?<result>.+?)\n</b></b><br",
                                                    RegexOptions.IgnoreCase
                                                ).Groups["result"].Value, 0M);
                                }
                                if (0 >= basketPrice)
                                {
                                    //New Regex catch for Subtotal                            
                                    basketPrice =
                                        SafeCast.GetValue(
                                            Regex.Match(
                                                    basketResponse, "<b>Subtotal: <b class=\"price\">\n\\$(?<result>.+?)</b></b><br",
                                                    RegexOptions.IgnoreCase
                                                ).Groups["result"].Value, 0M);
                                }
                                if (0 >= basketPrice)
                                {
                                    //New Regex catch for Subtotal                            
                                    basketPrice =
                                        SafeCast.GetValue(
                                            Regex.Match(basketResponse, "Seller's Price:<span class=\"price\"><b>\\$(?<result>.+?)</b>",
                                                RegexOptions.IgnoreCase
                                                ).Groups["result"].Value, 0M);
                                }

                                if (0 >= basketPrice)
                                {
                                    basketPrice =
                                        SafeCast.GetValue(
                                            Regex.Match(
                                                    basketResponse,
                                                    ">Your current subtotal:</span></td>\\s*\n\\s*<td class=\"tiny\" align=\"right\" style=\"min-width:\\d{1,3}px width:10%\"><span class=\"numbers\">\\$(?<result>.+?)</span></td>",
                                                    RegexOptions.IgnoreCase
                                                ).Groups["result"].Value, 0M);
                                }

                                if (0 >= basketPrice)
                                {
                                    basketPrice = SafeCast.GetValue(Regex.Match(basketResponse,
                                            "<span class=\"price\"><b>\\$(?<result>.+?)</b></span><br /><span class=\"tiny\">\\-\\s*quantity:\\s*1</span><br />",
                                            RegexOptions.IgnoreCase).Groups["result"].Value, 0M);
                                }

                                // As a last resort, the cart page goes to ParseOutProductData with
                                // the basket-response page type.
                                if (0 >= basketPrice)
                                {
                                    basketPrice =
                                        SafeCast.GetValue(ParseOutProductData(basketResponse, 2, (PSCommonLib.Types.RegularExpressionTypes)WeldeMex.PriteRel.Types.RegularExpressionTypes.DynamicPriceIndicatorPostResponse),
                                            0M);
                                }

                                // When no price could be read from the cart, an alert with the
                                // seller ID, plpID, crawler ID, cart page and full listing page is
                                // emailed. The recipients and SMTP server come from configuration.
                                // The row is not skipped; it is still added with basketPrice 0.
                                if (0 >= basketPrice)
                                {
                                    Lib.EmailHelper.SendEmail(string.Format("Crawler Parse Error seller:{0} plpID:{1}", sellerID, plpID),
                                        string.Format("Error pulling price from basketPage at Amazon at Crawler.ParseManager.ParseAmazonMarketPlaceRetailers sellerID:{1} crawlerID:{2} basketData:{0} webdata:{3}", basketResponse, sellerID,
                                            SafeCast.GetValue(System.Configuration.ConfigurationManager.AppSettings["crawlerID"], "UNKNOWN"), webData),
                                        "crawlerteam@company.example",
                                        "systems@company.example",
                                        SafeCast.GetValue(System.Configuration.ConfigurationManager.AppSettings["SMTPServer"], "smtp.company.example"));
                                }
                            }
                            //Find the shipping amount
                            try
                            {
                                // decimal.Parse of the captured shipping amount. Example: "SAR
                                // 15.00" gives 15.00. With no match the group is empty, Parse
                                // throws FormatException, and the catch sets -1.
                                handling = decimal.Parse(Regex.Match(buyboxItem, "<span class=\"olpShippingPrice\">\\s*(SAR\\s*)?(?<result>[\\d\\.]+)\\s*(ريال)?</span>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value);
                            }
                            catch
                            {
                                handling = -1;
                            }

                            if (handling < 0)
                            {
                                //Shipping could be seen as free from marketplaces more specifically Amazon.com
                                //Cannot give it a value of 0 because AMP.com does not always seem to have free ship
                                string sellerProfileData = Regex.Match(buyboxItem, "<span class=('|\")a-color-secondary('|\")>\\s*(?<result>.+?)</span>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString().Trim();
                                if (!string.IsNullOrEmpty(Regex.Match(sellerProfileData, @"(?:<b>)?(?<result>(الشحن مجاني|FREE Shipping))(?:<\/b>)?", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value))
                                {
                                    handling = 0;
                                }
                            }
                            //Finding seller's condition state
                            try
                            {
                                // The first condition pattern needs a newline before the closing
                                // div, so a condition on a single line falls through to the span
                                // and heading patterns below.
                                conditionState = Regex.Match(buyboxItem, "<div class=\"condition\">(?<result>.+?)\\s*\\n\\s*</div", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();
                            }
                            catch
                            {
                                conditionState = string.Empty;
                            }

                            if (string.IsNullOrEmpty(conditionState))
                            {
                                // This pattern is case-sensitive because no RegexOptions are
                                // passed. Newlines inside the captured text are removed.
                                conditionState = Regex.Match(buyboxItem, "<span class=('|\")a-size-medium olpCondition a-text-bold('|\")>\\s*?(?<result>[^<]+)</span>").Groups["result"].Value.ToString().Trim().Replace("\n", string.Empty);
                            }

                            if (string.IsNullOrWhiteSpace(conditionState))
                            {
                                // Accepts only letters, digits, whitespace and hyphens, so a
                                // condition containing other characters does not match here.
                                conditionState = Regex.Match(buyboxItem, "<h3 class=('|\")a-spacing-small olpCondition('|\")>\\s*?(?<result>[0-9a-zA-Z\\s-]+?)\\s*?</h3>").Groups["result"].Value.ToString().Trim().Replace("\n", string.Empty);
                            }
                            //find the ships from locale.
                            try
                            {
                                // Reads the English "Ships from" text, or else the Arabic
                                // ships-from list item.
                                shipsFrom = Regex.Match(buyboxItem, @"Ships from (?<result>[^<]+)</span>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString();
                            }
                            catch
                            {
                                shipsFrom = string.Empty;
                            }
                            if (string.IsNullOrEmpty(shipsFrom))
                            {
                                shipsFrom = Regex.Match(buyboxItem, "a-list-item\">\\s*يشحن من(?<result>[^<]+)</span>").Groups["result"].Value.ToString().Trim().Replace("\n", string.Empty);
                            }
                            //Finally clean all the data and save it.
                            if (!string.IsNullOrWhiteSpace(conditionState))
                            {
                                // Collapses runs of whitespace to one space. Example: "Used  -
                                // Very Good" becomes "Used - Very Good".
                                conditionState = Regex.Replace(conditionState, @"\s{2,}", " ");


                            }

                            // Availability is tried against many layouts in turn, and the first
                            // non-empty result wins. The earlier patterns read a French delivery
                            // label and an availability div. The later ones read olpAvailability
                            // paragraphs and fast-track lists.
                            availability = Regex.Match(buyboxItem, "<b>Information sur la livraison&nbsp;:</b>(?<result>.+?)\\s*\n\\s*<", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString();

                            if (availability == string.Empty)
                            {
                                availability = Regex.Match(buyboxItem, "class=\"availability\">\n\\s*<ul>\n\\s*<li>(<strong>)*(?<result>.+?)(</strong>)*\\n*\\s*?</li>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString();
                            }
                            if (availability == string.Empty)
                            {
                                availability = Regex.Match(buyboxItem, "<div class=\"availability\">\\n\\s*<b>Shipping:</b>(?<result>.+?)\n", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString();
                            }
                            if (availability == string.Empty)
                            {
                                availability = Regex.Match(buyboxItem, "<div class=\"availability\">\\n\\s*(?<result>.+?)\\s*\n\\s*", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString();
                            }
                            if (string.IsNullOrEmpty(availability))
                            {
                                availability = Regex.Match(buyboxItem, "<div class=\"olpAvailability\">\\s*?(?<result>.+?)\\s*?<span id=", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString().Trim();
                            }
                            if (string.IsNullOrEmpty(availability))
                            {
                                availability = Regex.Match(buyboxItem, "<ul class=\"a-vertical olpFastTrack\">\\s*<li><span class=\"a-list-item\">\\s*<span\\s*id=\"[^\"]+\">(?<match>.+?)<span id=\"shippingMessage_ftinfo", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["match"].Value.Trim();
                            }
                            if (string.IsNullOrEmpty(availability))
                            {
                                // The optional group stops the capture before trailing French or
                                // Spanish shipping phrases, so they are left out of availability.
                                availability = Regex.Match(buyboxItem, "<div class=\"olpAvailability\">\\s*?(?<result>.+?)\\s*?(Expédié depuis.+?|Haz tu pedido ahora y.+?)?<br>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString().Trim();
                            }
                            if (string.IsNullOrEmpty(availability))
                            {
                                availability = Regex.Match(buyboxItem, "<div class=\"olpAvailability\">\\s*?(?<result>.+?)\\s*?<br>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString().Trim();
                            }
                            if (string.IsNullOrEmpty(availability))
                            {
                                // This pattern has a 10-second match timeout. If the timeout is
                                // exceeded, Regex throws RegexMatchTimeoutException, which the
                                // row's catch logs before skipping the row.
                                availability = Regex.Match(buyboxItem, "<li class=\"olpFastTrack\"><span class=\"a-list-item\">\\s*<span id=\"[^\"]+\">(?<match>.+?)</span>\\s*<a.+?>Voir les détails</a>\\s*</span>\\s*</span></li>", RegexOptions.IgnoreCase | RegexOptions.Singleline, new TimeSpan(0, 0, 10)).Groups["match"].Value.Trim();
                            }
                            if (string.IsNullOrEmpty(availability))
                            {
                                availability = Regex.Match(buyboxItem, "<p class=\"a-spacing-mini\\s*olpAvailability\">\\s*<ul\\s*class=\"a-unordered-list a-vertical olpFastTrack\">\\s*<li><span\\s*class=\"a-list-item\">\\s*<span id=\"[^\"]+\">(?<match>[^<]+)\\s*<", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["match"].Value.Trim();
                            }
                            if (string.IsNullOrEmpty(availability))
                            {
                                availability = Regex.Match(buyboxItem, "<p class=('|\")a-spacing-mini\\s*(olpAvailability)?('|\")>\\s*?(?<result>.+?)\\s*?<span id=", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString().Trim();
                            }
                            if (string.IsNullOrEmpty(availability))
                            {
                                availability = Regex.Match(buyboxItem, "<p class=('|\")a-spacing-mini\\s*(olpAvailability)?('|\")>\\s*?(?<result>.+?)\\s*?(Expédié depuis.+?|Haz tu pedido ahora y.+?)?<br>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString().Trim();
                            }
                            if (string.IsNullOrEmpty(availability))
                            {
                                availability = Regex.Match(buyboxItem, "<p class=('|\")a-spacing-mini\\s*(olpAvailability)?('|\")>\\s*?<ul class=\"a-vertical\">\\s*?<li><span class=\"a-list-item\">\\s*?(?<result>.+?)\\s*?</span></li>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString().Trim();
                            }

                            if (string.IsNullOrEmpty(availability))
                            {
                                availability = Regex.Match(buyboxItem, "<li class=\"olpFastTrack\"><span class=\"a-list-item\">(?<match>.+?)</span></li>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["match"].Value.ToString().Trim();
                            }

                            if (string.IsNullOrEmpty(availability))
                            {
                                availability = Regex.Match(buyboxItem, "<p class=\"a-spacing-mini\\s*olpAvailability\">\\s*<ul\\s*class=\"(a-unordered-list )?a-vertical olpFastTrack\">\\s*<li><span\\s*class=\"a-list-item\">(?<match>[^<]+)\\s*</span></li>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["match"].Value.Trim();
                            }
                            if (string.IsNullOrEmpty(availability)) {
                                availability = Regex.Match(buyboxItem, "<p class=\"a-spacing-mini olpAvailability\">\\s*<ul class=\"(a-unordered-list )?a-vertical olpFastTrack\">\\s*<li><span class=\"a-list-item\">\\s*<a href=\"[^\"]+\">(?<result>[^<]+)</a>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim();
                            }
                            if (string.IsNullOrEmpty(availability)) {
                                // Takes the whole availability paragraph up to the first closing
                                // list item, then keeps only the collapsed expander's content. If
                                // that paragraph has no expander, availability ends up empty.
                                availability = Regex.Match(buyboxItem, "<p class=\"a-spacing-mini olpAvailability\">.+?</li>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Value.Trim();
                                if (!string.IsNullOrEmpty(availability)) {
                                    availability = Regex.Match(availability, "<div aria-expanded=\"false\" class=\"a-expander-content a-expander-partial-collapse-content\">\\s*(?<result>.+?)\\s*<\\/div>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
                                }
                            }

                            // Any text containing the French out-of-stock phrase is cut down to
                            // that phrase alone, so stock status compares consistently.
                            if (availability.Contains("Temporairement en rupture de stock."))
                            {
                                availability = "Temporairement en rupture de stock.";
                            }

                            // Newlines are removed, then every run of two or more whitespace
                            // characters is collapsed to a single space.
                            // Example: "In stock.\n   Ships soon" becomes "In stock.   Ships soon"
                            // and then "In stock. Ships soon".
                            availability = Regex.Replace(availability, "\n", string.Empty).Trim();
                            availability = Regex.Replace(availability, @"\s{2,}", " ");


                            // HTML comments are removed first, then tags. Entities are decoded
                            // last, so text that was encoded as angle brackets is not stripped as
                            // if it were a tag. Example: "&amp;" becomes "&".
                            availability = CleanRemoveHtmlComments(availability);
                            availability = CleanRemoveHtmlTags(availability);



                            availability = HttpUtility.HtmlDecode(availability);
                            shipsFrom = HttpUtility.HtmlDecode(shipsFrom);

                            //Add the retailers price in with the others so it shows in the list
                            HandleAddParsedContent(ref _parsedContent, price, basketPrice, availability,
                                handling, conditionState, shipsFrom,
                                surcharge, surchargeTax, sellerID, shipping);

                        }
                        catch (Exception exx)
                        {
                            // The log entry carries plpID and the sellerID reached so far, which
                            // is 0 or -1 when the seller was not resolved. The loop then moves on
                            // to the next row.
                            LogController.LogFileLog(string.Format("Error while parsing data for plpID:{0} sellerID:{1}", plpID, sellerID), exx.ToString(), MessageType.exception);
                            //ignore this seller and continue
                        }
                    }
                }
            }
            catch (Exception messageException)
            {
                // Reached for failures outside the row loop, such as missing markers or a short
                // region. Rows already added to _parsedContent before the failure stay there.
                errorDescription = messageException.Message + " " + messageException.StackTrace;
            }
        }

        #endregion
    }
}
