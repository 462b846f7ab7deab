namespace Interface
{
    /// <summary>
    /// Anchor for the page resources: BrowserDataSource serves the manifest resources of this
    /// type's assembly. No pages are embedded; the type is only named, never created.
    /// </summary>
    public sealed class HTMLInterface
    {
        private HTMLInterface()
        {
        }
    }
}
