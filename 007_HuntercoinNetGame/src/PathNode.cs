using Microsoft.Xna.Framework;

/// <summary>
/// Search node on the map grid; TravelledCost is the cost so far and TotalCost that cost plus the
/// estimate to the goal, with open and closed flags for the search lists.
/// </summary>
public sealed class PathNode
{
	public Point Position;

	public bool IsWalkable;

	public PathNode[] Neighbours;

	public PathNode Parent;

	public bool IsOpen;

	public bool IsClosed;

	public float TotalCost;

	public float TravelledCost;
}
