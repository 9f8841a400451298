using Lormezo.Collections;

namespace Lormezo.Ecs;

public ref struct ColumnsEnumerator<TColumns> where TColumns : IColumns<TColumns>, allows ref struct
{
    private ArchetypeEnumerator _archetypes;

    // Archetypes are enumerated by the query that produced the enumerator.
    internal ColumnsEnumerator(ArchetypeEnumerator archetypes)
    {
        _archetypes = archetypes;
    }

    public TColumns Current => TColumns.Create(_archetypes.Current);

    public bool MoveNext() => _archetypes.MoveNext();

    public void Dispose() => _archetypes.Dispose();
}

// The archetypes matching a query, returned one at a time. Empty archetypes are skipped.
internal ref struct ArchetypeEnumerator
{
    private readonly World             _world;
    private readonly FastList<Archetype>  _archetypes;
    private readonly long              _query;
    private int                        _index;

    /// <summary>
    /// _index starts at -1 so the first MoveNext lands on archetype 0.
    /// </summary>
    public ArchetypeEnumerator(World world, FastList<Archetype> archetypes)
    {
        _world      = world;
        _archetypes = archetypes;
        _index      = -1;

        // The foreach holds the components of one of its archetypes while an Add runs,
        // which must queue rather than move anything.
        _query = world.BeginQuery();
    }

    public Archetype Current => _archetypes[_index];

    public bool MoveNext()
    {
        while (++_index < _archetypes.Length)
        {
            // Archetypes with no rows stay matched but yield nothing to the foreach.
            if (_archetypes[_index].Count > 0)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Skipping Dispose leaves the query open on the world, so a foreach must end through Dispose.
    /// </summary>
    public void Dispose() => _world.EndQuery(_query);
}
