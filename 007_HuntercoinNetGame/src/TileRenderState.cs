/// <summary>
/// Per-tile display flags. Each of the four slots has a flag and a target, and a target of -1 means
/// none.
/// </summary>
public sealed class TileRenderState
{
    public bool[] slotFlags = new bool[4];

    public int[] slotTargets = new int[4] { -1, -1, -1, -1 };

    public bool Attacking;

    public bool Defending;

    public bool Hidden;

    public bool Stunned;

    public bool Frozen;

    public bool Poisoned;

    public bool Silenced;

    public bool Visible;

    public bool Ready;

    public bool Locked;

    public bool Selected;

    public bool Marked;

    private bool pending;

    public TileRenderState()
    {
        ResetFlags();
    }

    public bool GetPending()
    {
        return pending;
    }

    public void SetPending(bool value)
    {
        pending = value;
    }

    /// <summary>
    /// Returns every field to its constructor state. The arrays are cleared in place rather than
    /// reallocated, so holders of the same arrays see the reset.
    /// </summary>
    public void ResetFlags()
    {
        Attacking = false;
        Defending = false;
        Hidden = false;
        Stunned = false;
        Frozen = false;
        Poisoned = false;
        Silenced = false;
        SetPending(false);
        for (int i = 0; i < 4; i++)
        {
            slotFlags[i] = false;
            slotTargets[i] = -1;
        }

        Visible = false;
        Ready = false;
        Locked = false;
        Selected = false;
        Marked = false;
    }
}
