/*
 * Check result codes numbered 0 to 12. UNKNOWN is 0, so a default-initialised value reads as
 * UNKNOWN, not OK.
 */
namespace WeldeMex.WelleRix.Types {
  public enum CheckCodeTypes  {
    UNKNOWN = 0,
    OK = 1,
    TIME_THRESHOLD = 2,
    AUTO_BYPASS_SELLER = 3,
    MANUAL_BYPASS_PROCESS_IP = 4,
    MAX_MIN_IP = 5,
    MAX_MIN_GLOBAL = 6,
    MAX_HR_IP = 7,
    MAX_HR_GLOBAL = 8,
    SELLER_NOT_CONFIGURED_IPU = 9,
    BYPASS_TABLE = 10,
    AMAZON_CUSTOM = 11,
    AMAZON_CA_CUSTOM = 12
  }
}
