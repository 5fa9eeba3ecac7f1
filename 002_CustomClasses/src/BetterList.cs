/*
 * A growable list over a public array with an explicit count, where only the first size slots are
 * live and callers may read buffer directly. Add and Insert grow the array to 32 slots or double
 * it when full. Clear keeps the array and just resets size, while Release drops it, and removals
 * shift later items down and reset the freed slot to default. ToArray trims the array to exactly
 * size, or to null when empty, and returns that same array.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BetterList<T>
{
    /// <summary>
    /// Its length is the capacity, not the count; it is null before the first Add, after Release,
    /// or after ToArray on an empty list.
    /// </summary>
    public T[] buffer;
    public int size;

    [System.Diagnostics.DebuggerStepThrough]
    public IEnumerator<T> GetEnumerator()
    {
        if (this.buffer != null)
        {
            for (int index = 0; index < this.size; ++index)
                yield return this.buffer[index];
        }
    }

    [System.Diagnostics.DebuggerHidden]
    public T this[int i]
    {
        // Checks only the array bounds, not size, so slots past size can be read or written.
        get { return buffer[i]; }
        set { buffer[i] = value; }
    }

    #region Sort

    public delegate int CompareFunc(T left, T right);

    [System.Diagnostics.DebuggerHidden]
    [System.Diagnostics.DebuggerStepThrough]
    public void Sort(CompareFunc comparer)
    {
        int start = 0;
        int max = this.size - 1;
        bool changed = true;
        while (changed)
        {
            changed = false;
            for (int index = start; index < max; ++index)
            {
                if (comparer(this.buffer[index], this.buffer[index + 1]) > 0)
                {
                    T temp = this.buffer[index];
                    this.buffer[index] = this.buffer[index + 1];
                    this.buffer[index + 1] = temp;
                    changed = true;
                }
                else if (!changed)
                    start = index != 0 ? index - 1 : 0;
            }
        }
    }

    #endregion

    #region Add, Insert, and Remove

    private void AllocateMore()
    {
        // A null buffer gets 32 slots, otherwise max(length × 2, 32), so 32 becomes 64.
        T[] array = this.buffer != null ? new T[Mathf.Max(this.buffer.Length << 1, 32)] : new T[32];
        if (this.buffer != null && this.size > 0)
            this.buffer.CopyTo(array, 0);
        this.buffer = array;
    }

    private void Trim()
    {
        if (this.size > 0)
        {
            // An exact-size buffer is kept as is; an empty list's buffer becomes null.
            if (this.size >= this.buffer.Length)
                return;
            T[] objArray = new T[this.size];
            for (int index = 0; index < this.size; ++index)
                objArray[index] = this.buffer[index];
            this.buffer = objArray;
        }
        else
            this.buffer = null;
    }

    /// <summary>
    /// References stay in the old slots until overwritten.
    /// </summary>
    public void Clear() => this.size = 0;

    public void Release()
    {
        this.size = 0;
        this.buffer = null;
    }

    public void Add(T item)
    {
        if (this.buffer == null || this.size == this.buffer.Length)
            this.AllocateMore();
        this.buffer[this.size++] = item;
    }

    public void Insert(int index, T item)
    {
        if (this.buffer == null || this.size == this.buffer.Length)
            this.AllocateMore();
        // An index at or past size appends instead; shifting runs from the end into the slot the
        // growth above guarantees.
        if (index < this.size)
        {
            for (int index1 = this.size; index1 > index; --index1)
                this.buffer[index1] = this.buffer[index1 - 1];
            this.buffer[index] = item;
            ++this.size;
        }
        else
            this.Add(item);
    }

    public bool Contains(T item)
    {
        if (this.buffer == null)
            return false;
        for (int index = 0; index < this.size; ++index)
        {
            // Contains and IndexOf use object.Equals, which boxes value types, while Remove uses
            // EqualityComparer<T>.Default; all three act on the first match.
            if (object.Equals(this.buffer[index], item))
                return true;
        }
        return false;
    }

    public int IndexOf(T item)
    {
        if (this.buffer == null)
            return -1;
        for (int index = 0; index < this.size; ++index)
        {
            if (object.Equals(this.buffer[index], item))
                return index;
        }
        return -1;
    }

    public bool Remove(T item)
    {
        if (this.buffer != null)
        {
            EqualityComparer<T> equalityComparer = EqualityComparer<T>.Default;
            for (int index1 = 0; index1 < this.size; ++index1)
            {
                if (equalityComparer.Equals(this.buffer[index1], item))
                {
                    --this.size;
                    // Only the first match is removed, and the vacated last slot is reset so it
                    // holds no stale reference.
                    this.buffer[index1] = default(T);
                    for (int index2 = index1; index2 < this.size; ++index2)
                        this.buffer[index2] = this.buffer[index2 + 1];
                    this.buffer[this.size] = default(T);
                    return true;
                }
            }
        }
        return false;
    }

    public void RemoveAt(int index)
    {
        // An index at or past size is silently ignored.
        if (this.buffer == null || index >= this.size)
            return;
        --this.size;
        this.buffer[index] = default(T);
        for (int index1 = index; index1 < this.size; ++index1)
            this.buffer[index1] = this.buffer[index1 + 1];
        this.buffer[this.size] = default(T);
    }

    public T Pop()
    {
        // On an empty list this returns default(T), indistinguishable from a stored default.
        if (this.buffer != null && this.size != 0)
        {
            T buffer = this.buffer[--this.size];
            this.buffer[this.size] = default(T);
            return buffer;
        }
        return default(T);
    }

    public T[] ToArray()
    {
        // The returned array is the list's own buffer, so writes through it change the list until
        // the next Add, which finds size equal to length and reallocates.
        this.Trim();
        return this.buffer;
    }

    #endregion
}
