/*
 * A list of target hunters that is parsed from, and formatted back to, a comma-separated string of
 * names. Parse keeps each name that the service finds, either as any hunter or as one of the
 * player's own hunters. Names that are not found are logged and dropped.
 */
using System;
using System.Collections.Generic;
using HuntercoinME.Behaviour.SDK.Model;

namespace HuntercoinME.Behaviour.SDK
{
    public class BehaviourTargetList : List<TargetHunter>
    {
        public static BehaviourTargetList Parse(IGameBehaviourService behaviourService, string hunterList)
        {
            var targetList = new BehaviourTargetList();

            // A null list gives an empty result, but an empty string splits into one empty name,
            // which is then looked up.
            if (hunterList == null)
            {
                return targetList;
            }

            try
            {
                // Names are not trimmed, so "a, b" looks up " b" with its leading space.
                var hunters = hunterList.Split(',');

                foreach (var hunterName in hunters)
                {
                    var exists = behaviourService.FindHunter(null, hunterName) != null || behaviourService.FindMyHunter(hunterName) != null;

                    if (exists)
                    {
                        targetList.Add(new TargetHunter(hunterName));
                    }
                    else
                    {
                        behaviourService.LogDebug("BehaviourTargetList Parse error: cannot add the hunter {0}: hunter not found", hunterName);
                    }
                }

                return targetList;
            }
            catch (Exception)
            {
                // Any exception raised during lookup is replaced by a generic Exception carrying
                // the raw list text; the original exception is not kept.
                throw new Exception("BehaviourTargetList Parse error: Invalid hunter list (" + hunterList + ")");
            }
        }

        public override string ToString()
        {
            // Joins the elements with commas, using each TargetHunter's ToString.
            return string.Join(",", this);
        }
    }
}
