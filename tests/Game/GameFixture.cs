using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows.Forms;
using Awesomium.Core;
using HuntercoinNetGame.Entity;
using Hik.Communication.ScsServices.Service;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.Game
{
    /// <summary>
    /// The running program for the tests of the "Game" collection: the chat server (in this
    /// process), the account API and the daemon stand-ins (child processes) on free 127.0.0.1
    /// ports, the settings file the game loads pointing at them, and one MainGame run on its own
    /// STA thread as Program runs it. Game state belongs to the game's thread: read and change it
    /// through OnUi, or in WaitFor conditions (which run there). The tests share this one game, so
    /// a test undoes what it leaves behind that others could see (targets, selections, settings).
    /// Use: [Collection("Game")] on the test class and a GameFixture constructor parameter.
    /// </summary>
    public sealed class GameFixture : IDisposable
    {
        /// <summary>The account the account API stand-in signs in.</summary>
        public const string Account = "player";
        public const string Password = "secret";

        /// <summary>The bound login method (user, password, remember) as the page calls it.</summary>
        public const string OnLogin = "-1916523536";

        public static readonly TimeSpan Timeout = TimeSpan.FromSeconds(30);

        private readonly List<Process> servers = new List<Process>();
        private IScsServiceApplication chat;
        private Thread thread;
        private Exception failure;

        public GameFixture()
        {
            try
            {
                this.Start();
            }
            catch (Exception)
            {
                this.Dispose();
                throw;
            }
        }

        private void Start()
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            this.ChatPort = FreePort();
            this.ApiPort = FreePort();
            this.RpcPort = FreePort();
            // The chat server keeps the room the browser interface joins first (its hidden name).
            this.chat = ChatServer.Program.Start(this.ChatPort, StringTable.Get(-1916521430));
            this.StartServer("AccountServer.exe", this.ApiPort, "account.json", Account, Password, Path.Combine(folder, "AccountServer.log"));
            this.StartServer("DaemonServer.exe", this.RpcPort, "state.json", "hunter", "hunterpass", "-blocktime=5");

            HuntercoinSettings settings = new HuntercoinSettings
            {
                RPCAddress = new Uri("http://127.0.0.1:" + this.RpcPort + "/"),
                RPCUserName = "hunter",
                RPCPassword = "hunterpass",
                ApiAddress = new Uri("http://127.0.0.1:" + this.ApiPort + "/"),
                ChatServerAddress = "127.0.0.1",
                ChatServerPort = this.ChatPort,
                DaemonPath = Path.Combine(folder, "DaemonServer.exe"),
                OtherCommandLineArgs = "-rpcport=" + this.RpcPort + " -rpcuser=hunter -rpcpassword=hunterpass",
            };
            this.SettingsFile = Path.Combine(folder, "StaticData", "-1916506474");
            Directory.CreateDirectory(Path.GetDirectoryName(this.SettingsFile));
            using (FileStream file = File.Create(this.SettingsFile))
            {
                new DataContractSerializer(typeof(HuntercoinSettings)).WriteObject(file, settings);
            }
            // A saved, active configuration of the plug-in's Commander, which the behaviour service loads at start-up.
            File.WriteAllText(Path.Combine(folder, "Behaviours", GlobalSettings.BehavioursConfigurationFilename), "[{\"Id\":\"" + Guid.NewGuid() + "\",\"BehaviourName\":\"Commander\",\"ConfigurationName\":\"Commander\",\"Properties\":{\"Active\":\"on\"}}]");

            this.thread = new Thread(this.RunGame) { IsBackground = true, Name = "game" };
            this.thread.SetApartmentState(ApartmentState.STA);
            this.thread.Start();
            // The browser interface's start-up ends by replacing the loading layer with the map.
            this.WaitFor(() => this.Game != null && this.Game.WorldScreen != null && this.Game.GameLayers.Contains(this.Game.WorldScreen), "the map screen");
            // Another test run in this folder at the same time would share the settings file.
            Assert.True(this.OnUi(() => this.Game.GameSettings.RPCAddress.Port == this.RpcPort), "the game did not load " + this.SettingsFile);
        }

        public int ChatPort { get; private set; }

        public int ApiPort { get; private set; }

        public int RpcPort { get; private set; }

        /// <summary>The settings file HuntercoinSettings.Load reads (written before the game starts).</summary>
        public string SettingsFile { get; private set; }

        public MainGame Game { get; private set; }

        public ClientGameStatus Status => this.Game.GameStatus;

        public GameBrowserForm Browser => this.Game.MessagePanel;

        /// <summary>Runs the action on the game's thread and waits for it; its exception is rethrown here.</summary>
        public void OnUi(Action action)
        {
            this.OnUi<object>(() =>
            {
                action();
                return null;
            });
        }

        public T OnUi<T>(Func<T> function)
        {
            Form form = this.Game.GetForm();
            T result = default(T);
            Exception error = null;
            form.Invoke(new Action(() =>
            {
                try
                {
                    result = function();
                }
                catch (Exception ex)
                {
                    error = ex;
                }
            }));
            if (error != null)
            {
                throw new InvalidOperationException("On the game's thread: " + error.Message, error);
            }
            return result;
        }

        /// <summary>Checks the condition on the game's thread every 100 ms until it holds; fails after the timeout.</summary>
        public void WaitFor(Func<bool> condition, string what, TimeSpan? timeout = null)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (true)
            {
                if (this.failure != null)
                {
                    throw new InvalidOperationException("The game stopped: " + this.failure.Message, this.failure);
                }
                if (this.Game != null && this.Game.GetForm() != null && this.Game.GetForm().IsHandleCreated && this.OnUi(condition))
                {
                    return;
                }
                if (watch.Elapsed > (timeout ?? Timeout))
                {
                    throw new TimeoutException("Timed out waiting for " + what + ".");
                }
                Thread.Sleep(100);
            }
        }

        /// <summary>Calls a method the C# side bound for the page (its id text), on the game's thread, as the page would.</summary>
        public JSValue Call(string method, params JSValue[] arguments)
        {
            return this.OnUi(() => WebCore.InvokeBoundMethod(method, arguments));
        }

        /// <summary>The number of scripts run so far; pass it to ScriptsSince to see what a step ran.</summary>
        public int ScriptMark()
        {
            return WebCore.ScriptCalls.Count;
        }

        public IList<string> ScriptsSince(int mark)
        {
            return WebCore.ScriptCalls.Skip(mark).ToList();
        }

        /// <summary>Waits for a script run after the mark that contains every one of the parts.</summary>
        public string WaitForScript(int mark, params string[] parts)
        {
            string found = null;
            this.WaitFor(() => (found = this.ScriptsSince(mark).FirstOrDefault(s => parts.All(s.Contains))) != null, "a script with " + string.Join(", ", parts));
            return found;
        }

        /// <summary>
        /// Signs in through the bound login method once (the daemon host then starts) and waits until
        /// a block's game state is loaded.
        /// </summary>
        public void SignIn()
        {
            if (!this.OnUi(() => this.Game.ErrorReporter.IsSignedIn()))
            {
                JSValue result = this.Call(OnLogin, Account, Password, false);
                Assert.True(result.IsNull, "sign-in refused: " + result);
            }
            this.WaitForBlock(0);
        }

        /// <summary>Waits until the daemon host is Ready with the game state of the height or a later one.</summary>
        public void WaitForBlock(int height)
        {
            this.WaitFor(() => this.Game.DaemonHost.GetState() == ClientStates.LoadState.Ready && this.Status.HasValidGameState && !this.Status.ReadyToUpdate && this.Status.GameStatus.RoundNumber >= height, "the game state of block " + height);
        }

        /// <summary>Calls the daemon stand-in directly (JSON-RPC); returns the result.</summary>
        public JToken Daemon(string method, params object[] parameters)
        {
            JsonRpcClient client = new JsonRpcClient("http://127.0.0.1:" + this.RpcPort + "/", 10000) { Credentials = new NetworkCredential("hunter", "hunterpass") };
            return client.Invoke(method, parameters)["result"];
        }

        public void Dispose()
        {
            try
            {
                if (this.Game != null && this.thread.IsAlive && this.Game.GetForm() != null)
                {
                    // The chat client reports its disconnection on the game's thread, so the chat
                    // server stops while that thread still runs.
                    this.chat?.Stop();
                    this.chat = null;
                    this.WaitFor(() => !this.Browser.GetChatClient().IsConnected, "the chat client to disconnect");
                    this.Game.GetForm().BeginInvoke(new Action(this.Game.ExitGame));
                    this.thread.Join(TimeSpan.FromSeconds(20));
                }
            }
            finally
            {
                foreach (Process server in this.servers)
                {
                    if (!server.HasExited)
                    {
                        server.Kill();
                    }
                    server.Dispose();
                }
                this.chat?.Stop();
            }
        }

        /// <summary>A TCP port free on 127.0.0.1 at the moment of asking.</summary>
        public static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private void RunGame()
        {
            try
            {
                using (MainGame game = new MainGame())
                {
                    this.Game = game;
                    game.SetCursor(Cursors.WaitCursor);
                    game.Run();
                }
            }
            catch (Exception ex)
            {
                this.failure = ex;
            }
        }

        private void StartServer(string exe, int port, params string[] arguments)
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            string line = string.Join(" ", new[] { Path.Combine(folder, exe), port.ToString() }.Concat(arguments).Select(a => "\"" + a + "\""));
            Process server = Process.Start(new ProcessStartInfo("mono", line) { UseShellExecute = false, WorkingDirectory = folder, RedirectStandardOutput = true });
            server.OutputDataReceived += (sender, e) => { };
            server.BeginOutputReadLine();
            this.servers.Add(server);
            // The game's first calls come later, but a refused connection would fail them.
            Stopwatch watch = Stopwatch.StartNew();
            while (!Listens(port) && watch.Elapsed < Timeout && !server.HasExited)
            {
                Thread.Sleep(100);
            }
        }

        private static bool Listens(int port)
        {
            try
            {
                using (TcpClient client = new TcpClient())
                {
                    client.Connect(IPAddress.Loopback, port);
                    return true;
                }
            }
            catch (SocketException)
            {
                return false;
            }
        }
    }

    /// <summary>Tests in this collection share the one running game of GameFixture.</summary>
    [CollectionDefinition("Game")]
    public sealed class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}
