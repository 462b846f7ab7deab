/*
 * Pushes game state from the client into an embedded web page. Each public method gathers data
 * from the game status managers, the host settings or its own arguments, serializes it to JSON
 * with Json.NET and passes it through CallFunction, addressing the page by a target and a command
 * fetched from StringTable. Every page call is wrapped in a try block: failures go to
 * GameHost.LogMessageException, except in AddLogMessage, which logs and exits the game.
 * UpdateTroops builds each troop row through a chain of private helpers that wrap player, team
 * behaviour, hunter, queued updates, first queued path and hunter behaviour into nested pairs
 * before summarising, and it is skipped while the render-pending flag is set. The game status is
 * fetched again through GetGameStatus for each value rather than held in a local.
 */
using Awesomium.Core;
using HuntercoinME.Behaviour.SDK.Model;
using HuntercoinME.ClientServer.Client;
using HuntercoinNetGame.Entity;
using Mithril.Core.EventAggregator;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Hunter = HuntercoinNetGame.Entity.Hunter;
using HunterRow = HunterReportRow<bool, byte, string, float, float, bool, int, bool, string, bool, string, int, bool, bool>;
using TroopInfo = PlayerTroopInfo<HuntercoinNetGame.Entity.UserPlayer, System.Collections.Generic.List<MapItemCollection.MapItem>>;
using TroopHunterPair = UserHunterPair<BehaviourEntry<PlayerTroopInfo<HuntercoinNetGame.Entity.UserPlayer, System.Collections.Generic.List<MapItemCollection.MapItem>>, HuntercoinME.Behaviour.SDK.Model.TeamBehaviourInfo>, HuntercoinNetGame.Entity.UserHunter>;
using QueuedPathSource = HunterPathSource<HunterUpdatesPair<KeyValueTuple<UserHunterPair<BehaviourEntry<PlayerTroopInfo<HuntercoinNetGame.Entity.UserPlayer, System.Collections.Generic.List<MapItemCollection.MapItem>>, HuntercoinME.Behaviour.SDK.Model.TeamBehaviourInfo>, HuntercoinNetGame.Entity.UserHunter>, HuntercoinNetGame.Entity.Hunter>, System.Collections.Generic.IEnumerable<MapItemCollection.MapItem>>, MapItemCollection.PathItem>;
using QueuedHunterBehaviour = HunterBehaviourPair<HunterPathSource<HunterUpdatesPair<KeyValueTuple<UserHunterPair<BehaviourEntry<PlayerTroopInfo<HuntercoinNetGame.Entity.UserPlayer, System.Collections.Generic.List<MapItemCollection.MapItem>>, HuntercoinME.Behaviour.SDK.Model.TeamBehaviourInfo>, HuntercoinNetGame.Entity.UserHunter>, HuntercoinNetGame.Entity.Hunter>, System.Collections.Generic.IEnumerable<MapItemCollection.MapItem>>, MapItemCollection.PathItem>, HuntercoinME.Behaviour.SDK.Model.HunterBehaviourInfo>;
using TroopReport = TeamReport<bool, string, string, System.Collections.Generic.IEnumerable<TenItemTuple<byte, string, float, float, bool, bool, bool, int, string, HunterDetails<bool, byte, string, int, bool, int, bool, bool, bool, int, bool, string, System.Collections.Generic.IEnumerable<IdNamePair<System.Guid, string>>, bool>>>, System.Collections.Generic.IEnumerable<ColorNameHunter<int, string, string>>>;

public sealed partial class GameBrowserForm : BaseWebForm, IEventHandler<CountdownStartedEvent>, IEventHandler<CountdownEndedEvent>, IEventHandler<GameStatusEvent>, IEventHandler<SnapshotAppliedEvent>, IEventHandler<HunterChatMessageEvent>, IEventHandler<PlayerEvent>, IEventHandler<HunterQueueChangedEvent>, IEventHandler<HunterKilledEvent>, IEventHandler<PlayerKilledEvent>, IEventHandler<FriendlyHunterKilledEvent>, IEventHandler<FriendlyPlayerKilledEvent>, IEventHandler<SelectedHunterChangedEvent>, IEventHandler
{
    /// <summary>
    /// Sends the page the current target list: flag is passed through as the first field, followed
    /// by the selected target's full name (null when no target is selected) and one row per
    /// targeted hunter.
    /// </summary>
    public void UpdateTargetedHunters(bool flag)
    {
        try
        {
            // Each target is first paired with its Hunter so that a row can mix per-target
            // settings (blocks to destination, path visibility, path colour as RGB hex, pending
            // and pending-destruct flags) with hunter and player data; the friendly user name is
            // filled only for friendly players and is null otherwise, and the waypoints field is
            // true whenever Waypoints is non-null.
            CallFunction(StringTable.xd(-1916518745), StringTable.xd(-1916518703), new string[] { JsonConvert.SerializeObject(new TargetSelection<bool, string, IEnumerable<HunterRow>>(flag, GetGameStatus().SelectedTarget?.FullName, GetGameStatus().TargetedHunterManager.GetTargets().Select(p => new Pair<TargetedHunter, Hunter>(p, p.Hunter)).Select(t => new HunterRow(t.Second.IsGeneral, t.Second.Player.color, t.Second.FullName, t.Second.loot, t.Second.Player.value, t.Second.Waypoints != null, t.First.BlocksToDestination, t.Second.Player.IsOwnPlayer, t.Second.Player.IsFriendlyPlayer ? t.Second.Player.FriendlyPlayerDetail.User : null, t.First.ShowPath, ColorExtensions.ToRgbHex(t.First.PathColor, true), t.Second.Player.poison, t.First.HasPending, t.First.PendingDestruct)))).ToString() });
        }
        catch (Exception x)
        {
            GameHost.LogMessageException(StringTable.xd(-1916519089), x);
        }
    }

    public bool IsRenderPending()
    {
        return isRenderPending;
    }

    /// <summary>
    /// Sets the flag that UpdateTroops checks first; while it is true, troop updates are dropped
    /// rather than queued, so a caller that sets it must clear it again for the troop view to
    /// refresh.
    /// </summary>
    public void SetRenderPending(bool value)
    {
        isRenderPending = value;
    }

    /// <summary>
    /// Rebuilds the troop panel with one summary per own player plus the pending transactions in a
    /// blocking state, and sends them together with the selected hunter's player name and full
    /// name.
    /// </summary>
    public void UpdateTroops(bool flag)
    {
        // Returns without sending anything while a render is pending; this method does not replay
        // the skipped update afterwards.
        if (IsRenderPending())
            return;
        try
        {
            // The chain is lazy, so none of these steps runs until SerializeObject below
            // enumerates it, still inside the try. For each player it carries along the queued
            // items, the team behaviour, the player's first hunter, that hunter's own queued
            // updates, the first path item among them (null if there is none) and the hunter
            // behaviour keyed by the hunter's full name. A player with no hunters makes First
            // throw, which is caught and logged, and then no report is sent.
            var hunters = GetGameStatus().MyTroopsManager.GetUserPlayers()
                .Select(player => new TroopInfo(player, player.QueuedUpdates.GetAllItems()))
                .Select(troop => CreateTeamAssignment(troop))
                .Select(entry => new TroopHunterPair(entry, entry.GetKey().player.UserHunters.First()))
                .Select(pair => CreateHunterBinding(pair))
                .Select(binding => CreateQueuedUpdates(binding))
                .Select(updates => new QueuedPathSource(updates, updates.hunterQueuedUpdates.OfType<MapItemCollection.PathItem>().FirstOrDefault()))
                .Select(source => new QueuedHunterBehaviour(source, source.updates.GetKey().Key().GetUser().playerBehavioursInfo[source.updates.GetKey().Value.FullName]))
                .Select(behaviour => HasQueuedPlayerUpdate(behaviour))
                .Select(flag => BuildPlayerSummary(flag));
            // Also lazy; only transactions for which IsBlockingState returns true become entries.
            var pending = GetGameStatus().PendingTransactionsManager.GetAll().Where(tag => IsBlockingState(tag));
            // When no hunter is selected, both the player name and the hunter full name are sent
            // as null.
            CallFunction(StringTable.xd(-1916519077), StringTable.xd(-1916518703), new string[] { JsonConvert.SerializeObject(new TroopReport(flag, GetGameStatus().MyTroopsManager.GetSelectedHunter()?.Hunter.Player.Name, GetGameStatus().MyTroopsManager.GetSelectedHunter()?.Hunter.FullName, hunters, pending.Select(tag => CreatePendingEntry(tag)))).ToString() });
        }
        catch (Exception x)
        {
            GameHost.LogMessageException(StringTable.xd(-1916519044), x);
        }
    }

    /// <summary>
    /// Attaches the bot manager's team behaviour for the troop's player, looked up by that player's
    /// name.
    /// </summary>
    private BehaviourEntry<TroopInfo, TeamBehaviourInfo> CreateTeamAssignment(TroopInfo troop)
    {
        return new BehaviourEntry<TroopInfo, TeamBehaviourInfo>(troop, GetGameStatus().BotManager.GetTeamBehaviourInfo(troop.player.Player.Name));
    }

    /// <summary>
    /// Keeps the whole pair as the key and exposes its hunter as the value, so later steps reach
    /// both the troop and the Hunter from one object.
    /// </summary>
    private static KeyValueTuple<TroopHunterPair, Hunter> CreateHunterBinding(TroopHunterPair pair)
    {
        return new KeyValueTuple<TroopHunterPair, Hunter>(pair, pair.userHunter.Hunter);
    }

    /// <summary>
    /// Pairs the hunter with the queued updates of its player that carry the hunter's name.
    /// </summary>
    private static HunterUpdatesPair<KeyValueTuple<TroopHunterPair, Hunter>, IEnumerable<MapItemCollection.MapItem>> CreateQueuedUpdates(KeyValueTuple<TroopHunterPair, Hunter> binding)
    {
        // Source is set before the filter is built; the filter is bound to this query instance and
        // only runs when the sequence is enumerated during serialization in UpdateTroops.
        HunterQueryContext query = new HunterQueryContext();
        query.Source = binding;
        return new HunterUpdatesPair<KeyValueTuple<TroopHunterPair, Hunter>, IEnumerable<MapItemCollection.MapItem>>(binding, binding.Key().GetUser().GetKey().playerQueuedUpdates.Where(query.IsSameName));
    }

    public void ShowPlayerMessages(IList<Player> players, DateTime time)
    {
        try
        {
            // An empty or null list sends nothing, so the page keeps its previous messages. Every
            // message in one call shares the same timestamp time.
            if (players != null && players.Count > 0)
                CallFunction(StringTable.xd(-1916519159), StringTable.xd(-1916519146), new string[] { JsonConvert.SerializeObject(players.Select(p => new TimedChatMessage<DateTime, byte, string, string>(time, p.color, p.Name, p.msg))).ToString() });
        }
        catch (Exception x)
        {
            // Failures are logged and swallowed, so callers never see an exception from this
            // method.
            GameHost.LogMessageException(StringTable.xd(-1916518435), x);
        }
    }

    /// <summary>
    /// Appends one entry to the page log, with time, kind, message and image passed through
    /// unchanged.
    /// </summary>
    public void AddLogMessage(DateTime time, string kind, string message, string image)
    {
        try
        {
            CallFunction(StringTable.xd(-1916519110), StringTable.xd(-1916518974), new string[] { JsonConvert.SerializeObject(new LogEntry<DateTime, string, string, string>(time, kind, message, image)).ToString() });
        }
        catch (Exception x)
        {
            // Unlike the other page calls, a failure here is written to the main log and ends the
            // game instead of being reported through LogMessageException.
            MainGame.Log.Error(StringTable.xd(-1916518933), x);
            GameHost.ExitGame();
        }
    }

    /// <summary>
    /// Sends the header status: the host assembly version, connection count, the RoundNumber value,
    /// both block dates, balance, user name, an expiry date and a computed level i from 0 to 100.
    /// </summary>
    public void SendGameStatus()
    {
        try
        {
            // currentBlockNumber holds GameStatus.RoundNumber and blockNumberOnWhichPayedCalled
            // holds GameStatus.SecondsRemaining; distance is their difference as a float.
            var currentBlockNumber = GetGameStatus().GameStatus.RoundNumber;
            var blockNumberOnWhichPayedCalled = GetGameStatus().GameStatus.SecondsRemaining;
            float distance = currentBlockNumber - blockNumberOnWhichPayedCalled;
            var i = 0;
            // i is only computed when RoundNumber is at least 255000 and SecondsRemaining is
            // positive; otherwise it stays 0. It also stays 0 for a negative distance, which
            // matches no branch.
            if (currentBlockNumber >= 255000 && blockNumberOnWhichPayedCalled > 0)
            {
                // A distance from 0 up to, but not including, 50 sets i to 100 and plays the
                // disaster alarm.
                if (distance >= 0f && distance < 50f)
                {
                    i = 100;
                    GameHost.AlarmPlayer.PlayAlarm(AlarmSoundPlayer.AlarmType.Disaster);
                }
                else if (distance >= 0f && distance < 1440f)
                {
                    // From 50 up to, but not including, 1440 the level stays 0.
                    i = 0;
                }
                else if (distance >= 1440f && distance <= 17280f)
                {
                    // From 1440 to 17280 inclusive the level grows as 1 - 0.9999^(distance - 1440)
                    // in percent: a distance of 1440 gives 0, 8371 gives about 50, and 17280 gives
                    // 79.
                    i = (int)Math.Round((1d - Math.Pow(0.9999, distance - 1440f)) * 100d);
                }
                else if (distance > 17280f && currentBlockNumber > 255000)
                {
                    // Beyond 17280 the level jumps to 100 with the alarm; this branch also needs
                    // RoundNumber strictly above 255000, so at exactly 255000 i stays 0.
                    i = 100;
                    GameHost.AlarmPlayer.PlayAlarm(AlarmSoundPlayer.AlarmType.Disaster);
                }
            }

            // Alongside i, the report carries SecondsRemaining and that value plus 17280; when
            // qw() returns null or gives no expiry, the expiry date falls back to the current
            // local time.
            CallFunction(StringTable.xd(-1916518431), StringTable.xd(-1916519028), new string[] { JsonConvert.SerializeObject(new GameStatusReport<string, int, int, DateTime, DateTime, float, string, DateTime, int, int, int>(
                GameHost.GetType().Assembly.GetName().Version.ToString(),
                GetGameStatus().ConnectionsCount,
                currentBlockNumber,
                GetGameStatus().LastBlockDate,
                GetGameStatus().LastLoadedBlockDate,
                GetGameStatus().Balance,
                GameHost.GameSettings.UserName,
                GameHost.ErrorReporter.qw()?.PaymentExpiring ?? DateTime.Now,
                blockNumberOnWhichPayedCalled,
                blockNumberOnWhichPayedCalled + 17280,
                i)).ToString() });
        }
        catch (Exception x)
        {
            GameHost.LogMessageException(StringTable.xd(-1916519011), x);
        }
    }

    /// <summary>
    /// Sends a command with no arguments to the same target that SendGameStatus uses.
    /// </summary>
    public void CalculateGameRows()
    {
        try
        {
            CallFunction(StringTable.xd(-1916518431), StringTable.xd(-1916518994), new string[] { });
        }
        catch (Exception x)
        {
            GameHost.LogMessageException(StringTable.xd(-1916518984), x);
        }
    }

    public void ToggleMenu()
    {
        try
        {
            CallFunction(StringTable.xd(-1916519350), StringTable.xd(-1916519342), new string[] { });
        }
        catch (Exception x)
        {
            GameHost.LogMessageException(StringTable.xd(-1916519326), x);
        }
    }

    /// <summary>
    /// The page is notified before the sound starts, so if CallFunction throws, the sound is not
    /// played.
    /// </summary>
    public void NotifyConnectionLost()
    {
        try
        {
            CallFunction(StringTable.xd(-1916518431), StringTable.xd(-1916519310), new string[] { });
            GameHost.PlaySound(StringTable.xd(-1916519394), true);
        }
        catch (Exception x)
        {
            GameHost.LogMessageException(StringTable.xd(-1916519382), x);
        }
    }

    /// <summary>
    /// Notifies the page and then stops the sound started by NotifyConnectionLost; as there, a
    /// failing page call skips the sound step.
    /// </summary>
    public void NotifyConnectionRestored()
    {
        try
        {
            CallFunction(StringTable.xd(-1916518431), StringTable.xd(-1916519370), new string[] { });
            GameHost.StopSound();
        }
        catch (Exception x)
        {
            GameHost.LogMessageException(StringTable.xd(-1916519231), x);
        }
    }

    /// <summary>
    /// Sends a command with no arguments to the same target as SendGameStatus.
    /// </summary>
    public void NotifyBlockchainSynchronised()
    {
        try
        {
            CallFunction(StringTable.xd(-1916518431), StringTable.xd(-1916519188), new string[] { });
        }
        catch (Exception x)
        {
            GameHost.LogMessageException(StringTable.xd(-1916519174), x);
        }
    }

    /// <summary>
    /// Sends only the hunter's full name as JSON; a null hunter is serialized as null.
    /// </summary>
    public void UpdateSelectedTarget(Hunter hunter)
    {
        try
        {
            CallFunction(StringTable.xd(-1916519077), StringTable.xd(-1916519296), new string[] { JsonConvert.SerializeObject(hunter?.FullName) });
        }
        catch (Exception x)
        {
            GameHost.LogMessageException(StringTable.xd(-1916519277), x);
        }
    }

    /// <summary>
    /// Fills the login page with the user name, the saved password, the remember flag, the given
    /// message and the news list.
    /// </summary>
    public void LoadLoginPage(string message)
    {
        try
        {
            // RefreshNews is called for its side effect before GetNews() supplies the news list below, and its
            // out value is discarded.
            GameHost.ErrorReporter.RefreshNews(out _);

            // The password is decrypted only when RememberPassword is set; otherwise an empty
            // string is sent. The user name is upper-cased with the invariant culture before it
            // goes to Decrypt, so the same name in any letter case gives the same input.
            CallFunction(StringTable.xd(-1916519238), StringTable.xd(-1916532323), new string[] { JsonConvert.SerializeObject(new AccountReport<string, string, bool, string, IEnumerable<NewsItem<string, string, string, string, string, string>>>(
                GameHost.GameSettings.UserName,
                GameHost.GameSettings.RememberPassword ? AesStringCipher.Decrypt(GameHost.GameSettings.Password, GameHost.GameSettings.UserName.ToUpperInvariant(), StringTable.xd(-1916531773)) : string.Empty,
                GameHost.GameSettings.RememberPassword,
                message,
                GameHost.ErrorReporter.GetNews().Select(n => BuildNewsItem(n)))) });
        }
        catch (Exception x)
        {
            GameHost.LogMessageException(StringTable.xd(-1916519616), x);
        }
    }

    /// <summary>
    /// Passes c, h and p through unchanged, followed by the plan list from ErrorReporter.qu(),
    /// using the same command as LoadLoginPage but a different target.
    /// </summary>
    public void ShowPlans(bool c, string h, string p)
    {
        try
        {
            CallFunction(StringTable.xd(-1916519600), StringTable.xd(-1916532323), new string[] { JsonConvert.SerializeObject(new PlanStatus<bool, string, string, List<HuntercoinNetGame.Entity.SubscriptionPlans.SubscriptionPlan>>(c, h, p, GameHost.ErrorReporter.qu().Plans)) });
        }
        catch (Exception x)
        {
            GameHost.LogMessageException(StringTable.xd(-1916519556), x);
        }
    }

    /// <summary>
    /// Sends a command with no arguments to the target that ShowPlans uses.
    /// </summary>
    public void HidePlans()
    {
        try
        {
            CallFunction(StringTable.xd(-1916519600), StringTable.xd(-1916519673), new string[] { });
        }
        catch (Exception x)
        {
            GameHost.LogMessageException(StringTable.xd(-1916519556), x);
        }
    }

    /// <summary>
    /// Sends a command with no arguments; unlike LoadLoginPage, nothing is read from the settings
    /// here.
    /// </summary>
    public void ShowLoginForm()
    {
        try
        {
            CallFunction(StringTable.xd(-1916530895), StringTable.xd(-1916519653), new string[] { });
        }
        catch (Exception x)
        {
            GameHost.LogMessageException(StringTable.xd(-1916519644), x);
        }
    }

    public void OpenStatusTab()
    {
        try
        {
            // The tab openers share one command and differ only in the target they address.
            CallFunction(StringTable.xd(-1916519077), StringTable.xd(-1916519627), new string[] { });
        }
        catch (Exception x)
        {
            GameHost.LogMessageException(StringTable.xd(-1916519460), x);
        }
    }

    public void OpenPurchasesTab()
    {
        try
        {
            // Same command as OpenStatusTab, addressed to a target of its own.
            CallFunction(StringTable.xd(-1916518671), StringTable.xd(-1916519627), new string[] { });
        }
        catch (Exception x)
        {
            GameHost.LogMessageException(StringTable.xd(-1916519447), x);
        }
    }

    public void OpenWalletTab()
    {
        try
        {
            // Addresses the same target that UpdateTargetedHunters sends its list to.
            CallFunction(StringTable.xd(-1916518745), StringTable.xd(-1916519627), new string[] { });
        }
        catch (Exception x)
        {
            GameHost.LogMessageException(StringTable.xd(-1916519434), x);
        }
    }

    public void OpenBattleTab()
    {
        try
        {
            CallFunction(StringTable.xd(-1916519550), StringTable.xd(-1916519627), new string[] { });
        }
        catch (Exception x)
        {
            GameHost.LogMessageException(StringTable.xd(-1916519492), x);
        }
    }

    public void OpenSpaceTab()
    {
        try
        {
            CallFunction(StringTable.xd(-1916518706), StringTable.xd(-1916519627), new string[] { });
        }
        catch (Exception x)
        {
            GameHost.LogMessageException(StringTable.xd(-1916519870), x);
        }
    }

    public void OpenSettingsTab()
    {
        try
        {
            CallFunction(StringTable.xd(-1916519831), StringTable.xd(-1916519627), new string[] { });
        }
        catch (Exception x)
        {
            GameHost.LogMessageException(StringTable.xd(-1916519922), x);
        }
    }

    public void OpenDeviceSettingsTab()
    {
        try
        {
            CallFunction(StringTable.xd(-1916519910), StringTable.xd(-1916519627), new string[] { });
        }
        catch (Exception x)
        {
            GameHost.LogMessageException(StringTable.xd(-1916519901), x);
        }
    }

    public void Logout()
    {
        try
        {
            // Only sends a command with no arguments; no settings or game status are changed in
            // this method.
            CallFunction(StringTable.xd(-1916519736), StringTable.xd(-1916519723), new string[] { });
        }
        catch (Exception x)
        {
            GameHost.LogMessageException(StringTable.xd(-1916519684), x);
        }
    }

    public void ReturnToLogin()
    {
        try
        {
            // Uses the SendGameStatus target with a command of its own, without arguments.
            CallFunction(StringTable.xd(-1916518431), StringTable.xd(-1916519797), new string[] { });
        }
        catch (Exception x)
        {
            GameHost.LogMessageException(StringTable.xd(-1916519783), x);
        }
    }
}
