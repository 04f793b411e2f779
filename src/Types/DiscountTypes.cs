/*
 * The only named discount type is 1; zero has no name.
 */
namespace WeldeMex.WelleRix.Types {
  public enum DiscountTypes {
    RETAILERINSTANTDISCOUNT = 1
  }
}
