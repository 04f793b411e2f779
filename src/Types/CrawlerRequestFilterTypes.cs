/*
 * Crawler request filters; NONE is zero, the default for an unset field.
 */
namespace WeldeMex.WelleRix.Types {
  public enum CrawlerRequestFilterTypes {
    NONE = 0,
    US_ANY = 1,
    UK_ANY = 2,
    US_BUY = 3,
    US_AMAZON = 4,
    INTL_AMAZON = 5,
    VENOM = 6,
    Toolking = 7
  }
}
