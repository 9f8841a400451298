/*
 * Runs the OrangeArchitecture checks against the sample game, built both broken and mended, and
 * against this assembly, whose fixture queries and systems exercise the shared-component ordering
 * rule. This assembly's ordering violations are computed once into Unordered, and each of three
 * tests asserts that one fixture system is not named there. The fixtures never run; the checks
 * only inspect their types.
 */
#pragma warning disable CS9113 // The fixtures' constructors are read by reflection only.

using System.Reflection;
using Lormezo.Ecs;

namespace Lormezo.Fitness.Tests;

public record struct Spot(int X);
public record struct Speed(int X);
public record struct Seed(int X);
public record struct Sprout(int X);
public record struct Step(int X);
public struct Held;

// A With and a Without of Held keep these two apart.
public sealed class HeldSpots : Query<Span<Spot>>, IWith<Held>;
public sealed class FreeSpots : Query<ReadOnlySpan<Spot>>, IWithout<Held>;
/// <summary>
/// MoveHeld writes Spot and ReadFree reads it, so the test expects no missing-order report for this
/// pair.
/// </summary>
public sealed class MoveHeld(HeldSpots spots) : ISystem { public void Update() { } }
public sealed class ReadFree(FreeSpots spots) : ISystem { public void Update() { } }

// The spawner adds no Sprout, which the query requires.
public sealed class SeedSpawner : Spawner<Seed>;
/// <summary>
/// Sow and Grow share Seed with no declared order, and the test expects them not to be reported.
/// </summary>
public sealed class Sow(SeedSpawner seeds) : ISystem { public void Update() { } }
public sealed class Grow(Query<ReadOnlySpan<Seed>, ReadOnlySpan<Sprout>> grown) : ISystem { public void Update() { } }

// First runs before Middle, which runs before Last.
public sealed class First(Query<Span<Step>> steps) : ISystem, IBefore<Middle> { public void Update() { } }
/// <summary>
/// Middle touches no Step, so First and Last are ordered only through the IBefore chain.
/// </summary>
public sealed class Middle : ISystem, IBefore<Last> { public void Update() { } }
public sealed class Last(Query<ReadOnlySpan<Step>> steps) : ISystem { public void Update() { } }

public class FitnessTests
{
    private static readonly ExtraNamespace Ui = new("Sample.Ui", "views and their view models fit no named namespace");

    /// <summary>
    /// Loads the sample assembly by name and allows Sample.Ui as an extra namespace.
    /// </summary>
    private static OrangeArchitectureOptions Sample(string assembly) =>
        new("Sample", Assembly.Load(assembly)) { ExtraNamespaces = [Ui] };

    /// <summary>
    /// Computed once for this assembly and shared by the three SharedComponents tests.
    /// </summary>
    private static readonly IReadOnlyList<string> Unordered = OrangeArchitecture.SharedComponentsHaveADeclaredOrder(
        new OrangeArchitectureOptions("Lormezo.Fitness.Tests", typeof(FitnessTests).Assembly));

    [Fact]
    public void Evaluate_NamesEachOffendingTypeAndPassesTheMendedGame()
    {
        string[] offenders =
        [
            "Sample.Ui.ScoreView:", "Sample.Rendering.BoardRenderer:", "Sample.Rendering.HudUpdater:", "Sample.Audio.AudioUpdater:",
            "Sample.Ui.ScoreViewModel:", "Sample.Vocabulary.Card:", "Sample.Components.Trail:", "Sample.Helpers:",
            "Sample.Systems.MoveSystem and Sample.Systems.ScoreSystem:",
        ];

        var broken = OrangeArchitecture.Evaluate(Sample("Lormezo.Fitness.SampleGame"));
        var mended = OrangeArchitecture.Evaluate(Sample("Lormezo.Fitness.SampleGame.Mended"));

        // There must be nine results, each with exactly one violation whose text starts with the
        // offender at the same position, so the order of the results matters too.
        Assert.Equal(offenders.Length, broken.Results.Count);
        Assert.All(broken.Results.Zip(offenders), pair => Assert.StartsWith(pair.Second, Assert.Single(pair.First.Violations)));
        Assert.False(broken.Passed);
        // On failure, the message lists every violation found in the mended game.
        Assert.True(mended.Passed, string.Join("\n", mended.Results.SelectMany(result => result.Violations)));
    }

    [Fact]
    public void SharedComponents_WithAndWithoutOfOneComponentKeepSystemsApart() =>
        Assert.DoesNotContain(Unordered, violation => violation.Contains(nameof(ReadFree)));

    [Fact]
    public void SharedComponents_SpawnerMeetsNoQueryRequiringWhatItDoesNotAdd() =>
        Assert.DoesNotContain(Unordered, violation => violation.Contains(nameof(Grow)));

    [Fact]
    public void SharedComponents_OrderDeclaredThroughAChainCounts() =>
        Assert.DoesNotContain(Unordered, violation => violation.Contains(nameof(Last)));

    [Fact]
    public void TypesAreInNamedNamespaces_ReportsAnExtraNamespaceWithoutReasonOrTypes()
    {
        var options = Sample("Lormezo.Fitness.SampleGame.Mended") with
        {
            ExtraNamespaces = [Ui with { Justification = " " }, new("Sample.Gone", "kept for old saves")],
        };

        // A justification of only whitespace counts as no reason, and a listed namespace that
        // holds no types is reported. Nothing else in the mended game breaks this check.
        Assert.Equal(
            ["Sample.Ui: listed in ExtraNamespaces without a reason", "Sample.Gone: listed in ExtraNamespaces but holds no types"],
            OrangeArchitecture.TypesAreInNamedNamespaces(options));
    }
}
