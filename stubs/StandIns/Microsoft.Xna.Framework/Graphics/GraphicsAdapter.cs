// Stand-in for XNA 4.0 (Microsoft.Xna.Framework.Graphics GraphicsAdapter, DisplayMode,
// DisplayModeCollection): the primary screen's size and the common modes that fit in it.
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Microsoft.Xna.Framework.Graphics
{
    public class DisplayMode
    {
        internal DisplayMode(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }
        public int Height { get; }
        public SurfaceFormat Format => SurfaceFormat.Color;

        public override string ToString() => "{Width:" + Width + " Height:" + Height + " Format:" + Format + "}";
    }

    public class DisplayModeCollection : IEnumerable<DisplayMode>
    {
        private readonly List<DisplayMode> modes;

        internal DisplayModeCollection(List<DisplayMode> modes)
        {
            this.modes = modes;
        }

        public IEnumerator<DisplayMode> GetEnumerator() => modes.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class GraphicsAdapter
    {
        private static readonly int[,] CommonModes = { { 640, 480 }, { 800, 600 }, { 1024, 768 }, { 1280, 720 }, { 1280, 800 }, { 1280, 1024 }, { 1366, 768 }, { 1440, 900 }, { 1600, 900 }, { 1680, 1050 }, { 1920, 1080 }, { 1920, 1200 }, { 2560, 1440 } };

        public static GraphicsAdapter DefaultAdapter { get; } = new GraphicsAdapter();

        public DisplayMode CurrentDisplayMode
        {
            get
            {
                System.Drawing.Rectangle screen = Screen.PrimaryScreen.Bounds;
                return new DisplayMode(screen.Width, screen.Height);
            }
        }

        public DisplayModeCollection SupportedDisplayModes
        {
            get
            {
                DisplayMode current = CurrentDisplayMode;
                List<DisplayMode> modes = new List<DisplayMode>();
                for (int i = 0; i < CommonModes.GetLength(0); i++)
                {
                    if (CommonModes[i, 0] <= current.Width && CommonModes[i, 1] <= current.Height && (CommonModes[i, 0] != current.Width || CommonModes[i, 1] != current.Height))
                    {
                        modes.Add(new DisplayMode(CommonModes[i, 0], CommonModes[i, 1]));
                    }
                }
                modes.Add(current);
                return new DisplayModeCollection(modes);
            }
        }
    }
}
