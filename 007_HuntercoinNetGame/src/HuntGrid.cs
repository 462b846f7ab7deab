/*
 * Builds and queries the game map as a 502 by 502 grid of 48-pixel square cells held row by row in
 * rows, where rows[y].Entries[x] is the cell at column x, row y. The constructor reads bad cells
 * from map.txt, creates each Cell and marks coloured spawn strips at the four corners. It then
 * layers visibility values from three per-cell text files and coin data from a fourth, all under
 * the given content path. The other methods convert between pixel positions and cell indices,
 * collect the cells in a camera view or a square around a cell, and track a selection list whose
 * cells carry the IsSelected flag.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

public sealed class HuntGrid
{
	public List<EntryHolder> rows = new List<EntryHolder>();
	/// <summary>
	/// Indexed [row, column] as filled from map.txt; true where the file holds "0".
	/// </summary>
	private bool[,] badCellsMap;
	private int _width;
	private int _height;
	private int pixel_width;
	private int pixel_height;
	private int cell_width;
	private int cell_height;
	private SpriteSheet tile_sheet;
	/// <summary>
	/// Cells currently flagged IsSelected, kept so that ClearSelection resets just those instead of
	/// scanning the whole grid.
	/// </summary>
	private List<Cell> selectedCells = new List<Cell>();
	public int Width()
	{
		return _width;
	}
	private void SetWidth(int width)
	{
		_width = width;
	}
	public int Height()
	{
		return _height;
	}
	private void SetHeight(int height)
	{
		_height = height;
	}
	public int PixelWidth()
	{
		return pixel_width;
	}
	private void SetPixelWidth(int pixel_width)
	{
		this.pixel_width = pixel_width;
	}
	public int PixelHeight()
	{
		return pixel_height;
	}
	private void SetPixelHeight(int pixel_height)
	{
		this.pixel_height = pixel_height;
	}
	public int CellWidth()
	{
		return cell_width;
	}
	private void SetCellWidth(int cell_width)
	{
		this.cell_width = cell_width;
	}
	public int CellHeight()
	{
		return cell_height;
	}
	private void SetCellHeight(int cell_height)
	{
		this.cell_height = cell_height;
	}
	public SpriteSheet GetTileSheet()
	{
		return tile_sheet;
	}
	private void SetTileSheet(SpriteSheet tile_sheet)
	{
		this.tile_sheet = tile_sheet;
	}
	public HuntGrid(string contentPath, Texture2D texture)
	{
		SetWidth(502);
		SetHeight(502);
		SetCellWidth(48);
		SetCellHeight(48);
		// Gives 24096 pixels each way with the values set above. The width and height setters must
		// run first, because these lines read them.
		SetPixelWidth(Width() * CellWidth());
		SetPixelHeight(Height() * CellHeight());
		SetTileSheet(new SpriteSheet(texture, 48, 48));
		badCellsMap = new bool[Width(), Height()];
		// Each line of map.txt is one row and each comma-separated value is one column; a value of
		// exactly "0" marks the cell bad. The file must have at most 502 lines of at most 502
		// values each, or the array index throws IndexOutOfRangeException.
		using (Stream stream = TitleContainer.OpenStream(contentPath + "languages\\map.txt"))
		{
			StreamReader streamReader = new StreamReader(stream);
			try
			{
				string text = string.Empty;
				int num = 0;
				while ((text = streamReader.ReadLine()) != null)
				{
					string[] array = text.Split(new char[]
					{
						','
					});
					for (int i = 0; i < array.Length; i++)
					{
						badCellsMap[num, i] = array[i].Equals("0");
					}
					num++;
				}
			}
			finally
			{
				if (streamReader != null)
				{
					streamReader.Dispose();
				}
			}
		}
		// Length of each spawn strip along a grid edge, counted from a corner.
		int num2 = 15;
		for (short num3 = 0; num3 < Height(); num3 += 1)
		{
			EntryHolder row = new EntryHolder();
			for (short num4 = 0; num4 < Width(); num4 += 1)
			{
				// The Cell receives the negation of the bad flag, then its column and its row.
				Cell item = new Cell(this, !badCellsMap[num3, num4], num4, num3);
				row.Entries.Add(item);
				// Yellow marks the first 15 cells down column 0 and along row 0 from the top-left
				// corner: (0,14) and (14,0) are spawn cells, while (0,15) is not.
				if ((num4 == 0 && num3 >= 0 && num3 < num2) || (num3 == 0 && num4 >= 0 && num4 < num2))
				{
					item.IsSpawnArea = true;
					item.SpawnColor = Color.Yellow;
				}
				// The other three corners follow as one chain. Light coral marks top-right (last
				// column rows 0–14, row 0 columns 487–501), light green marks bottom-right and
				// light blue marks bottom-left. On a 502-wide grid none of these strips overlaps
				// the yellow one.
				if ((num4 == Width() - 1 && num3 >= 0 && num3 < num2) || (num3 == 0 && num4 >= Width() - num2 && num4 < Width()))
				{
					item.IsSpawnArea = true;
					item.SpawnColor = Color.LightCoral;
				}
				else if ((num4 == Width() - 1 && num3 >= Height() - num2 && num3 < Height()) || (num3 == Height() - 1 && num4 >= Width() - num2 && num4 < Width()))
				{
					item.IsSpawnArea = true;
					item.SpawnColor = Color.LightGreen;
				}
				else if ((num4 == 0 && num3 >= Height() - num2 && num3 < Height()) || (num3 == Height() - 1 && num4 >= 0 && num4 < 15))
				{
					item.IsSpawnArea = true;
					item.SpawnColor = Color.LightBlue;
				}
			}
			rows.Add(row);
		}
		// The three *_to_remove files share one layout: line n addresses row n, and its m-th value
		// is the integer frame passed to AddVisibilityValue on column m. The files are applied in
		// the order columns, rows, cells. Each later file is opened inside the previous stream's
		// using block, so the outer streams stay open until the innermost file is done.
		using (Stream stream2 = TitleContainer.OpenStream(contentPath + "languages\\columns_to_remove.txt"))
		{
			StreamReader streamReader2 = new StreamReader(stream2);
			try
			{
				string text2 = string.Empty;
				short num5 = 0;
				while ((text2 = streamReader2.ReadLine()) != null)
				{
					string[] array2 = text2.Split(new char[]
					{
						','
					});
					for (short num6 = 0; num6 < array2.Length; num6 += 1)
					{
						// int.Parse throws on an empty or non-numeric value, so a trailing comma
						// on a line makes the constructor fail.
						int frame = int.Parse(array2[num6]);
						rows[num5].Entries[num6].AddVisibilityValue(frame);
					}
					num5 += 1;
				}
			}
			finally
			{
				if (streamReader2 != null)
				{
					streamReader2.Dispose();
				}
			}
			using (Stream stream3 = TitleContainer.OpenStream(contentPath + "languages\\rows_to_remove.txt"))
			{
				StreamReader streamReader3 = new StreamReader(stream3);
				try
				{
					string text3 = string.Empty;
					short num7 = 0;
					while ((text3 = streamReader3.ReadLine()) != null)
					{
						string[] array3 = text3.Split(new char[]
						{
							','
						});
						for (short num8 = 0; num8 < array3.Length; num8 += 1)
						{
							int frame2 = int.Parse(array3[num8]);
							rows[num7].Entries[num8].AddVisibilityValue(frame2);
						}
						num7 += 1;
					}
				}
				finally
				{
					if (streamReader3 != null)
					{
						streamReader3.Dispose();
					}
				}
				using (Stream stream4 = TitleContainer.OpenStream(contentPath + "languages\\cells_to_remove.txt"))
				{
					StreamReader streamReader4 = new StreamReader(stream4);
					try
					{
						string text4 = string.Empty;
						short num9 = 0;
						while ((text4 = streamReader4.ReadLine()) != null)
						{
							string[] array4 = text4.Split(new char[]
							{
								','
							});
							for (short num10 = 0; num10 < array4.Length; num10 += 1)
							{
								int frame3 = int.Parse(array4[num10]);
								rows[num9].Entries[num10].AddVisibilityValue(frame3);
							}
							num9 += 1;
						}
					}
					finally
					{
						if (streamReader4 != null)
						{
							streamReader4.Dispose();
						}
					}
					// Each line is a coin value, a '|', and then flattened x,y pairs:
					// "2.5|3,4,10,7" marks cells (3,4) and (10,7) as having a spawn coin worth
					// 2.5. Parsing uses the invariant culture, so '.' is the decimal separator
					// regardless of system settings.
					using (Stream stream5 = TitleContainer.OpenStream(contentPath + "languages\\all_cells_to_remove.txt"))
					{
						StreamReader streamReader5 = new StreamReader(stream5);
						try
						{
							string text5 = string.Empty;
							while ((text5 = streamReader5.ReadLine()) != null)
							{
								string[] array5 = text5.Split(new char[]
								{
									'|'
								});
								float spawnCoinValue = float.Parse(array5[0], CultureInfo.InvariantCulture);
								array5 = array5[1].Split(new char[]
								{
									','
								});
								for (int i = 0; i < array5.Length; i += 2)
								{
									Cell cellInfo = this.GetCell(short.Parse(array5[i]), short.Parse(array5[i + 1]));
									cellInfo.HasSpawnCoin = true;
									cellInfo.SpawnCoinValue = spawnCoinValue;
								}
							}
						}
						finally
						{
							if (streamReader5 != null)
							{
								streamReader5.Dispose();
							}
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// With value false the previous selection is cleared first, giving a single selection; true
	/// appends to it. Selecting the same cell again adds a second list entry, and ClearSelection
	/// still resets it correctly.
	/// </summary>
	public void Select(int x, int y, bool value)
	{
		if (!value)
		{
			this.ClearSelection();
		}
		Cell item = this.rows[y].Entries[x];
		item.IsSelected = true;
		this.selectedCells.Add(this.rows[y].Entries[x]);
	}
	public void ClearSelection()
	{
		for (int i = 0; i < this.selectedCells.Count; i++)
		{
			this.selectedCells[i].IsSelected = false;
		}
		this.selectedCells.Clear();
	}
	/// <summary>
	/// Returns a copy, so callers can iterate or modify it while the selection changes.
	/// </summary>
	public List<Cell> GetSelected()
	{
		return new List<Cell>(this.selectedCells);
	}
	/// <summary>
	/// Division truncates toward zero, so any coordinate from -47.9 to 47.9 maps to 0; beyond that
	/// each index is clamped into the grid. For example, (100, -50) gives cellX 2 and cellY 0
	/// (clamped from -1), and an X of 30000 gives 625, which is clamped to 501.
	/// </summary>
	public void ToCell(Vector2 point, out int cellX, out int cellY)
	{
		cellY = (int)(point.Y / this.CellHeight());
		if (cellY < 0)
		{
			cellY = 0;
		}
		else if (cellY >= this.Height())
		{
			cellY = this.Height() - 1;
		}
		cellX = (int)(point.X / this.CellWidth());
		if (cellX < 0)
		{
			cellX = 0;
			return;
		}
		if (cellX >= this.Width())
		{
			cellX = this.Width() - 1;
		}
	}
	/// <summary>
	/// Returns fractional cell coordinates, not pixels: (120, 168) becomes (2.5, 3.5). Each axis is
	/// clamped to the range 0 to dimension-1, so an X of 24100 gives 502.08 and becomes 501, while
	/// 24095 gives 501.98 and passes unchanged.
	/// </summary>
	public Vector2 ClampToGrid(Vector2 point)
	{
		float num = point.Y / this.CellHeight();
		if (num < 0f)
		{
			num = 0f;
		}
		else if (num >= this.Height())
		{
			num = this.Height() - 1;
		}
		float num2 = point.X / this.CellWidth();
		if (num2 < 0f)
		{
			num2 = 0f;
		}
		else if (num2 >= this.Width())
		{
			num2 = this.Width() - 1;
		}
		return new Vector2(num2, num);
	}
	/// <summary>
	/// Uses integer arithmetic, and centered adds half a cell: cell (2, 3) maps to (96, 144), or to
	/// (120, 168) when centered.
	/// </summary>
	public Vector2 CellToPosition(int x, int y, bool centered)
	{
		if (centered)
		{
			return new Vector2(x * this.CellWidth() + this.CellWidth() / 2, y * this.CellHeight() + this.CellHeight() / 2);
		}
		return new Vector2(x * this.CellWidth(), y * this.CellHeight());
	}
	/// <summary>
	/// Float counterpart of CellToPosition for fractional cell coordinates; (2.5, 3.5) uncentered
	/// gives (120, 168).
	/// </summary>
	public Vector2 ScaleToPosition(Vector2 pos, bool centered)
	{
		if (centered)
		{
			return new Vector2(pos.X * this.CellWidth() + this.CellWidth() / 2, pos.Y * this.CellHeight() + this.CellHeight() / 2);
		}
		return new Vector2(pos.X * this.CellWidth(), pos.Y * this.CellHeight());
	}
	/// <summary>
	/// Does no bounds check, so pair it with IsInBounds; an out-of-range index throws from the list
	/// indexer.
	/// </summary>
	public Cell GetCell(short x, short y)
	{
		return this.rows[y].Entries[x];
	}
	public bool IsInBounds(short x, short y)
	{
		return x >= 0 && x < this.Width() && y >= 0 && y < this.Height();
	}
	/// <summary>
	/// Visits every cell row by row and calls its Reset.
	/// </summary>
	public void ResetCells()
	{
		for (int i = 0; i < this.rows.Count; i++)
		{
			EntryHolder row = this.rows[i];
			for (int j = 0; j < row.Entries.Count; j++)
			{
				row.Entries[j].Reset();
			}
		}
	}
	internal List<Cell> GetCellsInView(Camera camera)
	{
		// Maps all four screen corners to world space and takes their axis-aligned bounding box.
		// The box therefore contains every corner, whatever order the camera transform puts them
		// in.
		Rectangle bounds = camera.GetViewport().Bounds;
		Vector2 vector = camera.GetWorldPositionFromScreenPosition(new Vector2(0f, 0f));
		Vector2 vector2 = camera.GetWorldPositionFromScreenPosition(new Vector2(bounds.Width, 0f));
		Vector2 vector3 = camera.GetWorldPositionFromScreenPosition(new Vector2(bounds.Width, bounds.Height));
		Vector2 vector4 = camera.GetWorldPositionFromScreenPosition(new Vector2(0f, bounds.Height));
		float num = Math.Min(vector.X, vector2.X);
		num = Math.Min(num, vector3.X);
		num = Math.Min(num, vector4.X);
		float num2 = Math.Max(vector.X, vector2.X);
		num2 = Math.Max(num2, vector3.X);
		num2 = Math.Max(num2, vector4.X);
		float num3 = Math.Min(vector.Y, vector2.Y);
		num3 = Math.Min(num3, vector3.Y);
		num3 = Math.Min(num3, vector4.Y);
		float num4 = Math.Max(vector.Y, vector2.Y);
		num4 = Math.Max(num4, vector3.Y);
		num4 = Math.Max(num4, vector4.Y);
		int num5;
		int num6;
		// ToCell clamps both corners, so the inclusive loops below stay inside the grid even when
		// the view extends past its edges.
		this.ToCell(new Vector2(num, num3), out num5, out num6);
		int num7;
		int num8;
		this.ToCell(new Vector2(num2, num4), out num7, out num8);
		List<Cell> list = new List<Cell>();
		for (int i = num6; i <= num8; i++)
		{
			for (int j = num5; j <= num7; j++)
			{
				list.Add(this.rows[i].Entries[j]);
			}
		}
		return list;
	}
	public List<Cell> GetCellsAround(int cell_x, int cell_y, int cellsAroundMouse)
	{
		// Left and top are clamped to 0 first, and the far edge is measured 2*radius from that
		// clamped start. Near the top-left the square therefore shifts instead of shrinking: cell
		// (1, 1) with radius 3 covers columns and rows 0..6. Near the far edges the square is cut
		// instead: cell_x 500 with radius 3 gives columns 497..501.
		int num = (int)MathHelper.Clamp((float)(cell_x - cellsAroundMouse), 0f, (float)(this.Width() - 1));
		int num2 = (int)MathHelper.Clamp((float)(cell_y - cellsAroundMouse), 0f, (float)(this.Height() - 1));
		int num3 = (int)MathHelper.Clamp((float)(num + cellsAroundMouse * 2), (float)num, (float)(this.Width() - 1));
		int num4 = (int)MathHelper.Clamp((float)(num2 + cellsAroundMouse * 2), (float)num2, (float)(this.Height() - 1));
		List<Cell> list = new List<Cell>();
		for (int i = num2; i <= num4; i++)
		{
			for (int j = num; j <= num3; j++)
			{
				list.Add(this.rows[i].Entries[j]);
			}
		}
		return list;
	}
	public List<Vector2> ComputePath(Vector2 start, Vector2 end)
	{
		return null;
	}
}
