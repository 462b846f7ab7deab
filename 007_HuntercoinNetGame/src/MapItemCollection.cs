using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using HuntercoinNetGame.Entity;
using Newtonsoft.Json.Linq;
using HuntercoinMithrilEdition;
using Properties = HuntercoinMithrilEdition.Properties;

/// <summary>
/// Named list of paths and markers; each item name holds at most one path and at most one marker
/// added through AddPath and AddMarker.
/// </summary>
public sealed class MapItemCollection
{
    private string name;

    private List<MapItem> items;

    public MapItemCollection(string name)
    {
        SetName(name);
        SetItemList(new List<MapItem>());
    }

    public string GetName() => name;
    public void SetName(string name) => this.name = name;

    private List<MapItem> GetItemList() => items;
    private void SetItemList(List<MapItem> items) => this.items = items;

    public PathItem AddPath(string playerFullname, Vector2 fromPosition, List<Vector2> points, ItemState state)
    {
        string finalPlayerFullname = playerFullname;

        // Any earlier path with the same name is dropped first, so adding again replaces it. If
        // there is none, Remove is given null and changes nothing.
        GetItemList().Remove(GetItemList().OfType<PathItem>().FirstOrDefault(x => x.Name == finalPlayerFullname));

        var newPath = new PathItem(this.GetName(), finalPlayerFullname, fromPosition, points, state);

        this.GetItemList().Add(newPath);

        return newPath;
    }

    public MarkerItem AddMarker(string playerFullname, ItemState state)
    {
        string finalPlayerFullName = playerFullname;

        // Same replace rule as for paths, applied only to markers, so a name can still have both a
        // path and a marker.
        GetItemList().Remove(GetItemList().OfType<MarkerItem>().FirstOrDefault(x => x.Name == finalPlayerFullName));

        var newMarker = new MarkerItem(this.GetName(), finalPlayerFullName, state);

        this.GetItemList().Add(newMarker);

        return newMarker;
    }

    public void Clear()
    {
        GetItemList().Clear();
    }

    public List<MapItem> RemoveItemsByName(string itemName)
    {
        // The matches are copied before removal, so the caller gets back exactly what was taken
        // out.
        var removedItems = GetItemList().Where(x => x.Name == itemName).ToList();

        GetItemList().RemoveAll(x => x.Name == itemName);

        return removedItems;
    }

    public List<MapItem> RemovePathsByName(string itemName)
    {
        var removedPaths = GetItemList().Where(x => x.Name == itemName && x is PathItem).ToList();

        GetItemList().RemoveAll(x => x.Name == itemName && x is PathItem);

        return removedPaths;
    }

    /// <summary>
    /// Returns null when the item was not in the list, so callers can tell a real removal from a
    /// no-op.
    /// </summary>
    public MapItem RemoveItem(MapItem item)
    {
        if (!GetItemList().Remove(item))
        {
            return null;
        }

        return item;
    }

    public List<PathItem> GetPaths()
    {
        return GetItemList().OfType<PathItem>().ToList();
    }

    public List<MarkerItem> GetMarkers()
    {
        return GetItemList().OfType<MarkerItem>().ToList();
    }

    /// <summary>
    /// Returns the live list, not a copy; changes made by the caller change this collection.
    /// </summary>
    public List<MapItem> GetAllItems()
    {
        return GetItemList();
    }

    /// <summary>
    /// Builds one JSON object: an optional id, then one sub-object per item name, with names in
    /// sorted order so the output is stable.
    /// </summary>
    public JObject ToJson(string guid)
    {
        var serializedItems = new JTokenWriter();

        serializedItems.WriteStartObject();

        // The id property is written only when a non-empty guid is given.
        if (!string.IsNullOrEmpty(guid))
        {
            serializedItems.WritePropertyName(JSONKeyNamesMe.botManagerId);
            serializedItems.WriteValue(guid);
        }

        var itemsGroupedByName = GetItemList().GroupBy(item => item.Name).OrderBy(group => group.Key).ToList();

        for (var i = 0; i < itemsGroupedByName.Count; i++)
        {
            var itemGroup = itemsGroupedByName[i];

            serializedItems.WritePropertyName(itemGroup.Key);
            serializedItems.WriteStartObject();

            foreach (var item in itemGroup)
            {
                if (item is PathItem)
                {
                    var path = (PathItem)item;

                    serializedItems.WritePropertyName(JSONKeyNamesMe.botManagerPath);
                    {
                        serializedItems.WriteStartArray();

                        // Starts at index 1, so the first point, the path's starting cell, is left
                        // out. Points (3,4),(4,5),(5,5) become the flat array [4,5,5,5]; casting
                        // to int drops any fraction.
                        for (var j = 1; j < path.points.Count; j++)
                        {
                            serializedItems.WriteValue((int) path.points[j].X);
                            serializedItems.WriteValue((int) path.points[j].Y);
                        }

                        serializedItems.WriteEndArray();
                    }
                }
                else if (item is MarkerItem)
                {
                    // A marker is written as just a true flag under its key; it carries no
                    // coordinates.
                    serializedItems.WritePropertyName(JSONKeyNamesMe.botManagerPathIntraMaps);
                    serializedItems.WriteValue(true);
                }
            }

            serializedItems.WriteEndObject();
        }
        serializedItems.WriteEndObject();

        return (JObject)serializedItems.Token;
    }

    /// <summary>
    /// A path of map cells, with a progress step counter and the endpoints of the original path and
    /// of each extension.
    /// </summary>
    public sealed class PathItem : MapItem
    {
        public List<Vector2> points;
        public List<Vector2> endpoints;
        public bool isExtended;
        public Vector2 lastMovement;

        private int step;

        public PathItem(string ownerName, string name, Vector2 fromPosition, List<Vector2> points, ItemState state) : base(ownerName, name, state)
        {
            this.points = points != null ? new List<Vector2>(points) : new List<Vector2>();

            this.endpoints = new List<Vector2>();

            if (points != null)
            {
                // Holds the first and last point of the starting path; each Extend adds one more
                // end.
                this.endpoints.Add(points.First());
                this.endpoints.Add(points.Last());
            }

            this.SetStep(0);

            this.lastMovement = fromPosition;
            this.isExtended = false;
        }

        public int GetStep()
        {
            return step;
        }

        public void SetStep(int step)
        {
            this.step = step;
        }

        /// <summary>
        /// Appends a further leg to the path. A null leg is ignored and leaves isExtended
        /// unchanged.
        /// </summary>
        public void Extend(List<Vector2> points)
        {
            if (points != null)
            {
                this.points.AddRange(points);
                this.endpoints.Add(points.Last());

                this.isExtended = true;
            }
        }

        public override string ToString()
        {
            // The state is shown as its first letter (Q, P or A), and progress as step out of
            // Count-1, since the first point is the start and not a move.
            return string.Format(Properties.Resources.botManagerPlayerInterMapOutput,
                state.ToString()[0],
                Hunter.ComputeFullName(GetOwnerName(), Name, true),
                GetStep(),
                (points.Count - 1));
        }
    }

    public sealed class MarkerItem : MapItem
    {
        public MarkerItem(string ownerName, string name, ItemState state) : base(ownerName, name, state)
        {
        }

        public override string ToString()
        {
            return string.Format(Properties.Resources.botManagerPlayerIntraMapOutput, state.ToString()[0], Hunter.ComputeFullName(GetOwnerName(), Name, true));
        }
    }

    public abstract class MapItem
    {
        public string Name;

        public ItemState state;

        private string ownerName;

        public MapItem(string ownerName, string name, ItemState state)
        {
            this.SetOwnerName(ownerName);
            this.Name = name;
            this.state = state;
        }

        public string GetOwnerName()
        {
            return ownerName;
        }

        public void SetOwnerName(string ownerName)
        {
            this.ownerName = ownerName;
        }

        public string GetFullName()
        {
            return Hunter.ComputeFullName(GetOwnerName(), Name, false);
        }
    }

    public enum ItemState
    {
        Queued, Pending, Accepted
    }
}
