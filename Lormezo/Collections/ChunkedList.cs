namespace Lormezo.Collections;

/// <summary>
/// A list stored in fixed-size chunks, so items never move once added and growing never copies.
/// </summary>
public sealed class ChunkedList<T>
{
    private const int ChunkSize = 64;

    private readonly List<T[]> _chunks = [];

    /// <summary>
    /// The number of items in the list.
    /// </summary>
    public int Count { get; private set; }

    /// <summary>
    /// The item at <paramref name="index"/>, by reference.
    /// </summary>
    public ref T this[int index]
    {
        get
        {
            if ((uint)index >= (uint)Count)
            {
                throw new ArgumentOutOfRangeException(nameof(index), index, $"The list holds {Count} items.");
            }

            return ref _chunks[index / ChunkSize][index % ChunkSize];
        }
    }

    /// <summary>
    /// Adds <paramref name="item"/> and returns its index.
    /// </summary>
    public int Add(T item)
    {
        if (Count == _chunks.Count * ChunkSize)
        {
            _chunks.Add(new T[ChunkSize]);
        }

        _chunks[Count / ChunkSize][Count % ChunkSize] = item;
        return Count++;
    }

    /// <summary>
    /// Empties the list, keeping its chunks for reuse.
    /// </summary>
    public void Clear()
    {
        for (var chunk = 0; chunk * ChunkSize < Count; chunk++)
        {
            Array.Clear(_chunks[chunk]);
        }

        Count = 0;
    }

    /// <summary>
    /// The items from <paramref name="start"/> up to the end of its chunk, at most
    /// <paramref name="maxCount"/> of them.
    /// </summary>
    public Span<T> GetRun(int start, int maxCount)
    {
        if ((uint)start >= (uint)Count || maxCount <= 0)
        {
            throw new ArgumentOutOfRangeException(nameof(start), start, $"The list holds {Count} items.");
        }

        var offset = start % ChunkSize;
        var length = Math.Min(Math.Min(maxCount, ChunkSize - offset), Count - start);
        return _chunks[start / ChunkSize].AsSpan(offset, length);
    }
}
