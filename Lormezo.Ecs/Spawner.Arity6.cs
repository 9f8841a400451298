/*
 * Queues entities with six components and later passes their component values to the base Spawner
 * in bulk. Spawn takes an entity from RecordSpawn and appends one value to each of six lists.
 * DescribeArguments, WriteComponents and ClearComponents are called by the base class and use the
 * order T1 to T6.
 */
namespace Lormezo.Ecs;

public class Spawner<T1, T2, T3, T4, T5, T6>
    : Spawner
    where T1 : struct
    where T2 : struct
    where T3 : struct
    where T4 : struct
    where T5 : struct
    where T6 : struct
{
    /// <summary>
    /// One list per type. Every Spawn appends to all six, so positions line up across the lists.
    /// </summary>
    private readonly ChunkedList<T1> _components1 = new();
    private readonly ChunkedList<T2> _components2 = new();
    private readonly ChunkedList<T3> _components3 = new();
    private readonly ChunkedList<T4> _components4 = new();
    private readonly ChunkedList<T5> _components5 = new();
    private readonly ChunkedList<T6> _components6 = new();

    /// <summary>
    /// Queues an entity with these components.
    /// </summary>
    public Entity Spawn(in T1 component1, in T2 component2, in T3 component3, in T4 component4, in T5 component5, in T6 component6)
    {
        // RecordSpawn runs before the six values are stored, and its entity is the return value.
        // The in parameters pass by read-only reference.
        Entity entity = RecordSpawn();

        _components1.Add(component1);
        _components2.Add(component2);
        _components3.Add(component3);
        _components4.Add(component4);
        _components5.Add(component5);
        _components6.Add(component6);

        return entity;
    }

    /// <summary>
    /// Registers the six types in Spawn parameter order.
    /// </summary>
    private protected override void DescribeArguments(SpawnerDescription description)
    {
        description.Argument<T1>();
        description.Argument<T2>();
        description.Argument<T3>();
        description.Argument<T4>();
        description.Argument<T5>();
        description.Argument<T6>();
    }

    /// <summary>
    /// All six calls share first, firstRow and count. For example, with first 3, firstRow 12 and
    /// count 4, each list is read from position 3 into the rows that GetRows returns for 12 and 4.
    /// </summary>
    private protected override void WriteComponents(int first, int firstRow, int count)
    {
        // GetRows gets 0 for T1 up to 5 for T6, the same order as DescribeArguments.
        CopyRuns(_components1, first, GetRows<T1>(0, firstRow, count));
        CopyRuns(_components2, first, GetRows<T2>(1, firstRow, count));
        CopyRuns(_components3, first, GetRows<T3>(2, firstRow, count));
        CopyRuns(_components4, first, GetRows<T4>(3, firstRow, count));
        CopyRuns(_components5, first, GetRows<T5>(4, firstRow, count));
        CopyRuns(_components6, first, GetRows<T6>(5, firstRow, count));
    }

    /// <summary>
    /// Clears all six lists together.
    /// </summary>
    private protected override void ClearComponents()
    {
        _components1.Clear();
        _components2.Clear();
        _components3.Clear();
        _components4.Clear();
        _components5.Clear();
        _components6.Clear();
    }
}
