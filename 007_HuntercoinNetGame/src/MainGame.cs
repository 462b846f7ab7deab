/*
 * Runs the game loop. It loads settings and logging, builds the GUI manager, tray icon and game
 * components, and then each frame handles shortcut keys and updates and draws a stack of scene
 * layers on top of the registered components. Scenes live in GameLayers, bottom first. Update and
 * Draw walk down from the top layer past paused ones and then run upward. Assets are loaded
 * through the content manager and cached by name in per-type dictionaries. Aggregator events
 * switch the daemon component on or off and drive the browser panel, and errors go through
 * LogError to log files, the panel and an optional reporter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using NLog;
using NLog.Config;
using NLog.Targets;

using HuntercoinNetGame.Entity;
using Mithril.Core.EventAggregator;

using Keys = Microsoft.Xna.Framework.Input.Keys;
using Manager = TomShane.Neoforce.Controls.Manager;
using Icon = System.Drawing.Icon;
using Size = System.Drawing.Size;

/// <summary>
/// This is the main type for your game.
/// </summary>
public sealed class MainGame : Game,
	IEventHandler<ConnectSuccess>, IEventHandler<AccountServerLostEvent>, IEventHandler<SessionEndedEvent>, IEventHandler<AccountServerRestoredEvent>,
	IEventHandler<NewsEvent>, IEventHandler<GameLoadFail>, IEventHandler<GameStateLoadedEvent>, IEventHandler<LoadStateChangedEvent>,
	IEventHandler<LoadStateReadyEvent>, IEventHandler<CountdownAnnouncementEvent>
{
	/// <summary>
	/// Holds the one sound PlaySound may have playing. It is paired with currentSoundName, and
	/// StopSound clears both together.
	/// </summary>
	private SoundEffectInstance currentSound;
	private string currentSoundName;
	/// <summary>
	/// Set by F12 or a countdown announcement. Draw reads it once per frame and resets it after
	/// saving, using screenshotFileName as the file type.
	/// </summary>
	private bool drawScreenshot;
	private string screenshotFileName;
	private IPublishers publishers;

	/// <summary>
	/// Static handles let other components reach the graphics device, the shared sprite batch and
	/// the content manager without a reference to this instance.
	/// </summary>
	public static GraphicsDeviceManager GraphicsManager;
	public static SpriteBatch MainSpriteBatch;
	public static ContentManager ContentLoader;

	public GameplayScreen WorldScreen;
	public GameScreen LoadingScreen;
	/// <summary>
	/// Per-type asset caches keyed by content name. The Get and Load methods fill them and
	/// UnloadContent clears them.
	/// </summary>
	public Dictionary<string, Texture2D> Textures;
	public Dictionary<string, Texture3D> Textures3D;
	public Dictionary<string, SpriteFont> FontList;
	public Dictionary<string, Model> Models;
	public Dictionary<string, SoundEffect> Sounds;
	public HuntercoinSettings GameSettings;
	public ClientStates DaemonHost;
	public PlayerSession ErrorReporter;
	public MapComponent MapController;
	public PathOverlayComponent PathOverlay;
	public FpsCounter FpsCounter;
	public AnimationManager Animations;
	public ClientGameStatus GameStatus;
	public AlarmSoundPlayer AlarmPlayer;
	public ParallaxBackground Background;
	public HunterOverlayManager HunterOverlays;
	public CountdownComponent Countdown;
	public CursorOverlay CursorOverlay;
	public GameBrowserForm MessagePanel;
	public UriCommandHandler UriCommandHandler;
	public Wallet Wallet;
	public static Logger Log;
	/// <summary>
	/// Scene stack: index 0 is the bottom layer and the last entry is the top. AddComponent pushes
	/// and RemoveComponent pops.
	/// </summary>
	public List<GameScene> GameLayers;

	public static Manager GuiManager;

	/// <summary>
	/// Set once the game has decided to exit, so that OnWindowClosing lets the next close go
	/// through instead of cancelling it.
	/// </summary>
	private bool exiting;
	/// <summary>
	/// Keyboard state from the previous frame. buttonPress compares against it to detect the frame
	/// a key goes down.
	/// </summary>
	KeyboardState oldKeyboardState;
	private Form GameWindow;
	private bool isShuttingDown;
	private NotifyIcon NotifyIcon;
	private Icon GameIcon;

	public MainGame()
	{
		// Subscriptions are made first, before any other member exists. Handlers use MessagePanel
		// and DaemonHost, so they only work for events that arrive after Initialize has created
		// those.
		publishers = EventAggregator.Default;
		RegisterEvents();

		SetForm((Form)Form.FromHandle(Window.Handle));
		GameLayers = new List<GameScene>();

		GameSettings = HuntercoinSettings.Load(this);
		
		// Settings keep the volume on a 0–10 scale. For example, a stored 7 gives a master volume
		// of 0.7.
		SoundEffect.MasterVolume = GameSettings.AlarmsSettings.SoundVolume / 10f;
		SetupLogging(GameSettings.DebugEnabled);

		GraphicsManager = new GraphicsDeviceManager(this);
		Content.RootDirectory = StringTable.Get(-1916509322);
		// Runs whenever the client area changes, and keeps the saved screen size in step with the
		// GUI manager's size. Both sizes are compared before they are overwritten, so `changed` is
		// false for a plain minimize or restore at the same size. That case is the one where the
		// panel leaves full screen and resends its startup message.
		Window.ClientSizeChanged += delegate(object sender, EventArgs e) {
			if (GuiManager != null)
			{
				bool changed = GameSettings.ScreenWidth != GuiManager.ScreenWidth || GameSettings.ScreenHeight != GuiManager.ScreenHeight;
				GameSettings.ScreenWidth = GuiManager.ScreenWidth;
				GameSettings.ScreenHeight = GuiManager.ScreenHeight;

				if (GuiManager.Window.WindowState == FormWindowState.Minimized)
				{
					if (GameSettings.MinimizeToSystray)
					{
						// With minimize-to-tray enabled, the window is hidden and only the tray
						// icon remains. The tray double-click handler in CreateManager reverses
						// this.
						GuiManager.Window.Visible = false;
						GetTrayIcon().Visible = true;
					}
				}
				else if (GuiManager.Window.WindowState == FormWindowState.Normal)
				{
					if (!changed)
					{
						MessagePanel.ExitFullScreen();
						MessagePanel.SendStartup();
					}
				}


			}
			// The panel is resized to the device viewport on every size change, including
			// minimize.
			if (MessagePanel != null)
			{
				MessagePanel.SetSize(this.GraphicsDevice.Viewport.Width, this.GraphicsDevice.Viewport.Height);
			}
		};
		SetShuttingDown(false);
		Exiting += (sender, args) => {
									// The shutting-down flag is raised before the settings are written,
									// so other code can tell that shutdown is under way.
									SetShuttingDown(true);
									// Settings are saved before the daemon is killed, so the
									// latest screen size and options persist whether or not the
									// kill succeeds.
									GameSettings.Save();
	                         		if (GameSettings.KillDaemonOnExit)
	                         		{
	                         			DaemonHost.Kill();
	                         		}
								};
		GraphicsManager.PreparingDeviceSettings += (o, c) =>
		{
			// Render targets discard their contents when switched, so each target must be fully
			// redrawn each frame.
			c.GraphicsDeviceInformation.PresentationParameters.RenderTargetUsage = RenderTargetUsage.DiscardContents;
		};
		if (GameSettings.FullScreen)
		{
			// If applying the full-screen size throws, the exception is logged and the windowed
			// size from settings is used instead.
			try
			{
				GraphicsManager.IsFullScreen = true;
				GraphicsManager.PreferredBackBufferWidth = GameSettings.FullScreenWidth;
				GraphicsManager.PreferredBackBufferHeight = GameSettings.FullScreenHeight;
			}
			catch (Exception ex)
			{
				LogException(ex);
				GraphicsManager.IsFullScreen = false;
				GraphicsManager.PreferredBackBufferWidth = GameSettings.ScreenWidth;
				GraphicsManager.PreferredBackBufferHeight = GameSettings.ScreenHeight;
			}
		}
		else
		{
			GraphicsManager.IsFullScreen = false;
			GraphicsManager.PreferredBackBufferWidth = GameSettings.ScreenWidth;
			GraphicsManager.PreferredBackBufferHeight = GameSettings.ScreenHeight;
		}
		IsMouseVisible = true;
		Window.AllowUserResizing = true;
		// Wallet is created here rather than in Initialize, so it exists before any component is
		// built.
		Wallet = new Wallet(this);
	}

	#region Exception reporting and debugging

	public Form GetForm()
	{
		return GameWindow;
	}

	public void SetForm(Form value)
	{
		GameWindow = value;
	}

	public bool IsShuttingDown()
	{
		return isShuttingDown;
	}

	public void SetShuttingDown(bool value)
	{
		this.isShuttingDown = value;
	}

	public void LogException(Exception ex)
	{
		LogError(ex.Source, null, ex, false);
	}

	public void LogExceptionWithReport(Exception ex, bool sendError)
	{
		LogError(ex.Source, null, ex, sendError);
	}

	public void LogMessageException(string message, Exception ex)
	{
		LogError(ex.Source, message, ex, false);
	}

	public void LogMessageExceptionWithReport(string message, Exception ex, bool sendError)
	{
		LogError(ex.Source, message, ex, sendError);
	}

	/// <summary>
	/// Central error path. It writes one formatted line (origin and exception message, plus the
	/// caller's message when given) to the NLog logger. It also adds that line to the panel's log,
	/// and shows it as panel status while the daemon is not Ready. It sends the exception to
	/// ErrorReporter only when both the caller's sendError and the user's SendError setting are
	/// true.
	/// </summary>
	public void LogError(string origin, string message, Exception ex, bool sendError)
	{
		string logmsg;
		if (string.IsNullOrEmpty(message))
		{
			logmsg = string.Format(StringTable.Get(-1916509436), origin, ex.Message);
		}
		else
		{
			logmsg = string.Format(StringTable.Get(-1916509414), origin, message, ex.Message);
		}
		// Log is null until SetupLogging has run, so early calls skip file logging.
		if (Log != null) Log.Error(logmsg, ex);
		if (MessagePanel != null)
		{
			try
			{
				MessagePanel.AddLogMessage(DateTime.Now, StringTable.Get(-1916518906), logmsg, null);
				if (DaemonHost.GetState() != ClientStates.LoadState.Ready)
				{
					MessagePanel.SendKeyValueUpdate(StringTable.Get(-1916509403), string.IsNullOrEmpty(message) ? logmsg : message);
				}
			}
			catch (Exception ex2)
			{
				if (Log != null) Log.Error(logmsg, ex2);
			}
		}

		if (ErrorReporter != null)
		{
			if (sendError && GameSettings.SendError)
			{
				ErrorReporter.SendException(origin, message, ex);
			}
		}
	}

	/// <summary>
	/// Formats the message with string.Format and passes it to LogDebug.
	/// </summary>
	public void LogDebugFormat(string cstring, object[] message)
	{
		LogDebug(string.Format(cstring, message));
	}

	/// <summary>
	/// Writes to the debug log and the panel log. It also mirrors to the panel status line while
	/// the daemon is not Ready, the same way LogError does.
	/// </summary>
	public void LogDebug(string message)
	{
		if (Log != null)
		{
			Log.Debug(message);
		}
		if (MessagePanel != null)
		{
			MessagePanel.AddLogMessage(DateTime.Now, StringTable.Get(-1916530882), message, null);
			if (DaemonHost.GetState() != ClientStates.LoadState.Ready)
			{
				MessagePanel.SendKeyValueUpdate(StringTable.Get(-1916509403), message);
			}
		}
	}

	public NotifyIcon GetTrayIcon()
	{
		return NotifyIcon;
	}

	public void SetTrayIcon(NotifyIcon notifyIcon)
	{
		this.NotifyIcon = notifyIcon;
	}

	public Icon GetTrayIconImage()
	{
		return GameIcon;
	}

	public void SetTrayIconImage(Icon value)
	{
		this.GameIcon = value;
	}

	/// <summary>
	/// Builds two file targets that roll over daily and keep 3 archives each. The first receives
	/// Debug and above only when isDebugMode is true. The second always receives Error and above.
	/// An existing NLog configuration is extended rather than replaced, and assigning it back makes
	/// NLog apply the new rules.
	/// </summary>
	private static void SetupLogging(bool isDebugMode)
	{
		FileTarget fileTarget = new FileTarget();

		fileTarget.FileName = Path.Combine(AppFolders.GetFolderPath(AppFolders.Folders.Log), StringTable.Get(-1916509392));
		fileTarget.KeepFileOpen = true;
		fileTarget.ConcurrentWrites = true;
		fileTarget.ArchiveNumbering = ArchiveNumberingMode.Date;
		fileTarget.MaxArchiveFiles = 3;
		fileTarget.CreateDirs = true;
		fileTarget.ArchiveEvery = FileArchivePeriod.Day;
		fileTarget.ArchiveFileName = Path.Combine(AppFolders.GetFolderPath(AppFolders.Folders.Log), StringTable.Get(-1916509247));
		fileTarget.Layout = new NLog.Layouts.SimpleLayout(StringTable.Get(-1916511141));

		FileTarget fileErrorTarget = new FileTarget();

		fileErrorTarget.FileName = Path.Combine(AppFolders.GetFolderPath(AppFolders.Folders.Log), StringTable.Get(-1916509202));
		fileErrorTarget.KeepFileOpen = true;
		fileErrorTarget.ConcurrentWrites = true;
		fileErrorTarget.ArchiveNumbering = ArchiveNumberingMode.Date;
		fileErrorTarget.MaxArchiveFiles = 3;
		fileErrorTarget.CreateDirs = true;
		fileErrorTarget.ArchiveEvery = FileArchivePeriod.Day;
		fileErrorTarget.ArchiveFileName = Path.Combine(AppFolders.GetFolderPath(AppFolders.Folders.Log), StringTable.Get(-1916509192));
		fileErrorTarget.Layout = new NLog.Layouts.SimpleLayout(StringTable.Get(-1916511141));

		
		if (NLog.LogManager.Configuration == null)
		{
			NLog.LogManager.Configuration = new NLog.Config.LoggingConfiguration();
		}

		LoggingConfiguration config = NLog.LogManager.Configuration;
		config.AddTarget(StringTable.Get(-1916513591), fileTarget);
		config.AddTarget(StringTable.Get(-1916509306), fileErrorTarget);
		if (isDebugMode)
		{
			config.LoggingRules.Add(new LoggingRule(StringTable.Get(-1916509285), LogLevel.Debug, fileTarget));
		}
		config.LoggingRules.Add(new LoggingRule(StringTable.Get(-1916509285), LogLevel.Error, fileErrorTarget));
		NLog.LogManager.Configuration = config;

		Log = NLog.LogManager.GetLogger(StringTable.Get(-1916509285));
		Log.Debug(StringTable.Get(-1916509266), Application.ProductVersion);
	}

	#endregion

	#region Initizialization and setup

    /// <summary>
    /// Does the same work as the ClientSizeChanged delegate in the constructor: it syncs the saved
    /// size, hides to the tray on minimize and resizes the panel.
    /// </summary>
    void OnScreenSizeChanged(object sender, EventArgs ev) {
		if (GuiManager != null) {
			bool changed = GameSettings.ScreenWidth != GuiManager.ScreenWidth || GameSettings.ScreenHeight != GuiManager.ScreenHeight;
			GameSettings.ScreenWidth = GuiManager.ScreenWidth;
			GameSettings.ScreenHeight = GuiManager.ScreenHeight;

			if (GuiManager.Window.WindowState == FormWindowState.Minimized) {
				if (GameSettings.MinimizeToSystray) {
					GuiManager.Window.Visible = false;
					GetTrayIcon().Visible = true;
				}
			} else if (GuiManager.Window.WindowState == FormWindowState.Normal) {
				if (!changed) {
					MessagePanel.ExitFullScreen();
					MessagePanel.SendStartup();
				}
			}


		}
		if (MessagePanel != null) {
			MessagePanel.SetSize(this.GraphicsDevice.Viewport.Width, this.GraphicsDevice.Viewport.Height);
		}
    }

    private void CreateManager()
    {
		// Created during Initialize, so GuiManager stays null before then. The size-change
		// handlers check for that.
		GuiManager = new Manager(this, GraphicsManager, StringTable.Get(-1916509601));
		GuiManager.DoubleClickTime = 300;
		GuiManager.Initialize();
        GuiManager.Input.KeyPress += OnKeyPress;

		GuiManager.WindowClosing += OnWindowClosing;
		// The minimum size is set on the outer window, so the border size is added to get a
		// 600×500 client area. For example, borders of 16×39 give a minimum of 616×539.
		Size windowBorders = GuiManager.Window.Size - GuiManager.Window.ClientSize;
		GuiManager.Window.MinimumSize = (new Size(600, 500)) + windowBorders;

		SetTrayIconImage(EmbeddedResourceLoader.LoadIcon(GetType(), StringTable.Get(-1916509587)));

		// set up notify icon
		SetTrayIcon(new NotifyIcon());
		GetTrayIcon().Text = Window.Title;
		GetTrayIcon().Icon = GuiManager.Window.Icon;
		// Double-clicking the tray icon restores a minimized window. It only unhides the window
		// and hides the tray icon when minimize-to-tray is on, but it always takes the panel out
		// of full screen.
		GetTrayIcon().MouseDoubleClick += (sender, ev) =>
		{
			if (GuiManager.Window.WindowState == FormWindowState.Minimized)
			{
				if (GameSettings.MinimizeToSystray)
				{
					GuiManager.Window.Visible = true;
					GetTrayIcon().Visible = false;
					GuiManager.Window.WindowState = FormWindowState.Normal;
				}
				MessagePanel.ExitFullScreen();
			}
		};
		GetTrayIcon().Visible = false;
    }
	/// <summary>
	/// Creates the caches, GUI and components in dependency order. GameStatus must exist before the
	/// panel, daemon host and reporter that take it. Components added to the collection are updated
	/// and drawn by base.Update and base.Draw. Several overlays start disabled and are turned on by
	/// shortcut keys or other code.
	/// </summary>
	protected override void Initialize()
	{
		Textures = new Dictionary<string, Texture2D>();
		Textures3D = new Dictionary<string, Texture3D>();
		Models = new Dictionary<string, Model>();
		FontList = new Dictionary<string, SpriteFont>();
		Sounds = new Dictionary<string, SoundEffect>();
		CreateManager();

		ContentLoader = Content;

		AlarmPlayer = new AlarmSoundPlayer(this);
		MapController = new MapComponent(this);
		Animations = new AnimationManager(this, 3);
		PathOverlay = new PathOverlayComponent(this);
		HunterOverlays = new HunterOverlayManager(this);

		CursorOverlay = new CursorOverlay(this);
		CursorOverlay.Enabled = false;
		CursorOverlay.Visible = false;

		FpsCounter = new FpsCounter(this);
		FpsCounter.Enabled = false;
		FpsCounter.Visible = false;

		Background = new ParallaxBackground(this);
		Background.Enabled = false;
		Background.Visible = false;

		Countdown = new CountdownComponent(this);
		Countdown.Enabled = false;
		Countdown.Visible = false;

		GameStatus = new ClientGameStatus(this);

		MessagePanel = new GameBrowserForm(this, GameStatus);
		MessagePanel.Enabled = true;
		MessagePanel.Visible = true;

		UriCommandHandler = new UriCommandHandler(this, MessagePanel);

		DaemonHost = new ClientStates(this, GameStatus);
		DaemonHost.Enabled = false;

		Components.Add(DaemonHost);

		ErrorReporter = new PlayerSession(this, GameStatus);

		Components.Add(ErrorReporter);
		Components.Add(MapController);
		Components.Add(Animations);
		Components.Add(PathOverlay);
		Components.Add(HunterOverlays);
		Components.Add(Background);
		Components.Add(CursorOverlay);
		Components.Add(GameStatus);
		Components.Add(MessagePanel);
		Components.Add(new GuiComponent(this, GuiManager));
		Components.Add(FpsCounter);
		Components.Add(Countdown);
		// Countdown is drawn after components with a lower DrawOrder, so it appears over them.
		Countdown.DrawOrder = 12;
		// Taking the state now means keys already held at startup are not seen as new presses on
		// the first frame.
		oldKeyboardState = Keyboard.GetState();
		base.Initialize();
	}

	/// <summary>
	/// Sets `exiting` before calling Exit, so the window-closing handler does not cancel this
	/// close.
	/// </summary>
	public void ExitGame()
	{
		exiting = true;
		base.Exit();
	}

	/// <summary>
	/// The first close request is cancelled. If the panel is showing, it is asked for GUI settings
	/// and to log out, and the game is left running. Otherwise the game exits. Once `exiting` is
	/// set, later close requests are not cancelled.
	/// </summary>
	private void OnWindowClosing(object sender, TomShane.Neoforce.Controls.WindowClosingEventArgs e)
	{
		if (!exiting)
		{
			e.Cancel = true;
			exiting = true;
			if (MessagePanel != null && MessagePanel.Visible)
			{
				MessagePanel.RequestGuiSettings();
				MessagePanel.Logout();
			}
			else
			{
				ExitGame();
			}
		}
	}

	private void OnKeyPress(Object sender, TomShane.Neoforce.Controls.KeyEventArgs e)
	{
		// Escape closes the cursor menu only if no GUI control has already handled the key.
		if ((e.Key == Keys.Escape) && (!e.Handled) && CursorOverlay.IsMenuOpen())
		{
			CursorOverlay.Hide();
		}
	}

	protected override void LoadContent()
	{
		MainSpriteBatch = new SpriteBatch(GraphicsDevice);
		// Warms the sound cache so PlaySound can find this entry in Sounds.
		GetSound(StringTable.Get(-1916519394));

		LoadingScreen = new GameScreen(this);
		// The loading screen becomes the first, bottom layer of the stack.
		AddComponent(LoadingScreen);

		if (MessagePanel != null)
		{
			MessagePanel.Initialize();
		}
		
		base.LoadContent();
	}

	/// <summary>
	/// Each layer unloads its own content first. Then the caches are emptied and the content
	/// manager releases every asset it loaded.
	/// </summary>
	protected override void UnloadContent()
	{
		foreach (GameScene Component in GameLayers)
		{
			Component.UnloadContent();
		}

		Textures.Clear();
		Textures3D.Clear();
		FontList.Clear();
		Models.Clear();
		Sounds.Clear();
		GameLayers.Clear();
		Content.Unload();
	}
	#endregion

	#region Update and render

	protected override void Update(GameTime gameTime)
	{
		try
		{
			// Shortcuts are read before the GUI and layers update, so a toggle takes effect in the
			// same frame.
			processShortcutKeys();

			GuiManager.Update(gameTime);

			int TOP = GameLayers.Count - 1;

			// Walks down from the top layer past every layer that is both paused and enabled; the
			// first layer that is not paused, or is disabled, becomes the lowest one updated. The
			// lowest layer is updated even when it is paused; an empty list throws, which the
			// outer catch logs.
			for (; TOP > 0 && GameLayers[TOP].isPaused && GameLayers[TOP].isEnabled; TOP--)
			{
				//Just continue decrementing until you find one that is not paused or is not enabled
			}

			try
			{
				for (int i = TOP; i < GameLayers.Count; i++)
				{
					GameLayers[i].Update(gameTime);
				}
			} catch (Exception ex) {
				Log.Error(GameStatus.UpdatingGameStatus ? StringTable.Get(-1916509667) : StringTable.Get(-1916509580), ex);
			}

		}
		catch (Exception ex)
		{
			LogException(ex);
		}
		finally
		{
			// base.Update runs in finally, so registered components keep updating even when a
			// layer throws.
			base.Update(gameTime);
		}
	}

	/// <summary>
	/// True only on the frame the key goes from up to down. Holding a key fires once.
	/// </summary>
	private bool buttonPress(KeyboardState ks, Keys k)
	{
		return (ks.IsKeyDown(k) && (!oldKeyboardState.IsKeyDown(k)));
	}

	/// <summary>
	/// Control-combinations and plain keys form two else-if chains, so at most one shortcut runs
	/// per frame. Since oldKeyboardState is updated at the end either way, a second key pressed in
	/// the same frame is not acted on later.
	/// </summary>
	private void processShortcutKeys()
	{
		KeyboardState ks = Keyboard.GetState();

		if (ks.IsKeyDown(Keys.LeftControl) || ks.IsKeyDown(Keys.RightControl))
		{
			if (buttonPress(ks, Keys.M))
			{
				ToggleMenu();
			}
			else if (buttonPress(ks, Keys.L) || buttonPress(ks, Keys.Space))
			{
			}
			else if (buttonPress(ks, Keys.H))
			{
				MessagePanel.ToggleFullScreen();
			}
			else if (buttonPress(ks, Keys.F9))
			{
				// Enabled and Visible are flipped separately, so they stay matched only if they
				// started equal. Initialize sets both to false.
				Background.Enabled = !Background.Enabled;
				Background.Visible = !Background.Visible;
			}
			else if (buttonPress(ks, Keys.F10)) 
			{
				FpsCounter.Enabled = !FpsCounter.Enabled;
				FpsCounter.Visible = !FpsCounter.Visible;
			}
			else if (buttonPress(ks, Keys.N))
			{
				WorldScreen.ToggleNameLabels();
			}
			else if (buttonPress(ks, Keys.D1))
			{
				MessagePanel.OpenStatusTab();
			} 
			else if (buttonPress(ks, Keys.D2))
			{
				MessagePanel.OpenPurchasesTab();
			}
			else if (buttonPress(ks, Keys.D3))
			{
				MessagePanel.OpenWalletTab();
			}
			else if (buttonPress(ks, Keys.D4))
			{
				MessagePanel.OpenBattleTab();
			}
			else if (buttonPress(ks, Keys.D5))
			{
				MessagePanel.OpenSpaceTab();
			}
			else if (buttonPress(ks, Keys.D6))
			{
				MessagePanel.OpenSettingsTab();
			}
			else if (buttonPress(ks, Keys.D7))
			{
				MessagePanel.OpenDeviceSettingsTab();
			}
			else if (buttonPress(ks, Keys.D8))
			{
			}
			else if (buttonPress(ks, Keys.Enter))
			{
				MessagePanel.ConnectChat();
			}
		}
		else
		{
			if (buttonPress(ks, Keys.F1))
			{
				MessagePanel.ToggleMenu();
			}
			else if (buttonPress(ks, Keys.F5))
			{
				// F5 to F8 move the camera to the cell positions (0,0), (501,0), (501,501) and
				// (0,501) on the map.
				WorldScreen.GetCamera().SetPosition(MapController.GetMap().CellToPosition(0, 0, true));
			}
			else if (buttonPress(ks, Keys.F6))
			{
				WorldScreen.GetCamera().SetPosition(MapController.GetMap().CellToPosition(501, 0, true));
			}
			else if (buttonPress(ks, Keys.F7))
			{
				WorldScreen.GetCamera().SetPosition(MapController.GetMap().CellToPosition(501, 501, true));
			}
			else if (buttonPress(ks, Keys.F8))
			{
				WorldScreen.GetCamera().SetPosition(MapController.GetMap().CellToPosition(0, 501, true));
			}
			else if (buttonPress(ks, Keys.F12)) {
				// Only the request is recorded here. Draw takes the screenshot at the end of the
				// frame.
				drawScreenshot = true;
				screenshotFileName = StringTable.Get(-1916509495);
			}
			else if (buttonPress(ks, Keys.Escape) && DaemonHost.GetState() != ClientStates.LoadState.Ready)
			{
				ShowStatusMessage(true, null);
			}
		}
		// Must run after every check above, so the next frame compares against this frame's keys.
		oldKeyboardState = ks;
	}

	protected override void Draw(GameTime gameTime)
	{
		// The flag is copied at the start, so a request set during this Draw waits for the next
		// frame and does not save a half-prepared buffer.
		bool takeScreenshot = drawScreenshot;
		MainGame.GraphicsManager.GraphicsDevice.Clear(Color.Black);
		try
		{
			GuiManager.BeginDraw(gameTime);
			GuiManager.Draw(gameTime);
			GuiManager.EndDraw();
		}
		catch (ObjectDisposedException ex)
		{
			// A disposed GUI object ends the game without sending a report. Any other GUI drawing
			// error is reported and drawing continues.
			LogExceptionWithReport(ex, false);
			ExitGame();
		} catch(Exception ex) {
			LogExceptionWithReport(ex, true);
		}
		if (takeScreenshot) {
			// Called before the layers draw, so the frame about to be drawn can be saved
			// afterwards.
			ScreenshotExtensions.EnsureBackBufferTarget(this.GraphicsDevice);
		}
		int TOP = GameLayers.Count -1;
		// Unlike Update, this skips every paused layer whether or not it is enabled. The lowest
		// layer is drawn even when it is paused.
		for (; TOP > 0 && GameLayers[TOP].isPaused; TOP--) {}

		// The top layer's background colour is used for the clear. An empty GameLayers list throws
		// here, outside the try.
		MainGame.GraphicsManager.GraphicsDevice.Clear(GameLayers[TOP].backgroundColor);
		try {
			for (int i=TOP; i < GameLayers.Count; i++) {
				GameLayers[i].Draw(gameTime);
			}
			base.Draw(gameTime);
		} catch (Exception ex) {
			Log.Error(GameStatus.UpdatingGameStatus ? StringTable.Get(-1916509465) : StringTable.Get(-1916509580), ex);
		}
		// The screenshot is saved after base.Draw, so registered components appear in it too.
		if (takeScreenshot)
		{
			drawScreenshot = false;
			SaveScreenshot(this.GraphicsDevice, screenshotFileName);
		}
	}
	#endregion

	#region Methods

	#region Factories

	/// <summary>
	/// Loads a font once and returns the cached instance on later calls with the same name.
	/// </summary>
	public SpriteFont GetFont(string storageName)
	{
		if (FontList == null)
			FontList = new Dictionary<string, SpriteFont>();

		if (!FontList.ContainsKey(storageName))
		{
			SpriteFont Font = ContentLoader.Load<SpriteFont>(storageName);
			FontList.Add(storageName, Font);
			return Font;
		}
		else
			return FontList[storageName];
	}

	/// <summary>
	/// Removes only the cache entry. The asset stays held by the content manager until
	/// Content.Unload.
	/// </summary>
	public void UnloadFont(string storageName)
	{
		if (FontList.ContainsKey(storageName))
			FontList.Remove(storageName);
	}

	public Texture2D GetTexture(string storageName)
	{
		if (Textures == null)
			Textures = new Dictionary<string, Texture2D>();
		
		if (!Textures.ContainsKey(storageName))
		{
			Texture2D Texture = ContentLoader.Load<Texture2D>(storageName);
			Textures.Add(storageName, Texture);
			return Texture;
		}
		else
		{
			return Textures[storageName];
		}
	}

	public void UnloadTexture(string storageName)
	{
		if (Textures.ContainsKey(storageName))
			Textures.Remove(storageName);
	}

	/// <summary>
	/// Unlike GetTexture, this returns nothing, so callers read Textures3D after loading. The same
	/// holds for LoadModel.
	/// </summary>
	public void LoadTexture3D(string storageName)
	{
		if (Textures3D == null)
			Textures3D = new Dictionary<string, Texture3D>();
		
		if (!Textures3D.ContainsKey(storageName))
		{
			Texture3D Texture = ContentLoader.Load<Texture3D>(storageName);
			Textures3D.Add(storageName, Texture);
		}
	}

	public void UnloadTexture3D(string storageName)
	{
		if (Textures3D.ContainsKey(storageName))
			Textures3D.Remove(storageName);
	}

	public void LoadModel(string storageName)
	{
		if (Models == null)
			Models = new Dictionary<string, Model>();
		
		if (!Models.ContainsKey(storageName))
		{
			Model Model = ContentLoader.Load<Model>(storageName);
			Models.Add(storageName, Model);
		}
	}

	public void UnloadModel(string storageName)
	{
		if (Models.ContainsKey(storageName))
			Models.Remove(storageName);
	}

	public SoundEffect GetSound(string storageName)
	{
		if (Sounds == null)
			Sounds = new Dictionary<string, SoundEffect>();
		
		if (!Sounds.ContainsKey(storageName))
		{
			SoundEffect Sound = ContentLoader.Load<SoundEffect>(storageName);
			Sounds.Add(storageName, Sound);
			return Sound;
		}
		else
			return Sounds[storageName];
	}

	public void UnloadSound(string storageName)
	{
		if (Sounds.ContainsKey(storageName))
			Sounds.Remove(storageName);
	}

	#endregion

	#region Draw Order

	/// <summary>
	/// The layer is initialized before it joins the stack and loads its content after. It becomes
	/// the new top layer, so it is updated and drawn last.
	/// </summary>
	public void AddComponent(GameScene Component)
	{
		Component.Initialize();
		
		if (GameLayers == null)
			GameLayers = new List<GameScene>();
		
		GameLayers.Add(Component);
		
		Component.LoadContent();
	}

	public void RemoveComponent(GameScene Component)
	{
		Component.UnloadContent();
		
		GameLayers.Remove(Component);

		// The stack is never left empty by a removal. If the last layer goes, a new gameplay
		// screen is built and becomes WorldScreen.
		if (GameLayers.Count < 1)
		{
			WorldScreen = new GameplayScreen(this, MapController.GetMap(), MessagePanel, GameStatus, Animations);
			AddComponent(WorldScreen);
		}
	}

	/// <summary>
	/// If Component1 is the only layer, the removal first adds a new gameplay screen, and
	/// Component2 is then pushed above it.
	/// </summary>
	public void ReplaceComponent(GameScene Component1, GameScene Component2)
	{
		RemoveComponent(Component1);
		AddComponent(Component2);
	}

	#endregion

	/// <summary>
	/// Has no effect once the panel reports ready. Otherwise force sends the settings message even
	/// when the daemon is Ready.
	/// </summary>
	public void ShowStatusMessage(bool force, string message)
	{
		if (MessagePanel != null && !MessagePanel.IsReadyFlag())
		{
			if (force || DaemonHost.GetState() != ClientStates.LoadState.Ready)
			{
				MessagePanel.SendSettings(message);
			}
		}
	}

	/// <summary>
	/// Shows the minimap centred in the viewport and expanded, or hides and collapses it if it is
	/// showing. Nothing happens before WorldScreen exists.
	/// </summary>
	public void ToggleMenu() {
		if (WorldScreen != null) {
			if (!WorldScreen.MinimapWindow.Visible) {
				WorldScreen.MinimapWindow.Visible = true;
				WorldScreen.MinimapWindow.CenterIn(WorldScreen.GetViewport().Bounds);
				WorldScreen.MinimapWindow.Expand();
				return;
			}
			WorldScreen.MinimapWindow.Visible = false;
			WorldScreen.MinimapWindow.Collapse();
		}
	}

	public void SaveScreenshot(GraphicsDevice gd, String fileType)
	{
		try
		{
			System.IO.Directory.CreateDirectory(AppFolders.GetFolderPath(AppFolders.Folders.ScreenShots));
			// A null fileType is inserted as an empty string into the file-name pattern, which is
			// then placed in the screenshots folder.
			string filePath = Path.Combine(AppFolders.GetFolderPath(AppFolders.Folders.ScreenShots), string.Format(StringTable.Get(-1916509551), fileType == null ? string.Empty : fileType));
			string fn;
			int i = 0;
			// Tries suffixes 1, 2, 3 and so on, and picks the first name with no existing file. If
			// files 1 and 2 already exist, file 3 is written. A pattern without a {0} placeholder
			// gives one name, which is then written over.
			do
			{
				fn = string.Format(filePath, ++i);
			} while (File.Exists(fn) && fn != filePath);

			ScreenshotExtensions.SaveScreenshot(this.GraphicsDevice, fn);
		}
		catch (Exception e)
		{
			LogExceptionWithReport(e, true);
		}
	}

	/// <summary>
	/// If called from another thread, the call is re-sent to the form's UI thread through Invoke,
	/// and the repeat call sets the cursor there.
	/// </summary>
	public void SetCursor(Cursor cursor)
	{
		if (GetForm().InvokeRequired)
		{
			GetForm().Invoke(new Action(() => SetCursor(cursor)));
			return;
		}
		GetForm().Cursor = cursor;
	}

	/// <summary>
	/// Asking for the name already playing does nothing, even if a non-looped sound has finished.
	/// Any other name stops the current sound first. When sound is disabled, the name stays null so
	/// a later call tries again. The name must already be in Sounds (see GetSound).
	/// </summary>
	public void PlaySound(string soundName, bool loop)
	{
		if (currentSoundName != soundName)
		{
			StopSound();
			if (GameSettings.SoundEnabled)
			{
				currentSoundName = soundName;
				currentSound = Sounds[currentSoundName].CreateInstance();
				currentSound.Volume = 0.75f;
				currentSound.IsLooped = loop;
				currentSound.Play();
			}
		}
	}

	/// <summary>
	/// Disposes the instance and clears both fields, so the next PlaySound with any name starts
	/// fresh.
	/// </summary>
	public void StopSound()
	{
		if (currentSound != null)
		{
			currentSound.Stop();
			currentSound.Dispose();
			currentSound = null;
			currentSoundName = null;
		}
	}

	/// <summary>
	/// Active switches the tray icon to the alert image and, if a format is given, sets the tooltip
	/// from format and args. It shows a 1500 ms warning balloon when asked. Inactive restores the
	/// window icon and title.
	/// </summary>
	internal void UpdateTrayStatus(bool active, bool showBalloon, string format, object[] args)
	{
		if (active)
		{
			GetTrayIcon().Icon = GetTrayIconImage();
			if (format != null)
			{
				if (showBalloon)
				{
					GetTrayIcon().ShowBalloonTip(1500, StringTable.Get(-1916509511), StringTable.Get(-1916509511), ToolTipIcon.Warning);
				}
				GetTrayIcon().Text = string.Format(format, args);
			}
		}
		else
		{
			GetTrayIcon().Icon = GuiManager.Window.Icon;
			GetTrayIcon().Text = Window.Title;
		}
	}

	#endregion

	#region Events

	/// <summary>
	/// One subscription per handled event type. Each Handle method below is called for events from
	/// any publisher.
	/// </summary>
	private void RegisterEvents()
	{
		publishers.FromAny().Where<GameLoadFail>().Notify(this);
		publishers.FromAny().Where<GameStateLoadedEvent>().Notify(this);
		publishers.FromAny().Where<LoadStateChangedEvent>().Notify(this);
		publishers.FromAny().Where<LoadStateReadyEvent>().Notify(this);
		publishers.FromAny().Where<ConnectSuccess>().Notify(this);
		publishers.FromAny().Where<AccountServerLostEvent>().Notify(this);
		publishers.FromAny().Where<SessionEndedEvent>().Notify(this);
		publishers.FromAny().Where<AccountServerRestoredEvent>().Notify(this);
		publishers.FromAny().Where<NewsEvent>().Notify(this);
		publishers.FromAny().Where<CountdownAnnouncementEvent>().Notify(this);
	}

	private void UnregisterEvents()
	{
		// Removes every subscription held for this instance in one call.
		publishers.FromAny().UnregisterTarget(this);
	}

	public void Handle(LoadStateChangedEvent e)
	{
		MessagePanel.NotifyConnectionLost();
	}

	public void Handle(LoadStateReadyEvent e)
	{
		MessagePanel.NotifyConnectionRestored();
		MessagePanel.RequestPlayerList();
		MessagePanel.ToggleMenu();
	}

	public void Handle(GameLoadFail e)
	{
		MessagePanel.SendKeyValue(StringTable.Get(-1916509880), StringTable.Get(-1916509867));
	}

	public void Handle(GameStateLoadedEvent e)
	{
		MessagePanel.RequestPlayerList();
	}

	/// <summary>
	/// The daemon host component only runs while a connection to the account server is up. The lost
	/// and session-ended handlers switch it off again.
	/// </summary>
	public void Handle(ConnectSuccess e)
	{
		DaemonHost.Enabled = true;
		MessagePanel.HidePlans();
	}

	public void Handle(AccountServerLostEvent e)
	{
		DaemonHost.Enabled = false;
		MessagePanel.ShowPlans(false, null, null);
	}

	public void Handle(SessionEndedEvent e)
	{
		DaemonHost.Enabled = false;
		MessagePanel.ShowPlans(false, null, null);
	}

	public void Handle(CountdownAnnouncementEvent e)
	{
		// Reuses the F12 path: the announcement name becomes the screenshot's file type on the
		// next Draw.
		screenshotFileName = e.GetName();
		drawScreenshot = true;
	}

	public void Handle(AccountServerRestoredEvent e)
	{
		DaemonHost.Enabled = true;
		string status;
		// Includes the user name in the status only when the event carries one. Otherwise only the
		// online player count is shown.
		if (!string.IsNullOrEmpty(e.GetUserName()))
		{
			status = string.Format(StringTable.Get(-1916509854), e.GetUserName(), e.GetOnlinePlayers());
		}
		else
		{
			status = string.Format(StringTable.Get(-1916509920), e.GetOnlinePlayers());
		}
		MessagePanel.ShowPlans(true, null, status);
	}

	public void Handle(NewsEvent e)
	{
		MessagePanel.LoadLoginPage(string.Format(StringTable.Get(-1916509716), e.GetTitle()));
	}

	#endregion
}
