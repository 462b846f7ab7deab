/*
 * Keeps a txid-keyed cache of pending names in step with ClientStates by polling on a background
 * task, publishing an added or removed event for each difference. Initialize must supply the
 * status and states objects before Start, since the loop reads both. Start sets the running flag
 * and launches the task unless one is still alive; Stop clears the flag and empties the cache, and
 * the loop ends after its current sleep. The cache is guarded by a static lock shared by all
 * instances. CreateRoute separately turns a hunter and a pending update into a labelled path for
 * display.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Xna.Framework;
using Mithril.Core.EventAggregator;
using HuntercoinNetGame.Entity;

public sealed class PendingNameSyncer
{
	private Task _process_event_task;
	private ClientGameStatus _client_game_status;
	private ClientStates _client_states;
	private bool _running;
	private int _sleep_time;
	private Dictionary<string, PendingName> _transactions;
	private readonly IPublishers publishers = EventAggregator.Default;
	private static object _lock = new object();
	public PendingNameSyncer()
	{
		SetRunning(false);
		SetPollInterval(5000);
		set_pending_transaction_cache(new Dictionary<string, PendingName>());
	}
	public bool IsRunning()
	{
		return _running;
	}
	private void SetRunning(bool running)
	{
		_running = running;
	}
	public int GetPollInterval()
	{
		return _sleep_time;
	}
	public void SetPollInterval(int sleep_time)
	{
		_sleep_time = sleep_time;
	}
	public Dictionary<string, PendingName> GetPending()
	{
		return _transactions;
	}
	private void set_pending_transaction_cache(Dictionary<string, PendingName> transactions)
	{
		_transactions = transactions;
	}
	internal void Initialize(ClientGameStatus client_game_status, ClientStates client_states)
	{
		_client_game_status = client_game_status;
		_client_states = client_states;
	}
	public void Stop()
	{
		SetRunning(false);
		lock (_lock)
		{
			GetPending().Clear();
		}
	}
	public void Start(int sleep_time)
	{
		SetRunning(true);
		SetPollInterval(sleep_time);
		start_polling_task();
	}
	private void start_polling_task()
	{
		if (IsRunning())
		{
			if (_process_event_task == null || _process_event_task.IsCompleted)
			{
				// A task that has not completed is kept, so calling Start again while the loop
				// runs only changes the flag and the interval.
				_process_event_task = TaskExtensions.ObserveFaults(Task.Factory.StartNew(new Action(process_event_task)));
			}
		}
	}
	private void process_event_task()
	{
		List<PendingName> finished;
		List<PendingName> added;
		while (IsRunning())
		{
			try
			{
				// Skips the diff until a valid game state exists and the states report ready; the
				// sleep in finally still runs.
				if (_client_game_status.HasValidGameState && _client_states.IsReady())
				{
					lock (_lock)
					{
						List<PendingName> current = _client_states.GetPendingNames(null);
						// finished holds the cached names whose txid no longer appears in the
						// current list, and added (below) holds current names not yet cached. For
						// example, a cache of {a, b} and a current list of {b, c} remove a and add
						// c.
						finished = EnumerableExtensions.ExceptByPredicate<PendingName>(GetPending().Values, current, (pending_transaction_cache, pending_name_in_cache) => pending_transaction_cache.txid == pending_name_in_cache.txid).ToList();
						for (int i = 0; i < finished.Count; i++)
						{
							GetPending().Remove(finished[i].txid);
						}
						added = new List<PendingName>();
						for (int j = 0; j < current.Count; j++)
						{
							PendingName pendingName = current[j];
							if (!GetPending().ContainsKey(pendingName.txid))
							{
								GetPending().Add(pendingName.txid, pendingName);
								added.Add(pendingName);
							}
						}
					}
					// Events are published after the lock is released, with added events before
					// removed ones.
					for (int k = 0; k < added.Count; k++)
					{
						publishers.Publish<PendingNameAddedEvent>(new PendingNameAddedEvent(this, added[k]));
					}
					for (int l = 0; l < finished.Count; l++)
					{
						publishers.Publish<PendingNameRemovedEvent>(new PendingNameRemovedEvent(this, finished[l]));
					}
				}
			}
			catch (Exception ex)
			{
				MainGame.Log.Debug("Exception in PendingTransactionManager: ", ex);
			}
			finally
			{
				// Runs after every pass, including skipped or failed ones, so the interval also
				// paces the loop after an exception.
				Thread.Sleep(GetPollInterval());
			}
		}
	}
	public static string BuildLabel(string name)
	{
		// "alpha" becomes "(x) alpha".
		return "(x) " + name;
	}
	public PathVisualizer CreateRoute(int current_block_height, LinePathBuilder path_finder, Hunter hunter, PendingNameUpdate pending_update, bool display_pending_move)
	{
		try
		{
			// An update whose source block height is below the current height no longer shows the
			// pending move.
			if (display_pending_move && pending_update.GetSource().CurrentBlockHeight < current_block_height)
			{
				display_pending_move = false;
			}
			Vector2 startPosition = new Vector2(hunter.x, hunter.y);
			if (display_pending_move && hunter.Waypoints != null)
			{
				// Passes the hunter's from-position, current position and first waypoint to
				// AdvanceAlongPath, and starts the route at the adjusted current position.
				Vector2 p = new Vector2(hunter.fromX, hunter.fromY);
				Vector2 currentPosition = new Vector2(hunter.x, hunter.y);
				Vector2 p2 = new Vector2(hunter.Waypoints[0], hunter.Waypoints[1]);
				path_finder.AdvanceAlongPath(ref p, ref currentPosition, new List<Vector2>
				{
					p2
				});
				startPosition.X = currentPosition.X;
				startPosition.Y = currentPosition.Y;
			}
			List<Vector2> points = new List<Vector2>();
			points.Add(startPosition);
			// Path points are flattened x,y pairs; an odd trailing value is skipped, so 5 values
			// give 2 points.
			for (int i = 0; i < pending_update.GetPathPoints().Length - 1; i += 2)
			{
				points.Add(new Vector2(pending_update.GetPathPoints()[i], pending_update.GetPathPoints()[i + 1]));
			}
			StepPath path = path_finder.BuildPath(startPosition, points.ToList(), StepPath.PathMode.NormalFilledCell);
			return new PathVisualizer(BuildLabel(hunter.FullName), path, Color.Black, 4f, true, PathVisualizer.PathViewMode.NewPlayer);
		}
		catch (Exception ex)
		{
			// Any failure is logged and yields null instead of a visualizer.
			MainGame.Log.Debug("Exception in PendingTransactionManager: ", ex);
			return null;
		}
	}
}
