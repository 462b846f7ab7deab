/*
 * Hosts an embedded web page over the game view and answers the callbacks its script makes: login,
 * subscription payment, hunter movement, targeting and path display, alarms, minimap screenshots,
 * link opening, score summaries and chat commands. Each handler reads positional values from
 * JavascriptMethodEventArgs.Arguments and acts through GameHost services or the ClientGameStatus
 * returned by GetGameStatus. It then either sets e.Result for the page or calls back into script.
 * Most handlers catch every exception and log it, so failures do not propagate out to the web
 * view. Game events arrive through the IEventHandler interfaces the class implements.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Awesomium.Core;
using HuntercoinME.ClientServer.Chat.Arguments;
using HuntercoinME.ClientServer.Client;
using HuntercoinNetGame.Entity;
using static HuntercoinNetGame.Entity.HuntercoinSettings;
using static HuntercoinNetGame.Entity.SubscriptionPlans;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Mithril.Core.EventAggregator;
using Newtonsoft.Json;

public sealed partial class GameBrowserForm : BaseWebForm, IEventHandler<CountdownStartedEvent>, IEventHandler<CountdownEndedEvent>, IEventHandler<GameStatusEvent>, IEventHandler<SnapshotAppliedEvent>, IEventHandler<HunterChatMessageEvent>, IEventHandler<PlayerEvent>, IEventHandler<HunterQueueChangedEvent>, IEventHandler<HunterKilledEvent>, IEventHandler<PlayerKilledEvent>, IEventHandler<FriendlyHunterKilledEvent>, IEventHandler<FriendlyPlayerKilledEvent>, IEventHandler<SelectedHunterChangedEvent>, IEventHandler
{
    /// <summary>
    /// Holds the most recent chat command fetch started by OnExecuteCommand, so a new command can
    /// be refused while that one is still running.
    /// </summary>
    private Task commandTask;
    public Task ReconnectTask;
    private bool isPointerOverPage;
    private TaskScheduler uiScheduler;

    private KeyboardState keyboardState;
    private bool readyFlag;
    private bool isRenderPending;

    private ChatClient chatClient;
    private DateTime lastMessageTime;
    private TimeSpan messageInterval;

    private WebView labelView;
    private BitmapSurface labelSurface;

    private ClientGameStatus gameStatus;
    private bool gameRunning;

    /// <summary>
    /// Each pattern is built from a StringTable entry and compiled once per form instance, because
    /// the fields are readonly and set at construction.
    /// </summary>
    private readonly Regex hunterPattern = new Regex(StringTable.Get(-1916531294), RegexOptions.Compiled);
    private readonly Regex chatRoomPattern = new Regex(StringTable.Get(-1916531638), RegexOptions.Compiled);
    private readonly Regex helpTopicPattern = new Regex(StringTable.Get(-1916531595), RegexOptions.Compiled);
    private readonly Regex hunterInfoPattern = new Regex(StringTable.Get(-1916531671), RegexOptions.Compiled);
    private readonly Regex hunterOrderPattern = new Regex(StringTable.Get(-1916531499), RegexOptions.Compiled);
    private readonly Regex commandPattern = new Regex(StringTable.Get(-1916531566), RegexOptions.Compiled);
    private readonly Regex controlCharPattern = new Regex(StringTable.Get(-1916531893), RegexOptions.Compiled);

    private bool isFirstLogin = true;
    private object syncLock = new object();

    /// <summary>
    /// Defaults to the shared EventAggregator.Default instance rather than a per-form aggregator.
    /// </summary>
    private IPublishers eventPublisher = Mithril.Core.EventAggregator.EventAggregator.Default;

    /// <summary>
    /// The base form gets the full viewport bounds, so the page covers the whole game view;
    /// handlers are registered and the shutdown hook attached before status and chat state are set
    /// up.
    /// </summary>
    public GameBrowserForm(MainGame game, ClientGameStatus status)
        : base(game, game.GraphicsDevice.Viewport.Bounds)
    {
        RegisterHandlers();
        WebCore.ShuttingDown += OnCoreShutdown;
        SetGameRunning(false);
        SetGameStatus(status);
        InitializeChatClient();
    }

    private void OnPointerMoved(object sender, JavascriptMethodEventArgs e)
    {
        if (e.Arguments.Length < 2)
            return;

        // The pointer counts as over the page when the point passed from script is not visible;
        // fewer than two arguments leave the previous state unchanged.
        isPointerOverPage = !IsPointVisible((int)e.Arguments[0], (int)e.Arguments[1]);
    }

    /// <summary>
    /// Returns the outcome through e.Result: JSValue.Null means success, and any string is an error
    /// shown by the page. Checks run in order: argument count, empty fields, user validation, then
    /// the login call itself.
    /// </summary>
    private void OnLogin(object sender, JavascriptMethodEventArgs e)
    {
        try
        {
            if (e.Arguments.Length < 3)
            {
                e.Result = new JSValue(StringTable.Get(-1916531873));
                return;
            }

            string userName = e.Arguments[0].ToString();
            string password = e.Arguments[1].ToString();
            // bool.Parse accepts only true or false, ignoring case and surrounding whitespace;
            // anything else throws, and the outer catch returns the exception message as the
            // error.
            bool rememberPassword = bool.Parse(e.Arguments[2].ToString());

            if (userName.Length == 0 || password.Length == 0)
            {
                e.Result = new JSValue(StringTable.Get(-1916531871));
                return;
            }

            string error;
            GameHost.ErrorReporter.ValidateUser(out error, userName);
            if (error != null)
            {
                e.Result = new JSValue(error);
                return;
            }

            GameHost.ErrorReporter.Login(userName, password, out error);
            if (error == null)
            {
                // A failure while setting up the chat user is only logged, so a successful login
                // still goes on to save settings and start the daemon.
                try
                {
                    ChatClient client = GetChatClient();
                    UserInfo currentUser = new UserInfo();
                    currentUser.Nick = userName;
                    // The cast truncates toward zero, so a UTC+5:30 zone stores 5 and UTC-3:30
                    // stores -3.
                    currentUser.TimezoneOffset = (int)TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).TotalHours;
                    currentUser.Status = UserStatus.Online;
                    client.CurrentUser = currentUser;
                }
                catch (Exception ex)
                {
                    LogError(StringTable.Get(-1916531939), StringTable.Get(-1916531931) + ex.Message, null);
                }

                GameHost.GameSettings.RememberPassword = rememberPassword;
                GameHost.GameSettings.UserName = userName;
                // The password is encrypted only when remembering is requested, keyed by the
                // upper-cased user name; an encryption failure is logged and login still succeeds.
                if (GameHost.GameSettings.RememberPassword)
                {
                    try
                    {
                        GameHost.GameSettings.Password = AesStringCipher.Encrypt(password, userName.ToUpperInvariant(), StringTable.Get(-1916531773));
                    }
                    catch (Exception ex)
                    {
                        GameHost.LogMessageException(StringTable.Get(-1916531754), ex);
                    }
                }

                // Starts only after the login succeeded and the user name and remember flag were
                // stored.
                GameHost.DaemonHost.Start(false);
                e.Result = JSValue.Null;
            }
            else
            {
                e.Result = new JSValue(error);
            }
        }
        catch (Exception ex)
        {
            GameHost.LogMessageException(StringTable.Get(-1916531827), ex);
            e.Result = new JSValue(ex.Message);
        }
    }

    /// <summary>
    /// Parses the plan id, takes the first matching plan (null when none matches) and asks for a
    /// payment for it. The page receives JSON for an ErrorReport pair in which the message is
    /// filled only when no error came back; on any exception the pair holds a fixed error text and
    /// a null message.
    /// </summary>
    private void OnGetSubscriptionPlan(object sender, JavascriptMethodEventArgs e)
    {
        try
        {
            PlanSelectionContext selection = new PlanSelectionContext();
            selection.PlanId = int.Parse(e.Arguments[0].ToString());
            string error = null;
            string message = null;

            SubscriptionPlan plan = GameHost.ErrorReporter.GetSubscriptionPlans().Plans.FirstOrDefault(selection.MatchesPlanId);
            string payment = GameHost.ErrorReporter.RequestPayment(plan, out error);
            if (error == null)
                message = string.Format(StringTable.Get(-1916531814), payment);

            e.Result = new JSValue(JsonConvert.SerializeObject(new ErrorReport<string, string>(error, message)));
        }
        catch (Exception ex)
        {
            e.Result = new JSValue(JsonConvert.SerializeObject(new ErrorReport<string, string>(StringTable.Get(-1916532132), null)));
            GameHost.LogMessageException(StringTable.Get(-1916532097), ex);
        }
    }

    /// <summary>
    /// Always answers with an empty string, giving the page a defined value for calls that need no
    /// data.
    /// </summary>
    private void OnGetEmptyResult(object sender, JavascriptMethodEventArgs e)
    {
        try
        {
            e.Result = new JSValue(string.Empty);
        }
        catch (Exception ex)
        {
            GameHost.LogMessageException(StringTable.Get(-1916532210), ex);
        }
    }

    /// <summary>
    /// Moves the selected hunter to tile (x, y) only after the range check; the move call gets null
    /// as its first argument and false as its last.
    /// </summary>
    private void OnMoveSelectedHunter(object sender, JavascriptMethodEventArgs e)
    {
        try
        {
            int x = (int)e.Arguments[0];
            int y = (int)e.Arguments[1];

            // Bounds are inclusive on both ends, so Width() - 1 and Height() - 1 are valid tile
            // coordinates; out-of-range coordinates are logged and no delivery is attempted.
            if (x >= 0 && x <= GameHost.MapController.GetMap().Width() - 1 && y >= 0 && y <= GameHost.MapController.GetMap().Height() - 1)
                GameHost.WorldScreen.MoveSelectedHunter(null, new Microsoft.Xna.Framework.Point(x, y), false);
            else
                LogError(StringTable.Get(-1916532050), StringTable.Get(-1916532039), null);
        }
        catch (Exception ex)
        {
            GameHost.LogMessageException(StringTable.Get(-1916532050), ex);
        }
    }

    /// <summary>
    /// The int-to-short cast keeps only the low 16 bits, so 70000 becomes 4464; unlike
    /// OnMoveSelectedHunter, no map bounds check is made before SelectTile.
    /// </summary>
    private void OnMoveTo(object sender, JavascriptMethodEventArgs e)
    {
        try
        {
            short x = (short)(int)e.Arguments[0];
            short y = (short)(int)e.Arguments[1];
            SelectTile(x, y);
        }
        catch (Exception ex)
        {
            GameHost.LogMessageException(StringTable.Get(-1916532416), ex);
        }
    }

    /// <summary>
    /// An unknown hunter name is ignored; for a known one, the parsed hex color is stored on the
    /// target and then pushed to the manager so the drawn path updates.
    /// </summary>
    private void OnSetPathColor(object sender, JavascriptMethodEventArgs e)
    {
        try
        {
            string hunterName = e.Arguments[0].ToString();
            string color = e.Arguments[1].ToString();

            TargetedHunter target = GetGameStatus().TargetedHunterManager.FindByName(hunterName);
            if (target != null)
            {
                target.PathColor = ColorExtensions.ParseHexColor(color);
                GetGameStatus().TargetedHunterManager.UpdatePathColor(target);
            }
        }
        catch (Exception ex)
        {
            GameHost.LogMessageException(StringTable.Get(-1916532361), ex);
        }
    }

    /// <summary>
    /// The second argument must hold a boolean for the cast to succeed; otherwise the exception is
    /// logged and nothing changes.
    /// </summary>
    private void OnSetShowPath(object sender, JavascriptMethodEventArgs e)
    {
        try
        {
            string hunterName = e.Arguments[0].ToString();
            bool showPath = (bool)e.Arguments[1];

            TargetedHunter target = GetGameStatus().TargetedHunterManager.FindByName(hunterName);
            if (target != null)
            {
                target.ShowPath = showPath;
                GetGameStatus().TargetedHunterManager.UpdateShowPath(target);
            }
        }
        catch (Exception ex)
        {
            GameHost.LogMessageException(StringTable.Get(-1916532454), ex);
        }
    }

    /// <summary>
    /// Saves the minimap texture as a PNG scaled to the requested size and returns it Base64
    /// encoded; if anything fails, e.Result is left unset.
    /// </summary>
    private void OnCaptureScreenshot(object sender, JavascriptMethodEventArgs e)
    {
        try
        {
            int width = (int)e.Arguments[0];
            int height = (int)e.Arguments[1];

            Texture2D texture = GameHost.WorldScreen.MinimapWindow.GetMiniMap().GetMapTexture();
            using (MemoryStream stream = new MemoryStream())
            {
                texture.SaveAsPng(stream, width, height);
                byte[] data = stream.ToArray();
                e.Result = new JSValue(Convert.ToBase64String(data));
            }
        }
        catch (Exception ex)
        {
            GameHost.LogMessageException(StringTable.Get(-1916532445), ex);
        }
    }

    /// <summary>
    /// Whatever FindHunter returns goes straight to RemoveTarget, and the targeted hunter list is
    /// then refreshed with false.
    /// </summary>
    private void OnRemoveTarget(object sender, JavascriptMethodEventArgs e)
    {
        try
        {
            string hunterName = e.Arguments[0].ToString();
            GetGameStatus().RemoveTarget(GetGameStatus().FindHunter(hunterName));
            UpdateTargetedHunters(false);
        }
        catch (Exception ex)
        {
            GameHost.LogMessageException(StringTable.Get(-1916532273), ex);
        }
    }

    private void OnSelectTarget(object sender, JavascriptMethodEventArgs e)
    {
        try
        {
            string hunterName = e.Arguments[0].ToString();
            // The current selected target is replaced by the FindHunter result for this name.
            if (hunterName != null)
                GetGameStatus().SelectedTarget = GetGameStatus().FindHunter(hunterName);
        }
        catch (Exception ex)
        {
            GameHost.LogMessageException(StringTable.Get(-1916532261), ex);
        }
    }

    /// <summary>
    /// Sets no e.Result; the settings reach the page by calling a script function with their JSON
    /// as the only argument.
    /// </summary>
    private void OnGetAlarmSettings(object sender, JavascriptMethodEventArgs e)
    {
        try
        {
            AlarmSettings settings = GameHost.GameSettings.AlarmsSettings;
            CallFunction(StringTable.Get(-1916532226), StringTable.Get(-1916532323), new string[] { settings.ToJSON() });
        }
        catch (Exception ex)
        {
            GameHost.LogMessageException(StringTable.Get(-1916532336), ex);
        }
    }

    /// <summary>
    /// Applies the page's JSON to the stored alarm settings and saves them at once, so changes
    /// persist right away.
    /// </summary>
    private void OnSetAlarmSettings(object sender, JavascriptMethodEventArgs e)
    {
        try
        {
            GameHost.GameSettings.AlarmsSettings.FromJSON(e.Arguments[0]);
            GameHost.GameSettings.Save();
        }
        catch (Exception ex)
        {
            GameHost.LogMessageException(StringTable.Get(-1916532293), ex);
        }
    }

    /// <summary>
    /// Names that do not parse as an AlarmType are ignored silently; the second argument is passed
    /// to StartAlarm as a boolean.
    /// </summary>
    private void OnPlayAlarm(object sender, JavascriptMethodEventArgs e)
    {
        try
        {
            AlarmSoundPlayer.AlarmType alarmType;
            if (Enum.TryParse<AlarmSoundPlayer.AlarmType>(e.Arguments[0].ToString(), out alarmType))
                GameHost.AlarmPlayer.StartAlarm(alarmType, (bool)e.Arguments[1]);
        }
        catch (Exception ex)
        {
            GameHost.LogMessageException(StringTable.Get(-1916532617), ex);
        }
    }

    /// <summary>
    /// Only absolute http or https URLs reach Process.Start, which opens them with the system's
    /// default handler; every other string is dropped without a log entry.
    /// </summary>
    private void OnOpenUrl(object sender, JavascriptMethodEventArgs e)
    {
        try
        {
            string url = e.Arguments[0].ToString();
            Uri uri;
            if (Uri.TryCreate(url, UriKind.Absolute, out uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                Process.Start(url);
        }
        catch (Exception ex)
        {
            GameHost.LogMessageException(StringTable.Get(-1916532712), ex);
        }
    }

    /// <summary>
    /// Builds a JSON summary of loot per team color plus round timing; with no players on the map
    /// it returns without setting a result.
    /// </summary>
    private void OnGetPlayerScores(object sender, JavascriptMethodEventArgs e)
    {
        try
        {
            if (GetGameStatus().PlayersOnMap.Count == 0)
                return;

            // Groups players by color in ascending order, each with player count and total hunter
            // loot. The query is lazy, so it is evaluated again for each use. For players of
            // colors 0, 0 and 2 holding 10, 5 and 3 loot, it yields (0, 2, 15) and (2, 1, 3), and
            // lootOfPlayers is 18.
            IEnumerable<ColorScore<byte, int, float>> scores = GetGameStatus().PlayersOnMap
                .GroupBy(player => player.color)
                .OrderBy(group => group.Key)
                .Select(group => new ColorScore<byte, int, float>(group.Key, group.Count(), group.Sum(player => SumHunterLoot(player))));

            // A null loot list counts as zero loot on the map instead of throwing.
            float lootOnMap = GetGameStatus().Loots == null
                ? 0f
                : GetGameStatus().Loots.Sum(loot => GetLootAmount(loot));
            float lootOfPlayers = scores.Sum(score => score.loot);

            // A color with no players gets the zero placeholder, so each of the four slots always
            // holds a value when serialized.
            PlayerLoot<int, int> empty = new PlayerLoot<int, int>(0, 0);
            object firstColor = scores.Where(score => score.color == 0).Cast<object>().DefaultIfEmpty(empty).First();
            object secondColor = scores.Where(score => score.color == 1).Cast<object>().DefaultIfEmpty(empty).First();
            object thirdColor = scores.Where(score => IsThirdColor(score)).Cast<object>().DefaultIfEmpty(empty).First();
            object fourthColor = scores.Where(score => IsFourthColor(score)).Cast<object>().DefaultIfEmpty(empty).First();

            // With no crown holder, the same placeholder text fills both the name and loot fields;
            // the last field picks between two texts by whether RoundNumber minus SecondsRemaining
            // exceeds 1440.
            DisasterState<object, object, object, object, float, float, float, string, string, int, int, string> state =
                new DisasterState<object, object, object, object, float, float, float, string, string, int, int, string>(
                    firstColor,
                    secondColor,
                    thirdColor,
                    fourthColor,
                    lootOfPlayers,
                    lootOnMap,
                    lootOfPlayers + lootOnMap,
                    GetGameStatus().CrownHolder != null ? GetGameStatus().CrownHolder.FullName : StringTable.Get(-1916532694),
                    GetGameStatus().CrownHolder != null ? GetGameStatus().CrownHolder.loot.ToString() : StringTable.Get(-1916532694),
                    GetGameStatus().GameStatus.SecondsRemaining,
                    GetGameStatus().GameStatus.SecondsRemaining + 17280,
                    GetGameStatus().GameStatus.RoundNumber - GetGameStatus().GameStatus.SecondsRemaining > 1440 ? StringTable.Get(-1916532532) : StringTable.Get(-1916532702));

            e.Result = new JSValue(JsonConvert.SerializeObject(state));
        }
        catch (Exception ex)
        {
            GameHost.LogMessageException(StringTable.Get(-1916532513), ex);
        }
    }

    /// <summary>
    /// Totals GetHunterLoot over every hunter a player owns; a player without hunters contributes
    /// 0.
    /// </summary>
    private static float SumHunterLoot(Player player)
    {
        return player.Hunters.Sum(GetHunterLoot);
    }

    private static float GetLootAmount(Loot loot)
    {
        return loot.amount;
    }

    /// <summary>
    /// Together with the inline checks for 0 and 1, this covers color indices 0 to 3; players of
    /// any higher color still count toward lootOfPlayers but fill no slot.
    /// </summary>
    private static bool IsThirdColor(ColorScore<byte, int, float> score)
    {
        return score.color == 2;
    }

    private static bool IsFourthColor(ColorScore<byte, int, float> score)
    {
        return score.color == 3;
    }

    /// <summary>
    /// Runs the command's FetchAndShowText on a thread-pool task through Task.Factory.StartNew, so
    /// the page callback returns at once. ObserveFaults wraps the task so faults are handled there;
    /// a refused command only adds a log message.
    /// </summary>
    private void OnExecuteCommand(object sender, JavascriptMethodEventArgs e)
    {
        try
        {
            ChatCommandContext context = new ChatCommandContext();
            context.Owner = this;
            context.Command = e.Arguments[0].ToString();

            // A new fetch starts only when no chat task exists, the previous one has completed, or
            // the source key is one of the two listed keys; those two keys always start a fresh
            // task even while another is still running, and the older task is then no longer
            // tracked in commandTask.
            if (commandTask == null || commandTask.IsCompleted || new string[] { StringTable.Get(-1916532507), StringTable.Get(-1916532485) }.Contains(context.Command))
                commandTask = TaskExtensions.ObserveFaults(Task.Factory.StartNew(context.FetchAndShowText));
            else
                AddLogMessage(DateTime.Now, StringTable.Get(-1916532578), StringTable.Get(-1916532564), null);
        }
        catch (Exception ex)
        {
            GameHost.LogMessageException(StringTable.Get(-1916532890), ex);
        }
    }
}
