/*
 * Steps the game view through a range of game states, one count at a time. Start primes the
 * counters and sets Waiting. Update waits out the interval, marks the step Requested and asks the
 * daemon host to load the current count's state. Handle, on each status-update-finished event,
 * runs the scheduled action and moves a Requested step to Announcing. Draw waits out a short
 * delay, optionally publishes an announcement, increments the count and returns to Waiting. Abort
 * ends the loop when the count passes the end, a load returns false or the action reports failure.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using HuntercoinNetGame.Entity;
using Microsoft.Xna.Framework;
using Mithril.Core.EventAggregator;

public sealed class CountdownComponent : DrawableGameComponent, IEventHandler<StatusUpdateFinishedEvent>
{
    public CountdownComponent(MainGame aGame) : base(aGame)
    {
        mainGame = aGame;
        // Starts disabled; Start enables it, and OnEnabledChanged keeps Visible in step, so Draw
        // (which completes the Announcing phase) runs only during a countdown.
        Enabled = false;
    }
    
    private readonly IPublishers publishers = EventAggregator.Default;

    public int GetSavedStatus() => savedStatus;
    private void SetSavedStatus(int value) => savedStatus = value;

    public int GetStartCount() => startCount;
    private void SetStartCount(int value) => startCount = value;

    public int GetCurrentCount() => currentCount;
    private void SetCurrentCount(int value) => currentCount = value;

    public int GetTotalCount() => totalCount;
    private void SetTotalCount(int value) => totalCount = value;

    public bool IsAnnounce() => announce;
    private void SetAnnounce(bool value) => announce = value;

    public string GetLabel() => label;
    private void SetLabel(string value) => label = value;

    public TimeSpan GetInterval() => interval;
    public void SetInterval(TimeSpan value) => interval = value;

    public ScheduledAction GetAction() => action;
    public void SetAction(ScheduledAction value) => action = value;

    #region State

    private CountdownState state;

    private CountdownState GetState() => state;
    /// <summary>
    /// Writes are serialized on stateLock; reads through GetState do not take it.
    /// </summary>
    private void SetState(CountdownState value)
    {
        bool lockTaken = false;
        try
        {
            Monitor.Enter(stateLock, ref lockTaken);
            this.state = value;
        }
        finally
        {
            if (lockTaken)
            {
                Monitor.Exit(stateLock);
            }
        }
    }

    private readonly object stateLock = new object();

    #endregion

    private MainGame mainGame;

    #region Nested: ScheduledAction

    /// <summary>
    /// Base for the work done after each loaded state: Execute returns false to make Handle abort
    /// the countdown, and an optional highlight value adds a zoom after the selection.
    /// </summary>
    public abstract class ScheduledAction
    {
        public abstract bool Execute();

        public ScheduledAction(MainGame aGame)
        {
            SetHighlightValue(null);
            game = aGame;
        }

        protected MainGame game;

        private float? highlightValue;

        public float? GetHighlightValue() => highlightValue;
        public void SetHighlightValue(float? value) => highlightValue = value;

        public void ShowHighlight()
        {
            float? highlight = GetHighlightValue();

            // With no highlight set (the constructor default), the tile is selected without a
            // zoom.
            if (highlight != null)
            {
                game.WorldScreen.ZoomAt(GetHighlightValue().Value, new Vector2(-1, -1));
            }
        }
    }

    #endregion

    #region Nested: CrownAction

    public sealed class CrownAction : ScheduledAction
    {
        public CrownAction(MainGame aGame)
            : base(aGame)
        {
        }

        /// <summary>
        /// Selects the crown's tile on every step and always returns true, so this action never
        /// aborts a countdown.
        /// </summary>
        public override bool Execute()
        {
            var crownHolder = game.GameStatus.CrownHolder;
            var crownInfo = game.GameStatus.CrownInfo;

            this.game.WorldScreen.SelectTile(crownInfo.X, crownInfo.Y, crownHolder, true);

            this.ShowHighlight();
            return true;
        }

        public override string ToString()
        {
            return string.Format("Follow the crown.");
        }
    }

    #endregion

    #region Nested: TileAction

    public sealed class TileAction : ScheduledAction
    {
        private short tileX;

        private short tileY;

        public short GetTileX() => tileX;
        public void SetTileX(short value) => tileX = value;

        public short GetTileY() => tileY;
        public void SetTileY(short value) => tileY = value;

        public TileAction(MainGame aGame, short aX, short aY)
            : base(aGame)
        {
            this.SetTileX(aX);
            this.SetTileY(aY);

            // The fields are set before the check, but a failed check throws, so no out-of-bounds
            // instance is returned.
            if (!aGame.MapController.GetMap().IsInBounds(aX, aY))
            {
                throw new ArgumentException("The location is not within the game board.");
            }
        }

        public override bool Execute()
        {
            // Checked again on every step; an out-of-bounds tile returns false, which makes Handle
            // abort the countdown.
            if (this.game.MapController.GetMap().IsInBounds(GetTileX(), GetTileY()))
            {
                this.game.WorldScreen.SelectTile(this.GetTileX(), this.GetTileY(), null, true);
                this.ShowHighlight();
                return true;
            }
            else
            {
                return false;
            }
        }

        public override string ToString()
        {
            return string.Format("{0}, {1}", GetTileX(), GetTileY());
        }
    }

    #endregion

    #region Nested: HunterAction

    public sealed class HunterAction : ScheduledAction
    {
        private string hunterName;

        public string GetHunterName() => hunterName;
        public void SetHunterName(string value) => hunterName = value;

        public HunterAction(MainGame aGame, string aHuntername)
            : base(aGame)
        {
            this.SetHunterName(aHuntername);
        }

        public override bool Execute()
        {
            const string cTitle = "Hunter not found";
            // The name is looked up again in each loaded state; a missing hunter is logged and
            // returns false, which ends the countdown.
            Hunter hunter = game.GameStatus.FindHunter(GetHunterName());

            if (hunter != null)
            {
                game.WorldScreen.SelectTile(hunter.x, hunter.y, hunter, true);
                ShowHighlight();
                return true;
            }

            game.MessagePanel.AddLogMessage(DateTime.Now, cTitle, string.Format("Hunter '{0}' not found.", (GetHunterName() ?? string.Empty)), null);
            return false;
        }

        public override string ToString()
        {
            return string.Format("{0}", (GetHunterName() ?? string.Empty));
        }
    }

    #endregion

    private int savedStatus;

    private int startCount;

    private int currentCount;

    private int totalCount;

    private bool announce;

    private string label;

    private TimeSpan interval;

    private ScheduledAction action;

    /// <summary>
    /// Time waited in the Waiting state since the last step; Update compares it with interval.
    /// </summary>
    private TimeSpan elapsed;
    /// <summary>
    /// Remaining pause before an Announcing step completes; Handle sets it to 500 ms and Draw
    /// counts it down.
    /// </summary>
    private TimeSpan announceDelay;

    public override void Initialize()
    {
        base.Initialize();
        // Set directly rather than through SetState, before the component subscribes to events.
        this.state = CountdownState.Idle;
        this.Subscribe();
    }

    private void Subscribe()
    {
        EventAggregator.Default.FromAny().Where<StatusUpdateFinishedEvent>().Notify(this);
    }

    private void Unsubscribe()
    {
        EventAggregator.Default.FromAny().UnregisterTarget(this);
    }

    #region IEventHandler<StatusUpdateFinishedEvent> Members

    /// <summary>
    /// Runs the action for every status-update-finished event while enabled, not only the one
    /// Update requested. Only a Requested step moves to Announcing, so other updates just run the
    /// action again.
    /// </summary>
    public void Handle(StatusUpdateFinishedEvent anEvent)
    {
        if (Enabled)
        {
            if (GetAction().Execute() == false)
            {
                Abort();
            }
            else if (GetState() == CountdownState.Requested)
            {
                this.announceDelay = TimeSpan.FromMilliseconds(500);
                this.SetState(CountdownState.Announcing);
            }
        }
    }

    #endregion

    #region Overrides of DrawableGameComponent

    protected override void OnEnabledChanged(object sender, EventArgs args)
    {
        base.OnEnabledChanged(sender, args);
        Visible = Enabled;
    }

    public override void Update(GameTime aGameTime)
    {
        if (GetState() == CountdownState.Waiting)
        {
            // Ends after the last count. With start 5 and end 7, states 5, 6 and 7 are loaded, and
            // when the count reaches 8 Update calls Abort.
            if (GetCurrentCount() > GetTotalCount())
            {
                Abort();
            }
            else if (elapsed > GetInterval())
            {
                // The state moves to Requested before the load, so a status-update event arriving
                // after the load finds the step Requested.
                this.SetState(CountdownState.Requested);

                // A load that returns false aborts the countdown at once.
                if (mainGame.DaemonHost.LoadGameState(GetCurrentCount(), false) == false)
                {
                    Abort();
                }
            }
            else
            {
                // Elapsed grows only while Waiting and is reset to zero after each announced step.
                this.elapsed += aGameTime.ElapsedGameTime;
            }
        }
    }

    public override void Draw(GameTime aGameTime)
    {
        if (GetState() == CountdownState.Announcing)
        {
            // Draw completes Announcing, so this phase advances only while the component is
            // Visible, which OnEnabledChanged ties to Enabled.
            if (this.announceDelay > TimeSpan.Zero)
            {
                this.announceDelay -= aGameTime.ElapsedGameTime;
                return;
            }

            #region Say audible

            if (IsAnnounce())
            {
                // The text joins label and count; for example, label "messages" and count 6 give
                // "messages: 6".
                this.publishers.Publish(new CountdownAnnouncementEvent(this, string.Format(CultureInfo.CurrentCulture, "{0}: {1}", GetLabel(), GetCurrentCount())));
            }

            #endregion

            // The count advances only after the action has run on the loaded state; Update then
            // compares the new count with the end.
            SetCurrentCount(GetCurrentCount() + 1);
            this.elapsed = TimeSpan.Zero;
            this.announceDelay = TimeSpan.Zero;
            
            this.SetState(CountdownState.Waiting);
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            this.Unsubscribe();
        }
    }

    #endregion

    public void Start(int aStartPosition, int anEndPosition, ScheduledAction aLocation, TimeSpan aDelay, bool anAudible, string aFileName)
    {
        #region Argument checking

        // Equal positions are allowed and give a single step.
        if (aStartPosition > anEndPosition)
        {
            throw new ArgumentException("The start position cannot be greater than the end position.");
        }

        aFileName = aFileName ?? "messages";

        // The label must be a valid file name, though this class uses it only in the announcement
        // text.
        if (Path.GetInvalidFileNameChars().Any(c => aFileName.Contains(c)))
        {
            throw new ArgumentException("The file name is not valid.");
        }

        #endregion

        this.SetSavedStatus(mainGame.GameStatus.GameStatus.RoundNumber);
        this.SetCurrentCount(aStartPosition);
        this.SetStartCount(aStartPosition);
        this.SetTotalCount(anEndPosition);

        this.SetInterval(aDelay);
        this.SetAction(aLocation);
        this.SetAnnounce(anAudible);
        this.SetLabel(aFileName ?? "messages");

        // Priming elapsed with the interval makes the first load happen almost at once. With a 2 s
        // interval, elapsed starts at 2 s, the first Update adds one frame's time, and the next
        // Update sees more than 2 s and requests the start count.
        this.elapsed = this.GetInterval();
        this.announceDelay = TimeSpan.Zero;

        // Started is published before the state becomes Waiting and before the component is
        // enabled.
        this.publishers.Publish(new CountdownStartedEvent(this, this.GetStartCount(), this.GetTotalCount(), this.GetInterval(), this.GetAction(), this.IsAnnounce(), this.GetLabel()));

        // Activate component
        this.SetState(CountdownState.Waiting);
        Enabled = true;
    }

    public void Abort()
    {
        // Clears the message panel and stops the component, then publishes CountdownEndedEvent so
        // listeners can react to the end of the run.
        this.mainGame.MessagePanel.LogInfo(null, string.Empty, null);

        // Only the state and Enabled are reset; the counts keep their values until the next Start.
        this.SetState(CountdownState.Idle);
        Enabled = false;

        publishers.Publish(new CountdownEndedEvent(this));
    }

    #region Nested: CountdownState

    /// <summary>
    /// The cycle runs Waiting to Requested (Update), Requested to Announcing (Handle), then
    /// Announcing back to Waiting (Draw). Idle holds before Start and after Abort.
    /// </summary>
    private enum CountdownState
    {
        Idle = 0,
        Waiting = 1,
        Requested = 2,
        Announcing = 3
    }

    #endregion
}
