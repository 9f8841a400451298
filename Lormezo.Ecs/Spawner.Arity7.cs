/*
 * Queues entities with seven components and later passes their values to the base Spawner in bulk.
 * Spawn gets an entity from RecordSpawn and adds one value to each of seven lists. The base class
 * calls the three overrides, and each visits the types in T1 to T7 order.
 */
namespace Lormezo.Ecs;

public class Spawner<T1, T2, T3, T4, T5, T6, T7>
    : Spawner
    where T1 : struct
    where T2 : struct
    where T3 : struct
    where T4 : struct
    where T5 : struct
    where T6 : struct
    where T7 : struct
{
    /// <summary>
    /// Seven lists, one per component type. Each Spawn adds one entry to all of them, so a queued
    /// entity has the same position in every list.
    /// </summary>
    private readonly ChunkedList<T1> _components1 = new();
    private readonly ChunkedList<T2> _components2 = new();
    private readonly ChunkedList<T3> _components3 = new();
    private readonly ChunkedList<T4> _components4 = new();
    private readonly ChunkedList<T5> _components5 = new();
    private readonly ChunkedList<T6> _components6 = new();
    private readonly ChunkedList<T7> _components7 = new();

    /// <summary>
    /// Queues an entity with these components.
    /// </summary>
    public Entity Spawn(in T1 component1, in T2 component2, in T3 component3, in T4 component4, in T5 component5, in T6 component6, in T7 component7)
    {
        // The entity is taken before any component is stored and is returned unchanged. The in
        // parameters pass by read-only reference.
        Entity entity = RecordSpawn();

        _components1.Add(component1);
        _components2.Add(component2);
        _components3.Add(component3);
        _components4.Add(component4);
        _components5.Add(component5);
        _components6.Add(component6);
        _components7.Add(component7);

        return entity;
    }

    /// <summary>
    /// Registers T1 to T7 with the description, in parameter order.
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
    }

    /// <summary>
    /// The seven types share first, firstRow and count. With first 6, firstRow 30 and count 2, for
    /// example, each list is read from position 6 into the rows that GetRows returns for 30 and 2.
    /// </summary>
    private protected override void WriteComponents(int first, int firstRow, int count)
    {
        // The indices 0 to 6 given to GetRows match the order of the Argument calls. Keep the two
        // methods aligned.
        CopyRuns(_components1, first, GetRows<T1>(0, firstRow, count));
        CopyRuns(_components2, first, GetRows<T2>(1, firstRow, count));
        CopyRuns(_components3, first, GetRows<T3>(2, firstRow, count));
        CopyRuns(_components4, first, GetRows<T4>(3, firstRow, count));
        CopyRuns(_components5, first, GetRows<T5>(4, firstRow, count));
        CopyRuns(_components6, first, GetRows<T6>(5, firstRow, count));
        CopyRuns(_components7, first, GetRows<T7>(6, firstRow, count));
    }

    /// <summary>
    /// Clears all seven lists, so none keeps values from before this call.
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
    }
}
