using System.Collections.Generic;

/// <summary>
/// A list that is walked through a snapshot: Lock takes the items as they are, and Count and the
/// indexer read that snapshot until the next Lock, so items added or removed during a walk take
/// part from the next one.
/// </summary>
public class CachedList<T>
{
	private readonly List<T> _items = new List<T>();
	private readonly List<T> _locked = new List<T>();

	public void Add(T item)
	{
		_items.Add(item);
	}

	public bool Remove(T item)
	{
		return _items.Remove(item);
	}

	public void Lock()
	{
		_locked.Clear();
		_locked.AddRange(_items);
	}

	public int Count
	{
		get { return _locked.Count; }
	}

	public T this[int index]
	{
		get { return _locked[index]; }
	}
}
