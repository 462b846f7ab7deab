using System.Diagnostics;
using System.Text;

/// <summary>
/// Every instance equals every other instance, and the constant hash of 0 keeps GetHashCode
/// consistent with that.
/// </summary>
internal sealed class EmptyMarker
{
    [DebuggerHidden]
    public EmptyMarker()
    {
    }

    [DebuggerHidden]
    public override string ToString()
    {
        StringBuilder stringBuilder = new StringBuilder(StringTable.GetString(-1916529716));
        return stringBuilder.ToString();
    }

    [DebuggerHidden]
    public override bool Equals(object obj)
    {
        EmptyMarker other = obj as EmptyMarker;
        return other != null;
    }

    [DebuggerHidden]
    public override int GetHashCode()
    {
        return 0;
    }
};
