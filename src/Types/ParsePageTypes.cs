/*
 * Page kinds for parsing; Unknown is 0, so it is the default.
 */
namespace WeldeMex.WelleRix.Types
{
    public enum ParsePageTypes
    {
        Unknown,
        Product,
        SearchResult,
        Home,
        Category
    }
}
