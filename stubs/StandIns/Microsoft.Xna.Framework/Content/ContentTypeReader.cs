// Stand-in for XNA 4.0 (Microsoft.Xna.Framework.Content.ContentTypeReader): reads one type of asset.
using System;

namespace Microsoft.Xna.Framework.Content
{
    public abstract class ContentTypeReader
    {
        protected ContentTypeReader(Type targetType)
        {
            TargetType = targetType;
        }

        public Type TargetType { get; private set; }

        protected internal abstract object Read(ContentReader input, object existingInstance);
    }

    public abstract class ContentTypeReader<T> : ContentTypeReader
    {
        protected ContentTypeReader()
            : base(typeof(T))
        {
        }

        protected internal override object Read(ContentReader input, object existingInstance)
        {
            return Read(input, existingInstance == null ? default(T) : (T)existingInstance);
        }

        protected abstract T Read(ContentReader input, T existingInstance);
    }
}
