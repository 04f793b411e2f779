/*
 * Contract for a parsed HTML page. Title and canonical URL can be set, while the meta, Open Graph,
 * H1 and meta-tag data are read-only to callers.
 */
using System.Collections.Generic;

namespace WeldeMex.WelleRix
{
  public interface IHtmlParseResult
  {
    #region properties
    string Title { get; set; }

    string CanonicalUrl { get; set; }

    string MetaDescription { get; }
    string MetaKeywords { get; }

    string OpenGraphTitle { get; }

    string OpenGraphPageType { get; }

    string OpenGraphImageUrl { get; }

    string OpenGraphDescription { get; }

    List<HtmlElement> H1Tags { get; }
    Dictionary<string, string> MetaTags { get; }
    #endregion
  }
}
