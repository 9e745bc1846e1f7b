/*
 * Pointer input phases, from first press through holding to release.
 */
namespace SollaRio
{
  public enum InputState
  {
    Undefined = 0,
    Pressed   = 1,
    Moved     = 2,
    Holding   = 3,    
    Released  = 4
  };
}
