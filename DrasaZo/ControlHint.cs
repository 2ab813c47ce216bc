/*
 * Control hints: None, or Accelerate, Slide, Shoot or Reverse.
 */
namespace DrasaZo
{
    public enum ControlHint
    {
        None,
        Accelerate,
        Slide,
        Shoot,
        Reverse
    }
}
