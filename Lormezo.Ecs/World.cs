namespace Lormezo.Ecs;

using Lormezo.Collections;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;

public sealed partial class World {
  private readonly ChunkedList<EntityRecord>                   _records = new();
  private readonly FastList<int>                               _freeIndices = new();
  private readonly Dictionary<ComponentSet, Archetype>         _archetypesBySet = new();
  private readonly FastList<Archetype>                         _archetypes = new();
  private readonly FastList<Query?>                            _queries = new(4);
  private readonly FastList<SpawnerLayout?>                    _spawnerLayouts = new(4);
  private readonly Dictionary<Type, object>                    _uniques = new();
  private readonly Dictionary<Type, object>                    _readOnlyUniques = new();
  private readonly HashSet<long>                               _activeQueries = new();
  private          long                                        _lastQuery;

  internal void Destroy (Entity entity) {
    ThrowIfQueryRuns();

    ref EntityRecord record    = ref GetRecord(entity);
    Archetype        archetype = record.Archetype;
    int              row       = record.Row;

    // RemoveRow may move the last row into the freed one; FixMovedRow points that entity's record
    // at its new row.
    archetype.RemoveRow(row);
    FixMovedRow(archetype, row);

    // Null marks the record as not alive before the version bump, so IsAlive fails for this
    // entity.
    record.Archetype = null!;
    FreeIndex(ref record, entity.Index);
  }

  internal bool IsAlive (Entity entity) {
    // The unsigned compare also rejects negative indices in one check.
    if ((uint) entity.Index >= (uint) _records.Count) {
      return false;
    }

    ref EntityRecord record = ref _records[entity.Index];

    return (record.Version == entity.Version) && (record.Archetype != null);
  }

  internal bool Has<T> (Entity entity) where T : struct {
    ref EntityRecord record = ref GetRecord(entity);

    return record.Archetype.GetColumnIndex(StaticTypeIdMap<ComponentTypes, T>.Id) != -1;
  }

  /// <summary>
  /// Whether the entity is alive and has the component.
  /// </summary>
  internal bool IsAliveWith<T> (Entity entity) where T : struct {
    // Null when not alive, -1 when the component is absent; both count as false.
    return FindArchetype(entity)?.GetColumnIndex(StaticTypeIdMap<ComponentTypes, T>.Id) is not null and not -1;
  }

  internal ref T Get<T> (Entity entity) where T : struct {
    ref EntityRecord record = ref GetRecord(entity);

    return ref GetComponent<T>(record.Archetype, record.Row, entity);
  }

  /// <summary>
  /// Gets the entity's component without validating the entity or the
  /// component. For hot loops that already know the entity is alive
  /// and has the component.
  /// </summary>
  internal ref T UnsafeGet<T> (Entity entity) where T : struct {
    ref EntityRecord record = ref _records[entity.Index];

    return ref UnsafeGetComponent<T>(record.Archetype, record.Row);
  }

  /// <summary>
  /// Finds the archetype holding the entity's components, or null when the
  /// entity is not alive.
  /// </summary>
  internal Archetype? FindArchetype (Entity entity) {
    if (!IsAlive(entity)) {
      return null;
    }

    return _records[entity.Index].Archetype;
  }

  /// <summary>
  /// The row of an alive entity's components: its archetype is needed too.
  /// </summary>
  internal int GetRow (Entity entity, out Archetype archetype) {
    ref EntityRecord record = ref GetRecord(entity);

    archetype = record.Archetype;
    return record.Row;
  }

  /// <summary>
  /// The row of an entity's components, without validating the entity. For
  /// hot loops that already know the entity is alive.
  /// </summary>
  internal int UnsafeGetRow (Entity entity, out Archetype archetype) {
    ref EntityRecord record = ref _records[entity.Index];

    archetype = record.Archetype;
    return record.Row;
  }

  /// <summary>
  /// The component at a row of an archetype.
  /// </summary>
  internal static ref T GetComponent<T> (Archetype archetype, int row, Entity entity) where T : struct {
    // Tags have no column, so only presence is checked and a shared value is returned; writing
    // through the ref changes it for every entity.
    if (default(T) is ITag) {
      if (archetype.GetColumnIndex(StaticTypeIdMap<ComponentTypes, T>.Id) == -1) {
        ThrowMissing<T>(entity);
      }

      return ref TagValue<T>.Value;
    }

    T[]? column = archetype.GetItems<T>(StaticTypeIdMap<ComponentTypes, T>.Id);

    if (column == null) {
      ThrowMissing<T>(entity);
    }

    return ref Archetype.GetRowUnchecked<T>(column, row);
  }

  /// <summary>
  /// The component at a row of an archetype, assuming the archetype holds
  /// the component.
  /// </summary>
  internal static ref T UnsafeGetComponent<T> (Archetype archetype, int row) where T : struct {
    if (default(T) is ITag) {
      return ref TagValue<T>.Value;
    }

    T[] column = archetype.GetItemsUnchecked<T>(StaticTypeIdMap<ComponentTypes, T>.Id);

    return ref Archetype.GetRowUnchecked<T>(column, row);
  }

  internal void Add<T> (Entity entity, T component) where T : struct {
    ThrowIfQueryRuns();

    ref EntityRecord record    = ref GetRecord(entity);
    Archetype        archetype = record.Archetype;

    int id = StaticTypeIdMap<ComponentTypes, T>.Id;

    if (archetype.GetColumnIndex(id) != -1) {
      ThrowPresent<T>(entity);
    }

    // Edges are cached per archetype and component id, so later adds of the same component skip
    // the set lookup.
    ArchetypeEdge edge = archetype.GetAddEdge(id) ?? CreateAddEdge();
    int row = record.Row;

    record.Row       = archetype.MoveRow(row, edge);
    record.Archetype = edge.Target;

    // A negative AddedColumn means the target has no column for T, as for a tag, so no value is
    // stored.
    if (edge.AddedColumn >= 0) {
      edge.Target.GetColumnUnchecked<T>(edge.AddedColumn).GetUnchecked(record.Row) = component;
    }

    // Done after the record update, so the entity moved into the vacated row gets the right row.
    FixMovedRow(archetype, row);

    ArchetypeEdge CreateAddEdge () {
      ComponentSet components = archetype.Components.With(id);

      if (!_archetypesBySet.TryGetValue(components, out Archetype? target)) {
        target = CreateArchetype(components,
            archetype.GetColumnTypesWith(ColumnType<T>.Instance, components));
      }

      ArchetypeEdge created = new(archetype, target, id);
      archetype.SetAddEdge(id, created);

      return created;
    }
  }

  internal void Remove<T> (Entity entity) where T : struct {
    ThrowIfQueryRuns();

    ref EntityRecord record    = ref GetRecord(entity);
    Archetype        archetype = record.Archetype;

    int id = StaticTypeIdMap<ComponentTypes, T>.Id;

    if (archetype.GetColumnIndex(id) == -1) {
      ThrowMissing<T>(entity);
    }

    ArchetypeEdge edge = archetype.GetRemoveEdge(id) ?? CreateRemoveEdge();
    int           row  = record.Row;

    record.Row       = archetype.MoveRow(row, edge);
    record.Archetype = edge.Target;

    FixMovedRow(archetype, row);

    ArchetypeEdge CreateRemoveEdge () {
      ComponentSet components = archetype.Components.Without(id);

      if (!_archetypesBySet.TryGetValue(components, out Archetype? target)) {
        target = CreateArchetype(components, archetype.GetColumnTypesWithout(components));
      }

      ArchetypeEdge created = new(archetype, target, id);
      archetype.SetRemoveEdge(id, created);

      return created;
    }
  }

  internal TQuery Query<TQuery> () where TQuery : Query, new() {
    int index = StaticTypeIdMap<QueryIds, TQuery>.Id;

    if (index >= _queries.Length) {
      _queries.Resize(index + 1);
    }

    ref Query? query = ref _queries[index];

    if (query == null) {
      TQuery created = new();
      created.Initialize(this);

      query = created;
    }

    return (TQuery) query;
  }

  internal ArchetypeEnumerator QueryArchetypes (QueryState state) {
    state.Update(_archetypes);
    return new ArchetypeEnumerator(this, state.Matches);
  }

  /// <summary>
  /// Makes room for <paramref name="count"/> more entities in the archetype,
  /// so adding them does not copy the archetype's columns repeatedly.
  /// </summary>
  internal void EnsureRoom (Archetype archetype, int count) {
    ThrowIfQueryRuns();

    // checked makes an overflowing count throw instead of wrapping to a small capacity.
    archetype.EnsureCapacity(checked(archetype.Count + count));
  }

  /// <summary>
  /// Reserves an entity: an alive entity with no components yet.
  /// </summary>
  internal Entity Reserve () {
    int index = TakeIndex();
    ref EntityRecord record = ref _records[index];

    // Reserved (-1) marks a live entity with no archetype yet; Archetype stays null.
    record.Row = Reserved;

    return new Entity(index, record.Version);
  }

  /// <summary>
  /// Adds <paramref name="count"/> rows to the archetype for a spawn.
  /// </summary>
  internal int AddSpawnedRows (Archetype archetype, int count) {
    ThrowIfQueryRuns();

    return archetype.AddRows(count);
  }

  /// <summary>
  /// Points the reserved entities and the new rows at each other: the last
  /// step of a spawn.
  /// </summary>
  internal void SetSpawnedRecords (Archetype archetype, int firstRow, int count) {
    for (int row = firstRow; row < firstRow + count; row++) {
      Entity entity = archetype.GetEntity(row);
      ref EntityRecord record = ref _records[entity.Index];

      record.Archetype = archetype;
      record.Row       = row;
    }
  }

  /// <summary>
  /// Releases an entity that was reserved but never spawned into, for example
  /// when building its layout's spawner failed.
  /// </summary>
  internal void ReleaseReservation (Entity entity) {
    ref EntityRecord record = ref _records[entity.Index];

    FreeIndex(ref record, entity.Index);
  }

  /// <summary>
  /// The layout of a spawner of the type, made with its Describe the first
  /// time. Cached by the spawner's type.
  /// </summary>
  internal SpawnerLayout GetSpawnerLayout<TSpawner>(TSpawner? describer = null)
      where TSpawner : Spawner, new() {
    int index = StaticTypeIdMap<SpawnerIds, TSpawner>.Id;

    if (index < _spawnerLayouts.Length) {
      SpawnerLayout? layout = _spawnerLayouts[index];

      if (layout != null) {
        return layout;
      }
    }

    return CreateSpawnerLayout(index, describer ?? new TSpawner());
  }

  [MethodImpl(MethodImplOptions.NoInlining)] // Off the spawn path, when a spawner is new.
  private SpawnerLayout CreateSpawnerLayout (int id, Spawner describer) {
    if (id >= _spawnerLayouts.Length) {
      _spawnerLayouts.Resize(id + 1);
    }

    SpawnerDescription description = describer.Describe();

    ComponentSet      components = ComponentSet.From(description.Ids);

    if (!_archetypesBySet.TryGetValue(components, out Archetype? archetype)) {
      ColumnType[] types = new ColumnType[description.Ids.Count];

      for (int i = 0; i < types.Length; i++) {
        // Types are placed by the id's index in the set, since the set's order can differ from the
        // description's.
        types[components.IndexOf(description.Ids[i])] = description.Types[i];
      }

      archetype = CreateArchetype(components, types);
    }

    int[] columns = new int[description.ArgumentCount];

    for (int i = 0; i < columns.Length; i++) {
      // Only the first ArgumentCount ids are arguments of the spawner; the rest are given no
      // mapping.
      columns[i] = archetype.GetColumnIndex(description.Ids[i]);
    }

    SpawnerLayout layout = new(archetype, columns);

    _spawnerLayouts[id] = layout;

    return layout;
  }

  /// <summary>
  /// Adds data to the world by its type.
  /// </summary>
  internal void AddUnique<T> (T unique) where T : class {
    ArgumentNullException.ThrowIfNull(unique);

    if (!_uniques.TryAdd(typeof(T), unique)) {
      throw new InvalidOperationException($"The world already has a unique {typeof(T).Name}.");
    }
  }

  /// <summary>
  /// Adds data to the world by its type and a read-only view of it.
  /// </summary>
  internal void AddUnique<T, TReadOnly>(T unique) where T : class, TReadOnly where TReadOnly : class {
    ArgumentNullException.ThrowIfNull(unique);

    // With the same type, the read-only view would be the writable unique
    // itself, so code outside systems could write it.
    if (typeof(T) == typeof(TReadOnly)) {
      throw new ArgumentException($"The read-only type of the unique {typeof(T).Name} is "
                                + $"{typeof(T).Name} itself, so code outside systems could write "
                                + $"it. Give it a read-only interface, as in "
                                + $"AddUnique<{typeof(T).Name}, IReadOnly{typeof(T).Name}>, or add "
                                + $"it with AddUnique<{typeof(T).Name}> when only systems use it.");
    }

    if (_readOnlyUniques.ContainsKey(typeof(TReadOnly))) {
      throw new InvalidOperationException(
          $"The world already has a unique whose read-only type is {typeof(TReadOnly).Name}.");
    }

    // The writable unique is added first, so a duplicate T throws before the read-only map
    // changes.
    AddUnique<T>(unique);
    _readOnlyUniques.Add(typeof(TReadOnly), unique);
  }

  /// <summary>
  /// Gets data by its type.
  /// </summary>
  internal T GetUnique<T> () where T : class {
    if (!_uniques.TryGetValue(typeof(T), out object? unique)) {
      throw new InvalidOperationException(
          $"The world has no unique {typeof(T).Name}. Add it with AddUnique<{typeof(T).Name}> or "
        + $"AddUnique<{typeof(T).Name}, ...> on the collection that called AddEcs.");
    }

    return (T) unique;
  }

  internal T GetReadOnlyUnique<T> () where T : class {
    if (_readOnlyUniques.TryGetValue(typeof(T), out object? unique)) {
      return (T) unique;
    }

    // Searched only to explain the error: a unique of a type assignable to T added without a
    // read-only type.
    Type? added = _uniques.FirstOrDefault(pair => (pair.Key != typeof(T))
                                                        && typeof(T).IsAssignableFrom(pair.Key)
                                                        && !_readOnlyUniques.ContainsValue(pair.Value)).Key;

    if (added != null) {
      string name = added.Name;

      throw new InvalidOperationException(
          $"The world has no unique whose read-only type is {typeof(T).Name}. {name} was added with "
        + $"AddUnique<{name}>, without a read-only type. Add it with AddUnique<{name}, "
        + $"{typeof(T).Name}> instead.");
    }

    throw new InvalidOperationException(
        $"The world has no unique whose read-only type is {typeof(T).Name}. Add it with AddUnique<"
      + $"..., {typeof(T).Name}> on the collection that called AddEcs.");
  }

  internal long BeginQuery () {
    // Each query gets a fresh id, so ending one query leaves overlapping ones active.
    _activeQueries.Add(++_lastQuery);
    return _lastQuery;
  }

  internal void EndQuery (long query) => _activeQueries.Remove(query);

  /// <summary>
  /// Structural changes move entities between archetypes, so a query's
  /// enumerator would read archetypes whose rows are already changing.
  /// Changes are made once the enumeration is over.
  /// </summary>
  private void ThrowIfQueryRuns () {
    if (_activeQueries.Count > 0) {
      throw new InvalidOperationException(
          "Structural changes are not allowed while a query runs. A system makes them through its "
          + "writers, which apply them at a sync point.");
    }
  }

  [DoesNotReturn]
  private static void ThrowNotAlive (Entity entity) {
    throw new ArgumentException($"{entity} is not alive.", nameof(entity));
  }

  [DoesNotReturn]
  private static void ThrowMissing<T> (Entity entity) where T : struct {
    throw new InvalidOperationException(
        $"{entity} has no {StaticTypeIdMap<ComponentTypes, T>.Name} component.");
  }

  [DoesNotReturn]
  private static void ThrowPresent<T> (Entity entity) where T : struct {
    throw new InvalidOperationException(
        $"{entity} already has a {StaticTypeIdMap<ComponentTypes, T>.Name} component.");
  }

  private int TakeIndex () {
    if (_freeIndices.Length == 0) {
      // Versions start at 1, so a default Entity with version 0 is never alive.
      return _records.Add(new EntityRecord { Version = 1 });
    }

    int index = _freeIndices[^1];

    _freeIndices.RemoveLast();

    return index;
  }

  private void FreeIndex (ref EntityRecord record, int index) {
    // Row 0 is reset; the version bump makes old handles to this index no longer alive.
    record.Row = 0;

    // At int.MaxValue the version cannot grow, so the index is retired rather than reused with a
    // repeated version.
    if (record.Version == int.MaxValue) {
      return; // No more versions, so this index is not offered again.
    }

    record.Version++;

    _freeIndices.Add(index);
  }

  private void FixMovedRow (Archetype archetype, int row) {
    // No fix is needed when the removed row was the last one, since nothing moved.
    if (row < archetype.Count) {
      _records[archetype.GetEntity(row).Index].Row = row;
    }
  }

  private Archetype CreateArchetype (ComponentSet components, ColumnType[] types) {
    Archetype archetype = new(components, types);

    _archetypesBySet.Add(components, archetype);
    _archetypes.Add(archetype);

    return archetype;
  }

  /// <summary>
  /// The row of an entity that is alive but has no components yet.
  /// </summary>
  private const int Reserved = -1;

  private struct EntityRecord {
    public int       Version;

    /// <summary>
    /// Where the entity's components are, or null when the entity is free,
    /// or reserved without components yet.
    /// </summary>
    public Archetype Archetype;
    public int       Row;
  }

  /// <summary>
  /// Stands in for a tag component's value: a tag has no column, so every
  /// entity's tag of type T refers to this one value.
  /// </summary>
  private static class TagValue<T> where T : struct {
    public static T Value;
  }
}
