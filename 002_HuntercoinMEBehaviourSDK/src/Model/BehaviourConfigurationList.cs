/*
 * Turns a comma-separated string of configuration ids into the matching configurations from the
 * behaviour service, and ToString writes a list back as comma-joined ids. Parse logs and skips
 * segments that are not valid Guids or are not found, so the result can be shorter than the input.
 * For example, "a,,b" with both ids found gives two items, because the empty middle segment fails
 * to parse. A null string gives an empty list. An empty string also gives an empty list, after one
 * logged parse failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace HuntercoinME.Behaviour.SDK.Model
{
    public class BehaviourConfigurationList : List<BehaviourConfiguration>
    {
        public static BehaviourConfigurationList Parse(IGameBehaviourService behaviourService, string configurationList)
        {
            var result = new BehaviourConfigurationList();

            if (configurationList == null) return result;

            string[] configurationIds;

            try
            {
                configurationIds = configurationList.Split(',');

                foreach (string id in configurationIds)
                {
                    Guid configurationId;

                    if (Guid.TryParse(id, out configurationId))
                    {
                        var configuration = behaviourService.GetConfiguration(configurationId);
                        if (configuration != null) result.Add(configuration);
                        else behaviourService.LogDebug("BehaviourConfigurationList Parse error: cannot add a configuration, id {0} not found", configurationId);
                    }
                    else
                    {
                        // failed interpretation of configurationId string
                        behaviourService.LogDebug("BehaviourConfigurationList Parse error: Invalid configurationList string ({0})", configurationList);
                    }
                }

                return result;
            }
            catch (Exception)
            {
                // Any exception raised during parsing or lookup is replaced by a new Exception
                // whose message carries the whole input string.
                throw new Exception("BehaviourConfigurationList Parse error: Invalid configurationList (" + configurationList + ")");
            }
        }

        public override string ToString()
        {
            return String.Join(",", this.Select(c => c.Id.ToString()));
        }
    }
}
