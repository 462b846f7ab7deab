/*
 * Nested helper types for the game browser form: small context objects carry values into callbacks
 * and list predicates, an offscreen web view renders hunter labels to pixels, a data source serves
 * embedded assembly resources to the web views, and plain classes mirror settings and JSON
 * payloads for the page. LabelViewContext.SetupWebView creates the shared label view once,
 * registers BrowserDataSource on its session and supplies the bitmap surface.
 * HunterLabelContext.CaptureAndDeliver then runs only once that view is live and its document is
 * ready. It reads the surface's pixels and hands a cropped texture to the host's hunter overlays.
 * DTOGameSettings copies values out of the settings object for the page and validates them on the
 * way back.
 */
#pragma warning disable
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Awesomium.Core;
using Awesomium.Core.Data;
using HuntercoinME.Behaviour.SDK.Model;
using HuntercoinME.ClientServer.Client;
using HuntercoinNetGame.Entity;
using static HuntercoinNetGame.Entity.SubscriptionPlans;
using Interface;
using Mithril.Core.EventAggregator;
using Newtonsoft.Json;
using Path = System.IO.Path;

public sealed partial class GameBrowserForm : BaseWebForm, IEventHandler<CountdownStartedEvent>, IEventHandler<CountdownEndedEvent>, IEventHandler<GameStatusEvent>, IEventHandler<SnapshotAppliedEvent>, IEventHandler<HunterChatMessageEvent>, IEventHandler<PlayerEvent>, IEventHandler<HunterQueueChangedEvent>, IEventHandler<HunterKilledEvent>, IEventHandler<PlayerKilledEvent>, IEventHandler<FriendlyHunterKilledEvent>, IEventHandler<FriendlyPlayerKilledEvent>, IEventHandler<SelectedHunterChangedEvent>
{
    private sealed partial class HunterLabelContext
    {
        /// <summary>
        /// Renders this context's hunter label in the shared offscreen view and registers the
        /// resulting texture for that hunter with its horizontal and vertical anchors.
        /// </summary>
        public unsafe void CaptureAndDeliver(object state)
        {
            // Before the page has loaded there is nothing to draw into, so this call adds no
            // overlay.
            if (!this.Owner.GetLabelView().IsLive || !this.Owner.GetLabelView().IsDocumentReady)
            {
                return;
            }
            try
            {
                // Label data goes to the page as JSON, with colour and anchors lowercased so
                // the script receives stable spellings. The page paints the label into the view's
                // surface; the script's result (two numbers) is not used, so it is not read.
                this.Owner.GetLabelView().ExecuteJavascriptWithResult(string.Format(StringTable.GetString(-1916531122), JsonConvert.SerializeObject(new HunterLabel<string, string, string, string, string>(this.Hunter.FullName, this.Label, ((PlayerColor)this.Hunter.Player.color).ToString().ToLower(), this.Horizontal.ToString().ToLower(), this.Vertical.ToString().ToLower()))));
                this.Owner.GetLabelView().GetLastError();
                // Four bytes per pixel with tightly packed rows; a 200 by 50 surface gives a
                // 40,000-byte buffer, and the row span Width * 4 passed to CopyTo matches that
                // packing.
                this.ImageBytes = new byte[this.Owner.GetLabelSurface().Width * this.Owner.GetLabelSurface().Height * 4];
                // Pinning stops the garbage collector from moving the array while the native copy
                // writes through the raw pointer.
                fixed (byte* ptr = this.ImageBytes)
                {
                    this.Owner.GetLabelSurface().CopyTo(new IntPtr((void*)ptr), this.Owner.GetLabelSurface().Width * 4, 4, true, false);
                }
                if (this.ImageBytes != null)
                {
                    MemoryStream memoryStream = new MemoryStream(this.ImageBytes);
                    try
                    {
                        // The full-size buffer and the surface dimensions go to CropTexture, and
                        // the cropped texture, not the raw buffer, is registered.
                        this.Owner.GameHost.HunterOverlays.AddOverlayTexture(this.Hunter, this.Owner.CropTexture(this.ImageBytes, this.Owner.GetLabelSurface().Width, this.Owner.GetLabelSurface().Height), this.Horizontal, this.Vertical);
                    }
                    finally
                    {
                        if (memoryStream != null)
                        {
                            memoryStream.Dispose();
                        }
                    }
                }
            }
            catch (Exception value)
            {
                // Script, cast or copy failures are handed to LogException, so this callback never
                // throws to its caller.
                this.Owner.GameHost.LogException(value);
            }
        }
    }

    /// <summary>
    /// Carries the tuple that a map-item predicate compares against.
    /// </summary>
    private sealed class HunterQueryContext
    {
        public KeyValueTuple<UserHunterPair<BehaviourEntry<PlayerTroopInfo<HuntercoinNetGame.Entity.UserPlayer, System.Collections.Generic.List<MapItemCollection.MapItem>>, HuntercoinME.Behaviour.SDK.Model.TeamBehaviourInfo>, HuntercoinNetGame.Entity.UserHunter>, HuntercoinNetGame.Entity.Hunter> Source;

        public HunterQueryContext()
        {
        }

        /// <summary>
        /// Ordinal, case-sensitive name comparison against the source hunter, so every map item
        /// sharing that exact name matches.
        /// </summary>
        public bool IsSameName(MapItemCollection.MapItem item)
        {
            return item.Name == this.Source.Value.Name;
        }
    }

    /// <summary>
    /// Carries the host form and the disconnect arguments into a callback that runs once per chat
    /// room.
    /// </summary>
    private sealed class DisconnectState
    {
        public GameBrowserForm Host;
        public ChatClient.UserDisconnectedEventArgs DisconnectArgs;

        public DisconnectState()
        {
        }

        /// <summary>
        /// The page is told only when RemoveUser reports a removal, so rooms the user was not in,
        /// or a repeated disconnect, send no notification.
        /// </summary>
        public void RemoveUserAndNotify(ClientChatRoom room)
        {
            if (room.RemoveUser(this.DisconnectArgs.Nick))
            {
                this.Host.CallFunction(StringTable.GetString(-1916530895), StringTable.GetString(-1916530725), new string[]
                {
                JsonConvert.SerializeObject(new MessageHolder<string>(this.DisconnectArgs.Nick))
                });
            }
        }
    }

    /// <summary>
    /// Links the closing of a file dialog to the JavaScript method call that opened it, whose
    /// result the page receives.
    /// </summary>
    private sealed class FilePickerContext
    {
        public FileDialogHelper Dialog;
        public JavascriptMethodEventArgs Args;

        public FilePickerContext()
        {
        }

        /// <summary>
        /// Cancel yields a JavaScript null and OK yields the chosen file name; any other dialog
        /// result leaves Args.Result as it was.
        /// </summary>
        public void OnDialogClosed(object sender, FileDialogHelper.FileSelectedEventArgs e)
        {
            if (e.GetDialogResult() == DialogResult.Cancel)
            {
                this.Args.Result = JSValue.Null;
                return;
            }
            if (e.GetDialogResult() == DialogResult.OK)
            {
                this.Args.Result = this.Dialog.GetFileName();
            }
        }
    }

    /// <summary>
    /// Holds the size used when the shared offscreen label view is first created.
    /// </summary>
    private sealed class LabelViewContext
    {
        public GameBrowserForm Host;
        public int Width;
        public int Height;

        public LabelViewContext()
        {
        }

        /// <summary>
        /// Creates the view only when none exists, so Width and Height matter only on the first
        /// call. The data source and surface handler are attached before Source is set, so the
        /// page's first requests can be served and rendering has a surface.
        /// </summary>
        public void SetupWebView(object state)
        {
            if (this.Host.GetLabelView() == null)
            {
                this.Host.SetLabelView(WebCore.CreateWebView(this.Width, this.Height, WebViewType.Offscreen));
                this.Host.GetLabelView().WebSession.AddDataSource(StringTable.GetString(-1916530716), new GameBrowserForm.BrowserDataSource());
                this.Host.GetLabelView().IsTransparent = true;
                this.Host.GetLabelView().CreateSurface += this.OnCreateSurface;
                this.Host.GetLabelView().DocumentReady += this.OnDocumentReady;
                this.Host.GetLabelView().Source = Utilities.ToUri(StringTable.GetString(-1916530697));
            }
        }

        /// <summary>
        /// The previous surface is disposed first, with any failure ignored, so a new surface
        /// request leaves only one live surface on the host.
        /// </summary>
        private void OnCreateSurface(object sender, CreateSurfaceEventArgs e)
        {
            if (this.Host.GetLabelSurface() != null)
            {
                try
                {
                    this.Host.GetLabelSurface().Dispose();
                }
                catch (Exception)
                {
                }
            }
            this.Host.SetLabelSurface(new BitmapSurface(e.Width, e.Height));
            // The view renders into this surface, and CaptureAndDeliver reads its pixels back
            // through GetLabelSurface.
            e.Surface = this.Host.GetLabelSurface();
        }

        private void OnDocumentReady(object sender, UrlEventArgs e)
        {
            // On every document load a global script object is created with one bound method whose
            // handler does nothing, so page calls to it complete without effect; the managed
            // wrapper is then disposed.
            JSObject jSObject = (JSObject)this.Host.GetLabelView().CreateGlobalJavascriptObject(StringTable.GetString(-1916530772));
            jSObject.Bind(StringTable.GetString(-1916530760), true, new JavascriptMethodEventHandler((object methodSender, JavascriptMethodEventArgs methodArgs) => { }));
            if (jSObject != null)
            {
                jSObject.Dispose();
            }
        }
    }

    /// <summary>
    /// Carries the nested hunter snapshot tuple that marker lookups compare against.
    /// </summary>
    private sealed class HunterSnapshotContext
    {
        public HunterBehaviourPair<HunterPathSource<HunterUpdatesPair<KeyValueTuple<UserHunterPair<BehaviourEntry<PlayerTroopInfo<HuntercoinNetGame.Entity.UserPlayer, System.Collections.Generic.List<MapItemCollection.MapItem>>, HuntercoinME.Behaviour.SDK.Model.TeamBehaviourInfo>, HuntercoinNetGame.Entity.UserHunter>, HuntercoinNetGame.Entity.Hunter>, System.Collections.Generic.IEnumerable<MapItemCollection.MapItem>>, MapItemCollection.PathItem>, HuntercoinME.Behaviour.SDK.Model.HunterBehaviourInfo> Source;

        public HunterSnapshotContext()
        {
        }

        /// <summary>
        /// Requires both the hunter's name and the marker type, so path items or other map items
        /// with the same name are not matched.
        /// </summary>
        public bool IsHunterMarker(MapItemCollection.MapItem item)
        {
            return item.Name == this.Source.pathSource.updates.GetKey().Value.Name && item is MapItemCollection.MarkerItem;
        }
    }

    /// <summary>
    /// Carries a room name and the host into room lookups and message conversion.
    /// </summary>
    private sealed class ChatRoomContext
    {
        public string RoomName;
        public GameBrowserForm Host;

        public ChatRoomContext()
        {
        }

        public bool MatchesRoomName(ClientChatRoom room)
        {
            return room.Name == this.RoomName;
        }

        /// <summary>
        /// Builds the page's message record: sender, date, formatted text, a flag that is true when
        /// the sender equals the local user name, and the room name.
        /// </summary>
        public ChatMessageDto<string, DateTime, string, bool, string> ToMessage(ClientChatMessage message)
        {
            return new ChatMessageDto<string, DateTime, string, bool, string>(message.Message.Sender, message.Date, this.Host.FormatChatMessage(message.Message), message.Message.Sender == this.Host.GameHost.GameSettings.UserName, this.RoomName);
        }
    }

    /// <summary>
    /// The two predicates are exact opposites, so together they split any room list into the named
    /// room and all others.
    /// </summary>
    private sealed class RoomJoinState
    {
        public string RoomName;

        public RoomJoinState()
        {
        }

        public bool IsOtherRoom(ClientChatRoom room)
        {
            return room.Name != this.RoomName;
        }

        public bool IsNamedRoom(ClientChatRoom room)
        {
            return room.Name == this.RoomName;
        }
    }

    private sealed class HunterDetailContext
    {
        public HuntercoinNetGame.Entity.Hunter Hunter;

        public HunterDetailContext()
        {
        }

        /// <summary>
        /// Uses the hunter type's != operator, which selects every hunter except the one in this
        /// context.
        /// </summary>
        public bool IsNotHunter(HuntercoinNetGame.Entity.Hunter hunter)
        {
            return hunter != this.Hunter;
        }
    }

    private sealed class ChatRoomRequest
    {
        public string RoomName;

        public ChatRoomRequest()
        {
        }

        public bool IsNamedRoom(ClientChatRoom room)
        {
            return room.Name == this.RoomName;
        }
    }

    /// <summary>
    /// Carries the plan id chosen on the page into a lookup over the available subscription plans.
    /// </summary>
    private sealed class PlanSelectionContext
    {
        public int PlanId;

        public PlanSelectionContext()
        {
        }

        public bool MatchesPlanId(SubscriptionPlan plan)
        {
            return plan.id == this.PlanId;
        }
    }

    /// <summary>
    /// Serves requests from the web views with resources embedded in the assembly that defines
    /// HTMLInterface.
    /// </summary>
    private sealed class BrowserDataSource : DataSource
    {
        private System.Reflection.Assembly resourceAssembly;

        private string[] resourceNames;

        /// <summary>
        /// The names are sorted once with the same case-insensitive comparer that OnRequest passes
        /// to BinarySearch; the search is only valid when both use one comparer.
        /// </summary>
        public BrowserDataSource()
        {
            this.resourceAssembly = typeof(HTMLInterface).Assembly;
            this.resourceNames = this.resourceAssembly.GetManifestResourceNames();
            Array.Sort(this.resourceNames, System.Collections.CaseInsensitiveComparer.Default);
        }

        /// <summary>
        /// Maps a request path to a resource name: backslashes become slashes, and in every segment
        /// except the last, dots and hyphens become underscores. For example, "img/sub-dir/a-b.png"
        /// yields "img", "sub_dir" and "a-b.png", which are joined and prefixed.
        /// </summary>
        protected override void OnRequest(DataSourceRequest request)
        {
            DataSourceResponse dataSourceResponse = default(DataSourceResponse);
            string text = request.Path.Replace('\\', '/');
            string[] array = text.Split(new char[]
            {
            '/'
            });
            for (int i = 0; i < array.Length - 1; i++)
            {
                array[i] = array[i].Replace('.', '_').Replace('-', '_');
            }
            string str = StringTable.GetString(-1916531351) + string.Join(StringTable.GetString(-1916531337), array);
            // A hit replaces the built name with the stored spelling, because manifest resource
            // lookup is case-sensitive while this search is not.
            int num = Array.BinarySearch(this.resourceNames, str, System.Collections.CaseInsensitiveComparer.Default);
            if (num > -1)
            {
                str = this.resourceNames[num];
            }
            byte[] array2 = null;
            // For a name not in the assembly this stream is null, and an empty response is sent.
            Stream manifestResourceStream = this.resourceAssembly.GetManifestResourceStream(str);
            try
            {
                array2 = new byte[manifestResourceStream != null ? manifestResourceStream.Length : 0];
                manifestResourceStream?.Read(array2, 0, array2.Length);
            }
            finally
            {
                if (manifestResourceStream != null)
                {
                    manifestResourceStream.Dispose();
                }
            }
            // The response carries a pointer, so the bytes are copied to unmanaged memory; the
            // finally block frees it once SendResponse returns.
            IntPtr intPtr = IntPtr.Zero;
            try
            {
                intPtr = Marshal.AllocHGlobal(array2.Length);
                Marshal.Copy(array2, 0, intPtr, array2.Length);
                dataSourceResponse.Buffer = intPtr;
                // The first MIME string is the default for extensions not in the table.
                dataSourceResponse.MimeType = StringTable.GetString(-1916531235);
                // Lowercasing lets the table match extensions in any letter case.
                string text2 = Path.GetExtension(request.Path).ToLower();
                if (text2 != null)
                {
                    // The shared extension table is built on the first request that has an
                    // extension. Its seven extensions map to five MIME choices, with indices 0 and
                    // 1, and 5 and 6, sharing one.
                    if (IndexTables.MimeIndexByExtension == null)
                    {
                        Dictionary<string, int> dictionary = new Dictionary<string, int>(7);
                        dictionary.Add(StringTable.GetString(-1916531441), 0);
                        dictionary.Add(StringTable.GetString(-1916531453), 1);
                        dictionary.Add(StringTable.GetString(-1916531434), 2);
                        dictionary.Add(StringTable.GetString(-1916531416), 3);
                        dictionary.Add(StringTable.GetString(-1916531421), 4);
                        dictionary.Add(StringTable.GetString(-1916531402), 5);
                        dictionary.Add(StringTable.GetString(-1916531254), 6);
                        IndexTables.MimeIndexByExtension = dictionary;
                    }
                    int num2;
                    if (IndexTables.MimeIndexByExtension.TryGetValue(text2, out num2))
                    {
                        switch (num2)
                        {
                            case 0:
                            case 1:
                                dataSourceResponse.MimeType = StringTable.GetString(-1916531235);
                                break;
                            case 2:
                                dataSourceResponse.MimeType = StringTable.GetString(-1916531219);
                                break;
                            case 3:
                                dataSourceResponse.MimeType = StringTable.GetString(-1916531214);
                                break;
                            case 4:
                                dataSourceResponse.MimeType = StringTable.GetString(-1916531327);
                                break;
                            case 5:
                            case 6:
                                dataSourceResponse.MimeType = StringTable.GetString(-1916531311);
                                break;
                        }
                    }
                }
                // The size is the full resource length, which is zero when no resource matched.
                dataSourceResponse.Size = (uint)array2.Length;
                base.SendResponse(request, dataSourceResponse);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                Marshal.FreeHGlobal(intPtr);
            }
        }
    }

    /// <summary>
    /// Flat copy of the game settings in the field spelling the page's JSON uses, with an error
    /// slot for reporting a failed save.
    /// </summary>
    private class DTOGameSettings
    {
        public bool useTestnet;

        public string daemonPath;

        public bool restartDaemonOnStart;

        public bool killDaemonOnEnd;

        public string rpcAddress;

        public string rpcUserName;

        public string rpcPassword;

        public string otherCommandLineArgs;

        public bool minimizeToSystemTray;

        public bool enableDebugLog;

        public bool fullScreenMode;

        public string fullScreenResolution;

        public string error;

        /// <summary>
        /// Copies every setting, joins width and height into one resolution string, clears the
        /// error and returns this instance so the call can be chained.
        /// </summary>
        public GameBrowserForm.DTOGameSettings LoadFromSettings(ref HuntercoinSettings settings)
        {
            this.useTestnet = settings.UseTestnet;
            this.daemonPath = settings.DaemonPath;
            this.restartDaemonOnStart = settings.RestartDaemonOnGameStart;
            this.killDaemonOnEnd = settings.KillDaemonOnExit;
            this.rpcAddress = settings.RPCAddress.ToString();
            this.rpcUserName = settings.RPCUserName;
            this.rpcPassword = settings.RPCPassword;
            this.otherCommandLineArgs = settings.OtherCommandLineArgs;
            this.minimizeToSystemTray = settings.MinimizeToSystray;
            this.enableDebugLog = settings.DebugEnabled;
            this.fullScreenMode = settings.FullScreen;
            this.fullScreenResolution = string.Format(StringTable.GetString(-1916531082), settings.FullScreenWidth, settings.FullScreenHeight);
            this.error = null;
            return this;
        }

        /// <summary>
        /// Returns null on success or an error message. Values are written in order, and the first
        /// failure stops the save: a missing daemon file stops it after the testnet flag and path
        /// are set, and a bad address stops it after the two daemon flags. Values written before
        /// the stop stay on the passed settings, but Save is not called.
        /// </summary>
        public string SaveToSettings(ref HuntercoinSettings settings, TaskScheduler scheduler)
        {
            string result;
            try
            {
                settings.UseTestnet = this.useTestnet;
                settings.DaemonPath = this.daemonPath;
                if (!File.Exists(settings.DaemonPath))
                {
                    this.error = StringTable.GetString(-1916531196);
                    result = this.error;
                }
                else
                {
                    settings.RestartDaemonOnGameStart = this.restartDaemonOnStart;
                    settings.KillDaemonOnExit = this.killDaemonOnEnd;
                    try
                    {
                        settings.RPCAddress = new Uri(this.rpcAddress);
                    }
                    catch (Exception)
                    {
                        this.error = StringTable.GetString(-1916531041);
                        return this.error;
                    }
                    settings.RPCUserName = this.rpcUserName;
                    settings.RPCPassword = this.rpcPassword;
                    settings.OtherCommandLineArgs = this.otherCommandLineArgs;
                    settings.MinimizeToSystray = this.minimizeToSystemTray;
                    settings.DebugEnabled = this.enableDebugLog;
                    settings.FullScreen = this.fullScreenMode;
                    // A value such as "1920x1080" gives width 1920 and height 1080; a missing or
                    // non-numeric part throws, and the outer catch returns that exception's
                    // message.
                    string[] array = this.fullScreenResolution.Split(new char[]
                    {
                    'x'
                    });
                    settings.FullScreenWidth = int.Parse(array[0]);
                    settings.FullScreenHeight = int.Parse(array[1]);
                    settings.Save();
                    // After Save, the resolution change is queued on the given scheduler with the
                    // settings as task state and is not waited on, so this method can return
                    // before it runs.
                    Task.Factory.StartNew(delegate (object sett)
                    {
                        ((HuntercoinSettings)sett).ApplyResolutionChange();
                    }, settings, CancellationToken.None, TaskCreationOptions.None, scheduler);
                    this.error = null;
                    result = this.error;
                }
            }
            catch (Exception ex)
            {
                result = ex.Message;
            }
            return result;
        }
    }

    /// <summary>
    /// Shape of an external data action exchanged as JSON with the page: the action type, its
    /// reference id, a tag and the value returned.
    /// </summary>
    private class JSON_ExternalDataAction
    {
        public ExternalDataAction.ExternalDataActionType action;

        public Guid reference;

        public string tag;

        public string returnedValue;
    }

    /// <summary>
    /// Carries a timestamp into a callback.
    /// </summary>
    private sealed class TimestampContext
    {
        public DateTime Timestamp;
    }

    /// <summary>
    /// Open state, name and topic of a chat room, as handed to the page.
    /// </summary>
    private sealed class ChatRoomInfo
    {
        public bool IsOpen;

        public string RoomName;

        public string RoomTopic;
    }

    /// <summary>
    /// Carries the left-room event arguments into a callback.
    /// </summary>
    private sealed class LeftRoomContext
    {
        public ChatClient.LeftChatRoomEventArgs Args;
    }
}
