/*
 * Collects the component ids that a query's spans and filters name, then checks them and turns
 * them into a QueryState. Read and Write put a data component in the required set, and
 * ReadOptional and WriteOptional put it in the optional set. With and Without only filter. Every
 * span goes through AddRead, which rejects tags and any component read twice. CreateState comes
 * after all terms are described, and it throws when nothing is required or when two sets overlap.
 */
namespace Lormezo.Ecs;

internal sealed class QueryDescription : IFilterDescription
{
    private readonly string             _subject;
    private readonly List<int>  _read     = [];
    private readonly List<int>  _required = [];
    private readonly List<int>  _optional = [];
    private readonly List<int>  _excluded = [];
    /// <summary>
    /// Set by any writable span and never cleared, so one Span&lt;T&gt; marks the whole query as
    /// writing.
    /// </summary>
    private          bool                _writes;

    public QueryDescription(string subject)
    {
        _subject = subject;
    }

    public void Read<T>()  where T : struct { AddRead<T>(); _required.Add(StaticTypeIdMap<ComponentTypes, T>.Id); }
    public void Write<T>() where T : struct { Read<T>(); _writes = true; }
    public void ReadOptional<T>()  where T : struct { AddRead<T>(); _optional.Add(StaticTypeIdMap<ComponentTypes, T>.Id); }
    public void WriteOptional<T>() where T : struct { ReadOptional<T>(); _writes = true; }
    /// <summary>
    /// With and Without skip AddRead, so tags are allowed here and no duplicate check is made.
    /// </summary>
    public void With<T>()    where T : struct => _required.Add(StaticTypeIdMap<ComponentTypes, T>.Id);
    public void Without<T>() where T : struct => _excluded.Add(StaticTypeIdMap<ComponentTypes, T>.Id);

    public QueryState CreateState()
    {
        var required = ComponentSet.From(_required);

        // A query whose spans are all Optional<...> and that has no IWith<...> reaches this with
        // an empty required set.
        if (required.Ids.IsEmpty)
        {
            throw new InvalidOperationException(
                _subject + " must require at least one component through Span<T>, ReadOnlySpan<T> or IWith<...>.");
        }

        var excluded = ComponentSet.From(_excluded);

        // When one id is both required and excluded, every archetype fails one of the two tests in
        // QueryState.Update.
        if (required.ContainsAny(excluded))
        {
            throw new InvalidOperationException(
                _subject + " both requires and excludes a component, so it matches no entity.");
        }

        var optional = ComponentSet.From(_optional);

        if (optional.ContainsAny(required) || optional.ContainsAny(excluded))
        {
            throw new InvalidOperationException(
                _subject + " reads a component as optional that IWith<...> or IWithout<...> " +
                "also names, so it is always present or always absent.");
        }

        return new QueryState(required, optional, excluded, _writes);
    }

    private void AddRead<T>() where T : struct
    {
        if (ColumnType<T>.Instance.IsTag)
        {
            throw new InvalidOperationException(
                $"{_subject} reads {StaticTypeIdMap<ComponentTypes, T>.Name}, a tag, which has no data. Filter " +
                $"on it with IWith<{StaticTypeIdMap<ComponentTypes, T>.Name}> or IWithout<{StaticTypeIdMap<ComponentTypes, T>.Name}> instead.");
        }

        var id = StaticTypeIdMap<ComponentTypes, T>.Id;

        // The check covers both Read and ReadOptional, so a component in both a Span<T> and an
        // Optional<ReadOnlySpan<T>> also throws.
        if (_read.Contains(id))
        {
            throw new InvalidOperationException(
                _subject + " reads " + StaticTypeIdMap<ComponentTypes, T>.Name + " in more than one span.");
        }

        _read.Add(id);
    }
}
