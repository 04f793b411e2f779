namespace WeldeMex.WelleRix.ReviewCrawlers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Globalization;
    using System.Text.RegularExpressions;
    using AngleSharp.Dom;
    using Newtonsoft.Json.Linq;
    using WeldeMex.PSCommonLib.Types;
    using WeldeMex.WelleRix.Types;

    /// <summary>
    /// Base of the per-retailer review crawlers: holds the page, the seller, the review URL and
    /// the product, the reviews found so far, and the seller's generic patterns.
    /// </summary>
    public abstract class AbstractReviewCrawler
    {
        private const RegexOptions GenericRegexOptions = RegexOptions.IgnoreCase | RegexOptions.Singleline;

        protected string webData;
        protected Retailer seller;
        protected string url;
        protected int plpId;
        protected string dataSample;
        protected ParseManager parseManager;
        protected List<ProductReview> _productReviews;
        protected List<string> _genericRegexCollection;
        protected List<string> _genericRegexMatchCollection;

        protected AbstractReviewCrawler(string webData, Retailer seller, string url, int plpId)
        {
            this.webData = webData;
            this.seller = seller;
            this.url = url;
            this.plpId = plpId;
            this.dataSample = string.Empty;
            this.parseManager = new ParseManager();
            this._productReviews = new List<ProductReview>();
            this._genericRegexCollection = new List<string>();
            this._genericRegexMatchCollection = new List<string>();
        }

        /// <summary>The reviews found on the page.</summary>
        public abstract List<ProductReview> Parse();

        /// <summary>
        /// Adds the review unless one with the same id, title and body is listed. A review that
        /// only shares its id with listed ones is added as id#n, n being how many share it already.
        /// </summary>
        protected void AddReviewKeepingSharedIds(ProductReview review)
        {
            var id = review.UniqueReviewId;
            var sameId = _productReviews.Where(x => x.UniqueReviewId == id || x.UniqueReviewId.StartsWith(id + "#")).ToList();
            if (sameId.All(x => x.ReviewBodyHtml != review.ReviewBodyHtml || x.ReviewTitle != review.ReviewTitle))
            {
                if (sameId.Count > 0)
                {
                    review.UniqueReviewId = id + "#" + sameId.Count;
                }
                _productReviews.Add(review);
            }
        }

        /// <summary>True when a review with the same UniqueReviewId is already listed.</summary>
        protected bool ReviewFound(ProductReview review, List<ProductReview> productReviews)
        {
            return productReviews.Any(r => r.UniqueReviewId == review.UniqueReviewId);
        }

        /// <summary>Text fields left null become empty.</summary>
        protected void CheckParsedReviewData(ProductReview productReview)
        {
            productReview.UniqueReviewId = productReview.UniqueReviewId ?? string.Empty;
            productReview.ReviewTitle = productReview.ReviewTitle ?? string.Empty;
            productReview.ReviewBodyHtml = productReview.ReviewBodyHtml ?? string.Empty;
            productReview.ReviewerName = productReview.ReviewerName ?? string.Empty;
            productReview.ReviewerLocation = productReview.ReviewerLocation ?? string.Empty;
            productReview.ReviewDetailLink = productReview.ReviewDetailLink ?? string.Empty;
            productReview.ParsedVendorProductId = productReview.ParsedVendorProductId ?? string.Empty;
        }

        /// <summary>
        /// The first non-empty raw "result" capture of the generic patterns over the current page,
        /// or "" when none matches.
        /// </summary>
        protected string ExecuteSellerGenericRegexes()
        {
            foreach (string pattern in _genericRegexCollection)
            {
                string value = Regex.Match(webData ?? string.Empty, pattern, GenericRegexOptions).Groups["result"].Value;
                if (!string.IsNullOrEmpty(value))
                {
                    return value;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// The matches of the first generic match pattern that matches the current page (an empty
        /// collection when none does).
        /// </summary>
        protected MatchCollection ExecuteSellerGenericMatchCollectionRegexes()
        {
            MatchCollection matches = Regex.Matches(string.Empty, "(?!)");
            foreach (string pattern in _genericRegexMatchCollection)
            {
                matches = Regex.Matches(webData ?? string.Empty, pattern, GenericRegexOptions);
                if (matches.Count > 0)
                {
                    break;
                }
            }
            return matches;
        }

        /// <summary>
        /// The reviews a page carries in standard schema.org markup: JSON-LD "Review" objects
        /// and microdata itemprop="review" blocks (rating, best rating, author, date, title, body).
        /// </summary>
        protected List<ProductReview> ParseSchemaOrgReviews()
        {
            foreach (Match script in Regex.Matches(webData ?? string.Empty, "<script[^>]+application/ld\\+json[^>]*>(?<result>.*?)</script>", GenericRegexOptions))
            {
                JToken json;
                try
                {
                    json = JToken.Parse(script.Groups["result"].Value);
                }
                catch (Newtonsoft.Json.JsonException)
                {
                    continue;
                }
                foreach (JObject review in ((json as JContainer)?.DescendantsAndSelf() ?? Enumerable.Empty<JToken>()).OfType<JObject>().Where(o => o["@type"] != null && o["@type"].ToString().Contains("Review") && !o["@type"].ToString().Contains("AggregateRating")))
                {
                    JToken author = review["author"] is JArray authors ? authors.First : review["author"];
                    AddSchemaOrgReview((string)review["@id"],
                        (string)review["reviewRating"]?["ratingValue"],
                        (string)review["reviewRating"]?["bestRating"],
                        author is JObject ? (string)author["name"] : (string)author,
                        (string)review["datePublished"],
                        (string)review["name"],
                        (string)review["reviewBody"] ?? (string)review["description"]);
                }
            }
            IDocument document = new AngleSharp.Html.Parser.HtmlParser().ParseDocument(webData ?? string.Empty);
            foreach (IElement review in document.QuerySelectorAll("[itemprop~=review]"))
            {
                // A property belongs to the nearest item around it: the review's own, or those of
                // its reviewRating item; not those of its author, itemReviewed or other items.
                Func<IElement, IElement> owner = e => e.ParentElement?.Closest("[itemscope], [itemprop~=review]");
                Func<string, string> read = property =>
                {
                    IElement element = review.QuerySelectorAll("[itemprop~=" + property + "]")
                        .FirstOrDefault(e => owner(e) == review || (owner(e)?.Matches("[itemprop~=reviewRating]") == true && owner(owner(e)) == review));
                    if (element != null && element.HasAttribute("itemscope"))
                    {
                        // An author given as a Person item: its name.
                        element = element.QuerySelectorAll("[itemprop~=name]").FirstOrDefault(e => owner(e) == element) ?? element;
                    }
                    return element == null ? null : (element.GetAttribute("content") ?? element.GetAttribute("datetime") ?? element.TextContent).Trim();
                };
                AddSchemaOrgReview(review.GetAttribute("itemid") ?? review.Id, read("ratingValue"), read("bestRating"), read("author"), read("datePublished"), read("name"), read("reviewBody") ?? read("description"));
            }
            return _productReviews;
        }

        private void AddSchemaOrgReview(string id, string rating, string bestRating, string author, string date, string title, string body)
        {
            DateTime reviewDate;
            if (!DateTime.TryParse(date, CultureInfo.InvariantCulture, DateTimeStyles.None, out reviewDate) && !string.IsNullOrWhiteSpace(date))
            {
                reviewDate = parseManager.ConvertTextToDate(date);
            }
            ProductReview productReview = new ProductReview
            {
                ProductId = plpId,
                SellerId = seller.RetailerID,
                ProductReviewType = ProductReviewTypes.Site,
                ReviewDetailLink = url,
                ReviewerName = parseManager.CleanRemoveHtmlTags(author ?? string.Empty).Trim(),
                ReviewTitle = parseManager.CleanRemoveHtmlTags(title ?? string.Empty).Trim(),
                ReviewBodyHtml = parseManager.CleanRemoveHtmlTags(body ?? string.Empty).Trim(),
                ReviewDate = reviewDate,
                ReviewRatingPoints = ReadRating(rating, 0),
                ReviewRatingPointsPossible = ReadRating(bestRating, 5)
            };
            productReview.UniqueReviewId = !string.IsNullOrWhiteSpace(id) ? id : parseManager.GenerateUniqueReviewIDFromDateAndReviewText(productReview.ReviewerName, productReview.ReviewBodyHtml);
            CheckParsedReviewData(productReview);
            if (!ReviewFound(productReview, _productReviews))
            {
                _productReviews.Add(productReview);
            }
        }

        /// <summary>A rating as the page gives it, with a decimal point or a decimal comma ("4.5", "4,5"); otherwise when it is no number.</summary>
        protected static decimal ReadRating(string text, decimal otherwise)
        {
            return decimal.TryParse(text?.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out decimal rating) ? rating : otherwise;
        }

        /// <summary>The local time of a Unix time stamp, given in milliseconds or in seconds.</summary>
        public static DateTime UnixTimeStampToDateTime(double unixTimeStamp, bool isMilliseconds)
        {
            DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return (isMilliseconds ? epoch.AddMilliseconds(unixTimeStamp) : epoch.AddSeconds(unixTimeStamp)).ToLocalTime();
        }
    }
}
