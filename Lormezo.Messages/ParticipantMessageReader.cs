using System.Diagnostics.CodeAnalysis;

namespace Lormezo.Messages;

/// <summary>
/// Reads messages of one kind concerning one participant.
/// <para>
/// Wraps an inner <see cref="MessageReader{TMessage}"/> and returns only the messages whose
/// <see cref="IMessageParticipation{TParticipantId}.Perceiver"/> is the participant given at construction.
/// </para>
/// <para>
/// Skipping a message for not concerning this participant is not a miss: the inner reader advances past every
/// message either way, so the cursor stays level with the queue whether or not the filter reads a given message.
/// </para>
/// </summary>
public sealed class ParticipantMessageReader<TMessage, TParticipantId>(
    MessageReader<TMessage> reader,
    TParticipantId participant)
    where TMessage : IMessageParticipation<TParticipantId>
{
    /// <summary>
    /// Reads the next message this participant may perceive, if there is one. The message is a copy.
    /// </summary>
    public bool TryRead([MaybeNullWhen(false)] out TMessage message)
    {
        // Keeps reading past messages for other participants until a match or the queue runs out,
        // so each call may consume several messages.
        while (reader.TryRead(out message))
        {
            // Uses the default comparer, so a null perceiver matches only a null participant.
            if (EqualityComparer<TParticipantId>.Default.Equals(message.Perceiver, participant))
            {
                return true;
            }
        }

        // Set explicitly because the loop leaves message holding whatever the last read produced.
        message = default;
        return false;
    }
}
