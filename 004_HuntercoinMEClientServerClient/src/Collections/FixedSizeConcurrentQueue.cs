/*
 * Wraps a concurrent queue so it holds at most Limit items, discarding the oldest on overflow.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace HuntercoinME.ClientServer.Client.Collections
{
  public class FixedSizeConcurrentQueue<T>
  {
    private ConcurrentQueue<T> q = new ConcurrentQueue<T>();

    public int Limit { get; set; }

    public FixedSizeConcurrentQueue(int limit)
    {
      Limit = limit;
    }

    public void Enqueue(T obj)
    {
      q.Enqueue(obj);
      // After each enqueue, the oldest items are dropped until Count is within Limit, e.g. limit
      // 100 with 101 items drops one.
      T overflow;
      while (q.Count > Limit && q.TryDequeue(out overflow));
    }

    public T Dequeue()
    {
      // Returns default(T) when the queue is empty.
      T result = default(T);
      q.TryDequeue(out result);
      return result;
    }

    public IList<T> GetAll()
    {
      return q.ToList();
    }
  }
}
