using System;
using System.Drawing;
using System.IO;

/// <summary>
/// Reads resources embedded in an assembly.
/// </summary>
public static class EmbeddedResourceLoader
{
    /// <summary>
    /// The icon stored under the type's namespace and the given name in the type's assembly, or
    /// null when the assembly has no such resource.
    /// </summary>
    public static Icon LoadIcon(Type type, string resourceName)
    {
        using (Stream stream = type.Assembly.GetManifestResourceStream(type, resourceName))
        {
            return stream != null ? new Icon(stream) : null;
        }
    }
}
