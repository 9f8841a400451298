/*
 * Classifies Roslyn type symbols against fixed Lormezo.Ecs type names by comparing display
 * strings. It also turns diagnostics into plain records and back. ClassifySpan unwraps an optional
 * wrapper, delegates to ClassifyRequiredSpan, and maps the result to an optional kind.
 * CreateDiagnostic reduces a Location to a DiagnosticInfo of lines and columns. Report rebuilds a
 * Roslyn diagnostic from that record with Error severity.
 */
using System;
using System.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;

namespace Lormezo.Ecs.Generator;

internal static class GeneratorSupport
{
    public const string EntityName = "Lormezo.Ecs.Entity";
    public const string TagName = "Lormezo.Ecs.ITag";
    public const string QueryName = "Lormezo.Ecs.Query";
    public const string SpawnerName = "Lormezo.Ecs.Spawner";
    private const string SpanName = "System.Span<T>";
    private const string ReadOnlySpanName = "System.ReadOnlySpan<T>";
    private const string OptionalName = "Lormezo.Ecs.Optional<TSpan>";

    public static bool IsTag(ITypeSymbol type)
    {
        // AllInterfaces includes inherited interfaces, so a type that implements ITag indirectly
        // also counts as a tag.
        return type.AllInterfaces.Any(implemented => implemented.ToDisplayString() == TagName);
    }

    public static SpanKind ClassifySpan(ITypeSymbol type, out ITypeSymbol? element)
    {
        element = null;
        if (type is not INamedTypeSymbol named || !named.IsGenericType)
        {
            return SpanKind.Invalid;
        }

        // ConstructedFrom is the unbound definition, so any Optional construction matches;
        // Optional<Span<X>> becomes OptionalSpan, a wrapped tag stays Tag, and a wrapped entity
        // span becomes Invalid.
        if (named.ConstructedFrom.ToDisplayString() == OptionalName)
        {
            return ClassifyRequiredSpan(named.TypeArguments[0], out element) switch
            {
                SpanKind.Span => SpanKind.OptionalSpan,
                SpanKind.ReadOnlySpan => SpanKind.OptionalReadOnlySpan,
                SpanKind.Tag => SpanKind.Tag,
                _ => SpanKind.Invalid
            };
        }

        return ClassifyRequiredSpan(named, out element);
    }

    private static SpanKind ClassifyRequiredSpan(ITypeSymbol type, out ITypeSymbol? element)
    {
        element = null;
        if (type is not INamedTypeSymbol named || !named.IsGenericType)
        {
            return SpanKind.Invalid;
        }

        var definition = named.ConstructedFrom.ToDisplayString();
        if (definition != SpanName && definition != ReadOnlySpanName)
        {
            return SpanKind.Invalid;
        }

        element = named.TypeArguments[0];
        // Entity elements are accepted only as ReadOnlySpan<Entity>; Span<Entity> is Invalid even
        // though element is still set.
        if (element.ToDisplayString() == EntityName)
        {
            return definition == ReadOnlySpanName ? SpanKind.Entities : SpanKind.Invalid;
        }

        // The tag test runs before the value-type test, so a tag element yields Tag whatever its
        // kind.
        if (IsTag(element))
        {
            return SpanKind.Tag;
        }

        // Remaining elements must be non-ref-like value types with no open type parameters, so a
        // generic struct built over T is rejected.
        if (!element.IsValueType || element.IsRefLikeType || ContainsTypeParameter(element))
        {
            return SpanKind.Invalid;
        }

        return definition == SpanName ? SpanKind.Span : SpanKind.ReadOnlySpan;
    }

    public static bool IsQueryType(INamedTypeSymbol type)
    {
        return IsConstructedFrom(type, QueryName);
    }

    public static INamedTypeSymbol? GetQueryBase(INamedTypeSymbol type)
    {
        return GetGenericBase(type, QueryName);
    }

    public static INamedTypeSymbol? GetSpawnerBase(INamedTypeSymbol type)
    {
        return GetGenericBase(type, SpawnerName);
    }

    private static bool IsConstructedFrom(INamedTypeSymbol type, string name)
    {
        // The "name<" prefix matches the definition at any arity, for example Query<T1, T2>, while
        // a non-generic type fails IsGenericType first.
        return type.IsGenericType && type.ConstructedFrom.ToDisplayString().StartsWith($"{name}<");
    }

    private static INamedTypeSymbol? GetGenericBase(INamedTypeSymbol type, string name)
    {
        // Checks the type itself before its bases and returns the nearest match, or null once the
        // base chain ends.
        for (var symbol = type; symbol is not null; symbol = symbol.BaseType)
        {
            if (IsConstructedFrom(symbol, name)) return symbol;
        }

        return null;
    }

    public static bool ContainsTypeParameter(ITypeSymbol type)
    {
        switch (type)
        {
            case ITypeParameterSymbol: return true;
            case IArrayTypeSymbol array: return ContainsTypeParameter(array.ElementType);
            case INamedTypeSymbol named:
                // The containing type is checked too, because a nested type such as Outer<T>.Inner
                // has no type arguments of its own.
                return named.TypeArguments.Any(ContainsTypeParameter) ||
                       (named.ContainingType is not null && ContainsTypeParameter(named.ContainingType));
            default:
                return false;
        }
    }

    public static DiagnosticInfo CreateDiagnostic(string id, string message, Location location)
    {
        // The position is kept only as a path and zero-based line and column numbers.
        var lineSpan = location.GetLineSpan();
        return new DiagnosticInfo(id, message, lineSpan.Path, lineSpan.StartLinePosition.Line, lineSpan.StartLinePosition.Character,
            lineSpan.EndLinePosition.Line, lineSpan.EndLinePosition.Character);
    }

    public static void Report(SourceProductionContext context, DiagnosticInfo diagnostic)
    {
        // Title and category are both "Lormezo.Ecs"; the empty text span at 0 leaves the reported
        // position to the stored line span.
        context.ReportDiagnostic(Diagnostic.Create(
            new DiagnosticDescriptor(diagnostic.Id, "Lormezo.Ecs", diagnostic.Message, "Lormezo.Ecs",
                DiagnosticSeverity.Error, true),
            Location.Create(diagnostic.FilePath, TextSpan.FromBounds(0, 0),
                new LinePositionSpan(new LinePosition(diagnostic.Line, diagnostic.Column),
                    new LinePosition(diagnostic.EndLine, diagnostic.EndColumn)))));
    }
}
