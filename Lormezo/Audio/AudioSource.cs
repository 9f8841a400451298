using System.Numerics;
using XdlSharp;

namespace Lormezo.Audio;

public enum AudioSourceState
{
    Stopped,
    Playing,
    Paused,
}

/// <summary>
/// Plays one clip at a time, made by an audio system and released through it on the first
/// <see cref="Dispose"/>.
/// </summary>
public sealed class AudioSource : IDisposable
{
    private IAudioClip? _clip;
    private bool _disposed;

    internal AudioSource(AudioSystem audioSystem, Pointer<MIX_Track> sdlTrack)
    {
        AudioSystem = audioSystem;
        SdlTrack = sdlTrack;
    }

    internal AudioSystem AudioSystem { get; }

    internal Pointer<MIX_Track> SdlTrack { get; }

    /// <summary>
    /// Gets or sets the clip to play, made by this source's audio system; <see langword="null"/> stops
    /// the source.
    /// </summary>
    public IAudioClip? Clip
    {
        get => _clip;
        set
        {
            var track = Track;

            switch (value)
            {
                case null:
                    AudioSystem.SetTrackAudioCore(track, default);
                    break;
                case AudioBuffer buffer when buffer.AudioSystem == AudioSystem:
                    buffer.ThrowIfDisposed();
                    AudioSystem.SetTrackAudioCore(track, buffer.SdlAudio);
                    break;
                case AudioStream stream when stream.AudioSystem == AudioSystem:
                    stream.ThrowIfDisposed();
                    AudioSystem.SetTrackStreamCore(track, stream.Handle);
                    break;
                default:
                    throw new ArgumentException("The clip must be made by the source's audio system.", nameof(value));
            }

            _clip = value;
        }
    }

    public AudioSourceState State => AudioSystem.GetTrackStateCore(Track);

    /// <summary>
    /// Gets the track, once this source is known not to be disposed.
    /// </summary>
    private Pointer<MIX_Track> Track
    {
        get
        {
            ThrowIfDisposed();
            return SdlTrack;
        }
    }

    /// <param name="loopCount">How many times the clip plays again after the first; -1 for ever.</param>
    /// <param name="start">Where in the clip to start.</param>
    /// <param name="fadeIn">How long the gain takes to rise from 0.</param>
    public void Play(int loopCount = 0, TimeSpan start = default, TimeSpan fadeIn = default) =>
        AudioSystem.PlayTrackCore(Track, loopCount, start, fadeIn);

    public void Pause() => AudioSystem.PauseTrackCore(Track);

    public void Resume() => AudioSystem.ResumeTrackCore(Track);

    public void Stop() => AudioSystem.StopTrackCore(Track);

    public void SetGain(float gain) => AudioSystem.SetTrackGainCore(Track, gain);

    /// <inheritdoc cref="Play" path="/param[@name='loopCount']" />
    public void SetLoops(int loopCount) => AudioSystem.SetTrackLoopsCore(Track, loopCount);

    /// <summary>
    /// Places the sound in the listener's space, or with <see langword="null"/>, plays it unplaced.
    /// </summary>
    public void SetPosition(Vector3? position) => AudioSystem.SetTrack3DPositionCore(Track, position);

    public void Tag(string tag) => AudioSystem.TagTrackCore(Track, tag);

    public void Untag(string tag) => AudioSystem.UntagTrackCore(Track, tag);

    public void Dispose()
    {
        if (!_disposed)
        {
            _disposed = true;
            AudioSystem.DestroyTrackCore(SdlTrack);
        }
    }

    internal void ThrowIfDisposed() => ObjectDisposedException.ThrowIf(_disposed, this);
}
