/*
 * Four movement directions plus None, which is the default zero value.
 */
namespace Calendar1.Constants
  {
  public enum Direction
    {
    None, 
    Left,
    Right,
    Up, 
    Down
    }
  }
