/*
 * Turns one typed chat line into a debug action and a reply string. The constructor fills
 * commandHelp from the string table, formatting one description with the configured debug port.
 * Execute splits the line on spaces and lowercases only the first word. It then tests that word
 * against string-table keys in a fixed chain of ifs; the first match acts on the daemon host, the
 * game status, the message panel or the countdown, and returns a reply, or null when that action
 * has none. GetString, GetInt and GetBool read optional positional arguments and yield null when a
 * position is missing or unparsable, so each branch supplies its own default with ??.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design.Serialization;
using System.Linq;
using System.Text.RegularExpressions;

        /// <summary>
        ///     Provides commands for the chat system.
        /// </summary>
        public sealed class ChatCommandHandler
{




    /// <summary>


    ///     The debug commands and their descriptions.


    /// </summary>
    public Dictionary<string, string> commandHelp;




    /// <summary>


    ///     The client container.


    /// </summary>


    private MainGame game;




    /// <summary>


    ///     The regex for parsing the target of a scheduled action.


    /// </summary>


    private Regex targetPattern = new Regex(string.Join(StringTable.xd(-1916511745), StringTable.xd(-1916511753), StringTable.xd(-1916511847), StringTable.xd(-1916511824)), RegexOptions.Compiled);

    #region Constructor(s)

    /// <summary>
    ///     Initializes a new instance of the <see cref="ChatCommandHandler" /> class.
    /// </summary>
    /// <param name="game">The client holder.</param>
    public ChatCommandHandler(MainGame game)
{



        // Kept for every later command: Execute reaches the daemon host, game status, message
        // panel, countdown and settings through this reference.
        this.game = game;

        // Dictionary.Add throws ArgumentException on a repeated key, so every key added below must
        // be a distinct string. Most of these keys are also the words Execute compares against.
        commandHelp = new Dictionary<string, string>();

        commandHelp.Add(StringTable.xd(-1916512132), StringTable.xd(-1916512137));

        commandHelp.Add(StringTable.xd(-1916512235), StringTable.xd(-1916512220));

        commandHelp.Add(StringTable.xd(-1916532507), StringTable.xd(-1916512021));

        commandHelp.Add(StringTable.xd(-1916512447), StringTable.xd(-1916512428));

        commandHelp.Add(StringTable.xd(-1916512451), StringTable.xd(-1916512463));

        commandHelp.Add(StringTable.xd(-1916512283), StringTable.xd(-1916512266));

        commandHelp.Add(StringTable.xd(-1916512350), StringTable.xd(-1916512692));

        commandHelp.Add(StringTable.xd(-1916512756), StringTable.xd(-1916512741));

        commandHelp.Add(StringTable.xd(-1916532485), StringTable.xd(-1916512560));

        commandHelp.Add(StringTable.xd(-1916512602), StringTable.xd(-1916512585));

        commandHelp.Add(StringTable.xd(-1916512991), StringTable.xd(-1916512975));

        commandHelp.Add(StringTable.xd(-1916512786), StringTable.xd(-1916512776));

        commandHelp.Add(StringTable.xd(-1916512839), StringTable.xd(-1916513212));

        commandHelp.Add(StringTable.xd(-1916513237), StringTable.xd(-1916513229));

        commandHelp.Add(StringTable.xd(-1916513502), StringTable.xd(-1916513331));

        commandHelp.Add(StringTable.xd(-1916513356), StringTable.xd(-1916513726));

        // The port is formatted into the text once, here, so the help text shows the port
        // configured at construction even if a later command starts the server on another port.
        commandHelp.Add(StringTable.xd(-1916513591), string.Format(StringTable.xd(-1916513571), game.GameSettings.DebugPort));

        commandHelp.Add(StringTable.xd(-1916514023), StringTable.xd(-1916514005));
    }

    /// <summary>
    ///     Executes the specified command.
    /// </summary>
    /// <param name="command">The command.</param>
    /// <returns>The result of the executed command.</returns>
    public string Execute(string command)
{



        // A null line gets a null reply rather than an exception from Trim.
        if (command == null)



        {



            return null;
        }

        string[] args;
        // Splitting on single spaces keeps empty entries, so "cmd  5" gives args {"cmd", "", "5"}
        // and the number lands at position 2, not 1.
        args = command.Trim().Split(new char[] { ' ' });



        if (args.Length == 0)



        {



            return null;
        }



        // Only the command word is lowercased; arguments keep their case, which matters for player
        // and hunter names.
        command = args[0].ToLower();

        ClientStates states;
        // Every daemon-related branch below goes through this one ClientStates instance.
        states = game.DaemonHost;



        if (command == StringTable.xd(-1916512132))



        {



            // The reply lists only the descriptions, joined by a table separator, in the
            // dictionary's enumeration order.
            return string.Join(StringTable.xd(-1916530925), commandHelp.Select(entry => entry.Value).ToArray());
        }



        if (command == StringTable.xd(-1916512235))



        {



            states.RestartDaemon();



            return StringTable.xd(-1916514489);
        }



        if (command == StringTable.xd(-1916532507))



        {


            bool? enabled;
            // A missing or unparsable flag reaches SetPolling as null; no default is applied here.
            enabled = GetBool(args, 1);



            states.SetPolling(enabled);



            return null;
        }



        if (command == StringTable.xd(-1916512447))



        {



            states.ReloadGameState();



            return null;
        }



        if (command == StringTable.xd(-1916512451))



        {



            states.SignalMove();



            return StringTable.xd(-1916514459);
        }



        if (command == StringTable.xd(-1916512283))



        {



            return string.Format(StringTable.xd(-1916514551), states.GetBlockCount());
        }



        if (command == StringTable.xd(-1916512350))



        {



            return string.Format(StringTable.xd(-1916514537), states.GetConnectionsCount());
        }



        if (command == StringTable.xd(-1916512756))



        {



            return string.Format(StringTable.xd(-1916514498), states.GetBalance());
        }



        if (command == StringTable.xd(-1916514077))



        {


            int? number;
            // The number may be null when absent; the reply picks one of two fixed table strings
            // from the bool LoadGameState returns.
            number = GetInt(args, 1);



            return string.Format(StringTable.xd(-1916514366), states.LoadGameState(number, false) ? StringTable.xd(-1916514306) : StringTable.xd(-1916514327));
        }



        if (command == StringTable.xd(-1916514163))



        {


            string text;
            // Both the name (position 1) and the number (position 2) are optional and passed
            // through as null when missing.
            text = GetString(args, 1);



            int? number;
            number = GetInt(args, 2);



            return string.Format(StringTable.xd(-1916514313), states.SaveGameState(text, number) ? StringTable.xd(-1916514306) : StringTable.xd(-1916514327));
        }



        if (command == StringTable.xd(-1916532485))



        {



            FileHelpers.OpenCurrentDirectory();



            return null;
        }



        if (command == StringTable.xd(-1916512602))



        {


            int? limit;
            // SetGenerate receives the raw limit, including null, zero or negative values.
            limit = GetInt(args, 1);



            states.SetGenerate(true, limit);



            // The reply shows the limit only when it is positive: "cmd 10" shows 10, while no
            // argument, 0 or -3 show a fixed table string instead.
            return string.Format(StringTable.xd(-1916514408), limit.HasValue && limit > 0 ? limit.Value.ToString() : StringTable.xd(-1916514380));
        }



        if (command == StringTable.xd(-1916512991))



        {



            states.SetGenerate(false, 0);



            return string.Format(StringTable.xd(-1916514738));
        }



        if (command == StringTable.xd(-1916512786))



        {



            // The texture is released before the forced collection, so the collection can reclaim
            // whatever the release dropped instead of waiting for the next automatic one.
            game.MessagePanel.ReleaseTexture();



            GC.Collect();



            return StringTable.xd(-1916514725);
        }



        if (command == StringTable.xd(-1916514151))



        {



            states.Ping();



            return string.Format(StringTable.xd(-1916514706));
        }



        if (command == StringTable.xd(-1916512839))



        {



            // Broadcasts to the names of all players in OwnPlayers; on success the reply names the
            // chat client's active room.
            if (game.MessagePanel.BroadcastToPlayers(game.GameStatus.OwnPlayers.Select(GetPlayerName).ToArray()))



            {



                return string.Format(StringTable.xd(-1916514694), game.MessagePanel.GetChatClient().ActiveRoomName);
            }



            return string.Format(StringTable.xd(-1916514797));
        }



        if (command == StringTable.xd(-1916513237))



        {

            string playerList;
            // Absent list means players stays null, and null is then passed to BroadcastToPlayers
            // unchanged.
            playerList = GetString(args, 1);

            string playerName;
            string[] players;
            players = null;

            int i;



            if (playerList != null)



            {

                // The list must be a single space-free token such as "alice;bob", because the line
                // was already split on spaces.
                players = playerList.Split(new char[] { ';' });



                for (i = 0; i < players.Length; i++)



                {

                    // Each name is trimmed and written back, so the array passed on holds the
                    // cleaned names.
                    playerName = players[i].Trim();



                    if (game.GameStatus.FindPlayer(playerName) != null)



                    {

                        players[i] = playerName;
                    } else



                    {



                        // Validation stops at the first unknown name and nothing is broadcast; the
                        // reply names that player.
                        return string.Format(StringTable.xd(-1916514615), playerName);
                    }
                }
            }



            if (game.MessagePanel.BroadcastToPlayers(players))



            {



                return string.Format(StringTable.xd(-1916514694), game.MessagePanel.GetChatClient().ActiveRoomName);
            }



            return string.Format(StringTable.xd(-1916514797));
        }



        if (command == StringTable.xd(-1916514134))



        {


            bool? enabled;
            // With no flag the tracker is started; only an explicit "false" (any case, as
            // bool.TryParse reads it) stops it.
            enabled = GetBool(args, 1) ?? true;



            int interval;
            // 5000 is passed to Start when no interval is given and is echoed in the reply.
            interval = GetInt(args, 2) ?? 5000;



            if (enabled == true)



            {



                game.GameStatus.PendingTrackerManager.Start(interval);



                return string.Format(StringTable.xd(-1916514670), interval);
            }



            game.GameStatus.PendingTrackerManager.Stop();



            return StringTable.xd(-1916514977);
        }



        if (command == StringTable.xd(-1916514124))



        {


            List<HuntercoinNetGame.Entity.PendingName> pendingNames;
            // The pending-name list is used unguarded below, so GetPendingNames must not return null here.
            pendingNames = states.GetPendingNames(null);



            return string.Format(StringTable.xd(-1916514954), string.Join(StringTable.xd(-1916515042), pendingNames.Select(FormatPendingName).ToArray()));
        }



        if (command == StringTable.xd(-1916513591))



        {


            bool enabled;
            // As with the tracker, a missing or unparsable flag means start, so the server is only
            // stopped by an explicit "false".
            enabled = GetBool(args, 1) ?? true;



            int port;
            // Without a second argument the configured DebugPort is used; "cmd true 9000" would
            // try port 9000.
            port = GetInt(args, 2) ?? game.GameSettings.DebugPort;



            if (enabled)



            {



                // The reply appends the port to one of two table strings, chosen by whether
                // StartDebugServer reports success.
                if (game.GameStatus.BotManager.StartDebugServer(port))



                {



                    return StringTable.xd(-1916515049) + port;
                }



                return StringTable.xd(-1916514880) + port;
            }



            game.GameStatus.BotManager.StopDebugServer();



            return StringTable.xd(-1916514936);
        }



        if (command == StringTable.xd(-1916513502))



        {



            int count;
            // Defaults to 100 when missing or not an int, for example when the text is too large
            // for int.
            count = GetInt(args, 1) ?? 100;



            string error;
            error = null;



            // On failure the reply carries the error text filled in through the out parameter
            // instead of the success string.
            return string.Format(StringTable.xd(-1916514912), states.GenerateBlocks(count, out error) ? StringTable.xd(-1916514306) : error);
        }



        if (command == StringTable.xd(-1916513356))



        {



            int count;
            // Same defaulting and error reporting as the branch above: 100 when missing, out error
            // text on failure.
            count = GetInt(args, 1) ?? 100;



            string error;
            error = null;



            return string.Format(StringTable.xd(-1916515256), states.ReloadTransactions(count, out error) ? StringTable.xd(-1916514306) : error);
        }



        if (command == StringTable.xd(-1916514023))



        {



            bool? enabled;
            // Any value other than an explicit false starts a countdown; false skips to Abort.
            enabled = GetBool(args, 1) ?? true;



            if (enabled == true)



            {

                int first;
                // Missing values become -1 so the single "< 0" test rejects both negative and
                // absent input.
                first = GetInt(args, 2) ?? -1;



                if (first < 0)



                {



                    return StringTable.xd(-1916515245);
                }

                int second;
                // The second value is checked against zero here and against the round number just
                // below.
                second = GetInt(args, 3) ?? -1;



                if (second < 0)



                {



                    return StringTable.xd(-1916515301);
                }



                // The second value may not exceed the game's current round number. The error reply reports
                // that bound.
                if (second > game.GameStatus.GameStatus.RoundNumber)



                {



                    return string.Format(StringTable.xd(-1916515135), game.GameStatus.GameStatus.RoundNumber);
                }

                int seconds;
                // Used as whole seconds: 30 becomes TimeSpan.FromSeconds(30) when the countdown
                // starts.
                seconds = GetInt(args, 4) ?? -1;



                if (seconds < 0)



                {



                    return StringTable.xd(-1916515075);
                }

                CountdownComponent.ScheduledAction action;
                action = null;

                string target;
                // The target is a single token at position 5; a missing target returns an error
                // before any action is built.
                target = GetString(args, 5);



                if (target == null)



                {



                    return StringTable.xd(-1916515166);
                }



                // A target starting with this prefix is matched by keyword: the rest is
                // uppercased, so case does not matter, and only one keyword is accepted.
                if (target.StartsWith(StringTable.xd(-1916515348)))



                {

                    string upperTarget;
                    upperTarget = target.Substring(1).ToUpper();

                    if (upperTarget != null)
                    {
                        if (upperTarget == StringTable.xd(-1916515356))
                        {
                            action = new CountdownComponent.CrownAction(game);
                        } else { return StringTable.xd(-1916515336); }
                    } else { return StringTable.xd(-1916515336); }
                } else



                {

                    Match match;
                    // Named groups are tried in a fixed order: tile coordinates first, then a
                    // hunter prefix, then a full hunter name; the first successful group decides
                    // the action.
                    match = targetPattern.Match(target);



                    if (match.Groups[StringTable.xd(-1916515745)].Success)



                    {

                        string[] coordinates;
                        // The group value holds two numbers joined by ';', read as X then Y.
                        coordinates = match.Groups[StringTable.xd(-1916515745)].Value.Split(new char[] { ';' });



                        // short.Parse throws on text that is not a number in short range, so the
                        // group must only capture such values.
                        action = new CountdownComponent.TileAction(game, short.Parse(coordinates[0]), short.Parse(coordinates[1]));
                    } else if (match.Groups[StringTable.xd(-1916515757)].Success)



                    {

                        string hunterPrefix;
                        hunterPrefix = match.Groups[StringTable.xd(-1916515757)].Value;



                        // The matched prefix is completed with a fixed table suffix before being
                        // handed to HunterAction.
                        action = new CountdownComponent.HunterAction(game, hunterPrefix + StringTable.xd(-1916521654));
                    } else if (match.Groups[StringTable.xd(-1916526097)].Success)



                    {

                        string hunterName;
                        hunterName = match.Groups[StringTable.xd(-1916526097)].Value;



                        action = new CountdownComponent.HunterAction(game, hunterName);
                    } else



                    {



                        // A target that matches none of the groups returns an error, and no
                        // countdown is started.
                        return StringTable.xd(-1916515744);
                    }
                }

                string message;
                // Only the token at position 6 is read, so the message is a single word; any later
                // tokens are dropped.
                message = GetString(args, 6);



                // The flag passed next to the message is true exactly when a message token was
                // given.
                game.Countdown.Start(first, second, action, TimeSpan.FromSeconds(seconds), message != null, message);



                return StringTable.xd(-1916515702);
            }



            // Reached only for an explicit false flag; stops any running countdown.
            game.Countdown.Abort();



            return StringTable.xd(-1916515694);
        }



        // Unmatched words fall through to this reply, which includes the lowercased command word.
        return string.Format(StringTable.xd(-1916515660), command);
    }

    #endregion

    #region Helpers

    /// <summary>
    ///     Gets the string at the given position.
    /// </summary>
    /// <param name="values">The array.</param>
    /// <param name="index">The position.</param>
    /// <returns></returns>
    private string GetString(string[] values, int index)
{



        // Returns null both for a missing position and for no arguments at all, so callers can
        // default with ??.
        if (values.Length <= index)



        {



            return null;
        }



        return values[index];
    }

    /// <summary>
    ///     Gets the int at the given position.
    /// </summary>
    /// <param name="values">The array.</param>
    /// <param name="index">The position.</param>
    /// <returns></returns>
    private int? GetInt(string[] values, int index)
{

        int result;
        // Null for a missing position or for text int.TryParse rejects, such as "abc", "1.5" or a
        // value beyond int range.
        if (values.Length <= index || !int.TryParse(values[index], out result))



        {



            return null;
        }



        return result;
    }

    /// <summary>
    ///     Gets the bool at the given position.
    /// </summary>
    /// <param name="values">The array.</param>
    /// <param name="index">The position.</param>
    /// <returns></returns>
    private bool? GetBool(string[] values, int index)
{

        bool result;
        // bool.TryParse accepts only "true" or "false", in any case, so "1" or "yes" yield null.
        if (values.Length <= index || !bool.TryParse(values[index], out result))



        {



            return null;
        }



        return result;
    }

    /// <summary>
    ///     Gets the name of a player.
    /// </summary>
    /// <param name="player">The player.</param>
    /// <returns></returns>
    private static string GetPlayerName(HuntercoinNetGame.Entity.Player player)
{



        // Used as a method group in Select when building the own-player name list.
        return player.Name;
    }

    /// <summary>
    ///     Formats a pending name with its updates.
    /// </summary>
    /// <param name="pendingName">The pending name.</param>
    /// <returns></returns>
    private static string FormatPendingName(HuntercoinNetGame.Entity.PendingName pendingName)
{



        // Joins every update of the pending name with a table separator and puts the list after
        // the name in one formatted line.
        return string.Format(StringTable.xd(-1916516011), pendingName.name, string.Join(StringTable.xd(-1916525438), pendingName.PendingNameUpdates.Select(FormatNameUpdate).ToArray()));
}



    /// <summary>
    /// Applied to each PendingNameUpdate through Select in FormatPendingName.
    /// </summary>
    private static string FormatNameUpdate(PendingNameUpdate update)
    {



        // Each update is shown with its full name and one of two fixed labels chosen by HasValue.
        return string.Format(StringTable.xd(-1916515996), update.GetFullName(), update.HasValue() ? StringTable.xd(-1916516073) : StringTable.xd(-1916516068));
    }

    #endregion
}
