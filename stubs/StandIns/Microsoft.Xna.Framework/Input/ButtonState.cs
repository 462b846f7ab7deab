// Stand-in for XNA 4.0 (Microsoft.Xna.Framework.Input.ButtonState).
namespace Microsoft.Xna.Framework.Input
{
    public enum ButtonState
    {
        Released = 0,
        Pressed = 1,
    }
}
