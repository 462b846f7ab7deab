// Stand-in for XNA 4.0 (Microsoft.Xna.Framework GraphicsDeviceManager, GraphicsDeviceInformation,
// PreparingDeviceSettingsEventArgs): makes the game's GraphicsDevice (an in-memory back buffer) of the
// preferred size, after PreparingDeviceSettings, and sizes the window to it. When the window's client
// area changes size the back buffer follows (before the game hears of the change).
using System;
using System.Windows.Forms;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
    public class GraphicsDeviceInformation
    {
        public GraphicsAdapter Adapter { get; set; }
        public GraphicsProfile GraphicsProfile { get; set; }
        public PresentationParameters PresentationParameters { get; set; }
    }

    public class PreparingDeviceSettingsEventArgs : EventArgs
    {
        public PreparingDeviceSettingsEventArgs(GraphicsDeviceInformation graphicsDeviceInformation)
        {
            GraphicsDeviceInformation = graphicsDeviceInformation;
        }

        public GraphicsDeviceInformation GraphicsDeviceInformation { get; private set; }
    }

    public class GraphicsDeviceManager : IGraphicsDeviceService, IDisposable
    {
        public static readonly int DefaultBackBufferWidth = 800;
        public static readonly int DefaultBackBufferHeight = 480;

        private readonly Game game;

        public GraphicsDeviceManager(Game game)
        {
            this.game = game;
            PreferredBackBufferWidth = DefaultBackBufferWidth;
            PreferredBackBufferHeight = DefaultBackBufferHeight;
            game.Services.AddService(typeof(IGraphicsDeviceService), this);
            game.Window.BackBufferFollowsSize = OnClientSizeChanged;
        }

        public GraphicsDevice GraphicsDevice { get; private set; }
        public int PreferredBackBufferWidth { get; set; }
        public int PreferredBackBufferHeight { get; set; }
        public bool IsFullScreen { get; set; }

        public event EventHandler<PreparingDeviceSettingsEventArgs> PreparingDeviceSettings;
        public event EventHandler<EventArgs> DeviceReset;

        /// <summary>Makes the device (first time) or a new back buffer from the preferred settings, and fits the window to it.</summary>
        public void ApplyChanges()
        {
            GameForm form = game.Form;
            form.ChangingDevice = true;
            try
            {
                // Full screen here is a maximized borderless window; XNA switches the display mode
                // instead.
                form.FormBorderStyle = IsFullScreen ? FormBorderStyle.None : game.Window.AllowUserResizing ? FormBorderStyle.Sizable : FormBorderStyle.FixedSingle;
                form.WindowState = IsFullScreen ? FormWindowState.Maximized : FormWindowState.Normal;
                if (!IsFullScreen)
                {
                    form.ClientSize = new System.Drawing.Size(PreferredBackBufferWidth, PreferredBackBufferHeight);
                }
            }
            finally
            {
                form.ChangingDevice = false;
            }
            System.Drawing.Size size = IsFullScreen ? Screen.FromControl(form).Bounds.Size : form.ClientSize;
            PresentationParameters parameters = new PresentationParameters
            {
                BackBufferWidth = size.Width,
                BackBufferHeight = size.Height,
                IsFullScreen = IsFullScreen,
            };
            // The profile is always Reach here; XNA takes the manager's GraphicsProfile setting.
            GraphicsDeviceInformation information = new GraphicsDeviceInformation { Adapter = GraphicsAdapter.DefaultAdapter, GraphicsProfile = GraphicsProfile.Reach, PresentationParameters = parameters };
            PreparingDeviceSettings?.Invoke(this, new PreparingDeviceSettingsEventArgs(information));
            if (GraphicsDevice == null)
            {
                // No DeviceCreated event is raised here, unlike XNA.
                GraphicsDevice = new GraphicsDevice(information.PresentationParameters, information.GraphicsProfile);
            }
            else
            {
                Reset(information.PresentationParameters);
            }
        }

        private void Reset(PresentationParameters parameters)
        {
            GraphicsDevice.Reset(parameters);
            DeviceReset?.Invoke(this, EventArgs.Empty);
        }

        private void OnClientSizeChanged()
        {
            System.Drawing.Size size = game.Form.ClientSize;
            if (GraphicsDevice == null || size.Width == 0 || size.Height == 0)
            {
                return;
            }
            PresentationParameters parameters = GraphicsDevice.PresentationParameters.Clone();
            parameters.BackBufferWidth = size.Width;
            parameters.BackBufferHeight = size.Height;
            Reset(parameters);
        }

        public void Dispose()
        {
            GraphicsDevice?.Dispose();
        }
    }
}
