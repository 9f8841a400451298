using System.Numerics;
using XdlSharp;

namespace Lormezo.Audio;

/// <summary>
/// Plays sound: it loads clips, opens streams and makes the sources that play them. Sources carry tags
/// to change many at once; a gain is a factor, 1 as loaded.
/// </summary>
public interface IAudioSystem
{
    /// <summary>
    /// Loads the whole sound at <paramref name="path"/>.
    /// </summary>
    IAudioClip LoadClip(string path);

    /// <summary>
    /// Opens the sound at <paramref name="path"/> to be read as it plays, as music is.
    /// </summary>
    IAudioClip OpenStream(string path);

    AudioSource CreateSource();

    void SetMasterGain(float gain);

    void SetTagGain(string tag, float gain);

    void PauseTag(string tag);

    void ResumeTag(string tag);

    void StopTag(string tag);
}

/// <summary>
/// The audio system a platform implements through its <c>…Core</c> members; the clips and sources it
/// makes work only with it.
/// </summary>
public abstract class AudioSystem : IAudioSystem, IDisposable
{
    private bool _disposed;

    public IAudioClip LoadClip(string path) => new AudioBuffer(this, LoadAudioCore(path));

    public IAudioClip OpenStream(string path) => new AudioStream(this, OpenStreamCore(path));

    public AudioSource CreateSource() => new(this, CreateTrackCore());

    public void SetMasterGain(float gain) => SetMasterGainCore(gain);

    public void SetTagGain(string tag, float gain) => SetTagGainCore(tag, gain);

    public void PauseTag(string tag) => PauseTagCore(tag);

    public void ResumeTag(string tag) => ResumeTagCore(tag);

    public void StopTag(string tag) => StopTagCore(tag);

    /// <summary>
    /// Closes the audio device; the clips and sources it made are released by disposing them.
    /// </summary>
    public void Dispose()
    {
        if (!_disposed)
        {
            _disposed = true;
            DestroyCore();
        }
    }

    internal abstract Pointer<MIX_Audio> LoadAudioCore(ReadOnlySpan<char> path);

    internal abstract void DestroyAudioCore(Pointer<MIX_Audio> audio);

    internal abstract TimeSpan? GetAudioDurationCore(Pointer<MIX_Audio> audio);

    internal abstract nint OpenStreamCore(ReadOnlySpan<char> path);

    internal abstract void ReleaseStreamCore(nint stream);

    internal abstract Pointer<MIX_Track> CreateTrackCore();

    internal abstract void DestroyTrackCore(Pointer<MIX_Track> track);

    /// <summary>
    /// Sets the clip a track plays; the null pointer clears it.
    /// </summary>
    internal abstract void SetTrackAudioCore(Pointer<MIX_Track> track, Pointer<MIX_Audio> audio);

    internal abstract void SetTrackStreamCore(Pointer<MIX_Track> track, nint stream);

    internal abstract void PlayTrackCore(Pointer<MIX_Track> track, int loopCount, TimeSpan start, TimeSpan fadeIn);

    internal abstract void PauseTrackCore(Pointer<MIX_Track> track);

    internal abstract void ResumeTrackCore(Pointer<MIX_Track> track);

    internal abstract void StopTrackCore(Pointer<MIX_Track> track);

    internal abstract AudioSourceState GetTrackStateCore(Pointer<MIX_Track> track);

    internal abstract void SetTrackGainCore(Pointer<MIX_Track> track, float gain);

    internal abstract void SetTrackLoopsCore(Pointer<MIX_Track> track, int loopCount);

    internal abstract void SetTrack3DPositionCore(Pointer<MIX_Track> track, Vector3? position);

    internal abstract void TagTrackCore(Pointer<MIX_Track> track, string tag);

    internal abstract void UntagTrackCore(Pointer<MIX_Track> track, string tag);

    internal abstract void SetTagGainCore(string tag, float gain);

    internal abstract void PauseTagCore(string tag);

    internal abstract void ResumeTagCore(string tag);

    internal abstract void StopTagCore(string tag);

    internal abstract void SetMasterGainCore(float gain);

    internal abstract void DestroyCore();
}
