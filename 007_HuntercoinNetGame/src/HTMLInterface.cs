namespace Interface
{
    /// <summary>
    /// Anchor for the page resources: BrowserDataSource serves the manifest resources of this
    /// type's assembly. The pages are not in the first commit, so none are embedded; the type is
    /// only named, never created.
    /// </summary>
    public sealed class HTMLInterface
    {
        private HTMLInterface()
        {
        }
    }
}
