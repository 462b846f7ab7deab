// Stand-in for XNA 4.0 (Microsoft.Xna.Framework.Input.Mouse): the pointer as the game window's mouse
// events report it (client coordinates; the wheel adds 120 a notch, as XNA's ScrollWheelValue).
using System;
using System.Windows.Forms;

namespace Microsoft.Xna.Framework.Input
{
    public static class Mouse
    {
        private static Control window;
        private static int x, y, wheel;
        private static MouseButtons buttons;

        public static IntPtr WindowHandle { get; set; }

        public static MouseState GetState()
        {
            return new MouseState(x, y, wheel, State(MouseButtons.Left), State(MouseButtons.Middle), State(MouseButtons.Right), State(MouseButtons.XButton1), State(MouseButtons.XButton2));
        }

        public static void SetPosition(int newX, int newY)
        {
            x = newX;
            y = newY;
            if (window != null)
            {
                Cursor.Position = window.PointToScreen(new System.Drawing.Point(newX, newY));
            }
        }

        private static ButtonState State(MouseButtons button) => (buttons & button) != 0 ? ButtonState.Pressed : ButtonState.Released;

        internal static void Watch(Control control)
        {
            window = control;
            WindowHandle = control.Handle;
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
