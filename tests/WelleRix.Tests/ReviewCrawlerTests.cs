/*
 * Drives ParseManager.ParseExternalProductReviews with literal review pages, either HTML or JSON,
 * and a Retailer whose id selects the crawler. It then checks the reviews appended to a
 * ProductReviewParsedData. Every test goes through Parse, which also checks the common contract:
 * the same data object is returned, the error is empty, and product and seller ids are stamped on
 * each review. AssertReview compares the core fields in one call. PowerReview builds JSON review
 * objects that three tests embed in different envelopes and check with AssertPowerReviews.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;
using WeldeMex.PriteRel.Types;
using WeldeMex.PSCommonLib.Types;
using WeldeMex.WelleRix;
using WeldeMex.WelleRix.Types;
using Xunit;

namespace WelleRix.Tests
{
    /// <summary>Review pages parsed through ParseExternalProductReviews, one crawler per retailer id.</summary>
    public class ReviewCrawlerTests
    {
        /// <summary>
        /// The page address handed to the parser. Reviews are expected to carry it as their
        /// ReviewDetailLink, or with '#reviewsArea' appended for one crawler.
        /// </summary>
        private const string Url = "http://127.0.0.1/product/1";

        public ReviewCrawlerTests()
        {
            // xUnit builds a new instance for each test, so every test starts under the invariant
            // culture. AssertReview formats dates with it, and one theory switches to de-DE for
            // its own run.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        }

        private static List<ProductReview> Parse(int retailerId, string page)
        {
            // ProductId 77 is checked on every returned review below.
            var data = new ProductReviewParsedData { ProductId = 77 };
            var result = new ParseManager().ParseExternalProductReviews(page, new Retailer { RetailerID = retailerId }, data, Url, out string error);
            // The method must return the very object it was given; the reviews accumulate in that
            // object's ProductReviews list.
            Assert.Same(data, result);
            // A successful parse sets the out error to an empty string, not null.
            Assert.Equal(string.Empty, error);
            // Each review must carry the data's product id and the retailer id as its SellerId.
            // Assert.All passes on an empty list, so callers check the count themselves.
            Assert.All(data.ProductReviews, r => { Assert.Equal(77, r.ProductId); Assert.Equal(retailerId, r.SellerId); });
            return data.ProductReviews;
        }

        /// <summary>
        /// Checks id, rating, points possible, title, reviewer name, date and body together. The
        /// date is compared as yyyy-MM-dd text, so any time of day is ignored here.
        /// </summary>
        private static void AssertReview(ProductReview r, string id, decimal rating, decimal possible, string title, string name, string date, string body)
        {
            Assert.Equal(id, r.UniqueReviewId);
            Assert.Equal(rating, r.ReviewRatingPoints);
            Assert.Equal(possible, r.ReviewRatingPointsPossible);
            Assert.Equal(title, r.ReviewTitle);
            Assert.Equal(name, r.ReviewerName);
            Assert.Equal(date, r.ReviewDate.ToString("yyyy-MM-dd"));
            Assert.Equal(body, r.ReviewBodyHtml);
        }

        // Millisecond time stamps as the PowerReviews data gives them: 2020-01-02 and 2021-01-01 UTC.
        private const long Jan2nd2020 = 1577923200000, Jan1st2021 = 1609459200000;

        /// <summary>
        /// Serializes an anonymous object into one review in the shape the JSON envelopes below
        /// hold. ugc_id and internal_review_id are offset from review_id, so the expected id '501'
        /// only comes out if the parser reads review_id. Rating, helpful and notHelpful fill the
        /// metrics block.
        /// </summary>
        private static string PowerReview(int id, string headline, string comments, string nickname, string location, long created, int rating, int helpful, int notHelpful)
        {
            return JsonConvert.SerializeObject(new
            {
                ugc_id = id + 1000, legacy_id = 0, review_id = id, internal_review_id = id + 5,
                details = new { comments, headline, nickname, properties = new object[0], location, created_date = created, updated_date = created },
                badges = new { is_verified_buyer = true },
                metrics = new { helpful_votes = helpful, not_helpful_votes = notHelpful, rating, helpful_score = 10 },
                media = new object[0]
            });
        }

        /// <summary>
        /// Two fixed reviews shared by the three tests that use AssertPowerReviews; the second has
        /// the location 'undisclosed' and no votes.
        /// </summary>
        private static readonly string[] PowerReviews =
        {
            PowerReview(501, "Sharp", "Cuts \"clean\"", "Kim", "Denver, CO", Jan2nd2020, 5, 3, 1),
            PowerReview(502, "Poor", "Dull", "Lee", "undisclosed", Jan1st2021, 2, 0, 0)
        };

        /// <summary>
        /// Expects exactly the two PowerReviews entries, in order, on a five-point scale, with
        /// dates taken from the millisecond time stamps.
        /// </summary>
        private static void AssertPowerReviews(List<ProductReview> reviews)
        {
            Assert.Equal(2, reviews.Count);
            AssertReview(reviews[0], "501", 5, 5, "Sharp", "Kim", "2020-01-02", "Cuts \"clean\"");
            Assert.Equal("Denver, CO", reviews[0].ReviewerLocation);
            // Converting to UTC lets the check pass whether the parsed value is held as local time
            // or as UTC.
            Assert.Equal(new DateTime(2020, 1, 2, 0, 0, 0, DateTimeKind.Utc), reviews[0].ReviewDate.ToUniversalTime());
            Assert.Equal(3, reviews[0].UsersFoundReviewHelpfulCount);
            AssertReview(reviews[1], "502", 2, 5, "Poor", "Lee", "2021-01-01", "Dull");
            Assert.Equal(new DateTime(2021, 1, 1, 0, 0, 0, DateTimeKind.Utc), reviews[1].ReviewDate.ToUniversalTime());
            // The location 'undisclosed' is expected to come out as an empty string.
            Assert.Equal(string.Empty, reviews[1].ReviewerLocation);
        }

        [Fact]
        public void SchemaOrgJsonLdReviewsAreReadAndDeduplicated()
        {
            // review1 appears twice on the page: once inside the Product's review array and once
            // as its own ld+json script. Its body holds a <b> tag.
            string review1 = "{\"@type\":\"Review\",\"@id\":\"rev-1\",\"author\":{\"@type\":\"Person\",\"name\":\"Ann\"},\"datePublished\":\"2021-03-04\",\"name\":\"Solid\",\"reviewBody\":\"Works <b>well</b>\",\"reviewRating\":{\"@type\":\"Rating\",\"ratingValue\":5,\"bestRating\":5}}";
            // The last script holds malformed JSON, yet the parse must still succeed with an empty
            // error.
            string page = "<html><head><script type=\"application/ld+json\">{\"@context\":\"https://schema.org\",\"@type\":\"Product\",\"name\":\"Drill\","
                + "\"aggregateRating\":{\"@type\":\"AggregateRating\",\"ratingValue\":\"4\",\"reviewCount\":\"2\"},\"review\":[" + review1
                + ",{\"@type\":\"Review\",\"author\":\"Bob\",\"datePublished\":\"2020-11-12\",\"name\":\"Meh\",\"reviewBody\":\"Too loud\",\"reviewRating\":{\"@type\":\"Rating\",\"ratingValue\":\"2.5\",\"bestRating\":\"10\"}}]}</script>"
                + "<script type=\"application/ld+json\">" + review1 + "</script><script type=\"application/ld+json\">{broken</script></head></html>";

            var reviews = Parse(189, page); // US.Target

            // There are three review objects on the page, but the repeated rev-1 counts once.
            Assert.Equal(2, reviews.Count);
            // The HTML tag is stripped from the body, leaving 'Works well'.
            AssertReview(reviews[0], "rev-1", 5, 5, "Solid", "Ann", "2021-03-04", "Works well");
            // The second review has no @id, a plain-string author and string-typed ratings. Its
            // expected id is the reviewer name followed by the first letter of each body word:
            // 'Bob' plus T and L from 'Too loud'. The rating 2.5 is kept on its own scale of 10.
            AssertReview(reviews[1], "BobTL", 2.5m, 10, "Meh", "Bob", "2020-11-12", "Too loud");
            Assert.All(reviews, r => Assert.Equal(Url, r.ReviewDetailLink));
        }

        [Fact]
        public void SchemaOrgMicrodataReviewsTakeOnlyTheirOwnProperties()
        {
            // The first review nests an itemReviewed Thing and a Person author, each with its own
            // itemprop name, and carries an id attribute. The second has no id and no bestRating,
            // uses a time element, and has a description instead of reviewBody. Decimals are
            // written with commas.
            string page = "<div itemscope itemtype=\"http://schema.org/Product\"><h1 itemprop=\"name\">Hammer</h1>"
                + "<div itemprop=\"review\" itemscope itemtype=\"http://schema.org/Review\" id=\"m1\">"
                + "<div itemprop=\"itemReviewed\" itemscope itemtype=\"http://schema.org/Thing\"><span itemprop=\"name\">Hammer</span></div>"
                + "<span itemprop=\"author\" itemscope itemtype=\"http://schema.org/Person\"><meta itemprop=\"name\" content=\"Jens\"></span>"
                + "<meta itemprop=\"datePublished\" content=\"2022-05-06\">"
                + "<div itemprop=\"reviewRating\" itemscope itemtype=\"http://schema.org/Rating\"><meta itemprop=\"ratingValue\" content=\"4\"><meta itemprop=\"bestRating\" content=\"5,0\"></div>"
                + "<h3 itemprop=\"name\">Gut</h3><p itemprop=\"reviewBody\">Liegt gut in der Hand</p></div>"
                + "<div itemprop=\"review\" itemscope itemtype=\"http://schema.org/Review\"><span itemprop=\"author\">Uta</span>"
                + "<time itemprop=\"datePublished\" datetime=\"2021-01-02\">2. Januar 2021</time>"
                + "<div itemprop=\"reviewRating\" itemscope><span itemprop=\"ratingValue\">3,5</span></div>"
                + "<span itemprop=\"name\">Okay</span><div itemprop=\"description\">Stiel zu kurz</div></div></div>";

            var reviews = Parse(4956996, page); // DE.HagebauDe

            Assert.Equal(2, reviews.Count);
            // The title must be 'Gut', not the nested 'Hammer' or 'Jens'. The id comes from the id
            // attribute, and bestRating '5,0' reads as 5.
            AssertReview(reviews[0], "m1", 4, 5, "Gut", "Jens", "2022-05-06", "Liegt gut in der Hand");
            // With no id, the reviewer name plus the body initials form 'UtaSZK'. '3,5' reads as
            // 3.5, and the missing bestRating gives a scale of 5.
            AssertReview(reviews[1], "UtaSZK", 3.5m, 5, "Okay", "Uta", "2021-01-02", "Stiel zu kurz");
        }

        [Fact]
        public void PowerReviewsJsonReadsReviewObjectsEscapedInAScript()
        {
            // The reviews array lists both PowerReviews and then the first one again, so three
            // objects must give two reviews.
            string json = "{\"results\":[{\"reviews\":[" + string.Join(",", PowerReviews) + "," + PowerReviews[0] + "]}]}";
            // JsonConvert.ToString wraps the JSON as a quoted string literal with escaped quotes,
            // so the review objects have to be read out of an escaped string inside the script.
            string page = "<html><script>window.prData = " + JsonConvert.ToString(json) + ";</script></html>";

            var reviews = Parse(161551, page);

            AssertPowerReviews(reviews);
            // The sample count is helpful plus not-helpful votes: 3 + 1 = 4.
            Assert.Equal(4, reviews[0].UsersFoundReviewHelpfulSampleCount);
            // Reviews read from a script on the page are typed Site.
            Assert.All(reviews, r => Assert.Equal(ProductReviewTypes.Site, r.ProductReviewType));
        }

        [Fact]
        public void PowerReviewsReadServiceB2CReadsTheReviewsOfEachResult()
        {
            // This is a read-service response, with paging and a rollup sitting beside the reviews
            // of each result.
            string page = "{\"name\":\"Reviews\",\"paging\":{\"total_results\":2,\"pages_total\":1},\"results\":[{\"page_id\":\"P1\","
                + "\"rollup\":{\"average_rating\":3.5,\"review_count\":2},\"reviews\":[" + string.Join(",", PowerReviews) + "]}]}";

            var reviews = Parse(841, page);

            AssertPowerReviews(reviews);
            Assert.Equal(4, reviews[0].UsersFoundReviewHelpfulSampleCount);
            // Reviews from this read service are typed ReviewDetailPage.
            Assert.All(reviews, r => Assert.Equal(ProductReviewTypes.ReviewDetailPage, r.ProductReviewType));
        }

        [Fact]
        public void PowerReviewsHtmlReadsBothReviewLayouts()
        {
            // There are two layouts. The first gives a data-reviewId, an itemprop rating and a
            // meta date. The second has no id, carries its rating only in a stars class, and gives
            // its date as text.
            string page = "<div class=\"pr-review-wrap\" data-reviewId=\"701\"><div class=\"pr-review-rating-wrapper\"><div class=\"pr-review-rating\"><span itemprop=\"ratingValue\">4</span>"
                + "<p class=\"pr-review-rating-headline\" itemprop=\"itemReviewed\">Nice lens</p></div><meta itemprop=\"datePublished\" content=\"2019-07-08\"></div>"
                + "<div class=\"pr-review-author\"><p class=\"pr-review-author-name\"><span itemprop=\"author\">Sam</span></p><p class=\"pr-review-author-location\">from <span>Boise, ID</span></p></div>"
                + "<div class=\"pr-review-main-wrapper\"><p class=\"pr-comments\" itemprop=\"description\">Sharp corners</p></div><div class=\"pr-review-helpful-response\"></div></div>"
                + "<div class=\"pr-review-wrap\"><div class=\"pr-review-rating-wrapper\"><div class=\"pr-review-rating\"><div class=\"pr-stars pr-stars-small pr-stars-2-sm\"></div>"
                + "<p class=\"pr-review-rating-headline\">Soft</p></div><div class=\"pr-review-author-date pr-rounded\">3/4/2018</div></div>"
                + "<div class=\"pr-review-author\"><p class=\"pr-review-author-name\"><span>Ted</span></p></div><div class=\"pr-review-main-wrapper\"><p class=\"pr-comments\">Blurry edges</p></div></div>";

            var reviews = Parse(2308068, page);

            Assert.Equal(2, reviews.Count);
            AssertReview(reviews[0], "701", 4, 5, "Nice lens", "Sam", "2019-07-08", "Sharp corners");
            // The text 'from Boise, ID' yields the location without the 'from' prefix.
            Assert.Equal("Boise, ID", reviews[0].ReviewerLocation);
            // The class pr-stars-2-sm gives rating 2, and '3/4/2018' reads month first as March 4.
            // The id is 'Ted' plus the initials of 'Blurry edges'.
            AssertReview(reviews[1], "TedBE", 2, 5, "Soft", "Ted", "2018-03-04", "Blurry edges");
        }

        [Fact]
        public void TurnToHtmlReadsTheReviewColumns()
        {
            // The first review takes its rating from a meta element and its date from a datetime
            // attribute. The second has a rating attribute on its TTreview div, gives its date
            // only as text, and puts the reviewer inside a span.
            string page = "<div id=\"TTreviews\"><div class=\"TTreview\"><div class=\"TTrevCol1\"><div class=\"TTratingBoxBorder\"><div class=\"TTratingBox\"></div></div><meta itemprop=\"ratingValue\" content=\"5\"></div>"
                + "<div class=\"TTrevCol2\"><div class=\"TTreviewTitle\">Love it</div><div class=\"TTreviewBody\">Fits well</div></div>"
                + "<div class=\"TTrevCol3\"><div itemprop=\"dateCreated\" datetime=\"2020-05-06\">May 6, 2020</div><div>Amy</div><div>Austin, TX</div></div></div>"
                + "<div class=\"TTreview\" rating=\"3\"><div class=\"TTrevCol2\"><div class=\"TTreviewTitle\">Fine</div><div class=\"TTreviewBody\">Runs small</div></div>"
                + "<div class=\"TTrevCol3\"><div itemprop=\"dtreviewed\">June 7, 2019</div><div><a><span itemprop=\"reviewer\">Ben</span></a></div></div></div></div>";

            var reviews = Parse(298, page);

            Assert.Equal(2, reviews.Count);
            AssertReview(reviews[0], "AmyFW", 5, 5, "Love it", "Amy", "2020-05-06", "Fits well");
            // 'June 7, 2019' reads as 2019-06-07. Both ids are built from the reviewer name and
            // the body initials.
            AssertReview(reviews[1], "BenRS", 3, 5, "Fine", "Ben", "2019-06-07", "Runs small");
        }

        [Fact]
        public void YotpoHtmlReadsTheWidgetReviews()
        {
            // The first review's rating sits in hidden text '4.5 star rating', while its body also
            // says '5 star rating!', and it has up and down vote counts. The second has two full
            // star icons and one empty one, and no votes.
            string page = "<div class=\"yotpo-review yotpo-regular-box\" data-review-id=\"9001\"><div class=\"yotpo-header\"><span class=\"y-label yotpo-user-name yotpo-font-bold pull-left\">Jane D.</span>"
                + "<div class=\"yotpo-review-stars\"><span class=\"yotpo-icon yotpo-icon-star\"></span><span class=\"sr-only\">4.5 star rating</span></div><span class=\"y-label yotpo-review-date\">01/02/20</span></div>"
                + "<div class=\"yotpo-main\"><div class=\"content-title yotpo-font-bold\">Great toy</div><div class=\"content-review\">Kids love it, 5 star rating!</div></div>"
                + "<div class=\"yotpo-footer\"><span class=\"y-label yotpo-sum vote-sum\" data-type=\"up\">4</span><span class=\"y-label yotpo-sum vote-sum\" data-type=\"down\">1</span></div></div>"
                + "<div class=\"yotpo-review yotpo-regular-box\" data-review-id=\"9002\"><span class=\"y-label yotpo-user-name\">Max</span><div class=\"yotpo-review-stars\">"
                + "<span class=\"yotpo-icon yotpo-icon-star\"></span><span class=\"yotpo-icon yotpo-icon-star\"></span><span class=\"yotpo-icon yotpo-icon-empty-star\"></span></div>"
                + "<span class=\"y-label yotpo-review-date\">2021-08-09</span><div class=\"content-title\">Broke</div><div class=\"content-review\">Wheel fell off</div></div>";

            var reviews = Parse(366, page);

            Assert.Equal(2, reviews.Count);
            // The rating 4.5 comes from the rating text, not from the body, and '01/02/20' reads
            // as January 2, 2020.
            AssertReview(reviews[0], "9001", 4.5m, 5, "Great toy", "Jane D.", "2020-01-02", "Kids love it, 5 star rating!");
            Assert.Equal(4, reviews[0].UsersFoundReviewHelpfulCount);
            // The sample is up plus down votes: 4 + 1 = 5.
            Assert.Equal(5, reviews[0].UsersFoundReviewHelpfulSampleCount);
            // Two full star icons give rating 2; the empty star adds nothing.
            AssertReview(reviews[1], "9002", 2, 5, "Broke", "Max", "2021-08-09", "Wheel fell off");
            // With no vote elements, the sample count is 0.
            Assert.Equal(0, reviews[1].UsersFoundReviewHelpfulSampleCount);
        }

        [Fact]
        public void YotpoHtmlReadsYotpoJsonWhenThePageHasNoWidget()
        {
            // The same crawler reads a JSON response that has no widget markup. One created_at has
            // a time with milliseconds and Z; the other is a bare date.
            string page = "{\"response\":{\"reviews\":[{\"id\":31,\"score\":4,\"votes_up\":2,\"votes_down\":1,\"content\":\"Nice &amp; soft\",\"title\":\"Cozy\",\"created_at\":\"2022-02-03T04:05:06.000Z\",\"user\":{\"display_name\":\"Ivy\"}},"
                + "{\"id\":32,\"score\":1,\"votes_up\":0,\"votes_down\":0,\"content\":\"Itchy\",\"title\":\"No\",\"created_at\":\"2022-03-04\",\"user\":{\"display_name\":\"Olaf\"}}]}}";

            var reviews = Parse(366, page);

            Assert.Equal(2, reviews.Count);
            // The entity '&amp;' in the content is decoded to '&'.
            AssertReview(reviews[0], "31", 4, 5, "Cozy", "Ivy", "2022-02-03", "Nice & soft");
            Assert.Equal(new DateTime(2022, 2, 3, 4, 5, 6, DateTimeKind.Utc), reviews[0].ReviewDate.ToUniversalTime());
            // 2 up votes plus 1 down vote give a sample of 3.
            Assert.Equal(3, reviews[0].UsersFoundReviewHelpfulSampleCount);
            AssertReview(reviews[1], "32", 1, 5, "No", "Olaf", "2022-03-04", "Itchy");
        }

        [Fact]
        public void LeroyMerlinFrReadsItsReviewArticles()
        {
            // Each article counts its fullReviewStar items for the rating, four and two here. The
            // reviewer is named in the paragraph after the avatar, and the date follows 'Avis
            // déposé le' in day-first form.
            string page = "<article class=\"review\" data-id=\"A1\"> <li class=\"m-a-fullReviewStar -a-reviewStar\"></li> <li class=\"m-a-fullReviewStar -a-reviewStar\"></li> <li class=\"m-a-fullReviewStar -a-reviewStar\"></li> <li class=\"m-a-fullReviewStar -a-reviewStar\"></li>"
                + "<span class=\"community-profile-avatar-wrapper\"><img src=\"a.png\" alt=\"\"></span><p>Jean</p><div class=\"review-content-title-group\"><h3>Très bien</h3><p>Avis déposé le 12/03/2021</p></div><p class=\"review-text\"><span>Bon produit</span></p></article>\n"
                + "<article class=\"review\" data-id=\"A2\"> <li class=\"m-a-fullReviewStar -a-reviewStar\"></li> <li class=\"m-a-fullReviewStar -a-reviewStar\"></li>"
                + "<span class=\"community-profile-avatar-wrapper\"><img src=\"a.png\" alt=\"\"></span><p>Marie</p><div class=\"review-content-title-group\"><h3>Moyen</h3><p>Avis déposé le 01/02/2020</p></div><p class=\"review-text\"><span>Correct</span></p></article>";

            var reviews = Parse(4299922, page);

            Assert.Equal(2, reviews.Count);
            // '12/03/2021' reads day first as 2021-03-12.
            AssertReview(reviews[0], "A1", 4, 5, "Très bien", "Jean", "2021-03-12", "Bon produit");
            AssertReview(reviews[1], "A2", 2, 5, "Moyen", "Marie", "2020-02-01", "Correct");
            // This crawler types its reviews as MerchantReview.
            Assert.All(reviews, r => Assert.Equal(ProductReviewTypes.MerchantReview, r.ProductReviewType));
        }

        [Fact]
        public void InlineCaseOneReadsItsReviewListItems()
        {
            // Each list item gives the id as the rID query parameter of its permalink and the
            // rating as a class such as s4. The title and date sit inside ratingInfo. The reviewer
            // is a bold name followed by 'from' and a location padded with &nbsp; entities.
            string page = "<ul><li id=\"ctlCustomerReviews_customerReviews_liReview_0\"><div><a href=\"/r?p=1&rID=R100&x=2\">permalink</a><ul><li class=\"active\"><span id=\"ctlCustomerReviews_customerReviews_reviewerRating_0\" class=\"s4\"></span></li></ul>"
                + "<p><span id=\"ctlCustomerReviews_customerReviews_ratingInfo_0\"><h3><b>Great camera</b></h3>March 5, 2012<br /></span></p><span id=\"ctlCustomerReviews_customerReviews_reviewerInfo_0\"><b>Bob</b> from Austin, TX&nbsp;&nbsp;<br></span>"
                + "<p><span id=\"ctlCustomerReviews_customerReviews_reviewContent_0\">Sharp &amp; fast</span></p></div></li>\n"
                + "<li id=\"ctlCustomerReviews_customerReviews_liReview_1\"><div><a href=\"/r?p=1&rID=R101&x=2\">permalink</a><ul><li class=\"active\"><span id=\"ctlCustomerReviews_customerReviews_reviewerRating_1\" class=\"s2\"></span></li></ul>"
                + "<p><span id=\"ctlCustomerReviews_customerReviews_ratingInfo_1\"><h3><b>Meh</b></h3>April 9, 2013<br /></span></p><span id=\"ctlCustomerReviews_customerReviews_reviewerInfo_1\"><b>Sue</b> from Reno, NV&nbsp;&nbsp;<br></span>"
                + "<p><span id=\"ctlCustomerReviews_customerReviews_reviewContent_1\">Too slow</span></p></div></li></ul>";

            var reviews = Parse(1, page);

            Assert.Equal(2, reviews.Count);
            // The class 's4' gives 4, and '&amp;' in the content decodes to '&'.
            AssertReview(reviews[0], "R100", 4, 5, "Great camera", "Bob", "2012-03-05", "Sharp & fast");
            // The location is trimmed of the trailing &nbsp; entities.
            Assert.Equal("Austin, TX", reviews[0].ReviewerLocation);
            AssertReview(reviews[1], "R101", 2, 5, "Meh", "Sue", "2013-04-09", "Too slow");
            Assert.Equal("Reno, NV", reviews[1].ReviewerLocation);
            // This crawler appends '#reviewsArea' to the page address.
            Assert.All(reviews, r => Assert.Equal(Url + "#reviewsArea", r.ReviewDetailLink));
            // The page has no helpfulness data, which leaves the helpful count at -1.
            Assert.All(reviews, r => Assert.Equal(-1, r.UsersFoundReviewHelpfulCount));
        }
        /// <summary>
        /// In the first row, the id 'a1b2' comes from the element id 'a1-b2-1-yes' without its
        /// hyphens and trailing vote part, and the rating 4 comes from the meta element. In the
        /// second row, the id 501 is the first argument of doPostRelevance, and the class
        /// avaliacao45 gives 4.5.
        /// </summary>
        [Theory]
        [InlineData(978057, "<div class=\"review\" itemprop=\"review\" itemscope itemtype=\"http://schema.org/Review\"><meta itemprop=\"ratingValue\" content = \"4\">\t<div class=\"reviewer_title\" itemprop=\"description\"><h3>Solid</h3></div>"
            + "<span itemprop=\"author\">Bob</span><span class=\"reviewer_date_date\">March 5, 2012</span><div class=\"reviewer_review\">Works well</div>"
            + "<span class=\"r1_reviewHelpful r1_button\" id=\"a1-b2-1-yes\">yes</span> <div class=\"r1_helpful\">3 of 5 people found the following review helpful:</div><div style=\"tc_clear\"></div>", "a1b2", 4)]
        [InlineData(2050690, "<div class=\"descricao-consumidor\"><a id=\"lnkAjudou\" class=\"btn-sim\" title=\"sim\" href=\"javascript:doPostRelevance(501,1)\">sim</a><div class=\"rating-opiniao avaliacao45\" />"
            + "<div class=\"line fk-font-big bmargin5\"><strong>Muito bom</strong></div><div class=\"opt-texto\"><p>Gostei</p></div><div><strong>Opinião de Ana</strong> (Recife)</div>"
            + "<a id=\"lnkNaoAjudou\" title=\"não\">não</a></div></div>", "501", 4.5)]
        public void InlineCaseReviewIsTiedToTheProductWithItsWholeRating(int retailerId, string page, string id, double rating)
        {
            var review = Assert.Single(Parse(retailerId, page));

            Assert.Equal(id, review.UniqueReviewId);
            // Attribute arguments cannot be decimal, so ratings arrive as double and are cast for
            // the comparison.
            Assert.Equal((decimal)rating, review.ReviewRatingPoints);
        }


        /// <summary>
        /// The rows cover these cases. JSON-LD with bestRating 6 keeps ratingValue 5 unscaled.
        /// Three on_color star spans give 3, while the two plain on spans with ids are not counted.
        /// The body keeps only the text before the nested ad div. Score 3 of score_max 4 gives
        /// 3.75, the same share of 5, and score 4.5 of 5 stays 4.5. '80%' gives 4 of 5, and
        /// '&amp;#039;' decodes to an apostrophe. Escaped quotes in reviewText come out plain.
        /// </summary>
        [Theory]
        [InlineData(6146400, "{\"review\":{\"@type\":\"Review\",\"name\":\"Plejk DG 867+\",\"reviewRating\":{\"bestRating\":6,\"ratingValue\":5},\"author\":{\"@type\":\"Person\",\"name\":\"Anna\"},\"datePublished\":\"2018-11-10T14:16:38+01:00\",\"description\":\"Pojemny zbiornik\"}}", 5, "Anna", "Pojemny zbiornik")]
        [InlineData(4293948, "<div class=\"user_author_title\"><span class=\"user_author_rate\"><span class=\"rates_stars\"  ><span class=\"rates_star_small_on_color\"></span><span class=\"rates_star_small_on_color\"></span><span class=\"rates_star_small_on_color\"></span><span class=\"rates_star_small_on\" id=\"star_1.0\"></span><span class=\"rates_star_small_on\" id=\"star_2.0\"></span></span></span><span class=\"user_author_desc\">Ola</span></div><div class=\"user_author_desc_two\"><span class=\"user_author_desc_one\">OK</span></div>", 3, "Ola", "OK")]
        [InlineData(5026102, "<table class=\"table_vote\"><tbody><tr><td class=\"left\">Średnia ocena: <strong>4</strong></td><td class=\"right\"><p>Autor: <span>Ewa</span></p><p>Data: <span>środa, 12 marca 2014</span></p></td></tr></tbody></table>\n<div>Polecam ten produkt.\n<div class=\"ad-Boss\">Reklama</div></div>", 4, "Ewa", "Polecam ten produkt.")]
        [InlineData(12957801, "{\"date\":\"2021-02-03\",\"type\":\"customer\",\"score\":3,\"score_max\":4,\"title\":\"Good\",\"extract\":\"Works fine\",\"author\":\"Omar\",\"feedback_url\":\"https://cr.testfreaks.com/reviews/abc1/feedback\",\"link\":\"https://example.com\"}", 3.75, "Omar", "Works fine")]
        [InlineData(12957914, "{\"type\":\"customer\",\"date\":\"2021-05-06\",\"author\":\"Sara\",\"score\":4.5,\"score_max\":5,\"extract\":\"Very quiet\",\"feedback_url\":\"https://cr.testfreaks.com/reviews/x9/feedback\",\"votes_up\":2,\"question_answers\":[]}", 4.5, "Sara", "Very quiet")]
        [InlineData(5850906, "<div class=\"review\"><span>Sound Quality</span><span itemprop=\"ratingValue\" class=\"ratingValue\">80%</span><h3 class=\"review-title\" itemprop=\"name\">Loud</h3><span itemprop=\"author\">Tom</span><div class=\"review-content\" itemprop=\"description\">It&#039;s loud</div><time itemprop=\"datePublished\" datetime=\"2020-04-05\">April 5, 2020</time></div>", 4, "Tom", "It's loud")]
        [InlineData(121, "{\"reviewId\":55,\"screenName\":\"Dee\",\"reviewTitle\":\"Nice\",\"reviewText\":\"Sounds \\\"crisp\\\" and clear\",\"submittedOn\":\"2020-06-07\",\"rating\":5,\"numPositiveFeedback\":1,\"numNegativeFeedback\":0,\"clubOTotalRewardedDate\":null}", 5, "Dee", "Sounds \"crisp\" and clear")]
        public void ReviewCrawlersReadTheRatingAuthorAndBodyOfAReview(int retailerId, string page, double rating, string name, string body)
        {
            var review = Assert.Single(Parse(retailerId, page));

            Assert.Equal((decimal)rating, review.ReviewRatingPoints);
            Assert.Equal(name, review.ReviewerName);
            Assert.Equal(body, review.ReviewBodyHtml);
        }

        /// <summary>
        /// The thread is switched to de-DE, where the decimal separator is a comma. Even so, '4.5'
        /// must still read as 4.5, and both '13/03/2021' and '13.03.2021' as March 13.
        /// </summary>
        [Theory]
        [InlineData(3856577, "{\"Id\":123,\"Title\":\"Bom\",\"Reviewer\":\"Rui\",\"ReviewDate\":\"13/03/2021\",\"Description\":\"Gosto\",\"Score\":4.5,\"HelpfulReviewTitle\":\"x\"}", 4.5)]
        [InlineData(5549112, "<div class=\"review\"><input type=\"hidden\" name=\"revid\" value=\"r7\"><h3>Super</h3><h4>13.03.2021, von Max</h4><div class=\"rating4\"></div><div class=\"clear\"></div><span>Schnell geliefert</span></div>", 4)]
        public void ReviewCrawlersReadDotDecimalsAndDatesOnACommaDecimalDayFirstHost(int retailerId, string page, double rating)
        {
            // The culture is saved here and restored in finally, so later tests on this thread are
            // not left under de-DE.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var review = Assert.Single(Parse(retailerId, page));

                Assert.Equal((decimal)rating, review.ReviewRatingPoints);
                // The date is formatted under the invariant culture because the thread is now
                // de-DE.
                Assert.Equal("2021-03-13", review.ReviewDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void PowerReviewsReadServiceReadsTheReviewsInsideResults()
        {
            // A result envelope with a total count and paging beside the results array.
            string page = "{\"name\":\"reviews\",\"total\":2,\"results\":[{\"page_id\":\"P1\",\"reviews\":[" + string.Join(",", PowerReviews) + "]}],\"paging\":{\"size\":10}}";

            var reviews = Parse(7045, page);

            AssertPowerReviews(reviews);
            // 3 + 1 votes give a sample of 4.
            Assert.Equal(4, reviews[0].UsersFoundReviewHelpfulSampleCount);
        }

        [Fact]
        public void BazaarVoiceHtmlReadsReviewsFoundByItsSecondPattern()
        {
            // Each review is a BVRRContentReview div whose id ends in the review number, closed by
            // a separator div. The first has a location and helpful and unhelpful counts labelled
            // by BVDILabel spans; the second has neither.
            string page = "<div class=\"BVRRContentReview\" id=\"BVRRDisplayContentReviewID_101\"><span class=\"BVRRNumber BVRRRatingNumber\">4</span><span class=\"BVRRValue BVRRReviewTitle\">Good mic</span>"
                + "<span class=\"BVRRNickname\">Al</span><span class=\"BVRRValue BVRRUserLocation\">Miami</span><meta itemprop=\"datePublished\" content=\"2019-02-03\"><span class=\"BVRRReviewText\">Clear sound</span>"
                + "<span class=\"BVDILabel\">helpful</span><span class=\"BVDINumber\">2</span><span class=\"BVDILabel\">unhelpful</span><span class=\"BVDINumber\">1</span><div class=\"BVRRSeparator BVRRSeparatorContentBodyBottom\"></div></div>"
                + "<div class=\"BVRRContentReview\" id=\"BVRRDisplayContentReviewID_102\"><span class=\"BVRRNumber BVRRRatingNumber\">1</span><span class=\"BVRRValue BVRRReviewTitle\">Hums</span>"
                + "<span class=\"BVRRNickname\">Bea</span><meta itemprop=\"datePublished\" content=\"2018-05-06\"><span class=\"BVRRReviewText\">Noisy</span><div class=\"BVRRSeparator BVRRSeparatorContentBodyBottom\"></div></div>";

            var reviews = Parse(203, page);

            Assert.Equal(2, reviews.Count);
            AssertReview(reviews[0], "101", 4, 5, "Good mic", "Al", "2019-02-03", "Clear sound");
            Assert.Equal("Miami", reviews[0].ReviewerLocation);
            Assert.Equal(2, reviews[0].UsersFoundReviewHelpfulCount);
            // The sample is helpful plus unhelpful: 2 + 1 = 3.
            Assert.Equal(3, reviews[0].UsersFoundReviewHelpfulSampleCount);
            AssertReview(reviews[1], "102", 1, 5, "Hums", "Bea", "2018-05-06", "Noisy");
        }

        [Fact]
        public void GaleriaKaufhofDeTakesEachReviewObjectFromItsOwnStart()
        {
            // The product object has its own 'description' before the reviews array, and each
            // review has one too. Each review must take 'Gut' or 'Laut' from its own object, not
            // the product's text.
            string page = "{\"description\":\"Kaffeemaschine mit Mahlwerk\",\"reviews\":[{\"variantId\":\"v1\",\"date\":\"2020-01-02\",\"numberOfStars\":4,\"description\":\"Gut\",\"dimensions\":{\"farbe\":\"rot\"}},"
                + "{\"variantId\":\"v2\",\"date\":\"2021-03-04\",\"numberOfStars\":2,\"description\":\"Laut\",\"dimensions\":{\"farbe\":\"blau\"}}]}";

            var reviews = Parse(3984811, page);

            Assert.Equal(2, reviews.Count);
            // The expected id joins the date digits, the description and the star count, as in
            // '20200102Gut4'. The title equals the date text and the reviewer name is empty,
            // because the review objects carry no title or author.
            AssertReview(reviews[0], "20200102Gut4", 4, 5, "2020-01-02", "", "2020-01-02", "Gut");
            AssertReview(reviews[1], "20210304Laut2", 2, 5, "2021-03-04", "", "2021-03-04", "Laut");
        }

        [Fact]
        public void AvShopCaKeepsEveryReview()
        {
            // Builds one review block from a star image number, the reviewer text, the body and a
            // vote phrase such as '2 out of 3'.
            Func<int, string, string, string, string> review = (stars, reviewer, text, votes) =>
                "<div class=\"rating bold\"><img src=\"includes/templates/avnew2/images/stars_" + stars + ".gif\" alt=\"\" /></div><div class=\"productReviewsDefaultReviewer\">" + reviewer + "</div>"
                + "<div class=\"reviewHeading\">Comments:</div><div class=\"reviewContent\">" + text + "</div><span class=\"cd-p-reviews-useful\">" + votes + "</span><div class=\"reviewBottom\"></div>";
            string page = review(4, "Bob - 01/02/2020", "Great sound", "2 out of 3") + review(2, "Liz - 05/06/2021", "Weak bass", "0 out of 0");

            var reviews = Parse(14763130, page);

            Assert.Equal(2, reviews.Count);
            // The whole reviewer text serves as both id and title. The name is the part before ' -
            // ', and '01/02/2020' reads month first as January 2.
            AssertReview(reviews[0], "Bob - 01/02/2020", 4, 5, "Bob - 01/02/2020", "Bob", "2020-01-02", "Great sound");
            Assert.Equal(2, reviews[0].UsersFoundReviewHelpfulCount);
            // '2 out of 3' gives helpful count 2 and sample 3.
            Assert.Equal(3, reviews[0].UsersFoundReviewHelpfulSampleCount);
            AssertReview(reviews[1], "Liz - 05/06/2021", 2, 5, "Liz - 05/06/2021", "Liz", "2021-05-06", "Weak bass");
        }

        /// <summary>
        /// Each row gives the expected ids, joined by commas in page order. Where two reviews share
        /// name and date, or name and location, the second id gets '#1' so both are kept. A review
        /// with no star rating is still kept. Other ids are built from name and date text, such as
        /// 'John SmithMarch122021' or 'Adam12032021', or are read from hidden inputs, element ids
        /// and data-id attributes.
        /// </summary>
        [Theory]
        [InlineData(7343002, "<div class=\"review-container\"><div class=\"username\">Omar</div><div class=\"star-rating\"><span style=\"width: 80%\"></span></div><h6><span>25/12/2021</span></h6>Good rice</div>"
            + "<div class=\"hand-review\"><form><input type=\"hidden\" name=\"reviewId\" value=\"R1\"><a class=\"thumbs up\"><span class=\"count\">(3)</span></a></form></div></div></div>", "R1")]
        [InlineData(22081595, "<li id=\"comment-11\"><div class=\"comment-text\"><div class=\"star-rating\" title=\"Calificado 4 sobre 5\"></div><strong class=\"woocommerce-review__author\">Ana</strong><time class=\"woocommerce-review__published-date\" datetime=\"2021-03-04T10:00:00\">4 marzo</time><div class=\"description\"><p>Muy bueno</p></div></div></li>"
            + "<li id=\"comment-12\"><div class=\"comment-text\"><strong class=\"woocommerce-review__author\">Luis</strong><time class=\"woocommerce-review__published-date\" datetime=\"2021-05-06T10:00:00\">6 mayo</time><div class=\"description\"><p>Sin estrellas</p></div></div></li>", "11,12")]
        [InlineData(248453, "<tr><td class=\"pi-customerreview-reviewer\"><span itemprop=\"name\"><strong>Mike</strong></span><span itemprop=\"datePublished\">2021-03-04</span></td><td><div class=\"pi-customerreview-title\" itemprop=\"name\">Fast</div><div class=\"pi-customerreview-body\" itemprop=\"description\">Quick drive</div></td></tr>"
            + "<tr><td class=\"pi-customerreview-reviewer\"><span itemprop=\"name\"><strong>Mike</strong></span><span itemprop=\"datePublished\">2021-03-04</span></td><td><div class=\"pi-customerreview-title\" itemprop=\"name\">Loud</div><div class=\"pi-customerreview-body\" itemprop=\"description\">Noisy fan</div></td></tr>", "Mike2021-03-04,Mike2021-03-04#1")]
        [InlineData(6447104, "<li itemprop=\"review\" itemscope itemtype=\"http://schema.org/Review\"><span itemprop=\"author\">John Smith</span> rates this <span itemprop=\"ratingValue\">4</span>/<span itemprop=\"bestRating\">5</span>"
            + "<span class=\"date\" itemprop=\"datePublished\" content=\"2021-03-12\">March 12, 2021</span><p itemprop=\"reviewBody\">Fits well</p></li>", "John SmithMarch122021")]
        [InlineData(15692467, "<!-- User rating --><div class=\"apn-product-detail-rating\"><span class=\"apn-icon active\"></span><span class=\"apn-icon active\"></span><span class=\"apn-icon\"></span>"
            + "<div class=\"font-weight-bold apn-text-16\">Adam am 12.03.2021</div><div class=\"apn-mb-10 apn-max-width-1200 apn-copy\">Hilft gut</div><div class=\"row align-items-lg-center\">", "Adam12032021")]
        [InlineData(15979876, "<dl class=\"buyer-review\"><input id=\"feedback-new-5001\" class=\"feedback-id\" value=\"5001\"><dt class=\"buyer-feedback\"><span>Muy bueno</span></dt><span class=\"r-time-new\">15 ago. 2021 10:30</span></dl>", "5001")]
        [InlineData(4569850, "<tr class=\"oddRow\"><td><b><span class=\"ReviewerName\">Anonymous</span></b><br /><span class=\"ReviewerLocation\">Toronto<br /></span><span class=\"ReviewDate\"><br />2021-03-04</span><br /><br />"
            + "<p><span class=\"fieldHeader\">Warm</span></p><div class=\"productReviewContent\">Soft wool</div><img alt=\"5 star\"></td></tr>"
            + "<tr class=\"evenRow\"><td><b><span class=\"ReviewerName\">Anonymous</span></b><br /><span class=\"ReviewerLocation\">Toronto<br /></span><span class=\"ReviewDate\"><br />2021-03-05</span><br /><br />"
            + "<p><span class=\"fieldHeader\">Itchy</span></p><div class=\"productReviewContent\">Scratches</div><img alt=\"2 star\"></td></tr>", "AnonymousToronto,AnonymousToronto#1")]
        [InlineData(7577964, "<div id=\"cardReviews\" class=\"cardTabsPanel\"><div class=\"reviewList\">"
            + "<div class=\"reviewListItem\"><div class=\"reviewListItemName\">Ivan</div><div class=\"defRating\"><span style=\"width: 80%;\"></span></div><div class=\"reviewListItemTime\">02.01.2020 в 10:15</div><p><p>Good</p></p><a class=\"reviewListItemReply\" data-id=\"11\">Reply</a></div>"
            + "<div class=\"reviewListItem\"><div class=\"reviewListItemName\">Olga</div><div class=\"defRating\"><span style=\"width: 40%;\"></span></div><div class=\"reviewListItemTime\">03.01.2020 в 11:20</div><p><p>Loud</p></p><a class=\"reviewListItemReply\" data-id=\"12\">Reply</a></div>"
            + "</div><form method=\"post\" action=\"/review\"></form></div>", "11,12")]
        public void CrawlersKeepEveryReviewUnderItsOwnId(int retailerId, string page, string ids)
        {
            // Joining the ids makes both order and count part of the check.
            Assert.Equal(ids, string.Join(",", Parse(retailerId, page).Select(r => r.UniqueReviewId)));
        }

        /// <summary>
        /// The first row has literal quotes in an HTML body. In the second, the JSON title and
        /// comment escape their quotes, and the expected strings keep a backslash before each
        /// quote, as written in the JSON source.
        /// </summary>
        [Theory]
        [InlineData(14763069, "<article role=\"article\" id=\"review_55\"><h2 class=\"review-rd-review-headline\">Solid</h2><span class=\"review-rd-bold\">By</span><span>Tom</span>"
            + "<span>Submitted </span><time datetime=\"2021-03-04T00:00:00\">4 Mar</time><p class=\"review-rd-description-text\">Works with the \"Pro\" model</p></article>", "Solid", "Works with the \"Pro\" model")]
        [InlineData(249799, "{\"id\":\"123\",\"reviewSource\":\"BBY\",\"rating\":4,\"title\":\"27\\\" screen\",\"comment\":\"Get the \\\"Pro\\\" stand\",\"reviewerName\":\"Kay\",\"submissionTime\":\"2021-03-04T10:00:00\",\"reviewerLocation\":\"Ottawa\"}",
            "27\\\" screen", "Get the \\\"Pro\\\" stand")]
        public void CrawlersReadTitlesAndBodiesWithQuotes(int retailerId, string page, string title, string body)
        {
            var review = Assert.Single(Parse(retailerId, page));

            Assert.Equal(title, review.ReviewTitle);
            Assert.Equal(body, review.ReviewBodyHtml);
        }

        /// <summary>
        /// In the first row, the text '2 von 3' gives helpful 2 of 3, and the ja and nein buttons
        /// add no votes. In the second, 2 positive and 1 negative give a sample of 3.
        /// </summary>
        [Theory]
        [InlineData(640983, "<div class=\"rating \" itemprop=\"review\"><span itemprop=\"ratingValue\">4</span><strong>von Klaus</strong><strong itemprop=\"dateCreated\">12.03.2021</strong><div itemprop=\"description\">Schnell</div>"
            + "<div class=\"reviewGoodBad\">2 von 3 Kunden fanden die folgende Bewertung hilfreich:</div><span class=\"button-bg\">ja</span><span class=\"button-bg\">nein</span>", 2, 3)]
        [InlineData(1634368, "{\"review_date\":\"2021-03-04T10:00:00\",\"reviewer_id\":\"77\",\"title\":\"Gut\",\"text\":\"Leise\",\"display_name\":\"Eva\",\"rating\":4,\"total_positive_feedback_count\":2,\"total_negative_feedback_count\":1}", 2, 3)]
        public void CrawlersCountEveryHelpfulnessVoteOnce(int retailerId, string page, int helpful, int sample)
        {
            var review = Assert.Single(Parse(retailerId, page));

            Assert.Equal(helpful, review.UsersFoundReviewHelpfulCount);
            Assert.Equal(sample, review.UsersFoundReviewHelpfulSampleCount);
        }

        /// <summary>
        /// Each row pairs a retailer id with a page whose date is in the site's own form: ISO time
        /// stamps, French dates with 'mars' and the abbreviated 'juil.', and '03/04/2021', which
        /// reads month first as March 4. The two rows that share a retailer id each take their id
        /// from the rid parameter of the report link.
        /// </summary>
        [Theory]
        [InlineData(3919255, "{\"reviews\":[{\"id\":11,\"opinion\":\"Muito bom\",\"rate\":5,\"upvotes_count\":2,\"downvotes_count\":1,\"created_at\":\"2021-02-03T10:00:00\",\"customer\":{\"name\":\"Ana\"},\"photos\":[{\"url\":\"a.jpg\"}]}]}", "11", "Ana", "2021-02-03")]
        [InlineData(11488240, "<div class=\"spr-review\"><h3 class=\"spr-review-header-title\">Super</h3><span class=\"spr-review-header-byline float-left\"> Par <strong >Julie</strong> sur <strong>12 mars 2021</strong></span>"
            + "<p class=\"spr-review-content-body\">Mon chat adore</p><a data-href=\"https://dyno.ca/fr/module/reviewsadv/review?rid=901\">Signaler</a>", "901", "Julie", "2021-03-12")]
        [InlineData(11488240, "<div class=\"spr-review\"><h3 class=\"spr-review-header-title\">Bien</h3><span class=\"spr-review-header-byline float-left\"> Par <strong >Marc</strong> sur <strong>3 juil. 2020</strong></span>"
            + "<p class=\"spr-review-content-body\">Bon format</p><a data-href=\"https://dyno.ca/fr/module/reviewsadv/review?rid=902\">Signaler</a>", "902", "Marc", "2020-07-03")]
        [InlineData(5548736, "{\"id\":\"r1\",\"type\":\"REVIEW\",\"rating\":4,\"content\":\"Sehr gut\",\"updated\":\"2021-04-05T06:07:08\",\"aggregated\":{\"likes\":{\"count\":3}},\"author\":{\"alias\":\"Hans\",\"profile\":\"p1\",\"__typename\":\"MigrosUser\"}}", "r1", "Hans", "2021-04-05")]
        [InlineData(104863, "{\"errorCode\":0,\"productReviewKey\":501,\"name\":\"Joe\",\"title\":\"Sturdy\",\"location\":\"OH\",\"dateDisplay\":\"03/04/2021\",\"avgRatingImageUrl\":\"x\",\"rating\":4,\"review\":\"Holds a lot\",\"reviewProsComment\":\"\",\"sku\":\"A1\"}", "501", "Joe", "2021-03-04")]
        public void CrawlersReadDatesInTheirSitesCulture(int retailerId, string page, string id, string name, string date)
        {
            var review = Assert.Single(Parse(retailerId, page));

            Assert.Equal(id, review.UniqueReviewId);
            Assert.Equal(name, review.ReviewerName);
            // The constructor's invariant culture keeps this formatted date independent of the
            // machine.
            Assert.Equal(date, review.ReviewDate.ToString("yyyy-MM-dd"));
        }
    }
}
