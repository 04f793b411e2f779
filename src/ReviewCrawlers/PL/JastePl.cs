using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using WeldeMex.WelleRix.Types;
using WeldeMex.PSCommonLib.Types;

namespace WeldeMex.WelleRix.ReviewCrawlers.PL
{
    //<table class="table_vote">
	//<tbody><tr>
	//<td class="left">opis</td>
	//<td class="right">2</td>
	//</tr>
	//<tr>
	//<td class="left">cecha1</td>
	//<td class="right">6</td>
	//</tr>
	//<tr>
	//<td class="left">cecha2</td>
	//<td class="right">4</td>
	//</tr>
	//<tr>
	//<td class="left">cecha3</td>
	//<td class="right">4</td>
	//</tr>
	//<tr>
	//<td class="left">cecha4</td>
	//<td class="right">6</td>
	//</tr>
	//<tr>
	//<td class="left">Średnia ocena: <strong>4.4</strong></td>
	//<td class="right"><p>Autor: <span>...</span></p>
	//<p>Oceniany przedmiot: <span><a href="..." title="Piekarnik 14 funkcji">Piekarnik Beko WMB-614443 CX</a></span></p>
	//<p>Data: <span>16 z 22 rekomendują<img src="/ui/2010/img/ocena-opinii-pomocna.png"></span></p></td>
	//</tr>
	//</tbody></table>
	//<div>Polecam ten produkt jak najbardziej. 
	//Naprawdę można za tą cenę dostać naprawdę świetny produkt. :)
	//I chociaż ze skomplikowanymi funkcjami nie za długo mam doczynienia, to obsługa jest prosta, a co za tym idzie &#8211; szybko opanuję sztukę gotowania na tym piekarniku ;)
	//Dodatkowo nie wymaga aż zbyt wiele prądu.
	//Działa naprawdę ciekawie jeżeli chodzi o funkcję &#8216; termoobieg&#8217;, chociaż zauważyłam że lubi lekko przypalić co i rusz  :(
	//Jednak wpływ na to mogą mieć również czynniki zewnętrzne, a nie sprawa piekarnika jako całości.
	//Ogólnie jestem zadowolona.
	//Inne marny kiedys korzystaja ze starej duzej maszynki pieca, ale ja chcialam mniejszy i kupilam.
	//<div class="ad-Boss" id="ForYou"><div class="margin-top">&nbsp;</div><strong>CO PIECZECIE W PIEKARNIKU A BETONIARKI?</strong></div>
	//<div class="margin-top">&nbsp;</div>
	//Uwagi recenzentów: <span class="opinion-rating-list opinion-rating-negative"><span class="opinion-rating-title">droga naprawa</span></span><span class="opinion-rating-list opinion-rating-negative"><span class="opinion-rating-title">kiepska instrukcja obsługi</span></span>
	//<div class="clear">&nbsp;</div><!-- /tag -->&nbsp;</div>
    //</div>
    //</div>




    internal class JastePl : AbstractReviewCrawler
    {
        public JastePl(string webData, Retailer seller, string url, int plpId) : base(webData, seller, url, plpId)
        {
        }

        public override List<ProductReview> Parse()
        {
            webData = Regex.Replace(webData, @"\n", "");
            // retrieve reviews
            MatchCollection reviews =
                Regex.Matches(webData,
                              @"<table class=""table_vote"".+?</table>(?:\s*<div>[^<]*)?",
                              RegexOptions.IgnoreCase | RegexOptions.Singleline);

            foreach (Match m in reviews)
            {
                // get unique content of single review
                var review = m.Value.Trim();

                var productReview = new ProductReview
                    {
                        ProductId = plpId,
                        ReviewDetailLink = url,
                        ProductReviewType = ProductReviewTypes.IsInternetWeb,
                        SellerId = seller.RetailerID,
                        ReviewRatingPointsPossible = 6,
                        ReviewRatingPoints =
                            decimal.TryParse(Regex.Match(review,
                                                         @"rednia ocena: <strong>(?<result>[^<]+)</strong></td>",
                                                         RegexOptions.IgnoreCase | RegexOptions.Singleline)
                                                 .Groups["result"].Value, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal foundRatingPoints)
                                ? foundRatingPoints
                                : 0,
                        ReviewTitle =
                            Regex.Match(review, @"<p>Autor: <span>(?<result>[^<]+)</span>",
                                        RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                        ReviewBodyHtml =
                            parseManager.CleanRemoveHtmlTags(
                                                             Regex.Match(review,
                                                                         @"</table>\s*<div>(?<result>[^<]+)",
                                                                         RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value),
                        ReviewDate =
                            DateTime.Parse(Regex.Match(review, @"Data: <span>[^\,]+(?<result>[^<]+)</span>",
                                                       RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value,
                                           new CultureInfo("pl-PL")),
                        ReviewerName =
                            Regex.Match(review, @"<p>Autor: <span>(?<result>[^<]+)</span>",
                                        RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["result"].Value.Trim()
                    };
                productReview.UniqueReviewId =
                    Regex.Replace($"{productReview.ReviewerName}{productReview.ReviewDate}", @"[\W\s]+", "");
                if (_productReviews.All(x => x.UniqueReviewId != productReview.UniqueReviewId))
                {
                    _productReviews.Add(productReview);
                }
            }

            return _productReviews;
        }
    }
}
