using System.Collections.Generic;

/// <summary>
/// Lookup tables built on first use and shared by every instance of their user.
/// </summary>
internal static class IndexTables
{
    /// <summary>
    /// File extension to MIME slot, for BrowserDataSource.
    /// </summary>
    public static Dictionary<string, int> MimeIndexByExtension;
}
