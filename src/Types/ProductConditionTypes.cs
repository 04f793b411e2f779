/*
 * Product conditions; UNKNOWN is 0, so default values read as UNKNOWN.
 */
namespace WeldeMex.WelleRix.Types
{
    public enum ProductConditionTypes
    {
        UNKNOWN,
        NEW,
        USED,
        REFURBISHED,
        BROKEN,
        OEM,
        NEW_WITH_CONTRACT,
        NEW_WITH_CONTRACT_EXTENSION
    }
}
