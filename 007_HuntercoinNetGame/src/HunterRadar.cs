/*
 * Draws a radar overlay as a game scene. The view texture is stretched over a square around the
 * screen centre, and one coloured 4×4 dot is drawn for each hunter near a world point (the
 * offset). A hunter's offset-relative position is scaled by radius/range and moved to the centre.
 * SetRange caches the squared cut-off used in Draw. Dot textures are created in Initialize and
 * disposed in UnloadContent, so Draw needs Initialize first.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.IO.IsolatedStorage;
using HuntercoinNetGame.Entity;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using TomShane.Neoforce.Controls;
using System.Runtime.Serialization;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Windows.Forms;
using Vereyon.Web;
using Mithril.Core.EventAggregator;

public sealed class HunterRadar : GameScene	{
	//Views
	private Texture2D textureView;
	private Texture2D textureYellow;
	private Texture2D textureRed;
	private Texture2D textureGreen;
	private Texture2D textureBlue;
	private Texture2D textureDefensiveWall;

	//Map
	public float Scale;
	/// <summary>
	/// This holds (range − 3)². For example, range 100 gives 9409, so hunters 97 or more world
	/// units from the offset are skipped.
	/// </summary>
	private float rangeLimitSquared;

	private int radius;
	private Rectangle rect;
	private Vector2 center;
	/// <summary>
	/// This is the world point shown at the radar's centre. Hunter positions are measured from it.
	/// </summary>
	private Vector2 offset;
	private Color color;

	private List<Hunter> hunters;

	private float range = 100;

	/// <summary>
	/// SetRadius and SetCenter both rebuild rect, so the rect is complete after the second call.
	/// </summary>
	public HunterRadar(MainGame game, Vector2 center, Texture2D view, float range, int radius, byte opacity) :base(game) {
        isPaused = true;

		SetRadius(radius);
		SetCenter(center);
		textureView = view;
		SetRange(range);
		
		SetOffset(Vector2.Zero);
		// The opacity becomes the alpha of the tint used for both the background and the dots.
		color = new Color(255, 255, 255, opacity);
	}

	public float GetRange()
	{
		return range;
	}

	public void SetRange(float value)
	{
		range = value;
		rangeLimitSquared = (GetRange() - 3) * (GetRange() - 3);
	}

	public int GetRadius()
	{
		return radius;
	}

	public void SetRadius(int value)
	{
		radius = value;
		UpdateRect();
	}

	public Vector2 GetCenter()
	{
		return center;
	}

	public void SetCenter(Vector2 value)
	{
		center = value;
		UpdateRect();
	}

	public Vector2 GetOffset()
	{
		return offset;
	}

	public void SetOffset(Vector2 value)
	{
		offset = value;
	}

	private void UpdateRect()
	{
		// This is a square of side 2 × radius centred on center. Example: centre (100,100) and
		// radius 50 give (50,50,100,100).
		rect = new Rectangle((int)center.X - GetRadius(), (int)center.Y - GetRadius(), GetRadius() * 2, GetRadius() * 2);
	}

	#region Initialization
	public override void Initialize()
	{	
		// The dot textures are 4×4, and Draw centres each one using half of textureRed's width.
		textureYellow = ScreenshotExtensions.CreateSolidTexture(MainGame.GraphicsManager, 4, 4, Color.Yellow);
		textureRed = ScreenshotExtensions.CreateSolidTexture(MainGame.GraphicsManager, 4, 4, Color.Red);
		textureGreen = ScreenshotExtensions.CreateSolidTexture(MainGame.GraphicsManager, 4, 4, new Color(0, 200, 0));// Color.Green is too bright
		textureBlue = ScreenshotExtensions.CreateSolidTexture(MainGame.GraphicsManager, 4, 4, Color.Blue);
		textureDefensiveWall = ScreenshotExtensions.CreateSolidTexture(MainGame.GraphicsManager, 7, 7, Color.White);
	}

	public override void UnloadContent()
	{
		textureYellow.Dispose();
		textureRed.Dispose();
		textureGreen.Dispose();
		textureBlue.Dispose();
		textureDefensiveWall.Dispose();
	}
    #endregion
    #region Draw
    public void SetHunters(List<Hunter> hunters)
	{
		// This keeps the caller's list by reference, so later changes to it appear on the next
		// Draw.
		this.hunters = hunters;
	}

	public override void Draw(GameTime gameTime)
	{
		MainGame.MainSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);

		MainGame.MainSpriteBatch.Draw(textureView, rect, color);

		// For the 4×4 dots this gives 2. Subtracting it from the position centres each dot on the
		// hunter.
		int dotDim = textureRed.Width / 2;

		if (hunters != null)
		{
			for (int i = 0; i < hunters.Count; i++)
			{
				Hunter h = hunters[i];

				Vector2 pos = new Vector2(h.x - offset.X, h.y - offset.Y);
				float squareDist = pos.LengthSquared();

				// The comparison is strict, so a hunter exactly at the cut-off is not drawn.
				if (squareDist < rangeLimitSquared)
				{
					// Example: radius 50 and range 100 give a factor of 0.5. A relative position
					// of (20,−40) becomes (10,−20), then (110,80) with centre (100,100), and the
					// dot is drawn at (108,78).
					pos *= (GetRadius() / GetRange());
					pos += GetCenter();

					Texture2D texture = null;

					// The player's numeric colour is cast to PlayerColor to pick the dot texture.
					switch ((PlayerColor)h.Player.color)
					{
						case PlayerColor.Yellow:
							texture = textureYellow;
							break;
						case PlayerColor.Red:
							texture = textureRed;
							break;
						case PlayerColor.Green:
							texture = textureGreen;
							break;
						case PlayerColor.Blue:
							texture = textureBlue;
							break;
					}

					MainGame.MainSpriteBatch.Draw(texture, Vector2.Subtract(pos, new Vector2(dotDim, dotDim)), color);
				}
			}
		}

		MainGame.MainSpriteBatch.End();

		// The scene's own sprite batch is ended before the base draw runs.
		base.Draw(gameTime);
	}
	#endregion
}
