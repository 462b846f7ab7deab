/*
 * Serializable summaries of which behaviours are assigned to each hunter of a team, mapping
 * behaviour ids to strings, with enable flags at team and hunter level.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace HuntercoinME.Behaviour.SDK.Model
{
    [Serializable()]
    public class HunterBehaviourInfo
    {
        public string Name { get; set; }
        public Dictionary<Guid, string> AssignedBehaviours { get; set; }
        public bool BehavioursEnabled { get; set; }

        public HunterBehaviourInfo()
        {
            this.AssignedBehaviours = new Dictionary<Guid, string>();
        }
    }

    [Serializable()]
    public class TeamBehaviourInfo
    {
        public bool BehavioursEnabled { get; set; }
        public List<HunterBehaviourInfo> HuntersBehaviourInfo { get; set; }

        public TeamBehaviourInfo()
        {
            this.HuntersBehaviourInfo = new List<HunterBehaviourInfo>();
        }

        public HunterBehaviourInfo this[string hunterFullName]
        {
            get
            {
                // The first entry with exactly this name is returned. An unknown name gets a fresh
                // empty entry that is not added to the list, so changes made to it are not kept.
                var hunterInfo = this.HuntersBehaviourInfo.FirstOrDefault(hbi => hbi.Name == hunterFullName);
                if (hunterInfo == null)
                {
                    hunterInfo = new HunterBehaviourInfo();
                }

                return hunterInfo;
            }
        }

        public bool HasBehaviours()
        {
            // Returns true when any hunter has at least one assignment; an empty hunter list gives
            // false.
            return this.HuntersBehaviourInfo.Any(h => h.AssignedBehaviours.Count > 0);
        }
    }

}
