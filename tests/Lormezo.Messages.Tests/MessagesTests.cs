/*
 * Tests the message channel: a writer and readers resolved from one container share messages, the
 * update runner ages them frame by frame, and a participant reader filters by the message's
 * participant key. Each test builds its own provider through Build, so no state crosses tests.
 */
using Lormezo.Core.Updates;
using Lormezo.DependencyInjection;
using Lormezo.Messages;

namespace Lormezo.Messages.Tests;

public class MessagesTests
{
    private record struct Hit(int Perceiver, string What) : IMessageParticipation<int>;

    private static (ServiceProvider Provider, UpdateRunner Updates) Build()
    {
        var services = new ServiceCollection();
        UpdateRunner.AddTo(services);
        services.AddMessages<Hit>();
        // Registering a second time must still leave one working channel, since the tests expect
        // the writer and readers from this provider to see the same messages.
        services.AddMessages<Hit>();
        var provider = services.BuildServiceProvider();
        return (provider, provider.GetRequiredService<UpdateRunner>());
    }

    private static List<string> ReadAll(MessageReader<Hit> reader)
    {
        var read = new List<string>();
        while (reader.TryRead(out var hit))
        {
            read.Add(hit.What);
        }

        return read;
    }

    [Fact]
    public void MessagesReachReadersThisFrameAndNextThenDrop()
    {
        var (provider, updates) = Build();
        var reader = provider.GetRequiredService<MessageReader<Hit>>();
        var late = provider.GetRequiredService<MessageReader<Hit>>();
        var writer = provider.GetRequiredService<MessageWriter<Hit>>();

        writer.Write(new Hit(1, "a"));
        Assert.Equal(["a"], ReadAll(reader));
        updates.Update();
        writer.Write(new Hit(1, "b"));
        Assert.Equal(["b"], ReadAll(reader));

        // The late reader has read nothing since "a" was written: it is still alive one frame on.
        updates.Update();
        writer.Write(new Hit(1, "c"));
        // By now "a" is two updates old and gone, so the late reader's first read reports the
        // single lost message. The catch-up reads after it show that the throw moves the reader
        // past the loss rather than blocking it.
        var error = Assert.Throws<InvalidOperationException>(() => late.TryRead(out _));
        Assert.Contains("missed 1", error.Message);
        Assert.Equal(["b", "c"], ReadAll(late));
        Assert.Equal(["c"], ReadAll(reader));
    }

    [Fact]
    public void ParticipantReaderSkipsOtherParticipants()
    {
        var (provider, _) = Build();
        // Of the three hits, only the one whose Perceiver is 2 comes through; the other two are
        // skipped.
        var reader = new ParticipantMessageReader<Hit, int>(provider.GetRequiredService<MessageReader<Hit>>(), 2);
        var writer = provider.GetRequiredService<MessageWriter<Hit>>();

        writer.Write(new Hit(1, "a"));
        writer.Write(new Hit(2, "b"));
        writer.Write(new Hit(3, "c"));

        Assert.True(reader.TryRead(out var hit));
        Assert.Equal("b", hit.What);
        Assert.False(reader.TryRead(out _));
    }
}
