namespace Lormezo.Ecs;

/// <summary>
/// The type of a component's column, which makes the column for an archetype. A tag has none.
/// </summary>
internal abstract class ColumnType
{
    public abstract bool IsTag { get; }

    public abstract Column CreateColumn();
}

internal sealed class ColumnType<T> : ColumnType where T : struct
{
    public static readonly ColumnType<T> Instance = new();

    public override bool IsTag { get; } = default(T) is ITag;

    public override Column CreateColumn() => new Column<T>();
}

/// <summary>
/// The values of one component, row by row, as an archetype stores them.
/// </summary>
internal abstract class Column
{
    public abstract void Resize(int capacity);

    /// <summary>
    /// Moves the value at <paramref name="from"/> to <paramref name="to"/> and clears its old row.
    /// </summary>
    public abstract void Move(int from, int to);

    /// <summary>
    /// Copies the value at <paramref name="row"/> into a column of the same type in another
    /// archetype.
    /// </summary>
    public abstract void CopyTo(int row, Column target, int targetRow);
}

internal sealed class Column<T> : Column where T : struct
{
    public T[] Items = [];

    public Span<T> GetRows(int first, int count) => Items.AsSpan(first, count);

    public ref T GetUnchecked(int row) => ref Archetype.GetRowUnchecked(Items, row);

    public override void Resize(int capacity) => Array.Resize(ref Items, capacity);

    public override void Move(int from, int to)
    {
        Items[to]   = Items[from];
        Items[from] = default;
    }

    public override void CopyTo(int row, Column target, int targetRow) => ((Column<T>)target).Items[targetRow] = Items[row];
}
