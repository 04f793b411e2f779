/*
 * Pulls marketplace seller offers out of scraped product-page text and adds each new one to the
 * shared _parsedContent results through HandleAddMarketplaceParsedContent. Every parser except
 * MercadoLivre first cuts the page into "ps-mpN" JSON-like blocks, HTML-decodes each block, and
 * reads fields from it with one regex per field. Each block is checked against the strings already
 * in _parsedContent.Misc and skipped if its seller key is already there, so calling the same
 * parser twice on one page adds nothing new. A failure inside one block is logged and the loop
 * moves on to the next block. A failure outside the loop is returned through errorDescription.
 * MercadoLivre instead cuts the page by seller header and embedded offer data, and it has no error
 * handling of its own.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;

using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Log;

namespace WeldeMex.WelleRix
{
	public partial class ParseManager
	{
		#region MarketPlace Parsing Functions
#pragma warning disable 612, 618
		/// <summary>
		/// Reads Bing blocks, which carry only a seller name, price and stock, so the duplicate key
		/// is "name|name", the name in both places (for Bing itself, the name alone). Every offer is
		/// recorded as "New" with "United States" in the sixth argument, and -1 is passed for basket
		/// price and shipping.
		/// </summary>
		public void ParseBingMarketplaceRetailers(string webData, out string errorDescription, ConcurrentDictionary<string, MarketPlaceSeller> WalmartRCache, int plpID, int sellerId)
		{
			// The out parameter must be set before the try, so that callers see an empty string
			// when no error happens.
			errorDescription = string.Empty;
			string mpEntry = string.Empty, bSellerName = string.Empty, parsedMarketPlaceSellerName = string.Empty, mpStock = string.Empty;
			decimal mpPrice;
			try
			{
				// Matches each "ps-mpN": key followed by any whitespace and a brace-delimited body
				// with no closing brace inside it, so a block cannot contain a nested object.
				MatchCollection mpCollection = Regex.Matches(webData, "\"ps-mp\\d+\":\\s*\\{[^\\}]+\\}", RegexOptions.IgnoreCase | RegexOptions.Singleline);
				foreach (Match mp in mpCollection)
				{
					try
					{
						// HTML-decodes the block before the field regexes run, so an
						// entity-encoded quote inside the block is turned back into a quote that
						// the patterns can match.
						mpEntry = HttpUtility.HtmlDecode(mp.Value);
						string parsedMarketPlaceSellerId = string.Empty;
						// If the field is absent, Groups["result"].Value is an empty string, not
						// null, so the string calls below do not throw.
						bSellerName = Regex.Match(mpEntry, "\"sellerName\":\\s*\"(?<result>[^\"]+)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
						parsedMarketPlaceSellerName = bSellerName;

						// Skips a seller when any Misc string contains its key, for example
						// ":ShopA|ShopA^" for a seller named ShopA and ":Bing^" for Bing itself.
						if (_parsedContent.Misc.Any(x => x.Contains(string.Format(":{0}^", bSellerName.ToLower().Equals("bing") ? bSellerName : bSellerName + "|" + bSellerName))))
						{
							continue;
						}

						// The comparison ignores case, and the retailer-id argument then receives
						// the seller name text itself, not the numeric sellerId.
						if (bSellerName.ToLower().Equals("bing"))
						{
							parsedMarketPlaceSellerId = bSellerName.ToString();
						}

						// The price has no "$" in this pattern, so "19.99" parses to 19.99. A
						// missing or unparsable price leaves mpPrice at 0, because TryParse sets
						// its out value to zero when it fails.
						decimal.TryParse(Regex.Match(mpEntry, "\"price\":\\s*\"(?<result>[^\"]+)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out mpPrice);
						mpStock = Regex.Match(mpEntry, "\"stock\":\\s*\"(?<result>[^\"]+)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;

						// The seller name is passed in both the id position and the name position.
						HandleAddMarketplaceParsedContent(ref _parsedContent, mpPrice, decimal.MinusOne, mpStock, decimal.MinusOne, "New", "United States", decimal.MinusOne, decimal.MinusOne, decimal.MinusOne, parsedMarketPlaceSellerName, bSellerName, parsedMarketPlaceSellerId, string.Empty, string.Empty);
					}
					catch (Exception e)
					{
						// Logs the error and carries on, so one bad block does not stop the blocks
						// after it.
						LogController.LogFileLog(string.Format("Error while parsing data for plpID:{0} Bing MP:{1}", plpID, bSellerName), e.ToString(), MessageType.Error);
					}

				}
			}
			catch (Exception e)
			{
				// Reached only by errors outside the per-block try, such as Regex.Matches being
				// given a null webData.
				errorDescription = string.Format("{0} {1}", e.Message, e.StackTrace);
			}
		}

		/// <summary>
		/// Reads Kmart blocks using both a seller name and a sellerId. It also reads condition,
		/// basket price and shipping cost, and the duplicate key is ":id|name^".
		/// </summary>
		public void ParseKmartMarketplaceRetailers(string webData, out string errorDescription, ConcurrentDictionary<string, MarketPlaceSeller> kmartCache, int plpID, int sellerId)
		{
			errorDescription = string.Empty;
			string mpEntry = string.Empty, parsedMarketPlaceSellerName = string.Empty;

			try
			{
				decimal mpPrice;
				MatchCollection mpCollection = Regex.Matches(webData, "\"ps-mp\\d+\":\\s*\\{[^\\}]+\\}", RegexOptions.IgnoreCase | RegexOptions.Singleline);
				foreach (Match mp in mpCollection)
				{
					try
					{
						mpEntry = HttpUtility.HtmlDecode(mp.Value);
						string parsedMarketPlaceSellerId = string.Empty;
						parsedMarketPlaceSellerName = Regex.Match(mpEntry, "\"sellerName\":\\s*\"(?<result>[^\"]+)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
						string parsedMarketPlaceSellerId2 = Regex.Match(mpEntry, "\"sellerId\":\\s*\"(?<result>[^\"]+)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;

						// Example: name "Acme" with id "77" is skipped if any Misc string contains
						// ":77|Acme^".
						if (_parsedContent.Misc.Any(x => x.Contains(string.Format(":{0}^", parsedMarketPlaceSellerName.ToLower().Equals("kmart") ? sellerId.ToString() : parsedMarketPlaceSellerId2 + "|" + parsedMarketPlaceSellerName))))
						{
							continue;
						}

						// When the page lists the store itself as a seller, compared ignoring
						// case, the caller's sellerId goes into the retailer-id argument. For any
						// other seller that argument stays empty.
						if (parsedMarketPlaceSellerName.ToLower().Equals("kmart"))
						{
							parsedMarketPlaceSellerId = sellerId.ToString();
						}

						// Leading spaces inside the quotes are consumed before the capture, so "
						// Used" is read as "Used". An empty or blank condition becomes "New".
						string mpConditionString = Regex.Match(mpEntry, "\"condition\":\\s*\"\\s*(?<result>[^\"]+)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
						if (string.IsNullOrWhiteSpace(mpConditionString))
						{
							mpConditionString = "New";
						}

						// The value must start with "$" inside the quotes: "$24.50" gives 24.50,
						// and a price written without "$" is not captured, so mpPrice becomes 0.
						decimal.TryParse(Regex.Match(mpEntry, "\"price\":\\s*\"\\$(?<result>[^\"]+)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out mpPrice);
						decimal basketPrice = decimal.MinusOne;
						// The -1 starting value does not survive a missing basket price, because
						// TryParse writes 0 whenever it fails.
						decimal.TryParse(Regex.Match(mpEntry, "\"basketPrice\":\\s*\"\\$(?<result>[^\"]+)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out basketPrice);

						decimal mpShippingCost = decimal.MinusOne;
						// The quotes and a leading "$" or "-" are optional, and the capture takes
						// digits only, so "$5.99" is read as 5 and "-3" as 3.
						decimal.TryParse(Regex.Match(mpEntry, "\"shippingCost\":\\s*(\")?(\\$|-)?(?<result>\\d+)(\")?", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out mpShippingCost);

						// Missing stock stays an empty string, and blank stock is set to an empty
						// string, so the call never receives null.
						string mpStock = Regex.Match(mpEntry, "\"stock\":\\s*\"(?<result>[^\"]+)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
						if (string.IsNullOrWhiteSpace(mpStock))
						{
							mpStock = string.Empty;
						}

						// Arguments are passed in this order: the seller id read from the page,
						// then the seller name, then the retailer id chosen above.
						HandleAddMarketplaceParsedContent(ref _parsedContent, mpPrice, basketPrice, mpStock, mpShippingCost, mpConditionString, string.Empty, decimal.MinusOne, decimal.MinusOne, decimal.MinusOne, parsedMarketPlaceSellerId2, parsedMarketPlaceSellerName, parsedMarketPlaceSellerId, string.Empty, string.Empty);
					}
					catch (Exception e)
					{
						LogController.LogFileLog(string.Format("Error while parsing data for plpID:{0} kmart MP:{1}", plpID, parsedMarketPlaceSellerName), e.ToString(), MessageType.Error);
					}

				}
			}
			catch (Exception e)
			{
				errorDescription = string.Format("{0} {1}", e.Message, e.StackTrace);
			}
		}

		/// <summary>
		/// Reads Target blocks, which use the keys mpSellerName, mpSellerId, mpShippingCost and
		/// inStock instead of the plain names. Condition is always recorded as "New".
		/// </summary>
		public void ParseTargetMarketplaceRetailers(string webData, out string errorDescription, ConcurrentDictionary<string, MarketPlaceSeller> targetCache, int plpID, int sellerId)
		{
			errorDescription = string.Empty;
			string mpEntry = string.Empty, parsedMarketPlaceSellerName = string.Empty;

			try
			{
				MatchCollection mpCollection = Regex.Matches(webData, "\"ps-mp\\d+\":\\s*\\{[^\\}]+\\}", RegexOptions.IgnoreCase | RegexOptions.Singleline);
				foreach (Match mp in mpCollection)
				{
					try
					{
						mpEntry = HttpUtility.HtmlDecode(mp.Value);
						string parsedMarketPlaceSellerId = string.Empty;
						parsedMarketPlaceSellerName = Regex.Match(mpEntry, "\"mpSellerName\":\\s*\"(?<result>[^\"]+)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
						string parsedMarketPlaceSellerId2 = Regex.Match(mpEntry, "\"mpSellerId\":\\s*\"(?<result>[^\"]+)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;

						if (_parsedContent.Misc.Any(x => x.Contains(string.Format(":{0}^", parsedMarketPlaceSellerName.ToLower().Equals("target") ? sellerId.ToString() : parsedMarketPlaceSellerId2 + "|" + parsedMarketPlaceSellerName))))
						{
							continue;
						}

						if (parsedMarketPlaceSellerName.ToLower().Equals("target"))
						{
							parsedMarketPlaceSellerId = sellerId.ToString();
						}

						decimal mpPrice;
						// As with Kmart, a price without a leading "$" parses to 0.
						decimal.TryParse(Regex.Match(mpEntry, "\"price\":\\s*\"\\$(?<result>[^\"]+)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out mpPrice);
						decimal basketPrice = decimal.MinusOne;
						decimal.TryParse(Regex.Match(mpEntry, "\"basketPrice\":\\s*\"\\$(?<result>[^\"]+)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out basketPrice);
						decimal mpShippingCost = decimal.MinusOne;
						// Takes everything after the key up to the next comma, so the shipping
						// value must be an unquoted number such as 4.99 to parse. Anything else
						// leaves 0.
						decimal.TryParse(Regex.Match(mpEntry, "\"mpShippingCost\":\\s*(?<result>[^,]+)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out mpShippingCost);
						// Only the exact lowercase text "true" gives "In Stock". A missing field,
						// "false" or "True" all give "Out of Stock".
						string mpStock = Regex.Match(mpEntry, "\"inStock\":\\s*(?<result>[^,]+)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value
							== "true" ? "In Stock" : "Out of Stock";
						if (string.IsNullOrWhiteSpace(mpStock))
						{
							mpStock = "In Stock";
						}
						// Basket price comes from the block, condition is fixed to "New", and the
						// sixth argument is empty.
						HandleAddMarketplaceParsedContent(ref _parsedContent, mpPrice, basketPrice, mpStock, mpShippingCost, "New", string.Empty, decimal.MinusOne, decimal.MinusOne, decimal.MinusOne, parsedMarketPlaceSellerId2, parsedMarketPlaceSellerName, parsedMarketPlaceSellerId, string.Empty, string.Empty);
					}
					catch (Exception e)
					{
						LogController.LogFileLog(string.Format("Error while parsing data for plpID:{0} Target MP:{1}", plpID, parsedMarketPlaceSellerName), e.ToString(), MessageType.Error);
					}

				}
			}
			catch (Exception e)
			{
				errorDescription = string.Format("{0} {1}", e.Message, e.StackTrace);
			}
		}

		/// <summary>
		/// Reads Google Express blocks the same way as Kmart, with a ":id|name^" duplicate key and
		/// no basket price. Unlike Kmart, a missing condition stays empty instead of becoming
		/// "New".
		/// </summary>
		public void ParseGoogleExpressMarketplaceRetailers(string webData, out string errorDescription, ConcurrentDictionary<string, MarketPlaceSeller> geCache, int plpID, int sellerId)
		{
			errorDescription = string.Empty;
			string mpEntry = string.Empty, parsedMarketPlaceSellerName = string.Empty;

			try
			{
				MatchCollection mpCollection = Regex.Matches(webData, "\"ps-mp\\d+\":\\s*\\{[^\\}]+\\}", RegexOptions.IgnoreCase | RegexOptions.Singleline);
				foreach (Match mp in mpCollection)
				{
					try
					{
						mpEntry = HttpUtility.HtmlDecode(mp.Value);
						string parsedMarketPlaceSellerId = string.Empty;
						parsedMarketPlaceSellerName = Regex.Match(mpEntry, "\"sellerName\":\\s*\"(?<result>[^\"]+)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
						string parsedMarketPlaceSellerId2 = Regex.Match(mpEntry, "\"sellerId\":\\s*\"(?<result>[^\"]+)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;

						if (_parsedContent.Misc.Any(x => x.Contains(string.Format(":{0}^", parsedMarketPlaceSellerName.ToLower().Equals("googleexpress") ? sellerId.ToString() : parsedMarketPlaceSellerId2 + "|" + parsedMarketPlaceSellerName))))
						{
							continue;
						}

						// The name must equal "googleexpress" ignoring case, with no space, before
						// the caller's sellerId is used as the retailer id.
						if (parsedMarketPlaceSellerName.ToLower().Equals("googleexpress"))
						{
							parsedMarketPlaceSellerId = sellerId.ToString();
						}

						decimal mpPrice;
						decimal.TryParse(Regex.Match(mpEntry, "\"price\":\\s*\"\\$(?<result>[^\"]+)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out mpPrice);
						decimal mpShippingCost = decimal.MinusOne;
						// The shipping value is read up to the next comma, like Target's, so a
						// quoted value such as "$3.00" does not parse and becomes 0.
						decimal.TryParse(Regex.Match(mpEntry, "\"shippingCost\":\\s*(?<result>[^,]+)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out mpShippingCost);
						string mpConditionString = Regex.Match(mpEntry, "\"condition\":\\s*\"(?<result>[^\"]+)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
						if (string.IsNullOrWhiteSpace(mpConditionString))
						{
							mpConditionString = string.Empty;
						}
						string mpStock = Regex.Match(mpEntry, "\"stock\":\\s*\"(?<result>[^\"]+)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
						if (string.IsNullOrWhiteSpace(mpStock))
						{
							mpStock = string.Empty;
						}
						// Passes -1 for basket price, and an empty condition when none was found.
						HandleAddMarketplaceParsedContent(ref _parsedContent, mpPrice, decimal.MinusOne, mpStock, mpShippingCost, mpConditionString, string.Empty, decimal.MinusOne, decimal.MinusOne, decimal.MinusOne, parsedMarketPlaceSellerId2, parsedMarketPlaceSellerName, parsedMarketPlaceSellerId, string.Empty, string.Empty);
					}
					catch (Exception e)
					{
						LogController.LogFileLog(string.Format("Error while parsing data for plpID:{0} Google Express MP:{1}", plpID, parsedMarketPlaceSellerName), e.ToString(), MessageType.Error);
					}

				}
			}
			catch (Exception e)
			{
				errorDescription = string.Format("{0} {1}", e.Message, e.StackTrace);
			}
		}

		/// <summary>
		/// Same field handling as Google Express, but there is no sellerId parameter. The
		/// retailer-id argument is therefore always empty and no seller name is treated as the
		/// store itself.
		/// </summary>
		public void ParseSlickDealsMarketplaceRetailers(string webData, out string errorDescription, ConcurrentDictionary<string, MarketPlaceSeller> sdCache, int plpID)
		{
			errorDescription = string.Empty;
			string mpEntry = string.Empty, parsedMarketPlaceSellerName = string.Empty;

			try
			{
				MatchCollection mpCollection = Regex.Matches(webData, "\"ps-mp\\d+\":\\s*\\{[^\\}]+\\}", RegexOptions.IgnoreCase | RegexOptions.Singleline);
				foreach (Match mp in mpCollection)
				{
					try
					{
						mpEntry = HttpUtility.HtmlDecode(mp.Value);
						string parsedMarketPlaceSellerId = string.Empty;
						parsedMarketPlaceSellerName = Regex.Match(mpEntry, "\"sellerName\":\\s*\"(?<result>[^\"]+)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
						string parsedMarketPlaceSellerId2 = Regex.Match(mpEntry, "\"sellerId\":\\s*\"(?<result>[^\"]+)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;

						// The duplicate check uses ":id|name^", so one seller name listed with two
						// different ids is kept as two offers.
						if (_parsedContent.Misc.Any(x => x.Contains(string.Format(":{0}|{1}^", parsedMarketPlaceSellerId2, parsedMarketPlaceSellerName))))
						{
							continue;
						}

						decimal mpPrice;
						decimal.TryParse(Regex.Match(mpEntry, "\"price\":\\s*\"\\$(?<result>[^\"]+)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out mpPrice);
						decimal mpShippingCost = decimal.MinusOne;
						decimal.TryParse(Regex.Match(mpEntry, "\"shippingCost\":\\s*(?<result>[^,]+)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out mpShippingCost);
						string mpConditionString = Regex.Match(mpEntry, "\"condition\":\\s*\"(?<result>[^\"]+)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
						if (string.IsNullOrWhiteSpace(mpConditionString))
						{
							mpConditionString = string.Empty;
						}
						string mpStock = Regex.Match(mpEntry, "\"stock\":\\s*\"(?<result>[^\"]+)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
						if (string.IsNullOrWhiteSpace(mpStock))
						{
							mpStock = string.Empty;
						}
						// Basket price is -1 and the sixth argument is empty, as in the Google
						// Express parser.
						HandleAddMarketplaceParsedContent(ref _parsedContent, mpPrice, decimal.MinusOne, mpStock, mpShippingCost, mpConditionString, string.Empty, decimal.MinusOne, decimal.MinusOne, decimal.MinusOne, parsedMarketPlaceSellerId2, parsedMarketPlaceSellerName, parsedMarketPlaceSellerId, string.Empty, string.Empty);
					}
					catch (Exception e)
					{
						LogController.LogFileLog(string.Format("Error while parsing data for plpID:{0} SlickDeals MP:{1}", plpID, parsedMarketPlaceSellerName), e.ToString(), MessageType.Error);
					}

				}
			}
			catch (Exception e)
			{
				errorDescription = string.Format("{0} {1}", e.Message, e.StackTrace);
			}
		}

		/// <summary>
		/// Reads Walmart Canada blocks using the mp-prefixed keys. Here the duplicate key puts the
		/// id before the name, and the caller's sellerId is kept in a separate local.
		/// </summary>
		public void ParseWalmartCaMarketplaceRetailers(string webData, out string errorDescription, ConcurrentDictionary<string, MarketPlaceSeller> WalmartCaCache, int plpID, int sellerId)
		{
			errorDescription = string.Empty;
			// The seller id and name are declared outside the loop so that the catch block can log
			// the values from the block being read.
			string mpEntry = string.Empty, parsedMarketPlaceSellerName = string.Empty, parsedMarketPlaceSellerId = string.Empty;

			try
			{
				MatchCollection mpCollection = Regex.Matches(webData, "\"ps-mp\\d+\":\\s*\\{[^\\}]+\\}", RegexOptions.IgnoreCase | RegexOptions.Singleline);
				foreach (Match mp in mpCollection)
				{
					try
					{
						mpEntry = HttpUtility.HtmlDecode(mp.Value);
						string retailerSellerId = string.Empty;
						parsedMarketPlaceSellerName = Regex.Match(mpEntry, "\"mpSellerName\":\\s*\"(?<result>[^\"]+)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
						// This page id is passed as the seller id. The caller's sellerId is stored
						// separately in retailerSellerId.
						parsedMarketPlaceSellerId = Regex.Match(mpEntry, "\"mpSellerId\":\\s*\"(?<result>[^\"]+)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;

						// Added "|" to avoid splitting problems
						if (_parsedContent.Misc.Any(x => x.Contains(string.Format(":{0}^", parsedMarketPlaceSellerName.ToLower().Equals("walmart") ? sellerId.ToString() : parsedMarketPlaceSellerId + "|" + parsedMarketPlaceSellerName))))
						{
							continue;
						}

						// Only a seller named "walmart", ignoring case, receives the caller's
						// sellerId as its retailer id.
						if (parsedMarketPlaceSellerName.ToLower().Equals("walmart"))
						{
							retailerSellerId = sellerId.ToString();
						}

						decimal mpPrice;
						decimal mpBasketPrice = decimal.MinusOne;
						// The "$" is optional, so both "$12.00" and "12.00" parse to 12.00. A
						// missing basket price ends as 0, not -1.
						decimal.TryParse(Regex.Match(mpEntry, "\"basketPrice\":\\s*\"(\\$)?(?<result>[^\"]+)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out mpBasketPrice);

						// Accepts the value quoted or unquoted, with an optional "$". It captures
						// only digits, commas and dots, so "$1,234.50" gives "1,234.50", which
						// parses to 1234.50 under a culture that uses comma as the group
						// separator.
						decimal.TryParse(Regex.Match(mpEntry, "\"mpPrice\":\\s*(\")?(\\$)?(?<result>[\\d,.]+)(\")?", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out mpPrice);
						decimal mpShippingCost = decimal.MinusOne;
						// Reads the key spelled "mpzShippingCost". A block without that exact key
						// leaves shipping at 0.
						decimal.TryParse(Regex.Match(mpEntry, "\"mpzShippingCost\":\\s*\"(\\$)?(?<result>[^\"]+)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out mpShippingCost);
						// The capture runs to the next quote, so a quoted stock value such as "In
						// Stock" is read without its quotes.
						string mpStock = Regex.Match(mpEntry, "\"mpStock\":\\s*(\")?(\\$)?(?<result>[^\"]+)(\")?", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
						HandleAddMarketplaceParsedContent(ref _parsedContent, mpPrice, mpBasketPrice, mpStock, mpShippingCost, "New", string.Empty, decimal.MinusOne, decimal.MinusOne, decimal.MinusOne, parsedMarketPlaceSellerId, parsedMarketPlaceSellerName, retailerSellerId, string.Empty, string.Empty);
					}
					catch (Exception e)
					{
						LogController.LogFileLog(string.Format("Error while parsing data for plpID:{0} Walmart CA MP:{1}", plpID, parsedMarketPlaceSellerName), e.ToString(), MessageType.Error);
					}

				}
			}
			catch (Exception e)
			{
				errorDescription = string.Format("{0} {1}", e.Message, e.StackTrace);
			}
		}

		/// <summary>
		/// Reads Overstock blocks, which carry no seller id, so the seller name is used as the id
		/// as well. The isMpBasketPrice flag decides which price field receives mpPrice.
		/// </summary>
		public void ParseOverstockMarketplaceRetailers(string webData, out string errorDescription, ConcurrentDictionary<string, MarketPlaceSeller> WalmartCaCache, int plpID, int sellerId)
		{
			errorDescription = string.Empty;
			string mpEntry = string.Empty, parsedMarketPlaceSellerName = string.Empty, parsedMarketPlaceSellerId = string.Empty;

			try
			{
				MatchCollection mpCollection = Regex.Matches(webData, "\"ps-mp\\d+\":\\s*\\{[^\\}]+\\}", RegexOptions.IgnoreCase | RegexOptions.Singleline);
				foreach (Match mp in mpCollection)
				{
					try
					{
						mpEntry = HttpUtility.HtmlDecode(mp.Value);
						string retailerSellerId = string.Empty;
						parsedMarketPlaceSellerName = Regex.Match(mpEntry, "\"mpSellerName\":\\s*\"(?<result>[^\"]+)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
						// Because the id equals the name, the duplicate key is ":name|name^".
						parsedMarketPlaceSellerId = parsedMarketPlaceSellerName;

						// Added "|" to avoid splitting problems
						if (_parsedContent.Misc.Any(x => x.Contains(string.Format(":{0}^", parsedMarketPlaceSellerName.ToLower().Equals("overstock") ? sellerId.ToString() : parsedMarketPlaceSellerId + "|" + parsedMarketPlaceSellerName))))
						{
							continue;
						}

						if (parsedMarketPlaceSellerName.ToLower().Equals("overstock"))
						{
							retailerSellerId = sellerId.ToString();
						}

						// mpPrice starts at 0 and mpBasketPrice at -1. Only one of the two is
						// overwritten below, so the other keeps its starting value.
						decimal mpPrice = decimal.Zero;
						decimal mpBasketPrice = decimal.MinusOne;

						// The flag must be followed directly by a comma. If it is the block's last
						// field, or it is missing, the else branch is taken.
						if (Regex.Match(mpEntry, "\"isMpBasketPrice\":\\s*(?<result>true|false),", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value == "true")
						{
							// Example: isMpBasketPrice true and mpPrice "$49.99" give a basket
							// price of 49.99 and a price of 0.
							decimal.TryParse(Regex.Match(mpEntry, "\"mpPrice\":\\s*(\")?(\\$)?(?<result>[\\d,.]+)(\")?", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out mpBasketPrice);
						}
						else
						{
							// Example: isMpBasketPrice false and mpPrice 49.99 give a price of
							// 49.99, while the basket price stays -1.
							decimal.TryParse(Regex.Match(mpEntry, "\"mpPrice\":\\s*(\")?(\\$)?(?<result>[\\d,.]+)(\")?", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out mpPrice);
						}
						string mpStock = Regex.Match(mpEntry, "\"mpStock\":\\s*(\")?(\\$)?(?<result>[^\"]+)(\")?", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;
						// Shipping is always -1 and condition is always "New" for this store.
						HandleAddMarketplaceParsedContent(ref _parsedContent, mpPrice, mpBasketPrice, mpStock, decimal.MinusOne, "New", string.Empty, decimal.MinusOne, decimal.MinusOne, decimal.MinusOne, parsedMarketPlaceSellerId, parsedMarketPlaceSellerName, retailerSellerId, string.Empty, string.Empty);
					}
					catch (Exception e)
					{
						LogController.LogFileLog(string.Format("Error while parsing data for plpID:{0} Overstock MP:{1}", plpID, parsedMarketPlaceSellerName), e.ToString(), MessageType.Error);
					}

				}
			}
			catch (Exception e)
			{
				errorDescription = string.Format("{0} {1}", e.Message, e.StackTrace);
			}
		}

		/// <summary>
		/// Reads Mercado Livre pages, which have no "ps-mp" blocks. It matches from each seller
		/// header title to the first offer price and availability that follow it. There is no try
		/// block here, so any exception reaches the caller and errorDescription stays empty.
		/// </summary>
		public void ParseMercadoLivreBrMarketplaceRetailers(string webData, out string errorDescription, ConcurrentDictionary<string, MarketPlaceSeller> mercadoLivreBrCache, int plpID, int sellerId)
		{
			errorDescription = string.Empty;
			// The two patterns are passed to AttemptRegexes, and each one captures the literal
			// "InStock" or "OutOfStock" from a schema.org availability URL.
			List<string> mercadoLivreBrStockRegexes = new List<string>
			{
				"availability\":\"http://schema\\.org/(?<result>InStock)",
				"availability\":\"http://schema\\.org/(?<result>OutOfStock)"
			};

			// The lazy ".+?" stops at the first offers price after each header, so each match
			// covers exactly one seller section.
			foreach (Match mp in Regex.Matches(webData, "ui-pdp-seller__header__title\">.+?offers\":\\s*{\"price\":[^,]+,\"availability\":\"[^\"]+", RegexOptions.IgnoreCase | RegexOptions.Singleline))
			{
				string parsedMarketPlaceSellerId = string.Empty;
				string parsedMarketPlaceSellerName, mpConditionString, mpStock;
				decimal mpPrice;

				// Regex.Unescape turns escaped sequences such as \" back into plain characters
				// before the field patterns run. It throws on an escape it does not recognise.
				string mpEntry = Regex.Unescape(mp.Value);
				// The sellerId is unquoted here, so the capture runs up to the next comma and
				// includes the closing quote or brace if there is one.
				string mpSellerId = Regex.Match(mpEntry, "sellerId\":(?<result>[^,]+)").Groups["result"].Value;
				// Takes the visible header text up to the next tag, with spaces trimmed. If it is
				// empty, the raw sellerId is used as the name instead.
				parsedMarketPlaceSellerName = Regex.Match(mpEntry, "ui-pdp-seller__header__title\">(?<result>[^<]+)").Groups["result"].Value.Trim();
				parsedMarketPlaceSellerName = string.IsNullOrEmpty(parsedMarketPlaceSellerName)
					? mpSellerId
					: parsedMarketPlaceSellerName;
				if (string.IsNullOrWhiteSpace(parsedMarketPlaceSellerName))
				{
					parsedMarketPlaceSellerName = mpSellerId;
				}
				// The comparison is exact and case-sensitive, and only this seller name receives a
				// fixed retailer id.
				if (parsedMarketPlaceSellerName.Equals("APC"))
				{
					parsedMarketPlaceSellerId = "4833752";
				}
				// Changes a decimal comma to a dot before parsing, so "1299,90" becomes "1299.90".
				// The result then depends on the current culture's number format.
				decimal.TryParse(Regex.Match(mpEntry, "offers\":\\s*{\"price\":(?<result>[^,]+)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Replace(",", "."), out mpPrice);
				mpConditionString = Regex.Match(mpEntry, "item_condition\":\"(?<result>[^\"]+)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim();

				decimal mpShippingCost;
				// Reads the first text value after shipping_summary and changes commas to dots, in
				// the same way as the price.
				string mpShippingSummary = Regex.Match(mpEntry, "shipping_summary\".+?\"text\":\\s*\"(?<result>[^\"]+)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Replace(",", ".");
				// Any summary containing "Frete", ignoring case, is recorded as zero shipping. Any
				// other text must be a bare number, otherwise TryParse leaves 0.
				if (Regex.IsMatch(mpShippingSummary, "Frete", RegexOptions.IgnoreCase | RegexOptions.Singleline))
				{
					mpShippingCost = decimal.Zero;
				}
				else
				{
					decimal.TryParse(mpShippingSummary, out mpShippingCost);
				}

				mpStock = AttemptRegexes(mpEntry, mercadoLivreBrStockRegexes.ToArray());
				string mpConditionId = string.Empty;

				// Unlike the other parsers, the duplicate check runs after all fields are read and
				// looks for the key written below. Example: id 123 named Shop is skipped when any
				// Misc string contains ":123|Shop^", and APC when one contains ":4833752^".
				if (!_parsedContent.Misc.Any(x => x.Contains(string.Format(":{0}^", string.IsNullOrEmpty(parsedMarketPlaceSellerId) ? mpSellerId + "|" + parsedMarketPlaceSellerName : parsedMarketPlaceSellerId))))
				{
					// Passes the empty mpConditionId as the sixth argument, -1 for basket price,
					// and the raw sellerId as the seller id.
					HandleAddMarketplaceParsedContent(ref _parsedContent,
						mpPrice,
						decimal.MinusOne, mpStock, mpShippingCost, mpConditionString, mpConditionId, decimal.MinusOne, decimal.MinusOne, decimal.MinusOne,
						mpSellerId.ToString(), parsedMarketPlaceSellerName, parsedMarketPlaceSellerId, string.Empty, string.Empty);
				}
			}
		}
		#endregion
#pragma warning restore 612, 618
	}
}
