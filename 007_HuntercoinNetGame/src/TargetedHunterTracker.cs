using System.Collections.Generic;
using System.Linq;
using HuntercoinNetGame.Entity;
using Microsoft.Xna.Framework;
using Mithril.Core.EventAggregator;

/// <summary>
/// The other players' hunters the user targets. A target marks its cell for its team, draws its
/// route under TargetedHunter.PATH_PREFIX while ShowPath is set, and is announced with
/// TargetedHunterAddedEvent when added and TargetedHunterRemovedEvent when dropped.
/// </summary>
public sealed class TargetedHunterTracker
{
    private IPublishers publishers = EventAggregator.Default;
    private HuntGrid grid;
    private PathOverlayComponent pathOverlay;
    private LinePathBuilder pathFinder;
    private List<TargetedHunter> targets = new List<TargetedHunter>();

    public TargetedHunterTracker(HuntGrid grid, PathOverlayComponent pathOverlay, PendingNameSyncer pendingNames)
    {
        this.grid = grid;
        this.pathOverlay = pathOverlay;
        this.pathFinder = new LinePathBuilder(grid);
    }

    public IEnumerable<TargetedHunter> GetTargets()
    {
        return targets;
    }

    public TargetedHunter FindByName(string fullName)
    {
        return targets.FirstOrDefault(target => target.Hunter.FullName == fullName);
    }

    /// <summary>
    /// A hunter that is already a target stays as it is.
    /// </summary>
    public void AddTarget(Hunter hunter)
    {
        if (targets.Any(target => target.Hunter.Equals(hunter)))
        {
            return;
        }
        TargetedHunter target = new TargetedHunter(hunter, true, Color.Aqua);
        targets.Add(target);
        MarkCell(target);
        UpdateShowPath(target);
        publishers.Publish(new TargetedHunterAddedEvent(this, target));
    }

    public void RemoveTarget(Hunter hunter)
    {
        TargetedHunter target = targets.FirstOrDefault(t => t.Hunter.Equals(hunter));
        if (target == null)
        {
            return;
        }
        targets.Remove(target);
        pathOverlay.RemovePathsNamed(TargetedHunter.PATH_PREFIX + target.Hunter.FullName);
        // The cell stays marked for the targets still on it.
        Cell cell = grid.GetCell(target.Hunter.x, target.Hunter.y);
        cell.IsTargeted = false;
        for (int i = 0; i < cell.TargetTeams.Length; i++)
        {
            cell.TargetTeams[i] = false;
        }
        foreach (TargetedHunter other in targets.Where(t => t.Hunter.x == target.Hunter.x && t.Hunter.y == target.Hunter.y))
        {
            MarkCell(other);
        }
        publishers.Publish(new TargetedHunterRemovedEvent(this, target));
    }

    /// <summary>
    /// Runs with each snapshot, after the cells were reset: targets whose hunter is gone are
    /// dropped, the others take the new hunter, mark its cell and redraw their route. The drops are
    /// announced last, so handlers see the cells already marked.
    /// </summary>
    public void Refresh(GameStateManager.GameSnapshot snapshot)
    {
        List<TargetedHunter> dropped = new List<TargetedHunter>();
        foreach (TargetedHunter target in targets.ToList())
        {
            string fullName = target.Hunter.FullName;
            Hunter hunter = snapshot.Players.SelectMany(player => player.Hunters).FirstOrDefault(h => h.Equals(target.Hunter));
            if (hunter == null)
            {
                targets.Remove(target);
                pathOverlay.RemovePathsNamed(TargetedHunter.PATH_PREFIX + fullName);
                dropped.Add(target);
                continue;
            }
            target.UpdateHunterInstance(hunter);
            MarkCell(target);
            UpdateShowPath(target);
        }
        foreach (TargetedHunter target in dropped)
        {
            publishers.Publish(new TargetedHunterRemovedEvent(this, target));
        }
    }

    public void UpdatePathColor(TargetedHunter target)
    {
        PathVisualizer path = pathOverlay.FindPathNamed(TargetedHunter.PATH_PREFIX + target.Hunter.FullName);
        if (path != null)
        {
            path.Tint = target.PathColor;
        }
    }

    /// <summary>
    /// The route is worked out even while hidden, so BlocksToDestination stays current.
    /// </summary>
    public void UpdateShowPath(TargetedHunter target)
    {
        PathVisualizer path = target.Hunter.GetPath(grid, pathFinder, TargetedHunter.PATH_PREFIX);
        target.BlocksToDestination = path != null ? path.Path.PathLength : 0;
        if (path != null && target.ShowPath)
        {
            path.Mode = PathVisualizer.PathViewMode.All;
            path.Tint = target.PathColor;
            pathOverlay.AddPath(path);
        }
        else
        {
            pathOverlay.RemovePathsNamed(TargetedHunter.PATH_PREFIX + target.Hunter.FullName);
        }
    }

    private void MarkCell(TargetedHunter target)
    {
        Cell cell = grid.GetCell(target.Hunter.x, target.Hunter.y);
        cell.IsTargeted = cell.TargetTeams[target.Hunter.Player.color] = true;
    }
}
