using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using HuntercoinNetGame.Entity;
using Microsoft.Xna.Framework;
using Mithril.Core.EventAggregator;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// The daemon host: starts and stops the daemon program named in the settings and talks to it
/// over JSON-RPC at the settings' RPC address. While enabled it polls the daemon and loads each new
/// block's game state into the client game status. Polls run on pool tasks; their results are
/// applied, and the events published, in Update.
/// </summary>
public sealed class ClientStates : GameComponent
{
    private const int RpcTimeout = 60000;
    private const int KillWait = 15000;
    private static readonly TimeSpan PollInterval = TimeSpan.FromSeconds(2);

    private readonly MainGame game;
    private readonly ClientGameStatus status;
    private readonly IPublishers publishers = EventAggregator.Default;
    private JsonRpcClient rpc;
    private Process daemon;
    private LoadState state;
    private Task starting;
    private Task<Action> poll;
    private TimeSpan sincePoll;
    private int lastHeight = -1;
    private bool failing;
    private ChatCommandHandler commands;

    public ClientStates(MainGame game, ClientGameStatus status) : base(game)
    {
        this.game = game;
        this.status = status;
        this.state = LoadState.Idle;
    }

    public enum LoadState
    {
        Idle,
        Loading,
        Ready
    }

    public LoadState GetState()
    {
        return this.state;
    }

    /// <summary>
    /// Connects to the daemon and launches the daemon program when none answers. With restart, or
    /// with RestartDaemonOnGameStart set, a running daemon is stopped first.
    /// </summary>
    public void Start(bool restart)
    {
        HuntercoinSettings settings = this.game.GameSettings;
        this.rpc = new JsonRpcClient(settings.RPCAddress.ToString(), RpcTimeout);
        this.rpc.Credentials = new NetworkCredential(settings.RPCUserName, settings.RPCPassword);
        this.lastHeight = -1;
        this.starting = TaskExtensions.ObserveFaults(Task.Factory.StartNew(() => this.Launch(restart || settings.RestartDaemonOnGameStart)));
        this.SetState(LoadState.Loading);
    }

    private void Launch(bool restart)
    {
        if (restart)
        {
            this.Kill();
        }
        HuntercoinSettings settings = this.game.GameSettings;
        string unused;
        if (!Try(() => this.rpc.GetBlockCount(), out unused) && File.Exists(settings.DaemonPath))
        {
            string arguments = settings.OtherCommandLineArgs + (settings.UseTestnet ? " -testnet" : string.Empty);
            this.daemon = Process.Start(new ProcessStartInfo(settings.DaemonPath, arguments) { UseShellExecute = false, CreateNoWindow = true });
        }
    }

    /// <summary>
    /// Asks the daemon to stop, then ends the program this host started if it has not exited within
    /// the wait.
    /// </summary>
    public void Kill()
    {
        string unused;
        if (this.rpc != null)
        {
            Try(() => this.Call("stop"), out unused);
        }
        if (this.daemon != null && !this.daemon.WaitForExit(KillWait))
        {
            this.daemon.Kill();
        }
        this.daemon = null;
    }

    public override void Update(GameTime gameTime)
    {
        base.Update(gameTime);
        if (this.state == LoadState.Idle || !this.starting.IsCompleted)
        {
            return;
        }
        if (this.poll != null)
        {
            if (!this.poll.IsCompleted)
            {
                return;
            }
            try
            {
                this.poll.Result();
                this.failing = false;
            }
            catch (Exception ex)
            {
                this.Fail(ex is AggregateException ? ex.InnerException : ex);
            }
            this.poll = null;
        }
        this.sincePoll += gameTime.ElapsedGameTime;
        if (this.sincePoll >= PollInterval)
        {
            this.sincePoll = TimeSpan.Zero;
            this.poll = Task.Factory.StartNew<Action>(this.Poll);
        }
    }

    /// <summary>
    /// Reads the daemon's info; at a new block (or while not Ready) it also fetches the game state,
    /// the own names and the pending names. No state is loaded while a countdown replays old ones.
    /// </summary>
    private Action Poll()
    {
        JObject info = (JObject)this.Call("getinfo");
        int height = (int)info["blocks"];
        DateTime found = DateTime.Now;
        bool newBlock = (height != this.lastHeight || this.state != LoadState.Ready) && !this.game.Countdown.Enabled;
        Action load = newBlock ? this.Fetch(null, true) : null;
        return () =>
        {
            this.status.GameStatus.SetServerInfo(info);
            this.status.UpdateGameInfo(this.status.GameStatus.ServerInfo.connections, (float)this.status.GameStatus.ServerInfo.balance);
            if (load != null)
            {
                this.lastHeight = height;
                this.status.LastBlockDate = found;
                load();
                this.SetState(LoadState.Ready);
            }
        };
    }

    /// <summary>
    /// Fetches the game state at a height (the current one when null) and, with names, the own
    /// names, the pending names and the reservations' confirmations; the returned action loads them.
    /// </summary>
    private Action Fetch(int? height, bool names)
    {
        JObject gameState = (JObject)this.GetGameState(height);
        JArray ownNames = names ? (JArray)this.Call("name_list") : null;
        JArray pending = names ? (JArray)this.Call("name_pending") : null;
        if (names)
        {
            this.UpdateConfirmations();
        }
        return () =>
        {
            if (names)
            {
                this.status.GameStatus.UpdateAliveNames(ownNames);
                this.status.PendingTransactionsManager.Clear();
                foreach (JToken name in pending.Where(p => (bool?)p["ismine"] == true))
                {
                    this.status.PendingTransactionsManager.Add(new TaggedList.Tag((string)name["txid"], (string)name["name"], TaggedList.TagPayload.Blocked));
                }
            }
            this.status.LoadGameStatus(gameState);
            this.publishers.Publish(new GameStateLoadedEvent(this));
        };
    }

    private JToken GetGameState(int? height)
    {
        return height.HasValue ? this.Call("gethunterslistfull", height.Value) : this.Call("gethunterslistfull");
    }

    /// <summary>
    /// A reserved name may be claimed once its name_new transaction has enough confirmations.
    /// </summary>
    private void UpdateConfirmations()
    {
        try
        {
            foreach (ReservedPlayer reserved in this.status.MyTroopsManager.GetReservedPlayers().Where(r => !r.IsReady).ToList())
            {
                reserved.Confirmations = (int)this.Call("gettransaction", reserved.NameNewTxId)["confirmations"];
            }
        }
        catch (Exception ex)
        {
            MainGame.Log.Error("Reserved name confirmations not read", ex);
        }
    }

    private void Fail(Exception ex)
    {
        if (this.state == LoadState.Ready)
        {
            this.SetState(LoadState.Loading);
        }
        if (!this.failing)
        {
            this.failing = true;
            MainGame.Log.Error("Daemon poll failed", ex);
            this.publishers.Publish(new GameLoadFail(this));
        }
    }

    private void SetState(LoadState value)
    {
        if (this.state != value)
        {
            this.state = value;
            this.publishers.Publish(new LoadStateChangedEvent(this));
            if (value == LoadState.Ready)
            {
                this.publishers.Publish(new LoadStateReadyEvent(this));
            }
        }
    }

    /// <summary>
    /// Invokes a daemon method and returns its result; a JSON-RPC error in the reply becomes an
    /// exception carrying the daemon's message.
    /// </summary>
    private JToken Call(string method, params object[] parameters)
    {
        JObject reply = this.rpc.Invoke(method, parameters);
        if (reply["error"] is JObject)
        {
            throw new InvalidOperationException((string)reply["error"]["message"]);
        }
        return reply["result"];
    }

    /// <summary>
    /// Runs a daemon call; a failure gives its text. The daemon answers a failed call with an HTTP
    /// error whose body holds the JSON-RPC error, whose message is then the text.
    /// </summary>
    private static bool Try(Action action, out string error)
    {
        try
        {
            action();
            error = null;
        }
        catch (Exception ex)
        {
            try
            {
                using (StreamReader reader = new StreamReader(((WebException)ex).Response.GetResponseStream()))
                {
                    error = (string)JObject.Parse(reader.ReadToEnd())["error"]["message"] ?? ex.Message;
                }
            }
            catch (Exception)
            {
                error = ex.Message;
            }
        }
        return error == null;
    }

    #region Game state, names and moves

    /// <summary>
    /// Loads the game state at a block height (the current one when null) at once; with names, the
    /// own and pending names are refreshed too. False when the daemon call fails.
    /// </summary>
    public bool LoadGameState(int? height, bool names)
    {
        string error;
        return Try(() => this.Fetch(height, names)(), out error);
    }

    /// <summary>
    /// True while the daemon answers and a game state is loaded.
    /// </summary>
    public bool IsReady()
    {
        return this.state == LoadState.Ready;
    }

    /// <summary>
    /// The pending name operations, of one name or (null) of all.
    /// </summary>
    public List<PendingName> GetPendingNames(string name)
    {
        return this.Call("name_pending").Select(p => PendingName.Parse(p, this.lastHeight)).Where(p => name == null || p.name == name).ToList();
    }

    /// <summary>
    /// Sends the player's queued moves, with the content as the update's id, in one name_update.
    /// </summary>
    public bool SendUpdate(MapItemCollection updates, string content, out string error)
    {
        return Try(() => this.Call("name_update", updates.GetName(), updates.ToJson(content).ToString(Formatting.None)), out error);
    }

    public bool SendEmptyUpdate(Player player, string content, out string error)
    {
        return this.SendUpdate(new MapItemCollection(player.Name), content, out error);
    }

    public bool ValidateAddress(string address, out string error)
    {
        bool valid = false;
        if (Try(() => valid = (bool)this.Call("validateaddress", address)["isvalid"], out error) && !valid)
        {
            error = Strings.InvalidAddress;
        }
        return error == null;
    }

    /// <summary>
    /// Creates a player of the colour: with name_register, or with name_firstupdate of a
    /// reservation. The value, when given, is a JSON object that the colour is added to.
    /// </summary>
    public bool RegisterPlayer(string name, string address, string value, PlayerColor color, ReservedPlayer reservation, out string txid, out string error)
    {
        string id = null;
        bool sent = Try(() =>
        {
            JObject data = string.IsNullOrEmpty(value) ? new JObject() : JObject.Parse(value);
            data["color"] = (int)color;
            List<object> parameters = reservation == null ? new List<object> { name } : new List<object> { name, reservation.Rand, reservation.NameNewTxId };
            parameters.Add(data.ToString(Formatting.None));
            if (!string.IsNullOrEmpty(address))
            {
                parameters.Add(address);
            }
            id = (string)this.Call(reservation == null ? "name_register" : "name_firstupdate", parameters.ToArray());
        }, out error);
        txid = id;
        return sent;
    }

    /// <summary>
    /// Reserves a name with name_new; returns its txid and gives the random value.
    /// </summary>
    public string ReserveName(string name, out string rand, out string error)
    {
        JToken reply = null;
        Try(() => reply = this.Call("name_new", name), out error);
        rand = (string)reply?[1];
        return (string)reply?[0];
    }

    public bool RegisterReservedPlayer(string rand, string name, string address, string txid, string value, PlayerColor color, out string firstUpdateTxid, out string error)
    {
        return this.RegisterPlayer(name, address, value, color, new ReservedPlayer(name, rand, txid), out firstUpdateTxid, out error);
    }

    /// <summary>
    /// Sets the player's reward address; null clears it.
    /// </summary>
    public bool SetRewardAddress(Player player, string address, out string error)
    {
        return Try(() => this.Call("name_update", player.Name, new JObject { ["address"] = address ?? string.Empty }.ToString(Formatting.None)), out error);
    }

    /// <summary>
    /// Transfers the player to another address with an update that moves nothing.
    /// </summary>
    public bool TransferPlayer(Player player, string address, out string error)
    {
        return Try(() => this.Call("name_update", player.Name, new MapItemCollection(player.Name).ToJson(null).ToString(Formatting.None), address), out error);
    }

    /// <summary>
    /// Sets the player's message.
    /// </summary>
    public bool SetPlayerMessage(Player player, string message, out string error)
    {
        return Try(() => this.Call("name_update", player.Name, new JObject { ["msg"] = message }.ToString(Formatting.None)), out error);
    }

    /// <summary>
    /// Sends the queued moves of every own player that has some.
    /// </summary>
    public void SendQueuedMoves()
    {
        HunterCoordinator troops = this.status.MyTroopsManager;
        foreach (UserPlayer player in troops.GetUserPlayers().Where(p => p.QueuedUpdates.GetAllItems().Any(i => i.state == MapItemCollection.ItemState.Queued)).ToList())
        {
            troops.SubmitTransaction(player.Player.Name, null);
        }
    }

    #endregion

    #region Wallet

    /// <summary>
    /// Opens the wallet account, giving it a receiving address when it has none.
    /// </summary>
    public bool OpenWalletAccount(string account, out string error)
    {
        return Try(() => this.rpc.GetAccountAddress(account), out error);
    }

    public List<Address> ListAddresses(out string error)
    {
        List<Address> addresses = new List<Address>();
        Try(() => addresses = this.Call("listreceivedbyaddress", 0, true).Select(Address.Parse).ToList(), out error);
        return addresses;
    }

    public List<Transaction> ListTransactions(out string error, int count)
    {
        List<Transaction> transactions = new List<Transaction>();
        Try(() => transactions = this.Call("listtransactions", "*", count).Select(Transaction.Parse).ToList(), out error);
        return transactions;
    }

    /// <summary>
    /// Sends coins to an address: from the wallet, or from the account when one is named.
    /// </summary>
    public bool SendCoins(string address, float amount, string comment, string commentTo, string fromAccount, out string error)
    {
        if (string.IsNullOrEmpty(fromAccount))
        {
            return Try(() => this.rpc.SendToAddress(address, amount, comment, commentTo), out error);
        }
        return Try(() => this.rpc.SendFrom(fromAccount, address, amount, 1, comment ?? string.Empty, commentTo ?? string.Empty), out error);
    }

    #endregion

    #region Console commands

    /// <summary>
    /// A command is available when the console knows it.
    /// </summary>
    public bool IsCommandAvailable(string command, out string error)
    {
        this.commands = this.commands ?? new ChatCommandHandler(this.game);
        error = this.commands.commandHelp.ContainsKey(command.ToLower()) ? null : Strings.UnknownCommand;
        return error == null;
    }

    /// <summary>
    /// Restarts the daemon.
    /// </summary>
    public void RestartDaemon()
    {
        this.Start(true);
    }

    /// <summary>
    /// Turns polling on or off; without a flag it toggles.
    /// </summary>
    public void SetPolling(bool? enabled)
    {
        this.Enabled = enabled ?? !this.Enabled;
    }

    /// <summary>
    /// Reloads the current game state at the next poll.
    /// </summary>
    public void ReloadGameState()
    {
        this.lastHeight = -1;
    }

    public void SignalMove()
    {
        this.rpc.SignalMove();
    }

    public int GetBlockCount()
    {
        return this.rpc.GetBlockCount();
    }

    public int GetConnectionsCount()
    {
        return this.status.ConnectionsCount;
    }

    public float GetBalance()
    {
        return this.rpc.GetBalance();
    }

    /// <summary>
    /// Saves the game state at a block height (the current one when null) to a file in the data
    /// folder.
    /// </summary>
    public bool SaveGameState(string file, int? height)
    {
        string error;
        return Try(() => File.WriteAllText(Path.Combine(AppFolders.GetFolderPath(AppFolders.Folders.Data), file), this.GetGameState(height).ToString()), out error);
    }

    /// <summary>
    /// Turns the daemon's block generation on or off; without a limit it uses every processor.
    /// </summary>
    public void SetGenerate(bool generate, int? limit)
    {
        this.rpc.SetGenerate(generate, limit ?? -1);
    }

    /// <summary>
    /// Pings the daemon with the command's own method name.
    /// </summary>
    public void Ping()
    {
        this.Call(StringTable.GetString(-1916514151));
    }

    /// <summary>
    /// Generates the given number of blocks.
    /// </summary>
    public bool GenerateBlocks(int count, out string error)
    {
        return Try(() => this.rpc.Generate(count.ToString(CultureInfo.InvariantCulture)), out error);
    }

    /// <summary>
    /// Reloads the wallet's last transactions, up to the given number.
    /// </summary>
    public bool ReloadTransactions(int count, out string error)
    {
        List<Transaction> transactions = this.ListTransactions(out error, count);
        if (error == null)
        {
            this.game.Wallet.MyTransactions = transactions;
        }
        return error == null;
    }

    #endregion
}
