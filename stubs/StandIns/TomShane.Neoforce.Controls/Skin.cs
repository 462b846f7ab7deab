// Stand-in for Neoforce Controls (TomShane.Neoforce.Controls): the skin. No skin file is read; every
// control, layer and image that is asked for by name is made on first use with the plain look: layers
// as high as a window caption with the default font, images as blank placeholders.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace TomShane.Neoforce.Controls
{
    public class Skin
    {
        internal Skin(Manager manager, string name)
        {
            Name = name;
            Font = new SpriteFont();
            Controls = new SkinList<SkinControl>(n => new SkinControl(this, n));
            Images = new SkinList<SkinImage>(n => new SkinImage { Name = n, Resource = new Texture2D(manager.GraphicsDevice, 32, 32) });
        }

        public string Name { get; private set; }
        public SkinList<SkinControl> Controls { get; private set; }
        public SkinList<SkinImage> Images { get; private set; }
        internal SpriteFont Font { get; private set; }
    }

    public class SkinBase
    {
        public string Name;
    }

    public class SkinList<T> : List<T> where T : SkinBase
    {
        private readonly Func<string, T> create;

        internal SkinList(Func<string, T> create)
        {
            this.create = create;
        }

        /// <summary>The entry of that name (any case), made with the plain look when there is none yet.</summary>
        public T this[string name]
        {
            get
            {
                T item = Find(i => string.Equals(i.Name, name, StringComparison.OrdinalIgnoreCase));
                if (item == null)
                {
                    item = create(name);
                    Add(item);
                }
                return item;
            }
        }
    }

    public class SkinControl : SkinBase
    {
        internal SkinControl(Skin skin, string name)
        {
            Name = name;
            Func<string, SkinLayer> layer = n => new SkinLayer { Name = n, Height = Control.LayerHeight, Text = new SkinText { Font = new SkinFont { Resource = skin.Font } } };
            Layers = new SkinList<SkinLayer>(layer);
            // Layers[0]: the control's own layer.
            Layers.Add(layer(name));
        }

        public SkinList<SkinLayer> Layers { get; private set; }
    }

    public class SkinLayer : SkinBase
    {
        public int Height;
        public SkinText Text;
    }

    public class SkinText : SkinBase
    {
        public SkinFont Font;
    }

    public class SkinFont : SkinBase
    {
        public SpriteFont Resource;
    }

    public class SkinImage : SkinBase
    {
        public Texture2D Resource;
    }
}
