/*
 * Four pivot states: RotateLeft, RotateRight and two free states.
 */
namespace DrasaZo
{
    public enum PivotState
    {
        RotateLeft,
        FreeReft,
        RotateRight,
        FreeRight
    }
}
