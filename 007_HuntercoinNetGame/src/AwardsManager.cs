using System.Linq;
using HuntercoinNetGame.Entity;

/// <summary>
/// Awards worked out from each snapshot. The heart seeker is the player on the map with the most
/// hunters, as every heart collected adds one; the first such player wins a tie.
/// </summary>
public sealed class AwardsManager
{
    private ClientGameStatus status;

    public AwardsManager(ClientGameStatus status)
    {
        this.status = status;
    }

    /// <summary>
    /// Null while no player on the map has a hunter.
    /// </summary>
    public Player TheHeartSeeker { get; private set; }

    public void Refresh()
    {
        TheHeartSeeker = status.PlayersOnMap.Where(player => player.Hunters.Count > 0).OrderByDescending(player => player.Hunters.Count).FirstOrDefault();
    }
}
