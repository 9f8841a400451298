namespace Lormezo.Ecs;

// A set of components, used by a foreach. The source generator reads Span<T>,
// ReadOnlySpan<T>, Optional<...>, Optional<ReadOnlySpan<T>>, IWith<components> and
// IWithout<components> of fields and properties, and writes an implementation of it.
public abstract class Query
{
    private World?    _world;
    private QueryState? _state;

    internal QueryState State => _state!;

    // Described by the implementation the generator writes.
    private protected abstract void DescribeTerms(QueryDescription description);

    private protected Query()
    {
    }

    internal void Initialize(World world)
    {
        var description = new QueryDescription("The query " + GetType().Name);

        DescribeTerms(description);

        if (this is IWith with)
        {
            with.DescribeWith(description);
        }

        if (this is IWithout without)
        {
            without.DescribeWithout(description);
        }

        // The generated terms are described first, then IWith and IWithout, so every term is in
        // the description before CreateState validates it.
        _state  = description.CreateState();
        _world  = world;
    }

    // Resolves the registered term of a span type through QueryTerms.
    private protected void DescribeTerm<TSpan>(QueryDescription description)
        where TSpan : allows ref struct
    {
        // Instance is null until a Register method of QueryTerms has run for this span type; only
        // ReadOnlySpan<Entity> is set without registration.
        if (QueryTerm<TSpan>.Instance is not { } term)
        {
            throw new InvalidOperationException(
                $"The type argument {FormatType(typeof(TSpan))} of the query " + GetType().Name +
                " is not registered. The Lormezo.Ecs generator registers every " +
                "Span<T>, ReadOnlySpan<T> and Optional<...> of a component it sees in a " +
                "Query<...>; reference it as an analyzer.");
        }

        term.Describe(description);
    }

    private protected ColumnsEnumerator<TColumns> Enumerate<TColumns>() where TColumns : IColumns<TColumns>, allows ref struct
    {
        // _world stays null until Initialize, which a query made directly with new never gets.
        if (_world is null)
        {
            throw new InvalidOperationException(
                "The query " + GetType().Name + " was created with new. Get it from World.Query " +
                "or through a system's constructor.");
        }

        return new ColumnsEnumerator<TColumns>(_world.QueryArchetypes(_state!));
    }

    /// <summary>
    /// Strips the arity suffix and formats arguments recursively, so Optional`1 of Span`1 of
    /// Position prints as Optional&lt;Span&lt;Position&gt;&gt;.
    /// </summary>
    private static string FormatType(Type type) =>
        type.IsGenericType
            ? type.Name[..type.Name.IndexOf('`')] + "<" +
              string.Join(", ", type.GetGenericArguments().Select(FormatType)) + ">"
            : type.Name;
}
