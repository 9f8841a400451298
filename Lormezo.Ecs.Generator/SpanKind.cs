// Describes what a query reads through the corresponding type argument.
#nullable enable
namespace Lormezo.Ecs.Generator
{
    /// <summary>
    /// Each member selects how the generator treats one type argument of a query.
    /// </summary>
    internal enum SpanKind
    {
        // The archetype's Entities collection.
        Entities,

        // A writable slice over a component's backing array.
        Span,

        // A read-only slice over a component's backing array.
        ReadOnlySpan,

        // An optional writable slice. The value is null when the archetype lacks the component.
        OptionalSpan,

        // An optional read-only slice. The value is null when the archetype lacks the component.
        OptionalReadOnlySpan,

        // A tag-membership query: the value is a marker, not a span of data.
        Tag,

        // The parameter type is unsupported. Carries a generator diagnostic instead.
        Invalid,
    }
}
