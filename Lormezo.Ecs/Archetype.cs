using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Lormezo.Ecs;

/// <summary>
/// The entities that have exactly one set of components, stored row by row: one entity and one
/// value a column per row. Columns are placed like the ids of <see cref="Components"/>; a tag is in
/// the set but has no column.
/// </summary>
internal sealed class Archetype
{
    private readonly ColumnType[]                    _types;
    private readonly Column?[]                       _columns;
    private readonly Dictionary<int, ArchetypeEdge>  _addEdges    = [];
    private readonly Dictionary<int, ArchetypeEdge>  _removeEdges = [];
    private          Entity[]                        _entities    = [];

    public Archetype(ComponentSet components, ColumnType[] types)
    {
        Components = components;
        _types     = types;
        _columns   = Array.ConvertAll(types, type => type.IsTag ? null : type.CreateColumn());
    }

    public ComponentSet Components { get; }

    public int Count { get; private set; }

    public ReadOnlySpan<Entity> Entities => _entities.AsSpan(0, Count);

    public Entity GetEntity(int row) => _entities[row];

    public Span<Entity> GetEntities(int start, int count) => _entities.AsSpan(start, count);

    /// <summary>
    /// The component's column index, or -1 when the archetype lacks it. A tag's index has no
    /// column.
    /// </summary>
    public int GetColumnIndex(int id) => Components.IndexOf(id);

    public bool HasColumn(int column) => _columns[column] is not null;

    /// <summary>
    /// The values of the component, or null when the archetype has no column for it.
    /// </summary>
    public T[]? GetItems<T>(int id) where T : struct
    {
        var column = GetColumnIndex(id);

        return column == -1 ? null : (_columns[column] as Column<T>)?.Items;
    }

    public T[] GetItemsUnchecked<T>(int id) where T : struct => GetColumnUnchecked<T>(GetColumnIndex(id)).Items;

    public static ref T GetRowUnchecked<T>(T[] items, int row) =>
        ref Unsafe.Add(ref MemoryMarshal.GetArrayDataReference(items), row);

    /// <summary>
    /// The component's values of every row.
    /// </summary>
    public Span<T> GetSpan<T>() where T : struct =>
        GetColumn<T>(GetColumnIndex(StaticTypeIdMap<ComponentTypes, T>.Id)).GetRows(0, Count);

    public Column<T> GetColumn<T>(int column) where T : struct => (Column<T>)_columns[column]!;

    public Column<T> GetColumnUnchecked<T>(int column) where T : struct => Unsafe.As<Column<T>>(_columns[column])!;

    /// <summary>
    /// Removes a row; the last row moves into it.
    /// </summary>
    public void RemoveRow(int row)
    {
        var last = --Count;

        _entities[row]  = _entities[last];
        _entities[last] = default;

        foreach (var column in _columns)
        {
            column?.Move(last, row);
        }
    }

    /// <summary>
    /// Moves a row into the edge's target, which gets every component both share, and returns its
    /// row there.
    /// </summary>
    public int MoveRow(int row, ArchetypeEdge edge)
    {
        var target    = edge.Target;
        var targetRow = target.AddRows(1);

        target._entities[targetRow] = _entities[row];

        for (var i = 0; i < _columns.Length; i++)
        {
            var targetColumn = target.GetColumnIndex(Components.Ids[i]);

            // A component the edge removes has no column in the target, so its value is dropped.
            if (_columns[i] is { } column && targetColumn != -1)
            {
                column.CopyTo(row, target._columns[targetColumn]!, targetRow);
            }
        }

        RemoveRow(row);

        return targetRow;
    }

    /// <summary>
    /// Adds rows with default values and returns the first of them.
    /// </summary>
    public int AddRows(int count)
    {
        EnsureCapacity(Count + count);

        var first = Count;

        Count += count;

        return first;
    }

    public void EnsureCapacity(int capacity)
    {
        if (capacity <= _entities.Length)
        {
            return;
        }

        // Doubling keeps rows added one at a time from copying the columns each time.
        capacity = Math.Max(capacity, Math.Max(4, _entities.Length * 2));
        Array.Resize(ref _entities, capacity);

        foreach (var column in _columns)
        {
            column?.Resize(capacity);
        }
    }

    public ArchetypeEdge? GetAddEdge(int id) => _addEdges.GetValueOrDefault(id);

    public void SetAddEdge(int id, ArchetypeEdge edge) => _addEdges[id] = edge;

    public ArchetypeEdge? GetRemoveEdge(int id) => _removeEdges.GetValueOrDefault(id);

    public void SetRemoveEdge(int id, ArchetypeEdge edge) => _removeEdges[id] = edge;

    /// <summary>
    /// The column types of <paramref name="components"/>, this archetype's set with one more
    /// component of type <paramref name="added"/>.
    /// </summary>
    public ColumnType[] GetColumnTypesWith(ColumnType added, ComponentSet components)
    {
        var types = new ColumnType[components.Ids.Length];

        for (var i = 0; i < types.Length; i++)
        {
            var index = Components.IndexOf(components.Ids[i]);

            types[i] = index == -1 ? added : _types[index];
        }

        return types;
    }

    /// <summary>
    /// The column types of <paramref name="components"/>, a part of this archetype's set, so every
    /// type is found here and none is added.
    /// </summary>
    public ColumnType[] GetColumnTypesWithout(ComponentSet components) => GetColumnTypesWith(null!, components);
}

/// <summary>
/// Where an entity of <c>source</c> goes when one component is added or removed.
/// </summary>
internal sealed class ArchetypeEdge
{
    public ArchetypeEdge(Archetype source, Archetype target, int componentId)
    {
        var column = target.GetColumnIndex(componentId);

        Target = target;
        // Negative when the edge removes the component, or adds a tag, which has no column.
        AddedColumn = source.GetColumnIndex(componentId) == -1 && target.HasColumn(column) ? column : -1;
    }

    public Archetype Target { get; }

    /// <summary>
    /// The target's column for the added component's value.
    /// </summary>
    public int AddedColumn { get; }
}
