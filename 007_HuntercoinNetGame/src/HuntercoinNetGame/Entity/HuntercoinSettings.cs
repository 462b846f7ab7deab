/*
 * Holds the user's lasting preferences: window and full-screen sizes, daemon and RPC values, fees,
 * login, alarms, chat and window layout. Load reads the settings file through FileHelpers, falls
 * back to constructor defaults when reading throws or yields null, binds the MainGame and clamps
 * both fees. Save writes the same file through that bound MainGame, so an instance must come from
 * Load before Save is used. ApplyResolutionChange pushes the screen fields into
 * MainGame.GraphicsManager. SaveWindowSettings records window layout into WindowSettings for the
 * next Save.
 */
namespace HuntercoinNetGame.Entity
{
    using HuntercoinNetGame.Windows;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using Microsoft.Xna.Framework;
    using System;
    using System.Collections.Generic;
    using TomShane.Neoforce.Controls;
    using Awesomium.Core;

    public class HuntercoinSettings : SettingsBase
    {
        /// <summary>
        /// Static path computed once when the type initializes: the data folder from AppFolders
        /// combined with a fixed file name, shared by Load and Save.
        /// </summary>
        private static string FILE_NAME = System.IO.Path.Combine(AppFolders.GetFolderPath(AppFolders.Folders.Data), StringTable.xd(-1916506474));

        /// <summary>
        /// Set only by Load; the constructor leaves it null, and Save hands it to
        /// FileHelpers.SaveToFile.
        /// </summary>
        private MainGame _screenManager;

        /// <summary>
        /// Maps a window's Name to its last captured layout; SaveWindowSettings replaces any
        /// earlier entry for the same name rather than adding a second one.
        /// </summary>
        public Dictionary<string, WindowSetting> WindowSettings;

        /// <summary>
        /// Sets every default in one place; Load falls back to an instance from here when reading
        /// fails or returns null.
        /// </summary>
        public HuntercoinSettings()
        {
            this.ScreenWidth = 980;
            // Windowed default is 980 by 757 pixels (0x2f5 is 757).
            this.ScreenHeight = 0x2f5;
            this.DaemonPath = StringTable.xd(-1916505935);
            this.RPCUserName = StringTable.xd(-1916506259);
            this.RPCPassword = StringTable.xd(-1916506244);
            // The default address is hidden text, which this build keeps as a relative Uri.
            this.RPCAddress = new Uri(StringTable.xd(-1916506253), UriKind.RelativeOrAbsolute);
            this.OtherCommandLineArgs = StringTable.xd(-1916506345);
            this.WindowSettings = new Dictionary<string, WindowSetting>();
            this.UseTestnet = false;
            this.RestartDaemonOnGameStart = false;
            this.KillDaemonOnExit = true;
            this.DebugEnabled = true;
            this.DebugPort = 10051;
            this.FullScreen = false;
            // Full-screen default is 1280 by 1024 (0x500 by 0x400).
            this.FullScreenWidth = 0x500;
            this.FullScreenHeight = 0x400;
            // Both default fees sit exactly on their lower limits, MIN_FEE and MIN_PRIORITY_FEE,
            // so Load's clamping leaves them unchanged.
            this.NormalFee = 0.01f;
            this.PriorityFee = 0.02f;
            this.UserName = string.Empty;
            this.Password = string.Empty;
            this.RememberPassword = false;
            this.GUISettings = StringTable.xd(-1916506315);
            this.PendingSubscription = null;
            this.MinimizeToSystray = false;
            this.AlarmsSettings = new AlarmSettings();
            this.SoundEnabled = true;
            this.ChatServerAddress = StringTable.xd(-1916506488);
            this.ChatServerPort = 10049;
            this.ChatOpacity = 1f;
            this.SendError = true;
            this.MutedUsers = new List<string>();
        }

        /// <summary>
        /// Picks the back-buffer size from three cases. Full screen uses FullScreenWidth and
        /// FullScreenHeight. Leaving full screen (the setting is off but the manager is still full
        /// screen) uses a fixed 800 by 600. Staying windowed uses ScreenWidth and ScreenHeight. For
        /// example, with FullScreen false, ScreenWidth 980 and the game currently full screen, the
        /// window comes back at 800 by 600, not 980 wide.
        /// </summary>
        public void ApplyResolutionChange()
        {
            if (this.FullScreen)
            {
                MainGame.GraphicsManager.PreferredBackBufferWidth = this.FullScreenWidth;
                MainGame.GraphicsManager.PreferredBackBufferHeight = this.FullScreenHeight;
                MainGame.GraphicsManager.IsFullScreen = this.FullScreen;
            }
            else if (MainGame.GraphicsManager.IsFullScreen)
            {
                MainGame.GraphicsManager.PreferredBackBufferWidth = 800;
                MainGame.GraphicsManager.PreferredBackBufferHeight = 600;
            }
            else
            {
                MainGame.GraphicsManager.PreferredBackBufferWidth = this.ScreenWidth;
                MainGame.GraphicsManager.PreferredBackBufferHeight = this.ScreenHeight;
            }
            // Every branch ends here, so the manager's full-screen flag follows the setting before
            // ApplyChanges makes the new size and mode take effect.
            MainGame.GraphicsManager.IsFullScreen = this.FullScreen;
            MainGame.GraphicsManager.ApplyChanges();
        }

        /// <summary>
        /// A failed read is logged through LogMessageExceptionWithReport with its last argument
        /// true, and the game continues on defaults; the returned object is never null.
        /// </summary>
        public static HuntercoinSettings Load(MainGame screenManager)
        {
            HuntercoinSettings settings = null;
            try
            {
                settings = FileHelpers.LoadFromFile<HuntercoinSettings>(screenManager, FILE_NAME);
            }
            catch (Exception exception)
            {
                screenManager.LogMessageExceptionWithReport(StringTable.xd(-1916506462), exception, true);
            }
            if (settings == null)
            {
                settings = new HuntercoinSettings();
            }
            settings._screenManager = screenManager;
            // Stored fees are forced into range on every load: a NormalFee of 0 becomes 0.01 and a
            // PriorityFee of 7 becomes 5. A PriorityFee below 0.02 is raised to 0.02, even though
            // NormalFee may be as low as 0.01.
            settings.NormalFee = MathHelper.Clamp(settings.NormalFee, MIN_FEE, MAX_FEE);
            settings.PriorityFee = MathHelper.Clamp(settings.PriorityFee, MIN_PRIORITY_FEE, MAX_FEE);
            return settings;
        }

        public void Save()
        {
            FileHelpers.SaveToFile<HuntercoinSettings>(this._screenManager, FILE_NAME, this);
        }

        public void SaveWindowSettings(GUIWindow window)
        {
            // Takes a fresh snapshot of the window through WindowSetting's constructor; nothing
            // reaches disk until Save runs.
            this.WindowSettings[window.Name] = new WindowSetting(window);
        }

        public int ScreenWidth { get; set; }

        public int ScreenHeight { get; set; }

        public string DaemonPath { get; set; }

        public string RPCUserName { get; set; }

        public string RPCPassword { get; set; }

        public Uri RPCAddress { get; set; }

        /// <summary>
        /// Root address of the account web API that PlayerSession talks to; unset until configured.
        /// </summary>
        public Uri ApiAddress { get; set; }

        public string OtherCommandLineArgs { get; set; }

        public bool UseTestnet { get; set; }

        public bool RestartDaemonOnGameStart { get; set; }

        public bool KillDaemonOnExit { get; set; }

        public bool DebugEnabled { get; set; }

        public int DebugPort { get; set; }

        public bool FullScreen { get; set; }

        public int FullScreenWidth { get; set; }

        public int FullScreenHeight { get; set; }

        public bool MinimizeToSystray { get; set; }

        public float NormalFee { get; set; }

        public float PriorityFee { get; set; }

        /// <summary>
        /// The limits that Load clamps the fees to.
        /// </summary>
        public const float MIN_FEE = 0.01f;

        /// <summary>
        /// Lower limit for PriorityFee only; NormalFee uses MIN_FEE, and both share MAX_FEE as the
        /// upper limit.
        /// </summary>
        public const float MIN_PRIORITY_FEE = 0.02f;

        public const float MAX_FEE = 5f;

        public string UserName { get; set; }

        public string Password { get; set; }

        public bool RememberPassword { get; set; }

        public string GUISettings { get; set; }

        public string PendingSubscription { get; set; }

        public AlarmSettings AlarmsSettings { get; set; }

        public bool SoundEnabled { get; set; }

        public string ChatServerAddress { get; set; }

        public int ChatServerPort { get; set; }

        public float ChatOpacity { get; set; }

        public List<string> MutedUsers { get; private set; }

        public bool SendError { get; set; }

        /// <summary>
        /// Alarm switches and their sound settings; a new instance enables every alarm and the
        /// sound, with volume 10 and an approach range of 6.
        /// </summary>
        public class AlarmSettings
        {
            public AlarmSettings()
            {
                this.DestinationReached = true;
                this.Destruct = true;
                this.Disaster = true;
                this.EnableSound = true;
                this.EnemyApproaching = true;
                this.EnemyApproachRange = 6;
                this.KilledPlayer = true;
                this.KilledHunter = true;
                this.NewPlayer = true;
                this.SoundVolume = 10;
            }

            public bool EnableSound { get; set; }

            public short SoundVolume { get; set; }

            public bool Disaster { get; set; }

            public bool NewPlayer { get; set; }

            public bool KilledPlayer { get; set; }

            public bool KilledHunter { get; set; }

            public bool Destruct { get; set; }

            public bool EnemyApproaching { get; set; }

            public short EnemyApproachRange { get; set; }

            public bool DestinationReached { get; set; }

            /// <summary>
            /// Serializes the ten values into an anonymous object whose property names equal these
            /// property names, giving one flat JSON object.
            /// </summary>
            public string ToJSON()
            {
                return JsonConvert.SerializeObject(new { 
                    EnableSound = this.EnableSound, 
                    SoundVolume = this.SoundVolume, 
                    Disaster = this.Disaster, 
                    NewPlayer = this.NewPlayer, 
                    KilledPlayer = this.KilledPlayer, 
                    KilledHunter = this.KilledHunter, 
                    Destruct = this.Destruct, 
                    EnemyApproaching = this.EnemyApproaching, 
                    EnemyApproachRange = this.EnemyApproachRange, 
                    DestinationReached = this.DestinationReached
                });
            }

            /// <summary>
            /// Reads the values back from an Awesomium JSValue by taking its string form as JSON
            /// text and reading one key per property. Each cast converts the token directly, with
            /// no default put in for a key that is absent or of another type.
            /// </summary>
            internal void FromJSON(JSValue jSValue)
            {
                JObject obj2 = JsonConvert.DeserializeObject<JObject>(jSValue.ToString());
                this.EnableSound = (bool) obj2[StringTable.xd(-1916505993)];
                this.SoundVolume = (short) obj2[StringTable.xd(-1916506111)];
                this.Disaster = (bool) obj2[StringTable.xd(-1916506093)];
                this.NewPlayer = (bool) obj2[StringTable.xd(-1916506078)];
                this.KilledPlayer = (bool) obj2[StringTable.xd(-1916506062)];
                this.KilledHunter = (bool) obj2[StringTable.xd(-1916505891)];
                this.Destruct = (bool) obj2[StringTable.xd(-1916505880)];
                this.EnemyApproaching = (bool) obj2[StringTable.xd(-1916505857)];
                this.EnemyApproachRange = (short) obj2[StringTable.xd(-1916505978)];
                this.DestinationReached = (bool) obj2[StringTable.xd(-1916505944)];
            }
        }

        /// <summary>
        /// Snapshot of a GUIWindow's layout (expanded and collapsed bounds, collapsed state and
        /// dock) taken at construction; the private constructor leaves all four at their defaults.
        /// </summary>
        public class WindowSetting
        {
            private WindowSetting()
            {
            }

            public WindowSetting(GUIWindow window)
            {
                this.ExpandedBound = window.GetExpandedBounds();
                this.CollapsedBound = window.GetCollapsedBounds();
                this.IsCollapsed = window.IsCollapsedState();
                this.Dock = window.GetDock();
            }

            public Rectangle ExpandedBound { get; set; }

            public Rectangle CollapsedBound { get; set; }

            public bool IsCollapsed { get; set; }

            public GUIWindow.Docks Dock { get; set; }
        }
    }
}
