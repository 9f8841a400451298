namespace Lormezo.Fitness;

/// <summary>
/// What one check found: its name and its violations, none when it passed.
/// </summary>
public sealed record FitnessResult(string Name, IReadOnlyList<string> Violations);

/// <summary>
/// The results of every check <see cref="OrangeArchitecture.Evaluate"/> runs.
/// </summary>
public sealed record FitnessReport(IReadOnlyList<FitnessResult> Results)
{
    /// <summary>True when no check found a violation.</summary>
    public bool Passed => Results.All(result => result.Violations.Count == 0);
}
