// Stand-in for XNA 4.0 (Microsoft.Xna.Framework.Input.Mouse): the pointer as the game window's mouse
// events report it (client coordinates; the wheel adds 120 a notch, as XNA's ScrollWheelValue).
using System.Windows.Forms;

namespace Microsoft.Xna.Framework.Input
{
    public static class Mouse
    {
        private static int x, y, wheel;
        private static MouseButtons buttons;

        /// <summary>
        /// Updated only by the control's events; XNA polls the live cursor.
        /// </summary>
        public static MouseState GetState()
        {
            return new MouseState(x, y, wheel, State(MouseButtons.Left), State(MouseButtons.Middle), State(MouseButtons.Right), State(MouseButtons.XButton1), State(MouseButtons.XButton2));
        }

        private static ButtonState State(MouseButtons button) => (buttons & button) != 0 ? ButtonState.Pressed : ButtonState.Released;

        internal static void Watch(Control control)
        {
            control.MouseMove += (sender, e) => Move(e);
            control.MouseDown += (sender, e) =>
            {
                Move(e);
                buttons |= e.Button;
            };
            control.MouseUp += (sender, e) =>
            {
                Move(e);
                buttons &= ~e.Button;
            };
            control.MouseWheel += (sender, e) => wheel += e.Delta;
        }

        private static void Move(MouseEventArgs e)
        {
            x = e.X;
            y = e.Y;
        }
    }
}
