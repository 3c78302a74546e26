/*
 * Callback type that takes an input string and returns a bool verdict.
 */
namespace Calendar1.Utilities
  {
  public delegate bool CheckActionEH(string inputStr);
  }
