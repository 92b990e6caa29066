/*
 * Checks two collection helpers: a FixedSizeQueue that keeps only its newest items, and AddRange
 * on ObservableCollection, which appends in order with one CollectionChanged event per added item.
 */
using System.Collections.ObjectModel;
using CommonUtil;
using Xunit;

namespace CommonUtil.Tests;

public class CollectionTests
{
    [Fact]
    public void FixedSizeQueueDropsOldest()
    {
        var queue = new FixedSizeQueue<int>(3);
        for (var i = 1; i <= 5; i++)
        {
            queue.Enqueue(i);
        }

        // With capacity 3, enqueueing 1 to 5 drops 1 and 2, leaving 3, 4, 5 oldest first.
        Assert.Equal(new[] { 3, 4, 5 }, queue.ToArray());
    }

    [Fact]
    public void AddRangeAppendsWithOneEventEach()
    {
        var collection = new ObservableCollection<int> { 0 };
        var events = 0;
        collection.CollectionChanged += (_, _) => events++;

        collection.AddRange(new[] { 1, 2 });

        Assert.Equal(new[] { 0, 1, 2 }, collection);
        Assert.Equal(2, events);
    }
}
