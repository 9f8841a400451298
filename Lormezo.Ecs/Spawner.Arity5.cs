/*
 * Queues entities with five components and later passes their values to the base Spawner in bulk.
 * Spawn gets an entity from RecordSpawn and appends one value to each of five lists. The base
 * class calls the three overrides, and each handles the types in T1 to T5 order.
 */
namespace Lormezo.Ecs;

public class Spawner<T1, T2, T3, T4, T5>
    : Spawner
    where T1 : struct
    where T2 : struct
    where T3 : struct
    where T4 : struct
    where T5 : struct
{
    /// <summary>
    /// Each Spawn adds one entry to all five lists, so one position means one queued entity.
    /// </summary>
    private readonly ChunkedList<T1> _components1 = new();
    private readonly ChunkedList<T2> _components2 = new();
    private readonly ChunkedList<T3> _components3 = new();
    private readonly ChunkedList<T4> _components4 = new();
    private readonly ChunkedList<T5> _components5 = new();

    /// <summary>
    /// Queues an entity with these components.
    /// </summary>
    public Entity Spawn(in T1 component1, in T2 component2, in T3 component3, in T4 component4, in T5 component5)
    {
        // The entity is obtained before the components are stored and is returned to the caller.
        Entity entity = RecordSpawn();

        _components1.Add(component1);
        _components2.Add(component2);
        _components3.Add(component3);
        _components4.Add(component4);
        _components5.Add(component5);

        return entity;
    }

    private protected override void DescribeArguments(SpawnerDescription description)
    {
        description.Argument<T1>();
        description.Argument<T2>();
        description.Argument<T3>();
        description.Argument<T4>();
        description.Argument<T5>();
    }

    /// <summary>
    /// The five types share first, firstRow and count. With first 1, firstRow 3 and count 2, each
    /// list is read from position 1 into the rows that GetRows returns for 3 and 2.
    /// </summary>
    private protected override void WriteComponents(int first, int firstRow, int count)
    {
        // The indices 0 to 4 follow the order of the Argument calls in DescribeArguments.
        CopyRuns(_components1, first, GetRows<T1>(0, firstRow, count));
        CopyRuns(_components2, first, GetRows<T2>(1, firstRow, count));
        CopyRuns(_components3, first, GetRows<T3>(2, firstRow, count));
        CopyRuns(_components4, first, GetRows<T4>(3, firstRow, count));
        CopyRuns(_components5, first, GetRows<T5>(4, firstRow, count));
    }

    private protected override void ClearComponents()
    {
        _components1.Clear();
        _components2.Clear();
        _components3.Clear();
        _components4.Clear();
        _components5.Clear();
    }
}
