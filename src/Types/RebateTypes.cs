/*
 * Rebate kinds numbered explicitly from 1, so 0 names no member.
 */
namespace WeldeMex.WelleRix.Types
{
    public enum RebateTypes
    {
        UNKNOWN = 1,
        MANUFACTURERMAILIN = 2,
        RETAILERMAILIN = 3,
        RETAILERINSTANT = 4,

    }
}
