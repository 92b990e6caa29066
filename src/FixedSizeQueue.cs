/*
 * A ConcurrentQueue capped at a length (default 50): this Enqueue drops the oldest items under a
 * lock until there is room.
 */
using System.Collections.Concurrent;

namespace CommonUtil;

public class FixedSizeQueue<T> : ConcurrentQueue<T>
{
    private readonly int _length;

    private readonly object _lock = new();

    public FixedSizeQueue(int length = 50)
    {
        _length = length;
    }

    public new void Enqueue(T item)
    {
        lock (_lock)
        {
            while (Count >= _length && TryDequeue(out _))
            {
            }

            base.Enqueue(item);
        }
    }
}
