/*
 * Draws a StepPath as connected lines, with optional waypoint squares and index numbers, and moves
 * a highlight along its points. The PulseTimer fires OnWait, which advances the highlighted index.
 * Draw updates that timer with the frame's elapsed time, so the highlight moves only while the
 * path is drawn. Unless the mode is oneway_backward, Draw cuts the path off after the index
 * selected in the PathOverlayComponent.
 */
using System;
using System.Linq;
using C3.XNA;
using Microsoft.Xna.Framework;


public sealed partial class PathVisualizer
{
    /// <summary>
    /// PathOverlayComponent prunes by the first names; the paths are made under the second ones
    /// (Hunter.GetPath, HunterCoordinator, HunterManager, PendingNameSyncer), which share the values.
    /// </summary>
    public enum PathViewMode
    {
        Normal,
        MoveAction,
        TransferAction,
        MyQueued,
        MyPending,
        Pending,
        All,
        oneway_backward,
        UserHunter = Normal,
        FriendlyPlayerHunters = MoveAction,
        PendingTarget = TransferAction,
        QueuedRoute = MyQueued,
        PendingRoute = MyPending,
        PlannedRoute = MyPending,
        NewPlayer = Pending,
        HunterRoute = All
    }

    public string Label;
    public StepPath Path;
    public Color Tint;
    public float Thickness;
    public bool ShowWaypointNumbers;
    public PathViewMode Mode;
    PulseTimer waiting;
    int whichWayPoint;

    public PathVisualizer(string pLabel, StepPath pPath, Color pTint, float pThickness, bool pShowWaypointNumbers, PathViewMode pMode)
    {
        this.Label = pLabel;
        this.Path = pPath;
        this.Tint = pTint;
        this.Thickness = pThickness;
        this.ShowWaypointNumbers = pShowWaypointNumbers;
        this.Mode = pMode;
        // OnWait restarts the timer itself, so it keeps firing for as long as Draw keeps updating
        // it.
        this.waiting = new PulseTimer(PulseCurve.Rising, PulseDirection.Forward, 0.33f);
        this.waiting.Elapsed += this.OnWait;
    }

    public void Draw(PathOverlayComponent pGameClient, GameTime pGameTime,
        Microsoft.Xna.Framework.Graphics.SpriteBatch pSB, Microsoft.Xna.Framework.Graphics.SpriteFont pFS, float pZoom)
    {
        int countOfPoints = this.Path.Points.Count;
        if (this.Mode != PathViewMode.oneway_backward)
        {
            int? maxPoint = pGameClient.GetSelectedIndex();
            if (maxPoint.HasValue)
            {
                int? hunterPosition = pGameClient.GetSelectedIndex();
                // With selected index 3 on a ten-point path, points 0 to 3 are drawn; a selected
                // index at or past the end leaves the whole path.
                if (hunterPosition.HasValue && hunterPosition < countOfPoints)
                    countOfPoints = pGameClient.GetSelectedIndex().Value + 1;
            }
        }
        this.waiting.OnUpdate(pGameTime.ElapsedGameTime.TotalSeconds);
        // The highlight is wrapped again here because the cut-off count can be smaller than the
        // full point count that OnWait wraps against.
        if (this.whichWayPoint >= countOfPoints)
            this.whichWayPoint = 0;
        Color eColor = ColorExtensions.ToContrastingBlackOrWhite(this.Tint);
        float lineThick = (this.Thickness / pZoom);
        // Squares and numbers appear only above zoom 0.6; at or below it, the highlighted segment
        // is shown instead by doubling its line width.
        bool isBigZoom = this.ShowWaypointNumbers && pZoom > 0.6f;
        for (int i = 0; i < countOfPoints; i++)
        {
            bool isHit = i == this.whichWayPoint;
            StepPath.PathPoint point = this.Path.Points[i];
            StepPath.PathPoint next = i + 1 == countOfPoints ? null : this.Path.Points[i + 1];
            if (next != null)
                pSB.DrawLine(point.coordinate, next.coordinate, this.Tint, isHit && !isBigZoom ? lineThick * 2 : lineThick);
            // The first point gets no square or number. Waypoints get a 16x16 square centred on
            // them and a number at scale 1.2, and the highlighted point's number is drawn after
            // the loop at scale 2.
            if (isBigZoom && i > 0)
            {
                if (point.isWayPoint)
                    pSB.FillRectangle(new Vector2(point.coordinate.X - 16 / 2, point.coordinate.Y - 16 / 2), new Vector2(16, 16), this.Tint);

                if (!isHit)
                {
                    if (point.isWayPoint)
                        SpriteBatchTextExtensions.DrawCenteredString(pSB, pFS, i.ToString(), point.TileRectangle, TextAlignment.Center, eColor, 1.2f);
                    else
                        SpriteBatchTextExtensions.DrawCenteredString(pSB, pFS, i.ToString(), point.TileRectangle, TextAlignment.Center, eColor);
                }
            }
        }
        if (isBigZoom)
        {
            StepPath.PathPoint pp = this.Path.Points[this.whichWayPoint];
            SpriteBatchTextExtensions.DrawCenteredString(pSB, pFS, this.whichWayPoint.ToString(), pp.TileRectangle, TextAlignment.Center, eColor, 2f);
        }
    }

    void OnWait(PulseTimer pWaiting)
    {
        if (++this.whichWayPoint >= this.Path.Points.Count)
            this.whichWayPoint = 0;
        pWaiting.Restart();
    }
}
