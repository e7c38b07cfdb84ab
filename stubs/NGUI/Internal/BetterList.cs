// Stands in for NGUI (BetterList): see README.md.
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A list that shows its backing array and its count (size) to the caller.
/// </summary>
public class BetterList<T> : IEnumerable<T>
{
    public T[] buffer;
    public int size;

    public T this[int i]
    {
        get { return buffer[i]; }
        set { buffer[i] = value; }
    }

    public void Add(T item)
    {
        if (buffer == null || size == buffer.Length)
            System.Array.Resize(ref buffer, size == 0 ? 8 : size * 2);
        buffer[size++] = item;
    }

    public bool Remove(T item)
    {
        for (int i = 0; i < size; ++i)
        {
            if (!EqualityComparer<T>.Default.Equals(buffer[i], item)) continue;
            --size;
            System.Array.Copy(buffer, i + 1, buffer, i, size - i);
            buffer[size] = default(T);
            return true;
        }
        return false;
    }

    /// <summary>Takes the last item off the list; default when the list is empty.</summary>
    public T Pop()
    {
        if (size == 0) return default(T);
        T item = buffer[--size];
        buffer[size] = default(T);
        return item;
    }

    public T[] ToArray()
    {
        T[] items = new T[size];
        if (size > 0) System.Array.Copy(buffer, items, size);
        return items;
    }

    public IEnumerator<T> GetEnumerator()
    {
        for (int i = 0; i < size; ++i) yield return buffer[i];
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
