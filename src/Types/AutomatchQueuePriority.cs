/*
 * Queue priority levels from Lowest (1) to Highest (7); zero has no name.
 */
namespace WeldeMex.WelleRix.Types {
  public enum AutomatchQueuePriority  {
    Lowest = 1,
    Low = 2,
    MidLow = 3,
    Medium = 4,
    MidHigh = 5,
    High = 6,
    Highest = 7
  }
}
