using Microsoft.Xna.Framework;

/// <summary>
/// Search node on the map grid; GCost is the cost so far and HCost the estimate to the goal, with
/// open and closed flags for the search lists.
/// </summary>
public sealed class PathNode
{
	public Point Position;

	public bool Visited;

	public PathNode[] Neighbours;

	public PathNode Parent;

	public bool IsOpen;

	public bool IsClosed;

	public float GCost;

	public float HCost;
}
