/*
 * Contract for an HTML element with settable id, class and content strings.
 */
namespace WeldeMex.WelleRix
{
  public interface IHtmlElement
  {
    string Id { get; set; }
    string Class { get; set; }
    string Content { get; set; }
  }
}
