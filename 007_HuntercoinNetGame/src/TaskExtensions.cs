/*
 * Logs every flattened inner exception of a faulted task through MainGame.Log, then returns the
 * same task so calls can chain.
 */
using System;
using System.Threading.Tasks;
using Mithril.Core;

public static class TaskExtensions
{
	public static Task ObserveFaults(this Task task)
	{
		task.ContinueWith(faulted =>
		{
			AggregateException aggregateException = faulted.Exception.Flatten();
			foreach (Exception current in aggregateException.InnerExceptions)
				MainGame.Log.Error("Exception thrown from a task", current);
		}, TaskContinuationOptions.OnlyOnFaulted);
		return task;
	}
}
