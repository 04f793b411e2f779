/*
 * Reads a marketplace offer page and records, for each seller, the price, basket price, stock
 * text, shipping cost, condition, rebates and seller ID into the shared _parsedContent store. When
 * the page carries the more-buying-choices marker, the text from the first start marker to the
 * last end marker is cut out and split into one HTML block per offer. Each block is parsed in its
 * own try, so a failing offer is logged and the next one is still tried. Offers whose price is
 * hidden trigger a cart post, and the response is searched for a subtotal. Last, the main buy-box
 * offer is read from the whole page and always recorded.
 */
namespace WeldeMex.WelleRix
{
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Configuration;
using System.Data;
using System.Collections;
using System.Collections.Concurrent;
using System.Web;

using InternetDataAccess;
using WeldeMex.PSCommonLib.Log;
using WeldeMex.PSCommonLib;
using WeldeMex.PSCommonLib.Types;
using WeldeMex.WelleRix.Types;
using WeldeMex.WelleRix.Lib;
using WeldeMex.PSCommonLib.PSWS;
using WeldeMex.PSCommonLib.Lib;
using CountryTypes = WeldeMex.PSCommonLib.PSWS.CountryTypes;

public partial class ParseManager
{
  /// <summary>
  /// Results go into the _parsedContent field, not a return value. errorDescription is empty on
  /// success and holds the message plus stack trace when the section or buy-box step throws.
  /// AMPRCache is handed on to IdentifyAmazonMarketplaceSellerID. plpID appears only in log lines
  /// and alert e-mails.
  /// </summary>
  public void ParseAmazonJPMarketplaceRetailers(string webData, out string errorDescription, ConcurrentDictionary<string, MarketPlaceSeller> AMPRCache, int plpID)
  {
    // Assigned before the try block, so the out parameter is set on every path, including a throw
    // before any parsing.
    errorDescription = string.Empty;

    string newSellerData = string.Empty;
    string startTag = string.Empty;
    string endTag = string.Empty;
    Int32 startIndex = 0;
    Int32 endIndex = 0;
    Int32 tempEndIndex = 0;
    ArrayList items = new ArrayList();
    string itemData = string.Empty;
    Int32 newSellerID = 0;
    decimal newPriceAmount = 0.0M;
    decimal newBasketPriceAmount = 0.0M;
    string newStockMessage = string.Empty;
    decimal newRebate1 = 0.0M;
    decimal newRebate2 = 0.0M;
    string prodCondition = string.Empty;

    string postData = string.Empty;
    string offeringIdPart = string.Empty;
    string metricAsinPart = string.Empty;
    string storeNamePart = string.Empty;
    string cookie = string.Empty;

    // -1 marks a shipping cost that was not found, and it is recorded as is rather than skipped.
    decimal shippingCost = -1.0M;
    string condition = string.Empty;

    string basketRedirectAdd = string.Empty;
    string basketData = string.Empty;

    StringBuilder sb = new StringBuilder();
    string sellerLogo = string.Empty;
    string matchString = string.Empty;
    string sellerType = string.Empty;

    bool moreBuyingChoices = true;

    // Try Amazon JP Rules first.
    startTag = "~morebuyingchoices~";
    endTag = "~endmorebuyingchoices~";
    //
    // Read message to see if there is data to parse.
    //
    moreBuyingChoices = Regex.IsMatch(webData, @"~morebuyingchoices~");

    try
    {
      //
      // If master page does have "MoreBuyingChoices"
      // parse them out of the data.
      //
      if (moreBuyingChoices)
      {
        //
        // Get more buying choices data section.
        //
        startIndex = webData.IndexOf(startTag);
        // A marker at position 0 also counts as missing, because the test is <= 0 rather than < 0.
        if (startIndex <= 0)
          throw new Exception("No MoreBuyingChoices start tag could be found in data.  Data length = " + webData.Length.ToString());

        endIndex = webData.IndexOf(endTag, startIndex);
        if (endIndex <= startIndex)
          throw new Exception("No EndMoreBuyingChoices end tag could not be found in data. Data length = " + webData.Length.ToString());

        // Moves endIndex forward to the last end marker so later offers are not cut off. Example:
        // start at 100 and end markers at 500 and 900; the search from 510 finds 900, the search
        // from 910 returns -1, and the region spans 100 to 900.
        bool hasTempEndIndex = true;
        while (hasTempEndIndex)
        {
          tempEndIndex = webData.IndexOf(endTag, endIndex + 10);
          if (tempEndIndex > endIndex)
          {
            endIndex = tempEndIndex;
            hasTempEndIndex = true;
          }
          else hasTempEndIndex = false;
        }

        newSellerData = webData.Substring(startIndex, endIndex - startIndex);
        // A region of 50 characters or fewer is treated as holding no offers. The throw leaves
        // through the outer catch, so the buy-box offer is not recorded either.
        if (newSellerData.Length <= 50) throw new Exception("Could not parse out valid AmazonMarketplace New Seller data region. Data Length = " + webData.Length.ToString() + " NewSellerData:" + newSellerData.ToString());

        // lastEndIndex is where the next search for an offer start begins. It starts at 0 and is
        // moved forward after each block.
        bool hasNext = true;
        string itemDataString = string.Empty;
        int lastEndIndex = 0;
        while (hasNext)
        {
          startTag = @"<tbody class=""result"">";
          endTag = "</tbody";

          itemDataString = string.Empty;
          try
          {
            if (string.IsNullOrEmpty(itemDataString))
            {
              // Tag variants are chosen by testing the whole region, and later tests win. So the
              // start tag with role="row" takes precedence over the plainer forms whenever it
              // appears anywhere in the region.
              startTag = @"<div class='a-row a-spacing-medium olpOffer'>";
              if (Regex.IsMatch(newSellerData, @"<div class='a-row a-spacing-mini olpOffer'>", RegexOptions.IgnoreCase)) startTag = @"<div class='a-row a-spacing-mini olpOffer'>";
              if (Regex.IsMatch(newSellerData, @"<div class=""a-row a-spacing-mini olpOffer"">", RegexOptions.IgnoreCase)) startTag = @"<div class=""a-row a-spacing-mini olpOffer"">";
              if (Regex.IsMatch(newSellerData, @"<div class=""a-row a-spacing-mini olpOffer"" role=""row"">", RegexOptions.IgnoreCase)) startTag = @"<div class=""a-row a-spacing-mini olpOffer"" role=""row"">";

              // The end tag is the add-to-cart input itself, so each block ends just after the
              // button that the cart post later reads its hidden fields from.
              endTag = "<input name='submit.addToCart' class='a-button-input' type='submit' value='Add to cart'>";
              if (Regex.IsMatch(newSellerData, @"name=""submit.addToCart"" target=""_blank"" rel=""nofollow"" class=""a-button-text a-text-center"">", RegexOptions.IgnoreCase)) endTag = @"name=""submit.addToCart"" target=""_blank"" rel=""nofollow"" class=""a-button-text a-text-center"">";

              // startIndex points just after the start tag and endIndex just after the end tag.
              // The tags are not part of the block, but the closing add-to-cart input is.
              startIndex = newSellerData.IndexOf(startTag, lastEndIndex);
              if (startIndex < 0) break;
              startIndex += startTag.Length;
              endIndex = newSellerData.IndexOf(endTag, startIndex) + endTag.Length;

              // IndexOf returns -1 on a miss, so endIndex becomes the tag length minus 1. Once
              // startIndex lies beyond that, the result drops below startIndex and marks the end
              // tag as absent, which brings in the alternative end tags.
              if (endIndex < startIndex)
              {
                endTag = @"<input name=""submit.addToCart"" class=""a-button-input"" type=""submit"" value=""Add to cart"">";
                if (Regex.IsMatch(newSellerData, @"<input name='submit.addToCart' class='a-button-input' type='submit' value='Add to cart'>")) endTag = @"<input name='submit.addToCart' class='a-button-input' type='submit' value='Add to cart'>";
                if (Regex.IsMatch(newSellerData, @"<input name=""submit.addToCart"" class=""a-button-input"" type=""submit"" value=""Add to cart"">", RegexOptions.IgnoreCase)) endTag = @"<input name=""submit.addToCart"" class=""a-button-input"" type=""submit"" value=""Add to cart"">";
                if (Regex.IsMatch(newSellerData, @"<input name=""submit.addToCart"" class=""a-button-input"" type=""submit"" value=""Pre-order this item"">", RegexOptions.IgnoreCase)) endTag = @"<input name=""submit.addToCart"" class=""a-button-input"" type=""submit"" value=""Pre-order this item"">";

                // Retries with the chosen alternative. A pre-order button, or a bare add-to-cart
                // input with any value, can also close a block.
                endIndex = newSellerData.IndexOf(endTag, startIndex) + endTag.Length;

                if (endIndex < startIndex)
                {
                  if (Regex.IsMatch(newSellerData, @"<input name=""submit.addToCart"" class=""a-button-input"" type=""submit"" value=""", RegexOptions.IgnoreCase)) endTag = @"<input name=""submit.addToCart"" class=""a-button-input"" type=""submit"" value=""";
                  endIndex = newSellerData.IndexOf(endTag, startIndex) + endTag.Length;
                }

                if (endIndex < startIndex)
                {
                  endTag = @"<p class='a-spacing-none a-text-center olpSignIn'>";
                  if (Regex.IsMatch(newSellerData, @"<p class=""a-spacing-none a-text-center olpSignIn"">", RegexOptions.IgnoreCase)) endTag = @"<p class=""a-spacing-none a-text-center olpSignIn"">";
                  endIndex = newSellerData.IndexOf(endTag, startIndex) + endTag.Length;
                }
              }
              // If endIndex is still below startIndex, Substring gets a negative length and
              // throws. The catch then ends the loop with an empty block.
              itemDataString = newSellerData.Substring(startIndex, endIndex - startIndex);
            }
          }
          catch
          {
            // The empty string is still added to items. When it is parsed later it yields no
            // seller ID, so it only produces a logged error.
            itemDataString = string.Empty;
            hasNext = false;
          }

          // Only a non-empty block keeps the loop going. The loop also stops when no further start
          // tag lies after this block's end. lastEndIndex moves to this block's start, past the
          // tag just used, so the next search finds the following offer.
          if (!string.IsNullOrEmpty(itemDataString)) hasNext = true;

          //add each merchant info item to list of items data.
          items.Add(itemDataString);

          //Set the lastEndIndex so we don't double-parse newSellerData due to the divs still being returned in the "afterish li" html below the cart container
          lastEndIndex = startIndex;

          //Make sure we do not end up in an endless loop
          if (newSellerData.IndexOf(startTag, endIndex) < 0) hasNext = false;
        } //End While hasNext loop

        // -------
        // Added logic for Electronic books that don't have shipping data etc.
        //
        matchString = @"http-equiv=""refresh"" content=[^;]+; url=(?<result>[^""]+)""";
        // An http-equiv refresh tag inside the section is the sign of the e-book style page, which
        // has no per-offer shipping data.
        if (Regex.IsMatch(newSellerData, matchString))
        {
          // The price is read from the priceblock span only when the page names the marketplace
          // itself as seller. A value that will not parse becomes -1, which blocks the record
          // below.
          matchString = @"<div id=""merchant-info"" class=""[^""]+"">\s*この商品は、\s*(<a href='[^']+'>)?(?<result>Amazon\.co\.jp)(</a>)?\s*が販売、発送します。\s*</div>";
          if (Regex.IsMatch(webData, matchString))
          {
            matchString = @"<span id=""priceblock_ourprice"" class=""[^""]+"">￥\s*(?<result>[^<]+)</span>";
            if (!decimal.TryParse(Regex.Match(webData, matchString).Groups["result"].Value, out newPriceAmount)) newPriceAmount = -1.0M;
          }

          // Stock text is taken up to the closing div. Tags and runs of two or more whitespace
          // characters are then stripped out.
          matchString = @"<div id=""availability"" class=""[^""]+"">\s*<span class=""[^""]+"">(?<result>.+?)</div>";
          newStockMessage = Regex.Match(webData, matchString, RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
          // Clean anchor text out of available message.
          newStockMessage = Regex.Replace(newStockMessage, @"(</?[^>]+>|\s{2,})", "").Trim();
          sellerLogo = "Amazon (JP)";
          newSellerID = 1809570;
          // If the merchant-info pattern did not match, newPriceAmount is still its initial 0,
          // which passes the > -1 test. The record uses condition "New" and the still-empty
          // prodCondition.
          if (!string.IsNullOrWhiteSpace(newStockMessage) && newPriceAmount > -1.0M) HandleAddParsedContent(ref _parsedContent, newPriceAmount, newBasketPriceAmount, newStockMessage, shippingCost, "New", prodCondition, newRebate1, newRebate2, newSellerID);
        }
        // -------

        //
        // Handle additional marketplace offers other than the best price one on the page. 
        //
        if (items.Count > 0)
        {
          // Each block is parsed in its own try. A failure in one offer is logged, and the next
          // offer is still processed.
          for (int itemsIndex = 0; itemsIndex < items.Count; itemsIndex++)
          {
            try
            {
              // Every per-offer value is reset first because several steps assign only on a match.
              // Without the reset, a failing block would carry the previous seller's ID, price or
              // stock text into its own records.
              newPriceAmount = 0.0M;
              newBasketPriceAmount = 0.0M;
              newSellerID = 0;
              newStockMessage = string.Empty;
              newRebate1 = 0.0M;
              newRebate2 = 0.0M;
              offeringIdPart = string.Empty;
              metricAsinPart = string.Empty;
              storeNamePart = string.Empty;
              cookie = string.Empty;
              postData = string.Empty;
              sb = new StringBuilder();
              condition = string.Empty;
              prodCondition = string.Empty;
              shippingCost = -1.0M;
              sellerLogo = string.Empty;
              sellerType = string.Empty;

              itemData = items[itemsIndex].ToString().Trim();

              try
              {
                // Three patterns for the seller code are tried in turn, each only when the one
                // before gave an empty string. The first pattern requires 6 to 22 letters or
                // digits before a closing quote.
                sellerType = Regex.Match(itemData, @"seller=(?<result>[0-9a-z]{6,22})""", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();
                if (sellerType == string.Empty) sellerType = Regex.Match(itemData, @"seller=(?<result>[0-9a-z]+)""><b>[0-9a-z\s\-_,\.!'/&]+?</b></a>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();
                if (sellerType == string.Empty) sellerType = Regex.Match(itemData, @"seller=(?<result>[0-9a-z]{6,22})&amp;", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();

                // Each later assignment to sellerLogo replaces the one before. The earlier results
                // only decide which of the two patterns the next step uses. The final name comes
                // from a seller link text or, failing that, from a title attribute.
                sellerLogo = Regex.Match(itemData, @"ecx\.images\-amazon\.com/images/[0-9a-z%]+?/(([0-9/\-%]+/\d+._[0-9a-z]+?_)|([0-9a-z\-%])+)\.(gif|jpg|jpeg|bmp|tif|tiff|png)""(\s*width=""\d+"")*\s*alt=""(?<result>[0-9a-z\s\-_,\.!'/&]+?)""(\s*height=""\d+"")*\s*border=""0"" />", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();

                if (sellerLogo == string.Empty && Regex.IsMatch(itemData, @"<b class=""olpJustLaunched"">Just Launched</b>"))
                  sellerLogo = Regex.Match(itemData, @"seller=[0-9a-z]+""><b>Seller Profile(?<result>[^<]+?)</b></a>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();
                else
                  sellerLogo = Regex.Match(itemData, @"seller=[0-9a-z]+""><b>(?<result>[^<]+?)</b></a>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();

                if (sellerLogo == string.Empty && Regex.IsMatch(itemData, @"<b class=""olpJustLaunched"">Just Launched</b>", RegexOptions.IgnoreCase))
                  sellerLogo = Regex.Match(itemData, @"seller=[0-9a-z]+"">Seller Profile(?<result>[0-9a-z\s\-_,\.!'/&]+?)</a>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();
                else
                  sellerLogo = Regex.Match(itemData, @"seller=[0-9a-z]+"">(?<result>[^<]+?)</a>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();

                if (sellerLogo.Equals(string.Empty))
                {
                  sellerLogo = Regex.Match(itemData, @" alt="".+""\s*title=""(?<result>[^<]+?)""\s*height=", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();
                }

                // Offers from the marketplace itself are recognised by seller code, by name, or by
                // the image file name in the block. They are normalised to one name, one code and
                // the fixed ID 1809570 instead of a cache lookup.
                if (sellerType == "V192259076" || sellerLogo.Equals("Amazon.co.jp") || Regex.IsMatch(itemData, @"Bb5iq4CL.gif"))
                {
                  sellerLogo = "Amazon (jp)";
                  sellerType = "V192259076";
                  newSellerID = 1809570;
                }
                else if ((sellerType != "A1AJ19PSB66TGU" || sellerLogo.Equals("Amazon.cn")) && (sellerType == "A1AJ19PSB66TGU" || !sellerLogo.Equals("Amazon.cn")))
                {
                  // Match up or add this marketplace seller.
                  if (sellerType != string.Empty)
                  {
                    // This branch runs only when the seller-code test against A1AJ19PSB66TGU and
                    // the second name test agree, both true or both false. If only one holds,
                    // newSellerID stays 0 and the offer is rejected. An empty name falls back to
                    // the seller code, so the lookup always gets a name.
                    if (string.IsNullOrEmpty(sellerLogo)) sellerLogo = sellerType;
                    // newSellerID is whatever IdentifyAmazonMarketplaceSellerID returns for this
                    // code and name under CountryTypes.JP. A result of 0 or less is rejected by
                    // the check below.
                    newSellerID = IdentifyAmazonMarketplaceSellerID(sellerType, sellerLogo, AMPRCache, CountryTypes.JP);
                  }
                  else
                    newSellerID = -1;
                }
              }
              catch
              {
                // A failing pattern leaves newSellerID at its reset value of 0 unless it was
                // already set, so the offer is then dropped by the next check.
                sellerType = string.Empty;
              }

              // The throw skips all recording for this offer. The catch at the end of the loop
              // body logs it with plpID.
              if (newSellerID <= 0) throw new Exception("Seller could not be identified!");
              basketData = string.Empty;

              try
              {
                // The text after the yen sign goes through decimal.Parse, so with a comma group
                // separator "1,280" gives 1280. No match gives an empty string, Parse throws, and
                // the catch sets -1.
                newPriceAmount = decimal.Parse(Regex.Match(itemData, @"(<span class=""price"">|<span class=""a-size-large a-color-price olpOfferPrice a-text-bold"">)\s*￥\s*(?<result>.+?)</span>", RegexOptions.IgnoreCase).Groups["result"].Value.Trim());
                // A hidden-price notice forces the price to 0, which sends the offer to the cart
                // post below.
                if (Regex.IsMatch(itemData, @"(<span>Add to cart to see price\.<span class=""tiny"">)", RegexOptions.IgnoreCase)) newPriceAmount = 0.0M;
              }
              catch
              {
                newPriceAmount = -1.0M;
              }

              // The cart post runs only when the price is at or below zero and the hidden-price
              // notice is present. A plain parse failure (-1) without the notice records no price
              // at all.
              if (newPriceAmount <= 0.0M && Regex.IsMatch(itemData, @"(<span>Add to cart to see price\.<span class=""tiny"">)", RegexOptions.IgnoreCase))
              {
                basketRedirectAdd = @"http://www.amazon.co.jp/gp/legacy-handle-buy-box.html";

                // The hidden input names for the offering and the item are captured whole and sent
                // back with value 1. store-name takes its value with or without quotes, URL
                // encoded.
                offeringIdPart = Regex.Match(itemData, @"<input type=""hidden"" name=""(?<result>offering-id.+?)"" value=""1"".*?>", RegexOptions.IgnoreCase).Groups["result"].Value.ToString();
                metricAsinPart = Regex.Match(itemData, @"<input type=""hidden"" name=""(?<result>metric-asin.+?)"" value=""1"".*?>", RegexOptions.IgnoreCase).Groups["result"].Value.ToString();
                storeNamePart = HttpUtility.UrlEncode(Regex.Match(itemData, @"<input type=""hidden"" name=""store-name"" value=""?(?<result>[^"">]*)", RegexOptions.IgnoreCase).Groups["result"].Value.ToString());

                // The body is built as coliid=&colid=&, then each captured field name followed by
                // =1&, then store-name= with the captured value, and finally the fixed submit
                // coordinates.
                sb.Append("coliid=&");
                sb.Append("colid=&");
                sb.Append(offeringIdPart);
                sb.Append("=1&");
                sb.Append(metricAsinPart);
                sb.Append("=1&");
                sb.Append("store-name=");
                sb.Append(storeNamePart);
                sb.Append("&submit.add-to-cart.x=16&submit.add-to-cart.y=5");
                postData = sb.ToString();

                // Posts up to three times while the response still reports an empty cart. The same
                // cookie variable, cleared for this offer, is passed by reference on every
                // attempt.
                int attempts = 0;
                do
                {
                  attempts = attempts + 1;
                  basketData = WebAccess.GetWebData(basketRedirectAdd, postData, 2, ref cookie, "POST", string.Empty, ParsePageTypes.BasketPage);
                }
                while (attempts < 3 && Regex.IsMatch(basketData, "your shopping cart is empty", RegexOptions.IgnoreCase));

                // Get Basket price from data returned via post from adding to basket.
                if (newBasketPriceAmount <= 0.0M)
                  newBasketPriceAmount = SafeCast.GetValue(Regex.Match(basketData, @"<td.+?>Your current subtotal:</td>" + "\n" + @"\s+?<td.+?class=small>\$(?<result>.+?)</td>", RegexOptions.IgnoreCase).Groups["result"].Value, 0.0M);

                // Get Basket price from data returned via post from adding to basket.
                if (newBasketPriceAmount <= 0.0M)
                  newBasketPriceAmount = SafeCast.GetValue(Regex.Match(basketData, @"<b>Subtotal: <b class=""price"">" + "\n" + @"\$(?<result>.+?)" + "\n" + @"</b></b><br", RegexOptions.IgnoreCase).Groups["result"].Value, 0.0M);

                // Get Basket price from data returned via post from adding to basket.
                if (newBasketPriceAmount <= 0.0M)
                  newBasketPriceAmount = SafeCast.GetValue(Regex.Match(basketData, @"<b>Subtotal: <b class=""price"">" + "\n" + @"\$(?<result>.+?)</b></b><br", RegexOptions.IgnoreCase).Groups["result"].Value, 0.0M);

                // Get Basket price from data returned via post from adding to basket.
                if (newBasketPriceAmount <= 0.0M)
                  newBasketPriceAmount = SafeCast.GetValue(Regex.Match(basketData, @"Seller's Price:<span class=""price""><b>\$(?<result>.+?)</b>", RegexOptions.IgnoreCase).Groups["result"].Value, 0.0M);

                // Get Basket price from data returned via post from adding to basket.
                if (newBasketPriceAmount <= 0.0M)
                  newBasketPriceAmount = SafeCast.GetValue(Regex.Match(basketData, @">Your current subtotal:</span></td>\s*" + "\n" + @"\s*<td class=""tiny"" align=""right"" style=""min-width:\d{1,3}px width:10%""><span class=""numbers"">\$(?<result>.+?)</span></td>", RegexOptions.IgnoreCase).Groups["result"].Value, 0.0M);

                // Get Basket price from data returned via post from adding to basket.
                if (newBasketPriceAmount <= 0.0M)
                  newBasketPriceAmount = SafeCast.GetValue(Regex.Match(basketData, @"<span class=""price""><b>\$(?<result>.+?)</b></span><br /><span class=""tiny"">\-\s*quantity:\s*1</span><br />", RegexOptions.IgnoreCase).Groups["result"].Value, 0.0M);

                // Get Basket price from data returned via post from adding to basket.
                if (newBasketPriceAmount <= 0.0M)
                  newBasketPriceAmount = SafeCast.GetValue(ParseOutProductData(basketData, 2, RegularExpressionTypes.NEWSUBTOTALPRICE), 0.0M);

                //
                // Finally if no value has been set notify everyone of the problem.
                //
                if (newBasketPriceAmount <= 0.0M)
                {
                  // Reached only when the six regex patterns and ParseOutProductData all left the
                  // basket price at or below zero. Each pattern was tried only while the value was
                  // still not positive, with 0 as the SafeCast.GetValue fallback. The alert has
                  // the seller ID and plpID in its subject and the cart response plus the full
                  // page in its body. The crawler ID and SMTP server come from app settings with
                  // defaults, and parsing continues after sending.
                  EmailHelper.SendEmail(string.Format("Crawler Parse Error seller:{0} plpID:{1}", newSellerID, plpID),
                      string.Format("Error pulling price from basketPage at Amazon at Crawler.ParseManager.ParseAmazonMarketPlaceRetailers sellerID:{1} crawlerID:{2} basketData:{0} webdata:{3}", basketData, newSellerID, SafeCast.GetValue(ConfigurationManager.AppSettings["crawlerID"], "UNKNOWN"), webData),
                      "crawlerteam@crawler.example",
                      "systems@crawler.example",
                      SafeCast.GetValue(ConfigurationManager.AppSettings["SMTPServer"], "smtp.crawler.example"));
                }
              }

              // -1 marks no matching shipping line. A capture that is not a number makes
              // decimal.Parse throw, which drops the whole offer to the log.
              Match dstest = Regex.Match(itemData, @"<div class=""shipping_block""><span class=""price_shipping"">\+ ￥ (?<result>.+?)</span><span class=""word_shipping"">（関東への配送料）</span></div>", RegexOptions.IgnoreCase);
              if (!dstest.Success)
              {
                dstest = Regex.Match(itemData, @"<span class=""supersaver""><b>(?<result>Spedizione gratuita)</b>", RegexOptions.IgnoreCase);
              }

              if (!dstest.Success)
              {
                shippingCost = -1.0M;
              }
              else
              {
                shippingCost = decimal.Parse(dstest.Groups["result"].Value.Trim());
              }

              try
              {
                // The condition patterns run in turn, each only while the result is still empty.
                // The third one also strips newlines from the captured text.
                condition = Regex.Match(itemData, @"<div class=""condition"">(?<result>.+?)\s*\n\s*</div", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();
              }
              catch
              {
                condition = string.Empty;
              }

              if (string.IsNullOrEmpty(condition))
              {
                condition = Regex.Match(itemData, @"<h3 class=""a-spacing-small olpCondition"">\s*(?<result>.+?)</h3>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();
              }

              if (string.IsNullOrWhiteSpace(condition))
              {
                condition = Regex.Match(itemData, @"<span class=""a-size-medium olpCondition a-text-bold"">\s*(?<result>[^<]+)\s*</span>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim().Replace("\n", "");
              }

              // Only this exact label is mapped to "New"; every other condition text is recorded
              // as found.
              if (condition.Equals("新品")) condition = "New";

              // The stock-text patterns are tried in order until one yields a non-empty string.
              // Some results are trimmed and some are not, but the cleanup below trims all of
              // them.
              newStockMessage = Regex.Match(itemData, "class=\"availability\">\n\\s*<ul>\n\\s*<li>(<strong>)*(?<result>.+?)(</strong>)*\\n*\\s*?</li>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString();

              if (string.IsNullOrEmpty(newStockMessage))
                newStockMessage = Regex.Match(itemData, @"<p class=""a-spacing-mini olpAvailability"">\s*<ul class=""(a-unordered-list )?a-vertical olpFastTrack"">\s*<li><span class=""a-list-item"">\s*<span id=""[^""]+"">(?<match>.+?)<span id=""shippingMessage_ftinfo", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["match"].Value.Trim();
              if (string.IsNullOrEmpty(newStockMessage))
                newStockMessage = Regex.Match(itemData, @"<div class=""availability"">\n\s*<b>Shipping:</b>(?<result>.+?)\n", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString();
              if (string.IsNullOrEmpty(newStockMessage))
                newStockMessage = Regex.Match(itemData, @"<div class=""availability"">\n\s*(?<result>.+?)。", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString();
              if (string.IsNullOrEmpty(newStockMessage))
                newStockMessage = Regex.Match(itemData, @"<ul class=""a-vertical"">\s*<li><span class=""a-list-item"">(?<result>.+?)。", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString();
              if (string.IsNullOrEmpty(newStockMessage))
                newStockMessage = Regex.Match(itemData, @"<li class=""olpFastTrack""><span class=""a-list-item"">(?<match>.+?)</span></li>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["match"].Value.ToString().Trim();
              if (string.IsNullOrEmpty(newStockMessage))
                newStockMessage = Regex.Match(itemData, @"<ul class=""a-unordered-list a-vertical olpFastTrack"">\s*<li><span class=""a-list-item"">(?<result>.+?)</span></li>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.ToString().Trim();

              // Clean extra html tags.
              newStockMessage = Regex.Replace(newStockMessage, "\n", string.Empty).Replace("  ", " ").Replace("  ", " ").Trim();
              // Newlines have been removed and double spaces reduced by this point. The text then
              // passes through CleanRemoveHtmlComments, CleanRemoveHtmlTags and Regex.Unescape,
              // and any remaining whitespace run becomes a single space.
              newStockMessage = CleanRemoveHtmlComments(newStockMessage);
              newStockMessage = Regex.Replace(Regex.Unescape(CleanRemoveHtmlTags(newStockMessage)), @"\s+", " ");

              // When the text is one of these two notices, it is replaced by the add-to-cart input
              // name if the block has one, or else by an empty string.
              if (newStockMessage.Contains("配送料 および 返品について") || newStockMessage.Contains("発送元: 日本"))
              {
                newStockMessage = Regex.Match(itemData, @"<i class=""a-icon a-icon-cart""></i><input name=""(?<result>submit\.addToCart)""", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
              }

              // Any text containing addToCart, including the name set just above, becomes the
              // fixed stock text 在庫あり.
              newStockMessage = (newStockMessage.Contains("addToCart") ? "在庫あり" : newStockMessage);

              // This is the same test as in seller identification. For the marketplace's own
              // offers, sellerType was rewritten to V192259076 there, so the first clause still
              // holds even though the name was changed.
              if (sellerType == "V192259076" || sellerLogo.Equals("Amazon.co.jp") || Regex.IsMatch(itemData, @"Bb5iq4CL.gif"))
              {
                // Try and Update StockMessage from Cart Content for Amazon for accuracy
                if (Regex.IsMatch(webData, @"<!--START Cart Content for Amazon-->", RegexOptions.IgnoreCase | RegexOptions.Singleline))
                {
                  // Every match in this block has a five-second timeout. A timeout throws
                  // RegexMatchTimeoutException, which the per-offer catch logs, and the offer is
                  // dropped.
                  string cartContentData = Regex.Match(webData, @"<!--START Cart Content for Amazon-->(?<match>.+?)<!--END Cart Content for Amazon-->", RegexOptions.IgnoreCase | RegexOptions.Singleline, TimeSpan.FromSeconds(5)).Groups["match"].Value.Trim();
                  // The availability span is searched in the whole page first, and the
                  // cart-content block is used only when that finds nothing. An empty result keeps
                  // the stock text taken from the offer block.
                  string tempProductStock = Regex.Match(webData, @"<li><span\s*class=""a-list-item"">\s*<span class=""a-size-small\s*a-color-(success|state)\s*sc-product-availability"">(?<match>[^<]+)<span class=""a-color-base""></span>", RegexOptions.IgnoreCase | RegexOptions.Singleline, TimeSpan.FromSeconds(5)).Groups["match"].Value.Trim();
                  if (string.IsNullOrEmpty(tempProductStock))
                  {
                    tempProductStock = Regex.Match(cartContentData, @"<h1 class=""a-size-medium a-text-bold"">[^<]+</h1>\s*</div>\s*</div>\s*<div class=""a-row a-size-small huc-v2-small-line-height huc-v2-scarcity"">\s*<b>[^<]+</b>(?<match>.+?)。\s*</div>\s*</div>\s*</div>\s*</div>\s*</div>", RegexOptions.IgnoreCase | RegexOptions.Singleline, TimeSpan.FromSeconds(5)).Groups["match"].Value.Trim();
                  }

                  if (!string.IsNullOrEmpty(tempProductStock))
                  {
                    newStockMessage = tempProductStock;
                  }
                }
              }

              // Rebate patterns are chosen by seller. The fixed ID gets two mail-in rebate forms,
              // and every other seller gets the "Rebates:" form.
              if (newSellerID == 1809570)
              {
                // Handle the known possibilities for rebates located in trade in options.
                string matchStringRebateSwitch = @"<b>Mail-In Rebate:.{0,1}</b>.{0,1}See our <a .+?>special offer and get <{0,1}.*?>{0,1}\$(?<result>.+?)</.*?>\s{0,1}back</a> when you buy this product from Amazon\.ca</li";
                try
                {
                  // No match gives an empty string, which decimal.Parse rejects, so the catch
                  // turns a missing rebate into 0.
                  newRebate1 = decimal.Parse(Regex.Match(itemData, matchStringRebateSwitch, RegexOptions.IgnoreCase).Groups["result"].Value.ToString());
                }
                catch
                {
                  newRebate1 = 0.0M;
                }

                //If the first Mail-In Rebate check didn't work see if it is wrapped in <a> tags.
                if (newRebate1 <= 0.0M)
                {
                  // Tried only when the first form gave nothing positive. It covers a rebate
                  // amount held in a price span inside the link.
                  matchStringRebateSwitch = @"Mail-In Rebate: See our <a href="".+?"">special offer and get <span class=""price"">\$(?<result>.+?)</span> back</a> when you buy this product from Amazon.ca";
                  try
                  {
                    newRebate1 = decimal.Parse(Regex.Match(itemData, matchStringRebateSwitch, RegexOptions.IgnoreCase).Groups["result"].Value.ToString());
                  }
                  catch
                  {
                    newRebate1 = 0.0M;
                  }
                }
              }
              else
              {
                string matchStringRebate = @"Rebates:</b> \$(?<result>.+?) rebate";
                try
                {
                  newRebate1 = decimal.Parse(Regex.Match(itemData, matchStringRebate, RegexOptions.IgnoreCase).Groups["result"].Value.ToString());
                }
                catch
                {
                  newRebate1 = 0.0M;
                }
              }

              // Add the parsed marketplace entries for the dataStore now.
              if (newPriceAmount > 0.0M) _parsedContent.AddParsedContent(newSellerID + "^" + newPriceAmount, ParseDefinitionFieldTypes.AMPRICE);
              // Records are keyed as the seller ID, a caret, then the value; for example, seller
              // 1809570 with price 1280 gives "1809570^1280". Price, basket price and rebates are
              // added only when positive, and the other fields always.
              if (newBasketPriceAmount > 0.0M) _parsedContent.AddParsedContent(newSellerID + "^" + newBasketPriceAmount, ParseDefinitionFieldTypes.BASKETPRICE);
              _parsedContent.AddParsedContent(newSellerID + "^" + newStockMessage, ParseDefinitionFieldTypes.AMSTOCK);
              // Shipping cost goes through the overload that takes the decimal, so -1 for not
              // found is recorded as well.
              _parsedContent.AddParsedContent(newSellerID.ToString(), shippingCost, ParseDefinitionFieldTypes.SHIPPINGCOST);
              _parsedContent.AddParsedContent(newSellerID + "^" + condition, ParseDefinitionFieldTypes.PRODUCTCONDITION);
              if (newRebate1 > 0.0M) _parsedContent.AddParsedContent(newSellerID + "^" + newRebate1, ParseDefinitionFieldTypes.AMREBATE1);
              if (newRebate2 > 0.0M) _parsedContent.AddParsedContent(newSellerID + "^" + newRebate2, ParseDefinitionFieldTypes.AMREBATE2);
              // The seller ID record is added last, after all the values for that seller.
              _parsedContent.AddParsedContent(newSellerID.ToString(), ParseDefinitionFieldTypes.AMPSELLERID);
            }
            catch (Exception err)
            {
              // The log line shows the seller ID reached so far, which is 0 when identification
              // failed.
              LogController.LogFileLog(string.Format("Error while parsing data for plpID:{0} sellerID:{1}", plpID, newSellerID), err.ToString(), MessageType.ERROR);
            }
          }
        }
        //
        //End Extract Additional Marketplace Offers
        //-----------------

      }

      // Handle Main Price Parsing for best marketplace offer. 
      // Handles additional cases of amazon marketplace pages besides the default markerplaceseller.asp page the parser uses.
      // 
      sellerType = Regex.Match(webData, @"seller=[^']+'\s*id='sellerProfileTriggerId'>(?<result>[^<]+)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim();
      // Here sellerType holds the displayed seller name and sellerLogo the seller code, the
      // reverse of the per-offer loop.
      sellerLogo = Regex.Match(webData, @"seller=(?<result>[^']+)'", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString().Trim();
      // The buy-box seller counts as the marketplace itself when the name contains the
      // marketplace's name, or when the merchant-info block opens with whitespace before a span.
      // In that case the fixed ID 1809570 is used.
      if (sellerType.Contains("Amazon") || Regex.IsMatch(webData, @"<div id=""merchant-info"" class=""a-section a-spacing-mini"">(?<result>\s+)<span"))
      {
        sellerType = "Amazon (JP)";
        newSellerID = 1809570;
      }
      else
      {
        // The arguments are passed as code then name, matching the per-offer call, because the two
        // variables hold swapped roles here.
        newSellerID = IdentifyAmazonMarketplaceSellerID(sellerLogo, sellerType, AMPRCache, CountryTypes.JP);
      }

      if (!decimal.TryParse(Regex.Match(webData, @"<div id=""ddmDeliveryMessage"" class=""[^""]+"">\s*<span class=""[^""]+"">(?<result>[^<]+)").Groups["result"].Value.Replace(",", ""), out shippingCost)) shippingCost = -1.0M;

      // The buy-box condition is always recorded as "NEW", unlike the "New" used for the other
      // offers.
      condition = "NEW";

      // TryParse leaves newPriceAmount at 0 when nothing matches. The buy-box records below are
      // added whatever the value.
      decimal.TryParse(Regex.Match(webData, @"<span id=""price_inside_buybox"" class=""[^""]+"">\s*\D(?<result>[\d\,]+)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Replace(",", ""), out newPriceAmount);

      newStockMessage = Regex.Match(webData, @"<div id=""availability"" class=""[^""]+"">\s*<span class=""[^""]+"">(?<result>[^<]+)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim();
      _parsedContent.AddParsedContent(newSellerID + "^" + newPriceAmount, ParseDefinitionFieldTypes.AMPRICE);
      _parsedContent.AddParsedContent(newSellerID + "^" + newStockMessage, ParseDefinitionFieldTypes.AMSTOCK);
      _parsedContent.AddParsedContent(newSellerID.ToString(), shippingCost, ParseDefinitionFieldTypes.SHIPPINGCOST);
      _parsedContent.AddParsedContent(newSellerID + "^" + condition, ParseDefinitionFieldTypes.PRODUCTCONDITION);
      _parsedContent.AddParsedContent(newSellerID.ToString(), ParseDefinitionFieldTypes.AMPSELLERID);
    }
    catch (Exception error)
    {
      // Only failures outside the per-offer catch reach here: a missing or misplaced section
      // marker, a short region, or an error in the buy-box step. Records already added to
      // _parsedContent stay in place.
      errorDescription = error.Message + " " + error.StackTrace;
    }
  }
}
}
