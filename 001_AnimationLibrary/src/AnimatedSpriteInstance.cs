using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Diagnostics;

namespace AnimationLibrary
{
	/// <summary>
	/// Primary entry point for animated sprites.
	/// </summary>
	public class AnimatedSpriteInstance
	{
		#region Fields

		/// <summary>
		/// Tracks the time offset inside the animation.
		/// </summary>
		private TimeSpan _timeOffset;
		private string _stateName;

		#endregion

		#region Properties

		/// <summary>
		/// The position in 2D space at which to draw the animation.
		/// </summary>
		public Vector2 Position { get; set; }

		/// <summary>
		/// Parent AnimatedSprite for this instance.
		/// </summary>
		public AnimatedSprite Parent { get; internal set; }

		/// <summary>
		/// If this property is set, it will be used in place of any SpriteBatch passed to Draw().
		/// </summary>
		public SpriteBatch TargetSpriteBatch { get; set; }

		/// <summary>
		/// If this property is set, it will be used in place of the preferred texture specified in XML.
		/// </summary>
		public Texture2D TextureOverride { get; set; }

		/// <summary>
		/// The present visual state of the sprite.
		/// </summary>
		public VisualState PresentState { get; protected set; }

		/// <summary>
		/// The scale at which the animation will be drawn.  Defaults to 1.
		/// </summary>
		public float Scale { get; set; }

		/// <summary>
		/// If set, the sprite will loop when complete.
		/// </summary>
		public bool Loop { get; set; }

		/// <summary>
		/// Set when the present state has played through and the sprite is not looping.
		/// </summary>
		public bool Finished { get; set; }

		/// <summary>
		/// If this property is set, the Instance prefers it over whatever is specified in the asset.
		/// </summary>
		public bool? ShowFrameNumber { get; set; }

		/// <summary>
		/// If this property is set, it will be used in place of whatever debug font has been specified
		/// in the parent sprite.
		/// </summary>
		public SpriteFont DebugFont { get; set; }

		/// <summary>
		/// Not used by AnimationLibrary, but available for use by other engines.
		/// </summary>
		public Object Tag { get; set; }

		/// <summary>
		/// Not used by AnimationLibrary, but available for use by other engines.
		/// </summary>
		public String Group { get; set; }

		/// <summary>
		/// Color mask to apply over texture when drawing.
		/// </summary>
		public Color Tint { get; set; }

		/// <summary>
		/// Returns the proper sprite font, giving instance priority over asset.
		/// </summary>
		private SpriteFont TargetFont { get { return this.DebugFont ?? Parent.DebugFont; } }

		/// <summary>
		/// Returns the proper frame number display setting, giving instance priority over asset.
		/// </summary>
		private bool ShowFrameNumberStatus { get { return (ShowFrameNumber ?? Parent.ShowFrameNumber) && (TargetFont != null); } }

		/// <summary>
		/// Displays the frame number of the sprite.
		/// </summary>
		/// <param name="sb">SpriteBatch on which to display the frame number.</param>
		[Conditional("DEBUG")]
		void DisplayFrameInfo(SpriteBatch sb)
		{
			// The whole method is dropped from non-DEBUG builds by the Conditional attribute, so
			// no call site needs its own guard.
			if (ShowFrameNumberStatus)
			{
				// place the number to the right of the sprite, with : as the separator.
				Vector2 frameNumberPosition = new Vector2(Position.X + (PresentState.SpriteSourceList[0].SourceRectangle.Width * Scale), Position.Y);

				// Uses the first frame's width for the offset, so frames of differing widths get
				// the label at one fixed distance.
				sb.DrawString(TargetFont, String.Format("Frame:{0}", PresentState.GetFrameIndex(_timeOffset)), frameNumberPosition, Color.Red);
			}
		}

		/// <summary>
		/// Property to handle the setting and managing of PresentState.
		/// 
		/// You can only set the state to states that are defined in the XML that forms the sprite asset.
		/// </summary>
		public String StateName
		{
			// Always matches PresentState.Name; both are assigned together here and in Reset.
			get
			{
				return this._stateName;
			}
			set
			{
				// locate target state
				VisualState target = Parent.VisualStateList.Where(s => s.Name.Equals(value)).FirstOrDefault();

				// An unknown name leaves the current state and timing untouched; the time offset
				// is not reset on a successful switch either.
				if (target == null)
				{
					// Name comparison is exact and case-sensitive; with duplicate names the first
					// state in the list wins.
					throw new IndexOutOfRangeException(String.Format("There is no state named {0} in this sprite", value));
				}

				// set new state
				this._stateName = value;
				this.PresentState = target;
			}
		}

		#endregion
		
		#region Constructors

		/// <summary>
		/// Default constructor.  Ensures certain default instance properties are set.
		/// </summary>
		public AnimatedSpriteInstance()
		{
			// Color.White leaves texture colors unchanged when drawn.
			Tint = Color.White;
			TextureOverride = null;
			Scale = 1;
			Tag = null;
			Group = null;

			// Parent is still null here, so this call only sets Loop, Finished and the offset; the
			// state is picked by the second Reset below.
			Reset();
		}

		/// <summary>
		/// Constructs an instance of the sprite that can draw the sprite and keep track of timing and positioning.
		/// </summary>
		/// <param name="parent">Parent AnimatedSprite class for this instance instance.</param>
		public AnimatedSpriteInstance(AnimatedSprite parent)
			: this()
		{
			// Must precede Reset so the first state can be read from the parent's list.
			Parent = parent;

			// Throws if the parent has no states, because Reset reads VisualStateList[0].
			Reset();
		}

		#endregion

		#region Methods

		/// <summary>
		/// Resets instance timing and sets it to loop.  Also sets the state to the first state in the sprite.
		/// 
		/// This method really only resets the timing.  It doesn't affect POSITION or other instance properties,
		/// since those are orthogonal to animation timing.
		/// </summary>
		public void Reset()
		{
			Loop = true;
			Finished = false;

			// start the sprite over at the first frame of the first state
			_timeOffset = TimeSpan.Zero;
			// Lets the parameterless constructor run before a parent exists.
			if (Parent != null)
			{
				this.PresentState = Parent.VisualStateList[0];
				this._stateName = PresentState.Name;
			}
		}

		/// <summary>
		/// Used to update the draw index.
		/// </summary>
		/// <param name="gameTime">Current game time.</param>
		public void Update(GameTime gameTime)
		{
			// add the gameTime to the time sizzle.
			_timeOffset += gameTime.ElapsedGameTime;

			// if we are done and we are set to not loop, then set finished to true
			if (_timeOffset >= PresentState.TotalLength && !Loop)
			{
				// The offset is held at the end, so Draw keeps showing the last frame until
				// Reset or Loop is turned back on.
				_timeOffset = PresentState.TotalLength;
				Finished = true;

				// that's all we need to do!
				return;
			}
			else
			{
				// Cleared on every looping tick, so turning Loop back on un-finishes the sprite.
				Finished = false;
			}

			// we don't know if the time sizzle is going to be higher than one cycle.  Just in case,
			// we'll use a while loop to kill all excess cycles. A state with zero total length has
			// no cycle to remove, and its offset stays at the start, on its first frame.
			if (PresentState.TotalLength == TimeSpan.Zero)
				_timeOffset = TimeSpan.Zero;
			while (PresentState.TotalLength > TimeSpan.Zero && _timeOffset >= PresentState.TotalLength)
			{
				// Example: length 300 ms, offset 650 ms gives 350 then 50.
				_timeOffset -= PresentState.TotalLength;
			}
		}

		/// <summary>
		/// Draw the sprite animation.
		/// </summary>
		/// <param name="targetBatch">SpriteBatch in which to invoke the draw call.</param>
		public void Draw(SpriteBatch targetBatch)
		{
			// grab the source rectangle for the animation
			Rectangle drawBox = PresentState[_timeOffset].SourceRectangle;

			// Integer halves, so a 33 x 17 frame gets origin (16, 8); Position marks the frame's
			// center, not its corner.
			Vector2 origin = new Vector2(drawBox.Width / 2, drawBox.Height / 2);

			// now render
			targetBatch.Draw(TextureOverride ?? Parent.CurrentTexture, Position, drawBox, Tint, 0f, origin, Scale, SpriteEffects.None, 0);
			DisplayFrameInfo(targetBatch);
		}

		/// <summary>
		/// Wrapper method that uses the internally defined SpriteBatch.
		/// 
		/// If no target SpriteBatch was specified in the TargetSpriteBatch property, this method will throw a nullreferenceexception.
		/// </summary>
		public void Draw()
		{
			// Throws a NullReferenceException when TargetSpriteBatch is unset.
			Draw(this.TargetSpriteBatch);
		}

		#endregion
	}
}
