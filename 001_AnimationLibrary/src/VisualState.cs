using System;
using System.Collections.Generic;
using System.Linq;

namespace AnimationLibrary
{
    /// <summary>
    /// Represents one state of a sprite.  In this way, sprites can have any number of states (humming, twisting, charging, bursting, flying, and even everything all at once)
    /// together in the same asset file.
    /// </summary>
    public class VisualState
    {
        /// <summary>
        /// Constructor.  Prepares an empty list of frames.
        /// </summary>
        public VisualState()
        {
            // Empty until filled; the indexers throw on an empty list, and TotalLength is then
            // zero.
            this.SpriteSourceList = new List<SpriteSource>();
        }

        /// <summary>
        /// Walks through the frame cycle to find the frame playing at a given offset.  Offsets longer than
        /// one cycle wrap around.
        /// </summary>
        /// <param name="index">Allows you to specify an offset and have the function give you back the SpriteSource for whatever frame is present at that offset</param>
        /// <returns>Returns the SpriteSource that is playing at the point of the TimeSpan passed into the function.</returns>
        public SpriteSource this[TimeSpan index]
        {
            // Boundaries belong to the earlier frame: with frames of 100 ms each, offset 100 ms
            // returns frame 0 and 101 ms returns frame 1.
            get
            {
                // Guards the wrap loop, which would never end when all frame lengths are zero.
                if (this.TotalLength.Ticks > 0)
                {
                    // An offset exactly equal to TotalLength is not wrapped and maps to the last
                    // frame.
                    while (index > this.TotalLength)
                    {
                        index -= this.TotalLength;
                    }
                }

                int itemIndex = 0;
                // Negative offsets stop at frame 0; offsets past every frame can only occur
                // without wrapping and would run off the list.
                while (index > this.SpriteSourceList[itemIndex].FrameLength)
                {
                    index -= this.SpriteSourceList[itemIndex].FrameLength;
                    itemIndex += 1;
                }

                return this.SpriteSourceList[itemIndex];
            }
        }

        /// <summary>
        /// Find the frame index based on the offset, rather than the Frame itself.
        /// 
        /// This method is a companion to the indexed property above.
        /// </summary>
        /// <param name="offset">The time offset of your sprite.</param>
        /// <returns>The frame index at which the offset lands.</returns>
        public int GetFrameIndex(TimeSpan offset)
        {
            // Same guard as the indexer, against an endless loop on zero total length.
            if (this.TotalLength.Ticks > 0)
            {
                while (offset > this.TotalLength)
                {
                    offset -= this.TotalLength;
                }
            }

            // Mirrors the indexer's walk so the displayed number matches the frame drawn.
            int itemIndex = 0;
            while (offset > this.SpriteSourceList[itemIndex].FrameLength)
            {
                offset -= this.SpriteSourceList[itemIndex].FrameLength;
                itemIndex += 1;
            }

            return itemIndex;
        }

        /// <summary>
        /// Sums up all the frame lengths to determine how long the whole animation will take, so that when the AnimatedSpriteInstance needs a reset, it
        /// knows how long the current animation is.
        /// </summary>
        /// <returns>The total length of the animation.</returns>
        public TimeSpan TotalLength { get { return TimeSpan.FromTicks(this.SpriteSourceList.Sum(ss => ss.FrameLength.Ticks)); } }

        /// <summary>
        /// The name of the visual state.
        /// </summary>
        public String Name { get; set; }

        /// <summary>
        /// The list of frames that delineate the state.
        /// </summary>
        public List<SpriteSource> SpriteSourceList { get; set; }
    }
}
