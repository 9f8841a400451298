namespace Lormezo.Messages;

/// <summary>
/// Identifies which participant a message concerns, for filtering at the read site.
/// </summary>
public interface IMessageParticipation<out TParticipantId>
{
    /// <summary>
    /// The participant this message concerns.
    /// </summary>
    TParticipantId Perceiver { get; }
}
