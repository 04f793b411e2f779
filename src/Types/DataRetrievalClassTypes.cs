/*
 * Three retrieval classes numbered from one; zero has no named member.
 */
namespace WeldeMex.WelleRix.Types {
  public enum DataRetrievalClassTypes  {
    ASAPBOTH = 1,
    ASAPDIALUP = 2,
    ASAPDSL = 3
  }
}
