// Stand-in for XNA 4.0 (Microsoft.Xna.Framework.TitleContainer): opens files under the game's folder;
// names may use backslashes as on Windows.
using System;
using System.IO;

namespace Microsoft.Xna.Framework
{
    public static class TitleContainer
    {
        public static Stream OpenStream(string name) => File.OpenRead(PathOf(name));

        /// <summary>The full path of a name relative to the game's folder.</summary>
        internal static string PathOf(string name) =>
            Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name.Replace('\\', Path.DirectorySeparatorChar));
    }
}
