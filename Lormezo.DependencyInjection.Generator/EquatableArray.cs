using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;

namespace Lormezo.DependencyInjection.Generator;

/// <summary>
///     An array of <typeparamref name="T" /> that can be compared against other instances of the same type for
///     equality.
/// </summary>
internal readonly struct EquatableArray<T> : IEquatable<EquatableArray<T>>, IEnumerable<T>
    where T : IEquatable<T>
{
    /// <summary>
    /// Stores the array as given; a default ImmutableArray is not replaced with an empty one.
    /// </summary>
    public EquatableArray(ImmutableArray<T> array)
    {
        Array = array;
    }

    /// <summary>
    ///     The underlying <see cref="ImmutableArray{T}" />.
    /// </summary>
    public ImmutableArray<T> Array { get; }

    /// <summary>
    ///     The size of the current instance.
    /// </summary>
    public int Length => Array.Length;

    /// <summary>
    ///     The item at 'index'.
    /// </summary>
    public T this[int index] => Array[index];

    /// <inheritdoc />
    public bool Equals(EquatableArray<T> other)
    {
        // Compares items in order with IEquatable<T>, so arrays with the same items in a different
        // order are unequal.
        return Array.AsSpan().SequenceEqual(other.Array.AsSpan());
    }

    /// <inheritdoc />
    public override bool Equals(object? obj)
    {
        return obj is EquatableArray<T> array && Equals(array);
    }

    /// <inheritdoc />
    public override int GetHashCode()
    {
        var result = 0;

        // Order-dependent hash that agrees with Equals: equal sequences give equal hashes.
        // Example: items hashing to 1 then 2 give 1*31+2 = 33. Overflow wraps silently and an
        // empty array hashes to 0.
        foreach (var value in Array) result = (result * 31) + value.GetHashCode();

        return result;
    }

    /// <summary>
    ///     Gets an <see cref="ImmutableArray{T}.Enumerator" /> value to traverse items in the current array.
    /// </summary>
    /// <returns>An <see cref="ImmutableArray{T}.Enumerator" /> value to traverse items in the current array.</returns>
    public ImmutableArray<T>.Enumerator GetEnumerator()
    {
        // Returns the struct enumerator so foreach over this type does not box.
        return Array.GetEnumerator();
    }

    /// <inheritdoc />
    IEnumerator<T> IEnumerable<T>.GetEnumerator()
    {
        return ((IEnumerable<T>)Array).GetEnumerator();
    }

    /// <inheritdoc />
    IEnumerator IEnumerable.GetEnumerator()
    {
        return ((IEnumerable)Array).GetEnumerator();
    }
}
