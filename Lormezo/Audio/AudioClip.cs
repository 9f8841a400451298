using XdlSharp;

namespace Lormezo.Audio;

/// <summary>
/// A sound a source plays.
/// </summary>
public interface IAudioClip : IDisposable
{
    /// <summary>
    /// Gets how long the sound lasts, or <see langword="null"/> where that is not known ahead.
    /// </summary>
    TimeSpan? Duration { get; }
}

/// <summary>
/// A clip an audio system made, released through it once, on the first <see cref="Dispose"/>.
/// </summary>
public abstract class AudioClip : IAudioClip
{
    private bool _disposed;

    private protected AudioClip(AudioSystem audioSystem) => AudioSystem = audioSystem;

    internal AudioSystem AudioSystem { get; }

    public abstract TimeSpan? Duration { get; }

    public void Dispose()
    {
        if (!_disposed)
        {
            _disposed = true;
            Release();
        }
    }

    internal void ThrowIfDisposed() => ObjectDisposedException.ThrowIf(_disposed, this);

    private protected abstract void Release();
}

/// <summary>
/// A sound loaded whole.
/// </summary>
public sealed class AudioBuffer : AudioClip
{
    internal AudioBuffer(AudioSystem audioSystem, Pointer<MIX_Audio> sdlAudio)
        : base(audioSystem) => SdlAudio = sdlAudio;

    internal Pointer<MIX_Audio> SdlAudio { get; }

    public override TimeSpan? Duration
    {
        get
        {
            ThrowIfDisposed();
            return AudioSystem.GetAudioDurationCore(SdlAudio);
        }
    }

    private protected override void Release() => AudioSystem.DestroyAudioCore(SdlAudio);
}

/// <summary>
/// A sound read as it plays; its length is not known ahead.
/// </summary>
public sealed class AudioStream : AudioClip
{
    internal AudioStream(AudioSystem audioSystem, nint handle)
        : base(audioSystem) => Handle = handle;

    internal nint Handle { get; }

    public override TimeSpan? Duration => null;

    private protected override void Release() => AudioSystem.ReleaseStreamCore(Handle);
}
