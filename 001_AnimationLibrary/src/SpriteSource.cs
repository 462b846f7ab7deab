using System;
using Microsoft.Xna.Framework;

namespace AnimationLibrary
{
	/// <summary>
	/// Defines the most basic elements.
	/// </summary>
	public class SpriteSource
	{
		/// <summary>
		/// TimeSpan for which this individual frame should be displayed.
		/// </summary>
		public TimeSpan FrameLength { get; set; }

		/// <summary>
		/// Wrapper for the TotalSeconds property of the framelength property, for folks using specialty readers.
		/// </summary>
		public double FrameLengthSeconds { get { return this.FrameLength.TotalSeconds; } set { this.FrameLength = TimeSpan.FromSeconds(value); } }

		/// <summary>
		/// The section of asset to display for this frame.
		/// </summary>
		public Rectangle SourceRectangle { get; set; }
	}
}
