using System.Diagnostics;

namespace Lormezo;

/// <summary>
/// The app's time as of the current frame: it changes only when a frame starts, so everything in a
/// frame sees the same time.
/// </summary>
public abstract class FrameClock
{
    /// <summary>
    /// Gets the number of frames started so far; 0 before the first.
    /// </summary>
    public ulong FrameNumber { get; private set; }

    /// <summary>
    /// Gets the time the app has run, not counting pauses, as of this frame's start.
    /// </summary>
    public ulong ElapsedNanoseconds { get; private set; }

    /// <inheritdoc cref="ElapsedNanoseconds" />
    public double ElapsedSeconds => ElapsedNanoseconds / 1e9;

    /// <summary>
    /// Gets the seconds from the previous frame's start to this one's.
    /// </summary>
    public double Delta { get; private set; }

    /// <summary>
    /// Starts the next frame at <paramref name="elapsedNanoseconds"/>, <paramref name="delta"/> seconds
    /// after the previous one.
    /// </summary>
    internal void AdvanceFrame(ulong elapsedNanoseconds, double delta)
    {
        FrameNumber++;
        ElapsedNanoseconds = elapsedNanoseconds;
        Delta = delta;
    }
}

/// <summary>
/// The frame clock that follows wall time, from the first frame's start.
/// </summary>
public class LormezoFrameClock : FrameClock
{
    private readonly Stopwatch _stopwatch = new();

    internal virtual void StartFrame()
    {
        if (FrameNumber is 0)
        {
            _stopwatch.Start();
        }

        var elapsed = (ulong)_stopwatch.Elapsed.Ticks * 100;
        AdvanceFrame(elapsed, (elapsed - ElapsedNanoseconds) / 1e9);
    }

    internal virtual void Pause() => _stopwatch.Stop();

    internal virtual void Resume() => _stopwatch.Start();
}
