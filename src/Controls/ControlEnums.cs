/*
 * Enums for mouse drag actions, the pointer's edge or corner region, and a sculpture mode.
 */
namespace TelroNor.Controls
{
    public enum MouseActionEx
    {
        None,
        Drag,
        DragMove
    }

    public enum MouseLocationEnum
    {
        None,
        Left,
        Up,
        Right,
        Down,
        LeftUp,
        LeftDown,
        RightUp,
        RightDown
    }

    /// <summary>
    /// Only this enum pins numeric values, 0 to 2.
    /// </summary>
    public enum SculptureAction
    {
        Nomal = 0, Video = 1, Image = 2
    }
}
