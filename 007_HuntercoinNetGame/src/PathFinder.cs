using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

/// <summary>
/// A* search over walkable cells with 8-way movement, where every step, including a diagonal one,
/// costs 1.
/// </summary>
public sealed class PathFinder
{
    private PathNode[,] listGraph;

    private int mapWidth;
    private int mapHeight;

    private HuntGrid huntGrid;

    private List<PathNode> openList = new List<PathNode>();
    private List<PathNode> closedList = new List<PathNode>();

    public PathFinder(HuntGrid huntGrid)
    {
        this.huntGrid = huntGrid;

        this.mapWidth = huntGrid.Width();
        this.mapHeight = huntGrid.Height();

        InitGrid();
    }

    // get the distance between the points
    // based on the Chebyshev distance
    private float GetDistance(Point end, Point marker)
    {
        // Chebyshev distance matches the cost of 1 per diagonal step. For (0,0) to (3,5), it is 5.
        return MathHelper.Max(Math.Abs(end.X - marker.X), Math.Abs(end.Y - marker.Y));
    }

    private void InitGrid()
    {
        listGraph = new PathNode[mapWidth, mapHeight];

        // Set up a default node grid
        for (short x = 0; x < mapWidth; x++)
        {
            for (short y = 0; y < mapHeight; y++)
            {
                var node = new PathNode();

                node.Position = new Point(x, y);

                // Only cells whose flag is set get a node, and all other grid entries stay null,
                // so they can never be part of a path.
                node.IsWalkable = huntGrid.GetCell(x, y).IsWalkable;

                if (node.IsWalkable)
                {
                    node.Neighbours = new PathNode[8];

                    listGraph[x, y] = node;
                }
            }
        }

        // Now work out the adjacency
        for (var x = 0; x < mapWidth; x++)
        {
            for (var y = 0; y < mapHeight; y++)
            {
                var node = listGraph[x, y];
                if (node == null || !node.IsWalkable) continue;

                // The order sets the Neighbours slots: up, down, left, right, then the four
                // diagonals.
                var locations = new [] {
                    new Point(x, y - 1),
                    new Point(x, y + 1),
                    new Point(x - 1, y),
                    new Point(x + 1, y),
                    new Point(x + 1, y + 1),
                    new Point(x + 1, y - 1),
                    new Point(x - 1, y + 1),
                    new Point(x - 1, y - 1)
                };

                for (var c = 0; c < locations.Length; c++)
                {
                    var currLocation = locations[c];

                    // Neighbours off the map edge are skipped, so their slots stay null.
                    if (currLocation.X < 0 || currLocation.X > mapWidth - 1
                        || currLocation.Y < 0 || currLocation.Y > mapHeight - 1) continue;

                    var currNode = listGraph[currLocation.X, currLocation.Y];
                    if (currNode != null && currNode.IsWalkable)
                    {
                        node.Neighbours[c] = currNode;
                    }
                }
            }
        }
    }

    // Reset all calculated values
    private void ResetGrid()
    {
        openList.Clear();
        closedList.Clear();

        for (int x = 0; x < mapWidth; x++)
        {
            for (int y = 0; y < mapHeight; y++)
            {
                var n = listGraph[x, y];
                
                if (n != null)
                {
                    n.IsOpen = false;
                    n.IsClosed = false;
                    // Reset to MaxValue before each search so no cost is carried over from a
                    // previous search.
                    n.TravelledCost = float.MaxValue;
                    n.TotalCost = float.MaxValue;
                }
            }
        }
    }

    private List<Vector2> BuildPath(PathNode start, PathNode end) {
        // Parents are followed from the end back to the start, and the start node itself is not
        // added. The result therefore runs from the first step to the end: (0,0) to (2,2) gives
        // [(1,1),(2,2)].
        closedList.Add(end);

        PathNode node = end.Parent;
        while (node != start)
        {
            closedList.Add(node);
            node = node.Parent;
        }

        var path = new List<Vector2>(); // we'll have the path ordered from start to end
        for (int i = closedList.Count - 1; i >= 0; i--)
        {
            path.Add(new Vector2(closedList[i].Position.X, closedList[i].Position.Y));
        }
        return path;
    }

    private PathNode ComputeLowestCost()
    {
        // Picks the open node with the lowest TotalCost, the total estimate; on a tie, the earliest
        // one in the list wins.
        var best = openList[0];
        var min = float.MaxValue;

        for (var i = 0; i < openList.Count; i++)
        {
            // go through all nodes in the openList to find the one
            // that has the lowest total cost
            if (openList[i].TotalCost < min)
            {
                best = openList[i];
                min = best.TotalCost;
            }
        }
        return best;
    }

    public List<Vector2> FindPath(Point start, Point end) {
        // Start and end being the same returns an empty path, just like the no-path case below.
        if (start == end) return new List<Vector2>();

        ResetGrid();

        PathNode startNode = listGraph[start.X, start.Y];
        PathNode endNode = listGraph[end.X, end.Y];
        
        startNode.IsOpen = true;
        // TotalCost holds the total estimate and TravelledCost holds the distance travelled, so the
        // start gets distance so far 0 and total estimate equal to its distance to the end.
        startNode.TotalCost = GetDistance(start, end);
        startNode.TravelledCost = 0;

        openList.Add(startNode);
        
        while (openList.Count > 0)
        {
            // get the square with the lowest total cost
            var node = ComputeLowestCost();

            if (node == null) break;

            // reached our destination
            if (node == endNode) {
                return BuildPath(startNode, endNode);
            }

            for (var i = 0; i < node.Neighbours.Length; i++)
            {
                var neighbor = node.Neighbours[i];

                if (neighbor == null || !neighbor.IsWalkable) continue;

                // Every neighbour is one step away, including diagonal ones.
                var distanceTraveled = node.TravelledCost + 1;

                var distanceToTarget = GetDistance(neighbor.Position, end);

                if (!neighbor.IsOpen && !neighbor.IsClosed)
                {
                    // never checked this node before
                    // give it a score, it's now reachable
                    neighbor.TravelledCost = distanceTraveled;

                    //Total distance
                    neighbor.TotalCost = distanceTraveled + distanceToTarget;

                    //vous venez d'où ... 
                    neighbor.Parent = node;

                    // add it to the open list to examine it piece by piece
                    neighbor.IsOpen = true;

                    openList.Add(neighbor);
                }
                else if (neighbor.IsOpen || neighbor.IsClosed)
                {
                    // already checked, so just update score
                    if (neighbor.TravelledCost > distanceTraveled)
                    {
                        neighbor.TravelledCost = distanceTraveled;
                        neighbor.TotalCost = distanceTraveled + distanceToTarget;
                        neighbor.Parent = node;
                    }
                }
            }

            // close off our current square, cause we don't need it any more
            openList.Remove(node);
            node.IsClosed = true;
        }
        // no path could be found
        return new List<Vector2>();
    }
}
