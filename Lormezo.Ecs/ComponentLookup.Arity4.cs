namespace Lormezo.Ecs;

/// <summary>
/// Random-access lookup yielding read-write references to 4 components per entity. Bound to a
/// world only while an update is running.
/// </summary>
public sealed class ComponentLookup<T1, T2, T3, T4> : IUpdateScoped where T1 : struct where T2 : struct where T3 : struct where T4 : struct
{
    /// <summary>
    /// Null outside an update; SetWorld sets it when the update starts and clears it when the
    /// update ends.
    /// </summary>
    private World? _world;

    /// <summary>
    /// Registers with the command buffer, so only the buffer binds or unbinds the world; until then
    /// every checked member throws.
    /// </summary>
    internal ComponentLookup(CommandBuffer commands) => commands.AddUpdateScoped(this);

    /// <summary>Whether <paramref name="entity"/> has all 4 components. Returns false once the entity has been destroyed.</summary>
    public bool Has(Entity entity)
    {
        // A destroyed or unknown entity gives a null archetype, so this returns false instead of
        // throwing; only a missing world throws.
        Archetype? archetype = (_world ?? Lookup.ThrowOutsideUpdate()).FindArchetype(entity);
        // The && chain stops at the first absent component, so later Has calls are skipped.
        return archetype is not null && Lookup.Has<T1>(archetype) && Lookup.Has<T2>(archetype) && Lookup.Has<T3>(archetype) && Lookup.Has<T4>(archetype);
    }

    /// <summary>Random access to the components of <paramref name="entity"/>.</summary>
    public ComponentRefs<T1, T2, T3, T4> this[Entity entity]
    {
        get
        {
            // All four references share the one row and archetype found here, so they always point
            // at the same entity.
            int row = (_world ?? Lookup.ThrowOutsideUpdate()).GetRow(entity, out Archetype archetype);
            return new(ref World.GetComponent<T1>(archetype, row, entity), ref World.GetComponent<T2>(archetype, row, entity), ref World.GetComponent<T3>(archetype, row, entity), ref World.GetComponent<T4>(archetype, row, entity));
        }
    }

    /// <summary>Random access without the checks the indexer performs.</summary>
    public ComponentRefs<T1, T2, T3, T4> UnsafeGet(Entity entity)
    {
        // Has no outside-update check: with no world bound this fails with a
        // NullReferenceException, not the lookup error.
        int row = _world!.UnsafeGetRow(entity, out Archetype archetype);
        // Nothing here confirms the entity is still alive or that its archetype holds each
        // component.
        return new(ref World.UnsafeGetComponent<T1>(archetype, row), ref World.UnsafeGetComponent<T2>(archetype, row), ref World.UnsafeGetComponent<T3>(archetype, row), ref World.UnsafeGetComponent<T4>(archetype, row));
    }

    void IUpdateScoped.SetWorld(World? world) => _world = world;
}
