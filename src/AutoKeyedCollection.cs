/*
 * Keeps items in a KeyedCollection whose key for each item is computed by a delegate given at
 * construction. The source constructor chains to the first, so the delegate is set before any add,
 * because adding calls GetKeyForItem. A duplicate key makes the base add throw. AsReadOnly returns
 * one wrapper built once, which shows later changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

[Serializable]
public partial class AutoKeyedCollection<TKey, TItem> : KeyedCollection<TKey, TItem>
{
    private readonly ReadOnlyCollection<TItem> _readOnlyWrapper;
    private readonly Func<TItem, TKey> _keyExtractor;

    public AutoKeyedCollection(Func<TItem, TKey> keyExtractor, int dictionaryCreationThreshold) :
        base(null, dictionaryCreationThreshold)
    {
        if (keyExtractor == null)
            throw new ArgumentNullException("keyExtractor");

        _keyExtractor = keyExtractor;
        _readOnlyWrapper = new ReadOnlyCollection<TItem>(this);
    }

    public AutoKeyedCollection(Func<TItem, TKey> keyExtractor, IEnumerable<TItem> source, int dictionaryCreationThreshold = 0) :
        this(keyExtractor, dictionaryCreationThreshold)
    {
        if (source == null)
            throw new ArgumentNullException("source");

        foreach (TItem item in source)
            base.Add(item);
    }

    public ReadOnlyCollection<TItem> AsReadOnly
    {
        get { return _readOnlyWrapper; }
    }

    protected override TKey GetKeyForItem(TItem item)
    {
        return _keyExtractor(item);
    }

    public bool TryGetValue(TKey key, out TItem value)
    {
        value = default(TItem);
        bool success = false;
        // The key is looked up twice, once to test and once to fetch; a missing key returns false
        // with value left as default.
        if (base.Contains(key))
        {
            success = true;
            value = base[key];
        }

        return success;
    }
}
