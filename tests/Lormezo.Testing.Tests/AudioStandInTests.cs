/*
 * Tests the audio stub. A source plays a loaded clip through state changes driven by tags and by
 * Finish, and clips, streams and sources are checked against the system that made them and against
 * disposal.
 */
using Lormezo.Audio;

namespace Lormezo.Testing.Tests;

public class AudioStandInTests
{
    private readonly StubAudioSystem _audio = new();

    [Fact]
    public void AClipLoadsFromItsPathAndASourcePlaysItUntilFinished()
    {
        var clip = _audio.LoadClip("sounds/hit.wav");
        var source = _audio.CreateSource();
        source.Clip = clip;
        source.Tag("effects");

        source.Play();
        // Pausing the tag pauses the tagged source. Later, Finish ends playback as if the clip had
        // run out, leaving the source Stopped.
        _audio.PauseTag("effects");
        Assert.Equal(AudioSourceState.Paused, source.State);
        source.Resume();
        Assert.Equal(AudioSourceState.Playing, source.State);
        _audio.Finish(source);

        Assert.Equal((AudioSourceState.Stopped, "sounds/hit.wav"), (source.State, _audio.LoadedPath(clip)));
    }

    [Fact]
    public void AudioObjectsOfAnotherSystemOrDisposedAreRefused()
    {
        var other = new StubAudioSystem();
        var source = _audio.CreateSource();
        var stream = _audio.OpenStream("music/theme.ogg");

        Assert.Throws<ArgumentException>(() => source.Clip = other.LoadClip("sounds/hit.wav"));
        Assert.Throws<ArgumentException>(() => other.Finish(source));
        Assert.Throws<ArgumentException>(() => other.LoadedPath(stream));

        stream.Dispose();
        // A stream from OpenStream can be assigned as a clip, so once it is disposed that
        // assignment fails.
        Assert.Throws<ObjectDisposedException>(() => source.Clip = stream);
        Assert.Throws<ObjectDisposedException>(() => _audio.LoadedPath(stream));
        source.Dispose();
        Assert.Throws<ObjectDisposedException>(() => source.Play());
        Assert.Throws<ObjectDisposedException>(() => _audio.Finish(source));
    }
}
