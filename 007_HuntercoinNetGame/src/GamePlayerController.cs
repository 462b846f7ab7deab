using System.Collections.Generic;
using HuntercoinNetGame.Entity;
using Microsoft.Xna.Framework;

/// <summary>
/// One label entry per chat user seen, keyed by nick: its caption is the user's status, its tint
/// the colour the map uses for that user's friendly hunters.
/// </summary>
public sealed class GamePlayerController
{
    private Dictionary<string, LabelEntry> players = new Dictionary<string, LabelEntry>();

    public GamePlayerController(ClientGameStatus status, MainGame game)
    {
    }

    /// <summary>
    /// A user already known only gets the new status.
    /// </summary>
    public void AddPlayer(string nick, string status)
    {
        LabelEntry player = GetPlayer(nick);
        if (player == null)
        {
            players[nick] = new LabelEntry(nick, status, Color.Green, false);
            return;
        }
        player.SetCaption(status);
    }

    public LabelEntry GetPlayer(string nick)
    {
        LabelEntry player;
        return nick != null && players.TryGetValue(nick, out player) ? player : null;
    }

    public void RemovePlayer(string nick, string reason)
    {
        players.Remove(nick);
    }

    /// <summary>
    /// Gives the user the colour and selects it; false when the user is unknown.
    /// </summary>
    public bool Target(string nick, Color color)
    {
        LabelEntry player = GetPlayer(nick);
        if (player == null)
        {
            return false;
        }
        player.SetTint(color);
        player.Select();
        return true;
    }
}
