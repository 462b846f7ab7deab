// Stand-in for XNA 4.0 (Microsoft.Xna.Framework.Input.Keyboard): the keys held down, as the game
// window's key events report them.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Microsoft.Xna.Framework.Input
{
    public static class Keyboard
    {
        private static readonly HashSet<Keys> Held = new HashSet<Keys>();

        public static KeyboardState GetState()
        {
            lock (Held)
            {
                return new KeyboardState(Held.ToArray());
            }
        }

        /// <summary>Follows the key events of the window (WinForms names Shift, Ctrl and Alt without a side: they count as the left ones).</summary>
        internal static void Watch(Control window)
        {
            window.KeyDown += (sender, e) => Set(e.KeyCode, true);
            window.KeyUp += (sender, e) => Set(e.KeyCode, false);
            window.LostFocus += (sender, e) =>
            {
                lock (Held)
                {
                    Held.Clear();
                }
            };
        }

        private static void Set(System.Windows.Forms.Keys code, bool down)
        {
            Keys key = code == System.Windows.Forms.Keys.ShiftKey ? Keys.LeftShift
                : code == System.Windows.Forms.Keys.ControlKey ? Keys.LeftControl
                : code == System.Windows.Forms.Keys.Menu ? Keys.LeftAlt
                : (Keys)(int)code;
            lock (Held)
            {
                if (down)
                {
                    Held.Add(key);
                }
                else
                {
                    Held.Remove(key);
                }
            }
        }
    }
}
