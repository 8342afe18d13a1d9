/*
 * Four directions in counterclockwise order from Right, with values 0 to 3, then None.
 */
namespace Core
{
    public enum Direction
    {
        Right,
        Up,
        Left,
        Down,
        None
    }
}
