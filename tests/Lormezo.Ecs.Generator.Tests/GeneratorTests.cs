/*
 * Compiles each game snippet together with a shared preamble, runs the query-term, system and tag
 * generators over it, and checks that exactly one diagnostic comes back, with the expected id, at
 * the span the snippet marks. The markers are stripped before compiling. Their offsets become a
 * span of the stripped text, which is compared as line and column positions with the diagnostic's
 * location.
 */
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.Text;

namespace Lormezo.Ecs.Generator.Tests;

public class GeneratorTests
{
    /// <summary>
    /// Types every snippet can use. The text ends in a newline, so each snippet starts on a line of
    /// its own and its offsets begin at Game.Length.
    /// </summary>
    private const string Game = """
        using System;
        using Lormezo;
        using Lormezo.DependencyInjection;
        using Lormezo.Ecs;

        public record struct Position(int X, int Y);
        public record struct Boost(int Factor);
        public struct Mover : ITag;

        """;

    /// <summary>
    /// Runs the generators on <paramref name="source"/>, in which [| and |] mark where the one
    /// diagnostic must point.
    /// </summary>
    [Theory]
    [InlineData("PXECS002", "public sealed class Movers : [|Query<Span<Position>, ReadOnlySpan<Mover>>|];")]
    // Reported once, where the base is written, not again for the class that closes it.
    [InlineData("PXECS002", """
        public class Open<T> : [|Query<Span<T>, ReadOnlySpan<Mover>>|] where T : struct;
        public sealed class Closed : Open<Position>;
        """)]
    [InlineData("PXECS003", "public sealed class Moves : [|Query<Span<Position>, ReadOnlySpan<Position>>|];")]
    [InlineData("PXECS013", "public struct [|Frozen|] : ITag { public int Since; }")]
    [InlineData("PXECS014", """
        public sealed class Ticker : ISystem, IUpdatable { public void Update() { } }
        public static class Setup { public static void Add(ServiceCollection services) => [|services.AddSystem<Ticker>()|]; }
        """)]
    [InlineData("PXECS016", """
        public sealed class Boosted : Query<Span<Position>, Optional<ReadOnlySpan<Boost>>>, IWith<Boost>;
        public sealed class Boosting(Boosted boosted) : ISystem { public void Update() { } }
        public static class Setup { public static void Add(ServiceCollection services) => [|services.AddSystem<Boosting>()|]; }
        """)]
    public void GameAuthorsMistakeIsReportedWhereItIsWritten(string id, string source)
    {
        string text = Game + source.Replace("[|", "").Replace("|]", "");
        int start = Game.Length + source.IndexOf("[|", StringComparison.Ordinal);
        // The end subtracts 2 because the two-character [| before it is gone from text. For a
        // source "x [|ab|]" the start is Game.Length + 2 and the end is Game.Length + 6 - 2, which
        // covers just "ab".
        TextSpan marked = TextSpan.FromBounds(start, Game.Length + source.IndexOf("|]", StringComparison.Ordinal) - 2);
        var references = Directory.GetFiles(Path.GetDirectoryName(typeof(object).Assembly.Location)!, "*.dll")
            .Append(typeof(World).Assembly.Location).Append(typeof(IUpdatable).Assembly.Location)
            .Select(path => MetadataReference.CreateFromFile(path));
        var compilation = CSharpCompilation.Create("Game", [CSharpSyntaxTree.ParseText(text, path: "Game.cs")], references,
            new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary));

        // Assert.Single fails when none or more than one diagnostic is reported, which is how the
        // Open/Closed case shows the mistake is not reported again for the closing class.
        var diagnostic = Assert.Single(CSharpGeneratorDriver
            .Create(new QueryTermGenerator(), new SystemGenerator(), new TagGenerator())
            .RunGenerators(compilation).GetRunResult().Diagnostics);

        Assert.Equal(id, diagnostic.Id);
        // The expected span is measured on the same stripped text that was parsed.
        Assert.Equal(SourceText.From(text).Lines.GetLinePositionSpan(marked), diagnostic.Location.GetLineSpan().Span);
    }
}
