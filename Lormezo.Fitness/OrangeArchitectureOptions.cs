using System.Reflection;

namespace Lormezo.Fitness;

/// <summary>
/// The inputs to <see cref="OrangeArchitecture"/>.
/// </summary>
public sealed record OrangeArchitectureOptions(string GameName, IReadOnlyList<Assembly> Assemblies)
{
    /// <summary>
    /// The params overload lets callers list assemblies inline; an empty call gives an empty list.
    /// </summary>
    public OrangeArchitectureOptions(string gameName, params Assembly[] assemblies)
        : this(gameName, (IReadOnlyList<Assembly>)assemblies)
    {
    }

    /// <summary>
    /// Gets or initializes the namespaces admitted only as a single segment of a
    /// final-segment convention rather than as configured vocabulary: pure-data
    /// snapshots under <c>Maps</c>, the engine-to-UI ferry under <c>Bridge</c>, and
    /// the per-record files (<c>*.TerminologyTranslationPairs.g.cs</c>) under
    /// <c>Vocabulary</c>. The host passes its own namespace as-is, without applying a
    /// final-segment convention.
    /// </summary>
    public IReadOnlyList<ExtraNamespace> ExtraNamespaces { get; init; } = [];

    /// <summary>
    /// This is built from GameName on each read, so it follows whatever GameName the record holds,
    /// including one set by a with-expression.
    /// </summary>
    internal string VocabularyNamespace => $"{GameName}.Vocabulary";

    /// <summary>True when <paramref name="ns"/> is <c>GameName</c> or one of its conventional
    /// subspaces (<c>GameName.Vocabulary</c>, <c>GameName.Components</c>, ...)—the namespaces
    /// whose sealing TypesAreInNamedNamespaces enforces.</summary>
    internal bool IsNamed(string ns) =>
        ns == GameName || NamedNamespaceNames.Any(name => IsWithin(ns, $"{GameName}.{name}"));

    /// <summary>True when <paramref name="ns"/> is <paramref name="outer"/> or a
    /// dot-separated namespace nested inside it—so sibling and child spaces move
    /// together rather than over-matching by plain prefix.</summary>
    internal static bool IsWithin(string ns, string outer) =>
        ns == outer || ns.StartsWith(outer + ".", StringComparison.Ordinal);

    /// <summary>
    /// Only the game root and these subspaces count as named; every entry also covers its nested
    /// spaces, so "Saving" admits GameName.Saving.Slots. A namespace not listed here falls outside
    /// IsNamed.
    /// </summary>
    private static readonly string[] NamedNamespaceNames =
        ["Vocabulary", "Components", "Messages", "WorldAccess", "Forms", "Systems", "Rules", "Rendering", "Audio", "Saving"];
}
