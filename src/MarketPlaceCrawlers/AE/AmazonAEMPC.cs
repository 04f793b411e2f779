/*
 * Parses a marketplace's offer-listing page for one product into per-seller offer data on a shared
 * ParsedContent. ProcessMPSellers first flags the page as blocked if any known captcha or
 * error-page pattern appears. It then cuts out each offer row and hands it to
 * ParseMarketplaceProductBySeller. That method pulls out the seller, price, shipping, condition,
 * stock text and ship-from text, and resolves the seller to a system id through ParseManager and
 * the shared cache. It adds the offer only if that seller id is not already recorded in
 * parsedContent.Misc.
 */
#region Using directives

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using WeldeMex.InternetDataAccess;
using WeldeMex.WelleRix.Lib;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Lib;
using WeldeMex.PSCommonLib.PSWS;

#endregion

namespace WeldeMex.WelleRix.MarketPlaceCrawlers.AE
{
    public class AmazonAeMpc : MarketplaceCrawler
    {
        private readonly List<string> _stockOptions;
        private readonly List<string> _blockRegexes;
        
        public AmazonAeMpc(int sellerId) : base(sellerId)
        {
            // Stock-text candidates handed to AttemptRegexes in this order: pre-order button,
            // fast-track delivery line, temporarily-out-of-stock notice, and add-to-cart button.
            _stockOptions = new List<string>
            {
                @"<input name=""submit\.addToCart"" class=""a-button-input"" type=""submit"" value=""(?<result>Pre-order)\s*this item"">",
                @"<ul class=""a-unordered-list a-vertical olpFastTrack"">\s*<li><span class=""a-list-item"">\s*(?<result>[^<]+)\s*<",
                @"class=""a-expander-content a-expander-partial-collapse-content"">\s*(?<result>Temporarily out of stock)",
                @"<input name=""submit\.addToCart"" class=""a-button-input"" type=""submit"" value=""(?<result>Add to cart([^""]+)?)"""
            };

            // Page signatures that mean the crawler got a captcha, robot check or error page
            // instead of offers.
            _blockRegexes = new List<string>
            {
                @"action=""/errors/validateCaptcha""",
                @"<title dir=""ltr"">Robot Check</title>",
                @"<title>503 - Service Unavailable Error</title>",
                @"<b>We're sorry(</b></font><br>\s*<b>)?An error occurred when we tried to process your request",
                @"<title>Sorry! Something went wrong!</title>"
            };
        }

        /// <summary>
        /// A seller that cannot be resolved makes the per-offer parser throw. Nothing here catches
        /// it, so one bad offer stops the remaining offers on the page.
        /// </summary>
        public ParsedContent ProcessMPSellers(string webData, int plpID, ref ParsedContent parsedContent, ConcurrentDictionary<string, MarketPlaceSeller> marketplaceSellerCache, out string errStack)
        {
            errStack = String.Empty;
            foreach (var regex in _blockRegexes)
            {
                // One ISBLOCKED entry is added for each pattern that matches, so a page can be
                // flagged more than once. Offer parsing still runs afterwards.
                if (Regex.IsMatch(webData, regex, RegexOptions.IgnoreCase | RegexOptions.Singleline))
                {
                    parsedContent.AddParsedContent("TRUE", ParseDefinitionFieldTypes.ISBLOCKED);
                }
            }
            // Each offer spans from its olpOffer row div to the first following add-to-cart input.
            // Lazy matching with Singleline keeps rows separate across line breaks.
            var matches = Regex.Matches(
                webData,
                @"<div class=""a-row a-spacing-mini olpOffer"" role=""row"">.+?<input name=""submit\.addToCart[^>]+>", 
                RegexOptions.IgnoreCase | RegexOptions.Singleline);
            foreach (Match entry in matches)
                ParseMarketplaceProductBySeller(entry.Value, ref parsedContent, marketplaceSellerCache, webData);

            return parsedContent;
        }

        public void ParseMarketplaceProductBySeller(string mpSellerData, ref ParsedContent parsedContent, ConcurrentDictionary<string, MarketPlaceSeller> marketplaceSellerCache, string webContent)
        {
            var p = new ParseManager();
            var mpProductData = new MarketplaceCrawler.MarketplaceProductData();
            var psMarketplaceSellerId = 0;

            // Takes the word characters after the first "seller=" in the row. Rows with no such
            // link give an empty id.
            var sellerId = Regex.Match(mpSellerData, @"seller=(?<result>\w+)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
            // The name comes from the seller link text or, for sellers shown as a logo, the image
            // alt text. If neither is present, the seller id stands in as the name.
            var sellerName =
                Regex.Match(mpSellerData,
                      @"<h3 class=""a-spacing-none olpSellerName"">\s*(<span class=""[^""]+"">\s*<a href=""[^""]+"">(?<result>[^<]+)</a>|<img alt=""(?<result>[^""]+)"")",
                      RegexOptions.IgnoreCase | RegexOptions.Singleline)
                    .Groups["result"].Value;
            sellerName = String.IsNullOrEmpty(sellerName) ? sellerId : sellerName;

            // An exact, case-sensitive match on the marketplace's own name maps the offer to this
            // crawler's own sellerId and skips the lookup.
            if (sellerName.Equals("Amazon.ae"))
            {
                sellerName = "Amazon (AE)";
                psMarketplaceSellerId = this.sellerId;
            }
            else
            {
                // Any id below 1 from the lookup aborts this offer with an exception, which the
                // caller does not catch.
                if ((psMarketplaceSellerId = p.IdentifyAmazonMarketplaceSellerID(sellerId, sellerName, marketplaceSellerCache, CountryTypes.AmazonAE)) < 1)
                {
                    throw new Exception(String.Format("Amazon (AE) - Could not reconcile SelveRia SellerID from : {0} - {1}\n", sellerId, sellerName));
                }
            }

            var price = Regex.Match(mpSellerData, @"<span class=""a-size-large a-color-price olpOfferPrice a-text-bold"">\s*AED\s*(?<result>[\d\.]+)\s*<", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
            // A missing AED price becomes "0" rather than empty.
            price = string.IsNullOrWhiteSpace(price) ? "0" : price;
            // Only the condition "New" is captured. Any other condition leaves this empty.
            var mpCondition = Regex.Match(mpSellerData, @"<span class=""a-size-medium olpCondition a-text-bold"">\s*(?<result>New)\s*<", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim();
            var shippingPrice = Regex.Match(mpSellerData, @"<span class=""olpShippingPrice"">AED\s*(?<result>[\d\.]+)<", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
            // An explicit AED shipping charge wins. Otherwise the "FREE Shipping" text is
            // captured, and the next line turns it into "0". With neither, shipping stays empty.
            shippingPrice = String.IsNullOrEmpty(shippingPrice)
                                ? Regex.Match(mpSellerData,
                                              @"<p class=""olpShippingInfo"">\s*<span class=""a-color-secondary"">\s*(&\s*)?<b>\s*(?<result>FREE Shipping)\s*<",
                                              RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value
                                : shippingPrice;
            shippingPrice = Regex.IsMatch(shippingPrice, @"FREE Shipping", RegexOptions.IgnoreCase | RegexOptions.Singleline) ? "0" : shippingPrice;
            // Normalizes the matched stock text. For example, "Add to cart" becomes "In Stock" and
            // "Temporarily out of stock" becomes "Out of Stock". Anything else, such as
            // "Pre-order" or a fast-track delivery line, is kept as matched.
            var shippingEstimate = p.AttemptRegexes(mpSellerData, _stockOptions.ToArray()).Trim();
            if (new[] {"Add to cart", "Add to Cart", "In stock", "Ships from"}.Any(value => shippingEstimate.Contains(value)))
            {
                shippingEstimate = "In Stock";
            }
            else if (new string[] {"Temporarily out of stock"}.Any(value => shippingEstimate.Contains(value)))
            {
                shippingEstimate = "Out of Stock";
            }

            // Captures the text from "Ships from" up to the first period inside a list item.
            var mpShipFromLocation = Regex.Match(mpSellerData, @"<span class=""a-list-item"">\s*(?<result>Ships from[^\.]+)\.\s*<").Groups["result"].Value.Trim();
            // Entries in Misc carry ":{id}^", so for seller 123 this looks for ":123^". A seller
            // already recorded keeps its first offer, and later rows for it are ignored.
            if (!parsedContent.Misc.Any(x => x.Contains(string.Format(":{0}^", psMarketplaceSellerId))))
            {
                // The three "-1" arguments sit in the slots where AmazonAUMPC passes its rebate,
                // sale and basket prices.
                mpProductData.AddParsedValuesToMarketplaceData(
                    ref mpProductData,
                    psMarketplaceSellerId.ToString(),
                    sellerName,
                    price,
                    "-1",
                    "-1",
                    "-1",
                    shippingPrice,
                    shippingEstimate,
                    mpShipFromLocation,
                    mpCondition,
                    string.Empty,
                    string.Empty,
                    string.Empty);
                mpProductData.AddDataToAmazonParsedContent(ref parsedContent, mpProductData);
            }
        }
    }
}
