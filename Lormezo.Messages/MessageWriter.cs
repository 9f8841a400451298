namespace Lormezo.Messages;

/// <summary>
/// Writes messages of one kind.
/// </summary>
public sealed class MessageWriter<TMessage>(Messages<TMessage> messages)
{
    /// <summary>
    /// Takes effect immediately; readers later in this frame see the message.
    /// </summary>
    public void Write(in TMessage message) => messages.Write(in message);
}
