/*
 * Scrapes opinion blocks from an HTML product page; each block runs from an opinion-item div to
 * the first vote-yes-off id after it. From each block, the numeric part of the opinion id becomes
 * the unique review id. Title, nickname, date, first body paragraph, helpful votes and a star bar
 * width are also read. The width is a percentage, so ratings are stored out of 100. Reviews join
 * the inherited _productReviews list only when their id is new.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.PL
{
    //<div class="opinion-item" id="opinion-865375">
    //<div class="opinion-header clearfix">
    //<!-- BUGFIX TW-335 zmieniono span#ads-opinion-pros na div#ads-opinion-pros -->
    //<div class="opinion-title">nowy odkurzacz bez worka</div>
    //<div class="opinion-author"><div class="opinion-nick">...</div><div class="opinion-date">09.07.2016, 21:45</div></div>
    //<div class="opinion-plus">
    //<div class="opinion-plus-label">Plusy:</div>
    //<div class="opinion-plusminus-item">Lekki</div>
    //<div class="opinion-plusminus-item">Filtry</div>
    //</div>
    //</div>
    //<div class="opinion-body clearfix">
    //<div class="stars-wrapper"><div class="stars-rating-item-name">Jakość :</div><div class="stars-rating js-opinion-stars " title="2 z 5">
    //<div><span style="width:40%;"></span></div></div>
    //<input type="hidden" id="opinion-rate-65375-QUALITY" name="opinion-rate-65375-QUALITY" value="2"></div>
    //<div class="opinion-text js-opinion-text" data-max-length="500"><p>Dokładnie spełnia moje oczekiwania</p></div>
    //<div class="opinion-helpful-section clearfix">
    //<div class="opinion-helpful">
    //<span class="opinion-helpful-number">Czy ta opinia była pomocna?</span>
    //</div>
    //<div class="clear">&nbsp;</div>
    //</div>
    //</div>
    //<div class="opinion-footer clearfix">

    //</div>
    //</div>
    internal class RTVEuroAGDPl : AbstractReviewCrawler
    {
        public RTVEuroAGDPl(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
        {
        }

        public override List<ProductReview> Parse()
        {
            // Lazy matching ends each block at the nearest vote-yes-off id that follows its
            // opinion-item div.
            var ratings = System.Text.RegularExpressions.Regex.Matches(webData, @"div class=""opinion-item"" id=""opinion.+?id=""vote-yes-off", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            foreach (Match m in ratings)
            {
                var rating = m.Value;
                // The date keeps only the text before the first comma, so the time after it is
                // dropped, and is parsed with Polish culture rules; an unreadable date throws. The
                // helpful count is the yes votes, and the sample count adds the no votes: (7) yes
                // and (2) no give 7 of 9. If the no count is missing, the sample count equals the
                // yes count.
                var review = new ProductReview
                {
                    ProductId = plpId,
                    SellerId = seller.RetailerID,
                    ReviewDetailLink = url,
                    UniqueReviewId = Regex.Match(rating, @"class=""opinion-item"" id=""opinion-(?<result>[\d\.]+)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewTitle = Regex.Match(rating, @"div class=""opinion-title"">\s*(?<result>[^<]+)<", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewerName = Regex.Match(rating, @"div class=""opinion-nick"">\s*(?<result>[^<]+)<", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewDate = DateTime.Parse(Regex.Match(rating, @"div class=""opinion-date"">\s*(?<result>[^,]+),", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, new CultureInfo("pl-PL")),
                    ReviewBodyHtml = Regex.Match(rating, @"class=""opinion-text js-opinion-text"" data-max-length=""[^""]+"">\s*<p>(?<result>[^<]+)</p>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                    ReviewRatingPointsPossible = 100,
                    ProductReviewType = ProductReviewTypes.IsInternetWeb,
                    UsersFoundReviewHelpfulCount = int.TryParse(Regex.Match(rating, @"opinion-helpful-yes-number"">\((?<result>\d+)\)<", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out int r) ? r : 0,
                    UsersFoundReviewHelpfulSampleCount = int.TryParse(Regex.Match(rating, @"opinion-helpful-no-number"">\((?<result>\d+)\)<", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out int n) ? n + r : r
                };
                // Only the first stars bar in the block is read, and its span width is the rating,
                // so width:40% as in the markup above stores 40 of 100. When no width parses,
                // ReviewRatingPoints keeps its default.
                if (decimal.TryParse(Regex.Match(rating, @"class=""stars-rating js-opinion-stars "" title=""[^""]+"">\s*<div>\s*<span style=""width:(?<result>[\d\.]+)%", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value, out decimal points))
                {
                    review.ReviewRatingPoints = points;
                }
                if (_productReviews.All(x => x.UniqueReviewId != review.UniqueReviewId))
                {
                    _productReviews.Add(review);
                }
            }
            return _productReviews;
        }
    }
}
