/*
 * Pulls individual seller offers out of a marketplace offer-listing page and turns each one into a
 * parsed product record. ProcessMPSellers cuts the page down to one region and slices it into one
 * block per offer, using whichever offer markup is present. It passes each block to
 * ParseMarketplaceProductBySeller, which maps the seller to an internal id and then reads price,
 * shipping, condition, stock message and rebate through chains of fallback regex patterns before
 * adding the record to the shared ParsedContent. ProcessMPSellers stores the page text and listing
 * id in instance fields, so it must run before the per-seller step, which uses them in its logs
 * and alert email. A failure in one offer is logged and skipped, while a failure for the whole
 * region is returned through errStack.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Configuration;
using System.Globalization;
using System.Text.RegularExpressions;
using WeldeMex.InternetDataAccess;
using WeldeMex.WelleRix.Lib;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Lib;
using WeldeMex.PSCommonLib.Log;
using WeldeMex.PSCommonLib.PSWS;

namespace WeldeMex.WelleRix.MarketPlaceCrawlers.CN
{
    /// <summary>
    /// One instance serves one crawling seller id; its per-call fields make it unsuitable for
    /// parsing two pages at once.
    /// </summary>
    public class AmazonCnmpc : MarketplaceCrawler, IMarketplaceCrawler
    {
        /// <summary>
        /// Used only in log messages here; the same id is also passed to the base class.
        /// </summary>
        private readonly int _sellerId;
        /// <summary>
        /// Fetches cart pages when an offer hides its price until it is added to the cart.
        /// </summary>
        private readonly WebAccess _webAccess;
        /// <summary>
        /// Set on each ProcessMPSellers call and read by the per-seller parse for log and email
        /// text.
        /// </summary>
        private int _plpId;
        /// <summary>
        /// Holds the full page from the latest ProcessMPSellers call so a failed cart-price lookup
        /// can include it in the alert email.
        /// </summary>
        private string _webData;

        /// <summary>
        /// Keeps its own copy of the seller id and creates one WebAccess that all cart fetches by
        /// this instance reuse.
        /// </summary>
        public AmazonCnmpc(int sellerId) : base(sellerId)
        {
            _sellerId = sellerId;
            _webAccess = new WebAccess();
        }

        /// <summary>
        /// Returns the same parsedContent it receives by ref, now holding any offers added by the
        /// per-seller parse. It does not throw: any error in locating the region is caught, and its
        /// message and stack trace are placed in errStack, which stays empty on success.
        /// </summary>
        public ParsedContent ProcessMPSellers(string webData, int plpId, ref ParsedContent parsedContent, ConcurrentDictionary<string, MarketPlaceSeller> marketplaceSellerCache, out string errStack)
        {
            errStack = string.Empty;
            // Stored before any parsing so that per-seller logging and email refer to this call's
            // listing and page.
            _plpId = plpId;
            _webData = webData;

            // Collects one raw text block per offer, including empty blocks from a failed slice;
            // these are parsed only after all slicing is done.
            var arlRawSellerData = new ArrayList();
            try
            {
                // Marker tags that bound the region holding the offers; everything outside them is
                // ignored.
                var sNewSellerDataStartTag = "~morebuyingchoices~";
                var sNewSellerDataEndTag = "~endmorebuyingchoices~";

                // Ordinal comparison matches the marker byte for byte, with no culture-dependent
                // casing.
                var startIndex = webData.IndexOf(sNewSellerDataStartTag, StringComparison.Ordinal);

                if (startIndex <= 0)
                    throw new Exception("No MoreBuyingChoices start tag could be found in data.  Data length = " + webData.Length);

                // The search starts at the start marker, so an end marker that appears earlier in
                // the page is ignored.
                var endIndex = webData.IndexOf(sNewSellerDataEndTag, startIndex, StringComparison.Ordinal);


                if (endIndex <= startIndex)
                    throw new Exception("No EndMoreBuyingChoices end tag could not be found in data. Data length = " + webData.Length);

                //find the last end tag in the data
                var continueLoop = true;
                // Moves endIndex forward to the last end marker in the page. For example, with end
                // markers at 900 and 4000, the loop first finds 4000, then finds nothing further
                // and stops, leaving 4000. Each search starts 10 characters past the current hit.
                while (continueLoop)
                {
                    var tmpIndex = webData.IndexOf(sNewSellerDataEndTag, endIndex + 10, StringComparison.Ordinal);

                    if (tmpIndex > endIndex)
                        endIndex = tmpIndex;
                    else
                        continueLoop = false;
                }

                // The region includes the start marker and stops just before the last end marker.
                var sNewSellerData = webData.Substring(startIndex, endIndex - startIndex);

                // A region of 50 characters or fewer is taken to hold no offers and stops
                // processing through the outer catch.
                if (sNewSellerData.Length <= 50)
                {
                    throw new Exception("Could not parse out valid AmazonMarketplace New Seller data region. Data Length = " + webData.Length + " NewSellerData:" + sNewSellerData);
                }

                startIndex = 0;

                continueLoop = true;

                var tagCount = 0;

                // Each pass slices one offer block. The tagCount value carried between passes
                // makes the next search begin after the previous block's start.
                while (continueLoop)
                {
                    sNewSellerDataStartTag = "<tbody class=\"result\">";
                    sNewSellerDataEndTag = "</tbody";

                    var sSellerSpecificData = string.Empty;

                    try
                    {
                        if (string.IsNullOrEmpty(sSellerSpecificData))
                        {
                            // Picks the start-tag variant by checking the whole region for each
                            // known markup form in turn; a later match overrides an earlier one,
                            // so the last form found wins.
                            sNewSellerDataStartTag = "<div class='a-row a-spacing-medium olpOffer'>"; //amazon 3000+

                            if (Regex.IsMatch(sNewSellerData, "<div class='a-row a-spacing-mini olpOffer'>", RegexOptions.IgnoreCase))
                                sNewSellerDataStartTag = "<div class='a-row a-spacing-mini olpOffer'>";

                            if (Regex.IsMatch(sNewSellerData, "<div class=\"a-row a-spacing-mini olpOffer\">", RegexOptions.IgnoreCase))
                                sNewSellerDataStartTag = "<div class=\"a-row a-spacing-mini olpOffer\">";

                            if (Regex.IsMatch(sNewSellerData, "<div class=\"a-row a-spacing-mini olpOffer\" role=\"row\">", RegexOptions.IgnoreCase))
                                sNewSellerDataStartTag = "<div class=\"a-row a-spacing-mini olpOffer\" role=\"row\">";


                            // The end-tag variant is chosen the same way, with the last matching
                            // check deciding.
                            sNewSellerDataEndTag = "<input name='submit.addToCart' class='a-button-input' type='submit' value='Add to cart'>"; // amazon 3000+

                            if (Regex.IsMatch(sNewSellerData, "name=\"submit.addToCart\" target=\"_blank\" rel=\"nofollow\" class=\"a-button-text a-text-center\">", RegexOptions.IgnoreCase))
                                sNewSellerDataEndTag = "name=\"submit.addToCart\" target=\"_blank\" rel=\"nofollow\" class=\"a-button-text a-text-center\">";

                            if (Regex.IsMatch(sNewSellerData, "<p class=\"a-spacing-none a-text-center olpSignIn\">", RegexOptions.IgnoreCase))
                                sNewSellerDataEndTag = "<p class=\"a-spacing-none a-text-center olpSignIn\">";

                            // The search begins at tagCount (0 on the first pass), so each pass
                            // finds the next offer rather than the same one again.
                            startIndex = sNewSellerData.IndexOf(sNewSellerDataStartTag, tagCount, StringComparison.Ordinal);
                            if (startIndex < 0)
                                throw new Exception("Seller start tag could not be found in data.");
                            // The block starts just after the start tag, so the tag itself is left
                            // out of the slice.
                            startIndex += sNewSellerDataStartTag.Length;
                            // A miss returns -1, so the sum becomes the tag length minus one. With
                            // a 40-character tag that gives 39, which the check below sees as a
                            // miss whenever startIndex is past 39.
                            endIndex = sNewSellerData.IndexOf(sNewSellerDataEndTag, startIndex, StringComparison.Ordinal) + sNewSellerDataEndTag.Length;
                            if (endIndex < startIndex)  // there were a couple occurences of high volume sellers with no add to cart option.  instead, the offers were sometimes preceeded by a small RSS link.  cathching this and catering for it here instead of changing the static value would cover legacy code paths
                            {
                                // Fallback end tags: double-quoted and single-quoted add-to-cart
                                // inputs, then a pre-order input, with the last pattern present in
                                // the region winning.
                                sNewSellerDataEndTag = "<input name=\"submit.addToCart\" class=\"a-button-input\" type=\"submit\" value=\"Add to cart\">";
                                if (Regex.IsMatch(sNewSellerData, "<input name='submit.addToCart' class='a-button-input' type='submit' value='Add to cart'>"))
                                    sNewSellerDataEndTag = "<input name='submit.addToCart' class='a-button-input' type='submit' value='Add to cart'>";
                                if (Regex.IsMatch(sNewSellerData, "<input name=\"submit.addToCart\" class=\"a-button-input\" type=\"submit\" value=\"Add to cart\">", RegexOptions.IgnoreCase))
                                    sNewSellerDataEndTag = "<input name=\"submit.addToCart\" class=\"a-button-input\" type=\"submit\" value=\"Add to cart\">";
                                if (Regex.IsMatch(sNewSellerData, "<input name=\"submit.addToCart\" class=\"a-button-input\" type=\"submit\" value=\"Pre-order this item\">", RegexOptions.IgnoreCase))
                                    sNewSellerDataEndTag = "<input name=\"submit.addToCart\" class=\"a-button-input\" type=\"submit\" value=\"Pre-order this item\">";

                                endIndex = sNewSellerData.IndexOf(sNewSellerDataEndTag, startIndex, StringComparison.Ordinal) + sNewSellerDataEndTag.Length;
                                if (endIndex < startIndex)
                                {
                                    // Last resort matches any add-to-cart input by its common
                                    // prefix, whatever its value text.
                                    if (Regex.IsMatch(sNewSellerData, "<input name=\"submit.addToCart\" class=\"a-button-input\" type=\"submit\" value=\"", RegexOptions.IgnoreCase))
                                        sNewSellerDataEndTag = "<input name=\"submit.addToCart\" class=\"a-button-input\" type=\"submit\" value=\"";
                                    endIndex = sNewSellerData.IndexOf(sNewSellerDataEndTag, startIndex, StringComparison.Ordinal) + sNewSellerDataEndTag.Length;
                                }

                                if (endIndex < startIndex)
                                {
                                    if (Regex.IsMatch(sNewSellerData, "<p class=\"a-spacing-none a-text-center olpSignIn\">", RegexOptions.IgnoreCase))
                                        sNewSellerDataEndTag = "";
                                }
                            }

                            // The slice ends after the end tag, so the tag is included in the
                            // block.
                            sSellerSpecificData = sNewSellerData.Substring(startIndex, endIndex - startIndex);
                        }
                    }
                    catch
                    {
                        // Any failure in this pass, such as a missing start tag or a negative
                        // slice length, ends the loop. An empty block is still added below for
                        // this pass.
                        sSellerSpecificData = string.Empty;
                        continueLoop = false;
                    }

                    // A non-empty slice keeps the loop going; the check two lines below can still
                    // stop it.
                    if (!string.IsNullOrEmpty(sSellerSpecificData)) continueLoop = true;
                    arlRawSellerData.Add(sSellerSpecificData);

                    // The next pass searches from this block's content start, which is past the
                    // current start tag.
                    tagCount = startIndex;

                    // Stops once no further start tag appears after this block's end.
                    if (sNewSellerData.IndexOf(sNewSellerDataStartTag, endIndex, StringComparison.Ordinal) < 0) continueLoop = false;
                }

                if (arlRawSellerData.Count > 0)
                {
                    // Blocks are parsed in page order. An empty block leads to an unidentified
                    // seller, which the per-seller method logs and skips.
                    for (int i = 0; i < arlRawSellerData.Count; i++)
                    {
                        ParseMarketplaceProductBySeller(arlRawSellerData[i].ToString().Trim(), ref parsedContent, marketplaceSellerCache);
                    }
                }
            }
            catch (Exception ex)
            {
                // Region-level failures end up here; any offers already parsed stay in
                // parsedContent, which is still returned.
                errStack = ex.Message + " " + ex.StackTrace;
            }
            return parsedContent;
        }

        /// <summary>
        /// Adds at most one record to parsedContent. If the seller cannot be identified, or any
        /// step throws, the error is logged with this instance's listing and seller ids and nothing
        /// is added.
        /// </summary>
        public void ParseMarketplaceProductBySeller(string mpSellerData, ref ParsedContent parsedContent, ConcurrentDictionary<string, MarketPlaceSeller> marketplaceSellerCache)
        {
            try
            {
                var marketplaceProductData = new MarketplaceProductData();
                var parseManager = new ParseManager();

                var shippingPrice = decimal.Zero;
                var itemPrice = decimal.Zero;
                var basketPrice = decimal.Zero;
                var addToCartPrice = decimal.Zero;
                var basketResponseInfo = string.Empty;
                // Stays 0 unless a branch below assigns it; any value of 0 or below stops the
                // parse after seller identification.
                int sellerId = 0;
                string condition;
                string inventoryMessage;
                string inventoryCountry;

                try
                {
                    // Three patterns are tried in order to get the marketplace seller code from a
                    // seller= link parameter, each used only if the previous one returned an empty
                    // string.
                    var amazonSellerIDMarketPlace = Regex.Match(mpSellerData, "seller=(?<result>[0-9a-z]{6,22})\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();
                    if (amazonSellerIDMarketPlace == string.Empty) amazonSellerIDMarketPlace = Regex.Match(mpSellerData, @"seller=(?<result>[0-9a-z]+)""><b>[0-9a-z\s\-_,\.!'/&]+?</b></a>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();
                    if (amazonSellerIDMarketPlace == string.Empty) amazonSellerIDMarketPlace = Regex.Match(mpSellerData, "seller=(?<result>[0-9a-z]{6,22})&amp;", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();

                    // Reads the seller's display name from the alt text of a seller logo image;
                    // the next three patterns cover text-only name layouts.
                    var amazonSellerIDText = Regex.Match(mpSellerData, @"ecx\.images\-amazon\.com/images/[0-9a-z%]+?/(([0-9/\-%]+/\d+._[0-9a-z]+?_)|([0-9a-z\-%])+)\.(gif|jpg|jpeg|bmp|tif|tiff|png)""(\s*width=""\d+"")*\s*alt=""(?<result>[0-9a-z\s\-_,\.!'/&]+?)""(\s*height=""\d+"")*\s*border=""0"" />", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();

                    if (string.IsNullOrWhiteSpace(amazonSellerIDText))
                    {
                        amazonSellerIDText = Regex.Match(mpSellerData, "<span class=\"a-size-medium a-text-bold\">\\s*<a href=\"/gp/[^\"]+\">(?<result>[^<]+)</a>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
                    }

                    if (string.IsNullOrWhiteSpace(amazonSellerIDText))
                    {
                        amazonSellerIDText = Regex.Match(mpSellerData, "<h3 class=\"a-spacing-none olpSellerName\">\\s*<img alt=\"(?<result>[^\"]+)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
                    }

                    if (string.IsNullOrWhiteSpace(amazonSellerIDText))
                    {
                        amazonSellerIDText = Regex.Match(mpSellerData, "<h3 class=\"a-spacing-none olpSellerName\">\\s*<span class=\"a-size-medium a-text-bold\">\\s*(?<result>[^<]+)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim();
                    }

                    // When no seller code was found, the display name is used instead. Three fixed
                    // names map to fixed codes, and any other name is used as-is.
                    if (string.IsNullOrWhiteSpace(amazonSellerIDMarketPlace) && !string.IsNullOrWhiteSpace(amazonSellerIDText))
                    {
                        switch (amazonSellerIDText)
                        {
                            case "亚马逊美国": amazonSellerIDMarketPlace = "AmazonUS"; break;
                            case "亚马逊英国": amazonSellerIDMarketPlace = "AmazonUK"; break;
                            case "亚马逊德国": amazonSellerIDMarketPlace = "AmazonDE"; break;
                            default: amazonSellerIDMarketPlace = amazonSellerIDText; break;
                        }
                    }

                    // One particular marketplace code, or either of two fixed display names, maps
                    // straight to a fixed internal seller id without a lookup.
                    if (amazonSellerIDMarketPlace == "A1AJ19PSB66TGU" || amazonSellerIDText.Equals("Amazon.cn") || amazonSellerIDText.Equals("亚马逊"))
                    {
                        sellerId = 3811531;
                    }
                    else if (amazonSellerIDMarketPlace != "A1AJ19PSB66TGU" || amazonSellerIDText.Equals("Amazon.cn"))
                    {
                        if (amazonSellerIDMarketPlace == "A1AJ19PSB66TGU" || !amazonSellerIDText.Equals("Amazon.cn"))
                        {
                            if (amazonSellerIDMarketPlace != string.Empty)
                            {
                                // A seller with a code but no display name is looked up using the
                                // code as its name too.
                                if (string.IsNullOrEmpty(amazonSellerIDText)) amazonSellerIDText = amazonSellerIDMarketPlace;
                                // Resolves the code and name to an internal seller id through the
                                // shared cache, scoped to the CN country type.
                                sellerId = parseManager.IdentifyAmazonMarketplaceSellerID(amazonSellerIDMarketPlace, amazonSellerIDText, marketplaceSellerCache, CountryTypes.CN);
                            }
                            else
                            {
                                // A negative id marks that neither a code nor a usable name was
                                // found.
                                sellerId = -1;
                            }
                        }
                    }
                }
                catch (Exception exSeller)
                {
                    // Identification errors are logged here instead of rethrown, so sellerId keeps
                    // whatever value it had when the exception occurred, and the check below then
                    // decides.
                    LogController.LogFileLog(string.Format("Error while identifying seller for plpID:{0} sellerID:{1}", _plpId, _sellerId), exSeller.ToString(), MessageType.Error);
                }
                if (sellerId <= 0)
                {
                    throw new Exception("Seller could not be identified!");
                }


                try //item price
                {
                    // Takes the text after the yuan sign in the offer price span and strips dollar
                    // signs and commas before parsing. For example, "1,299.00" becomes "1299.00",
                    // which parses to 1299.00. A missing match gives an empty string, so parsing
                    // fails and the catch sets -1.
                    itemPrice = decimal.Parse(
                                    Regex.Match(mpSellerData,
                                        @"<span class=('|"")a-size-large a-color-price olpOfferPrice a-text-bold('|"")>\s*?￥(?<result>.+?)\s*?</span>",
                                        RegexOptions.IgnoreCase).Groups["result"].Value.Replace("$", string.Empty).Replace(",", string.Empty));
                    // A "price not displayed" notice forces the item price to zero, even if a
                    // number was parsed.
                    if (Regex.IsMatch(mpSellerData, "(?<result>price not displayed)", RegexOptions.IgnoreCase))
                        itemPrice = decimal.Zero;
                }
                catch
                {
                    itemPrice = decimal.MinusOne;
                }
                // A zero or negative price combined with an add-to-cart-to-see-price notice sends
                // the code to the cart page to read the price there.
                if (itemPrice <= decimal.Zero)
                {
                    if (Regex.IsMatch(mpSellerData, "(?<result><span>Add to cart to see price\\.<span class=\"tiny\">)", RegexOptions.IgnoreCase) ||
                        Regex.IsMatch(mpSellerData, "(?<result>price not displayed)", RegexOptions.IgnoreCase) ||
                        Regex.IsMatch(mpSellerData, "(?<result><span>Add to cart to see product details.</span>)", RegexOptions.IgnoreCase) ||
                        Regex.IsMatch(mpSellerData, "(?<result>Add to cart to see product details.)", RegexOptions.IgnoreCase) ||
                        Regex.IsMatch(mpSellerData, "<div class='a-column a-span2'>\\s*?(?<result>Add to cart to see product details.)\\s*?<span class='a-color-price'>", RegexOptions.IgnoreCase)
                    )
                    {
                        // The offering id is read from a hidden form input, trying the
                        // double-quoted form and then the single-quoted form.
                        var offeringID = Regex.Match(mpSellerData, @"<input type=""hidden"" name=""offeringID.1"" value=""(?<result>.+?)""", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
                        if (string.IsNullOrEmpty(offeringID)) offeringID = Regex.Match(mpSellerData, @"<input type='hidden' name='offeringID.1' value='(?<result>.+?)'>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;


                        var x = 0;
                        string basketData;
                        // Fetches the cart page at most three times. It retries only while the
                        // page says the cart is empty and has no price cell. For example, two
                        // empty-cart responses lead to a third fetch, after which x is 3 and the
                        // loop stops whatever the result.
                        do
                        {
                            x += 1;
                            var basketURL = string.Format("http://www.amazon.com/gp/item-dispatch/ref=dp_ebb_$merchantCount?ie=UTF8&storeID=electronics&itemCount=1&offeringID.1={0}&submit.addToCart=addToCart&signInToHUC=0", offeringID);
                            basketData = _webAccess.GetWebData(basketURL, string.Empty, 2, ref basketResponseInfo, "GET", string.Empty, ParsePageTypes.ShoppingCart);
                        } while (x < 3 && Regex.IsMatch(basketData, "your shopping cart is empty", RegexOptions.IgnoreCase) && !Regex.IsMatch(basketData, "<td class=\"price\">", RegexOptions.IgnoreCase));

                        // Each subtotal pattern is tried only while basketPrice is still not
                        // positive, so the first positive value found wins and later patterns are
                        // skipped.
                        if (basketPrice <= decimal.Zero) basketPrice = SafeCast.GetValue(Regex.Match(basketData, @"<td.+?>Your current subtotal:</td>\n\s+?<td.+?class=small>\$(?<result>.+?)</td>", RegexOptions.IgnoreCase).Groups["result"].Value, decimal.Zero);
                        if (basketPrice <= decimal.Zero) basketPrice = SafeCast.GetValue(Regex.Match(basketData, "<b>Subtotal: <b class=\"price\">\n\\$(?<result>.+?)\n</b></b><br", RegexOptions.IgnoreCase).Groups["result"].Value, decimal.Zero);
                        if (basketPrice <= decimal.Zero) basketPrice = SafeCast.GetValue(Regex.Match(basketData, "<b>Subtotal: <b class=\"price\">\n\\$(?<result>.+?)</b></b><br", RegexOptions.IgnoreCase).Groups["result"].Value, decimal.Zero);
                        if (basketPrice <= decimal.Zero) basketPrice = SafeCast.GetValue(Regex.Match(basketData, @"Seller's Price:<span class=""price""><b>\$(?<result>.+?)</b>", RegexOptions.IgnoreCase).Groups["result"].Value, decimal.Zero);
                        if (basketPrice <= decimal.Zero) basketPrice = SafeCast.GetValue(Regex.Match(basketData, ">Your current subtotal:</span></td>\\s*\n\\s*<td class=\"tiny\" align=\"right\" style=\"min-width:\\d{1,3}px width:10%\"><span class=\"numbers\">\\$(?<result>.+?)</span></td>", RegexOptions.IgnoreCase).Groups["result"].Value, decimal.Zero);
                        if (basketPrice <= decimal.Zero) basketPrice = SafeCast.GetValue(Regex.Match(basketData, @"<span class=""price""><b>\$(?<result>.+?)</b></span><br /><span class=""tiny"">\-\s*quantity:\s*1</span><br />", RegexOptions.IgnoreCase).Groups["result"].Value, decimal.Zero);

                        // If no cart pattern yields a positive price, an alert email is sent with
                        // both the cart page and the full listing page. The crawler id and SMTP
                        // server come from app settings, with fallback values.
                        if (basketPrice <= decimal.Zero)
                        {
                            EmailHelper.SendEmail(
                                string.Format("Crawler Parse Error seller:{0} plpID:{1}", sellerId, _plpId),
                                string.Format("Error pulling price from basketPage at Amazon at Crawler.ParseManager.ParseAmazonMarketPlaceRetailers sellerID:{1} crawlerID:{2} basketData:{0} webdata:{3}", basketData, sellerId, SafeCast.GetValue(ConfigurationManager.AppSettings["crawlerID"], "UNKNOWN"), _webData),
                                "crawler.alerts@mail.example",
                                "ops.team@mail.example",
                                SafeCast.GetValue(ConfigurationManager.AppSettings["SMTPServer"], "smtp.mail.example"));
                        }
                    }
                }
                // Shipping starts from the older "+ $" shipping block; -1 marks it as still
                // unknown and each later block below runs only while it is negative.
                try //itemshipping price
                {
                    shippingPrice = decimal.Parse(Regex.Match(mpSellerData, @"<div class=""shipping_block""><span class=""price_shipping"">\+ \$(?<result>.+?)</span>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString());
                }
                catch
                {
                    shippingPrice = decimal.MinusOne;
                }

                //free shipping
                if (shippingPrice < decimal.Zero)
                {
                    var sShippingFreeMatchTestString = string.Empty;

                    try
                    {
                        // An old free-shipping sentence sets shipping to zero when its captured
                        // word is "free" in any case.
                        sShippingFreeMatchTestString = Regex.Match(mpSellerData, @"this item ships for <b>(?<result>FREE) with Super Saver Shipping</b>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
                    }
                    catch { shippingPrice = decimal.MinusOne; }

                    if (sShippingFreeMatchTestString.ToLower() == "free")
                    { shippingPrice = decimal.Zero; }
                }

                //free shipping cn
                if (shippingPrice < decimal.Zero)
                {
                    // Reads the first secondary-colour span. If that span holds script data rather
                    // than text, a different pattern extracts the shipping phrase instead.
                    var sMatchString = Regex.Match(mpSellerData, @"<span class=('|"")a-color-secondary('|"")>\s*(?<result>.+?)\s*</span>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
                    if (sMatchString.Contains("','SuperSaverShipping','")) // js data
                    { sMatchString = Regex.Match(mpSellerData, @"此商品可以享受<b>(?<result>[^<]+)</b> <a href=""/gp/help/customer/display.html", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value; }

                    // Either of two fixed free-delivery phrases sets shipping to zero.
                    if (sMatchString.ToLower().Equals("免费配送") || sMatchString.ToLower().Equals("免费送货"))
                        shippingPrice = decimal.Zero;
                }

                if (shippingPrice < decimal.Zero)
                {
                    try
                    {
                        // Skips any leading non-digit characters, such as a currency sign, in the
                        // shipping price span and converts the rest. If this fails, shipping stays
                        // at -1 and that value is passed on to the record.
                        shippingPrice = Convert.ToDecimal(Regex.Match(mpSellerData, "<span class=\"olpShippingPrice\">[^0-9]+?(?<result>.+?)</span>", RegexOptions.IgnoreCase).Groups["result"].Value.Trim());
                    }
                    catch
                    {
                        shippingPrice = decimal.MinusOne;
                    }
                }

                try //itemcondition
                {
                    // The first of several condition patterns; each fallback below runs only if
                    // the previous one left the condition empty, and line breaks are removed from
                    // the result.
                    condition = Regex.Match(mpSellerData, @"<h3 class=""a-spacing-small olpCondition"">\s*(?<result>.+?)</h3>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim().Replace("\n", string.Empty);
                }
                catch
                {
                    condition = string.Empty;
                }
                if (string.IsNullOrEmpty(condition))
                {
                    condition = Regex.Match(mpSellerData, @"<span class=('|"")a-size-medium olpCondition a-text-bold('|"")>\s*?(?<result>[0-9a-zA-Z\s-]+?)\s*?</span>").Groups["result"].Value.Trim().Replace("\n", string.Empty);
                }
                if (string.IsNullOrWhiteSpace(condition))
                {
                    condition = Regex.Match(mpSellerData, @"<h3 class=('|"")a-spacing-small olpCondition('|"")>\s*?(?<result>.+?)\s*?</h3>").Groups["result"].Value.Trim().Replace("\n", string.Empty);
                }
                if (string.IsNullOrEmpty(condition))
                {
                    condition = TryRegexMatch("<div class=\"a-section a-spacing-small\">\\s*<span class=\"a-size-medium olpCondition a-text-bold\">\\s*(?<match>.+?)\\s*</span>\\s*</div>", mpSellerData, "match");
                }

                // One fixed condition phrase is normalised to "New"; every other condition text is
                // kept as found.
                if (condition.Equals("全新品"))
                {
                    condition = "New";
                }
                try //itemStock
                {
                    // Takes the text after "Ships from" up to the next newline, dropping any
                    // trailing ", United States." or link markup.
                    inventoryCountry = Regex.Match(mpSellerData, "Ships from (?<result>.+?)(, United States.\\s*)*(<a href.*)*\\n", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString();
                }
                catch
                {
                    inventoryCountry = string.Empty;
                }

                // Stock-message patterns are tried in order, each only while the message is still
                // empty, covering the older availability list and several newer availability
                // layouts.
                inventoryMessage = Regex.Match(mpSellerData, "class=\"availability\">\n\\s*<ul>\n\\s*<li><strong>(?<result>.+?)</strong></li>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
                if (string.IsNullOrEmpty(inventoryMessage))
                {
                    inventoryMessage = Regex.Match(mpSellerData, @"<p class=""a-spacing-mini olpAvailability"">\s*?<ul class=""a-vertical"">\s*?<li><span class=""a-list-item"">\s*?(?<result>.+?)\s*?<style type=""text/css"">", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim();
                }
                if (string.IsNullOrEmpty(inventoryMessage))
                {
                    inventoryMessage = Regex.Match(mpSellerData, @"<p class=""a-spacing-mini olpAvailability"">\s*<ul class=""a-vertical olpFastTrack"">\s*<li><span class=""a-list-item"">(?<match>.+?)</span></li>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["match"].Value.Trim();
                }
                if (string.IsNullOrEmpty(inventoryMessage))
                {
                    inventoryMessage = Regex.Match(mpSellerData, @"<p class=""a-spacing-mini olpAvailability"">\s*?<ul class=""a-vertical"">\s*?<li><span class=""a-list-item"">\s*?(?<result>.+?)\s*?</span></li>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim();
                }
                if (string.IsNullOrEmpty(inventoryMessage))
                {
                    inventoryMessage = Regex.Match(mpSellerData, @"<p class=""a-spacing-mini olpAvailability"">\s*?(?<result>.+?)\s*?<style type=""text/css"">", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim();
                }
                if (string.IsNullOrEmpty(inventoryMessage))
                {
                    var stockshipsfrom = Regex.Match(mpSellerData, @"<p class=""a-spacing-mini olpAvailability"">\s*?(?<result>.+?)\s*?发货地", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim();
                    inventoryMessage = stockshipsfrom;
                }
                if (string.IsNullOrEmpty(inventoryMessage))
                {
                    inventoryMessage = Regex.Match(mpSellerData, @"<li class=""olpFastTrack""><span class=""a-list-item"">(?<match>.+?)</span></li>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["match"].Value.Trim();
                }


                // Any message that contains this fixed phrase is reduced to the phrase alone.
                if (inventoryMessage.Contains("延期交货"))
                {
                    inventoryMessage = "延期交货";
                }

                // Removes HTML tags and non-breaking-space entities before the script check below.
                inventoryMessage = Regex.Replace(inventoryMessage, @"<[^>]+>|&nbsp;", "").Trim();

                // When script text has leaked into the message, only the text before the first
                // "if" is kept.
                if (inventoryMessage.Contains("function()"))
                {
                    inventoryMessage = Regex.Match(inventoryMessage, @"^(?<match>.+?)\s*if", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["match"].Value.Trim();
                }

                // Fallback to an address span whose text ends in a full-width full stop.
                if (string.IsNullOrEmpty(inventoryMessage))
                {
                    inventoryMessage = TryRegexMatch("<span class=\"Ft-Address\">(?<result>.+?。)</span></span>", mpSellerData, "result");
                    inventoryMessage = CleanRemoveHTMLTags(inventoryMessage);
                }

                if (string.IsNullOrWhiteSpace(inventoryMessage))
                {
                    inventoryMessage = Regex.Match(mpSellerData, @"<ul class=""a-unordered-list a-vertical olpFastTrack"">\s*<li><span class=""a-list-item"">\s*(?<result>.+?)</span></li>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Replace("\n", "").Trim();
                }

                // Final cleanup strips tags again and collapses runs of whitespace, so "ships
                // within 2 days" becomes "ships within 2 days".
                inventoryMessage = CleanRemoveHTMLTags(inventoryMessage);
                inventoryMessage = Regex.Replace(inventoryMessage, @"\s{2,}", " ");

                // The rebate amount is stored in addToCartPrice. Seller ids 2 and 338 each have
                // their own rebate patterns, and every other seller uses one generic pattern. A
                // failed parse gives zero.
                switch (sellerId)
                {
                    case 2:
                        var mailinRebate = @"<b>Mail-In Rebate:.{0,1}</b>.{0,1}See our <a .+?>special offer and get <{0,1}.*?>{0,1}\$(?<result>.+?)</.*?>\s{0,1}back</a> when you buy this product from Amazon\.com</li";

                        try
                        {
                            // A missing match yields an empty string, so decimal.Parse throws and
                            // the catch sets the rebate to zero.
                            addToCartPrice = decimal.Parse(Regex.Match(mpSellerData, mailinRebate, RegexOptions.IgnoreCase).Groups["result"].Value);
                        }
                        catch
                        { addToCartPrice = decimal.Zero; }

                        if (addToCartPrice <= decimal.Zero)
                        {
                            mailinRebate = @"Mail-In Rebate: See our <a href="".+?"">special offer and get <span class=""price"">\$(?<result>.+?)</span> back</a> when you buy this product from Amazon.com";

                            try
                            { addToCartPrice = decimal.Parse(Regex.Match(mpSellerData, mailinRebate, RegexOptions.IgnoreCase).Groups["result"].Value); }
                            catch { addToCartPrice = decimal.Zero; }
                        }

                        break;

                    case 338:
                        mailinRebate = @"<b>Mail-In Rebate:.{0,1}</b>.{0,1}See our <a .+?>special offer and get <{0,1}.*?>{0,1}\$(?<result>.+?)</.*?>\s{0,1}back</a> when you buy this product from Amazon\.com</li";

                        try
                        { addToCartPrice = decimal.Parse(Regex.Match(mpSellerData, mailinRebate, RegexOptions.IgnoreCase).Groups["result"].Value); }
                        catch { addToCartPrice = decimal.Zero; }

                        //J&R
                        if (addToCartPrice == decimal.Zero)
                        {
                            try
                            {
                                mailinRebate = @"<b>J&R Music and Computer World Rebates:</b> \$(?<result>.+?)manufacturer's mail-in rebate available";
                                addToCartPrice = decimal.Parse(Regex.Match(mpSellerData, mailinRebate, RegexOptions.IgnoreCase).Groups["result"].Value);
                            }
                            catch
                            {
                                try
                                {
                                    mailinRebate = @"<b>J&R Music and Computer World Rebates:</b> \$(?<result>.+?)J&R Exclusive Rebate";
                                    addToCartPrice = decimal.Parse(Regex.Match(mpSellerData, mailinRebate, RegexOptions.IgnoreCase).Groups["result"].Value);
                                }
                                catch
                                {
                                    addToCartPrice = decimal.Zero;
                                }
                            }
                        }

                        break;

                    default:
                        mailinRebate = @"Rebates:</b> \$(?<result>.+?) rebate";

                        try
                        { addToCartPrice = decimal.Parse(Regex.Match(mpSellerData, mailinRebate, RegexOptions.IgnoreCase).Groups["result"].Value); }
                        catch { addToCartPrice = decimal.Zero; }

                        break;
                }

                // All numeric values are formatted with the invariant culture so the decimal point
                // is always a dot. The arguments are positional: a fixed 0 fills one numeric slot,
                // three trailing text slots are empty, and a shipping value of -1 is passed
                // through unchanged.
                marketplaceProductData.AddParsedValuesToMarketplaceData(ref marketplaceProductData, sellerId.ToString(), string.Empty,
                    itemPrice.ToString(CultureInfo.InvariantCulture),
                    basketPrice.ToString(CultureInfo.InvariantCulture),
                    addToCartPrice.ToString(CultureInfo.InvariantCulture),
                    0.ToString(CultureInfo.InvariantCulture),
                    shippingPrice.ToString(CultureInfo.InvariantCulture),
                    inventoryMessage,
                    inventoryCountry,
                    condition,
                    string.Empty,
                    string.Empty,
                    string.Empty);

                // The record is added to the caller's parsedContent, the same object
                // ProcessMPSellers returns.
                marketplaceProductData.AddDataToAmazonParsedContent(ref parsedContent, marketplaceProductData);
            }
            catch (Exception ex)
            {
                // Catches the unidentified-seller exception and any other parse error, so one bad
                // offer block does not stop the remaining blocks.
                LogController.LogFileLog(string.Format("Error while parsing data for plpID:{0} sellerID:{1}", _plpId, _sellerId), ex.ToString(), MessageType.Error);
            }
        }

    }
}
