namespace Lormezo.Collections;

/// <summary>
/// A growable array that hands out its items by reference and its contents as spans.
/// </summary>
public sealed class FastList<T>
{
    private T[] _items;

    public FastList() : this(0)
    {
    }

    public FastList(int capacity)
    {
        _items = capacity == 0 ? [] : new T[capacity];
    }

    /// <summary>
    /// The number of items in the list.
    /// </summary>
    public int Length { get; private set; }

    /// <summary>
    /// The item at <paramref name="index"/>, by reference; only the first <see cref="Length"/> are valid.
    /// </summary>
    public ref T this[int index]
    {
        get
        {
            if ((uint)index >= (uint)Length)
            {
                throw new ArgumentOutOfRangeException(nameof(index), index, $"The list holds {Length} items.");
            }

            return ref _items[index];
        }
    }

    public void Add(T item)
    {
        if (Length == _items.Length)
        {
            Array.Resize(ref _items, Math.Max(4, _items.Length * 2));
        }

        _items[Length++] = item;
    }

    public void RemoveLast()
    {
        if (Length == 0)
        {
            throw new InvalidOperationException("The list is empty.");
        }

        _items[--Length] = default!;
    }

    /// <summary>
    /// Grows the list with default items, or shrinks it, to <paramref name="length"/> items.
    /// </summary>
    public void Resize(int length)
    {
        ArgumentOutOfRangeException.ThrowIfNegative(length);
        if (length > _items.Length)
        {
            Array.Resize(ref _items, Math.Max(length, _items.Length * 2));
        }
        else if (length < Length)
        {
            Array.Clear(_items, length, Length - length);
        }

        Length = length;
    }

    public Span<T> AsSpan() => _items.AsSpan(0, Length);

    public ReadOnlySpan<T> AsReadOnlySpan() => _items.AsSpan(0, Length);
}
