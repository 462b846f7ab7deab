using System.Collections.Generic;
using System.Linq;

public sealed class PendingNameUpdate
{
    private string name;
    private string fullName;
    private bool hasValue;
    private bool hasList;
    private int[] pathPoints;
    private HuntercoinNetGame.Entity.PendingName source;

    private PendingNameUpdate(HuntercoinNetGame.Entity.PendingName pendingName, string name, bool hasValue, int[] pathPoints)
    {
        this.SetSource(pendingName);
        // The full name joins the pending name and the property name with the same separator
        // string the data source uses to join resource paths.
        this.SetFullName(pendingName.name + StringTable.GetString(-1916531337) + name);
        this.SetName(name);
        this.SetHasValue(hasValue);
        // HasList follows from whether a point array was given, so it always agrees with
        // GetPathPoints.
        this.SetHasList(pathPoints != null);
        this.SetPathPoints(pathPoints);
    }

    public string GetName()
    {
        return this.name;
    }

    public void SetName(string value)
    {
        this.name = value;
    }

    public string GetFullName()
    {
        return this.fullName;
    }

    public void SetFullName(string value)
    {
        this.fullName = value;
    }

    public bool HasValue()
    {
        return this.hasValue;
    }

    private void SetHasValue(bool value)
    {
        this.hasValue = value;
    }

    public bool HasList()
    {
        return this.hasList;
    }

    private void SetHasList(bool value)
    {
        this.hasList = value;
    }

    /// <summary>
    /// True when the update carries either a list of points or a value.
    /// </summary>
    public bool HasAnyData()
    {
        return this.HasList() || this.HasValue();
    }

    public int[] GetPathPoints()
    {
        return this.pathPoints;
    }

    public void SetPathPoints(int[] value)
    {
        this.pathPoints = value;
    }

    public HuntercoinNetGame.Entity.PendingName GetSource()
    {
        return this.source;
    }

    private void SetSource(HuntercoinNetGame.Entity.PendingName value)
    {
        this.source = value;
    }

    /// <summary>
    /// Returns null when the property value is not a JSON object, or when the object has neither
    /// key. Otherwise it builds an update that carries whichever parts are present.
    /// </summary>
    public static PendingNameUpdate Create(HuntercoinNetGame.Entity.PendingName pendingName, Newtonsoft.Json.Linq.JProperty property)
    {
        Newtonsoft.Json.Linq.JObject jObject = property.Value as Newtonsoft.Json.Linq.JObject;
        if (jObject != null)
        {
            int[] array = null;
            bool flag = jObject[StringTable.GetString(-1916505880)] != null;
            bool flag2 = jObject[StringTable.GetString(-1916506820)] != null;
            if (flag2)
            {
                // Every token in the list is cast to int, so a non-numeric entry throws out of
                // Create.
                array = jObject[StringTable.GetString(-1916506820)].Select((Newtonsoft.Json.Linq.JToken token) => (int)token).ToArray<int>();
            }
            if (flag || flag2)
            {
                return new PendingNameUpdate(pendingName, property.Name, flag, array);
            }
        }
        return null;
    }

    /// <summary>
    /// Returns null when there are no path points. Otherwise the list starts at (x, y) and
    /// continues with the points read in pairs. For example, start (5,7) with [1,2,3,4,9] gives
    /// (5,7), (1,2), (3,4), and the odd trailing 9 is dropped.
    /// </summary>
    public List<HuntercoinME.Behaviour.SDK.Model.Coordinate> ToCoordinates(short x, short y)
    {
        if (this.GetPathPoints() == null)
        {
            return null;
        }
        List<HuntercoinME.Behaviour.SDK.Model.Coordinate> list = new List<HuntercoinME.Behaviour.SDK.Model.Coordinate>();
        list.Add(new HuntercoinME.Behaviour.SDK.Model.Coordinate(x, y));
        for (int i = 0; i < this.GetPathPoints().Length - 1; i += 2)
        {
            // Each int is narrowed to short, so values outside the short range do not keep their
            // value.
            HuntercoinME.Behaviour.SDK.Model.Coordinate item = new HuntercoinME.Behaviour.SDK.Model.Coordinate((short)this.GetPathPoints()[i], (short)this.GetPathPoints()[i + 1]);
            list.Add(item);
        }
        return list;
    }
}
