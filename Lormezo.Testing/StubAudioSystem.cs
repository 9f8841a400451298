/*
 * A headless audio system that hands out fake, distinct native handles and keeps each track's play
 * state, clip presence and tags in dictionaries, so tests can drive and inspect playback without
 * audio output. Handles come from one interlocked counter cast to pointers. Loading audio and
 * opening streams record the path for LoadedPath, and creating a track registers a StubTrack that
 * later track and tag calls look up by handle. Every state change applies a transition and then
 * forces a playing track without a clip back to stopped. Gain, loop, position and destroy calls do
 * nothing.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using System.Threading;

using Lormezo.Audio;

using XdlSharp;

namespace Lormezo.Testing;

/// <summary>A headless <see cref="AudioSystem"/> that performs no audio output.</summary>
public sealed class StubAudioSystem : AudioSystem
{
    /// <summary>
    /// Guards all three dictionaries and the mutable fields of every StubTrack.
    /// </summary>
    private readonly Lock _lock = new();
    /// <summary>
    /// DestroyTrackCore removes entries, so any later call with that track handle throws
    /// KeyNotFoundException from the indexer.
    /// </summary>
    private readonly Dictionary<nint, StubTrack> _tracks = [];
    /// <summary>
    /// Entries are never removed, so LoadedPath still answers after the audio is destroyed; the
    /// same holds for released streams below.
    /// </summary>
    private readonly Dictionary<nint, string> _audioPaths = [];
    private readonly Dictionary<nint, string> _streamPaths = [];
    /// <summary>
    /// Shared by audio, stream and track handles alike, so no two handles of any kind are
    /// equal; starts at 0, so the first handle is 1 and none is null.
    /// </summary>
    private long _lastHandle;

    /// <summary>Simulates estimated finish: a playing source becomes <see cref="AudioSourceState.Stopped"/>.</summary>
    /// <param name="source">The source to finish.</param>
    public void Finish(AudioSource source)
    {
        ArgumentNullException.ThrowIfNull(source);
        ThrowIfNotOwn(source.AudioSystem, nameof(source));
        source.ThrowIfDisposed();

        using Lock.Scope _ = _lock.EnterScope();
        // Sets Stopped from any state, Paused included, without consulting HasClip.
        _tracks[source.SdlTrack].State = AudioSourceState.Stopped;
    }

    /// <summary>Gets the path a clip was loaded from so tests can assert the routed path.</summary>
    /// <param name="clip">The clip to inspect.</param>
    /// <returns>The original path string.</returns>
    public string LoadedPath(IAudioClip clip)
    {
        ArgumentNullException.ThrowIfNull(clip);
        if (clip is not AudioClip c) throw new ArgumentException("Audio clip must be created by this audio system.", nameof(clip));
        ThrowIfNotOwn(c.AudioSystem, nameof(clip));

        using Lock.Scope _ = _lock.EnterScope();
        // Buffers are looked up by their audio handle and streams by their stream handle; any
        // other clip type is rejected.
        return clip is AudioBuffer b ? _audioPaths[b.SdlAudio] : (clip is AudioStream s ? StreamPath(s) : throw new ArgumentException("Audio clip must be created by this audio system.", nameof(clip)));
    }

    internal override Pointer<MIX_Audio> LoadAudioCore(ReadOnlySpan<char> path)
    {
        // The handle is taken outside the lock because the counter is incremented atomically.
        Pointer<MIX_Audio> handle = NextHandle<MIX_Audio>();
        using Lock.Scope _ = _lock.EnterScope();
        _audioPaths[handle] = path.ToString();
        return handle;
    }

    internal override void DestroyAudioCore(Pointer<MIX_Audio> audio) { }

    internal override TimeSpan? GetAudioDurationCore(Pointer<MIX_Audio> audio) => TimeSpan.Zero;

    internal override nint OpenStreamCore(ReadOnlySpan<char> path)
    {
        nint handle = NextHandle<byte>();
        using Lock.Scope _ = _lock.EnterScope();
        _streamPaths[handle] = path.ToString();
        return handle;
    }

    internal override void ReleaseStreamCore(nint stream) { }

    internal override Pointer<MIX_Track> CreateTrackCore()
    {
        Pointer<MIX_Track> handle = NextHandle<MIX_Track>();
        using Lock.Scope _ = _lock.EnterScope();
        // Add rather than the indexer: a repeated handle would throw, but the shared counter only
        // increases.
        _tracks.Add(handle, new StubTrack());
        return handle;
    }

    internal override void DestroyTrackCore(Pointer<MIX_Track> track)
    {
        using Lock.Scope _ = _lock.EnterScope();
        _tracks.Remove(track);
    }

    /// <summary>
    /// A null audio pointer clears the clip, which also stops the track if it was playing.
    /// </summary>
    internal override void SetTrackAudioCore(Pointer<MIX_Track> track, Pointer<MIX_Audio> audio) => SetHasClip(track, !audio.IsNull);

    internal override void SetTrackStreamCore(Pointer<MIX_Track> track, nint stream) => SetHasClip(track, stream != 0);

    /// <summary>
    /// Loop count, start and fade-in are ignored; on a track with no clip, Playing is immediately
    /// turned into Stopped by SetState.
    /// </summary>
    internal override void PlayTrackCore(Pointer<MIX_Track> track, int loopCount, TimeSpan start, TimeSpan fadeIn)
        => SetState(track, _ => AudioSourceState.Playing);

    internal override void PauseTrackCore(Pointer<MIX_Track> track) => SetState(track, Pause);

    internal override void ResumeTrackCore(Pointer<MIX_Track> track) => SetState(track, Resume);

    internal override void StopTrackCore(Pointer<MIX_Track> track) => SetState(track, _ => AudioSourceState.Stopped);

    internal override AudioSourceState GetTrackStateCore(Pointer<MIX_Track> track)
    {
        using Lock.Scope _ = _lock.EnterScope();
        return _tracks[track].State;
    }

    internal override void SetTrackGainCore(Pointer<MIX_Track> track, float gain) { }

    internal override void SetTrackLoopsCore(Pointer<MIX_Track> track, int loopCount) { }

    internal override void SetTrack3DPositionCore(Pointer<MIX_Track> track, Vector3? position) { }

    internal override void TagTrackCore(Pointer<MIX_Track> track, string tag)
    {
        using Lock.Scope _ = _lock.EnterScope();
        _tracks[track].Tags.Add(tag);
    }

    internal override void UntagTrackCore(Pointer<MIX_Track> track, string tag)
    {
        using Lock.Scope _ = _lock.EnterScope();
        _tracks[track].Tags.Remove(tag);
    }

    internal override void SetTagGainCore(string tag, float gain) { }

    internal override void PauseTagCore(string tag) => SetTaggedState(tag, Pause);

    internal override void ResumeTagCore(string tag) => SetTaggedState(tag, Resume);

    internal override void StopTagCore(string tag) => SetTaggedState(tag, _ => AudioSourceState.Stopped);

    internal override void SetMasterGainCore(float gain) { }

    internal override void DestroyCore() { }

    private string StreamPath(AudioStream stream)
    {
        stream.ThrowIfDisposed();
        return _streamPaths[stream.Handle];
    }

    /// <summary>
    /// Only Playing changes; Stopped and Paused pass through unchanged, and Resume is the mirror of
    /// this.
    /// </summary>
    private static AudioSourceState Pause(AudioSourceState state)
        => state is AudioSourceState.Playing ? AudioSourceState.Paused : state;

    private static AudioSourceState Resume(AudioSourceState state)
        => state is AudioSourceState.Paused ? AudioSourceState.Playing : state;

    private void SetState(Pointer<MIX_Track> track, Func<AudioSourceState, AudioSourceState> change)
    {
        using Lock.Scope _ = _lock.EnterScope();
        StubTrack t = _tracks[track];
        t.State = change(t.State);
        // Runs after every transition, so Play on a clipless track ends as Stopped rather than
        // Playing.
        t.State = StopWithoutClip(t);
    }

    private void SetHasClip(Pointer<MIX_Track> track, bool hasClip)
    {
        using Lock.Scope _ = _lock.EnterScope();
        StubTrack t = _tracks[track];
        t.HasClip = hasClip;
        t.State = StopWithoutClip(t);
    }

    /// <summary>
    /// Only Playing is demoted; a clipless track that is Paused stays Paused.
    /// </summary>
    private static AudioSourceState StopWithoutClip(StubTrack track)
        => !track.HasClip && track.State is AudioSourceState.Playing ? AudioSourceState.Stopped : track.State;

    private void SetTaggedState(string tag, Func<AudioSourceState, AudioSourceState> change)
    {
        using Lock.Scope _ = _lock.EnterScope();
        // Every track carrying the tag changes under a single lock, so no other caller sees a
        // partly applied tag operation.
        foreach (StubTrack t in _tracks.Values)
        {
            if (t.Tags.Contains(tag))
            {
                t.State = change(t.State);
                t.State = StopWithoutClip(t);
            }
        }
    }

    private void ThrowIfNotOwn(AudioSystem audioSystem, string parameterName)
    {
        // Compared by reference so an object from another instance, even another StubAudioSystem,
        // is rejected.
        if (!ReferenceEquals(audioSystem, this))
        {
            throw new ArgumentException("The audio object must be created by this audio system.", parameterName);
        }
    }

    /// <summary>
    /// The counter value itself becomes the address: the first call returns a pointer with value 1.
    /// These pointers are only used as keys here, never dereferenced.
    /// </summary>
    private unsafe Pointer<T> NextHandle<T>() where T : unmanaged
        => (T*)Interlocked.Increment(ref _lastHandle);

    private sealed class StubTrack
    {
        public AudioSourceState State { get; set; }
        public bool HasClip { get; set; }
        /// <summary>
        /// Tags are compared case-sensitively; adding a tag twice or removing an absent one has no
        /// effect.
        /// </summary>
        public HashSet<string> Tags { get; } = new(StringComparer.Ordinal);
    }
}
