/*
 * Contract that turns one HTML string into an IHtmlParseResult through Parse.
 */
namespace WeldeMex.WelleRix
{
  public interface IHtmlParser
  {
    IHtmlParseResult Parse(string html);
  }
}
