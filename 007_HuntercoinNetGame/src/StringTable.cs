using System.Globalization;

/// <summary>
/// Stand-in for the program's hidden-string store. Nothing is decoded: each lookup returns its id
/// as invariant text, so distinct ids stay distinct.
/// </summary>
public static class StringTable
{
    public static string Get(int id)
    {
        return id.ToString(CultureInfo.InvariantCulture);
    }

    public static string GetString(int id)
    {
        return Get(id);
    }

    public static string xd(int id)
    {
        return Get(id);
    }
}
