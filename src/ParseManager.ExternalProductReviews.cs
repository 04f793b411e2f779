/*
 * Picks a review parser from the seller's RetailerID and stores the reviews it finds in
 * reviewParsedData.ProductReviews, then returns that same object. Most ids build a crawler from
 * the AbstractReviewCrawler family with the page text, seller, url and product id, and take the
 * list that its Parse call returns. About two dozen ids are parsed inline instead. A collection
 * regex cuts webData into one block per review, field regexes pull rating, title, reviewer,
 * location, date, text and helpful counts from each block, and a linear scan merges blocks that
 * share a UniqueReviewId. The working variables declared at the top are shared by every inline
 * case, and only one case runs per call.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using WeldeMex.PSCommonLib.Types;
using WeldeMex.WelleRix.ReviewCrawlers;
using WeldeMex.WelleRix.ReviewCrawlers.BE;
using WeldeMex.WelleRix.ReviewCrawlers.CA;
using WeldeMex.WelleRix.ReviewCrawlers.DE;
using WeldeMex.WelleRix.ReviewCrawlers.FR;
using WeldeMex.WelleRix.ReviewCrawlers.NL;
using WeldeMex.WelleRix.ReviewCrawlers.PL;
using WeldeMex.WelleRix.ReviewCrawlers.US;
using WeldeMex.WelleRix.Types;
using WeldeMex.PriteRel.Lib;
using WeldeMex.PriteRel.Types;

namespace WeldeMex.WelleRix
{
    public partial class ParseManager
    {
        /// <summary>
        /// Returns the same reviewParsedData instance it receives, with ProductReviews replaced by
        /// the result of the chosen case. An id that matches no case leaves ProductReviews exactly
        /// as the caller passed it. errorDescription is set to the empty string on entry and no
        /// path changes it afterwards, so callers cannot use it to detect a failed parse.
        /// SyndicatedSearchText defaults to null and reaches only the crawler built for the second
        /// group of ids. Nothing in this method catches around the switch, so an exception from a
        /// crawler, or from an unguarded decimal.Parse or int.Parse in an inline case, propagates
        /// to the caller.
        /// </summary>
        public ProductReviewParsedData ParseExternalProductReviews(string webData, Retailer seller, ProductReviewParsedData reviewParsedData, string url, out string errorDescription, string SyndicatedSearchText = null)
        {
            // The out parameter has to be assigned before the method returns, and this is its only
            // assignment, so it always comes back empty.
            errorDescription = string.Empty;
            // Declared without a value because each delegating case assigns it just before calling
            // Parse. Inline cases never touch it.
            AbstractReviewCrawler reviewCrawler;
            // Holds the markup, or the JSON in one case, of the single review being parsed. Every
            // field regex in an inline case runs against this block rather than the whole page, so
            // a pattern that also occurs in another review cannot pick up that review's value. It
            // is overwritten at the top of each loop pass.
            string reviewTextContainer = string.Empty;
            // Set to false before each block's duplicate check. It decides whether the block's
            // fields overwrite an existing entry or go into a new ProductReview.
            bool isAlreadyExist = false;
            // The key used to merge blocks. Two blocks with the same id end up as one entry, and
            // the later block's values win. Blocks whose id regex finds nothing all share the
            // empty id, so they collapse into a single entry.
            string uniqueId = string.Empty;
            // Starts at 0. Inline cases that never assign a rating (such as 1983583 and 3895946)
            // store 0 out of 0. The guarded parses use -1 to mark a rating that was present in the
            // layout but could not be parsed.
            decimal rating = 0;
            // The scale the rating is measured against. Most inline cases set 5, case 34871 sets
            // 10, and case 2080245 reads it from the page.
            decimal ratingPossible = 0;
            string reviewTitle = string.Empty;
            string reviewDate = string.Empty;
            string reviewText = string.Empty;
            string reviewerLocation = string.Empty;
            string reviewerName = string.Empty;
            // -1 means no helpful-vote data. Inline cases that never look for votes keep -1 for
            // every review. Cases that do look for votes reset the value to -1 whenever their
            // parse fails.
            int userCount1 = -1;
            // Stored as UsersFoundReviewHelpfulSampleCount, next to userCount1 stored as
            // UsersFoundReviewHelpfulCount. With -1 as the default, a reader can tell missing data
            // from a real count of zero.
            int userCount2 = -1;
            // Starts empty and is filled only by the inline cases, or handed to the one crawler
            // whose constructor accepts a list (id 4918990). Inline cases assign it to
            // ProductReviews even when nothing matched, so a page with no reviews yields an empty
            // list rather than leaving the caller's previous list in place.
            List<ProductReview> productReview = new List<ProductReview>();
            // Each retailer id may appear under only one case label, because the compiler rejects
            // duplicate constant labels. Moving an id to another parser therefore means removing
            // it from its current group first. The order of the cases does not affect which one is
            // chosen.
            switch (seller.RetailerID)
            {
                case 5:
                case 11:
                case 177:
                case 191:
                case 310:
                case 668:
                case 3176:
                case 7058:
                case 7059:
                case 30627:
                case 35268:
                case 36760:
                case 140615:
                case 209030:
                case 245113:
                case 249918:
                case 305834:
                case 355190:
                case 487385:
                case 518379:
                case 542043:
                case 626725:
                case 711399:
                case 721731:
                case 800518:
                case 844788:
                case 888191:
                case 988479:
                case 988877:
                case 989036:
                case 989072:
                case 1002188:
                case 1002227:
                case 1224249:
                case 1232056:
                case 1232541:
                case 1307143:
                case 1432051:
                case 1432164:
                case 1433434:
                case 1652120:
                case 1943287:
                case 1957000:
                case 1988836:
                case 2042023:
                case 2119324:
                case 2119361:
                case 2909203:
                case 2923805:
                case 3019418:
                case 3019747:
                case 3099024:
                case 3724093:
                case 3806599:
                case 3825094:
                case 3825108:
                case 3835832:
                case 3843472:
                case 3864201:
                case 3868458:
                case 3868489:
                case 3872248:
                case 3874101:
                case 3874134:
                case 3889328:
                case 3960283:
                case 3963199:
                case 3984812:
                case 4002481:
                case 4078459:
                case 4100306:
                case 4100443:
                case 4120049:
                case 4121718:
                case 4185411:
                case 4244921:
                case 4299921:
                case 4299937:
                case 4300027:
                case 4300983:
                case 4312627:
                case 4342964:
                case 4380780:
                case 4385508:
                case 4385529:
                case 4481602:
                case 4487715:
                case 4491054:
                case 4598561:
                case 4964720:
                case 4966470:
                case 4981708:
                case 4981884:
                case 4983432:
                case 5068669:
                case 5094891:
                case 5094892:
                case 5094893:
                case 5094894:
                case 5200447:
                case 5214825:
                case 5744970:
                case 5857428:
                case 6015419:
                case 6310623:
                case 6409137:
                case 6417620:
                case 6418994:
                case 6668721:
                case 6792472:
                case 6999534:
                case 7048961:
                case 8247492:
                case 8549731:
                case 8726439:
                case 9031800:
                case 9266159:
                case 9279317:
                case 9338105:
                case 9625560:
                case 10333122:
                case 10467487:
                case 12402177:
                case 13107128:
                case 15685766:
                case 17100669:
                case 17649507:
                case 18933529:
                case 20217462:
                case 20716129:
                case 20801644:
                case 21737853:
                case 22145585:
                case 22820435:
                case 22842110:
                case 23224935:
                case 23614171:
                    // The product id comes from reviewParsedData, so the caller must set ProductId
                    // before calling this method. Otherwise the crawler, and every review it tags,
                    // receives whatever default ProductId holds.
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.CommonReviewProviders.BazaarVoiceJson(webData, seller, url, reviewParsedData.ProductId);
                    // Parse's return value replaces ProductReviews outright. Nothing from an
                    // earlier call on the same reviewParsedData is merged in here.
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                // Second shared group: these ids use the HTML variant of the provider crawler
                // instead of the JSON one above.
                case 203:
                case 204:
                case 299:
                case 805:
                case 2146:
                case 141843:
                case 487393:
                case 809307:
                case 988533:
                case 1289486:
                case 1785403:
                case 2084436:
                case 2265989:
                case 4003395:
                case 4283612:
                case 5052776:
                    // The only constructor in this switch that receives SyndicatedSearchText. When
                    // the caller omits the argument, the crawler gets null.
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.CommonReviewProviders.BazaarVoiceHtml(webData, seller, url, reviewParsedData.ProductId, SyndicatedSearchText);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                // These ids share the JSON crawler of a second review provider. Id 1002248 further
                // down reuses the same crawler behind a not-found page check.
                case 161551:
                case 375743:
                case 484121:
                case 576126:
                case 680416:
                case 1001941:
                case 1187491:
                case 2053247:
                case 3020363:
                case 3020668:
                case 3020848:
                case 3834766:
                case 3835794:
                case 3957519:
                case 4002610:
                case 5068634:
                    // Constructed with the same four arguments as every other delegating case.
                    // Only the crawler type differs between groups.
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.CommonReviewProviders.PowerReviewsJson(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                // A small group whose pages carry the HTML form of the same provider that the
                // previous group reads as JSON.
                case 2308068:
                case 2986101:
                case 4003471:
                case 4919028:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.CommonReviewProviders.PowerReviewsHtml(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                // Ids whose reviews come from a third provider's HTML markup.
                case 298:
                case 436671:
                case 3020758:
                case 3776368:
                case 4074446:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.CommonReviewProviders.TurnToHtml(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                // All of these ids map to one crawler from the US namespace, even though they are
                // separate retailer ids.
                case 2:
                case 135788:
                case 141172:
                case 415978:
                case 431108:
                case 1174536:
                case 1396508:
                case 1809570:
                case 3811531:
                case 3843881:
                case 4262341:
                case 4526656:
                case 4529886:
                case 4839789:
                case 8932943:
                case 11971347:
                case 12957705:
                case 23805492:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.Amazon(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                // Two ids sharing one US crawler.
                case 185:
                case 198:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.SearsKmart(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                // Ids sharing the HTML crawler of a fourth review provider.
                case 366:
                case 518:
                case 155113:
                case 1433382:
                case 4885798:
                case 5127611:
                case 5280144:
                case 6827560:
                case 7693048:
                case 7805170:
                case 9699196:
                case 10684334:
                case 11605361:
                case 15142265:
                case 15159941:
                case 15529886:
                case 22324405:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.CommonReviewProviders.YotpoHtml(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                // Three ids share this crawler from the common-provider namespace.
                case 6256661:
                case 13014892:
                case 17812424:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.CommonReviewProviders.Noon(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                // Inline parser for id 1. Each review is an li element whose id attribute ends in
                // a number. The block runs from that li to the first following div-close and
                // li-close pair.
                case 1:
                    // Singleline lets '.' cross line breaks, so one review's block can span many
                    // lines. The lazy '.+?' stops at the first "</div>" followed by optional
                    // whitespace and "</li>", so each match is one review and matches never
                    // overlap.
                    Regex reviewCollectionRegex = new Regex("(?<result><li id=\"ctlCustomerReviews_customerReviews_liReview_\\d+\".+?</div>\\s*</li>)", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                    MatchCollection foundReviews = reviewCollectionRegex.Matches(webData);

                    foreach (Match review in foundReviews)
                    {
                        // From here on, every field regex searches only this block.
                        reviewTextContainer = review.Groups["result"].Value;
                        // The id is the \w+ run between "&rID=" and the next '&' in a link inside
                        // the block. With no such link the group value is empty, and the block
                        // merges with any other id-less block.
                        uniqueId = Regex.Match(reviewTextContainer, "&rID=(?<result>\\w+)&", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value.Trim();
                        // The rating is the number in the class "sN" on the star span inside the
                        // list item marked active. For example class="s4" gives 4.
                        Match didMatch = Regex.Match(reviewTextContainer, "<li class=\"active\"><span id=\"ctlCustomerReviews_customerReviews_reviewerRating_\\d+\" class=\"s(?<result>\\d+)\"></span></li>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                        // Regex.Match returns a Match object even when nothing matches, so this
                        // branch runs for every block. A failed match has an empty group,
                        // decimal.Parse then throws, and the catch stores -1.
                        if (didMatch != null)
                        {
                            //rating
                            try
                            {
                                // Parsing with decimal keeps the type of ReviewRatingPoints. The
                                // captured text is digits only, so it parses unless it is empty.
                                rating = decimal.Parse(didMatch.Groups["result"].ToString());
                            }
                            catch
                            {
                                // -1 marks a rating that could not be read for this block, as
                                // opposed to the 0 that cases without any rating store.
                                rating = -1;
                            }
                            // The scale is fixed at 5 for this layout, and it is set even when the
                            // rating itself is -1.
                            ratingPossible = 5;
                        }

                        // The title is the bold text inside the h3 of the ratingInfo span. Lazy
                        // matching stops at the first "</b>", so a title that contains bold markup
                        // would be cut there.
                        didMatch = Regex.Match(reviewTextContainer, "<p><span id=\"ctlCustomerReviews_customerReviews_ratingInfo_\\d+\"><h3><b>(?<reviewtitle>.+?)</b></h3>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                        if (didMatch != null)
                        {
                            //reviewtitle
                            reviewTitle = didMatch.Groups["reviewtitle"].ToString().Trim();
                        }

                        // The reviewer is the first bold text in the reviewerInfo span. Singleline
                        // is set, but '.+?' still stops at the first "</b>".
                        didMatch = Regex.Match(reviewTextContainer, "<span id=\"ctlCustomerReviews_customerReviews_reviewerInfo_\\d+\"><b>(?<reviewer>.+?)</b>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                        if (didMatch != null)
                        {
                            //reviewer
                            reviewerName = didMatch.Groups["reviewer"].ToString().Trim();
                        }
                        // The location follows "</b> from " and ends at two &nbsp; entities and a
                        // <br>. If the reviewer gave no location, the literal " from " is absent,
                        // the match fails and the location is empty.
                        didMatch = Regex.Match(reviewTextContainer, "<span id=\"ctlCustomerReviews_customerReviews_reviewerInfo_\\d+\"><b>[^<]+</b> from (?<reviewerLocation>.+?)&nbsp;&nbsp;<br></span>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                        if (didMatch != null)
                        {
                            //location
                            reviewerLocation = didMatch.Groups["reviewerLocation"].ToString().Trim();
                        }

                        // The date is whatever text sits between the title's closing h3 and the
                        // "<br />" that ends the same ratingInfo span. ConvertTextToDate turns
                        // this raw text into ReviewDate later.
                        didMatch = Regex.Match(reviewTextContainer, "<p><span id=\"ctlCustomerReviews_customerReviews_ratingInfo_\\d+\"><h3><b>[^<]+</b></h3>(?<reviewDate>.+?)<br /></span></p>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                        if (didMatch != null)
                        {
                            //date
                            reviewDate = didMatch.Groups["reviewDate"].ToString().Trim();
                        }
                        // The body is the content of the reviewContent span.
                        didMatch = Regex.Match(reviewTextContainer, "<p><span id=\"ctlCustomerReviews_customerReviews_reviewContent_\\d+\">(?<reviewtext>.+?)</span></p>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                        if (didMatch != null)
                        {
                            // Trimmed before the HTML clean-up so leading and trailing whitespace
                            // around the markup does not survive into ReviewBodyHtml.
                            reviewText = didMatch.Groups["reviewtext"].ToString().Trim();
                            // Tags are removed before entities are decoded. Text the reviewer
                            // typed as "&lt;b&gt;" therefore survives as literal "<b>" instead of
                            // being stripped as markup.
                            reviewText = RemoveNonNeededHtml(reviewText);
                            // HtmlDecode turns entities such as &amp; and &#39; into their
                            // characters.
                            reviewText = HttpUtility.HtmlDecode(reviewText);
                        }

                        //unique ID
                        isAlreadyExist = false;
                        // The list is never null here because it is created at the top. The Count
                        // check only skips the scan for the first block.
                        if (productReview != null && productReview.Count >= 1)
                        {
                            // The loop does not break on a hit, so every stored entry with this id
                            // is overwritten. Entries are only ever added when no hit exists, so
                            // in practice there is at most one.
                            foreach (ProductReview review1 in productReview)
                            {
                                // Ordinal string equality, so ids that differ only in case stay
                                // separate entries.
                                if (review1.UniqueReviewId == uniqueId)
                                {
                                    // Overwriting instead of adding keeps one entry per id. The
                                    // later block's fields replace the earlier ones, and SellerId,
                                    // ProductReviewType and ReviewDetailLink stay as they were
                                    // first set.
                                    isAlreadyExist = true;
                                    review1.ReviewRatingPoints = rating;
                                    review1.ReviewRatingPointsPossible = ratingPossible;
                                    review1.ReviewTitle = reviewTitle;
                                    review1.ReviewBodyHtml = reviewText;
                                    review1.ReviewerLocation = reviewerLocation;
                                    review1.ReviewerName = reviewerName;
                                    // Converted again from the raw text of the current block. The
                                    // date is stored as text until this point, so every write path
                                    // converts it.
                                    review1.ReviewDate = ConvertTextToDate(reviewDate);
                                    review1.UsersFoundReviewHelpfulCount = userCount1;
                                    review1.UsersFoundReviewHelpfulSampleCount = userCount2;
                                    review1.ProductId = reviewParsedData.ProductId;
                                }
                            }
                        }
                        // Reached only when no stored entry had this id.
                        if (!isAlreadyExist)
                        {
                            // New entries also carry SellerId, the External review type and a
                            // detail link, which the update path above leaves untouched.
                            ProductReview productReview1
                                = new ProductReview()
                                {
                                    UniqueReviewId = uniqueId,
                                    ReviewRatingPoints = rating,
                                    ReviewRatingPointsPossible = ratingPossible,
                                    ReviewTitle = reviewTitle,
                                    ReviewBodyHtml = reviewText,
                                    ReviewerLocation = reviewerLocation,
                                    ReviewerName = reviewerName,
                                    ReviewDate = ConvertTextToDate(reviewDate),
                                    UsersFoundReviewHelpfulCount = userCount1,
                                    UsersFoundReviewHelpfulSampleCount = userCount2,
                                    SellerId = seller.RetailerID,
                                    ProductReviewType = ProductReviewTypes.External,
                                    ProductId = reviewParsedData.ProductId,
                                    ReviewDetailLink = string.Format(url + "#reviewsArea")
                                };
                            // Appended in page order, so the list keeps the order in which the
                            // reviews appear in webData.
                            productReview.Add(productReview1);
                        }
                    }
                    // Assigned even when the loop found nothing, which replaces any previous
                    // ProductReviews with an empty list.
                    reviewParsedData.ProductReviews = productReview;
                    break;
                // From here most cases map one id to one dedicated crawler with the same
                // constructor arguments. Their behaviour lives entirely in that crawler's Parse.
                case 189:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.Target(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 121:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.Overstock(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 167:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.WalmartJSON(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 187:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.BestBuy(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 228:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.BandHPhoto(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 235:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.AbtElectronics(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                // Two ids share this crawler.
                case 248:
                case 245991:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.NewEgg(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 272:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.MicroCenter(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 300:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.Tigerdirect(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 373:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.Adorama(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;

                case 398:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.ElectronicExpress(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 525:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.SamysCamera(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 583:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.SonyStore(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                // Inline parser for id 804. Each review is a table row with an id, closed by a
                // fixed run of nested table and row closing tags.
                case 804:
                    // The long closing sequence anchors the end of one review. Because '.+?' is
                    // lazy, it stops at the first place where the whole run of closes appears.
                    reviewCollectionRegex = new Regex("(?<result><tr valign=\"top\" id=.+?</tr>\\s*</table>\\s*</td>\\s*</tr>\\s*</table>\\s*</td>\\s*</tr>)", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                    // The collection variables declared in case 1 are reused here. C# scopes them
                    // to the whole switch block, and only one case runs per call.
                    foundReviews = reviewCollectionRegex.Matches(webData);

                    foreach (Match review in foundReviews)
                    {
                        // Unlike case 1, the block itself is trimmed, which does not change what
                        // the field regexes can match.
                        reviewTextContainer = review.Groups["result"].Value.Trim();
                        // The id is the \w+ value of the row's id attribute, and only when the
                        // attribute is immediately followed by the onMouseOver handler. A row laid
                        // out differently gives an empty id.
                        uniqueId = Regex.Match(reviewTextContainer, "tr valign=\"top\" id=\"(?<result>\\w+)\" onMouseOver=\"show", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value;
                        // The rating is the digit run in the star image's file name, after
                        // "img_stars_" and before ".png". For example "img_stars_4.png" gives 4.
                        Match didMatch = Regex.Match(reviewTextContainer, "source\\.ncix\\.com/bnr/ncix_stars/img_stars/img_stars_(?<result>\\d+)\\.png", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                        if (didMatch != null)
                        {
                            //rating
                            try
                            {
                                // An empty capture when no star image exists makes decimal.Parse
                                // throw, and the catch records -1.
                                rating = decimal.Parse((didMatch.Groups["result"].Value));
                            }
                            catch
                            {
                                rating = -1;
                            }
                            // Fixed scale of 5 for this layout.
                            ratingPossible = 5;
                        }

                        // Reviewer and date come from one match. Both must sit in the same cell
                        // followed by the literal " Experience: " line, otherwise both are empty.
                        didMatch = Regex.Match(reviewTextContainer, "<td width=\"\\d+%\"><strong>(?<reviewer>[^<]+)</strong><br />(?<reviewdate>[^<]+)<br /> Experience: [^<]+<br /></td>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                        if (didMatch != null)
                        {
                            //reviewer and reviewdate
                            reviewerName = didMatch.Groups["reviewer"].Value.Trim();
                            // Kept as raw text. ConvertTextToDate interprets it when the entry is
                            // written.
                            reviewDate = didMatch.Groups["reviewdate"].Value.Trim();
                        }
                        // The body is the text of the span with id "Summary" under the "Summary"
                        // header. [^<]+ means a summary containing any tag does not match, and the
                        // body comes out empty.
                        didMatch = Regex.Match(reviewTextContainer, "<span class=\"review_headers2\">Summary</span><br />\\s*<span class=\"normal_text2\" id=\"Summary\">(?<reviewtext>[^<]+)</span>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                        if (didMatch != null)
                        {
                            // Passed through the same strip-then-decode sequence as in case 1, so
                            // entities are turned into characters only after tag removal.
                            reviewText = didMatch.Groups["reviewtext"].ToString().Trim();
                            reviewText = RemoveNonNeededHtml(reviewText);
                            reviewText = HttpUtility.HtmlDecode(reviewText);
                        }

                        // The count is the number in parentheses after the thumbs-up image, with
                        // an optional leading plus sign. For example "(+12)" captures 12 and "(3)"
                        // captures 3.
                        didMatch = Regex.Match(reviewTextContainer, "name=\"like_thumbs\" border=\"0\" id=\"like_thumbs\" /></a>\\s*\\((\\+)?(?<usercount1>\\d+)\\)\\s*</div>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                        if (didMatch != null)
                        {
                            //helpfull/notHelpful count
                            try
                            {
                                // With no vote widget the group is empty, int.Parse throws, and
                                // the count falls back to -1.
                                userCount1 = int.Parse(didMatch.Groups["usercount1"].Value.Trim());
                            }
                            catch
                            {
                                userCount1 = -1;
                            }
                            try
                            {
                                // Both counts read the same group. A page showing "(+12)"
                                // therefore stores 12 as the helpful count and 12 as the sample
                                // count.
                                userCount2 = int.Parse(didMatch.Groups["usercount1"].Value.Trim());
                            }
                            catch
                            {
                                userCount2 = -1;
                            }
                        }

                        //unique ID
                        isAlreadyExist = false;
                        // Same duplicate scan as case 1. A matching id overwrites the earlier
                        // entry with this block's values.
                        if (productReview != null && productReview.Count >= 1)
                        {
                            foreach (ProductReview review1 in productReview)
                            {
                                if (review1.UniqueReviewId == uniqueId)
                                {
                                    isAlreadyExist = true;
                                    review1.ReviewRatingPoints = rating;
                                    review1.ReviewRatingPointsPossible = ratingPossible;
                                    // This case never assigns reviewTitle, so every entry stores
                                    // the empty string it was declared with.
                                    review1.ReviewTitle = reviewTitle;
                                    review1.ReviewBodyHtml = reviewText;
                                    // reviewerLocation is also never assigned in this case, so it
                                    // stays empty.
                                    review1.ReviewerLocation = reviewerLocation;
                                    review1.ReviewerName = reviewerName;
                                    review1.ReviewDate = ConvertTextToDate(reviewDate);
                                    review1.UsersFoundReviewHelpfulCount = userCount1;
                                    review1.UsersFoundReviewHelpfulSampleCount = userCount2;
                                    review1.ProductId = reviewParsedData.ProductId;
                                }
                            }
                        }
                        // New entry for a first-seen id.
                        if (!isAlreadyExist)
                        {
                            ProductReview productReview1
                                = new ProductReview()
                                {
                                    UniqueReviewId = uniqueId,
                                    ReviewRatingPoints = rating,
                                    ReviewRatingPointsPossible = ratingPossible,
                                    ReviewTitle = reviewTitle,
                                    ReviewBodyHtml = reviewText,
                                    ReviewerLocation = reviewerLocation,
                                    ReviewerName = reviewerName,
                                    ReviewDate = ConvertTextToDate(reviewDate),
                                    UsersFoundReviewHelpfulCount = userCount1,
                                    UsersFoundReviewHelpfulSampleCount = userCount2,
                                    SellerId = seller.RetailerID,
                                    ProductReviewType = ProductReviewTypes.External,
                                    ReviewDetailLink = string.Format(url),
                                    ProductId = reviewParsedData.ProductId
                                };
                            productReview.Add(productReview1);
                        }
                    }
                    // Replaces ProductReviews with this case's list, which is empty if no row
                    // matched.
                    reviewParsedData.ProductReviews = productReview;
                    break;
                // Id 836 uses a crawler from the common-provider namespace. Ids 11509805 and
                // 12763751 further down reuse the same type.
                case 836:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.CommonReviewProviders.ProductReviewsShopifyCDN(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 947:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.PartsExpress(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 7027:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.HomeDepot(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 5507:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.HuntsPhotoVideo(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 7057:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.AceHardware(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 15050:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.UK.CurrysUk(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                // Inline parser for id 34871. A review is a user-review div, ending at the first
                // "</div>", optional whitespace, "</div> </div>" with single spaces between the
                // closes.
                case 34871:
                    reviewCollectionRegex = new Regex("(?<result><div class=\"span-25 last clear user-review\".+?</div>\\s*</div> </div>)", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                    foundReviews = reviewCollectionRegex.Matches(webData);
                    foreach (Match review in foundReviews)
                    {
                        reviewTextContainer = review.Groups["result"].Value.Trim();
                        // The reviewer is the text after "By " in the userinfo div, up to the next
                        // <p>. The trimmed capture goes through SafeCast.GetValue with
                        // string.Empty as the second argument.
                        reviewerName = SafeCast.GetValue(Regex.Match(reviewTextContainer, "<div class=\"span-10 last clear review-userinfo\">\\s*By (?<result>[^<]+)<p>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value.Trim(), string.Empty);
                        // The date is the text after "Submitted: " inside its paragraph.
                        reviewDate = SafeCast.GetValue(Regex.Match(reviewTextContainer, "<p>Submitted: (?<result>[^<]+)</p>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value.Trim(), string.Empty);
                        // The id is the value of the "yes" button. The pattern needs a single
                        // space between the opening and closing button tags.
                        uniqueId = SafeCast.GetValue(Regex.Match(reviewTextContainer, "<button class=\"btn-yes\" value=\"(?<result>\\w+)\"> </button>", RegexOptions.IgnoreCase).Groups["result"].Value.Trim(), string.Empty);
                        // Not guarded by try, so a block without "N out of 10" right before the
                        // Features label makes decimal.Parse throw, and the exception leaves this
                        // method and discards the whole page. A block reading "7 out of 10" gives
                        // 7.
                        rating = decimal.Parse(Regex.Match(reviewTextContainer, "</span>(?<result>\\d+) out of 10</dd>\\s*<dt class=\"column span-3 last\">Features:</dt>", RegexOptions.IgnoreCase).Groups["result"].Value);
                        ratingPossible = 10;
                        reviewTitle = SafeCast.GetValue(Regex.Match(reviewTextContainer, "<p class=\"review-title\">(?<result>[^<]+)</p>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value.Trim(), string.Empty);
                        // The title is decoded first and then stripped of every double quote. A
                        // title captured as "&quot;Solid&quot;" is stored as Solid.
                        reviewTitle = HttpUtility.HtmlDecode(reviewTitle).Replace("\"", string.Empty);
                        // The body starts at the review-title div, so the captured block includes
                        // the title's markup as well as the text, and ends at the first
                        // "</div></div> </div>" run.
                        reviewText = SafeCast.GetValue(Regex.Match(reviewTextContainer, "(?<result><div class=\"span-14 last clear user-review-title\">.+?</div>\\s*</div> </div>)", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value.Trim(), string.Empty);
                        // RemoveAllHTML runs on the whole captured block. Any title text that
                        // remains after tag removal is part of the stored body.
                        reviewText = LocalStoreHelper.RemoveAllHTML(reviewText);

                        //uniqueID
                        isAlreadyExist = false;
                        // Same merge rule as the other inline cases. A repeated button value
                        // overwrites the earlier entry.
                        if (productReview != null && productReview.Count >= 1)
                        {
                            foreach (ProductReview review1 in productReview)
                            {
                                if (review1.UniqueReviewId == uniqueId)
                                {
                                    isAlreadyExist = true;
                                    review1.ReviewRatingPoints = rating;
                                    review1.ReviewRatingPointsPossible = ratingPossible;
                                    review1.ReviewTitle = reviewTitle;
                                    review1.ReviewBodyHtml = reviewText;
                                    // reviewerLocation is never assigned in this case, so it stays
                                    // empty.
                                    review1.ReviewerLocation = reviewerLocation;
                                    review1.ReviewerName = reviewerName;
                                    review1.ReviewDate = ConvertTextToDate(reviewDate);
                                    // Vote counts are not read here, so the -1 defaults are
                                    // stored.
                                    review1.UsersFoundReviewHelpfulCount = userCount1;
                                    review1.UsersFoundReviewHelpfulSampleCount = userCount2;
                                    review1.ProductId = reviewParsedData.ProductId;
                                }
                            }
                        }
                        if (!isAlreadyExist)
                        {
                            ProductReview productReview1
                                = new ProductReview()
                                {
                                    UniqueReviewId = uniqueId,
                                    ReviewRatingPoints = rating,
                                    ReviewRatingPointsPossible = ratingPossible,
                                    ReviewTitle = reviewTitle,
                                    ReviewBodyHtml = reviewText,
                                    ReviewerLocation = reviewerLocation,
                                    ReviewerName = reviewerName,
                                    ReviewDate = ConvertTextToDate(reviewDate),
                                    UsersFoundReviewHelpfulCount = userCount1,
                                    UsersFoundReviewHelpfulSampleCount = userCount2,
                                    SellerId = seller.RetailerID,
                                    ProductReviewType = ProductReviewTypes.External,
                                    ReviewDetailLink = string.Format(url),
                                    ProductId = reviewParsedData.ProductId
                                };
                            // Appended for a first-seen id.
                            productReview.Add(productReview1);
                        }
                    }
                    // The list, possibly empty, becomes ProductReviews.
                    reviewParsedData.ProductReviews = productReview;
                    break;
                case 36755:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.MikesCamera(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 104863:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.GlobalIndustrial(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 141840:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.BodybuildingDotCom(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 1081756:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.BedfordCameraAndVideo(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 166325:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.VideoandAudioCenter(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 208869:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.GNC(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 212663:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.Zappos(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 101097:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.Quill(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 248453:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.CA.CanadaComputersCa(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 249799:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.CA.BestBuyCA(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 304871:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.MicrosoftDotCom(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                // Inline parser for id 348912. Each block runs from a div whose class starts with
                // "row review" to the "report inappropriate content" span. Case 3846193 uses the
                // same block pattern with different field extraction.
                case 348912:
                    reviewCollectionRegex = new Regex("(?<result><div class=\"row review.+?<span>report inappropriate content</span>)", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                    foundReviews = reviewCollectionRegex.Matches(webData);
                    // The comment lines just below list the fields in the order they are
                    // extracted.
                    foreach (Match review in foundReviews)
                    {
                        //rating
                        //uniqueid
                        //reviewer

                        //reviewerLocation
                        reviewTextContainer = review.Groups["result"].ToString().Trim();
                        // The reviewer is the name div inside the profile div whose class is
                        // "profile g" followed by digits. The lazy '\d+?' still accepts any number
                        // of digits, because the quote after it must match.
                        reviewerName = SafeCast.GetValue(Regex.Match(reviewTextContainer, "<div class=\"profile g\\d+?\">\\s*<div class=\"name\">(?<result>.+?)</div>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].ToString().Trim(), string.Empty);
                        // The location is the first location div in the block.
                        reviewerLocation = SafeCast.GetValue(Regex.Match(reviewTextContainer, "<div class=\"location\">(?<result>.+?)</div>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value.Trim(), string.Empty);

                        // The page shows no usable date here, so the time of parsing is stored.
                        // Formatted with the invariant culture, it is month/day/four-digit-year
                        // followed by the time, a pattern ConvertTextToDate receives regardless of
                        // the server's culture.
                        reviewDate = DateTime.Now.ToString(CultureInfo.InvariantCulture);
                        // The id is the id attribute of the report link. The pattern has no
                        // Singleline option, which does not matter because the attribute sits on
                        // one line.
                        uniqueId = SafeCast.GetValue(Regex.Match(reviewTextContainer, "<span class=\"inappropriate-link hover\" id=\"(?<result>.+?)\">", RegexOptions.IgnoreCase).Groups["result"].Value.Trim(), string.Empty);
                        // The rating is whatever sits between "stars-orange-" and the next
                        // underscore in the star image path. "stars-orange-4_" gives 4. No try
                        // guards this parse, so a block without the image throws out of the
                        // method.
                        rating = decimal.Parse(Regex.Match(reviewTextContainer, "customerReviews/review/stars-orange-(?<result>.+?)_", RegexOptions.IgnoreCase).Groups["result"].Value);
                        // Fixed scale of 5.
                        ratingPossible = 5;

                        //reviewtitle
                        reviewTitle = SafeCast.GetValue(Regex.Match(reviewTextContainer, "<span class=\"review-title\">\\s*(?<result>.+?)\\s*</span>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value.Trim(), string.Empty);
                        // The title from the review-title span is entity-decoded. The body on the
                        // next line is taken from the review-text div and stored without any tag
                        // stripping or decoding.
                        reviewTitle = HttpUtility.HtmlDecode(reviewTitle);

                        //reviewText
                        reviewText = SafeCast.GetValue(Regex.Match(reviewTextContainer, "<div class=\"review-text\">\\s*?(?<result>.+?)\\s*?</div>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value.Trim(), string.Empty);

                        //uniqueID
                        isAlreadyExist = false;
                        // Same merge rule. Blocks whose report link has no id all share the empty
                        // id and merge.
                        if (productReview != null && productReview.Count >= 1)
                        {
                            foreach (ProductReview review1 in productReview)
                            {
                                if (review1.UniqueReviewId == uniqueId)
                                {
                                    isAlreadyExist = true;
                                    review1.ReviewRatingPoints = rating;
                                    review1.ReviewRatingPointsPossible = ratingPossible;
                                    review1.ReviewTitle = reviewTitle;
                                    review1.ReviewBodyHtml = reviewText;
                                    review1.ReviewerLocation = reviewerLocation;
                                    review1.ReviewerName = reviewerName;
                                    review1.ReviewDate = ConvertTextToDate(reviewDate);
                                    review1.UsersFoundReviewHelpfulCount = userCount1;
                                    review1.UsersFoundReviewHelpfulSampleCount = userCount2;
                                    review1.ProductId = reviewParsedData.ProductId;
                                }
                            }
                        }
                        // Appended for a first-seen id. ReviewDate is converted from the
                        // parse-time stamp, so every review from one call gets the same date.
                        if (!isAlreadyExist)
                        {
                            ProductReview productReview1
                                = new ProductReview()
                                {
                                    UniqueReviewId = uniqueId,
                                    ReviewRatingPoints = rating,
                                    ReviewRatingPointsPossible = ratingPossible,
                                    ReviewTitle = reviewTitle,
                                    ReviewBodyHtml = reviewText,
                                    ReviewerLocation = reviewerLocation,
                                    ReviewerName = reviewerName,
                                    ReviewDate = ConvertTextToDate(reviewDate),
                                    UsersFoundReviewHelpfulCount = userCount1,
                                    UsersFoundReviewHelpfulSampleCount = userCount2,
                                    SellerId = seller.RetailerID,
                                    ProductReviewType = ProductReviewTypes.External,
                                    ReviewDetailLink = string.Format(url),
                                    ProductId = reviewParsedData.ProductId
                                };
                            productReview.Add(productReview1);
                        }
                    }
                    // Case result assigned to ProductReviews.
                    reviewParsedData.ProductReviews = productReview;
                    break;
                case 426124:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.PetCareRx(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 487473:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.FR.DartyFr(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 487474:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.FR.FnacFr(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 483976:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.FR.CdiscountFr(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 487475:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.NL.MediaMarktNl(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 640983:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.DE.AlternateDe(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 686524:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.Huppins(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 862411:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.Lowes(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                // Inline parser for id 978057. Each review is a microdata review div, closed by
                // the first empty clear div that follows it.
                case 978057:
                    reviewCollectionRegex = new Regex("(?<result><div class=\"review\" itemprop=\"review\" itemscope itemtype=\"http://schema.org/Review\">.+?<div style=\"tc_clear\"></div>)", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                    foundReviews = reviewCollectionRegex.Matches(webData);
                    foreach (Match review in foundReviews)
                    {
                        reviewTextContainer = review.Groups["result"].Value.Trim();

                        // The rating is read with int.Parse and widened to decimal. The pattern
                        // expects spaces around '=' in the content attribute and a literal tab
                        // after the closing '>', so any other spacing gives an empty group. There
                        // is no try, so that exception leaves the method.
                        rating = int.Parse(Regex.Match(reviewTextContainer, "<meta itemprop=\"ratingValue\" content = \"(?<result>\\d+)\">\t", RegexOptions.IgnoreCase).Groups["result"].Value);
                        ratingPossible = 5;
                        // The title is the h3 text inside the reviewer_title div. [^<]+ rejects
                        // titles with inner markup, and those come out empty.
                        reviewTitle = Regex.Match(reviewTextContainer, "<div class=\"reviewer_title\" itemprop=\"description\"><h3>(?<result>[^<]+)</h3></div>", RegexOptions.IgnoreCase).Groups["result"].Value.Trim();
                        // Named groups reviewer, location, date and reviewText are read by name,
                        // so the group name in each pattern must match the name passed to Groups.
                        reviewerName = Regex.Match(reviewTextContainer, "<span itemprop=\"author\">(?<reviewer>[^<]+)</span>", RegexOptions.IgnoreCase).Groups["reviewer"].Value.Trim();
                        reviewerLocation = Regex.Match(reviewTextContainer, "<span class=\"reviewer_name_location\">(?<location>[^<]+)</span>", RegexOptions.IgnoreCase).Groups["location"].Value.Trim();
                        reviewDate = Regex.Match(reviewTextContainer, "<span class=\"reviewer_date_date\">(?<date>[^<]+)</span>", RegexOptions.IgnoreCase).Groups["date"].Value.Trim();
                        // The body is the plain text of the reviewer_review div. [^<]+ means a
                        // body that contains line-break tags does not match, and the body is
                        // empty.
                        reviewText = Regex.Match(reviewTextContainer, "<div class=\"reviewer_review\">(?<reviewText>[^<]+)</div>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["reviewText"].Value.Trim();
                        // The id is the part of the "yes" helpful button's id before "-1-" and a
                        // trailing word. The pattern ends in a literal space after "</span>", so
                        // the markup must have one there.
                        uniqueId = Regex.Match(reviewTextContainer, "<span class=\"r1_reviewHelpful r1_button\" id=\"(?<reviewID>.+?)-1-\\w+\">yes</span> ", RegexOptions.IgnoreCase).Groups["reviewID"].Value;
                        // Hyphens are removed from the id. A button id prefix "a1-b2-c3" becomes
                        // "a1b2c3", and that is the key used for merging and in the detail link.
                        uniqueId = uniqueId.Replace("-", string.Empty);
                        // Reads "X of Y people found the following review helpful:". For example
                        // "3 of 5 …" gives 3 and 5.
                        Match didMatch = Regex.Match(reviewTextContainer, "<div class=\"r1_helpful\">(?<userCount1>\\d+) of (?<userCount2>\\d+) people found the following review helpful:</div>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                        if (didMatch != null)
                        {
                            try
                            {
                                // A missing sentence leaves the group empty, int.Parse throws, and
                                // the catch stores -1.
                                userCount1 = int.Parse(didMatch.Groups["userCount1"].Value.Trim());
                            }
                            catch
                            {
                                userCount1 = -1;
                            }
                            try
                            {
                                userCount2 = int.Parse(didMatch.Groups["userCount2"].Value.Trim());
                            }
                            catch
                            {
                                userCount2 = -1;
                            }
                        }

                        // A sample of zero or less is treated as no vote data, so both counts
                        // become -1. "0 of 0 people…" is therefore stored as -1 and -1, the same
                        // as a review with no sentence at all.
                        if (userCount2 < 1)
                        {
                            userCount1 = -1;
                            userCount2 = -1;
                        }

                        // Same duplicate scan as the other inline cases.
                        isAlreadyExist = false;
                        if (productReview != null && productReview.Count >= 1)
                        {
                            foreach (ProductReview review1 in productReview)
                            {
                                if (review1.UniqueReviewId == uniqueId)
                                {
                                    isAlreadyExist = true;
                                    review1.ReviewRatingPoints = rating;
                                    review1.ReviewRatingPointsPossible = ratingPossible;
                                    review1.ReviewTitle = reviewTitle;
                                    review1.ReviewBodyHtml = reviewText;
                                    review1.ReviewerLocation = reviewerLocation;
                                    review1.ReviewerName = reviewerName;
                                    review1.ReviewDate = ConvertTextToDate(reviewDate);
                                    review1.UsersFoundReviewHelpfulCount = userCount1;
                                    review1.UsersFoundReviewHelpfulSampleCount = userCount2;
                                    review1.ProductId = reviewParsedData.ProductId;
                                }
                            }
                        }
                        // Appended for a first-seen id.
                        if (!isAlreadyExist)
                        {
                            ProductReview productReview1
                                = new ProductReview()
                                {
                                    UniqueReviewId = uniqueId,
                                    ReviewRatingPoints = rating,
                                    ReviewRatingPointsPossible = ratingPossible,
                                    ReviewTitle = reviewTitle,
                                    ReviewBodyHtml = reviewText,
                                    ReviewerLocation = reviewerLocation,
                                    ReviewerName = reviewerName,
                                    ReviewDate = ConvertTextToDate(reviewDate),
                                    UsersFoundReviewHelpfulCount = userCount1,
                                    UsersFoundReviewHelpfulSampleCount = userCount2,
                                    SellerId = seller.RetailerID,
                                    ProductReviewType = ProductReviewTypes.External,
                                    ReviewDetailLink = string.Format("{0}#{1}", url, uniqueId),
                                    ProductId = reviewParsedData.ProductId
                                };

                            // The detail link built here is the url, '#' and the hyphen-free id.
                            // With id "a1b2c3" it ends in "#a1b2c3", or in a bare '#' when no id
                            // was found.
                            productReview.Add(productReview1);
                        }
                    }
                    // Case result assigned to ProductReviews.
                    reviewParsedData.ProductReviews = productReview;
                    break;
                case 988631:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.AdvanceAutoParts(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 1002248:
                    if (Regex.IsMatch(webData, "<h2>404", RegexOptions.IgnoreCase))
                    {
                        // Assigning the empty list replaces whatever ProductReviews held, so the
                        // caller cannot tell a missing page from a page without reviews.
                        reviewParsedData.ProductReviews = productReview;
                    }
                    else
                    {
                        reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.CommonReviewProviders.PowerReviewsJson(webData, seller, url, reviewParsedData.ProductId);
                        reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    }

                    break;
                case 1082518:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.NationalCameraExchange(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 1173612:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.RiteAid(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 1394782:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.DoitBest(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 1432289:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.TylerTool(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                // Inline parser for id 1433194. Each review starts at a microdata review div and
                // ends at the "Report it" link.
                case 1433194:
                    // The pattern requires "itemprop=\"review\"" to be directly followed by
                    // "itemscope" with no space, so it only matches pages that print the
                    // attributes that way.
                    reviewCollectionRegex = new Regex("(?<result><div itemprop=\"review\"itemscope itemtype=\".+?Report it</a>)", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                    // The '@' on webData only allows a keyword as an identifier, so this is the
                    // same variable as elsewhere and has no effect on the string.
                    foundReviews = reviewCollectionRegex.Matches(@webData);
                    foreach (Match review in foundReviews)
                    {
                        //uniqueId
                        //rating
                        //reviewtitle
                        //reviewer
                        //reviewDate
                        //reviewText
                        //userCount1
                        //userCount2  
                        reviewTextContainer = review.Groups["result"].ToString().Trim().Replace("\\n", string.Empty).Replace("\\", string.Empty);
                        // The block above had every two-character "\n" sequence and then every
                        // backslash removed, so escaped quotes such as \" became plain quotes the
                        // patterns expect. The id is the path segment between "reviewId/" and the
                        // next '/'.
                        uniqueId = Regex.Match(reviewTextContainer, "reviewId/(?<result>.+?)/", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].ToString();
                        // The rating is the content value of the ratingValue meta tag, which must
                        // close with "\"/>" with no space.
                        Match didMatch = Regex.Match(reviewTextContainer, "<meta itemprop=\"ratingValue\" content=\"(?<result>\\d+?)\"/>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                        if (didMatch != null)
                        {
                            // An empty content value lands in the catch and stores -1, and the
                            // scale stays 5 either way.
                            try
                            {
                                //Ratings
                                rating = decimal.Parse((didMatch.Groups["result"].ToString()));
                            }
                            catch
                            {
                                rating = -1;
                            }
                            ratingPossible = 5;
                        }
                        // The lazy capture stops at "</strong>", so the span that opened inside it
                        // closes within the captured text. That closing tag goes through
                        // RemoveNonNeededHtml with the rest of the title.
                        didMatch = Regex.Match(reviewTextContainer, "<strong><span class=\"review-title\" itemprop=\"name\">(?<reviewTitle>.+?)</strong>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                        if (didMatch != null)
                        {
                            //reviewtitle
                            reviewTitle = didMatch.Groups["reviewTitle"].ToString().Trim();
                            // Cleaned and then decoded, in the same order as the bodies elsewhere
                            // in this method.
                            reviewTitle = RemoveNonNeededHtml(reviewTitle);
                            reviewTitle = HttpUtility.HtmlDecode(reviewTitle);
                        }
                        //reviewer
                        didMatch = Regex.Match(reviewTextContainer, "Review by\\s*<span itemprop=\"author\">\\s*(?<reviewer>.+?)\\s*</span>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                        if (didMatch != null)
                        {
                            reviewerName = didMatch.Groups["reviewer"].ToString().Trim();
                        }
                        //reviewDate
                        didMatch = Regex.Match(reviewTextContainer, "<time itemprop=\"datePublished\"datetime=\"(?<reviewDate>.+?)\">", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                        if (didMatch != null)
                        {
                            reviewDate = didMatch.Groups["reviewDate"].ToString().Trim();
                        }
                        //reviewText
                        didMatch = Regex.Match(reviewTextContainer, "<p itemprop=\"description\">(?<reviewText>.+?)</p>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                        if (didMatch != null)
                        {
                            reviewText = didMatch.Groups["reviewText"].ToString().Trim();
                            reviewText = RemoveNonNeededHtml(reviewText);
                            reviewText = HttpUtility.HtmlDecode(reviewText);
                        }
                        //userCount1, userCount2
                        didMatch = Regex.Match(reviewTextContainer, "<strong>(?<usercount1>\\d+?)</strong>\\s*of\\s*<strong>(?<usercount2>\\d+?)</strong> people found this review helpful", RegexOptions.IgnoreCase);
                        if (didMatch != null)
                        {
                            try
                            {
                                userCount1 = int.Parse((didMatch.Groups["usercount1"].ToString().Trim()));
                            }
                            catch
                            {
                                userCount1 = -1;
                            }
                            try
                            {
                                userCount2 = int.Parse((didMatch.Groups["usercount2"].ToString().Trim()));
                            }
                            catch
                            {
                                userCount2 = -1;
                            }
                        }
                        //To check for the UniqueId
                        isAlreadyExist = false;
                        // Same merge rule. Two blocks with one review id produce a single entry
                        // holding the later block's values.
                        if (productReview != null && productReview.Count >= 1)
                        {
                            foreach (ProductReview review1 in productReview)
                            {
                                if (review1.UniqueReviewId == uniqueId)
                                {
                                    isAlreadyExist = true;
                                    review1.ReviewRatingPoints = rating;
                                    review1.ReviewRatingPointsPossible = ratingPossible;
                                    review1.ReviewTitle = reviewTitle;
                                    review1.ReviewBodyHtml = reviewText;
                                    review1.ReviewerLocation = reviewerLocation;
                                    review1.ReviewerName = reviewerName;
                                    review1.ReviewDate = ConvertTextToDate(reviewDate);
                                    review1.UsersFoundReviewHelpfulCount = userCount1;
                                    review1.UsersFoundReviewHelpfulSampleCount = userCount2;
                                    review1.ProductId = reviewParsedData.ProductId;
                                }
                            }
                        }
                        if (!isAlreadyExist)
                        {
                            // Built with property assignments instead of an object initializer.
                            // The resulting entry has the same fields as in the other inline
                            // cases.
                            ProductReview productReview1 = new ProductReview();
                            productReview1.UniqueReviewId = uniqueId;
                            productReview1.ReviewRatingPoints = rating;
                            productReview1.ReviewRatingPointsPossible = ratingPossible;
                            productReview1.ReviewTitle = reviewTitle;
                            productReview1.ReviewBodyHtml = reviewText;
                            productReview1.ReviewerLocation = reviewerLocation;
                            productReview1.ReviewerName = reviewerName;
                            productReview1.ReviewDate = ConvertTextToDate(reviewDate);
                            productReview1.UsersFoundReviewHelpfulCount = userCount1;
                            productReview1.UsersFoundReviewHelpfulSampleCount = userCount2;
                            productReview1.SellerId = seller.RetailerID;
                            productReview1.ProductReviewType = ProductReviewTypes.External;
                            productReview1.ReviewDetailLink = string.Format(url);
                            productReview1.ProductId = reviewParsedData.ProductId;
                            // Appended for a first-seen id.
                            productReview.Add(productReview1);
                        }
                    }
                    // Case result assigned to ProductReviews.
                    reviewParsedData.ProductReviews = productReview;
                    break;

                // Inline parser for id 1513886. A review runs from the reviewer header cell to the
                // end of the helpful-vote form that follows it.
                case 1513886:
                    // A second local regex name is used here. It does the same job as
                    // reviewCollectionRegex in the other cases.
                    Regex _reviewRegex = new Regex("(?<result><th class=\"reviewer\".+?</form>)", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                    foundReviews = _reviewRegex.Matches(webData);
                    foreach (Match review in foundReviews)
                    {
                        // Unlike most inline cases, these fields are cleared at the start of each
                        // block. A block missing its title or date stores empty text rather than
                        // the previous review's value.
                        uniqueId = string.Empty;
                        // The rating starts at -1, so a block whose rating span cannot be parsed
                        // stays at -1.
                        rating = -1;
                        reviewTitle = string.Empty;
                        reviewerName = string.Empty;
                        reviewDate = string.Empty;

                        reviewTextContainer = review.Groups["result"].ToString().Trim();
                        // The id is the value of the hidden ReviewID input inside the block's
                        // form.
                        uniqueId = Regex.Match(reviewTextContainer, "<input type=\"hidden\" name=\"ReviewID\" value=\"(?<result>.+?)\" />", RegexOptions.IgnoreCase).Groups["result"].ToString();
                        // The rating is the text between "Rating: " and "/digit" in the print-only
                        // span, so "Rating: 4/5" gives 4. The lazy '.+?' would also take a value
                        // such as "4.5".
                        Match didMatch = Regex.Match(reviewTextContainer, "<span class=\"print\" style=\"display:\\s*none;\">Rating: (?<result>.+?)/\\d</span>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                        if (didMatch != null)
                        {
                            try
                            {
                                // decimal.Parse uses the current culture's number format, so the
                                // captured text is read with the server's separators.
                                rating = decimal.Parse(didMatch.Groups["result"].ToString());
                            }
                            catch
                            {
                                rating = (decimal)-1;
                            }
                            // The scale is fixed at 5, whatever single digit the page prints after
                            // the slash.
                            ratingPossible = 5;
                        }
                        // The date is the text inside em after "Reviewed on" in the postDate
                        // paragraph.
                        reviewDate = Regex.Match(reviewTextContainer, "<p class=\"postDate\">\\s*Reviewed on\\s*<em>(?<result>.+?)</em>\\s*</p>", RegexOptions.IgnoreCase).Groups["result"].ToString();
                        // The title pattern needs the exact attribute text, including the space
                        // before '=' in the style attribute.
                        reviewTitle = Regex.Match(reviewTextContainer, "<span class=\"title\" style =\"word-break:break-all\">(?<result>.+?)</span>", RegexOptions.IgnoreCase).Groups["result"].ToString();
                        reviewTitle = HttpUtility.HtmlDecode(reviewTitle);
                        // The reviewer is the first em item of the userProfile list.
                        reviewerName = Regex.Match(reviewTextContainer, "<ul class=\"userProfile\">\\s*<li><em>(?<result>.+?)</em></li>", RegexOptions.IgnoreCase).Groups["result"].ToString();

                        // Reviews with a pros section take everything from the "Pros:" paragraph
                        // to the next "</div>". That keeps pros, cons and any further paragraphs
                        // together as one text.
                        string reviewextContainer = Regex.Match(reviewTextContainer, "(?<result><p><em>Pros:</em>.+?)</div>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString();
                        // Reviews without the pros layout fall back to the details div, up to the
                        // helpful paragraph. That pattern needs a literal space after its opening
                        // tag.
                        if (string.IsNullOrEmpty(reviewextContainer))
                        {
                            reviewextContainer = Regex.Match(reviewTextContainer, "<div class=\"details\">(?<result>.+?)<p class=\"helpful\"> ", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].ToString();
                        }
                        // Line breaks and tabs are removed before tag stripping, so the stored
                        // text becomes one line.
                        reviewText = reviewextContainer.Replace("\r\n", string.Empty).Replace("\t", string.Empty);
                        // Tags are stripped with CommonFunctions.RemoveHTMLTags rather than the
                        // RemoveNonNeededHtml used by other cases.
                        reviewText = CommonFunctions.RemoveHTMLTags(reviewText);
                        reviewText = HttpUtility.HtmlDecode(reviewText);
                        // A space is inserted before "Cons:" so it does not run into the pros text
                        // once the tags are gone. Leftover "<e>", "<p>" and "</blockquote>"
                        // strings, which appear only after entity decoding, become spaces.
                        reviewText = reviewText.Replace("Cons:", " Cons:").Replace("<e>", " ").Replace("<p>", " ").Replace("</blockquote>", " ");
                        // Reads "X out of Y people found this review helpful." The escaped dot
                        // requires a literal period.
                        didMatch = Regex.Match(reviewTextContainer, "(?<userCount1>\\d+) out of (?<userCount2>\\d+) people found this review helpful\\.", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                        if (didMatch != null)
                        {
                            try
                            {
                                userCount1 = int.Parse(didMatch.Groups["userCount1"].ToString().Trim());
                            }
                            catch
                            {
                                userCount1 = -1;
                            }
                            try
                            {
                                userCount2 = int.Parse(didMatch.Groups["userCount2"].ToString().Trim());
                            }
                            catch
                            {
                                userCount2 = -1;
                            }
                        }

                        //To check for the UniqueId
                        isAlreadyExist = false;
                        // Same merge rule keyed on the hidden ReviewID value.
                        if (productReview != null && productReview.Count >= 1)
                        {
                            foreach (ProductReview review1 in productReview)
                            {
                                if (review1.UniqueReviewId == uniqueId)
                                {
                                    isAlreadyExist = true;

                                    review1.ReviewRatingPoints = rating;
                                    review1.ReviewRatingPointsPossible = ratingPossible;
                                    review1.ReviewTitle = reviewTitle;
                                    review1.ReviewBodyHtml = reviewText;
                                    // reviewerLocation is never assigned in this case, so it stays
                                    // empty.
                                    review1.ReviewerLocation = reviewerLocation;
                                    review1.ReviewerName = reviewerName;
                                    review1.ReviewDate = ConvertTextToDate(reviewDate);
                                    review1.UsersFoundReviewHelpfulCount = userCount1;
                                    review1.UsersFoundReviewHelpfulSampleCount = userCount2;
                                    review1.ProductId = reviewParsedData.ProductId;
                                }
                            }
                        }
                        if (!isAlreadyExist)
                        {
                            ProductReview productReview1 = new ProductReview();
                            productReview1.UniqueReviewId = uniqueId;
                            productReview1.ReviewRatingPoints = rating;
                            productReview1.ReviewRatingPointsPossible = ratingPossible;
                            productReview1.ReviewTitle = reviewTitle;
                            productReview1.ReviewBodyHtml = reviewText;
                            productReview1.ReviewerLocation = reviewerLocation;
                            productReview1.ReviewerName = reviewerName;
                            productReview1.ReviewDate = ConvertTextToDate(reviewDate);
                            productReview1.UsersFoundReviewHelpfulCount = userCount1;
                            productReview1.UsersFoundReviewHelpfulSampleCount = userCount2;
                            productReview1.SellerId = seller.RetailerID;
                            productReview1.ProductReviewType = ProductReviewTypes.External;
                            productReview1.ReviewDetailLink = string.Format("{0}", url);
                            productReview1.ProductId = reviewParsedData.ProductId;
                            // Appended for a first-seen id.
                            productReview.Add(productReview1);
                        }
                    }
                    // Case result assigned to ProductReviews.
                    reviewParsedData.ProductReviews = productReview;
                    break;
                case 1518564:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.NL.AlternateNL(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 1518567:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.BE.BolNl(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 1518900:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.ES.AlcampoEs(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 1578617:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.Wayfair(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 1634368:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.DE.MediaMarktDe(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                // Inline parser for id 1970909. Each review div is cut off at the start of its
                // "set helpful" div.
                case 1970909:
                    reviewCollectionRegex = new Regex("(?<result><div class=\"emreview2_details_allreviews_review clear.+?<div class=\"emreview2_details_allreviews_review_sethelpfull clear\">)", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                    foundReviews = reviewCollectionRegex.Matches(webData);
                    foreach (Match review in foundReviews)
                    {
                        // The same unescaping as case 1433194: "\n" pairs and backslashes are
                        // removed, so the attribute quotes in the patterns below match.
                        reviewTextContainer = review.Groups["result"].Value.Trim().Replace("\\n", string.Empty).Replace("\\", string.Empty);

                        // The id is the \w+ suffix of the review div's id after
                        // "emreview2_review".
                        uniqueId = Regex.Match(reviewTextContainer, "<div class=\"emreview2_details_allreviews_review clear\" id=\"emreview2_review(?<result>\\w+)\">", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value;

                        // The stars are drawn as a bar whose width percentage encodes the score.
                        // The pattern needs the exact style text, including the space before the
                        // closing quote.
                        Match didMatch = Regex.Match(reviewTextContainer, "<div class=\"emreview2_stars_box_percent\" style=\"width:(?<reviewRating>\\d+)%; \"></div>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                        if (didMatch != null)
                        {
                            //rating
                            try
                            {
                                // The width is converted to a five-point score by dividing by 20.
                                // A width of 80% gives 4 and 90% gives 4.5. A missing bar leaves
                                // the group empty and the catch stores -1.
                                rating = decimal.Parse(didMatch.Groups["reviewRating"].Value) / (decimal)20;
                            }
                            catch
                            {
                                rating = -1;
                            }
                            // The scale is 5 because 100% width divided by 20 is 5.
                            ratingPossible = 5;
                        }
                        // The title is the plain text of the title div. A title with inner markup
                        // does not match and comes out empty.
                        didMatch = Regex.Match(reviewTextContainer, "<div class=\"emreview2_details_allreviews_review_title\">(?<reviewTitle>[^<]+)</div>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                        if (didMatch != null)
                        {
                            //reviewtitle
                            reviewTitle = didMatch.Groups["reviewTitle"].Value.Trim();
                        }
                        // The reviewer is the text of the user link. The pattern requires the
                        // exact inline style before href.
                        didMatch = Regex.Match(reviewTextContainer, "<a class=\"emreview2_details_allreviews_review_user\" style=\"display:block; \" href=\"[^\"]+\">(?<reviewer>[^<]+)</a>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                        if (didMatch != null)
                        {
                            reviewerName = didMatch.Groups["reviewer"].Value.Trim();
                        }
                        // This layout has no location, so it is cleared explicitly for every
                        // block.
                        reviewerLocation = string.Empty;
                        // The date is the plain text of the insertdate div.
                        didMatch = Regex.Match(reviewTextContainer, "<div class=\"emreview2_details_allreviews_review_insertdate\">(?<reviewDate>[^<]+)</div>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                        if (didMatch != null)
                        {
                            reviewDate = didMatch.Groups["reviewDate"].Value.Trim();
                        }
                        // The body is the plain text of the inner text div. [^<]+ means a body
                        // containing a line-break tag does not match, and the body comes out
                        // empty.
                        didMatch = Regex.Match(reviewTextContainer, "<div class=\"emreview2_details_allreviews_review_text_inner\">(?<reviewText>[^<]+)</div>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                        if (didMatch != null)
                        {
                            reviewText = didMatch.Groups["reviewText"].Value.Trim();
                        }

                        //uniqueID
                        isAlreadyExist = false;
                        // Same merge rule keyed on the div id suffix.
                        if (productReview != null && productReview.Count >= 1)
                        {
                            foreach (ProductReview review1 in productReview)
                            {
                                if (review1.UniqueReviewId == uniqueId)
                                {
                                    isAlreadyExist = true;
                                    review1.ReviewRatingPoints = rating;
                                    review1.ReviewRatingPointsPossible = ratingPossible;
                                    review1.ReviewTitle = reviewTitle;
                                    review1.ReviewBodyHtml = reviewText;
                                    review1.ReviewerLocation = reviewerLocation;
                                    review1.ReviewerName = reviewerName;
                                    // The update path converts the date with the one-argument
                                    // ConvertTextToDate, while a new entry below passes an
                                    // explicit format.
                                    review1.ReviewDate = ConvertTextToDate(reviewDate);
                                    review1.UsersFoundReviewHelpfulCount = userCount1;
                                    review1.UsersFoundReviewHelpfulSampleCount = userCount2;
                                    review1.ProductId = reviewParsedData.ProductId;
                                }
                            }
                        }
                        if (!isAlreadyExist)
                        {
                            ProductReview productReview1 = new ProductReview();
                            productReview1.UniqueReviewId = uniqueId;
                            productReview1.ReviewRatingPoints = rating;
                            productReview1.ReviewRatingPointsPossible = ratingPossible;
                            productReview1.ReviewTitle = reviewTitle;
                            productReview1.ReviewBodyHtml = reviewText;
                            productReview1.ReviewerLocation = reviewerLocation;
                            productReview1.ReviewerName = reviewerName;
                            // New entries pass the layout "dd / MM / yy" together with the raw
                            // date text to ConvertTextToDate.
                            productReview1.ReviewDate = ConvertTextToDate(reviewDate, "dd / MM / yy");
                            productReview1.UsersFoundReviewHelpfulCount = userCount1;
                            productReview1.UsersFoundReviewHelpfulSampleCount = userCount2;
                            productReview1.SellerId = seller.RetailerID;
                            productReview1.ProductReviewType = ProductReviewTypes.External;
                            productReview1.ProductId = reviewParsedData.ProductId;
                            // The detail link is the url with the "#reviewsArea" anchor appended,
                            // as in case 1.
                            productReview1.ReviewDetailLink = string.Format(url + "#reviewsArea");
                            productReview.Add(productReview1);
                        }
                    }
                    // Case result assigned to ProductReviews.
                    reviewParsedData.ProductReviews = productReview;
                    break;
                // Inline parser for id 1983583. A review div ends at the first ")</p>" followed by
                // "</div>", which closes the "(Posted on …)" note.
                case 1983583:
                    reviewCollectionRegex = new Regex("(?<result><div class=\"p-review\">.+?\\)</p>\\s*</div>)", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                    foundReviews = reviewCollectionRegex.Matches(webData);
                    foreach (Match review in foundReviews)
                    {
                        // This layout carries no id, rating or vote data. The id is derived from
                        // the date and text further down.
                        reviewTextContainer = review.Groups["result"].ToString().Trim();

                        // Only the scale is set. rating is never assigned in this case, so every
                        // review stores 0 out of 5.
                        ratingPossible = 5;
                        // Title and reviewer share one heading of the form "<title> Review by
                        // <name>". A heading "Works well Review by buyer1" gives the title "Works
                        // well" here and the reviewer "buyer1" on the next line.
                        reviewTitle = Regex.Match(reviewTextContainer, "<h4>(?<result>.+?) Review by (?<reviewer>.+?)</h4>", RegexOptions.IgnoreCase).Groups["result"].ToString();
                        // The same pattern is matched a second time to read the reviewer group. If
                        // the heading lacks " Review by ", both the title and the reviewer are
                        // empty.
                        reviewerName = Regex.Match(reviewTextContainer, "<h4>(?<result>.+?) Review by (?<reviewer>.+?)</h4>", RegexOptions.IgnoreCase).Groups["reviewer"].ToString();
                        // The date allows only digits and slashes between "Posted on " and ')'. A
                        // date written with month names does not match and leaves the date empty.
                        reviewDate = Regex.Match(reviewTextContainer, "\\(\\s*Posted\\s*on (?<date>[0-9/]+?)\\)", RegexOptions.IgnoreCase).Groups["date"].ToString();

                        // The text lies between the rating_review paragraph and "(Posted". The
                        // pattern has no Singleline option, so '.' cannot cross a line break, and
                        // a body spanning several lines gives empty text.
                        reviewText = Regex.Match(reviewTextContainer, "<p class=\"rating_review\">(?<reviewText>.+?)\\(\\s*Posted", RegexOptions.IgnoreCase).Groups["reviewText"].ToString();
                        // CleanRemoveHtmlTags is a third tag stripper, used only by this case and
                        // case 2995306.
                        reviewText = CleanRemoveHtmlTags(reviewText);

                        // With no id on the page, the key is computed from the raw date text and
                        // the cleaned body. Two reviews posted the same day with identical text
                        // produce the same key and merge into one entry.
                        uniqueId = GenerateUniqueReviewIDFromDateAndReviewText(reviewDate, reviewText);
                        // The vote counts are reset to -1 on every block because this layout shows
                        // none.
                        userCount1 = -1;
                        userCount2 = -1;

                        //To check for the UniqueId
                        isAlreadyExist = false;
                        // Same merge rule keyed on the derived id.
                        if (productReview != null && productReview.Count >= 1)
                        {
                            foreach (ProductReview review1 in productReview)
                            {
                                if (review1.UniqueReviewId == uniqueId)
                                {
                                    isAlreadyExist = true;
                                    review1.ReviewRatingPoints = rating;
                                    review1.ReviewRatingPointsPossible = ratingPossible;
                                    review1.ReviewTitle = reviewTitle;
                                    review1.ReviewBodyHtml = reviewText;
                                    // reviewerLocation is never assigned in this case, so it stays
                                    // empty.
                                    review1.ReviewerLocation = reviewerLocation;
                                    review1.ReviewerName = reviewerName;
                                    review1.ReviewDate = ConvertTextToDate(reviewDate);
                                    review1.UsersFoundReviewHelpfulCount = userCount1;
                                    review1.UsersFoundReviewHelpfulSampleCount = userCount2;
                                    review1.ProductId = reviewParsedData.ProductId;
                                }
                            }
                        }
                        if (!isAlreadyExist)
                        {
                            ProductReview productReview1 = new ProductReview();
                            productReview1.UniqueReviewId = uniqueId;
                            productReview1.ReviewRatingPoints = rating;
                            productReview1.ReviewRatingPointsPossible = ratingPossible;
                            productReview1.ReviewTitle = reviewTitle;
                            productReview1.ReviewBodyHtml = reviewText;
                            productReview1.ReviewerLocation = reviewerLocation;
                            productReview1.ReviewerName = reviewerName;
                            productReview1.ReviewDate = ConvertTextToDate(reviewDate);
                            productReview1.UsersFoundReviewHelpfulCount = userCount1;
                            productReview1.UsersFoundReviewHelpfulSampleCount = userCount2;
                            productReview1.SellerId = seller.RetailerID;
                            productReview1.ProductReviewType = ProductReviewTypes.External;
                            productReview1.ReviewDetailLink = string.Format("{0}", url);
                            productReview1.ProductId = reviewParsedData.ProductId;
                            // Appended for a first-seen id.
                            productReview.Add(productReview1);
                        }
                    }
                    // Case result assigned to ProductReviews.
                    reviewParsedData.ProductReviews = productReview;
                    break;
                case 2042903:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.BuyBuyBaby(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                // Inline parser for id 2050690. A review is a consumer-description div, ending
                // after the "no" vote link and two closing divs.
                case 2050690:
                    reviewCollectionRegex = new Regex("(?<result><div class=\"descricao-consumidor\">.+?não</a>\\s*?</div>\\s*?</div>)", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                    foundReviews = reviewCollectionRegex.Matches(webData);
                    foreach (Match review in foundReviews)
                    {
                        reviewTextContainer = review.Groups["result"].ToString().Trim();

                        // The id is the first numeric argument of the doPostRelevance call in the
                        // "yes" vote link.
                        uniqueId = Regex.Match(reviewTextContainer, "<a id=\"lnkAjudou\" class=\"btn-sim\" title=\"sim\" href=\"javascript:doPostRelevance\\((?<result>\\d+?),", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].ToString();
                        // The rating is encoded as a number appended to the class "avaliacao". For
                        // example class "avaliacao45" captures 45.
                        Match didMatch = Regex.Match(reviewTextContainer, "<div class=\"rating-opiniao avaliacao(?<result1>\\d+?)\" />", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                        if (didMatch != null)
                        {
                            try
                            {
                                // Convert.ToInt16 throws on empty text and on values above 32767.
                                // Either case ends in the catch and stores -1.
                                int rateValue = Convert.ToInt16(didMatch.Groups["result1"].Value);
                                // Decimal division by 10 keeps the remainder, so 45 becomes 4.5 and
                                // 50 becomes 5.
                                rating = (decimal)rateValue / 10;
                            }
                            catch
                            {
                                rating = -1;
                            }

                            // Scale fixed at 5.
                            ratingPossible = 5;
                        }

                        // The title is the bold text of the large-font line. The pattern has no
                        // Singleline, but its \s*? gaps can still absorb line breaks around the
                        // title.
                        reviewTitle = Regex.Match(reviewTextContainer, "<div class=\"line fk-font-big bmargin5\">\\s*?<strong>\\s*?(?<result>.+?)\\s*?</strong>\\s*?</div>", RegexOptions.IgnoreCase).Groups["result"].Value.ToString().Trim();
                        // This layout has no date, so an empty string is passed to
                        // ConvertTextToDate for every review.
                        reviewDate = string.Empty;

                        // The body is the paragraph inside the opt-texto div. Tags are then
                        // stripped with CommonFunctions.RemoveHTMLTags, and no entity decoding
                        // follows.
                        didMatch = Regex.Match(reviewTextContainer, "<div class=\"opt-texto\">\\s*?<p>\\s*?(?<reviewtext>.+?)\\s*?</p>\\s*?</div>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                        if (didMatch != null)
                        {
                            reviewText = didMatch.Groups["reviewtext"].ToString().Trim();
                            reviewText = CommonFunctions.RemoveHTMLTags(reviewText);
                        }

                        // Reviewer and location come from one line, "Opinião de <name></strong>
                        // (<location>)". If that line is missing, both are empty.
                        didMatch = Regex.Match(reviewTextContainer, "<strong>Opinião de\\s*?(?<reviewer>.+?)</strong>\\s*?\\((?<reviewerLocation>.+?)\\)</div>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                        if (didMatch != null)
                        {
                            reviewerName = didMatch.Groups["reviewer"].ToString().Trim();
                            reviewerLocation = didMatch.Groups["reviewerLocation"].ToString().Trim();
                        }
                        // Reads "<strong>X</strong> of <strong>Y</strong> users found this review
                        // helpful". The final '.' is unescaped, so it accepts any character.
                        didMatch = Regex.Match(reviewTextContainer, "<strong>(?<userCount1>\\d+?)</strong> of <strong>(?<userCount2>\\d+?)</strong> users found this review helpful.", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                        if (didMatch != null)
                        {
                            try
                            {
                                userCount1 = int.Parse(didMatch.Groups["userCount1"].ToString().Trim());
                            }
                            catch
                            {
                                userCount1 = -1;
                            }

                            try
                            {
                                userCount2 = int.Parse(didMatch.Groups["userCount2"].ToString().Trim());
                            }
                            catch
                            {
                                userCount2 = -1;
                            }

                        }

                        //To check for the UniqueId
                        isAlreadyExist = false;

                        // The flag is set to false just before this test and nothing sets it in
                        // between, so no duplicate scan happens. Every matched block becomes a new
                        // entry, even when its id repeats.
                        if (!isAlreadyExist)
                        {
                            ProductReview productReview1 = new ProductReview();
                            productReview1.UniqueReviewId = uniqueId;
                            productReview1.ReviewRatingPoints = rating;
                            productReview1.ReviewRatingPointsPossible = ratingPossible;
                            productReview1.ReviewTitle = reviewTitle;
                            productReview1.ReviewBodyHtml = reviewText;
                            productReview1.ReviewerLocation = reviewerLocation;
                            productReview1.ReviewerName = reviewerName;
                            productReview1.ReviewDate = ConvertTextToDate(reviewDate);
                            productReview1.UsersFoundReviewHelpfulCount = userCount1;
                            productReview1.UsersFoundReviewHelpfulSampleCount = userCount2;
                            productReview1.SellerId = seller.RetailerID;
                            productReview1.ProductReviewType = ProductReviewTypes.External;
                            productReview1.ReviewDetailLink = string.Format("{0}", url);
                            productReview1.ProductId = reviewParsedData.ProductId;
                            // Appended unconditionally because of the test above.
                            productReview.Add(productReview1);

                        }
                    }
                    // Case result assigned to ProductReviews.
                    reviewParsedData.ProductReviews = productReview;
                    break;
                case 2051714:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.CA.BlackRockToolsCa(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 2051781:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.NL.WehkampNl(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 2079692:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.BR.AmericanasBr(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 2079776:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.IN.SnapdealIN(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 2080268:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.CA.BcFastenersAndToolsLtdCa(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                // Inline parser for id 2079728. A review div carries a lowercase alphanumeric
                // review-id attribute and ends at its "Report Abuse" link.
                case 2079728:
                    reviewCollectionRegex = new Regex("(?<result><div class=\"fclear fk-review fk-position-relative line \" review-id=\"[a-z0-9]+?\">.+?class=\"fk-ugc-review-reportAbuse login-required\">Report Abuse</a>)", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                    foundReviews = reviewCollectionRegex.Matches(webData);
                    foreach (Match review in foundReviews)
                    {
                        reviewTextContainer = review.Groups["result"].ToString().Trim();

                        // The id is the review-id attribute value. IgnoreCase lets [a-z0-9] accept
                        // uppercase letters too.
                        uniqueId = Regex.Match(reviewTextContainer, "<div class=\"fclear fk-review fk-position-relative line \" review-id=\"(?<result>[a-z0-9]+?)\">", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].ToString();
                        // The rating is the number in the small star block's title, as in "4
                        // stars". The pattern needs the space before '=' in "title =".
                        Match didMatch = Regex.Match(reviewTextContainer, "<div class=\"fk-stars-small\" title =\"(?<result1>\\d+?)\\s*?stars\">", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                        if (didMatch != null)
                        {
                            try
                            {
                                // A missing star block leaves the group empty and stores -1.
                                rating = decimal.Parse(didMatch.Groups["result1"].ToString());
                            }
                            catch
                            {
                                rating = (decimal)-1;
                            }
                            ratingPossible = 5;
                        }
                        // The title pattern is the same one case 2050690 uses for its title.
                        reviewTitle = Regex.Match(reviewTextContainer, "<div class=\"line fk-font-big bmargin5\">\\s*?<strong>\\s*?(?<result>.+?)\\s*?</strong>\\s*?</div>", RegexOptions.IgnoreCase).Groups["result"].Value.ToString().Trim();
                        // The date is the text of the small-font date line.
                        reviewDate = Regex.Match(reviewTextContainer, "<div class=\"date line fk-font-small\">\\s*?(?<result>.+?)\\s*?</div>", RegexOptions.IgnoreCase).Groups["result"].Value.ToString().Trim();

                        // The body is the paragraph that is followed by the show-on-hover line.
                        // Only tags are stripped, and no entities are decoded.
                        didMatch = Regex.Match(reviewTextContainer, "<p class=\"line bmargin10\">\\s*?(?<reviewtext>.+?)\\s*?</p>\\s*?<div class=\"line fk-font-small show-on-hover\">", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                        if (didMatch != null)
                        {
                            reviewText = didMatch.Groups["reviewtext"].ToString().Trim();
                            reviewText = CommonFunctions.RemoveHTMLTags(reviewText);
                        }
                        // The reviewer link supplies both the display name and the profile
                        // address, captured as userProfileLink. The pattern requires that profile
                        // address form, with no other host or scheme.
                        didMatch = Regex.Match(reviewTextContainer, "<a class=\"fk-font-bold load-user-widget\" profile_name=\"[a-z0-9-\\._]+?\" href=\"(?<userProfileLink>http://www.flipkart.com/user-profiles/[a-z0-9-\\._]+?)\">\\s*?(?<reviewer>.+?)</a>\\s*?</div>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                        if (didMatch != null)
                        {
                            reviewerName = didMatch.Groups["reviewer"].ToString().Trim();
                            // The reviewer pattern defines no reviewerLocation group, so this
                            // reads an unmatched group and stores an empty location.
                            reviewerLocation = didMatch.Groups["reviewerLocation"].ToString().Trim();
                        }
                        // Reviewers shown without a profile link fall back to a plain span inside
                        // a "line" div.
                        if (string.IsNullOrEmpty(reviewerName))
                        {
                            reviewerName = Regex.Match(reviewTextContainer, "<div class=\"line\">\\s*?<span>(?<reviewer>.+?)</span>\\s*?</div>", RegexOptions.IgnoreCase).Groups["reviewer"].Value.ToString().Trim();
                        }
                        //If the reviewer name is truncated with '...', fetch the full name from the profile page
                        if (reviewerName.Contains("..."))
                        {
                            string errorString = string.Empty;
                            // didMatch still holds the reviewer-link match here. If the name came
                            // from the fallback span instead, the link group is empty, and an
                            // empty url is requested.
                            string linkURL = didMatch.Groups["userProfileLink"].ToString();
                            // One extra web request is made for each review with a truncated name.
                            // errorString receives the helper's error text through ref, but
                            // nothing here reads it afterwards.
                            string webDatauserProfile = _webHelper.GetWebData(linkURL, string.Empty, seller.RetailerID, ref errorString);

                            // An empty or missing profile page keeps the truncated name.
                            if (!string.IsNullOrEmpty(webDatauserProfile))
                            {
                                // The full name is the text before "'s profile" in the profile
                                // heading. If the page loads but lacks that heading, the name is
                                // replaced by an empty string.
                                reviewerName = Regex.Match(webDatauserProfile, "<h1 class=\"fk-font-big\">(?<result>.+?)'s profile</h1>", RegexOptions.IgnoreCase).Groups["result"].Value.ToString();
                            }
                        }

                        // Same helpful-vote sentence as case 2050690.
                        didMatch = Regex.Match(reviewTextContainer, "<strong>(?<userCount1>\\d+?)</strong> of <strong>(?<userCount2>\\d+?)</strong> users found this review helpful.", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                        if (didMatch != null)
                        {
                            try
                            {
                                userCount1 = int.Parse(didMatch.Groups["userCount1"].ToString().Trim());
                            }
                            catch
                            {
                                userCount1 = -1;
                            }

                            try
                            {
                                userCount2 = int.Parse(didMatch.Groups["userCount2"].ToString().Trim());
                            }
                            catch
                            {
                                userCount2 = -1;
                            }
                        }
                        //To check for the UniqueId
                        isAlreadyExist = false;
                        // As in case 2050690, the flag is tested right after being cleared, so
                        // every block is appended without a duplicate check.
                        if (!isAlreadyExist)
                        {
                            ProductReview productReview1
                                = new ProductReview()
                                {
                                    UniqueReviewId = uniqueId,
                                    ReviewRatingPoints = rating,
                                    ReviewRatingPointsPossible = ratingPossible,
                                    ReviewTitle = reviewTitle,
                                    ReviewBodyHtml = reviewText,
                                    ReviewerLocation = reviewerLocation,
                                    ReviewerName = reviewerName,
                                    ReviewDate = ConvertTextToDate(reviewDate),
                                    UsersFoundReviewHelpfulCount = userCount1,
                                    UsersFoundReviewHelpfulSampleCount = userCount2,
                                    SellerId = seller.RetailerID,
                                    ProductReviewType = ProductReviewTypes.External,
                                    ReviewDetailLink = string.Format("{0}", url),
                                    ProductId = reviewParsedData.ProductId
                                };
                            productReview.Add(productReview1);
                        }
                    }
                    // Case result assigned to ProductReviews.
                    reviewParsedData.ProductReviews = productReview;
                    break;
                // Inline parser for id 2080245. Each review sits in a translate div and ends at
                // its empty translate-control div.
                case 2080245:
                    reviewCollectionRegex = new Regex("(?<result><div class=\"translate\" lang=\".+?<div class=\"translate-control\"></div></div>)", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                    foundReviews = reviewCollectionRegex.Matches(webData);
                    foreach (Match review in foundReviews)
                    {
                        reviewTextContainer = review.Groups["result"].ToString().Trim();

                        // The score and its maximum come from one "score/max" text. "4.5/5" gives
                        // 4.5 out of 5, so unlike the other cases the scale is read from the page.
                        Match didMatch = Regex.Match(reviewTextContainer, "<div>\\s*?<span class=\"review-score\">(?<result1>[0-9\\.]+?)</span>/(?<result2>\\d+?)\\s*?</div>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                        if (didMatch != null)
                        {
                            try
                            {
                                // decimal.Parse uses the current culture's separators, so the dot
                                // in a value like "4.5" is read according to the server's
                                // settings.
                                rating = decimal.Parse(didMatch.Groups["result1"].ToString());
                            }
                            catch
                            {
                                rating = (decimal)-1;
                            }
                            try
                            {
                                // If the maximum cannot be parsed, the scale is stored as -1
                                // alongside whatever the rating parse gave.
                                ratingPossible = decimal.Parse(didMatch.Groups["result2"].ToString());
                            }
                            catch
                            {
                                ratingPossible = (decimal)-1;
                            }

                        }
                        // The same large-font title pattern as the two cases above.
                        reviewTitle = Regex.Match(reviewTextContainer, "<div class=\"line fk-font-big bmargin5\">\\s*?<strong>\\s*?(?<result>.+?)\\s*?</strong>\\s*?</div>", RegexOptions.IgnoreCase).Groups["result"].Value.ToString().Trim();
                        // The date is the text of the bold date element inside a plain div.
                        reviewDate = Regex.Match(reviewTextContainer, "<div>\\s*?<strong class=\"date\">(?<result>.+?)</strong>\\s*?</div>", RegexOptions.IgnoreCase).Groups["result"].Value.ToString().Trim();
                        // Relative dates containing "ago" are converted before storage. Absolute
                        // dates are passed on as raw text.
                        if (reviewDate.Contains("ago"))
                        {
                            // ConvertToDateFromTimeAgo's result replaces the raw text. That result
                            // is used both for the derived id and for ConvertTextToDate.
                            reviewDate = ConvertToDateFromTimeAgo(reviewDate);
                        }
                        // The stored body is built from up to three parts: the main text, then
                        // pros, then cons, each followed by a newline.
                        StringBuilder rvText = new StringBuilder();
                        // The main text cell's paragraph, with tags stripped.
                        didMatch = Regex.Match(reviewTextContainer, "<td class=\"text\">\\s*?<p>\\s*?(?<reviewtext>.+?)\\s*?</p>\\s*?</td>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                        if (didMatch != null)
                        {
                            reviewText = didMatch.Groups["reviewtext"].ToString().Trim();
                            reviewText = CommonFunctions.RemoveHTMLTags(reviewText);
                            // If the cell is missing, an empty line is still appended. A review
                            // with only the main text is stored as the text followed by three line
                            // terminators in total.
                            rvText.AppendLine(reviewText);
                        }
                        // The pros line follows the pros span in a sign cell. Newlines are removed
                        // before tag stripping so that part stays on one line.
                        didMatch = Regex.Match(reviewTextContainer, "<td class=\"sign notranslate\"><span class=\"pros\">\\s*?(?<reviewtext>.+?)\\s*?</td>\\s*?</tr>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                        if (didMatch != null)
                        {
                            reviewText = didMatch.Groups["reviewtext"].ToString().Trim();
                            reviewText = reviewText.Replace("\n", string.Empty);
                            reviewText = CommonFunctions.RemoveHTMLTags(reviewText);
                            rvText.AppendLine(reviewText);
                        }

                        // The cons line is handled like the pros line. Only this part is also
                        // entity-decoded.
                        didMatch = Regex.Match(reviewTextContainer, "<td class=\"sign notranslate\"><span class=\"cons\">\\s*?(?<reviewtext>.+?)\\s*?</td>\\s*?</tr>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                        if (didMatch != null)
                        {
                            reviewText = didMatch.Groups["reviewtext"].ToString().Trim();
                            reviewText = reviewText.Replace("\n", string.Empty);
                            reviewText = CommonFunctions.RemoveHTMLTags(reviewText);
                            reviewText = HttpUtility.HtmlDecode(reviewText);
                            rvText.AppendLine(reviewText);

                        }
                        // The builder's text replaces the last single part held in reviewText.
                        reviewText = rvText.ToString();
                        // The layout shows no reviewer, so every review stores the fixed name
                        // "Anonymous".
                        reviewerName = "Anonymous";
                        uniqueId = GenerateUniqueReviewIDFromDateAndReviewText(reviewDate, reviewText);

                        //To check for the UniqueId
                        isAlreadyExist = false;
                        // No duplicate scan precedes this test, so every block becomes a new
                        // entry.
                        if (!isAlreadyExist)
                        {
                            ProductReview productReview1
                                = new ProductReview()
                                {
                                    UniqueReviewId = uniqueId,
                                    ReviewRatingPoints = rating,
                                    ReviewRatingPointsPossible = ratingPossible,
                                    ReviewTitle = reviewTitle,
                                    ReviewBodyHtml = reviewText,
                                    ReviewerLocation = reviewerLocation,
                                    ReviewerName = reviewerName,
                                    ReviewDate = ConvertTextToDate(reviewDate),
                                    UsersFoundReviewHelpfulCount = userCount1,
                                    UsersFoundReviewHelpfulSampleCount = userCount2,
                                    SellerId = seller.RetailerID,
                                    ProductReviewType = ProductReviewTypes.External,
                                    ReviewDetailLink = string.Format("{0}", url),
                                    ProductId = reviewParsedData.ProductId
                                };
                            // Appended unconditionally.
                            productReview.Add(productReview1);
                        }
                    }
                    // Case result assigned to ProductReviews.
                    reviewParsedData.ProductReviews = productReview;
                    break;
                case 2091608:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.LuckyVitamin(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 2144964:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.PL.KomputronikPl(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 2301764:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.BabyEarth(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 2308741:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.BabyDepotAtBurlington(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 2595535:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.AirportAppliance(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 2899323:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.AU.TheGoodGuysAu(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                // Inline parser for id 2995306. A review is a list item that starts with a strong
                // title and ends at its "</li>".
                case 2995306:
                    reviewCollectionRegex = new Regex("(?<result><li>\\s*<strong>.+?</li>)", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                    foundReviews = reviewCollectionRegex.Matches(webData);
                    foreach (Match review in foundReviews)
                    {
                        reviewTextContainer = review.Groups["result"].ToString().Trim();

                        // This layout has no rating, so each review is stored as 0 out of 0, which
                        // differs from the -1 used for a failed parse.
                        rating = 0;
                        ratingPossible = 0;
                        // The title is the first bold text in the item.
                        reviewTitle = Regex.Match(reviewTextContainer, "<strong>(?<result>.+?)</strong>", RegexOptions.IgnoreCase).Groups["result"].ToString().Trim();
                        // The reviewer is whatever follows "Review by" up to the next "<table",
                        // trimmed. Without Singleline the name must sit on the same line as that
                        // table tag.
                        reviewerName = Regex.Match(reviewTextContainer, "Review by(?<reviewer>.+?)<table", RegexOptions.IgnoreCase).Groups["reviewer"].ToString().Trim();
                        reviewerLocation = string.Empty;
                        // The date is the text between "(Posted on " and ')'. Backslashes are
                        // removed so escaped slashes in the date text become plain slashes.
                        reviewDate = Regex.Match(reviewTextContainer, "\\(Posted on (?<date>.+?)\\)", RegexOptions.IgnoreCase).Groups["date"].ToString().Replace("\\", string.Empty);

                        // The body lies between the closing table and "(Posted". The trailing \s*
                        // keeps trailing whitespace out of the capture.
                        reviewText = Regex.Match(reviewTextContainer, "</table>\\s*(?<reviewText>.+?)\\s*\\(Posted", RegexOptions.IgnoreCase).Groups["reviewText"].ToString();
                        // The same tag stripper as case 1983583, followed by backslash removal.
                        reviewText = CleanRemoveHtmlTags(reviewText).Replace("\\", string.Empty);
                        // The key is derived from the cleaned date and text, as in case 1983583.
                        // Identical date and text merge into one entry.
                        uniqueId = GenerateUniqueReviewIDFromDateAndReviewText(reviewDate, reviewText);


                        // Vote counts come from an inline script fragment shaped like
                        // ",v:12,t:15,r:3,h:", which gives 12 helpful votes out of 15.
                        Match didMatch = Regex.Match(reviewTextContainer, ",v:(?<userCount1>\\d+?),t:(?<userCount2>\\d+?),r:\\d+?,h:", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                        if (didMatch != null)
                        {
                            try
                            {
                                userCount1 = int.Parse(didMatch.Groups["userCount1"].ToString().Trim());
                            }
                            catch
                            {
                                userCount1 = -1;
                            }

                            try
                            {
                                userCount2 = int.Parse(didMatch.Groups["userCount2"].ToString().Trim());
                            }
                            catch
                            {
                                userCount2 = -1;
                            }
                        }

                        //To check for the UniqueId
                        isAlreadyExist = false;
                        // Same merge rule keyed on the derived id.
                        if (productReview != null && productReview.Count >= 1)
                        {
                            foreach (ProductReview review1 in productReview)
                            {
                                if (review1.UniqueReviewId == uniqueId)
                                {
                                    isAlreadyExist = true;

                                    review1.ProductId = reviewParsedData.ProductId;
                                    review1.ReviewRatingPoints = rating;
                                    review1.ReviewRatingPointsPossible = ratingPossible;
                                    review1.ReviewTitle = reviewTitle;
                                    review1.ReviewBodyHtml = reviewText;
                                    review1.ReviewerLocation = reviewerLocation;
                                    review1.ReviewerName = reviewerName;
                                    review1.ReviewDate = ConvertTextToDate(reviewDate);
                                    review1.UsersFoundReviewHelpfulCount = userCount1;
                                    review1.UsersFoundReviewHelpfulSampleCount = userCount2;
                                }
                            }
                        }
                        if (!isAlreadyExist)
                        {
                            ProductReview productReview1 = new ProductReview();
                            productReview1.UniqueReviewId = uniqueId;
                            productReview1.ProductId = reviewParsedData.ProductId;
                            productReview1.ReviewRatingPoints = rating;
                            productReview1.ReviewRatingPointsPossible = ratingPossible;
                            productReview1.ReviewTitle = reviewTitle;
                            productReview1.ReviewBodyHtml = reviewText;
                            productReview1.ReviewerLocation = reviewerLocation;
                            productReview1.ReviewerName = reviewerName;
                            productReview1.ReviewDate = ConvertTextToDate(reviewDate);
                            productReview1.UsersFoundReviewHelpfulCount = userCount1;
                            productReview1.UsersFoundReviewHelpfulSampleCount = userCount2;
                            productReview1.SellerId = seller.RetailerID;
                            productReview1.ProductReviewType = ProductReviewTypes.External;
                            productReview1.ReviewDetailLink = string.Format("{0}", url);
                            // Appended for a first-seen id.
                            productReview.Add(productReview1);
                        }
                    }
                    // Case result assigned to ProductReviews.
                    reviewParsedData.ProductReviews = productReview;
                    break;
                case 3287566:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.Myotcstore(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 3443915:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.UK.TooledUpUk(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 3718125:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.TheVitaminShoppe(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 3800160:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.CN.JdCn(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 3800431:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.BlackAndDeckerLaminating(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 3812363:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.DE.OttoDe(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 3823144:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.CA.TegsToolsCa(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                // Inline parser for id 3832471. A review starts at a row whose cell has class
                // "main" and ends where the next two-column main cell begins.
                case 3832471:
                    reviewCollectionRegex = new Regex("(?<result><tr>\\s*<td class=\"main\">.+?<td class=\"main\" colspan=\"2\">)", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                    foundReviews = reviewCollectionRegex.Matches(webData);
                    foreach (Match review in foundReviews)
                    {
                        reviewTextContainer = review.Groups["result"].Value.Trim();
                        // The reviewer follows "&nbsp;by " after an empty strong element in the
                        // same cell.
                        reviewerName = SafeCast.GetValue(Regex.Match(reviewTextContainer, "<strong></strong>&nbsp;by (?<result>[^<]+)</td>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value.Trim(), string.Empty);
                        // The date is the text after "Date Added: " in the right-aligned small
                        // cell.
                        reviewDate = SafeCast.GetValue(Regex.Match(reviewTextContainer, "<td class=\"smallText\" align=\"right\">Date Added: (?<result>[^<]+)</td>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value.Trim(), string.Empty);
                        // Read from "[N of 5 Stars]", so "[4 of 5 Stars]" gives 4. No try guards
                        // it, so a block without that label throws out of the method.
                        rating = decimal.Parse(Regex.Match(reviewTextContainer, "\\[(?<result>\\d+) of 5 Stars\\]", RegexOptions.IgnoreCase).Groups["result"].Value);
                        ratingPossible = 5;
                        // The body is the plain text of the two-column cell ending in two "<br />"
                        // tags.
                        reviewText = SafeCast.GetValue(Regex.Match(reviewTextContainer, "<tr>\\s*<td valign=\"top\" colspan=\"2\">(?<result>[^<]+)<br /><br /></td>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value.Trim(), string.Empty);
                        reviewText = LocalStoreHelper.RemoveAllHTML(reviewText);

                        // With no id on the page, the key is derived from the reviewer name with
                        // spaces removed, the body, and the location with commas and spaces
                        // removed. Location is never set in this case, so it contributes an empty
                        // string. The name "A B" is used as "AB".
                        uniqueId = GenerateUniqueReviewIDFromDateAndReviewText(reviewerName.Replace(" ", string.Empty), reviewText, reviewerLocation.Replace(",", string.Empty).Replace(" ", string.Empty));

                        //To check for the UniqueId
                        isAlreadyExist = false;
                        // Same merge rule. The same reviewer posting identical text twice ends up
                        // as a single entry.
                        if (productReview != null && productReview.Count >= 1)
                        {
                            foreach (ProductReview review1 in productReview)
                            {
                                if (review1.UniqueReviewId == uniqueId)
                                {
                                    isAlreadyExist = true;

                                    review1.ProductId = reviewParsedData.ProductId;
                                    review1.ReviewRatingPoints = rating;
                                    review1.ReviewRatingPointsPossible = ratingPossible;
                                    // reviewTitle is never assigned in this case, so every entry
                                    // has an empty title.
                                    review1.ReviewTitle = reviewTitle;
                                    review1.ReviewBodyHtml = reviewText;
                                    review1.ReviewerLocation = reviewerLocation;
                                    review1.ReviewerName = reviewerName;
                                    review1.ReviewDate = ConvertTextToDate(reviewDate);
                                    review1.UsersFoundReviewHelpfulCount = userCount1;
                                    review1.UsersFoundReviewHelpfulSampleCount = userCount2;
                                }
                            }
                        }
                        if (!isAlreadyExist)
                        {
                            ProductReview productReview1 = new ProductReview();
                            productReview1.UniqueReviewId = uniqueId;
                            productReview1.ProductId = reviewParsedData.ProductId;
                            productReview1.ReviewRatingPoints = rating;
                            productReview1.ReviewRatingPointsPossible = ratingPossible;
                            productReview1.ReviewTitle = reviewTitle;
                            productReview1.ReviewBodyHtml = reviewText;
                            productReview1.ReviewerLocation = reviewerLocation;
                            productReview1.ReviewerName = reviewerName;
                            productReview1.ReviewDate = ConvertTextToDate(reviewDate);
                            productReview1.UsersFoundReviewHelpfulCount = userCount1;
                            productReview1.UsersFoundReviewHelpfulSampleCount = userCount2;
                            productReview1.SellerId = seller.RetailerID;
                            productReview1.ProductReviewType = ProductReviewTypes.External;
                            productReview1.ReviewDetailLink = string.Format(url);
                            // Appended for a first-seen key.
                            productReview.Add(productReview1);
                        }
                    }
                    // Case result assigned to ProductReviews.
                    reviewParsedData.ProductReviews = productReview;
                    break;
                // Inline parser for id 3832670. A review is a list item whose h4 carries class
                // ReviewTitle, ending at its "<hr />" and "</li>".
                case 3832670:
                    reviewCollectionRegex = new Regex("(?<result><li class=\"\">\\s*<h4 class=\"ReviewTitle\">.+?<hr />\\s*</li>)", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                    foundReviews = reviewCollectionRegex.Matches(webData);
                    foreach (Match review in foundReviews)
                    {
                        reviewTextContainer = review.Groups["result"].Value.Trim();
                        // The reviewer is the text between "Posted by " and " on " in the Meta
                        // paragraph.
                        reviewerName = SafeCast.GetValue(Regex.Match(reviewTextContainer, "<p class=\"Meta\">\\s*Posted by (?<result>.+?) on [^<]+</p>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value.Trim(), string.Empty);
                        // The date is the text after " on " in the same paragraph.
                        reviewDate = SafeCast.GetValue(Regex.Match(reviewTextContainer, "<p class=\"Meta\">\\s*Posted by .+? on (?<result>[^<]+)</p>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value.Trim(), string.Empty);
                        // The rating is the single digit in the rating icon's file name, as in
                        // "IcoRating4.gif", which gives 4. The unescaped '.' accepts any character
                        // before "gif". No try guards the parse.
                        rating = decimal.Parse(Regex.Match(reviewTextContainer, "images/IcoRating(?<result>\\d).gif\" alt=\"\" />", RegexOptions.IgnoreCase).Groups["result"].Value);
                        ratingPossible = 5;

                        // The title is the h4 text before the rating image inside it.
                        reviewTitle = SafeCast.GetValue(Regex.Match(reviewTextContainer, "<h4 class=\"ReviewTitle\">(?<result>[^<]+)<img", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value.Trim(), string.Empty);
                        reviewTitle = HttpUtility.HtmlDecode(reviewTitle);

                        // The body is the paragraph that follows another paragraph and precedes
                        // the "<hr />". [^<]+ rejects bodies with inner tags, and those come out
                        // empty.
                        reviewText = SafeCast.GetValue(Regex.Match(reviewTextContainer, "</p>\\s*<p>(?<result>[^<]+)</p>\\s*<hr />", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value.Trim(), string.Empty);
                        reviewText = LocalStoreHelper.RemoveAllHTML(reviewText);

                        // The key is built from the name, body and location in the same way as
                        // case 3832471, and the location here is always empty.
                        uniqueId = GenerateUniqueReviewIDFromDateAndReviewText(reviewerName.Replace(" ", string.Empty), reviewText, reviewerLocation.Replace(",", string.Empty).Replace(" ", string.Empty));

                        //To check for the UniqueId
                        isAlreadyExist = false;
                        // Same merge rule keyed on the derived id.
                        if (productReview != null && productReview.Count >= 1)
                        {
                            foreach (ProductReview review1 in productReview)
                            {
                                if (review1.UniqueReviewId == uniqueId)
                                {
                                    isAlreadyExist = true;

                                    review1.ProductId = reviewParsedData.ProductId;
                                    review1.ReviewRatingPoints = rating;
                                    review1.ReviewRatingPointsPossible = ratingPossible;
                                    review1.ReviewTitle = reviewTitle;
                                    review1.ReviewBodyHtml = reviewText;
                                    review1.ReviewerLocation = reviewerLocation;
                                    review1.ReviewerName = reviewerName;
                                    review1.ReviewDate = ConvertTextToDate(reviewDate);
                                    review1.UsersFoundReviewHelpfulCount = userCount1;
                                    review1.UsersFoundReviewHelpfulSampleCount = userCount2;
                                }
                            }
                        }
                        if (!isAlreadyExist)
                        {
                            ProductReview productReview1 = new ProductReview();
                            productReview1.UniqueReviewId = uniqueId;
                            productReview1.ProductId = reviewParsedData.ProductId;
                            productReview1.ReviewRatingPoints = rating;
                            productReview1.ReviewRatingPointsPossible = ratingPossible;
                            productReview1.ReviewTitle = reviewTitle;
                            productReview1.ReviewBodyHtml = reviewText;
                            productReview1.ReviewerLocation = reviewerLocation;
                            productReview1.ReviewerName = reviewerName;
                            productReview1.ReviewDate = ConvertTextToDate(reviewDate);
                            productReview1.UsersFoundReviewHelpfulCount = userCount1;
                            productReview1.UsersFoundReviewHelpfulSampleCount = userCount2;
                            productReview1.SellerId = seller.RetailerID;
                            productReview1.ProductReviewType = ProductReviewTypes.External;
                            productReview1.ReviewDetailLink = string.Format(url);
                            // Appended for a first-seen key.
                            productReview.Add(productReview1);
                        }
                    }
                    // Case result assigned to ProductReviews.
                    reviewParsedData.ProductReviews = productReview;
                    break;
                // Inline parser for id 3834867. A review is a row wrapping a full-width table with
                // fixed spacing attributes.
                case 3834867:
                    reviewCollectionRegex = new Regex("(?<result><tr>\\s*<td><table border=\"0\" width=\"100%\" cellspacing=\"0\" cellpadding=\"2\">.+?</table></td>\\s*</tr>)", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                    foundReviews = reviewCollectionRegex.Matches(webData);
                    foreach (Match review in foundReviews)
                    {
                        reviewTextContainer = review.Groups["result"].Value.Trim();
                        // The reviewer is the small text after "by " in a main cell.
                        reviewerName = SafeCast.GetValue(Regex.Match(reviewTextContainer, "<td class=\"main\"><span class=\"smallText\">by (?<result>[^<]+)</span></td>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value.Trim(), string.Empty);
                        // The date label and cell pattern are the same as in case 3832471.
                        reviewDate = SafeCast.GetValue(Regex.Match(reviewTextContainer, "<td class=\"smallText\" align=\"right\">Date Added: (?<result>[^<]+)</td>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value.Trim(), string.Empty);
                        // "[N of 5 Stars]" again, with no try around the parse.
                        rating = decimal.Parse(Regex.Match(reviewTextContainer, "\\[(?<result>\\d+) of 5 Stars\\]", RegexOptions.IgnoreCase).Groups["result"].Value);
                        ratingPossible = 5;

                        // The body runs from the two-column main cell up to "<br><br><i>Rating:",
                        // and Singleline lets it span lines.
                        reviewText = SafeCast.GetValue(Regex.Match(reviewTextContainer, "<td colspan=\"2\" valign=\"top\" class=\"main\">(?<result>.+?)<br><br><i>Rating:", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value.Trim(), string.Empty);
                        // RemoveAllHTML strips the markup from the body.
                        reviewText = LocalStoreHelper.RemoveAllHTML(reviewText);

                        // The key is derived from the name, body and location, and the location is
                        // empty in this case.
                        uniqueId = GenerateUniqueReviewIDFromDateAndReviewText(reviewerName.Replace(" ", string.Empty), reviewText, reviewerLocation.Replace(",", string.Empty).Replace(" ", string.Empty));

                        //To check for the UniqueId
                        isAlreadyExist = false;
                        // Same merge rule keyed on the derived id.
                        if (productReview != null && productReview.Count >= 1)
                        {
                            foreach (ProductReview review1 in productReview)
                            {
                                if (review1.UniqueReviewId == uniqueId)
                                {
                                    isAlreadyExist = true;

                                    review1.ProductId = reviewParsedData.ProductId;
                                    review1.ReviewRatingPoints = rating;
                                    review1.ReviewRatingPointsPossible = ratingPossible;
                                    review1.ReviewTitle = reviewTitle;
                                    review1.ReviewBodyHtml = reviewText;
                                    review1.ReviewerLocation = reviewerLocation;
                                    review1.ReviewerName = reviewerName;
                                    review1.ReviewDate = ConvertTextToDate(reviewDate);
                                    review1.UsersFoundReviewHelpfulCount = userCount1;
                                    review1.UsersFoundReviewHelpfulSampleCount = userCount2;
                                }
                            }
                        }
                        if (!isAlreadyExist)
                        {
                            ProductReview productReview1 = new ProductReview();
                            productReview1.UniqueReviewId = uniqueId;
                            productReview1.ProductId = reviewParsedData.ProductId;
                            productReview1.ReviewRatingPoints = rating;
                            productReview1.ReviewRatingPointsPossible = ratingPossible;
                            productReview1.ReviewTitle = reviewTitle;
                            productReview1.ReviewBodyHtml = reviewText;
                            productReview1.ReviewerLocation = reviewerLocation;
                            productReview1.ReviewerName = reviewerName;
                            productReview1.ReviewDate = ConvertTextToDate(reviewDate);
                            productReview1.UsersFoundReviewHelpfulCount = userCount1;
                            productReview1.UsersFoundReviewHelpfulSampleCount = userCount2;
                            productReview1.SellerId = seller.RetailerID;
                            productReview1.ProductReviewType = ProductReviewTypes.External;
                            productReview1.ReviewDetailLink = string.Format(url);
                            // Appended for a first-seen key.
                            productReview.Add(productReview1);
                        }
                    }
                    // Case result assigned to ProductReviews.
                    reviewParsedData.ProductReviews = productReview;
                    break;
                // Inline parser for id 3835181. Each review is an article whose class starts with
                // "upc review". Most fields come from data- attributes on it.
                case 3835181:
                    reviewCollectionRegex = new Regex("(?<result><article class=\"upc review.+?</article>)", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                    foundReviews = reviewCollectionRegex.Matches(webData);
                    foreach (Match review in foundReviews)
                    {
                        reviewTextContainer = review.Groups["result"].Value.Trim();

                        // Attribute values are captured up to the next double quote, so an encoded
                        // quote inside a value does not end the capture.
                        reviewerName = SafeCast.GetValue(Regex.Match(reviewTextContainer, "data-user-display_name=\"(?<result>[^\"]+)\"", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value.Trim(), string.Empty);
                        // The date is the machine-readable datetime attribute rather than the
                        // visible text.
                        reviewDate = SafeCast.GetValue(Regex.Match(reviewTextContainer, "<time datetime=\"(?<result>[^\"]+)\">", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value.Trim(), string.Empty);
                        // The rating is the number in the reviewRating span. No try guards the
                        // parse, so a block without it throws out of the method.
                        rating = decimal.Parse(Regex.Match(reviewTextContainer, "<span class=\"rating-value rating-\\d+\" itemprop=\"reviewRating\">(?<result>\\d+)</span>", RegexOptions.IgnoreCase).Groups["result"].Value);
                        ratingPossible = 5;
                        // The title from data-title is entity-decoded, because attribute values
                        // carry encoded characters.
                        reviewTitle = SafeCast.GetValue(Regex.Match(reviewTextContainer, "data-title=\"(?<result>[^\"]+)\"", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value.Trim(), string.Empty);
                        reviewTitle = HttpUtility.HtmlDecode(reviewTitle);

                        // The body from data-description goes through RemoveAllHTML, and no entity
                        // decoding follows.
                        reviewText = SafeCast.GetValue(Regex.Match(reviewTextContainer, "data-description=\"(?<result>[^\"]+)\"", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value.Trim(), string.Empty);
                        reviewText = LocalStoreHelper.RemoveAllHTML(reviewText);

                        // The id is the data-review_id attribute.
                        uniqueId = SafeCast.GetValue(Regex.Match(reviewTextContainer, "data-review_id=\"(?<result>[^\"]+)\"", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value.Trim(), string.Empty);


                        // Only the "yes" vote count is shown, as "(7)".
                        Match didMatch = Regex.Match(reviewTextContainer, "<a class=\"helpful-vote pre_yes js-helpful-vote-link\">\\s*<span>\\((?<result>\\d+)\\)</span>\\s*</a>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                        if (didMatch != null)
                        {
                            try
                            {
                                userCount1 = int.Parse(didMatch.Groups["result"].ToString().Trim());
                            }
                            catch
                            {
                                userCount1 = -1;
                            }
                            try
                            {
                                // Both counts read the same group, so "(7)" stores 7 helpful out
                                // of a sample of 7.
                                userCount2 = int.Parse(didMatch.Groups["result"].ToString().Trim());
                            }
                            catch
                            {
                                userCount2 = -1;
                            }
                        }
                        //To check for the UniqueId
                        isAlreadyExist = false;
                        // Same merge rule keyed on data-review_id.
                        if (productReview != null && productReview.Count >= 1)
                        {
                            foreach (ProductReview review1 in productReview)
                            {
                                if (review1.UniqueReviewId == uniqueId)
                                {
                                    isAlreadyExist = true;

                                    review1.ProductId = reviewParsedData.ProductId;
                                    review1.ReviewRatingPoints = rating;
                                    review1.ReviewRatingPointsPossible = ratingPossible;
                                    // reviewTitle was set from data-title above, and
                                    // reviewerLocation is never assigned in this case, so the
                                    // location stays empty.
                                    review1.ReviewTitle = reviewTitle;
                                    review1.ReviewBodyHtml = reviewText;
                                    review1.ReviewerLocation = reviewerLocation;
                                    review1.ReviewerName = reviewerName;
                                    review1.ReviewDate = ConvertTextToDate(reviewDate);
                                    review1.UsersFoundReviewHelpfulCount = userCount1;
                                    review1.UsersFoundReviewHelpfulSampleCount = userCount2;
                                }
                            }
                        }
                        if (!isAlreadyExist)
                        {
                            ProductReview productReview1 = new ProductReview();
                            productReview1.UniqueReviewId = uniqueId;
                            productReview1.ProductId = reviewParsedData.ProductId;
                            productReview1.ReviewRatingPoints = rating;
                            productReview1.ReviewRatingPointsPossible = ratingPossible;
                            productReview1.ReviewTitle = reviewTitle;
                            productReview1.ReviewBodyHtml = reviewText;
                            productReview1.ReviewerLocation = reviewerLocation;
                            productReview1.ReviewerName = reviewerName;
                            productReview1.ReviewDate = ConvertTextToDate(reviewDate);
                            productReview1.UsersFoundReviewHelpfulCount = userCount1;
                            productReview1.UsersFoundReviewHelpfulSampleCount = userCount2;
                            productReview1.SellerId = seller.RetailerID;
                            productReview1.ProductReviewType = ProductReviewTypes.External;
                            productReview1.ReviewDetailLink = string.Format(url);
                            // Appended for a first-seen id.
                            productReview.Add(productReview1);
                        }
                    }
                    // Case result assigned to ProductReviews.
                    reviewParsedData.ProductReviews = productReview;
                    break;
                // Inline parser for id 3835321. A review is a list item whose itemprop starts with
                // "reviews", ending at a "</div>" followed by "</li>".
                case 3835321:
                    reviewCollectionRegex = new Regex("(?<result><li itemprop=\"reviews.+?</div>\\s*</li>)", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                    foundReviews = reviewCollectionRegex.Matches(webData);
                    foreach (Match review in foundReviews)
                    {
                        reviewTextContainer = review.Groups["result"].Value.Trim();

                        // The reviewer is the author strong element.
                        reviewerName = SafeCast.GetValue(Regex.Match(reviewTextContainer, "<strong itemprop=\"author\">(?<result>[^<]+)</strong>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value.Trim(), string.Empty);
                        // The date is the visible text of the time element rather than its
                        // datetime attribute.
                        reviewDate = SafeCast.GetValue(Regex.Match(reviewTextContainer, "<time itemprop=\"datePublished\" datetime=\"[^\"]+\">(?<result>[^<]+)</time>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value.Trim(), string.Empty);
                        // The rating is the ratingValue strong element's digits. No try guards the
                        // parse.
                        rating = decimal.Parse(Regex.Match(reviewTextContainer, "<strong itemprop=\"ratingValue\">(?<result>\\d+)</strong>", RegexOptions.IgnoreCase).Groups["result"].Value);
                        ratingPossible = 5;

                        // The body is the description div up to its first "</div>".
                        reviewText = SafeCast.GetValue(Regex.Match(reviewTextContainer, "<div itemprop=\"description\" class=\"description\">(?<result>.+?)</div>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value.Trim(), string.Empty);
                        reviewText = LocalStoreHelper.RemoveAllHTML(reviewText);

                        // The id is the number in the comment container's id, as in "comment-123".
                        uniqueId = SafeCast.GetValue(Regex.Match(reviewTextContainer, "<div id=\"comment-(?<result>\\d+)\" class=\"comment_container\">", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value.Trim(), string.Empty);

                        //To check for the UniqueId
                        isAlreadyExist = false;
                        // Same merge rule keyed on that number.
                        if (productReview != null && productReview.Count >= 1)
                        {
                            foreach (ProductReview review1 in productReview)
                            {
                                if (review1.UniqueReviewId == uniqueId)
                                {
                                    isAlreadyExist = true;

                                    review1.ProductId = reviewParsedData.ProductId;
                                    review1.ReviewRatingPoints = rating;
                                    review1.ReviewRatingPointsPossible = ratingPossible;
                                    // reviewTitle is never assigned in this case, so it stays
                                    // empty.
                                    review1.ReviewTitle = reviewTitle;
                                    review1.ReviewBodyHtml = reviewText;
                                    review1.ReviewerLocation = reviewerLocation;
                                    review1.ReviewerName = reviewerName;
                                    review1.ReviewDate = ConvertTextToDate(reviewDate);
                                    review1.UsersFoundReviewHelpfulCount = userCount1;
                                    review1.UsersFoundReviewHelpfulSampleCount = userCount2;
                                }
                            }
                        }
                        if (!isAlreadyExist)
                        {
                            ProductReview productReview1 = new ProductReview();
                            productReview1.UniqueReviewId = uniqueId;
                            productReview1.ProductId = reviewParsedData.ProductId;
                            productReview1.ReviewRatingPoints = rating;
                            productReview1.ReviewRatingPointsPossible = ratingPossible;
                            productReview1.ReviewTitle = reviewTitle;
                            productReview1.ReviewBodyHtml = reviewText;
                            productReview1.ReviewerLocation = reviewerLocation;
                            productReview1.ReviewerName = reviewerName;
                            productReview1.ReviewDate = ConvertTextToDate(reviewDate);
                            productReview1.UsersFoundReviewHelpfulCount = userCount1;
                            productReview1.UsersFoundReviewHelpfulSampleCount = userCount2;
                            productReview1.SellerId = seller.RetailerID;
                            productReview1.ProductReviewType = ProductReviewTypes.External;
                            productReview1.ReviewDetailLink = string.Format(url);
                            // Appended for a first-seen id.
                            productReview.Add(productReview1);
                        }
                    }
                    // Case result assigned to ProductReviews.
                    reviewParsedData.ProductReviews = productReview;
                    break;
                // Inline parser for id 3835340. A review is an info callout div, ending at its
                // first "</table>".
                case 3835340:
                    reviewCollectionRegex = new Regex("(?<result><div class=\"bs-callout bs-callout-info\">.+?</table>)", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                    foundReviews = reviewCollectionRegex.Matches(webData);
                    foreach (Match review in foundReviews)
                    {
                        reviewTextContainer = review.Groups["result"].Value.Trim();

                        // The reviewer follows the grey "Review submitted by:" label.
                        reviewerName = SafeCast.GetValue(Regex.Match(reviewTextContainer, "<font color=\"#808080\">Review submitted by:</font>\\s*<b>(?<result>[^<]+)</b>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value.Trim(), string.Empty);
                        // If that label is absent, the name is taken from the heading form
                        // "<title> <i>by</i> <name>", and colons are removed from it.
                        if (string.IsNullOrEmpty(reviewerName))
                        {
                            reviewerName = SafeCast.GetValue(Regex.Match(reviewTextContainer, "</span>\\s*<h4>[^<]+<i>by</i> (?<result>[^<]+)</h4>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value.Trim().Replace(":", string.Empty), string.Empty);
                        }
                        // The location is the text between the grey "from" and "on" labels.
                        reviewerLocation = SafeCast.GetValue(Regex.Match(reviewTextContainer, "<font color=\"#808080\">from</font>(?<result>[^<]+)<font color=\"#808080\">on</font>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value.Trim(), string.Empty);
                        // The date is the text after the grey "on" label up to the end of the row.
                        reviewDate = SafeCast.GetValue(Regex.Match(reviewTextContainer, "<font color=\"#808080\">on</font>(?<result>[^<]+)</td>\\s*</tr>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value.Trim(), string.Empty);
                        // Ordinal suffixes before a comma are removed so the date reads as a plain
                        // day number. For example "3rd," becomes "3," and "21st," becomes "21,".
                        reviewDate = reviewDate.Replace("st,", ",").Replace("nd,", ",").Replace("rd,", ",").Replace("th,", ",");
                        // The rating is the bold text before the grey "rating" label. No try
                        // guards the parse, and the capture allows any non-'<' text, so it must be
                        // numeric.
                        rating = decimal.Parse(Regex.Match(reviewTextContainer, "<font color=\"D90000\"><b>(?<result>[^<]+)</font> <font color=\"808080\">rating</font>", RegexOptions.IgnoreCase).Groups["result"].Value);
                        ratingPossible = 5;

                        // The body is the cell that starts with a quote icon image. The pattern
                        // includes that image's full src text, so a different icon path leaves the
                        // body empty.
                        reviewText = SafeCast.GetValue(Regex.Match(reviewTextContainer, "<td bgcolor=\"#F0FFF0\" class=\"f14verdana\" style=\"color:666666;\"><img src='http://img.customsounds.com/misc/shop/quote_icon_gr.png' border='0' />(?<result>.+?)</td>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value.Trim(), string.Empty);
                        reviewText = LocalStoreHelper.RemoveAllHTML(reviewText);

                        // The key is derived from the name without spaces, the body, and the
                        // location without commas and spaces. Unlike the cases above, the location
                        // here is real data and changes the key.
                        uniqueId = GenerateUniqueReviewIDFromDateAndReviewText(reviewerName.Replace(" ", string.Empty), reviewText, reviewerLocation.Replace(",", string.Empty).Replace(" ", string.Empty));

                        //To check for the UniqueId
                        isAlreadyExist = false;
                        // Same merge rule keyed on the derived id.
                        if (productReview != null && productReview.Count >= 1)
                        {
                            foreach (ProductReview review1 in productReview)
                            {
                                if (review1.UniqueReviewId == uniqueId)
                                {
                                    isAlreadyExist = true;

                                    review1.ProductId = reviewParsedData.ProductId;
                                    review1.ReviewRatingPoints = rating;
                                    review1.ReviewRatingPointsPossible = ratingPossible;
                                    // reviewTitle is never assigned in this case, so it stays
                                    // empty.
                                    review1.ReviewTitle = reviewTitle;
                                    review1.ReviewBodyHtml = reviewText;
                                    review1.ReviewerLocation = reviewerLocation;
                                    review1.ReviewerName = reviewerName;
                                    review1.ReviewDate = ConvertTextToDate(reviewDate);
                                    review1.UsersFoundReviewHelpfulCount = userCount1;
                                    review1.UsersFoundReviewHelpfulSampleCount = userCount2;
                                }
                            }
                        }
                        if (!isAlreadyExist)
                        {
                            ProductReview productReview1 = new ProductReview();
                            productReview1.UniqueReviewId = uniqueId;
                            productReview1.ProductId = reviewParsedData.ProductId;
                            productReview1.ReviewRatingPoints = rating;
                            productReview1.ReviewRatingPointsPossible = ratingPossible;
                            productReview1.ReviewTitle = reviewTitle;
                            productReview1.ReviewBodyHtml = reviewText;
                            productReview1.ReviewerLocation = reviewerLocation;
                            productReview1.ReviewerName = reviewerName;
                            productReview1.ReviewDate = ConvertTextToDate(reviewDate);
                            productReview1.UsersFoundReviewHelpfulCount = userCount1;
                            productReview1.UsersFoundReviewHelpfulSampleCount = userCount2;
                            productReview1.SellerId = seller.RetailerID;
                            productReview1.ProductReviewType = ProductReviewTypes.External;
                            productReview1.ReviewDetailLink = string.Format(url);
                            // Appended for a first-seen key.
                            productReview.Add(productReview1);
                        }
                    }
                    // Case result assigned to ProductReviews.
                    reviewParsedData.ProductReviews = productReview;
                    break;
                // Inline parser for id 3835401. A review is a review-list div closed by the first
                // "</div>" followed by "</div>".
                case 3835401:
                    reviewCollectionRegex = new Regex("(?<result><div class=\"review-list\">.+?</div>\\s*</div>)", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                    foundReviews = reviewCollectionRegex.Matches(webData);
                    foreach (Match review in foundReviews)
                    {
                        reviewTextContainer = review.Groups["result"].Value.Trim();

                        // The reviewer is the bold text in the author div.
                        reviewerName = SafeCast.GetValue(Regex.Match(reviewTextContainer, "<div class=\"author\"><b>(?<result>[^<]+)</b>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value.Trim(), string.Empty);
                        // The date is the text after "on" following the bold name in the same
                        // author div.
                        reviewDate = SafeCast.GetValue(Regex.Match(reviewTextContainer, "<div class=\"author\"><b>[^<]+</b>\\s*on\\s*(?<result>[^<]+)</div>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value.Trim(), string.Empty);
                        // The rating is the single digit in the stars image file name, after
                        // "stars-". No try guards the parse.
                        rating = decimal.Parse(Regex.Match(reviewTextContainer, "<div class=\"rating\"><img src=\"catalog/view/theme/default/image/stars-(?<result>\\d).png", RegexOptions.IgnoreCase).Groups["result"].Value);
                        ratingPossible = 5;

                        // The body is the text div up to its first "</div>".
                        reviewText = SafeCast.GetValue(Regex.Match(reviewTextContainer, "<div class=\"text\">(?<result>.+?)</div>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value.Trim(), string.Empty);
                        reviewText = LocalStoreHelper.RemoveAllHTML(reviewText);

                        // The key is derived from the name, body and location, and the location is
                        // empty in this case.
                        uniqueId = GenerateUniqueReviewIDFromDateAndReviewText(reviewerName.Replace(" ", string.Empty), reviewText, reviewerLocation.Replace(",", string.Empty).Replace(" ", string.Empty));

                        //To check for the UniqueId
                        isAlreadyExist = false;
                        // Same merge rule keyed on the derived id.
                        if (productReview != null && productReview.Count >= 1)
                        {
                            foreach (ProductReview review1 in productReview)
                            {
                                if (review1.UniqueReviewId == uniqueId)
                                {
                                    isAlreadyExist = true;

                                    review1.ProductId = reviewParsedData.ProductId;
                                    review1.ReviewRatingPoints = rating;
                                    review1.ReviewRatingPointsPossible = ratingPossible;
                                    review1.ReviewTitle = reviewTitle;
                                    review1.ReviewBodyHtml = reviewText;
                                    review1.ReviewerLocation = reviewerLocation;
                                    review1.ReviewerName = reviewerName;
                                    review1.ReviewDate = ConvertTextToDate(reviewDate);
                                    review1.UsersFoundReviewHelpfulCount = userCount1;
                                    review1.UsersFoundReviewHelpfulSampleCount = userCount2;
                                }
                            }
                        }
                        if (!isAlreadyExist)
                        {
                            ProductReview productReview1 = new ProductReview();
                            productReview1.UniqueReviewId = uniqueId;
                            productReview1.ProductId = reviewParsedData.ProductId;
                            productReview1.ReviewRatingPoints = rating;
                            productReview1.ReviewRatingPointsPossible = ratingPossible;
                            productReview1.ReviewTitle = reviewTitle;
                            productReview1.ReviewBodyHtml = reviewText;
                            productReview1.ReviewerLocation = reviewerLocation;
                            productReview1.ReviewerName = reviewerName;
                            productReview1.ReviewDate = ConvertTextToDate(reviewDate);
                            productReview1.UsersFoundReviewHelpfulCount = userCount1;
                            productReview1.UsersFoundReviewHelpfulSampleCount = userCount2;
                            productReview1.SellerId = seller.RetailerID;
                            productReview1.ProductReviewType = ProductReviewTypes.External;
                            productReview1.ReviewDetailLink = string.Format(url);
                            // Appended for a first-seen key.
                            productReview.Add(productReview1);
                        }
                    }
                    // Case result assigned to ProductReviews.
                    reviewParsedData.ProductReviews = productReview;
                    break;
                case 3835837:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.iHerb(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 3836328:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.TurntableLabs(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 3838671:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.Heb(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 3838681:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.CA.ShoppersDrugMartCa(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                // Inline parser for id 3846175. A review is the content div with a numeric review
                // id, ending where the bottom body separator div starts.
                case 3846175:
                    reviewCollectionRegex = new Regex("(?<result><div id=\"BVRRDisplayContentReviewID_\\d+?\".+?<div class=\"BVRRSeparator BVRRSeparatorContentBodyBottom\">)", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                    foundReviews = reviewCollectionRegex.Matches(webData);
                    foreach (Match review in foundReviews)
                    {
                        // "\n" pairs and backslashes are removed, as in case 1433194, so escaped
                        // attribute quotes become the plain quotes used below.
                        reviewTextContainer = review.Groups["result"].ToString().Trim().Replace("\\n", string.Empty).Replace("\\", string.Empty);

                        // The id is the number in the content div's id.
                        uniqueId = Regex.Match(reviewTextContainer, "<div id=\"BVRRDisplayContentReviewID_(?<result>\\d+?)\"", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].ToString();
                        Match didMatch = Regex.Match(reviewTextContainer, "<div class=\"BVRRLabel BVRRRatingNormalLabel\">Overall Rating:\u00A0.+? title=\"(?<result>.+?) out of 5\"/>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                        if (didMatch != null)
                        {
                            try
                            {
                                // A missing overall rating leaves the group empty and stores -1.
                                rating = decimal.Parse(didMatch.Groups["result"].ToString());
                            }
                            catch
                            {
                                rating = -1;
                            }
                            ratingPossible = 5;
                        }
                        // The title is the plain text of the title value span.
                        didMatch = Regex.Match(reviewTextContainer, "<span class=\"BVRRValue BVRRReviewTitle\">(?<reviewtitle>[^<]+)</span>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                        if (didMatch != null)
                        {
                            // The title is trimmed but neither decoded nor stripped.
                            reviewTitle = didMatch.Groups["reviewtitle"].ToString().Trim();
                        }
                        // The nickname may be wrapped in a link. "(</a>)*" accepts zero or more
                        // closing link tags before the suffix span.
                        didMatch = Regex.Match(reviewTextContainer, "<span class=\"BVRRNickname\">(?<reviewer>.+?)</span>(</a>)*</span><span class=\"BVRRLabel BVRRUserNicknameSuffix\">", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                        if (didMatch != null)
                        {
                            //reviewer
                            reviewerName = didMatch.Groups["reviewer"].ToString().Trim();
                        }
                        // The location is the text of the location value span before its suffix
                        // span.
                        didMatch = Regex.Match(reviewTextContainer, "</span><span class=\"BVRRValue BVRRUserLocation\">(?<reviewerlocation>.+?)</span><span class=\"BVRRLabel BVRRUserLocationSuffix\">", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                        if (didMatch != null)
                        {
                            //location
                            reviewerLocation = didMatch.Groups["reviewerlocation"].ToString().Trim();
                        }
                        // The date is the text of the date value span.
                        didMatch = Regex.Match(reviewTextContainer, "</span>\\s*<span class=\"BVRRValue BVRRReviewDate\">(?<reviewdate>.+?)</span>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                        if (didMatch != null)
                        {
                            //date
                            reviewDate = didMatch.Groups["reviewdate"].ToString().Trim();
                        }
                        // The body is the review text span up to its first "</span>", so inline
                        // spans inside the text cut it short.
                        didMatch = Regex.Match(reviewTextContainer, "<span class=\"BVRRReviewText\">(?<reviewtext>.+?)</span>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                        if (didMatch != null)
                        {
                            reviewText = didMatch.Groups["reviewtext"].ToString().Trim();
                            reviewText = RemoveNonNeededHtml(reviewText);
                            reviewText = HttpUtility.HtmlDecode(reviewText);
                        }
                        // Reads the "X out of Y found this review helpful." widget. The pattern
                        // includes the widget's nested span classes, and the single digit after
                        // FVLevel varies.
                        didMatch = Regex.Match(reviewTextContainer, "<span class=\"BVDIValue BVDINumber\">(?<usercount1>[0-9]+?)</span><span class=\"BVDISuffix\">out of</span></span> <span class=\"BVDI_FVTotal BVDI_FVLevel\\d\"><span class=\"BVDIValue BVDINumber\">(?<usercount2>[0-9]+?)</span><span class=\"BVDISuffix\">found this review helpful.</span>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                        if (didMatch != null)
                        {
                            try
                            {
                                userCount1 = int.Parse(didMatch.Groups["usercount1"].ToString().Trim());
                            }
                            catch
                            {
                                userCount1 = -1;
                            }
                            try
                            {
                                userCount2 = int.Parse(didMatch.Groups["usercount2"].ToString().Trim());
                            }
                            catch
                            {
                                userCount2 = -1;
                            }
                        }

                        //To check for the UniqueId
                        isAlreadyExist = false;
                        // Same merge rule keyed on the numeric id.
                        if (productReview != null && productReview.Count >= 1)
                        {
                            foreach (ProductReview review1 in productReview)
                            {
                                if (review1.UniqueReviewId == uniqueId)
                                {
                                    isAlreadyExist = true;

                                    review1.ProductId = reviewParsedData.ProductId;
                                    review1.ReviewRatingPoints = rating;
                                    review1.ReviewRatingPointsPossible = ratingPossible;
                                    review1.ReviewTitle = reviewTitle;
                                    review1.ReviewBodyHtml = reviewText;
                                    review1.ReviewerLocation = reviewerLocation;
                                    review1.ReviewerName = reviewerName;
                                    review1.ReviewDate = ConvertTextToDate(reviewDate);
                                    review1.UsersFoundReviewHelpfulCount = userCount1;
                                    review1.UsersFoundReviewHelpfulSampleCount = userCount2;
                                }
                            }
                        }
                        if (!isAlreadyExist)
                        {
                            ProductReview productReview1 = new ProductReview();
                            productReview1.UniqueReviewId = uniqueId;
                            productReview1.ProductId = reviewParsedData.ProductId;
                            productReview1.ReviewRatingPoints = rating;
                            productReview1.ReviewRatingPointsPossible = ratingPossible;
                            productReview1.ReviewTitle = reviewTitle;
                            productReview1.ReviewBodyHtml = reviewText;
                            productReview1.ReviewerLocation = reviewerLocation;
                            productReview1.ReviewerName = reviewerName;
                            productReview1.ReviewDate = ConvertTextToDate(reviewDate);
                            productReview1.UsersFoundReviewHelpfulCount = userCount1;
                            productReview1.UsersFoundReviewHelpfulSampleCount = userCount2;
                            productReview1.SellerId = seller.RetailerID;
                            productReview1.ProductReviewType = ProductReviewTypes.External;
                            productReview1.ReviewDetailLink = string.Format(url);
                            // Appended for a first-seen id.
                            productReview.Add(productReview1);
                        }
                    }
                    // Case result assigned to ProductReviews.
                    reviewParsedData.ProductReviews = productReview;
                    break;
                // Inline parser for id 3846187. A review post div ends after its reviewer_location
                // span and two closing divs.
                case 3846187:
                    reviewCollectionRegex = new Regex("(?<result><div class=\"review_post\">.+?<span class=\"reviewer_location\">[^<]+?</span>\\s*</div>\\s*</div>)", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                    foundReviews = reviewCollectionRegex.Matches(webData);
                    foreach (Match review in foundReviews)
                    {
                        // The same unescaping as the previous case.
                        reviewTextContainer = review.Groups["result"].ToString().Trim().Replace("\\n", string.Empty).Replace("\\", string.Empty);

                        // The rating is the ratingValue span's text, trimmed of trailing
                        // whitespace by the pattern.
                        Match didMatch = Regex.Match(reviewTextContainer, "<div property=\"reviewRating\" typeof=\"rating\"><span property=\"ratingValue\">(?<result>.+?)\\s*</span>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                        if (didMatch != null)
                        {
                            try
                            {
                                rating = decimal.Parse(didMatch.Groups["result"].ToString());
                            }
                            catch
                            {
                                rating = -1;
                            }
                            ratingPossible = 5;
                        }
                        // The title is the review-title span text.
                        didMatch = Regex.Match(reviewTextContainer, "<span class=\"review-title\">\\s*(?<reviewtitle>.+?)\\s*</span>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                        if (didMatch != null)
                        {
                            reviewTitle = didMatch.Groups["reviewtitle"].ToString().Trim();
                        }
                        // The reviewer is the author span inside the title div.
                        didMatch = Regex.Match(reviewTextContainer, "<div class=\"pdp_review_title\"><span property=\"author\">(?<reviewer>.+?)</span></div>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                        if (didMatch != null)
                        {
                            reviewerName = didMatch.Groups["reviewer"].ToString().Trim();
                        }
                        // The location span is also the block's end anchor, so every matched block
                        // has one.
                        didMatch = Regex.Match(reviewTextContainer, "<span class=\"reviewer_location\">(?<reviewerLocation>[^<]+?)</span>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                        if (didMatch != null)
                        {
                            reviewerLocation = didMatch.Groups["reviewerLocation"].ToString().Trim();
                        }
                        // The page shows no date, so the parse date is stored. ToShortDateString
                        // uses the server's current culture, so the text handed to
                        // ConvertTextToDate depends on that setting.
                        reviewDate = DateTime.Now.ToShortDateString();

                        // The body is the reviewBody span inside the reviewer_text div's
                        // paragraph.
                        didMatch = Regex.Match(reviewTextContainer, "<div class=\"reviewer_text\">\\s*<p><span property=\"reviewBody\">(?<reviewtext>.+?)\\s*</span>\\s*</p>\\s*</div>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                        if (didMatch != null)
                        {
                            reviewText = didMatch.Groups["reviewtext"].ToString().Trim();
                            reviewText = RemoveNonNeededHtml(reviewText);
                            reviewText = HttpUtility.HtmlDecode(reviewText);
                        }
                        //uniqueID
                        uniqueId = GenerateUniqueReviewIDFromDateAndReviewText(reviewerName, reviewText, reviewerLocation.Replace(",", string.Empty).Replace(" ", string.Empty));

                        // The key computed just above uses the reviewer name with its spaces kept,
                        // unlike cases 3832471 to 3835401 which remove them, and the location
                        // without commas and spaces.
                        isAlreadyExist = false;
                        // Same merge rule keyed on the derived id.
                        if (productReview != null && productReview.Count >= 1)
                        {
                            foreach (ProductReview review1 in productReview)
                            {
                                if (review1.UniqueReviewId == uniqueId)
                                {
                                    isAlreadyExist = true;

                                    review1.ProductId = reviewParsedData.ProductId;
                                    review1.ReviewRatingPoints = rating;
                                    review1.ReviewRatingPointsPossible = ratingPossible;
                                    review1.ReviewTitle = reviewTitle;
                                    review1.ReviewBodyHtml = reviewText;
                                    review1.ReviewerLocation = reviewerLocation;
                                    review1.ReviewerName = reviewerName;
                                    review1.ReviewDate = ConvertTextToDate(reviewDate);
                                    review1.UsersFoundReviewHelpfulCount = userCount1;
                                    review1.UsersFoundReviewHelpfulSampleCount = userCount2;
                                }
                            }
                        }
                        if (!isAlreadyExist)
                        {
                            ProductReview productReview1 = new ProductReview();
                            productReview1.UniqueReviewId = uniqueId;
                            productReview1.ProductId = reviewParsedData.ProductId;
                            productReview1.ReviewRatingPoints = rating;
                            productReview1.ReviewRatingPointsPossible = ratingPossible;
                            productReview1.ReviewTitle = reviewTitle;
                            productReview1.ReviewBodyHtml = reviewText;
                            productReview1.ReviewerLocation = reviewerLocation;
                            productReview1.ReviewerName = reviewerName;
                            productReview1.ReviewDate = ConvertTextToDate(reviewDate);
                            productReview1.UsersFoundReviewHelpfulCount = userCount1;
                            productReview1.UsersFoundReviewHelpfulSampleCount = userCount2;
                            productReview1.SellerId = seller.RetailerID;
                            productReview1.ProductReviewType = ProductReviewTypes.External;
                            productReview1.ReviewDetailLink = string.Format(url);
                            // Appended for a first-seen key.
                            productReview.Add(productReview1);
                        }
                    }
                    // Case result assigned to ProductReviews.
                    reviewParsedData.ProductReviews = productReview;
                    break;
                // Inline parser for id 3846193. The block pattern is the same as case 348912, but
                // here the id must be numeric, the date is the short date and the body is cleaned
                // and decoded.
                case 3846193:
                    reviewCollectionRegex = new Regex("(?<result><div class=\"row review.+?<span>report inappropriate content</span>)", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                    foundReviews = reviewCollectionRegex.Matches(webData);
                    foreach (Match review in foundReviews)
                    {
                        //0.uniqueId
                        //1.rating
                        //2.reviewtitle
                        //3.reviewer
                        //4.reviewerlocation
                        //5.reviewDate
                        //6.reviewText
                        reviewTextContainer = review.Groups["result"].ToString().Trim().Replace("\\n", string.Empty).Replace("\\", string.Empty);

                        // The report link's id must be digits only here, while case 348912 accepts
                        // any text.
                        uniqueId = Regex.Match(reviewTextContainer, "<span class=\"inappropriate-link hover\" id=\"(?<result>\\d+?)\">", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].ToString();
                        // The rating pattern contains the star image's full absolute path, so only
                        // that exact path and the "_1-1.png" suffix match. Any other image gives
                        // -1.
                        Match didMatch = Regex.Match(reviewTextContainer, "<img class=\"rating-stars\" src=\"http://g-ecx.images-amazon.com/images/G/01/Shopbop/p/pcs/media/images/lnf3/customerReviews/review/stars-orange-(?<result>\\d+?)_1-1.png\"", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                        if (didMatch != null)
                        {
                            try
                            {
                                rating = decimal.Parse(didMatch.Groups["result"].ToString());
                            }
                            catch
                            {
                                rating = -1;
                            }
                            ratingPossible = 5;
                        }
                        didMatch = Regex.Match(reviewTextContainer, "<span class=\"review-title\">\\s*(?<reviewtitle>.+?)\\s*</span>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                        if (didMatch != null)
                        {
                            // Trimmed only.
                            reviewTitle = didMatch.Groups["reviewtitle"].ToString().Trim();
                        }
                        // The reviewer comes from the name div without the profile wrapper that
                        // case 348912 requires.
                        didMatch = Regex.Match(reviewTextContainer, "<div class=\"name\">\\s*(?<reviewer>.+?)\\s*</div>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                        if (didMatch != null)
                        {
                            reviewerName = didMatch.Groups["reviewer"].ToString().Trim();
                        }
                        // The location comes from the location div.
                        didMatch = Regex.Match(reviewTextContainer, "<div class=\"location\">\\s*(?<reviewerLocation>.+?)\\s*</div>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                        if (didMatch != null)
                        {
                            reviewerLocation = didMatch.Groups["reviewerLocation"].ToString().Trim();
                        }
                        // Today's date in the server's short date format, as in case 3846187.
                        reviewDate = DateTime.Now.ToShortDateString();

                        // The body comes from the review-text div, then goes through
                        // RemoveNonNeededHtml and HtmlDecode in that order.
                        didMatch = Regex.Match(reviewTextContainer, "<div class=\"review-text\">\\s*(?<reviewtext>.+?)\\s*</div>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                        if (didMatch != null)
                        {
                            reviewText = didMatch.Groups["reviewtext"].ToString().Trim();
                            reviewText = RemoveNonNeededHtml(reviewText);
                            reviewText = HttpUtility.HtmlDecode(reviewText);
                        }

                        isAlreadyExist = false;
                        // Same merge rule keyed on the numeric report-link id.
                        if (productReview != null && productReview.Count >= 1)
                        {
                            foreach (ProductReview review1 in productReview)
                            {
                                if (review1.UniqueReviewId == uniqueId)
                                {
                                    isAlreadyExist = true;

                                    review1.ProductId = reviewParsedData.ProductId;
                                    review1.ReviewRatingPoints = rating;
                                    review1.ReviewRatingPointsPossible = ratingPossible;
                                    review1.ReviewTitle = reviewTitle;
                                    review1.ReviewBodyHtml = reviewText;
                                    review1.ReviewerLocation = reviewerLocation;
                                    review1.ReviewerName = reviewerName;
                                    review1.ReviewDate = ConvertTextToDate(reviewDate);
                                    review1.UsersFoundReviewHelpfulCount = userCount1;
                                    review1.UsersFoundReviewHelpfulSampleCount = userCount2;
                                }
                            }
                        }
                        if (!isAlreadyExist)
                        {
                            ProductReview productReview1 = new ProductReview();
                            productReview1.UniqueReviewId = uniqueId;
                            productReview1.ProductId = reviewParsedData.ProductId;
                            productReview1.ReviewRatingPoints = rating;
                            productReview1.ReviewRatingPointsPossible = ratingPossible;
                            productReview1.ReviewTitle = reviewTitle;
                            productReview1.ReviewBodyHtml = reviewText;
                            productReview1.ReviewerLocation = reviewerLocation;
                            productReview1.ReviewerName = reviewerName;
                            productReview1.ReviewDate = ConvertTextToDate(reviewDate);
                            productReview1.UsersFoundReviewHelpfulCount = userCount1;
                            productReview1.UsersFoundReviewHelpfulSampleCount = userCount2;
                            productReview1.SellerId = seller.RetailerID;
                            productReview1.ProductReviewType = ProductReviewTypes.External;
                            // The detail link has the "#reviewsArea" anchor appended, unlike the
                            // plain url used by case 348912.
                            productReview1.ReviewDetailLink = string.Format(url + "#reviewsArea");
                            productReview.Add(productReview1);
                        }
                    }
                    // Case result assigned to ProductReviews.
                    reviewParsedData.ProductReviews = productReview;
                    break;

                case 3846182:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.AU.TradetoolsAu(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;

                case 3848170:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.AU.JustToolAu(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                // Two ids share this crawler. Case labels may be grouped in any numeric order.
                case 1575659:
                case 3854485:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.EU.CoolBlue(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 3855317:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.BE.KrefelDutchBe(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 3856577:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.PT.FnacPt(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 3860216:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.OnlineCarStereo(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                // Inline parser for id 3860238, which reads a JSON payload with regexes instead of
                // a JSON parser. Each review object runs from {"id": to the first "}}]}".
                case 3860238:
                    reviewCollectionRegex = new Regex("(?<result>\\{\"id\":.+?\\}\\}\\]\\})", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                    foundReviews = reviewCollectionRegex.Matches(webData);
                    foreach (Match review in foundReviews)
                    {
                        reviewTextContainer = review.Groups["result"].Value.Trim();

                        // The id is the \w+ value after "id": and before a comma, so a quoted
                        // string id does not match.
                        uniqueId = SafeCast.GetValue(Regex.Match(reviewTextContainer, "\"id\":(?<result>\\w+),", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value.Trim(), string.Empty);
                        // The name and date are captured up to the next double quote, followed by
                        // a comma; the title and content may also hold escaped quotes.
                        reviewerName = SafeCast.GetValue(Regex.Match(reviewTextContainer, ",\"display_name\":\"(?<result>[^\"]+)\",", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value.Trim(), string.Empty);
                        // created_at is passed as raw text to ConvertTextToDate.
                        reviewDate = SafeCast.GetValue(Regex.Match(reviewTextContainer, ",\"created_at\":\"(?<result>[^\"]+)\",", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value.Trim(), string.Empty);
                        // The score is the digits after "score":. No try guards the parse.
                        rating = decimal.Parse(Regex.Match(reviewTextContainer, ",\"score\":(?<result>\\d+),", RegexOptions.IgnoreCase).Groups["result"].Value);
                        ratingPossible = 5;

                        reviewTitle = SafeCast.GetValue(Regex.Match(reviewTextContainer, ",\"title\":\"(?<result>(?:[^\"\\\\]|\\\\.)+)\",", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value.Trim(), string.Empty);
                        reviewTitle = HttpUtility.HtmlDecode(reviewTitle);

                        // The content goes through RemoveAllHTML. JSON escapes in it are left as
                        // they are.
                        reviewText = SafeCast.GetValue(Regex.Match(reviewTextContainer, ",\"content\":\"(?<result>(?:[^\"\\\\]|\\\\.)+)\",", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value.Trim(), string.Empty);
                        reviewText = LocalStoreHelper.RemoveAllHTML(reviewText);

                        // The pattern requires "votes_down":0 literally between the two captures,
                        // so a review with any down votes does not match and stores -1 for both
                        // counts. userCount2 is read from user_vote.
                        Match didMatch = Regex.Match(reviewTextContainer, ",\"votes_up\":(?<userCount1>\\d+),\"votes_down\":0,\"user_vote\":(?<userCount2>\\d+),", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                        if (didMatch != null)
                        {
                            try
                            {
                                userCount1 = int.Parse(didMatch.Groups["userCount1"].ToString().Trim());
                            }
                            catch
                            {
                                userCount1 = -1;
                            }
                            try
                            {
                                userCount2 = int.Parse(didMatch.Groups["userCount2"].ToString().Trim());
                            }
                            catch
                            {
                                userCount2 = -1;
                            }
                        }

                        //To check for the UniqueId
                        isAlreadyExist = false;
                        // Same merge rule keyed on the JSON id.
                        if (productReview != null && productReview.Count >= 1)
                        {
                            foreach (ProductReview review1 in productReview)
                            {
                                if (review1.UniqueReviewId == uniqueId)
                                {
                                    isAlreadyExist = true;

                                    review1.ProductId = reviewParsedData.ProductId;
                                    review1.ReviewRatingPoints = rating;
                                    review1.ReviewRatingPointsPossible = ratingPossible;
                                    review1.ReviewTitle = reviewTitle;
                                    review1.ReviewBodyHtml = reviewText;
                                    // reviewerLocation is never assigned in this case, so it stays
                                    // empty.
                                    review1.ReviewerLocation = reviewerLocation;
                                    review1.ReviewerName = reviewerName;
                                    review1.ReviewDate = ConvertTextToDate(reviewDate);
                                    review1.UsersFoundReviewHelpfulCount = userCount1;
                                    review1.UsersFoundReviewHelpfulSampleCount = userCount2;
                                }
                            }
                        }
                        if (!isAlreadyExist)
                        {
                            ProductReview productReview1 = new ProductReview();
                            productReview1.ProductId = reviewParsedData.ProductId;
                            productReview1.UniqueReviewId = uniqueId;
                            productReview1.ReviewRatingPoints = rating;
                            productReview1.ReviewRatingPointsPossible = ratingPossible;
                            productReview1.ReviewTitle = reviewTitle;
                            productReview1.ReviewBodyHtml = reviewText;
                            productReview1.ReviewerLocation = reviewerLocation;
                            productReview1.ReviewerName = reviewerName;
                            productReview1.ReviewDate = ConvertTextToDate(reviewDate);
                            productReview1.UsersFoundReviewHelpfulCount = userCount1;
                            productReview1.UsersFoundReviewHelpfulSampleCount = userCount2;
                            productReview1.SellerId = seller.RetailerID;
                            productReview1.ProductReviewType = ProductReviewTypes.External;
                            productReview1.ReviewDetailLink = string.Format(url);
                            // Appended for a first-seen id.
                            productReview.Add(productReview1);
                        }
                    }
                    // Case result assigned to ProductReviews.
                    reviewParsedData.ProductReviews = productReview;
                    break;
                case 3868466:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.HobbyLobby(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 3868502:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.Wegmans(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 3874910:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.AU.TotalToolsAu(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 3876247:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.SE.NetonnetSe(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 3887263:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.PL.RTVEuroAGDPl(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                // Two ids share this crawler.
                case 463:
                case 3890256:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.Crutchfield(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 3893650:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.Takealot(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                // Inline parser for id 3895946. A review row holds a mainReviewDiv and ends at its
                // "Permalink" link. The pattern requires the space before '=' in "valign =".
                case 3895946:
                    reviewCollectionRegex = new Regex("(?<result><tr valign =\"top\">\\s*<td>\\s*<div class=\"mainReviewDiv.+?Permalink</a>)", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                    foundReviews = reviewCollectionRegex.Matches(webData);
                    foreach (Match review in foundReviews)
                    {
                        reviewTextContainer = review.Groups["result"].Value.Trim();

                        // The reviewer is the bold text in a left-aligned cell.
                        reviewerName = SafeCast.GetValue(Regex.Match(reviewTextContainer, "<td align=\"left\"><b>(?<result>[^<]+)</b></td>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value.Trim(), string.Empty);
                        // The date is the first left-aligned cell whose content has no tag. The
                        // reviewer's cell contains <b>, so [^<]+ skips it and reaches the cell
                        // holding the date.
                        reviewDate = SafeCast.GetValue(Regex.Match(reviewTextContainer, "<td align=\"left\">(?<result>[^<]+)</td>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value.Trim(), string.Empty);
                        // The title is the h1 text followed by a "<br/>" in the full-width cell,
                        // and it is entity-decoded.
                        reviewTitle = SafeCast.GetValue(Regex.Match(reviewTextContainer, "<td width=\"100%\">\\s*<h1>(?<result>.+?)</h1>\\s*<br/>\\s*</td>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value.Trim(), string.Empty);
                        reviewTitle = HttpUtility.HtmlDecode(reviewTitle);

                        // The body is the fixed-width cell's content up to two "<br/>" tags, with
                        // the markup removed.
                        reviewText = SafeCast.GetValue(Regex.Match(reviewTextContainer, "<tr>\\s*<td width=\"700px\">(?<result>.+?)<br/><br/>\\s*</td>\\s*</tr>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value.Trim(), string.Empty);
                        reviewText = LocalStoreHelper.RemoveAllHTML(reviewText);
                        // The id is the ReviewId attribute, which the page writes with spaces
                        // around '='.
                        uniqueId = SafeCast.GetValue(Regex.Match(reviewTextContainer, "<div class=\"mainReviewDiv\" ReviewId = \"(?<result>[^\"]+)\" >", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups["result"].Value.Trim(), string.Empty);

                        // Reads "<b>X</b> of <b>Y</b>" in the Helpful_Vote div, followed by "users
                        // found this review helpful". The unescaped '.' accepts any character.
                        Match didMatch = Regex.Match(reviewTextContainer, "<div class=\"Helpful_Vote\" style =\"display:inline-block;\">\\s*<b>(?<userCount1>\\d+)</b> of <b>(?<userCount2>\\d+)</b>\\s*</div>\\s*users found this review helpful .\\s*</div>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                        if (didMatch != null)
                        {
                            try
                            {
                                userCount1 = int.Parse(didMatch.Groups["userCount1"].ToString().Trim());
                            }
                            catch
                            {
                                userCount1 = -1;
                            }
                            try
                            {
                                userCount2 = int.Parse(didMatch.Groups["userCount2"].ToString().Trim());
                            }
                            catch
                            {
                                userCount2 = -1;
                            }
                        }

                        isAlreadyExist = false;
                        // Same merge rule keyed on ReviewId.
                        if (productReview != null && productReview.Count >= 1)
                        {
                            foreach (ProductReview review1 in productReview)
                            {
                                if (review1.UniqueReviewId == uniqueId)
                                {
                                    isAlreadyExist = true;

                                    review1.ProductId = reviewParsedData.ProductId;
                                    // rating and ratingPossible are never assigned in this case,
                                    // so every entry stores 0 out of 0.
                                    review1.ReviewRatingPoints = rating;
                                    review1.ReviewRatingPointsPossible = ratingPossible;
                                    review1.ReviewTitle = reviewTitle;
                                    review1.ReviewBodyHtml = reviewText;
                                    review1.ReviewerLocation = reviewerLocation;
                                    review1.ReviewerName = reviewerName;
                                    review1.ReviewDate = ConvertTextToDate(reviewDate);
                                    review1.UsersFoundReviewHelpfulCount = userCount1;
                                    review1.UsersFoundReviewHelpfulSampleCount = userCount2;
                                }
                            }
                        }
                        if (!isAlreadyExist)
                        {
                            ProductReview productReview1 = new ProductReview();
                            productReview1.ProductId = reviewParsedData.ProductId;
                            productReview1.UniqueReviewId = uniqueId;
                            productReview1.ReviewRatingPoints = rating;
                            productReview1.ReviewRatingPointsPossible = ratingPossible;
                            productReview1.ReviewTitle = reviewTitle;
                            productReview1.ReviewBodyHtml = reviewText;
                            productReview1.ReviewerLocation = reviewerLocation;
                            productReview1.ReviewerName = reviewerName;
                            productReview1.ReviewDate = ConvertTextToDate(reviewDate);
                            productReview1.UsersFoundReviewHelpfulCount = userCount1;
                            productReview1.UsersFoundReviewHelpfulSampleCount = userCount2;
                            productReview1.SellerId = seller.RetailerID;
                            productReview1.ProductReviewType = ProductReviewTypes.External;
                            productReview1.ReviewDetailLink = string.Format(url);
                            // Appended for a first-seen id.
                            productReview.Add(productReview1);
                        }
                    }
                    // Case result assigned to ProductReviews.
                    reviewParsedData.ProductReviews = productReview;
                    break;
                case 3919255:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.BR.RiHappyBr(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;

                case 3942503:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.PlumbersStock(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 3984811:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.DE.GaleriaKaufhofDe(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 3984832:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.DE.MyToysDe(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 4002534:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.Chewy(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 4100303:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.UK.OcadoUK(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 4100307:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.UK.MorrisonsUK(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 4119952:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.RU.MyToysRu(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 4119971:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.FR.KingJouetFr(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 4120051:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.DE.BabyMarktDe(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 4120135:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.FR.LaGrandeRecreFr(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 4120157:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.IN.FirstCryIn(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 4120163:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.DE.RealDe(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 4120977:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.ES.ToysRUsEs(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 4120983:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.ES.JuguetilandiaEs(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 4121022:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.ES.AlmacenesJuguentesRiveraEs(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 4121028:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.ES.DrimEs(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 4172714:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.Swanson(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 4180686:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.CA.KmsToolsCa(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 4185949:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.AU.KmartAU(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 4190147:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.MaxTool(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 4191490:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.AU.KoganAu(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 4295755:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.TR.EbebekTr(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 4295756:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.TR.JokerTR(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 4297702:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.PL.AsplanetaPl(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 4293948:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.PL.AnbPl(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 4295837:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.TR.PanelTr(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 4296464:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.TR.CarrefourTR(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 4296465:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.TR.ToyzzshopTr(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 4296579:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.GR.ToysShopGr(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;

                case 4299993:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.PL.DladzieciacskaPl(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 4309312:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.NL.BlokkerNl(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 4297703:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.PL.KropkiPl(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 4297705:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.PL.SmykPl(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 4297706:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.PL.EmpikPl(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;

                case 4299922:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.FR.LeroyMerlinFr(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 4299942:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.PL.KrolestwoDzieciPl(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 4300006:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.PL.CzasZabawyPl(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 4320894:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.DE.BaurDe(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 4300992:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.DE.MifusDe(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 4309288:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.NL.FonqNl(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 4367857:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.IT.ToysCenterIt(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 4367862:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.IT.ChegoichiIt(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 4371143:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.MastermindToysCa(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 4381760:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.UK.AoUkRc(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 4381868:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.BE.BolBe(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 4386375:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.KR.AuctionKr(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;

                // Two ids share a crawler from the US namespace. It differs from the
                // common-provider read-service crawler used by the next group.
                case 7045:
                case 988887:
                        reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.PowerReviewsReadService(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                // These ids share the common-provider read-service crawler.
                case 841:
                case 286263:
                case 336703:
                case 1002019:
                case 1315867:
                case 1433130:
                case 1622529:
                case 4003403:
                case 4304682:
                case 6966255:
                case 13218062:
                case 13745629:
                case 14184587:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.CommonReviewProviders.PowerReviewsReadServiceB2C(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 4297696:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.PL.MallPl(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 4386366:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.KR.GmarketKR(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;

                case 4428037:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.FullSource(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 4486985:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.PetSuppliesPlus(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 4554387:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.HeartlandVetSupply(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 4556056:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.CA.WayfairCA(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 4569850:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.CA.TscStoresCa(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 4588244:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.DE.TeddyToysDe(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 4588250:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.DE.WeltbildDe(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 4858034:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.SummitRacing(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 4918989:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.JcWhitney(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 4918990:
                    // This constructor also receives productReview, the list declared at the top,
                    // which is still empty when this case runs. Every other crawler is built
                    // without it.
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.AutoTruckToys(webData, seller, productReview, url, reviewParsedData.ProductId);
                    // Whatever Parse returns replaces ProductReviews, as in the other delegating
                    // cases.
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 4919048:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.AutoAnything(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 4919089:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.RealTruck(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 4956996:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.DE.HagebauDe(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 4990811:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.Denon(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 4979602:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.UK.ChemistDirectUk(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 5026081:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.PL.MegamediaPl(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 5029463:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.PL.AbcPl(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 5029425:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.PL.SklepNarzedziaPl(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 5060007:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.PL.EmagPL(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 5026102:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.PL.JastePl(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 5042119:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.UK.TescoGroceriesUk(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 5064338:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.SoundDistributors(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 5100028:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.GR.KotsovolosGr(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 5100178:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.GR.MediaMarktGr(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 5113044:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.CA.TheKiddiesStoreCA(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 5114569:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.Starpower(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 5115535:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.UK.ShaversUK(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 5118826:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.PowerEquipmentDirect(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;

                case 5200440:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.FR._1001CouchesFr(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 5221267:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.RU.DetmirRu(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 5245735:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.CA.SnuggleBugzCa(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 5248128:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.Atwoods(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 5280139:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.NorwallPowerSystems(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 5302462:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.PetMountain(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 5548736:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.CH.MigrosElectronicsCh(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 5549112:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.PCPCH(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 5573974:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.TR.HepsiburadaTr(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 5607542:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.GroomersChoice(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 5850865:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.BatteryStuff(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 5850869:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.BatteryMart(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 5850906:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.AudioAdvice(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 5890008:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.FiveStar(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 5906974:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.DriveInAutosound(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 6011112:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.CountryMax(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 6020601:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.ThriveMarket(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 6075234:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.NL.FiftyFiveNL(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;

                case 6124151:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.IT.GiochiamoIT(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 6126372:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.IT.ArsludicaIt(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 6198822:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.TR.TrendyolTr(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 6418995:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.AU.GodfreysAu(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 6146400:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.PL.AltoPl(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 6185845:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.WebstaurantStore(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 6194186:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.TR.UtkonosRu(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 6194195:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.WildberriesRu(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 6357899:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.FirstAlertStore(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 6380716:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.PureOpticsLed(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 6385990:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.SA.SouqSA(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 6418976:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.SE.HornbachSe(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 6418985:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.DK.BilkaDk(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 6447104:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.CA.ValueValetCA(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 6451823:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.Houzz(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 6477878:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.CH.GalaxusCh(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 6484016:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.SE.ClasOhlsonSe(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 6774492:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.IE.CurrysIe(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 6774488:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.IE.ArgosIe(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 6896414:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.OjCommerce(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 6906614:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.RU.TmallRu(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 6907761:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.CA.PetmaxCa(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 6912197:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.JoshsFrogs(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 7014776:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.NL.PleinNl(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 7328688:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.DE.EuraponDe(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 7343002:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.AE.LuLuAe(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 7342685:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.AE.MumzworldAe(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 7351709:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.Runnings(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 7503390:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.RepublicWireless(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 7692982:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.GrizzlyIndustrial(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 7609868:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.RU.OneTwoThreeRu(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 7722181:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.NL.InternetToysNl(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 7577964:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.RU.OnNoRu(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 7578780:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.RU.KomuRu(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 7579566:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.NO.KomplettBedriftNo(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 7725420:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.NL.TreinenParadijs(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 7847322:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.SA.MumzworldSa(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 7887729:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.RU.NetworkLaboratoryRu(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 7887534:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.IN.EssgiIn(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 7887787:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.RU.PozitronicaRu(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 7936962:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.TR.BabyMallTr(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 8315387:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.FR.EShopGr(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 8360282:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.NationalApplianceWharehouse(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 8477366:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.DE.HifiReglerDe(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 8477363:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.DE.MediaAtHomeDe(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 8477463:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.DE.HeimkinoraumDe(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 8581110:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.IN.APCEstorewaleIN(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 9020791:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.DE.HiFiimHinterhofDe(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 9020358:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.DE.HeimkinoDe(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 9447320:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.UK.MenKindUk(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 9512134:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.DE.NettoDe(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 9750457:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.SA.LuluSa(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 10026457:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.ES.ToysManiaticEs(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;

                case 10411136:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.DE.ThomasElectronicDe(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 10621558:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.JP.RakutenBooksJp(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 11216848:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.JP.HeathcotesNz(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 11370796:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.IT.PaladintrueIt(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 11488240:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.CA.AnimalerieDynoCa(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 11490903:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.CA.PetFoodNMoreCa(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 11509805:
                    // The same common-provider crawler type as case 836. The id is listed
                    // separately and could have been grouped with it.
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.CommonReviewProviders.ProductReviewsShopifyCDN(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 11583938:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.CA.GoodnessMeCa(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 11708264:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.UK.CurrentBodyUk(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 11922604:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.CA.GareGamelleCa(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 11924446:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.NL.AELAnimauxenLigneCA(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 11969857:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.BE.CentralpointBE(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 11969963:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.BE.FiveBe(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 11971363:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.NL.RoutershopNL(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 11978625:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.NL.ParadigitBE(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 11990079:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.BE.WehkampBE(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 12007640:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.PioneerApplianceCo(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 12007655:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.Rosners(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 12008080:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.RicesApplianceTV(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 12112514:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.BE.DustinHomeBe(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 12128970:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.BillSmith(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 12129047:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.MX.MercadoLibreMX(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 12276191:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.PL.HulaHopPl(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 12276715:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.PL.BabyHitPl(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 12337988:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.SonyDirect(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 12370980:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.CO.LocatelCO(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 12370982:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.CO.TiendasMetroCo(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 12402157:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.CL.SalcobrandCL(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 12508800:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.GooGone(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 12763751:
                    // A third id for the same common-provider crawler type as cases 836 and
                    // 11509805.
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.CommonReviewProviders.ProductReviewsShopifyCDN(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 12950102:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.ES.Cadena88Es(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;

                case 12951150:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.ChuckandDons(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 12957801:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.SA.ExtraSa(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 12957914:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.SA.XciteSa(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 12957948:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.SA.AbdulwahedSa(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 13018038:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.EG.SouqEg(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;

                case 13292761:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.MX.CroqueteroMx(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;

                case 13311422:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.FR.MaxiToysFr(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;

                case 13347983:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.JackLinks(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;

                case 13585576:
                    // Built by its bare class name, which the compiler resolves through the
                    // namespace using directives at the top of the file. Removing one of those
                    // directives breaks this line.
                    reviewCrawler = new DeckerAndSons(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;

                case 13764676:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.CA.KibbleCa(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;

                case 13824715:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.KimballAppliance(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;

                case 13826437:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.DickVanDykeInc(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;

                case 13866545:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.NO.BauhausNo(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 14763130:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.CA.AvShopCa(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 14324961:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.FR.ProphotFr(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;

                case 14947421:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.SG.LazadaSg(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;

                case 1504617:
                    // This id uses the shared JSON crawler of the large first group, although it
                    // is listed here on its own.
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.CommonReviewProviders.BazaarVoiceJson(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 15096111:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.Babylist(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 14763069:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.AU.VideoguysAu(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 15142060:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.OnlyNaturalPet(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 15159568:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.NaturalPawz(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 15160399:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.HollywoodFeed(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 15133508:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.NZ.ChemistWarehouseNz(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 15141580:
                    // Another crawler referenced by its bare class name through the using
                    // directives.
                    reviewCrawler = new MarvimundoEs(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 15167226:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.CA.CanadianPetConnectionCa(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 15661565:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.DE.ApoRotDe(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 15662499:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.DE.DelmedDe(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 15664120:
                    // Bare class name resolved through the imported namespaces.
                    reviewCrawler = new MyCareDe(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 15695785:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.DE.ApodiscounterDe(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 15692467:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.DE.ApoNeoDe(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 15695576:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.DE.VolksversandDe(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 15695595:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.DE.MedpexDe(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 15695580:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.DE.ShopApothekeDe(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 15695619:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.DE.MedikamenteperKlickDe(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 15979876:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.ES.AliExpressEs(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 15883442:
                    // Bare class name, like the cases just above.
                    reviewCrawler = new DuggansServiceAndAppliance(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 15695647:
                    // Bare class name resolved through the imported namespaces.
                    reviewCrawler = new MediherzDe(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 15695704:
                    // Bare class name resolved through the imported namespaces.
                    reviewCrawler = new ApotalDe(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 15713531:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.GlitterGirls(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 16011030:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.PureFormulas(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;

                case 16177839:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.NZ.TheToolShedNz(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 16534397:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.Senior(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 16607788:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.IT.ShopFarmaciaIt(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 16883235:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.UK.EngweldUk(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 17459899:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.GR.MarkCenterGr(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 17484465:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.RU.YandexMarketRu(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 17491392:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.KullySupply(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;

                case 17780450:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.CA.Better1ca(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 17807216:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.AE.SharafDGAe(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 17923418:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.IT.AgriEuroIt(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                // Listed among much larger ids. Case order has no effect on dispatch, so this id
                // is found by value like any other.
                case 1984733:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.NorthernSafetyAndIndustrial(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 19548843:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.Corro(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 19692720:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.Tomlinsons(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 20216884:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.TR.MucitPandaTr(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 20415266:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.BlueSkyOutdoorLiving(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;

                case 20801114:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.PetProSupplyCo(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 20801120:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.CleanFreak(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 20801125:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.CeilBlue(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 22038943:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.SG.CellarbrationsSg(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 22081595:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.AR.EmamaAr(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 22309468:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.MY.JayaGocerMy(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;

                case 22311723:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.MY.WatsonsMy(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;

                case 22571267:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.PL.SegerPl(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;

                case 22830532:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.UA.MakeupUa(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;

                case 22841347:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.CgApplianceInc(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;

                case 22845001:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.EuNatural(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;

                case 22874236:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.Penetrex(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;

                case 23020895:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.CH.MigrosCh(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;

                case 23061918:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.PL.AptekaInternetowaRosaPl(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;

                case 23339220:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.Lofta(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;

                case 23372942:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.PittsburghWaterCooler(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
                case 24161037:
                    reviewCrawler = new WeldeMex.WelleRix.ReviewCrawlers.US.QantasStoreAu(webData, seller, url, reviewParsedData.ProductId);
                    reviewParsedData.ProductReviews = reviewCrawler.Parse();
                    break;
            }

            // The caller gets back the object it passed in, with ProductReviews set by the
            // matching case, or unchanged when no case matched.
            return reviewParsedData;
        }
    }
}
