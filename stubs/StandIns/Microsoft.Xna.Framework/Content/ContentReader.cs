// Stand-in for XNA 4.0 (Microsoft.Xna.Framework.Content.ContentReader): a binary reader over an
// asset's data that hands it to a type reader.
using System.IO;

namespace Microsoft.Xna.Framework.Content
{
    public sealed class ContentReader : BinaryReader
    {
        public ContentReader(Stream input, string assetName = null)
            : base(input)
        {
            AssetName = assetName;
        }

        public string AssetName { get; private set; }

        public T ReadObject<T>(ContentTypeReader typeReader)
        {
            return (T)typeReader.Read(this, null);
        }
    }
}
