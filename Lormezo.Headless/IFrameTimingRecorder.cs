namespace Lormezo.Headless;

/// <summary>
/// Records how much wall time each frame of a headless run takes, for the automation console to report
/// when the run ends.
/// </summary>
public interface IFrameTimingRecorder
{
    void Record(TimeSpan frameTime);

    /// <summary>
    /// Describes the frames recorded so far in one line.
    /// </summary>
    string Summarize();
}

/// <summary>
/// Counts the frames and keeps their total and longest time.
/// </summary>
internal sealed class FrameTimingRecorder : IFrameTimingRecorder
{
    private int _frames;
    private TimeSpan _total;
    private TimeSpan _longest;

    public void Record(TimeSpan frameTime)
    {
        _frames++;
        _total += frameTime;
        _longest = frameTime > _longest ? frameTime : _longest;
    }

    public string Summarize() => FormattableString.Invariant(
        $"{_frames} frames, {(_frames is 0 ? 0 : _total.TotalMilliseconds / _frames):0.0} ms mean, {_longest.TotalMilliseconds:0.0} ms longest");
}
