using System.Diagnostics.CodeAnalysis;

namespace Lormezo.Messages;

/// <summary>
/// Reads messages of one kind.
/// <para>
/// Obtained from dependency injection, where it is always a transient service. Each
/// <see cref="MessageReader{TMessage}"/> has a cursor marking how far it has read, and is used by the thing that
/// reads the messages — a system, or a test — which holds that cursor for as long as it reads. Every request for a
/// reader returns a fresh one, starting from now.
/// </para>
/// <para>
/// A reader must read at the same point in every frame. A reader that skips frames misses messages, which are
/// dropped once the frame after the one they were written on has been read past during an
/// <see cref="Messages{TMessage}"/> update; the <strong>first</strong> read after that throws
/// <see cref="InvalidOperationException"/>. This is a bug to be fixed, not a slow consumer — there is no bounded
/// history to fall back on.
/// </para>
/// </summary>
/// <param name="messages">The queue to read from. Held for the reader's lifetime.</param>
public sealed class MessageReader<TMessage>(Messages<TMessage> messages)
{
    // Starts at the end so a new reader sees nothing already written.
    private long _next = messages.End;

    /// <summary>
    /// Reads the next message, if there is one. The message is a copy.
    /// </summary>
    public bool TryRead([MaybeNullWhen(false)] out TMessage message) => messages.TryRead(ref _next, out message);
}
