// Stand-in for XNA 4.0 (Microsoft.Xna.Framework.Input.ButtonState and KeyState).
namespace Microsoft.Xna.Framework.Input
{
    public enum ButtonState
    {
        Released = 0,
        Pressed = 1,
    }

    public enum KeyState
    {
        Up = 0,
        Down = 1,
    }
}
