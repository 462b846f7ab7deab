/// <summary>
/// Per-tile display flags. Each of the four teams has a mark and a hunter frame, and a frame of -1
/// means none.
/// </summary>
public sealed class TileRenderState
{
    /// <summary>
    /// One entry per team, indexed 0 to 3, set where that team has a mark on the tile.
    /// </summary>
    public bool[] teamMarks = new bool[4];

    /// <summary>
    /// Starts at -1 for every team, meaning no hunter frame to draw.
    /// </summary>
    public int[] teamFrames = new int[4] { -1, -1, -1, -1 };

    public bool showItems;

    public bool showDeaths;

    public bool showDetails;

    public bool showCoinValue;

    public bool showSpawnAreaIcon;

    public bool showGeneralIcon;

    public bool showHunters;

    public bool showHunterCounts;

    public bool walkable;

    public bool peaceful;

    public bool hasMarks;

    public bool showHunterNames;

    private bool lifeStatVisible;

    public TileRenderState()
    {
        // Calling Reset here makes a new instance start in exactly the state Reset produces.
        Reset();
    }

    public bool isLifeStatVisible()
    {
        return lifeStatVisible;
    }

    public void setLifeStatVisible(bool value)
    {
        lifeStatVisible = value;
    }

    /// <summary>
    /// Clears every flag to false and sets each team frame back to -1. The existing arrays are
    /// reused rather than reallocated, so references to them stay valid.
    /// </summary>
    public void Reset()
    {
        showItems = false;
        showDeaths = false;
        showDetails = false;
        showCoinValue = false;
        showSpawnAreaIcon = false;
        showGeneralIcon = false;
        showHunters = false;
        setLifeStatVisible(false);
        // The bound of 4 matches the length of both team arrays.
        for (int i = 0; i < 4; i++)
        {
            teamMarks[i] = false;
            teamFrames[i] = -1;
        }

        showHunterCounts = false;
        walkable = false;
        peaceful = false;
        hasMarks = false;
        showHunterNames = false;
    }
}
