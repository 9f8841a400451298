using System.Globalization;
using System.Numerics;
using Lormezo.Input;
using XdlSharp;

namespace Lormezo.Headless;

/// <summary>
/// Runs the automation console's commands, one line each, its words split by spaces:
/// <code>
/// [@SCOPE] mouse move X Y | mouse by DX DY | mouse down|up|click BUTTON X Y | mouse wheel DX DY X Y | mouse leave
/// [@SCOPE] key down|up|press KEY       (KEY as SDL names its scancode, without SDL_SCANCODE_: RIGHT, A, SPACE)
/// [@SCOPE] text TEXT                   (TEXT is the rest of the line, its spaces kept)
/// gamepad connect | gamepad disconnect | gamepad down|up|press BUTTON | gamepad axis AXIS VALUE
/// [@SCOPE] capture PATH                (saves the window's last frame as a PNG)
/// quit
/// NAME WORDS...                        (a command the app registered)
/// </code>
/// Input goes through <see cref="InputAutomation"/> to the window of view scope SCOPE, the main window
/// without one.
/// </summary>
internal sealed class InputAutomationCommandInterpreter
{
    private static readonly Dictionary<string, string> Usages = new()
    {
        ["mouse"] = "mouse move X Y | by DX DY | down|up|click BUTTON X Y | wheel DX DY X Y | leave",
        ["key"] = "key down|up|press KEY",
        ["text"] = "text TEXT",
        ["gamepad"] = "gamepad connect | disconnect | down|up|press BUTTON | axis AXIS VALUE",
        ["capture"] = "capture PATH",
        ["quit"] = "quit",
    };

    private readonly InputAutomation _input;
    private readonly WindowRegistry _windowRegistry;
    private readonly IImageWriter _imageWriter;
    private readonly AppControl _appControl;
    private readonly AutomationCommandRegistry _commands;

    internal InputAutomationCommandInterpreter(
        InputAutomation inputAutomation,
        WindowRegistry windowRegistry,
        IImageWriter imageWriter,
        AppControl appControl,
        AutomationCommandRegistry commands)
    {
        _input = inputAutomation;
        _windowRegistry = windowRegistry;
        _imageWriter = imageWriter;
        _appControl = appControl;
        _commands = commands;
    }

    /// <summary>
    /// Runs <paramref name="line"/> and returns its reply: <c>ok</c>, the command, and what the command
    /// adds, such as a capture's size. A line that names no command, or names one wrongly, throws a
    /// <see cref="FormatException"/> saying so; a command that cannot be carried out throws too.
    /// </summary>
    internal string Execute(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var command = string.Join(' ', words);
        var scope = default(ViewScope);

        if (words is [['@', .. var id], ..])
        {
            scope = new ViewScope(int.TryParse(id, CultureInfo.InvariantCulture, out var scopeId) ? scopeId : throw new FormatException($"'{id}' is no view scope."));
            words = words[1..];
        }

        string? added = null;

        switch (words)
        {
            case ["mouse", "move", var x, var y]:
                _input.MouseMoveTo(ParseVector(x, y), scope);
                break;
            case ["mouse", "by", var x, var y]:
                _input.MouseMoveBy(ParseVector(x, y), scope);
                break;
            case ["mouse", "down", var button, var x, var y]:
                _input.MouseDown(Parse<MouseButton>(button), ParseVector(x, y), scope);
                break;
            case ["mouse", "up", var button, var x, var y]:
                _input.MouseUp(Parse<MouseButton>(button), ParseVector(x, y), scope);
                break;
            case ["mouse", "click", var button, var x, var y]:
                _input.MouseClick(Parse<MouseButton>(button), ParseVector(x, y), scope);
                break;
            case ["mouse", "wheel", var deltaX, var deltaY, var x, var y]:
                _input.MouseWheel(ParseVector(deltaX, deltaY), ParseVector(x, y), scope);
                break;
            case ["mouse", "leave"]:
                _input.MouseLeave(scope);
                break;
            case ["key", "down", var key]:
                _input.KeyDown(Parse<Scancode>(key, "SDL_SCANCODE_"), scope);
                break;
            case ["key", "up", var key]:
                _input.KeyUp(Parse<Scancode>(key, "SDL_SCANCODE_"), scope);
                break;
            case ["key", "press", var key]:
                _input.KeyPress(Parse<Scancode>(key, "SDL_SCANCODE_"), scope);
                break;
            case ["text", _, ..]:
                _input.TextInput(line[(line.IndexOf("text ", StringComparison.Ordinal) + "text ".Length)..], scope);
                break;
            case ["gamepad", "connect"]:
                _input.GamepadConnect();
                break;
            case ["gamepad", "disconnect"]:
                _input.GamepadDisconnect();
                break;
            case ["gamepad", "down", var button]:
                _input.GamepadButtonDown(Parse<GamepadButton>(button));
                break;
            case ["gamepad", "up", var button]:
                _input.GamepadButtonUp(Parse<GamepadButton>(button));
                break;
            case ["gamepad", "press", var button]:
                _input.GamepadButtonPress(Parse<GamepadButton>(button));
                break;
            case ["gamepad", "axis", var axis, var value]:
                _input.GamepadAxisMotion(Parse<SDL_GamepadAxis>(axis), ParseFloat(value));
                break;
            case ["capture", var path]:
                added = Capture(scope, path);
                break;
            case ["quit"]:
                _appControl.RequestQuit();
                break;
            case [var name, ..] when _commands.TryGetCommand(name, out var appCommand):
                added = appCommand(words[1..]);
                break;
            case [var name, ..] when Usages.TryGetValue(name, out var usage):
                throw new FormatException("Usage: " + usage);
            case [var name, ..]:
                throw new FormatException($"No command is named '{name}'.");
            default:
                throw new FormatException("The line names no command.");
        }

        return string.IsNullOrEmpty(added) ? "ok " + command : $"ok {command} {added}";
    }

    /// <summary>
    /// Saves the last frame of <paramref name="scope"/>'s window as a PNG at <paramref name="path"/>, and
    /// returns its size.
    /// </summary>
    private string Capture(ViewScope scope, string path)
    {
        if (!_windowRegistry.TryGetWindow(scope, out var window))
        {
            throw new ArgumentException($"No window shows view scope {scope.Id}.");
        }

        if (window is not OffscreenWindow offscreenWindow)
        {
            throw new InvalidOperationException($"Window {scope.Id} is no offscreen window, so its frames cannot be read back.");
        }

        using var image = offscreenWindow.ReadLastFrame();
        _imageWriter.SavePng(image, path);
        return $"{image.Size.Width}x{image.Size.Height}";
    }

    private static T Parse<T>(string name, string prefix = "") where T : struct, Enum =>
        Enum.TryParse<T>(prefix + name, ignoreCase: true, out var value) && Enum.IsDefined(value)
            ? value
            : throw new FormatException($"'{name}' is no {typeof(T).Name}.");

    private static float ParseFloat(string text) =>
        float.TryParse(text, CultureInfo.InvariantCulture, out var value) ? value : throw new FormatException($"'{text}' is no number.");

    private static Vector2 ParseVector(string x, string y) => new(ParseFloat(x), ParseFloat(y));
}
