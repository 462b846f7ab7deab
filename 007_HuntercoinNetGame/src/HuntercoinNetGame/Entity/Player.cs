/*
 * Builds a Player from one JProperty of a game-state reply. The property name is the player's
 * name, and its value object holds a fixed set of scalar fields plus numerically named children.
 * Each of those children is parsed into a Hunter linked back to the player. GetPlayerName and
 * FindHunter find a hunter from a full name in which everything before the last '.' is the player
 * name. IsOwnPlayer and IsFriendlyPlayer only report whether their detail objects are set.
 */
namespace HuntercoinNetGame.Entity
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class Player
    {
        public Player()
        {
        }

        public static Player Parse(JToken data)
        {
            // Maps each known key to a case number for the switch below; any other key is
            // considered for hunter parsing.
            Dictionary<string, int> dictionary = new Dictionary<string, int>(6);
            dictionary.Add("color", 0);
            dictionary.Add("value", 1);
            dictionary.Add("address", 2);
            dictionary.Add("msg", 3);
            dictionary.Add("msg_block", 4);
            dictionary.Add("poison", 5);
            // data must be a JProperty; its name becomes the player name straight away.
            JProperty property = data as JProperty;
            Player player = new Player();
            player.Name = property.Name;
            player.Hunters = new List<Hunter>();
            foreach (JToken token in property.Value.Children<JProperty>())
            {
                JProperty property2 = (JProperty) token;
                int num;
                if (dictionary.TryGetValue(property2.Name, out num))
                {
                    switch (num)
                    {
                        case 0:
                            player.color = property2.Value.Value<byte>();
                            break;

                        case 1:
                            player.value = property2.Value.Value<float>();
                            break;

                        case 2:
                            player.address = property2.Value.Value<string>();
                            break;

                        case 3:
                            player.msg = property2.Value.Value<string>();
                            break;

                        case 4:
                            player.msg_block = property2.Value.Value<int>();
                            break;

                        case 5:
                            player.poison = property2.Value.Value<int>();
                            break;
                    }
                    // Known keys stop here, so a scalar field is never also parsed as a hunter.
                    continue;
                }
                int num2 = 0;
                try
                {
                    // Only keys that parse as an int become hunters, e.g. a key "3" yields a
                    // hunter named "3"; other unknown keys are ignored.
                    if (int.TryParse(property2.Name, out num2))
                    {
                        Hunter item = Hunter.Parse(property2.Value, property2.Name);
                        item.Player = player;
                        player.Hunters.Add(item);
                    }
                }
                catch (Exception exception)
                {
                    // A hunter that fails to parse is logged and left out, and the rest of the
                    // player is still returned.
                    MainGame.Log.Error(StringTable.xd(-1916506642), exception);
                }
            }
            return player;
        }

        public override string ToString()
        {
            // Hunters must be set, as Parse does, because the loot of every hunter is summed from
            // it.
            return string.Format(StringTable.xd(-1916506633), new object[] { this.Name, Enumerable.Sum<Hunter>(this.Hunters, h => h.loot) });
        }

        /// <summary>
        /// Splits at the last dot: "abc.2" gives "abc", while "abc" (no dot) and ".2" (dot at index
        /// 0) give null.
        /// </summary>
        public static string GetPlayerName(string hunterFullName)
        {
            if (hunterFullName == null)
            {
                return null;
            }
            int index = hunterFullName.LastIndexOf('.');
            if (index <= 0)
            {
                return null;
            }
            return hunterFullName.Substring(0, index);
        }

        public static Hunter FindHunter(List<Player> players, string fullName)
        {
            if (fullName == null)
            {
                return null;
            }
            // A full name starting with this prefix is rewritten before lookup, by dropping its
            // first character and appending a fixed suffix.
            if (fullName.StartsWith(StringTable.xd(-1916516638)))
            {
                fullName = fullName.Substring(1) + StringTable.xd(-1916521654);
            }
            // Matches the player whose Name equals the part before the last dot; the first match
            // wins.
            Player p = Enumerable.FirstOrDefault<Player>(players, c => c.Name == GetPlayerName(fullName));
            if (p != null)
            {
                string hunterName = Hunter.GetHunterName(fullName);
                // The hunter part is taken from the same full name by Hunter.GetHunterName and
                // matched against that player's hunters only.
                return Enumerable.FirstOrDefault<Hunter>(p.Hunters, c => c.Name == hunterName);
            }
            return null;
        }

        public string Name;
        public byte color;
        public float value;
        public string address;
        public string msg;
        public int msg_block;
        public int poison;
        public Name OwnPlayerDetail;
        public List<Hunter> Hunters;
        public bool IsOwnPlayer
        {
            get
            {
                return (this.OwnPlayerDetail != null);
            }
        }

        public FriendlyPlayerDetail FriendlyPlayerDetail { get; set; }
        public bool IsFriendlyPlayer
        {
            get
            {
                return (this.FriendlyPlayerDetail != null);
            }
        }

        public bool HasPendingTransaction { get; set; }

        public const int MAX_NAME_LENGTH = 10;
    }
}
