/*
 * Queues entities with thirteen components and later passes their component values to the base
 * Spawner in bulk. Spawn gets an entity from RecordSpawn and appends one value to each of thirteen
 * lists, one list per type. The base class drives the overrides: DescribeArguments lists the
 * types, WriteComponents copies out a range, and ClearComponents empties the lists. All three use
 * the order T1 to T13.
 */
namespace Lormezo.Ecs;

public class Spawner<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13>
    : Spawner
    where T1 : struct
    where T2 : struct
    where T3 : struct
    where T4 : struct
    where T5 : struct
    where T6 : struct
    where T7 : struct
    where T8 : struct
    where T9 : struct
    where T10 : struct
    where T11 : struct
    where T12 : struct
    where T13 : struct
{
    /// <summary>
    /// There are thirteen lists, one per component type. Every Spawn adds one entry to each of
    /// them, so entity positions match across all thirteen.
    /// </summary>
    private readonly ChunkedList<T1> _components1 = new();
    private readonly ChunkedList<T2> _components2 = new();
    private readonly ChunkedList<T3> _components3 = new();
    private readonly ChunkedList<T4> _components4 = new();
    private readonly ChunkedList<T5> _components5 = new();
    private readonly ChunkedList<T6> _components6 = new();
    private readonly ChunkedList<T7> _components7 = new();
    private readonly ChunkedList<T8> _components8 = new();
    private readonly ChunkedList<T9> _components9 = new();
    private readonly ChunkedList<T10> _components10 = new();
    private readonly ChunkedList<T11> _components11 = new();
    private readonly ChunkedList<T12> _components12 = new();
    private readonly ChunkedList<T13> _components13 = new();

    /// <summary>
    /// Queues an entity with these components.
    /// </summary>
    public Entity Spawn(in T1 component1, in T2 component2, in T3 component3, in T4 component4, in T5 component5, in T6 component6, in T7 component7, in T8 component8, in T9 component9, in T10 component10, in T11 component11, in T12 component12, in T13 component13)
    {
        // RecordSpawn supplies the entity before any component is stored, and the same entity is
        // returned. The in modifier passes each of the thirteen values by read-only reference.
        Entity entity = RecordSpawn();

        _components1.Add(component1);
        _components2.Add(component2);
        _components3.Add(component3);
        _components4.Add(component4);
        _components5.Add(component5);
        _components6.Add(component6);
        _components7.Add(component7);
        _components8.Add(component8);
        _components9.Add(component9);
        _components10.Add(component10);
        _components11.Add(component11);
        _components12.Add(component12);
        _components13.Add(component13);

        return entity;
    }

    /// <summary>
    /// Registers T1 through T13 with the description, in the same order as the Spawn parameters.
    /// </summary>
    private protected override void DescribeArguments(SpawnerDescription description)
    {
        description.Argument<T1>();
        description.Argument<T2>();
        description.Argument<T3>();
        description.Argument<T4>();
        description.Argument<T5>();
        description.Argument<T6>();
        description.Argument<T7>();
        description.Argument<T8>();
        description.Argument<T9>();
        description.Argument<T10>();
        description.Argument<T11>();
        description.Argument<T12>();
        description.Argument<T13>();
    }

    /// <summary>
    /// All thirteen component types are copied with the same first, firstRow and count, so they
    /// share one row range. For example, with first 5, firstRow 0 and count 8, each list is read
    /// from position 5 into the rows that GetRows returns for 0 and 8. When the description is
    /// built, T13 appears at index 12.
    /// </summary>
    private protected override void WriteComponents(int first, int firstRow, int count)
    {
        // The GetRows index runs from 0 to 12 in the order of the Argument calls in
        // DescribeArguments. Reordering a type in one place without the other would pair a list
        // with a different type's index.
        CopyRuns(_components1, first, GetRows<T1>(0, firstRow, count));
        CopyRuns(_components2, first, GetRows<T2>(1, firstRow, count));
        CopyRuns(_components3, first, GetRows<T3>(2, firstRow, count));
        CopyRuns(_components4, first, GetRows<T4>(3, firstRow, count));
        CopyRuns(_components5, first, GetRows<T5>(4, firstRow, count));
        CopyRuns(_components6, first, GetRows<T6>(5, firstRow, count));
        CopyRuns(_components7, first, GetRows<T7>(6, firstRow, count));
        CopyRuns(_components8, first, GetRows<T8>(7, firstRow, count));
        CopyRuns(_components9, first, GetRows<T9>(8, firstRow, count));
        CopyRuns(_components10, first, GetRows<T10>(9, firstRow, count));
        CopyRuns(_components11, first, GetRows<T11>(10, firstRow, count));
        CopyRuns(_components12, first, GetRows<T12>(11, firstRow, count));
        CopyRuns(_components13, first, GetRows<T13>(12, firstRow, count));
    }

    /// <summary>
    /// Clears all thirteen lists together, so none keeps values from before this call.
    /// </summary>
    private protected override void ClearComponents()
    {
        _components1.Clear();
        _components2.Clear();
        _components3.Clear();
        _components4.Clear();
        _components5.Clear();
        _components6.Clear();
        _components7.Clear();
        _components8.Clear();
        _components9.Clear();
        _components10.Clear();
        _components11.Clear();
        _components12.Clear();
        _components13.Clear();
    }
}
