namespace Lormezo.Ecs;

/// <summary>
/// Random-access lookup yielding read-only references to 3 components per entity. Sibling of <see cref="ComponentLookup{T1, T2, T3}"/>.
/// </summary>
public sealed class ReadOnlyComponentLookup<T1, T2, T3> : IUpdateScoped where T1 : struct where T2 : struct where T3 : struct
{
    /// <summary>
    /// Null outside an update unless the world constructor set it.
    /// </summary>
    private World? _world;

    /// <summary>
    /// Registers with the command buffer, so only the buffer binds or unbinds the world; until then
    /// every checked member throws.
    /// </summary>
    internal ReadOnlyComponentLookup(CommandBuffer commands) => commands.AddUpdateScoped(this);

    /// <summary>
    /// Binds the world at once without registering, so this instance works outside an update and
    /// SetWorld never clears it.
    /// </summary>
    internal ReadOnlyComponentLookup(World world) => _world = world;

    /// <summary>Whether <paramref name="entity"/> has all 3 components. Returns false once the entity has been destroyed.</summary>
    public bool Has(Entity entity)
    {
        // A destroyed or unknown entity gives a null archetype, so this returns false instead of
        // throwing.
        Archetype? archetype = (_world ?? Lookup.ThrowOutsideUpdate()).FindArchetype(entity);
        // The && chain stops at the first absent component.
        return archetype is not null && Lookup.Has<T1>(archetype) && Lookup.Has<T2>(archetype) && Lookup.Has<T3>(archetype);
    }

    /// <summary>Random access to the components of <paramref name="entity"/>.</summary>
    public ReadOnlyComponentRefs<T1, T2, T3> this[Entity entity]
    {
        get
        {
            // All three references share this row and archetype; passing them with in keeps
            // callers from writing through them.
            int row = (_world ?? Lookup.ThrowOutsideUpdate()).GetRow(entity, out Archetype archetype);
            return new(in World.GetComponent<T1>(archetype, row, entity), in World.GetComponent<T2>(archetype, row, entity), in World.GetComponent<T3>(archetype, row, entity));
        }
    }

    /// <summary>Random access without the checks the indexer performs.</summary>
    public ReadOnlyComponentRefs<T1, T2, T3> UnsafeGet(Entity entity)
    {
        // With no world bound this fails with a NullReferenceException, not the lookup error.
        int row = _world!.UnsafeGetRow(entity, out Archetype archetype);
        // Nothing here confirms the entity is alive or has each component.
        return new(in World.UnsafeGetComponent<T1>(archetype, row), in World.UnsafeGetComponent<T2>(archetype, row), in World.UnsafeGetComponent<T3>(archetype, row));
    }

    void IUpdateScoped.SetWorld(World? world) => _world = world;
}
