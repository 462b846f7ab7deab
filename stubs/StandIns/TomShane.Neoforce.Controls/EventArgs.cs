// Stand-in for Neoforce Controls (TomShane.Neoforce.Controls): the event arguments, handlers and
// enums that the game uses.
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace TomShane.Neoforce.Controls
{
    public class EventArgs : System.EventArgs
    {
        public bool Handled;
    }

    public class MouseEventArgs : EventArgs
    {
        public MouseButton Button;
        public Point Position;
        public Point Difference;
        public MouseScrollDirection ScrollDirection;

        /// <summary>A copy with the position made relative to the control's top-left corner.</summary>
        internal MouseEventArgs RelativeTo(Control control)
        {
            Rectangle rect = control.AbsoluteRect;
            return new MouseEventArgs { Button = Button, Difference = Difference, ScrollDirection = ScrollDirection, Position = new Point(Position.X - rect.X, Position.Y - rect.Y) };
        }
    }

    public class KeyEventArgs : EventArgs
    {
        public Keys Key;
    }

    public class ResizeEventArgs : EventArgs
    {
        public int Width, Height, OldWidth, OldHeight;

        public ResizeEventArgs(int width, int height, int oldWidth, int oldHeight)
        {
            Width = width;
            Height = height;
            OldWidth = oldWidth;
            OldHeight = oldHeight;
        }
    }

    public class MoveEventArgs : EventArgs
    {
        public int Left, Top, OldLeft, OldTop;

        public MoveEventArgs(int left, int top, int oldLeft, int oldTop)
        {
            Left = left;
            Top = top;
            OldLeft = oldLeft;
            OldTop = oldTop;
        }
    }

    public class WindowClosingEventArgs : EventArgs
    {
        public bool Cancel;
    }

    public class WindowClosedEventArgs : EventArgs
    {
        public bool Dispose;
    }

    public delegate void EventHandler(object sender, EventArgs e);
    public delegate void MouseEventHandler(object sender, MouseEventArgs e);
    public delegate void KeyEventHandler(object sender, KeyEventArgs e);
    public delegate void ResizeEventHandler(object sender, ResizeEventArgs e);
    public delegate void WindowClosingEventHandler(object sender, WindowClosingEventArgs e);
    public delegate void WindowClosedEventHandler(object sender, WindowClosedEventArgs e);

    public enum MouseButton { None, Left, Right, Middle }

    public enum MouseScrollDirection { None, Up, Down }

    [Flags]
    public enum Anchors { None = 0, Left = 1, Top = 2, Right = 4, Bottom = 8 }

    public enum SizeMode { Normal, Stretched }

    public enum ButtonMode { Normal, PushButton }

    public enum ModalResult { None, Cancel, Yes, No }

    public enum Alignment { TopLeft, MiddleLeft, MiddleCenter }

    public enum BlendingMode { Default, None }
}
