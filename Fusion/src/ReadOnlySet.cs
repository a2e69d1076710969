/*
 * A read-only view of a set (Extensions.AsReadOnly): it reads through to the set it wraps, so it
 * shows later changes to that set, and every change made through it throws NotSupportedException.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Fusion {

/// <summary>
/// Wraps the given set without copying it and presents it as both ISet&lt;T&gt; and
/// IReadOnlyCollection&lt;T&gt;; IsReadOnly is always true, whatever the wrapped set reports.
/// </summary>
public class ReadOnlySet<T> : ISet<T>, IReadOnlyCollection<T> {
    private readonly ISet<T> set;

    /// <summary>
    /// A null set is refused at construction, so no member below needs its own null check on the
    /// wrapped set.
    /// </summary>
    public ReadOnlySet(ISet<T> set) {
        if (set == null) {
            throw new ArgumentNullException("set");
        }
        this.set = set;
    }

    public int  Count      { get { return set.Count; } }
    public bool IsReadOnly { get { return true; } }

    public bool Contains(T item)                          { return set.Contains(item); }
    public void CopyTo(T[] array, int arrayIndex)         { set.CopyTo(array, arrayIndex); }
    /// <summary>
    /// Enumeration is the wrapped set's own, so changing that set while enumerating this view
    /// behaves exactly as it would for that set.
    /// </summary>
    public IEnumerator<T> GetEnumerator()                 { return set.GetEnumerator(); }
    IEnumerator IEnumerable.GetEnumerator()               { return set.GetEnumerator(); }
    /// <summary>
    /// Every query forwards as is, so its answers follow the wrapped set's own equality, such as
    /// the comparer of a HashSet&lt;T&gt;.
    /// </summary>
    public bool IsProperSubsetOf(IEnumerable<T> other)    { return set.IsProperSubsetOf(other); }
    public bool IsProperSupersetOf(IEnumerable<T> other)  { return set.IsProperSupersetOf(other); }
    public bool IsSubsetOf(IEnumerable<T> other)          { return set.IsSubsetOf(other); }
    public bool IsSupersetOf(IEnumerable<T> other)        { return set.IsSupersetOf(other); }
    public bool Overlaps(IEnumerable<T> other)            { return set.Overlaps(other); }
    public bool SetEquals(IEnumerable<T> other)           { return set.SetEquals(other); }

    /// <summary>
    /// The mutators are explicit interface members, so they are hidden on ReadOnlySet&lt;T&gt;
    /// itself and throw before the wrapped set is touched; Add is implemented twice because
    /// ISet&lt;T&gt; and ICollection&lt;T&gt; declare it with different return types.
    /// </summary>
    bool ISet<T>.Add(T item)                              { throw ReadOnly(); }
    void ICollection<T>.Add(T item)                       { throw ReadOnly(); }
    void ICollection<T>.Clear()                           { throw ReadOnly(); }
    bool ICollection<T>.Remove(T item)                    { throw ReadOnly(); }
    void ISet<T>.ExceptWith(IEnumerable<T> other)         { throw ReadOnly(); }
    void ISet<T>.IntersectWith(IEnumerable<T> other)      { throw ReadOnly(); }
    void ISet<T>.SymmetricExceptWith(IEnumerable<T> other){ throw ReadOnly(); }
    void ISet<T>.UnionWith(IEnumerable<T> other)          { throw ReadOnly(); }

    /// <summary>
    /// Returned rather than thrown, so members that must return a value can be written as throw
    /// ReadOnly() with no unreachable return after it.
    /// </summary>
    private static NotSupportedException ReadOnly() {
        return new NotSupportedException("The set is read-only.");
    }
}

}
