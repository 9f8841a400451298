using Lormezo.DependencyInjection;

namespace Lormezo.Messages;

/// <summary>
/// Registers a kind of message for use with dependency injection.
/// </summary>
public static class MessagesServiceCollectionExtensions
{
    /// <summary>
    /// Registers message queues holding messages of type
    /// <typeparamref name="TMessage"/>, and registers
    /// them to be dropped between simulation frames.
    /// <para>
    /// An update that <strong>produces</strong> messages of type <typeparamref name="TMessage"/> should simply call
    /// this itself rather than relying on an application to have done so when composing its updates — a producer
    /// that works only in some compositions produces nothing in the others, and the failure is silent: the messages
    /// are written to a queue nothing finds. Calling this more than once registers the queue once.
    /// </para>
    /// </summary>
    public static void AddMessages<TMessage>(this ServiceCollection services)
    {
        // Returning early keeps one queue per message type; a second queue would split writers
        // from readers.
        if (services.IsRegistered<Messages<TMessage>>())
        {
            return;
        }

        services.AddSingleton<Messages<TMessage>>(_ => new());
        services.AddSingleton<MessageWriter<TMessage>>(provider =>
            new(provider.GetRequiredService<Messages<TMessage>>()));
        // Transient, so each request gets a fresh cursor starting at the current end, while all
        // readers share the one singleton queue.
        services.AddTransient<MessageReader<TMessage>>(provider =>
            new(provider.GetRequiredService<Messages<TMessage>>()));
    }
}
