namespace Lormezo.App;

/// <summary>
/// How the app runs, as set up when it is built; an <see cref="DependencyInjection.ServiceCollection.OnActivated"/>
/// callback may change it before anything reads it.
/// </summary>
public sealed class LormezoConfig
{
    /// <summary>
    /// Gets or sets a value indicating whether the app keeps to itself, as a test or headless run does.
    /// </summary>
    public bool IsIsolated { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the app reads commands from its console.
    /// </summary>
    public bool EnableCommandConsole { get; set; }
}

/// <summary>
/// Reads settings of <see cref="LormezoConfig"/> from environment variables.
/// </summary>
internal static class LormezoConfigEnvironment
{
    /// <summary>
    /// Returns <paramref name="configured"/> where the variable <paramref name="name"/> is unset or
    /// blank, else its <paramref name="value"/>: true or false, 1 or 0.
    /// </summary>
    internal static bool ResolveBoolean(bool configured, string name, string? value)
    {
        if (string.IsNullOrWhiteSpace(value))
        {
            return configured;
        }

        return value.Trim() switch
        {
            "1" => true,
            "0" => false,
            var text when bool.TryParse(text, out var parsed) => parsed,
            _ => throw new LormezoException($"The environment variable {name} is '{value}'; set it to true, false, 1 or 0."),
        };
    }
}
