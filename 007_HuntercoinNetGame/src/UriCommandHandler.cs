/*
 * Registers a custom URI scheme for the current user and listens on a single-instance channel for
 * URI strings. Each message is parsed, its decoded query is split by a regex into lower-cased keys
 * with values, and it is routed by the URI authority to one of five handlers. Those handlers
 * select tiles or hunters, change session settings, or move a hunter along a path through the
 * browser form and game. The constructor does both the registration and the start of listening.
 * Failures are logged rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using HuntercoinNetGame.Entity;
using Microsoft.Win32;
using Microsoft.Xna.Framework;

public sealed class UriCommandHandler
{
    private MainGame game;

    private GameBrowserForm browser;

    public UriCommandHandler(MainGame game, GameBrowserForm browser)
    {
        this.game = game;
        this.browser = browser;
        RegisterUriScheme();
        DispatchUri();
    }

    public void DispatchUri()
    {
        try
        {
            // The channel uses the default message kind; each received string is handled by the
            // delegate below.
            SingleInstanceChannel<string> channel = new SingleInstanceChannel<string>(default(SingleInstanceChannel<string>.MessageKind));
            channel.AddHandler(delegate(string message)
            {
                try
                {
                    Uri uri = new Uri(message);
                    NameValueCollection nameValueCollection = new NameValueCollection();
                    string authority = uri.Authority;
                    string pattern = StringTable.GetString(-1916507201);
                    // The query is unescaped before matching, so the pattern sees decoded text.
                    // Keys are lower-cased, which makes later lookups case-insensitive for the
                    // sender. A repeated key adds another value, and the indexer then returns the
                    // values joined by commas.
                    MatchCollection matchCollection = Regex.Matches(Uri.UnescapeDataString(uri.Query), pattern);
                    if (matchCollection.Count > 0)
                    {
                        foreach (Match item in matchCollection)
                        {
                            nameValueCollection.Add(item.Groups[StringTable.GetString(-1916521289)].ToString().ToLower(), item.Groups[StringTable.GetString(-1916506827)].ToString());
                        }
                    }

                    // Authorities are compared exactly, with case sensitivity. An unknown
                    // authority is logged with its text, or with an empty string when it is null.
                    if (authority == StringTable.GetString(-1916507542))
                    {
                        HandleSelectTile(nameValueCollection);
                    }
                    else if (authority == StringTable.GetString(-1916507521))
                    {
                        HandleSelectHunter(nameValueCollection);
                    }
                    else if (authority == StringTable.GetString(-1916507534))
                    {
                        HandleTargetHunter(nameValueCollection);
                    }
                    else if (authority == StringTable.GetString(-1916507641))
                    {
                        HandleWalk(nameValueCollection);
                    }
                    else if (authority == StringTable.GetString(-1916507625))
                    {
                        HandleSendToCity(nameValueCollection);
                    }
                    else
                    {
                        browser.LogError(StringTable.GetString(-1916507612), string.Format(StringTable.GetString(-1916507598), authority ?? string.Empty), null);
                    }
                }
                catch (Exception ex)
                {
                    // Catching here keeps a malformed URI or a failing handler limited to the one
                    // message being processed.
                    game.LogException(ex);
                }
            });
            channel.StartListening();
        }
        catch (Exception ex)
        {
            game.LogException(ex);
        }
    }

    private void RegisterUriScheme()
    {
        try
        {
            string text = StringTable.GetString(-1916507373);
            // The scheme key is opened for writing under the current user. Only when it is missing
            // is it created and given its default value and an empty named value, so an existing
            // key keeps its values.
            RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(StringTable.GetString(-1916507353) + text, writable: true);
            if (registryKey == null)
            {
                registryKey = Registry.CurrentUser.CreateSubKey(StringTable.GetString(-1916507353) + text);
                registryKey.SetValue(string.Empty, StringTable.GetString(-1916507185));
                registryKey.SetValue(StringTable.GetString(-1916507138), string.Empty);
            }

            RegistryKey schemeKey = registryKey;
            // CreateSubKey opens the subkey if it already exists. Its default value is rewritten
            // on every run with the current executable path, so the registration follows the
            // program if it moves.
            registryKey = registryKey.CreateSubKey(StringTable.GetString(-1916507255));
            registryKey.SetValue(string.Empty, StringTable.GetString(-1916507246) + Application.ExecutablePath + StringTable.GetString(-1916507222));
            registryKey?.Close();
            schemeKey.Close();
        }
        catch (Exception ex)
        {
            game.LogException(ex);
        }
    }

    private void HandleTargetHunter(NameValueCollection parameters)
    {
        string text = parameters[StringTable.GetString(-1916526097)];
        // The hunter is selected only when targeting reports success.
        if (browser.TargetHunter(text))
        {
            HandleSelectHunter(parameters);
        }
    }

    private void HandleSelectHunter(NameValueCollection parameters)
    {
        string text = parameters[StringTable.GetString(-1916526097)];
        // Zoom is optional. Without it the hunter is still selected, but ZoomAt is not called.
        float? zoom = QueryStringExtensions.GetValueOrNull<float>(parameters, StringTable.GetString(-1916507436));
        // Zoom is applied only when selection succeeds and a zoom value is present.
        if (browser.SelectHunter(text) && zoom.HasValue)
        {
            game.WorldScreen.ZoomAt(zoom.Value, new Vector2(-1f, -1f));
        }
    }

    private void HandleSelectTile(NameValueCollection parameters)
    {
        short? x = QueryStringExtensions.GetValueOrNull<short>(parameters, StringTable.GetString(-1916507409));
        short? y = QueryStringExtensions.GetValueOrNull<short>(parameters, StringTable.GetString(-1916507417));
        float? zoom = QueryStringExtensions.GetValueOrNull<float>(parameters, StringTable.GetString(-1916507436));
        // The tile is acted on only when both coordinates come back with values; otherwise nothing
        // happens and nothing is logged.
        if (x.HasValue && y.HasValue)
        {
            // Only coordinates inside the map are selected. For any other pair, the error also
            // reports the map's width and height.
            if (game.MapController.GetMap().IsInBounds(x.Value, y.Value))
            {
                browser.SelectTile(x.Value, y.Value);
                if (zoom.HasValue)
                {
                    game.WorldScreen.ZoomAt(zoom.Value, new Vector2(-1f, -1f));
                }
            }
            else
            {
                browser.LogError(StringTable.GetString(-1916507393), string.Format(StringTable.GetString(-1916507519), x.Value, y.Value, game.MapController.GetMap().Width(), game.MapController.GetMap().Height()), null);
            }
        }
    }

    private void HandleWalk(NameValueCollection parameters)
    {
        string text = parameters[StringTable.GetString(-1916516862)];
        bool? flag = QueryStringExtensions.GetValueOrNull<bool>(parameters, StringTable.GetString(-1916507470));
        float? num = QueryStringExtensions.GetValueOrNull<float>(parameters, StringTable.GetString(-1916507812));
        bool? flag3 = QueryStringExtensions.GetValueOrNull<bool>(parameters, StringTable.GetString(-1916507823));
        string g = parameters[StringTable.GetString(-1916507806)];
        bool? flag5 = QueryStringExtensions.GetValueOrNull<bool>(parameters, StringTable.GetString(-1916507788));

        // Missing boolean parameters become false and a missing number becomes 0. The two string
        // parameters are passed as they are and may be null.
        browser.SendSessionSettings(text, flag ?? false, num ?? 0f, flag3 ?? false, g, flag5 ?? false);
    }

    private void HandleSendToCity(NameValueCollection parameters)
    {
        string text = parameters[StringTable.GetString(-1916526097)];
        string text2 = parameters[StringTable.GetString(-1916507894)];
        // Unlike the walk settings, this flag defaults to true when the parameter is absent.
        bool flag = QueryStringExtensions.GetValueOrNull<bool>(parameters, StringTable.GetString(-1916507823)).GetValueOrDefault(true);
        // A missing name is rejected, but an empty name passes this check and fails later at the
        // hunter lookup. The path, in contrast, must be non-empty.
        if (text == null)
        {
            browser.LogError(StringTable.GetString(-1916507873), StringTable.GetString(-1916507867), null);
        }
        else if (string.IsNullOrEmpty(text2))
        {
            browser.LogError(StringTable.GetString(-1916507707), StringTable.GetString(-1916507665), null);
        }
        else
        {
            List<Point> list = new List<Point>();
            try
            {
                // The path is space-separated points, each written as x;y, so "3;4 5;6" gives
                // (3,4) then (5,6). Any token without exactly two parts aborts the whole command,
                // and so does a non-integer value. A double space also aborts it, because the
                // empty token splits into one part.
                string[] array = text2.Split(' ');
                foreach (string input in array)
                {
                    string[] array2 = input.Split(';');
                    if (array2.Length == 2)
                    {
                        list.Add(new Point(int.Parse(array2[0]), int.Parse(array2[1])));
                        continue;
                    }

                    throw new ArgumentException(StringTable.GetString(-1916507761));
                }
            }
            catch (Exception)
            {
                browser.LogError(StringTable.GetString(-1916507393), StringTable.GetString(-1916507721) + text2, null);
                return;
            }

            // Every point is checked for bounds and walkability before any move is issued, so one
            // bad point cancels the whole path and the error names that point.
            foreach (Point item in list)
            {
                if (!game.MapController.GetMap().IsInBounds((short)item.X, (short)item.Y) || !game.MapController.GetMap().GetCell((short)item.X, (short)item.Y).IsWalkable)
                {
                    browser.LogError(StringTable.GetString(-1916508069), string.Format(StringTable.GetString(-1916508036), item.X, item.Y), null);
                    return;
                }
            }

            // The hunter is looked up only after the path is valid; an unknown name is logged and
            // nothing moves.
            UserHunter userHunter = game.GameStatus.MyTroopsManager.FindUserHunter(text);
            if (userHunter != null)
            {
                foreach (Point item2 in list)
                {
                    // Points are passed in path order, one TryMoveHunter call each, with the same
                    // flag for all. Success is logged once after the loop.
                    game.GameStatus.MyTroopsManager.TryMoveHunter(userHunter.Hunter, item2, flag);
                }

                browser.LogSuccess(StringTable.GetString(-1916508108), string.Format(StringTable.GetString(-1916507939), text), null);
            }
            else
            {
                browser.LogError(StringTable.GetString(-1916507915), string.Format(StringTable.GetString(-1916508030), text), null);
            }
        }
    }
}
