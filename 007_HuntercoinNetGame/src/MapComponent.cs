/*
 * XNA component that builds the game's HuntGrid in Initialize from a fixed name and texture;
 * GetMap returns null until then, and Reset does nothing.
 */
using Microsoft.Xna.Framework;
using Mithril.Core;

public sealed class MapComponent : GameComponent
{
	private MainGame game;

	private HuntGrid map;

	public MapComponent(MainGame huntercoin)
		: base(huntercoin)
	{
		game = huntercoin;
	}

	public HuntGrid GetMap()
	{
		return map;
	}

	private void SetMap(HuntGrid value)
	{
		map = value;
	}

	public override void Initialize()
	{
		SetMap(new HuntGrid(StringTable.xd(-1916503016), game.GetTexture(StringTable.xd(-1916502997))));
	}

	public void Reset()
	{
	}
}
