using System.Collections.Generic;
using HuntercoinNetGame.Entity;
using Microsoft.Xna.Framework;

/// <summary>
/// One map cell. The map files fix its walkability, spawn strip, coin spawn and tile images; each
/// game snapshot refills its hunters, teams, values and markers after Reset.
/// </summary>
public sealed class Cell
{
    private HuntGrid grid;
    private short x;
    private short y;
    private int visibilityCount;
    private List<HunterOverlayManager.HunterOverlay> overlays = new List<HunterOverlayManager.HunterOverlay>();

    public bool IsWalkable;
    public bool IsSpawnArea;
    public Color SpawnColor;
    public bool HasSpawnCoin;
    public float SpawnCoinValue;

    /// <summary>
    /// Tile sheet frames: 0 terrain, 1 wall, 2 door; 0 in the last two means none.
    /// </summary>
    public int[] VisibilityValues = new int[3];

    public bool IsSelected;
    public TileRenderState RenderState = new TileRenderState();

    public bool HasCrown;
    public bool HasHeart;
    public bool HasGeneral;
    public bool HasMovingHunters;
    public float CoinValue;
    public float LootValue;
    public int[] HunterCounts = new int[4];
    public bool IsOwn;
    public bool[] OwnTeams = new bool[4];
    public bool HasFriendly;
    public bool[] FriendlyTeams = new bool[4];
    public bool IsTargeted;
    public bool[] TargetTeams = new bool[4];
    public List<Hunter> Hunters = new List<Hunter>();
    public Bank Bank;

    public Cell(HuntGrid grid, bool walkable, short x, short y)
    {
        this.grid = grid;
        this.IsWalkable = walkable;
        this.x = x;
        this.y = y;
    }

    public short GetX()
    {
        return x;
    }

    public short GetY()
    {
        return y;
    }

    /// <summary>
    /// The cell's top-left corner in world pixels, or its centre.
    /// </summary>
    public Vector2 GetPosition(bool centered)
    {
        return grid.CellToPosition(x, y, centered);
    }

    /// <summary>
    /// Fills VisibilityValues in order, one value per map file.
    /// </summary>
    public void AddVisibilityValue(int value)
    {
        VisibilityValues[visibilityCount++] = value;
    }

    public bool HasItems
    {
        get { return LootValue > 0f; }
    }

    public bool HasLife()
    {
        return Bank != null;
    }

    public List<HunterOverlayManager.HunterOverlay> GetOverlays()
    {
        return overlays;
    }

    /// <summary>
    /// Clears what a game snapshot sets, before the next one is applied.
    /// </summary>
    public void Reset()
    {
        HasCrown = HasHeart = HasGeneral = HasMovingHunters = false;
        CoinValue = LootValue = 0f;
        IsOwn = HasFriendly = IsTargeted = false;
        for (int i = 0; i < 4; i++)
        {
            HunterCounts[i] = 0;
            OwnTeams[i] = FriendlyTeams[i] = TargetTeams[i] = false;
        }
        Hunters.Clear();
        Bank = null;
        overlays.Clear();
    }
}
