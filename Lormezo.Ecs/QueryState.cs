/*
 * Holds a query's required, optional and excluded component sets and caches the archetypes that
 * match them. Update resumes from the position where it last stopped, so it depends on the world
 * only appending to its archetype list.
 */
using Lormezo.Collections;

namespace Lormezo.Ecs;

internal sealed class QueryState
{
    /// <summary>
    /// Count of archetypes from the start of the list that have already been tested.
    /// </summary>
    private int _checkedArchetypes;
    public FastList<Archetype> Matches { get; } = new(4);

    public QueryState(ComponentSet required, ComponentSet optional, ComponentSet excluded, bool writes)
    {
        Required = required;
        Optional = optional;
        Excluded = excluded;
        Writes = writes;
    }

    public ComponentSet Required     { get; }
    public ComponentSet Optional     { get; }
    public ComponentSet Excluded     { get; }
    public bool         Writes       { get; }

    // A newly created archetype may match, so the ones added since this query last ran are tested.
    public void Update(FastList<Archetype> archetypes)
    {
        while (_checkedArchetypes < archetypes.Length)
        {
            var archetype = archetypes[_checkedArchetypes];

            // Optional is not tested, so archetypes with or without those components match alike.
            if (archetype.Components.ContainsAll(Required)
             && !archetype.Components.ContainsAny(Excluded))
            {
                Matches.Add(archetype);
            }

            _checkedArchetypes++;
        }
    }
}
