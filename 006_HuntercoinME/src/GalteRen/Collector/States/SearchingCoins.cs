/*
 * Collector state that harvests loot around the target area. Each pass it leaves for the bank when
 * loot is full and clears TargetLoots once any listed cell shows no loot. It rebuilds a greedy
 * nearest-first route when needed, and fires OutOfTargetArea or CoinAreaHarvested when the route
 * is empty. A new route is sent as waypoints and recorded as the current task, while an unchanged
 * route only refreshes the task's TargetLoots entry. TargetLoots lives on the Collector between
 * passes, which is how harvested cells are detected.
 */
using HuntercoinME.Behaviour.SDK;
using HuntercoinME.Behaviour.SDK.Model;
using System.Collections.Generic;
using System.Linq;

namespace HuntercoinME.GalteRen.Collector.States
{
    public class SearchingCoins : HunterBehaviourState<HuntercoinME.GalteRen.Collector.Collector, Triggers>
    {
        public override void ComputeStateLogic(HuntercoinME.GalteRen.Collector.Collector context, bool isReentry)
        {
            if (!context.CanMove)
            {
                return;
            }

            if (context.HasReachedMaxLoot())
            {
                context.GameBehaviourService.LogDebug("Max loot reached. Current loot: {0} (max {1})", context.AutomatedHunter.Loot, context.MaxLoot);
                context.Trigger(Triggers.ReachedMaximumLoot);
                return;
            }

            #region Process Harvested Loot (if any)

            if (context.TargetLoots.Count > 0)
            {
                // A target counts as harvested when its cell now holds zero loot. If even one
                // target is harvested, the whole list is dropped below, which forces a rebuild.
                CoordinateList harvestedLoots = new CoordinateList(context.TargetLoots.Where(l => context.CurrentGameState.GetAt(l).LootValue == 0).ToList());
                
                if (harvestedLoots.Count > 0)
                {
                    if (harvestedLoots.Contains(context.CurrentHunterPosition) && // Loot is at the same location as hunter
                        context.PreviousGameState.Height < context.CurrentGameState.Height) // And the post state has more "height" than the current one
                    {
                        var amountLooted = context.PreviousGameState.GetAt(context.CurrentHunterPosition).LootValue;
                        // Splits the previous cell value evenly among the hunters now on the cell;
                        // e.g. 10 coins shared by 2 hunters logs 5 each. The figure is only
                        // logged.
                        var hunterLootAmount = amountLooted / context.CurrentGameState.GetAt(context.CurrentHunterPosition).Hunters.Count;

                        context.GameBehaviourService.LogDebug("Coin Collected: {0} on {1}", hunterLootAmount, amountLooted);
                    }
                    else
                    {
                        context.GameBehaviourService.LogDebug("Found {0} invalid loots: {1}", harvestedLoots.Count, harvestedLoots.ToString());
                    }

                    // Either way (success or fail) clear the target loot as they were somehow removed
                    context.TargetLoots.Clear();
                }
            }
            #endregion
            
            #region Find next coins and assign movement.
            
            // A route that is non-empty, has a destination, and whose destination is 2 or more
            // away is kept as it is, so the route is rebuilt only under these three conditions.
            if (context.CurrentDestination == Coordinate.Null || // No destination, find one
                context.TargetLoots.Count == 0 /* All targets loot has been harvested, find the next spot*/ ||
                context.CurrentHunterPosition.Distance(context.CurrentDestination) < 2 /* The loots are too hard to reach because they're just around, make them count!*/)
            {
                context.TargetLoots = CollectLoot(context, referenceCoordinate: context.TargetArea);
            }

            #endregion


            #region Target search - If no "loot" found then we need quickly return back the target area 
            // TargetLoots can only be empty here if the rebuild above found no loot within
            // MaxDistanceFromTargetArea of TargetArea.
            if (context.TargetLoots.Count == 0)
            {
                // Range is checked first, so a hunter that drifted away goes back before the area
                // is declared harvested.
                if (!context.IsInTargetAreaRange())
                {
                    context.GameBehaviourService.LogDebug("Out of target area");
                    context.Trigger(Triggers.OutOfTargetArea);
                    return;
                }
                
                context.GameBehaviourService.LogDebug("No loot found in range({0}) TargetArea:{1}, Position:{2}, wait...", context.MaxDistanceFromTargetArea, context.TargetArea, context.AutomatedHunter.NextPosition);

                context.Trigger(Triggers.CoinAreaHarvested);
                return;
            }
            #endregion
      
            #region Update waypoints if new routes were found
            // A rebuilt route whose coordinates match the current waypoints issues no new move
            // order.
            if (context.AutomatedHunter.CurrentWaypoints == null || !context.AutomatedHunter.CurrentWaypoints.SameCoordinatesAs(context.TargetLoots))
            {
                context.GameBehaviourService.MoveTo(
                    context.AutomatedHunter.Name, 
                    context.TargetLoots); 

                context.GameBehaviourService.LogDebug("{0} loot found around ({1})", context.TargetLoots.Count, context.TargetLoots.ToString());

                context.SetCurrentTask(Triggers.SearchCoins, new Dictionary<string, object> { { "TargetLoots", context.TargetLoots }}, BehaviourTaskFlags.RemoveOnNextLogic);
            }
            else
            {
                context.GameBehaviourService.LogDebug("Still collecting previous targets");
                context.CurrentTask["TargetLoots"] = context.TargetLoots;
            }
            #endregion
        }

        /// <summary>
        /// Builds a greedy path: loot is filtered by distance from the target area, but ordering
        /// starts from the hunter's next position, and each pick becomes the reference for the
        /// next. From (0,0) with loot at (3,0) and (1,0), the order is (1,0) then (3,0). Each pick
        /// is removed from the candidates, so the loop runs once per loot.
        /// </summary>
        private CoordinateList CollectLoot(HuntercoinME.GalteRen.Collector.Collector context, Coordinate referenceCoordinate)
        {
            var foundLootList = new CoordinateList();

            var lootInRange = GetLootInRange(context, referenceCoordinate, context.MaxDistanceFromTargetArea);

            // Reassigning the parameter moves the reference from the area centre to where the
            // hunter will be next.
            referenceCoordinate = context.AutomatedHunter.NextPosition;

            while (lootInRange.Count > 0)
            {
                var lootInRangeList = lootInRange; // ReSharper fix - https://youtrack.jetbrains.net/issue/RSRP-428520
                var foundLoot = lootInRangeList
                    .OrderBy(l => l.Coordinate.Distance(referenceCoordinate))
                        .ThenByDescending(l => l.Amount) // We don't want to take a higher loot if it's further away, but if it's equally close than we check for it.
                        .First();

                referenceCoordinate = foundLoot.Coordinate;

                lootInRange.Remove(foundLoot); // remove the coordinate from our list to search

                foundLootList.Add(referenceCoordinate); // Add the new coordinate to our list of point to reach
            }

            return foundLootList;
        }

        /// <summary>
        /// Returns every loot whose distance to referencePosition is at most radius, inclusive.
        /// </summary>
        private List<Loot> GetLootInRange(HuntercoinME.GalteRen.Collector.Collector context, Coordinate referencePosition, int radius)
        {
            return
                context.CurrentGameState.Loots.Select(loot => new { loot, distance = loot.Coordinate.Distance(referencePosition) })
                    .Where(b => b.distance <= radius)
                    .Select(b => b.loot)
                    .ToList();
        }
    }
}
