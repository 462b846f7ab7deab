// Stand-in for XNA 4.0 (Microsoft.Xna.Framework.Input.MouseState): pointer position in window
// client coordinates, buttons and the accumulated wheel value at one moment.
namespace Microsoft.Xna.Framework.Input
{
    public struct MouseState
    {
        public MouseState(int x, int y, int scrollWheel, ButtonState leftButton, ButtonState middleButton, ButtonState rightButton, ButtonState xButton1, ButtonState xButton2)
        {
            X = x;
            Y = y;
            ScrollWheelValue = scrollWheel;
            LeftButton = leftButton;
            MiddleButton = middleButton;
            RightButton = rightButton;
            XButton1 = xButton1;
            XButton2 = xButton2;
        }

        public int X { get; }
        public int Y { get; }
        public int ScrollWheelValue { get; }
        public ButtonState LeftButton { get; }
        public ButtonState MiddleButton { get; }
        public ButtonState RightButton { get; }
        public ButtonState XButton1 { get; }
        public ButtonState XButton2 { get; }

        public static bool operator ==(MouseState a, MouseState b) =>
            a.X == b.X && a.Y == b.Y && a.ScrollWheelValue == b.ScrollWheelValue && a.LeftButton == b.LeftButton && a.MiddleButton == b.MiddleButton
            && a.RightButton == b.RightButton && a.XButton1 == b.XButton1 && a.XButton2 == b.XButton2;
        public static bool operator !=(MouseState a, MouseState b) => !(a == b);

        public override bool Equals(object obj) => obj is MouseState m && this == m;
        public override int GetHashCode() => X ^ (Y << 12) ^ (ScrollWheelValue << 24) ^ ((int)LeftButton << 1) ^ ((int)RightButton << 2);
    }
}
