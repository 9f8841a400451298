using System.Diagnostics.CodeAnalysis;

namespace Lormezo.Headless;

/// <summary>
/// The commands an app adds to the automation console, by name. A command takes the words that follow
/// its name and returns what its reply adds, if anything; an exception it throws is reported as the
/// command's error.
/// </summary>
public sealed class AutomationCommandRegistry
{
    private readonly Dictionary<string, Func<string[], string?>> _commands = [];

    public void Register(string name, Func<string[], string?> command) => _commands.Add(name, command);

    internal bool TryGetCommand(string name, [MaybeNullWhen(false)] out Func<string[], string?> command) =>
        _commands.TryGetValue(name, out command);
}
