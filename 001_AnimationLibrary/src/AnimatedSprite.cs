using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Graphics;

namespace AnimationLibrary
{
    /// <summary>
    /// The primary class for holding a serialized animated sprite.
    /// </summary>
    public class AnimatedSprite
    {
        public String Name { get; set; }
        public String PreferredTextureName { get; set;}
        internal SpriteFont DebugFont { get; set; }
        public bool ShowFrameNumber { get; set; }

        /// <summary>
        /// Runtime-only: the texture is supplied by SetTexture after loading, so the XML serializer
        /// must not try to read or write it.
        /// </summary>
        [XmlIgnore]
        internal Texture2D CurrentTexture { get; set; }

        /// <summary>
        /// Instances draw with this texture unless their own TextureOverride is set; an instance
        /// with neither passes null to SpriteBatch.Draw.
        /// </summary>
        public void SetTexture(Texture2D sourceTexture)
        {
            this.CurrentTexture = sourceTexture;
        }

        public void SetDebugFont(SpriteFont font)
        {
            this.DebugFont = font;
        }

        /// <summary>
        /// The primary container class. Houses a list of visual states.
        /// </summary>
        public List<VisualState> VisualStateList { get; set; }

        /// <summary>
        /// Constructor to prepare new AnimatedSprites.
        /// </summary>
        public AnimatedSprite()
        {
            // Starts empty so the XML serializer can append states; an instance still needs at
            // least one state, since Reset reads index 0.
            this.VisualStateList = new List<VisualState>();
        }

        /// <summary>
        /// Create a new sprite instance from this sprite.
        /// </summary>
        /// <returns>Reference to the new sprite instance.</returns>
        public AnimatedSpriteInstance CreateInstance()
        {
            // Each instance keeps its own timing, position and tint while sharing this sprite's
            // states and texture.
            return new AnimatedSpriteInstance(this);
        }
    }
}
