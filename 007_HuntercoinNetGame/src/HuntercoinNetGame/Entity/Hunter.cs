/*
 * Models one hunter of a snapshot. Parse fills the fields from a JSON token with Json.NET and
 * takes the name from the caller. The caller must also set Player, which FullName, ToString,
 * Equals, GetHashCode and the path methods all read. GetPath turns the flat Waypoints array into
 * points and runs them through LinePathBuilder. CreatePath then colors and classifies the result
 * by whether the owner is the user's player, a friendly player or another player.
 */
namespace HuntercoinNetGame.Entity
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Linq;

    public class Hunter
    {
        private const string FORMAT_HUNTER_GENERAL_WITH_LOOT = "*{0} ({2})";
        private const string FORMAT_HUNTER_GENERAL_WITHOUT_LOOT = "*{0}";
        private const string FORMAT_HUNTER_WITH_LOOT = "{0}.{1} ({2})";
        private const string FORMAT_HUNTER_WITHOUT_LOOT = "{0}.{1}";
        public Player Player;
        public string Name;
        public short x;
        public short y;
        public short fromX;
        public short fromY;
        /// <summary>
        /// Flat list of alternating x and y values, null when the JSON has none. ClientGameStatus
        /// treats any non-null value as a moving hunter.
        /// </summary>
        [JsonProperty("wp")]
        public int[] Waypoints;
        public int dir;
        public int stay_in_spawn_area;
        public float loot;
        public string extendedInfo;
        /// <summary>
        /// Built on first read and cached, so later changes to Name or Player.Name do not alter
        /// FullName.
        /// </summary>
        private string _FullName;

        public Hunter()
        {
        }

        /// <summary>
        /// Compared against the same StringTable.xd value that ComputeFullName checks for its
        /// readable form.
        /// </summary>
        public bool IsGeneral => this.Name == StringTable.xd(-1916516538);

        public bool IsTarget { get; set; }

        public bool IsOwn { get; set; }

        public string FullName
        {
            get
            {
                if (_FullName == null)
                {
                    _FullName = string.Format(StringTable.xd(-1916505766), this.Player.Name, this.Name);
                }
                return _FullName;
            }
        }

        /// <summary>
        /// The name is not read from the token, so it is set afterwards. A failing parse is logged
        /// when Log is set and yields null, which callers must check.
        /// </summary>
        public static Hunter Parse(JToken data, string hunterName)
        {
            try
            {
                Hunter hunter = JsonConvert.DeserializeObject<Hunter>(data.ToString());
                hunter.Name = hunterName;
                return hunter;
            }
            catch (Exception exception)
            {
                MainGame.Log?.Error(StringTable.xd(-1916506019), exception);
                return null;
            }
        }

        public override string ToString()
        {
            return string.Format(StringTable.xd(-1916525321), this.Player.Name, this.Name, this.Player.value);
        }

        /// <summary>
        /// Only a readable name for a general uses a different format; every other case uses the
        /// same format as FullName.
        /// </summary>
        public static string ComputeFullName(string playerName, string hunterName, bool readable)
        {
            if (readable)
            {
                if (hunterName == StringTable.xd(-1916516538))
                {
                    return string.Format(StringTable.xd(-1916506008), playerName, hunterName);
                }
                return string.Format(StringTable.xd(-1916505766), playerName, hunterName);
            }
            return string.Format(StringTable.xd(-1916505766), playerName, hunterName);
        }

        /// <summary>
        /// Equality uses hunter name and player name only, so hunters from different snapshots
        /// compare equal, and GetHashCode follows it for the GroupBy in CheckForHostileHunters.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is Hunter hunter))
            {
                return false;
            }
            return (this.Name == hunter.Name) && (this.Player.Name == hunter.Player.Name);
        }

        public override int GetHashCode()
        {
            return (this.Name + "." + this.Player.Name).GetHashCode();
        }

        /// <summary>
        /// The current position comes first, then one point per x,y pair. For x,y = (4,5) and
        /// Waypoints [6,5,8,7], the points are (4,5), (6,5), (8,7). Returns null when there are no
        /// waypoints.
        /// </summary>
        public PathVisualizer GetPath(HuntGrid map, LinePathBuilder postPathProcessor, string pathPrefix)
        {
            if (Waypoints != null)
            {
                Vector2[] source = new Vector2[1 + (Waypoints.Length / 2)];
                source[0] = new Vector2(x, y);
                // Stops before the last index, so an odd trailing value is ignored, matching the
                // array size taken from Length / 2.
                for (int i = 0; i < (Waypoints.Length - 1); i += 2)
                {
                    source[1 + (i / 2)] = new Vector2(Waypoints[i], Waypoints[i + 1]);
                }
                // The start passed to BuildPath is fromX, fromY, given separately from the point
                // list.
                StepPath postProcessedPath = postPathProcessor.BuildPath(new Vector2(fromX, fromY), source.ToList(), StepPath.PathMode.StartInStandardVersion);
                // The path name is the prefix followed by FullName, or FullName alone.
                return this.CreatePath((pathPrefix != null) ? (pathPrefix + this.FullName) : this.FullName, postProcessedPath);
            }
            return null;
        }

        /// <summary>
        /// Despite its name, pathPrefix holds the whole label. Own and friendly paths also set
        /// extendedInfo from the step count, one less than the number of points, so 4 points give
        /// 3. Other players' paths leave extendedInfo unchanged and are tagged PendingTarget.
        /// </summary>
        private PathVisualizer CreatePath(string pathPrefix, StepPath path)
        {
            Color color;
            PathVisualizer.PathViewMode designation;
            if (this.Player.IsOwnPlayer)
            {
                color = Color.LightGreen;
                this.extendedInfo = string.Format(StringTable.xd(-1916506013), path.Points.Count - 1);
                designation = PathVisualizer.PathViewMode.UserHunter;
            }
            else if (this.Player.IsFriendlyPlayer)
            {
                color = Color.ForestGreen;
                this.extendedInfo = string.Format(StringTable.xd(-1916506013), path.Points.Count - 1);
                designation = PathVisualizer.PathViewMode.FriendlyPlayerHunters;
            }
            else
            {
                color = Color.Aqua;
                designation = PathVisualizer.PathViewMode.PendingTarget;
            }
            return new PathVisualizer(pathPrefix, path, color, 2f, true, designation);
        }

        /// <summary>
        /// Returns the text after the last dot, so a.b.c gives c; null when there is no dot or the
        /// dot is the first character.
        /// </summary>
        public static string GetHunterName(string hunterFullName)
        {
            int num = hunterFullName.LastIndexOf('.');
            if (num <= 0)
            {
                return null;
            }
            return hunterFullName.Substring(num + 1);
        }
    }
}
