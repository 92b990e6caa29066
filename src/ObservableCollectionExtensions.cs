/*
 * Adds each item in order through Add, so every item raises its own change notification.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace CommonUtil;

public static class ObservableCollectionExtensions
{
    public static void AddRange<T>(this ObservableCollection<T> collection, IEnumerable<T> items)
    {
        foreach (var item in items)
        {
            collection.Add(item);
        }
    }
}
