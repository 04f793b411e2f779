/*
 * Pulls marketplace seller offers out of two kinds of page data and passes each one to
 * HandleAddMarketplaceParsedContent, which receives the shared _parsedContent by reference. The
 * listing-page parser cuts out the region between the more-buying-choices markers and splits it
 * into per-seller HTML tables with regular expressions. Each table then goes through seller
 * identification, price, shipping, availability and rebate extraction, with decimal.MinusOne
 * marking a value that was not found. The offer-data parser finds JSON-like offer objects, skips
 * sellers already present in _parsedContent.Misc, and reads seller, price, shipping and condition.
 * Both methods catch failures per offer, so one bad listing is logged and skipped, and they report
 * a failure of the whole parse through errorDescription instead of throwing.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Configuration;
using System.Linq;
using System.Text.RegularExpressions;

using WeldeMex.WelleRix.Lib;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Lib;
using WeldeMex.PSCommonLib.Log;
using WeldeMex.PSCommonLib.PSWS;

namespace WeldeMex.WelleRix {
    public partial class ParseManager {

        /// <summary>
        /// Never throws. A failure before the listings are split leaves the message and stack trace
        /// in errorDescription; a failure inside one listing is logged with plpID and the loop
        /// moves on. Nothing is returned, because each accepted listing is appended through
        /// HandleAddMarketplaceParsedContent. MPRCache is only passed through to
        /// IdentifyBuyMarketplaceSellerID.
        /// </summary>
        public void ParsePixmaniaUKMarketplaceRetailers(string webData, out string errorDescription, ConcurrentDictionary<string, MarketPlaceSeller> MPRCache, int plpID) {

            // Stays empty on success; only the outer catch replaces it.
            errorDescription = string.Empty;

            string dataRegion = string.Empty;
            string startSearchTag = string.Empty;
            string endSearchTag = string.Empty;

            int startIndex = 0;
            int endIndex = 0;
            int nextEndTagIndex = 0;

            string listingData = string.Empty;
            // Holds the captured table bodies as objects, which are read back with ToString.
            ArrayList marketPlaceRetailerListingData = new ArrayList();

            try {

                startSearchTag = @"~morebuyingchoices~";
                endSearchTag = @"~endmorebuyingchoices~";

                startIndex = webData.IndexOf(startSearchTag);

                // IndexOf returns -1 when the tag is missing. The <= 0 test also rejects a start
                // tag at position zero, so at least one character must come before the tag.
                if (startIndex <= 0) {
                    throw new Exception("No MoreBuyingChoices start tag could be found in data.  Data length = " + webData.Length);
                }

                // The search begins at startIndex, so an end tag that appears before the start tag
                // is ignored. A result of -1 fails the next check.
                endIndex = webData.IndexOf(endSearchTag, startIndex);

                if (endIndex <= startIndex) {
                    throw new Exception("No EndMoreBuyingChoices end tag could not be found in data. Data length = " + webData.Length);
                }

                // double check that we got all of the listing data.  We want to be sure that we got the last instance of the matching end tag
                bool continueLoop = true;
                // Each pass searches from endIndex + 10, which still lies inside the 22-character
                // end tag just found. That tag is therefore not found again, and the start index
                // never passes the end of webData. Example: end tags at 500 and 900 give endIndex
                // 900 after two passes.
                while (continueLoop) {

                    // move the search start past the area we just found.
                    nextEndTagIndex = webData.IndexOf(endSearchTag, endIndex + 10);

                    // A later end tag moves endIndex forward; -1 stops the loop.
                    if (nextEndTagIndex > endIndex) {
                        endIndex = nextEndTagIndex;
                        continueLoop = true;
                    } else {
                        continueLoop = false;
                    }
                }

                // The region starts at the start tag and stops just before the last end tag, so it
                // includes the start tag but not the end tag.
                dataRegion = webData.Substring(startIndex, endIndex - startIndex);

                // A region of 50 characters or fewer holds little beyond the 19-character start
                // tag, so it is treated as a page without seller data.
                if (dataRegion.Length <= 50) {
                    throw new Exception("Could not parse out valid buy.com (US) Marketplace Seller data region. Data Length = " + webData.Length
                        + " NewSellerData:" + dataRegion);
                }

                var sellerPrice = 0m;
                var totalPrice = 0m;
                decimal dealPrice = 0m;
                // Zero means no seller is identified; a listing still at 0 or below after
                // identification is rejected.
                int buySellerID = 0;
                string conditionText = string.Empty;

                string shippingInformation = string.Empty;
                string encodedURL = string.Empty;

                // -1 means shipping is not yet known. Later steps only search for shipping while
                // it is negative, so a step that sets it to 0 ends those searches.
                decimal shippingCharge = decimal.MinusOne;
                string sellerStockLevel = string.Empty;
                decimal mailInRebateAmount = 0.0M;

                decimal totalDealAmount = 0;
                string mpSellerName = string.Empty;

                string sellerInfoURL = string.Empty;

                sellerStockLevel = string.Empty;

                // Each match is one seller listing, with the lazy group ending at the first
                // closing sequence after the table opening. Without RegexOptions.Singleline, '.'
                // does not cross a newline, so a listing must sit on one line of the data to be
                // captured.
                MatchCollection matches = Regex.Matches(dataRegion, @"<table cellspacing=""4"" cellpadding=""0"" border=""0"" width=""95%"">(?<result>.+?)</div></td></tr></table></td></tr>", RegexOptions.IgnoreCase);

                marketPlaceRetailerListingData.Clear();
                foreach (Match m in matches) {
                    marketPlaceRetailerListingData.Add(m.Groups["result"].Value);
                }

                if (marketPlaceRetailerListingData.Count > 0) {
                    for (int cntr = 0; cntr < marketPlaceRetailerListingData.Count; cntr++) {

                        try {

                            #region reset variables
                            // Everything is reset per listing so that, when a pattern fails to
                            // match, no value from the previous seller carries into this one.
                            sellerPrice = 0;
                            totalPrice = 0;
                            dealPrice = 0;
                            shippingCharge = decimal.MinusOne;

                            buySellerID = 0;

                            totalDealAmount = 0;
                            mailInRebateAmount = 0.0M;

                            sellerInfoURL = string.Empty;
                            shippingInformation = string.Empty;
                            sellerStockLevel = string.Empty;

                            mpSellerName = string.Empty;
                            encodedURL = string.Empty;
                            conditionText = string.Empty;
                            #endregion

                            listingData = marketPlaceRetailerListingData[cntr].ToString().Trim();

                            #region process MPR Name/BuySellerID
                            mpSellerName = string.Empty;

                            try {

                                // encodedURL receives the 3 to 16 digit sellerid value followed by
                                // '&' anywhere in the listing, not a URL, and that value is the
                                // unique ID looked up below. With no match the group value is an
                                // empty string, not null.
                                encodedURL = Regex.Match(listingData, @"sellerid=(?<result>\d{3,16})&", RegexOptions.IgnoreCase).Groups["result"].ToString().Trim();
                                mpSellerName = Regex.Match(listingData, @"<b>Seller: </b><a href=""/listing/sellersummary.asp\?sellerID=.+?"" class=""blueText"">(?<result>.+?)</a>", RegexOptions.IgnoreCase).Groups["result"].ToString().Trim();

                                // A name containing '</' means the lazy capture ran across closing
                                // tags into other markup, so the name is discarded.
                                if (Regex.IsMatch(mpSellerName, @"</", RegexOptions.IgnoreCase)) {
                                    mpSellerName = string.Empty;
                                }

                                // A listing sold by the site itself has no seller link, only plain
                                // 'Seller: Buy.com' text. It gets the fixed ID 1 and the name
                                // buy.com, and ID 1 also selects the first rebate branch below.
                                if (mpSellerName == string.Empty && Regex.IsMatch(listingData, @"(?<result><b>Seller:\s*</b>Buy.com\s*(&nbsp;)*)", RegexOptions.IgnoreCase)) {
                                    buySellerID = 1;
                                    mpSellerName = "buy.com";
                                }

                                // Runs whenever both values exist, so for the site's own listing a
                                // found sellerid replaces the fixed ID 1 with the looked-up ID.
                                // The lookup uses the USA country type and the shared MPRCache.
                                if (encodedURL != string.Empty && mpSellerName != string.Empty) {
                                    buySellerID = IdentifyBuyMarketplaceSellerID(encodedURL, mpSellerName, MPRCache, CountryTypes.usa);
                                }

                            } catch {
                                // A failure here only clears encodedURL. buySellerID keeps its
                                // value, so a listing already given ID 1 still passes.
                                encodedURL = string.Empty;
                            }


                            // Listings without an identified seller are stopped here; the
                            // per-listing catch logs them and nothing is added.
                            if (buySellerID <= 0) {
                                throw new Exception("Seller could not be identified!");
                            }
                            #endregion process MPR Name/BuySellerID

                            #region process Selling Price

                            try {
                                // With no match the group is empty, decimal.Parse throws
                                // FormatException, and the catch turns that into -1. '$' and
                                // commas are removed first, so '$1,249.00' becomes 1249.00, parsed
                                // in the current culture.
                                sellerPrice = decimal.Parse(Regex.Match(listingData, @"Price:</b></td><td valign=""top"" align=""right""><b>\$(?<result>.+?)</b></td><tr>", RegexOptions.IgnoreCase).Groups["result"].Value.ToString().Replace("$", string.Empty).Replace(",", string.Empty));

                                // currently not processing any MOBs
                                if (Regex.IsMatch(listingData, @"(?<result><span>Add to cart to see price\.<span class=""tiny"">)", RegexOptions.IgnoreCase)) {
                                    // When the price is hidden behind the cart, the figure is
                                    // zeroed so that the hidden-price handling below can run.
                                    sellerPrice = 0;
                                }

                            } catch {
                                // -1 marks a price that could not be read, which differs from 0
                                // for a hidden price.
                                sellerPrice = decimal.MinusOne;
                            }

                            #endregion process Selling Price

                            #region process Shipping Charge


                            try {
                                try {
                                    // With a literal $0.00 shipping line the total equals the item
                                    // price. The total is taken as the seller price, and shipping
                                    // is set to 0 when that total is positive. Example: Price
                                    // $19.99, Shipping $0.00 and Total $19.99 give sellerPrice
                                    // 19.99 and shippingCharge 0.
                                    if (Regex.IsMatch(listingData, @"Shipping:</b></td><td valign=""top"" align=""right""><b>\$0.00</b>", RegexOptions.IgnoreCase)) {
                                        sellerPrice = decimal.Parse(Regex.Match(listingData, @"Total:</b></td><td valign=""top"" align=""right""><b class=""bluetext"">\$(?<result>.+?)</b></td></tr>", RegexOptions.IgnoreCase).Groups["result"].Value.ToString().Replace("$", string.Empty).Replace(",", string.Empty));
                                        if (sellerPrice > 0) {
                                            shippingCharge = 0;
                                        }
                                    }
                                } catch {
                                    // A missing total here overwrites any price found above with
                                    // -1.
                                    sellerPrice = decimal.MinusOne;
                                }

                                // The total is read into totalPrice only when no positive price is
                                // known; sellerPrice is zeroed again if the price is hidden.
                                if (sellerPrice <= 0) {
                                    totalPrice = decimal.Parse(Regex.Match(listingData, @"Total:</b></td><td valign=""top"" align=""right""><b class=""bluetext"">\$(?<result>.+?)</b></td></tr>", RegexOptions.IgnoreCase).Groups["result"].Value.ToString().Replace("$", string.Empty).Replace(",", string.Empty));

                                    // ignore MOBS for now
                                    if (Regex.IsMatch(listingData, @"(?<result><span>Add to cart to see price\.<span class=""tiny"">)", RegexOptions.IgnoreCase)) {
                                        sellerPrice = 0;
                                    }
                                }
                            } catch {
                                // Covers a missing or unreadable total, leaving totalPrice at -1.
                                totalPrice = decimal.MinusOne;
                            }

                            // When both prices are missing and a hidden-price marker is present,
                            // the only figure left is a red deal price. Two layouts are tried
                            // before the alert.
                            if (sellerPrice <= 0 && totalPrice <= 0) {

                                if (Regex.IsMatch(listingData, @"(?<result><span>Add to cart to see price\.<span class=""tiny"">)", RegexOptions.IgnoreCase) ||
                                    Regex.IsMatch(listingData, @"(?<result>Click for Price)", RegexOptions.IgnoreCase)) {

                                    // get the deal price where a deal/coupon is applied so no we have Price and corresponding MOB
                                    // example include xbox 361-00011, has Price $195 for sellerID = 44294130 buy.com (usa) and deal price $179.99
                                    try {
                                        // Singleline lets this pattern span line breaks. Any
                                        // failure, including no match, gives -1 so that the next
                                        // layout is tried.
                                        dealPrice = decimal.Parse(Regex.Match(listingData, @"color:#cc0000;"">\$(?<result>.+?)</b>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString());
                                    } catch {
                                        dealPrice = decimal.MinusOne;
                                    }

                                    // The second layout is tried only when the first gave nothing
                                    // usable.
                                    if (dealPrice <= 0) {

                                        try {
                                            dealPrice = decimal.Parse(Regex.Match(listingData, @"<b>Price: </b></span></td><td align=""right""><span style=""font-size:11px; color:#cc0000;""><b>\$(?<result>.+?)</b></span>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString());
                                        } catch {
                                            dealPrice = decimal.MinusOne;
                                        }
                                    }

                                    if (dealPrice <= 0) {

                                        // The alert carries the seller ID, plpID, the crawlerID
                                        // setting (UNKNOWN when absent) and the whole webData; the
                                        // SMTP host comes from the SMTPServer setting or a
                                        // default. The listing still goes on to the add call with
                                        // its non-positive price.
                                        EmailHelper.SendEmail(
                                            string.Format("Crawler Parse Error seller:{0} plpID:{1}", buySellerID, plpID),
                                            string.Format("Error pulling price from basketPage at Amazon at Crawler.ParseManager.ParseAmazonMarketPlaceRetailers" +
                                                " sellerID:{0} crawlerID:{1} basketData:{2} webdata:{3}",
                                                buySellerID,
                                                SafeCast.GetValue(ConfigurationManager.AppSettings["crawlerID"], "UNKNOWN"),
                                                conditionText,
                                                webData),
                                            "crawlerteam@crawler.example",
                                            "systems@crawler.example",
                                            SafeCast.GetValue(ConfigurationManager.AppSettings["SMTPServer"], "mailhost.example"));
                                    }
                                }
                            }

                            // additional check to process any non-MOB marketplace sellers
                            try {
                                // Matches only the red-price layout that ends in 'includes
                                // rebates'; when it matches with any non-negative price,
                                // sellerPrice is zeroed. When it does not match, decimal.Parse of
                                // the empty group throws, and the empty catch leaves sellerPrice
                                // as it was.
                                if (decimal.Parse(Regex.Match(listingData,
                                                                @"Price:</b></td><td valign=""top"" align=""right""><b style=""color:#cc0000;"">\$(?<result>.+?)</b></td><tr><tr><td valign=""top"" align=""left""><b>Shipping:</b></td><td valign=""top"" align=""right""><b>\$[0-9\.,]+</b></td><tr><tr height=""1""><td valign=""top"" colspan=""2"" bgcolor=""#000""><img src=""http://ak.buy.com/buy_assets/v6/img/clear.gif"" height=""1"" width=""1"" border=""0"" /></td><tr><tr><td valign=""top"" align=""left""><b class=""bluetext"">Total:</b></td><td valign=""top"" align=""right""><b class=""bluetext"">\$[0-9,\.]+?</b></td></tr><tr><td valign=""top"" align=""right"" colspan=""2"" style=""font-size:11px;"">includes rebates</td>",
                                                                RegexOptions.IgnoreCase).Groups["result"].Value.ToString().Replace("$", string.Empty).Replace(",", string.Empty)) >= 0) {
                                    sellerPrice = 0;
                                }
                            } catch {
                            }

                            // Shipping is searched only while it is still -1, so a 0 set by the
                            // free-shipping total branch is kept. Layouts are tried in order, and
                            // each failure resets the value to -1 for the next.
                            if (shippingCharge < 0) {
                                try {
                                    // Singleline and the optional '&nbsp;' runs let the label and
                                    // amount cells span line breaks. Example: a span holding
                                    // '$4.95' after the Shipping label gives 4.95.
                                    shippingCharge = decimal.Parse(Regex.Match(listingData, @"Shipping:(&nbsp;)*</nobr>(&nbsp;)*</span></td><td align=""right""><span style=""font-size:11px;"">\$(?<result>.+?)</span></td></tr>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString());
                                } catch {
                                    shippingCharge = decimal.MinusOne;
                                }

                                if (shippingCharge < 0) {

                                    try {
                                        // Bold-cell layout with the bold label.
                                        shippingCharge = decimal.Parse(Regex.Match(listingData, @"<b>Shipping:</b></td><td valign=""top"" align=""right""><b>\$(?<result>.+?)</b></td>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString());
                                    } catch {
                                        shippingCharge = decimal.MinusOne;
                                    }

                                    if (shippingCharge < 0) {

                                        try {
                                            // Same cell layout without requiring the bold tag
                                            // before the label.
                                            shippingCharge = decimal.Parse(Regex.Match(listingData, @"Shipping:</b></td><td valign=""top"" align=""right""><b>\$(?<result>.+?)</b></td>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString());
                                        } catch {
                                            shippingCharge = decimal.MinusOne;
                                        }

                                        // check for words "FREE" in shipping = free shipping
                                        if (shippingCharge < 0) {

                                            // Last fallback: a match yields the word FREE,
                                            // compared in lower case, and sets shipping to 0. With
                                            // no match the string stays empty and shipping stays
                                            // -1.
                                            string shippingCost = string.Empty;

                                            try {
                                                shippingCost = Regex.Match(listingData, @"this item ships for <b>(?<result>FREE) with Super Saver Shipping</b>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString();
                                            } catch {
                                                shippingCharge = decimal.MinusOne;
                                            }

                                            if (shippingCost.ToLower() == "free") {
                                                shippingCharge = 0;
                                            }
                                        }
                                    }
                                }
                            }

                            // add seller stocklevel out comment due to book parsing and new html
                            try {
                                // Captures a short centered cell made only of letters, digits,
                                // dashes, underscores and spaces, trimmed, and empty when absent.
                                // The value goes into the same argument position that the
                                // offer-data parser fills with the condition.
                                shippingInformation = Regex.Match(listingData, @"</td><td valign=""top"" align=""center"">(?<result>[0-9a-z\-\s_]+)</td><td valign=""top""><table cellspacing=""2"" cellpadding=""0"" border=""0"" width=""100%"">", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();
                            } catch {
                                shippingInformation = string.Empty;
                            }

                            if (shippingInformation == string.Empty) {
                                try {
                                    // Fallback for the 150-pixel-wide centered cell; the capture
                                    // here allows any characters.
                                    shippingInformation = Regex.Match(listingData, @"<td valign=""top"" align=""center"" width=""150"">(?<result>.+?)</td><td valign=""top""><table cellspacing=""2""", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();
                                } catch {
                                    shippingInformation = string.Empty;
                                }
                            }

                            #endregion

                            #region process NonMailInRebates
                            // Whatever its name suggests, sellerInfoURL holds the availability
                            // text up to the first ';'. Example: '<b>Availability: </b>In Stock;
                            // Ships from CA, United States.<br />' gives 'In Stock'. Regex.Match
                            // does not throw on no match, so no try block is needed.
                            sellerInfoURL = Regex.Match(listingData, @"<b>Availability: </b>(?<result>.+?); Ships from \D\D, United States.<br />", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString();

                            if (sellerInfoURL == string.Empty) {
                                // Second layout, for listings shipped and sold by the site itself.
                                sellerInfoURL = Regex.Match(listingData, @"<b>Availability: </b>(?<result>.+?); Ships and sold by Buy.com</td></tr>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString();
                            }

                            if (sellerInfoURL == string.Empty) {
                                // Last fallback: any availability text ending at a semicolon,
                                // whatever follows it.
                                sellerInfoURL = Regex.Match(listingData, @"<b>Availability: </b>(?<result>.+?);", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString();
                            }
                            #endregion Non MailInRebates

                            #region process MailInRebates

                            // buy.com listings
                            switch (buySellerID) {

                                // buy.com
                                case 1:

                                    // Mail-In Rebate:&nbsp;</b>See our <a href="/search/specialOffer.asp?refID=259404&cPath=180762_3005110_3005114">special offer and get $30.00 back</a> when you buy this product from Amazon.com<li
                                    string rebatePatternFormat = @"<b>Mail-In Rebate:.{0,1}</b>.{0,1}See our <a .+?>special offer and get <{0,1}.*?>{0,1}\$(?<result>.+?)</.*?>\s{0,1}back</a> when you buy this product from Amazon\.com</li";

                                    try {
                                        // Allows one optional character around the closing bold
                                        // tag and an optional tag wrapping the amount, as in the
                                        // sample above.
                                        mailInRebateAmount = decimal.Parse(Regex.Match(listingData, rebatePatternFormat, RegexOptions.IgnoreCase).Groups["result"].Value.ToString());
                                    } catch {
                                        mailInRebateAmount = 0;
                                    }

                                    // The span-wrapped layout is tried only when the first gives
                                    // nothing.
                                    if (mailInRebateAmount <= 0) {
                                        rebatePatternFormat = @"Mail-In Rebate: See our <a href="".+?"">special offer and get <span class=""price"">\$(?<result>.+?)</span> back</a> when you buy this product from Amazon.com";

                                        try {
                                            mailInRebateAmount = decimal.Parse(Regex.Match(listingData, rebatePatternFormat, RegexOptions.IgnoreCase).Groups["result"].Value.ToString());
                                        } catch {
                                            mailInRebateAmount = 0;
                                        }
                                    }

                                    break;

                                // justmusic
                                case 338:

                                    // Mail-In Rebate:&nbsp;</b>See our <a href="/search/specialOffer.asp?refID=259404&cPath=180762_3005110_3005114">special offer and get $30.00 back</a> when you buy this product from Amazon.com<li
                                    rebatePatternFormat = @"<b>Mail-In Rebate:.{0,1}</b>.{0,1}See our <a .+?>special offer and get <{0,1}.*?>{0,1}\$(?<result>.+?)</.*?>\s{0,1}back</a> when you buy this product from Amazon\.com</li";

                                    try {
                                        mailInRebateAmount = decimal.Parse(Regex.Match(listingData, rebatePatternFormat, RegexOptions.IgnoreCase).Groups["result"].Value.ToString());
                                    } catch {
                                        mailInRebateAmount = 0;
                                    }

                                    // The two site-specific rebate texts are tried in turn: a
                                    // parse failure on the first, including an empty match, falls
                                    // into the catch, which tries the second. The capture keeps a
                                    // trailing space, which decimal.Parse accepts, so '$79.99
                                    // manufacturer's' gives 79.99.
                                    if (mailInRebateAmount == 0) {

                                        try {
                                            // regex search for: <b>J&R Music and Computer World Rebates:</b> $79.99 manufacturer's mail-in rebate available
                                            rebatePatternFormat = @"<b>J&R Music and Computer World Rebates:</b> \$(?<result>.+?)manufacturer's mail-in rebate available";
                                            mailInRebateAmount = decimal.Parse(Regex.Match(listingData, rebatePatternFormat, RegexOptions.IgnoreCase).Groups["result"].Value.ToString());

                                        } catch {
                                            try {
                                                // regex search for: <b>J&R Music and Computer World Rebates:</b> $79.99 J&R Exclusive Rebate
                                                rebatePatternFormat = @"<b>J&R Music and Computer World Rebates:</b> \$(?<result>.+?)J&R Exclusive Rebate";
                                                mailInRebateAmount = decimal.Parse(Regex.Match(listingData, rebatePatternFormat, RegexOptions.IgnoreCase).Groups["result"].Value.ToString());
                                            } catch {
                                                mailInRebateAmount = 0;
                                            }
                                        }

                                    }
                                    break;

                                // all other buy.com sites
                                default:

                                    // all other buy.com sites
                                    rebatePatternFormat = @"Rebates:</b> \$(?<result>.+?) rebate";
                                    try {
                                        // Example: 'Rebates:</b> $10.00 rebate' gives 10.00; no
                                        // match leaves 0.
                                        mailInRebateAmount = decimal.Parse(Regex.Match(listingData, rebatePatternFormat, RegexOptions.IgnoreCase).Groups["result"].Value.ToString());
                                    } catch {
                                        mailInRebateAmount = 0;
                                    }

                                    break;
                            }

                            #endregion Process MailInRebates

                            // Passes the listing on with -1 for the unknown amount in the tenth
                            // position, encodedURL holding the numeric sellerid, and the
                            // identified buySellerID keying the entries.
                            // sellerPrice can be 0 or -1 here when no price was found.
                            HandleAddMarketplaceParsedContent(ref _parsedContent, sellerPrice, dealPrice, sellerInfoURL, shippingCharge, shippingInformation, sellerStockLevel, mailInRebateAmount, totalDealAmount, decimal.MinusOne, encodedURL, mpSellerName, buySellerID.ToString(), string.Empty, string.Empty);
                        } catch (Exception exc) {
                            // Logs the failing listing with plpID and the seller name found so
                            // far, then continues with the next listing.
                            LogController.LogFileLog(string.Format("Error while parsing data for plpID:{0} seller name:{1}", plpID, mpSellerName), exc.ToString(), MessageType.Error);
                        }

                    }
                }
            } catch (Exception exc) {
                // Only failures outside the per-listing loop reach this point, such as missing
                // tags or a region that is too short; no listings are added in those cases.
                errorDescription = exc.Message + " " + exc.StackTrace;
            }
        }

        /// <summary>
        /// Parses Google Shopping html for marketplace sellers
        /// </summary>
        /// <param name="webData">The web data.</param>
        /// <param name="errorDescription">The error description.</param>
        /// <param name="amprCache">The MPR cache.</param>
        public void ParseGoogleShoppingMarketplaceRetailers(string webData, out string errorDescription, ConcurrentDictionary<string, MarketPlaceSeller> amprCache, int plpId) {

            // Stays empty on success; only the outer catch sets it.
            errorDescription = string.Empty;

            try {
                // Each match is one offer: a key starting with 'ps-' whose value opens with
                // {"conditionType and runs up to the first '}'. Fields after the first closing
                // brace inside an offer are not seen.
                var matches = Regex.Matches(webData, @"""ps-[^""]+"":\s*""\{""conditionType[^\}]+\}", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                var mpSellerName = string.Empty;
                var offer = string.Empty;
                var condition = string.Empty;
                var sellerPrice = decimal.Zero;
                var shippingCharge = decimal.MinusOne;

                foreach (Match mOffer in matches) {
                    try {

                        offer = mOffer.Value;
                        // Reset per offer so that values from the previous offer never carry over.
                        sellerPrice = decimal.Zero;
                        shippingCharge = decimal.MinusOne;

                        // Empty when the offer has no seller field.
                        mpSellerName = Regex.Match(offer, @"""seller"":""(?<result>[^""]+)""", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;

                        // Skips the offer when any Misc entry already contains 'seller|seller^'.
                        // The seller name is supplied twice below, in the encodedURL and seller
                        // name positions.
                        if (!_parsedContent.Misc.Any(x => x.Contains(string.Format("{0}|{1}^", mpSellerName, mpSellerName)))) {

                            // Example: "shippingPrice":"$4.99 shipping" captures 4.99, and
                            // "shippingPrice":"Free shipping" captures Free. A comma or space
                            // inside the amount prevents a match.
                            var shippingInfo = Regex.Match(offer, @"shippingPrice"":""(\$)?(?<result>[\w\.]+)\s*shipping""", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
                            // TryParse writes 0 to shippingCharge when the text is missing or not
                            // a number, so -1 is restored in that case.
                            if (!decimal.TryParse(Regex.Match(offer, @"shippingPrice"":""(\$)?(?<result>[\w\.]+)\s*shipping""", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out shippingCharge)) {
                                shippingCharge = decimal.MinusOne;
                            }

                            shippingCharge = shippingInfo.ToLower().Contains("free") ? decimal.Zero : shippingCharge; // Process free shipping as zero shipping

                            // Example: "price":"$1,299.99 captures 1,299.99, which TryParse reads
                            // as 1299.99 under a culture using ',' for thousands. A failure leaves
                            // 0.
                            decimal.TryParse(Regex.Match(offer, @"""price"":""(\$)?(?<result>[\d\.,]+)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out sellerPrice);

                            // The condition goes into the same argument position that the listing
                            // parser fills with its centered-cell text.
                            condition = Regex.Match(offer, @"""conditionType"":""(?<result>[^""]+)""", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;

                            // The fixed text 'See Seller's Website' is sent in the availability
                            // position, and -1 fills the deal, rebate and other unknown amounts.
                            HandleAddMarketplaceParsedContent
                            (
                                ref _parsedContent
                                , sellerPrice
                                , decimal.MinusOne
                                , "See Seller's Website" // sellerInfoURL
                                , shippingCharge
                                , condition
                                , string.Empty
                                , decimal.MinusOne
                                , decimal.MinusOne
                                , decimal.MinusOne
                                , mpSellerName // encodedURL
                                , mpSellerName
                                , string.Empty // skuMatchStatus
                                , string.Empty // idoracleNo
                                , string.Empty // MPRSellerLogoURL
                            );
                        }

                    } catch (Exception exc) {
                        // Logs with plpId and the seller name, then continues with the next offer.
                        LogController.LogFileLog(string.Format("Error while parsing data for plpID:{0} Google Shopping Marketplace Seller:{1}", plpId, mpSellerName), exc.ToString(), MessageType.Error);
                    }
                }
            } catch (Exception exc) {
                // Joins the message and stack trace with ' $'; reached only when the offer search
                // itself fails.
                errorDescription = string.Format("{0} ${1}", exc.Message, exc.StackTrace);
            }
        }

    }

}
