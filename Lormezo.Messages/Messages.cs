using System.Diagnostics.CodeAnalysis;
using Lormezo.Core.Updates;

namespace Lormezo.Messages;

/// <summary>
/// Holds the messages of one kind that are currently alive.
/// <para>
/// Messages written during a frame are read by readers running later in the same frame. Dropping is deferred —
/// messages written during a frame are still alive for the next frame too, so reading happens before dropping.
/// </para>
/// <para>
/// Reading is <b>cursor-based</b>: each reader has its own cursor and reads only the messages written since it
/// last read. A reader that falls behind does not get future messages instead; it throws, because its intended set
/// no longer existed. A bug, not a degradation.
/// </para>
/// </summary>
public sealed class Messages<TMessage> : IUpdatable
{
    /// <summary>
    /// Two buffers: the previous frame's messages and this frame's. Ordinals run on across both,
    /// previous first, so one cursor can address either.
    /// </summary>
    private List<TMessage> _previous = [];
    private List<TMessage> _current = [];

    // The ordinal of the first message in `_previous`.
    private long _previousStart;

    int IUpdatable.UpdateOrder => 20000;

    /// <summary>
    /// The ordinal one past the last message alive, which is where a new reader starts reading from.
    /// </summary>
    internal long End => _previousStart + _previous.Count + _current.Count;

    /// <summary>
    /// Drops the previous frame, then the current one becomes previous and the cleared list is
    /// reused for the new frame. Example: start 10, previous 3, current 2 gives start 13, previous
    /// 2, current 0.
    /// </summary>
    void IUpdatable.Update()
    {
        _previousStart += _previous.Count;
        _previous.Clear();
        (_previous, _current) = (_current, _previous);
    }

    internal void Write(in TMessage message) => _current.Add(message);

    internal bool TryRead(ref long next, [MaybeNullWhen(false)] out TMessage message)
    {
        // The cursor points below the oldest message alive, so those messages were already
        // dropped.
        if (next < _previousStart)
        {
            long missed = _previousStart - next;
            // Skip forward so one missed frame does not raise on every later read too.
            next = _previousStart;
            throw new InvalidOperationException(
                $"A reader of {typeof(TMessage).Name} missed {missed} of its messages, which were dropped "
                + "before it read them. A reader must read at the same point in every frame.");
        }

        // Fits in an int because it never exceeds the two lists' combined count.
        int index = (int)(next - _previousStart);
        if (index < _previous.Count)
        {
            message = _previous[index];
        }
        else if (index - _previous.Count < _current.Count)
        {
            message = _current[index - _previous.Count];
        }
        else
        {
            message = default;
            return false;
        }

        // Advances only on a successful read, so an empty result leaves the cursor where it can
        // pick up the next write.
        next++;
        return true;
    }
}
