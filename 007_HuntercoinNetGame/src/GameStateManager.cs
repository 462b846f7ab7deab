/*
 * Turns server JSON into game snapshots and marks which players belong to the local user or to
 * friends. UpdateAliveNames and UpdateFriendlyPlayers rebuild the two name lists under namesLock.
 * LoadSnapshot takes the same lock when it classifies players, so a name update cannot run in the
 * middle of classification. LoadSnapshot fills pendingSnapshot and sets the round, map and timer
 * fields directly. TakePendingSnapshot then moves the pending snapshot into currentSnapshot, so
 * each loaded snapshot is handed out once.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using HuntercoinNetGame.Entity;

public sealed class GameStateManager
{
    private MainGame client;
    public int RoundNumber;
    public int SecondsRemaining;
    public float Scale;
    public string MapName;
    public List<Name> aliveNames;
    public HuntercoinNetGame.Entity.Info ServerInfo;
    private GameSnapshot currentSnapshot;
    private GameSnapshot pendingSnapshot;
    /// <summary>
    /// Guards aliveNames and FriendlyPlayersDetails for the two update methods and for the player
    /// classification in LoadSnapshot.
    /// </summary>
    private object namesLock = new object();
    private List<FriendlyPlayerDetail> _FriendlyPlayersDetails;
    public List<FriendlyPlayerDetail> FriendlyPlayersDetails
    {
        get
        {
            return _FriendlyPlayersDetails;
        }
        private set
        {
            _FriendlyPlayersDetails = value;
        }
    }

    public GameStateManager(MainGame game)
    {
        client = game;
        currentSnapshot = new GameSnapshot();
        aliveNames = new List<Name>();
        FriendlyPlayersDetails = new List<FriendlyPlayerDetail>();
    }

    public void ResetSnapshot()
    {
        currentSnapshot = new GameSnapshot();
    }

    public void UpdateAliveNames(JArray names)
    {
        Name entry;
        lock (namesLock)
        {
            // The list is rebuilt on every call, and entries flagged dead or transferred are left
            // out, so only names that can still play remain.
            aliveNames.Clear();
            MainGame.Log.Debug(StringTable.xd(-1916505752));
            for (int i = 0; i < names.Count; i++)
            {
                entry = HuntercoinNetGame.Entity.Name.Parse(names[i]);
                if (!entry.dead && !entry.transferred)
                {
                    aliveNames.Add(entry);
                }
            }
        }
    }

    /// <summary>
    /// With active false, every entry for user is dropped before players is re-added. With active
    /// true, only entries whose player name is in players are dropped, whichever user owns them.
    /// For example, if user a holds x and y, a call (a, [y], true) leaves (a,x),(a,y), while (a,
    /// [y], false) leaves only (a,y). With active true and players null, nothing changes.
    /// </summary>
    public void UpdateFriendlyPlayers(string user, string[] players, bool active)
    {
        lock (namesLock)
        {
            // Refresh state of friend if not active
            if (!active)
            {
                FriendlyPlayersDetails.RemoveAll(op => op.User == user);
            }
            else if (players != null)
            {
                FriendlyPlayersDetails.RemoveAll(op => players.Contains(op.PlayerName));
            }

            // Additive-friendly update
            if (players != null)
            {
                foreach (var friendPlayer in players)
                {
                    FriendlyPlayersDetails.Add(new FriendlyPlayerDetail(user, friendPlayer));
                }
            }
        }
    }

    public void LoadSnapshot(JObject state, TaggedList transactions)
    {
        // A new pending snapshot is started on every load, replacing any pending one that was
        // never taken.
        pendingSnapshot = new GameSnapshot();
        MainGame.Log.Debug(StringTable.xd(-1916505737));
        // TryParse writes 0 when the text doesn't parse, so a bad round number or timer becomes 0
        // instead of throwing. A missing key still fails, because ToString is called on the
        // indexer's result.
        int.TryParse(state[StringTable.xd(-1916531091)].ToString(), out RoundNumber);
        MapName = state[StringTable.xd(-1916505831)].ToString();
        int.TryParse(state[StringTable.xd(-1916505815)].ToString(), out SecondsRemaining);
        MainGame.Log.Debug(StringTable.xd(-1916505802));
        pendingSnapshot.Crown = HuntercoinNetGame.Entity.Crown.Parse(state[StringTable.xd(-1916505662)]);
        MainGame.Log.Debug(StringTable.xd(-1916505642));
        JToken[] heartTokens = state[StringTable.xd(-1916505629)].ToArray();
        for (int i = 0; i < heartTokens.Length; i++)
        {
            pendingSnapshot.Hearts.Add(HuntercoinNetGame.Entity.Heart.Parse(heartTokens[i]));
        }

        MainGame.Log.Debug(StringTable.xd(-1916505616));
        JToken[] bankTokens = state[StringTable.xd(-1916505700)].ToArray();
        for (int i = 0; i < bankTokens.Length; i++)
        {
            pendingSnapshot.Banks.Add(HuntercoinNetGame.Entity.Bank.Parse(bankTokens[i]));
        }

        MainGame.Log.Debug(StringTable.xd(-1916505712));
        JToken[] lootTokens = state[StringTable.xd(-1916505668)].ToArray();
        for (int i = 0; i < lootTokens.Length; i++)
        {
            pendingSnapshot.Loots.Add(HuntercoinNetGame.Entity.Loot.Parse(lootTokens[i]));
        }

        MainGame.Log.Debug(StringTable.xd(-1916505673));
        JToken[] playerTokens = state[StringTable.xd(-1916521097)].ToArray();
        for (int i = 0; i < playerTokens.Length; i++)
        {
            pendingSnapshot.Players.Add(HuntercoinNetGame.Entity.Player.Parse(playerTokens[i]));
        }

        lock (namesLock)
        {
            // The names are copied into arrays so that Contains can be checked for each parsed
            // player.
            string[] ownAliveNames = aliveNames.Select(op => op.name).ToArray();
            string[] friendlyNames = FriendlyPlayersDetails.Select(GetPlayerNameFromModel).ToArray();
            List<Player> alivePlayers = pendingSnapshot.AlivePlayers;
            List<Player> friendlyPlayers = pendingSnapshot.FriendlyPlayers;
            // A player can land in both AlivePlayers and FriendlyPlayers if its name appears in
            // both lists.
            pendingSnapshot.Players.ForEach(player =>
            {
                if (ownAliveNames.Contains(player.Name))
                {
                    alivePlayers.Add(player);
                    // FirstOrDefault takes the first matching entry when the same name appears
                    // more than once.
                    player.OwnPlayerDetail = aliveNames.FirstOrDefault(op => op.name == player.Name);
                    // Set to true when the lookup in transactions for this name returns at least
                    // one entry.
                    player.HasPendingTransaction = (transactions.FindByValue(player.Name).Count > 0);
                }
                if (friendlyNames.Contains(player.Name))
                {
                    friendlyPlayers.Add(player);
                    player.FriendlyPlayerDetail = FriendlyPlayersDetails.FirstOrDefault(op => op.PlayerName == player.Name);
                }
            });
        }
    }

    public void SetServerInfo(JObject info)
    {
        ServerInfo = HuntercoinNetGame.Entity.Info.Parse(info);
    }

    /// <summary>
    /// A second call with no LoadSnapshot in between resets currentSnapshot to an empty snapshot
    /// and returns null, so callers must handle null.
    /// </summary>
    public GameSnapshot TakePendingSnapshot()
    {
        if (pendingSnapshot != null)
        {
            currentSnapshot = pendingSnapshot;
            pendingSnapshot = null;
            return currentSnapshot;
        }

        ResetSnapshot();
        return null;
    }

    private static string GetPlayerNameFromModel(FriendlyPlayerDetail c) => c.PlayerName;

    /// <summary>
    /// Holds one parsed game state. All lists start empty and Crown stays null until LoadSnapshot
    /// assigns it.
    /// </summary>
    public sealed class GameSnapshot
    {
        public List<Player> Players;
        public List<Player> AlivePlayers;
        public List<Player> FriendlyPlayers;
        public List<Heart> Hearts;
        public List<Bank> Banks;
        public List<Loot> Loots;
        public Crown Crown;
        public GameSnapshot()
        {
            Players = new System.Collections.Generic.List<HuntercoinNetGame.Entity.Player>();
            Hearts = new System.Collections.Generic.List<HuntercoinNetGame.Entity.Heart>();
            Banks = new System.Collections.Generic.List<HuntercoinNetGame.Entity.Bank>();
            Loots = new System.Collections.Generic.List<HuntercoinNetGame.Entity.Loot>();
            AlivePlayers = new System.Collections.Generic.List<HuntercoinNetGame.Entity.Player>();
            FriendlyPlayers = new System.Collections.Generic.List<HuntercoinNetGame.Entity.Player>();
            Crown = null;
        }
    }
}
