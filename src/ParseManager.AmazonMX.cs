/*
 * Extracts every seller offer from an offer-listing page's HTML and records one parsed entry per
 * offer. Regex first cuts the page into blocks between the start and end seller comment markers.
 * Each block is resolved to a retailer id and then searched for price, shipping, condition,
 * availability and rebate, with fallback patterns where one can miss. A block that throws is
 * logged with plpID and skipped, so the other offers still get recorded. Only a failure outside
 * the per-block loop reaches the caller, through errorDescription.
 */
using AngleSharp.Dom;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Linq;
using System.Text.RegularExpressions;

namespace WeldeMex.WelleRix
{
    public partial class ParseManager
    {
        public void ParseAmazonMXMarketplaceRetailers(string webData, out string errorDescription, ConcurrentDictionary<string, WeldeMex.WelleRix.Types.MarketPlaceSeller> AMPRCache, int plpID)
        {
            // An empty errorDescription tells the caller that no error escaped the per-block
            // handling.
            errorDescription = string.Empty;
            ArrayList sellerBlocks = new ArrayList();
            try
            {
                // Singleline lets a block span lines, and the lazy .+? ends each block at its
                // nearest end marker, so neighbouring offers stay in separate blocks.
                foreach (Match match in Regex.Matches(webData, "<\\!-- SELVERIA START MPSELLER.+?SELVERIA END MPSELLER -->", RegexOptions.IgnoreCase | RegexOptions.Singleline))
                    sellerBlocks.Add((object)match.Value);
                string sellerBlock = string.Empty;
                string condition = string.Empty;
                Decimal price = new Decimal();
                Decimal listPrice = new Decimal();
                int retailerID = 0;
                string shippingEstimate = string.Empty;
                Decimal rebate = new Decimal();
                Decimal discount = new Decimal();
                // For price and shipping, -1 means not found or not parseable, and 0 is a real
                // zero such as free shipping.
                Decimal shippingPrice = Decimal.MinusOne;
                string additionalInfo = string.Empty;
                string sellerName = string.Empty;
                if (sellerBlocks.Count > 0)
                {
                    for (int index = 0; index < sellerBlocks.Count; ++index)
                    {
                        try
                        {
                            // Every field is reset at the start of each block, so a value a
                            // pattern fails to find never carries over from the previous offer.
                            condition = string.Empty;
                            price = new Decimal();
                            listPrice = new Decimal();
                            retailerID = 0;
                            shippingEstimate = string.Empty;
                            rebate = new Decimal();
                            discount = new Decimal();
                            shippingPrice = Decimal.MinusOne;
                            additionalInfo = string.Empty;
                            sellerName = string.Empty;
                            sellerBlock = sellerBlocks[index].ToString().Trim();
                            string amazonSellerID = string.Empty;
                            // The seller id is the href text after "seller=" up to the closing
                            // quote; a missing match yields an empty string, not null.
                            amazonSellerID = Regex.Match(sellerBlock, "<h3 class=\"a-spacing-none olpSellerName\">\\s*<span class=\"a-size-medium a-text-bold\">\\s*<a href=\"[^\"]+seller=(?<result>[^\"]+)\">", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();
                            sellerName = Regex.Match(sellerBlock, "<h3 class=\"a-spacing-none olpSellerName\">\\s*<span class=\"a-size-medium a-text-bold\">\\s*<a href=\"[^\"]+seller=[^\"]+\">(?<result>[^<]+)</a>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();
                            // A block whose seller id matches this fixed id skips the lookup and
                            // gets a fixed name and retailer id.
                            if (Regex.IsMatch(amazonSellerID, "AVDBXBAVVSXLQ", RegexOptions.IgnoreCase))
                            {
                                sellerName = "Amazon (MX)";
                                retailerID = 4262341;
                            }
                            else if (!string.IsNullOrWhiteSpace(amazonSellerID) && !string.IsNullOrWhiteSpace(sellerName))
                            {
                                // The lookup gets the id, the link text, the shared cache and the
                                // Mx country; any result of zero or below is rejected on the next
                                // check.
                                retailerID = IdentifyAmazonMarketplaceSellerID(amazonSellerID, sellerName, AMPRCache, WeldeMex.PSCommonLib.PSWS.CountryTypes.Mx);
                            }
                            else
                            {
                                // A throw here is caught by the per-block catch, so the offer is
                                // logged and skipped rather than ending the whole parse.
                                throw new Exception("AmazonSellerID or AmazonSellerName may be null");
                            }
                            if (retailerID <= 0)
                                throw new Exception("Could not find sellerID");
                            try
                            {
                                // Only digits, commas and dots are captured after the dollar sign,
                                // so "$1,299.00" gives "1,299.00". Decimal.TryParse reads that as
                                // 1299.00 when the current culture uses comma thousands
                                // separators.
                                string priceText = Regex.Match(sellerBlock, "<span class=('|\")a-size-large a-color-price olpOfferPrice a-text-bold('|\")>\\s*?\\$(?<result>[\\d,\\.]+?)\\s*?</span>", RegexOptions.IgnoreCase).Groups["result"].Value;
                                if (!string.IsNullOrWhiteSpace(priceText))
                                {
                                    if (!Decimal.TryParse(priceText, out price))
                                        price = Decimal.MinusOne;
                                }
                                else
                                    price = Decimal.MinusOne;
                                // The "price not displayed" text sets the price to 0 even when an
                                // amount was also parsed.
                                if (Regex.IsMatch(sellerBlock, "(?<result>price not displayed)", RegexOptions.IgnoreCase))
                                    price = new Decimal();
                            }
                            catch
                            {
                                price = Decimal.MinusOne;
                            }
                            try
                            {
                                // The first shipping attempt takes everything after "$" up to the
                                // next tag, minus any "EUR" text.
                                string input = Regex.Match(sellerBlock, "<span class=\"olpShippingPrice\">\\$(?<result>[^<]+)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString();
                                string shippingText = input.Replace("EUR", string.Empty);
                                if (string.IsNullOrWhiteSpace(shippingText))
                                    shippingPrice = Decimal.MinusOne;
                                else if (!Decimal.TryParse(shippingText, out shippingPrice))
                                    shippingPrice = Decimal.MinusOne;
                            }
                            catch
                            {
                                shippingPrice = Decimal.MinusOne;
                            }
                            // Only when no shipping amount was parsed is the secondary bold text
                            // checked, and it must read "free shipping" in any letter case.
                            if (shippingPrice < new Decimal())
                            {
                                if (Regex.Match(sellerBlock, "<span class=('|\")a-color-secondary('|\")>\\s*?&\\s*?<b>(?<result>.+?)</b>.", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString().ToLower().Equals("free shipping"))
                                    shippingPrice = new Decimal();
                            }
                            // The third shipping attempt looks for an EUR-prefixed amount and
                            // passes it to CurrencyHelper.ConvertEuroToDollar.
                            if (shippingPrice < new Decimal())
                            {
                                try
                                {
                                    string euroShippingText = Regex.Match(sellerBlock, "<span class=\"olpShippingPrice\">\\s*EUR\\s*(?<result>[0-9\\.,]+?)</span>", RegexOptions.IgnoreCase).Groups["result"].Value.ToString().Trim();
                                    if (!string.IsNullOrWhiteSpace(euroShippingText))
                                        shippingPrice = euroShippingText == "Spedizione gratuita" ? new Decimal() : CurrencyHelper.ConvertEuroToDollar(euroShippingText);
                                    else
                                        shippingPrice = Decimal.MinusOne;
                                }
                                catch
                                {
                                   shippingPrice = Decimal.MinusOne;
                                }
                            }
                            // This match is case-sensitive, unlike most others, and accepts only
                            // letters, digits, spaces and hyphens.
                            condition = Regex.Match(sellerBlock, "<span class=('|\")a-size-medium olpCondition a-text-bold('|\")>\\s*?(?<result>[0-9a-zA-Z\\s-]+?)\\s*?</span>").Groups["result"].Value.ToString().Trim().Replace("\n", string.Empty);
                            // This captures the first availability list item together with its
                            // surrounding markup, which the next steps strip away.
                            shippingEstimate = Regex.Match(sellerBlock, "<p class=\"a-spacing-mini olpAvailability\">\\s*<ul class=\"a-unordered-list a-vertical olpFastTrack\">\\s*<li><span class=\"a-list-item\">.+?</span>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Value;
                            shippingEstimate = Regex.Replace(shippingEstimate, "\n", string.Empty).Trim();
                            shippingEstimate = this.CleanRemoveHtmlComments(shippingEstimate);
                            shippingEstimate = this.CleanRemoveHtmlTags(shippingEstimate).Trim();
                            // Runs of two or more whitespace characters collapse to one space, so
                            // "Llega  el   lunes" becomes "Llega el lunes".
                            shippingEstimate = Regex.Replace(shippingEstimate, "\\s{2,}", " ");
                            // The check is case-sensitive and matches unaccented "envio" anywhere
                            // in the text, replacing the whole estimate with "Disponible".
                            if (new string[]
                            {
                                "envio",
                                "Quieres recibir el pedido"
                            }.Any<string>((Func<string, bool>)(value => shippingEstimate.Contains(value))))
                            {
                                shippingEstimate = "Disponible";
                            }

                            // Only the fixed retailer id uses the mail-in rebate patterns; every
                            // other seller uses the shorter "Rebates:" pattern below.
                            if (retailerID == 4262341)
                            {
                                string pattern1 = "<b>Mail-In Rebate:.{0,1}</b>.{0,1}See our <a .+?>special offer and get <{0,1}.*?>{0,1}\\$(?<result>.+?)</.*?>\\s{0,1}back</a> when you buy this product from Amazon\\.ca</li";
                                if (!string.IsNullOrWhiteSpace(Regex.Match(sellerBlock, pattern1, RegexOptions.IgnoreCase).Groups["result"].Value))
                                {
                                    if (!Decimal.TryParse(Regex.Match(sellerBlock, pattern1, RegexOptions.IgnoreCase).Groups["result"].Value, out rebate))
                                        rebate = new Decimal();
                                }
                                else
                                    rebate = new Decimal();
                                // The second pattern runs only when the first gave no positive
                                // rebate, whether it failed to match or failed to parse.
                                if (rebate <= new Decimal())
                                {
                                    string pattern2 = "Mail-In Rebate: See our <a href=\".+?\">special offer and get <span class=\"price\">\\$(?<result>.+?)</span> back</a> when you buy this product from Amazon.ca";
                                    if (!string.IsNullOrWhiteSpace(Regex.Match(sellerBlock, pattern2, RegexOptions.IgnoreCase).Groups["result"].Value))
                                    {
                                        if (!Decimal.TryParse(Regex.Match(sellerBlock, pattern2, RegexOptions.IgnoreCase).Groups["result"].Value, out rebate))
                                            rebate = new Decimal();
                                    }
                                    else
                                        rebate = new Decimal();
                                }
                            }
                            else
                            {
                                // For example "Rebates:</b> $25.00 rebate" yields 25.00; a missing
                                // or unparseable amount leaves the rebate at 0.
                                string pattern = "Rebates:</b> \\$(?<result>.+?) rebate";
                                string input = Regex.Match(sellerBlock, pattern, RegexOptions.IgnoreCase).Groups["result"].Value;
                                if (string.IsNullOrWhiteSpace(input))
                                    rebate = new Decimal();
                                else if (!Decimal.TryParse(input, out rebate))
                                    rebate = new Decimal();
                            }
                            // listPrice, discount and additionalInfo are never set in this method,
                            // so they always arrive as 0, 0 and empty.
                            this.HandleAddParsedContent(ref this._parsedContent, price, listPrice, shippingEstimate, shippingPrice, condition, additionalInfo, rebate, discount, retailerID);
                        }
                        catch (Exception ex)
                        {
                            // retailerID in this message is 0 when the block failed before its
                            // seller was resolved.
                            WeldeMex.PSCommonLib.Log.LogController.LogFileLog(string.Format("Error while parsing data for plpID:{0} sellerID:{1}", (object)plpID, (object)retailerID), ex.ToString(), WeldeMex.PSCommonLib.Log.MessageType.Error);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // This is reached only by failures outside the per-block handling, such as the
                // initial block split.
                errorDescription = ex.Message + " " + ex.StackTrace;
            }
        }
    }
}
