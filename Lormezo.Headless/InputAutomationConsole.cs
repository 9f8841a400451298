using System.Collections.Concurrent;
using System.Diagnostics;
using Lormezo.Input;

namespace Lormezo.Headless;

/// <summary>
/// The headless app's source of events: it reads command lines on a thread of its own, so no frame
/// waits for one, and each frame runs the next line read, if any, through the interpreter. A reply
/// goes to standard output and an error to standard error as <c>error LINE: MESSAGE</c>, and the app
/// goes on; a blank line lets a frame pass, and the end of the input ends the app. Each frame's wall
/// time goes to the frame timing recorder, whose summary is written once the console is disposed with
/// the app.
/// </summary>
internal sealed class InputAutomationConsole : IEventSource, IDisposable
{
    private readonly InputAutomationCommandInterpreter _interpreter;
    private readonly TextReader _input;
    private readonly AppControl _appControl;
    private readonly IFrameTimingRecorder _frameTimingRecorder;

    /// <summary>
    /// The lines read and not yet run, then <see langword="null"/> for the end of the input.
    /// </summary>
    private readonly ConcurrentQueue<string?> _lines = new();
    private readonly Stopwatch _frameTime = new();

    internal InputAutomationConsole(
        InputAutomationCommandInterpreter interpreter,
        TextReader input,
        AppControl appControl,
        IFrameTimingRecorder frameTimingRecorder)
    {
        _interpreter = interpreter;
        _input = input;
        _appControl = appControl;
        _frameTimingRecorder = frameTimingRecorder;

        // Reading starts at once, so lines already written wait for the first frame. A background
        // thread lets a run that quits while the input stays open end.
        new Thread(ReadLines) { IsBackground = true, Name = "Automation console" }.Start();
    }

    /// <summary>
    /// Records the time since the last frame, from the second on, and runs the next line read.
    /// </summary>
    public void Process()
    {
        if (_frameTime.IsRunning)
        {
            _frameTimingRecorder.Record(_frameTime.Elapsed);
        }

        _frameTime.Restart();

        if (!_lines.TryDequeue(out var line))
        {
            return;
        }

        if (line is null)
        {
            _appControl.RequestQuit();
            return;
        }

        if (string.IsNullOrWhiteSpace(line))
        {
            return;
        }

        try
        {
            Console.WriteLine(_interpreter.Execute(line));
        }
        catch (Exception exception)
        {
            Console.Error.WriteLine($"error {line.Trim()}: {exception.Message}");
        }
    }

    public void Dispose() => Console.WriteLine("frame times: " + _frameTimingRecorder.Summarize());

    private void ReadLines()
    {
        while (_input.ReadLine() is { } line)
        {
            _lines.Enqueue(line);
        }

        _lines.Enqueue(null);
    }
}
