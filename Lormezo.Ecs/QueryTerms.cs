/*
 * Registers one QueryTerm per span type, pairing a delegate that describes the span to a
 * QueryDescription with one that builds the span from an archetype. The ??= keeps the first
 * instance, so repeated registration changes nothing.
 */
namespace Lormezo.Ecs;

// What describes a span of a Query implementation to a filter. Each span type is registered
// once; the entity span is registered by QueryTerm itself.
public static class QueryTerms
{
    public static void RegisterSpan<T>()         where T : struct => QueryTerm<Span<T>>.Instance ??= new(d => d.Write<T>(),    a => a.GetSpan<T>());
    public static void RegisterReadOnlySpan<T>() where T : struct => QueryTerm<ReadOnlySpan<T>>.Instance ??= new(d => d.Read<T>(),     a => a.GetSpan<T>());
    /// <summary>
    /// A column index of -1 means the archetype lacks the component, so this gives a default
    /// Optional. The description still marks the query as writing.
    /// </summary>
    public static void RegisterOptionalSpan<T>()         where T : struct => QueryTerm<Optional<Span<T>>>.Instance ??= new(d => d.WriteOptional<T>(), a => a.GetColumnIndex(StaticTypeIdMap<ComponentTypes, T>.Id) != -1 ? new Optional<Span<T>>(a.GetSpan<T>()) : default);
    public static void RegisterOptionalReadOnlySpan<T>() where T : struct => QueryTerm<Optional<ReadOnlySpan<T>>>.Instance ??= new(d => d.ReadOptional<T>(), a => a.GetColumnIndex(StaticTypeIdMap<ComponentTypes, T>.Id) != -1 ? new Optional<ReadOnlySpan<T>>(a.GetSpan<T>()) : default);
}

internal sealed class QueryTerm<TSpan> where TSpan : allows ref struct
{
    public QueryTerm(Action<QueryDescription> describe, Func<Archetype, TSpan> create)
    {
        Describe = describe;
        Create = create;
    }

    public Action<QueryDescription> Describe { get; }
    public Func<Archetype, TSpan>   Create   { get; }

    /// <summary>
    /// The static initializer fills in the entity span. It describes nothing, so it adds no
    /// requirement, and it reads the archetype's Entities.
    /// </summary>
    public static QueryTerm<TSpan>? Instance = typeof(TSpan) == typeof(ReadOnlySpan<Entity>)
        ? (QueryTerm<TSpan>)(object)new QueryTerm<ReadOnlySpan<Entity>>(_ => { }, a => a.Entities)
        : null;
}
