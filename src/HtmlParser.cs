/*
 * Parses HTML text into an AngleSharp document and copies its title, canonical link, meta values
 * and h1 elements into an HtmlParseResult. Meta values go into one dictionary keyed by lower-cased
 * name, property or http-equiv, and the result's description, keywords and Open Graph properties
 * read from it.
 */
using System.Collections.Generic;
using System.Linq;
using AngleSharp.Dom;

namespace WeldeMex.WelleRix
{
  /// <summary>
  /// Reads page-level metadata from HTML with AngleSharp: title, canonical link, meta tags
  /// (description, keywords, Open Graph) and the H1 elements.
  /// </summary>
  public class HtmlParser : IHtmlParser
  {
    public IHtmlParseResult Parse(string html)
    {
      // A null html is parsed as an empty document, so the fields come back null or empty instead
      // of throwing.
      IDocument document = new AngleSharp.Html.Parser.HtmlParser().ParseDocument(html ?? string.Empty);
      HtmlParseResult result = new HtmlParseResult();
      result.Title = document.Title?.Trim();
      // rel is split on single spaces and compared without case, so rel="alternate CANONICAL"
      // matches; the first matching link's href wins, and no match gives null.
      result.CanonicalUrl = document.QuerySelectorAll("link[rel]")
        .FirstOrDefault(l => l.GetAttribute("rel").Split(' ').Contains("canonical", System.StringComparer.OrdinalIgnoreCase))?.GetAttribute("href");
      foreach (IElement meta in document.QuerySelectorAll("meta"))
      {
        // name is checked before property and http-equiv, so a tag with both name and property is
        // stored under name.
        string key = meta.GetAttribute("name") ?? meta.GetAttribute("property") ?? meta.GetAttribute("http-equiv");
        // The first tag for a key wins, so a second description meta tag is ignored.
        if (!string.IsNullOrEmpty(key) && !result.MetaTags.ContainsKey(key.ToLowerInvariant()))
        {
          result.MetaTags[key.ToLowerInvariant()] = meta.GetAttribute("content");
        }
      }
      foreach (IElement h1 in document.QuerySelectorAll("h1"))
      {
        result.H1Tags.Add(new HtmlElement { Id = h1.Id, Class = h1.ClassName, Content = h1.TextContent.Trim() });
      }
      return result;
    }
  }

  /// <summary>
  /// The metadata of one page; the meta values are read from MetaTags.
  /// </summary>
  public class HtmlParseResult : IHtmlParseResult
  {
    public string Title { get; set; }
    public string CanonicalUrl { get; set; }
    public string MetaDescription => Meta("description");
    public string MetaKeywords => Meta("keywords");
    public string OpenGraphTitle => Meta("og:title");
    public string OpenGraphPageType => Meta("og:type");
    public string OpenGraphImageUrl => Meta("og:image");
    public string OpenGraphDescription => Meta("og:description");
    public List<HtmlElement> H1Tags { get; } = new List<HtmlElement>();
    public Dictionary<string, string> MetaTags { get; } = new Dictionary<string, string>();

    private string Meta(string key)
    {
      string value;
      return MetaTags.TryGetValue(key, out value) ? value : null;
    }
  }

  public class HtmlElement : IHtmlElement
  {
    public string Id { get; set; }
    public string Class { get; set; }
    public string Content { get; set; }
  }
}
