namespace Lormezo.Ecs;

using System.Runtime.CompilerServices;

/// <summary>
/// Reads and writes a component of an entity just like a query does, but
/// while running a system from outside it: random access to the entity
/// instead of the enumeration order.
/// </summary>
/// <typeparam name="T">
/// The type of the component.
/// </typeparam>
public sealed class ComponentLookup<T> : IUpdateScoped where T : struct {
  private World? _world;

  internal ComponentLookup (CommandBuffer commands) {
    commands.AddUpdateScoped(this);
  }

  /// <summary>
  /// Whether the entity is alive and has the component.
  /// </summary>
  public bool Has (Entity entity) {
    return (_world ?? Lookup.ThrowOutsideUpdate()).IsAliveWith<T>(entity);
  }

  /// <summary>
  /// The entity's component.
  /// </summary>
  /// <exception cref="System.ArgumentException">The entity is not alive.</exception>
  /// <exception cref="System.InvalidOperationException">
  /// The entity lacks the component.
  /// </exception>
  public ref T this[Entity entity] {
    get {
      return ref (_world ?? Lookup.ThrowOutsideUpdate()).Get<T>(entity);
    }
  }

  /// <summary>
  /// Like <see cref="this[Entity]"/>, without validating the entity or the
  /// component.
  /// </summary>
  public ref T UnsafeGet (Entity entity) {
    return ref _world!.UnsafeGet<T>(entity);
  }

  void IUpdateScoped.SetWorld (World? world) => _world = world;
}

/// <summary>
/// Reads and writes two components of an entity just like a query does, but
/// while running a system from outside it: random access to the entity
/// instead of the enumeration order.
/// </summary>
/// <typeparam name="T1">
/// The type of the first component.
/// </typeparam>
/// <typeparam name="T2">
/// The type of the second component.
/// </typeparam>
public sealed class ComponentLookup<T1, T2> : IUpdateScoped where T1 : struct where T2 : struct {
  private World? _world;

  internal ComponentLookup (CommandBuffer commands) {
    commands.AddUpdateScoped(this);
  }

  /// <summary>
  /// Whether the entity is alive and has both components.
  /// </summary>
  public bool Has (Entity entity) {
    // Outside an update the world is null and the lookup throws rather than reading a stale world.
    Archetype? archetype = (_world ?? Lookup.ThrowOutsideUpdate()).FindArchetype(entity);

    return (archetype != null) && Lookup.Has<T1>(archetype) && Lookup.Has<T2>(archetype);
  }

  /// <summary>
  /// The entity's components.
  /// </summary>
  /// <exception cref="System.ArgumentException">The entity is not alive.</exception>
  /// <exception cref="System.InvalidOperationException">
  /// The entity lacks a component.
  /// </exception>
  public ComponentRefs<T1, T2> this[Entity entity] {
    get {
      // GetRow throws for an entity that is not alive; GetComponent throws for a missing
      // component.
      int row = (_world ?? Lookup.ThrowOutsideUpdate()).GetRow(entity, out Archetype archetype);

      return new ComponentRefs<T1, T2>(
          ref World.GetComponent<T1>(archetype, row, entity),
          ref World.GetComponent<T2>(archetype, row, entity));
    }
  }

  /// <summary>
  /// Like <see cref="this[Entity]"/>, without validating the entity or the
  /// components.
  /// </summary>
  public ComponentRefs<T1, T2> UnsafeGet (Entity entity) {
    // Outside an update _world is null, and this throws a NullReferenceException rather than the
    // lookup's message.
    int     row       = _world!.UnsafeGetRow(entity, out Archetype archetype);

    return new ComponentRefs<T1, T2>(
        ref World.UnsafeGetComponent<T1>(archetype, row),
        ref World.UnsafeGetComponent<T2>(archetype, row));
  }

  /// <summary>
  /// Set by the buffer for the length of the system's update and reset to null afterward.
  /// </summary>
  void IUpdateScoped.SetWorld (World? world) => _world = world;
}

/// <summary>
/// Reads and writes three components of an entity just like a query does, but
/// while running a system from outside it: random access to the entity
/// instead of the enumeration order.
/// </summary>
/// <typeparam name="T1">
/// The type of the first component.
/// </typeparam>
/// <typeparam name="T2">
/// The type of the second component.
/// </typeparam>
/// <typeparam name="T3">
/// The type of the third component.
/// </typeparam>
public sealed class ComponentLookup<T1, T2, T3> : IUpdateScoped
    where T1 : struct where T2 : struct where T3 : struct {
  private World? _world;

  internal ComponentLookup (CommandBuffer commands) {
    commands.AddUpdateScoped(this);
  }

  /// <summary>
  /// Whether the entity is alive and has all three components.
  /// </summary>
  public bool Has (Entity entity) {
    Archetype? archetype = (_world ?? Lookup.ThrowOutsideUpdate()).FindArchetype(entity);

    return (archetype != null) && Lookup.Has<T1>(archetype) && Lookup.Has<T2>(archetype)
        && Lookup.Has<T3>(archetype);
  }

  /// <summary>
  /// The entity's components.
  /// </summary>
  /// <exception cref="System.ArgumentException">The entity is not alive.</exception>
  /// <exception cref="System.InvalidOperationException">
  /// The entity lacks a component.
  /// </exception>
  public ComponentRefs<T1, T2, T3> this[Entity entity] {
    get {
      // GetRow throws for an entity that is not alive; GetComponent throws for each missing
      // component.
      int row = (_world ?? Lookup.ThrowOutsideUpdate()).GetRow(entity, out Archetype archetype);

      return new ComponentRefs<T1, T2, T3>(
          ref World.GetComponent<T1>(archetype, row, entity),
          ref World.GetComponent<T2>(archetype, row, entity),
          ref World.GetComponent<T3>(archetype, row, entity));
    }
  }

  /// <summary>
  /// Like <see cref="this[Entity]"/>, without validating the entity or the
  /// components.
  /// </summary>
  public ComponentRefs<T1, T2, T3> UnsafeGet (Entity entity) {
    // Outside an update _world is null, and this throws a NullReferenceException rather than the
    // lookup's message.
    int     row       = _world!.UnsafeGetRow(entity, out Archetype archetype);

    return new ComponentRefs<T1, T2, T3>(
        ref World.UnsafeGetComponent<T1>(archetype, row),
        ref World.UnsafeGetComponent<T2>(archetype, row),
        ref World.UnsafeGetComponent<T3>(archetype, row));
  }

  void IUpdateScoped.SetWorld (World? world) => _world = world;
}
