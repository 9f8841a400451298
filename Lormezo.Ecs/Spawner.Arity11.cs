/*
 * Queues entities with eleven components and later hands their component values to the base
 * Spawner in bulk. Spawn asks the base class for an entity through RecordSpawn, then appends one
 * value to each of eleven lists. The base class calls DescribeArguments, WriteComponents and
 * ClearComponents, and each of them visits the types in the same T1 to T11 order.
 */
namespace Lormezo.Ecs;

public class Spawner<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11>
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
{
    /// <summary>
    /// Each list holds one component type. Every Spawn call adds to all eleven lists, so one
    /// position means one queued entity in each list.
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

    /// <summary>
    /// Queues an entity with these components.
    /// </summary>
    public Entity Spawn(in T1 component1, in T2 component2, in T3 component3, in T4 component4, in T5 component5, in T6 component6, in T7 component7, in T8 component8, in T9 component9, in T10 component10, in T11 component11)
    {
        // RecordSpawn runs before any component is added, and its entity is what the caller gets
        // back. Components arrive by in, so they are passed by read-only reference.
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

        return entity;
    }

    /// <summary>
    /// Registers T1 through T11 with the description, in the same order as the Spawn parameters.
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
    }

    /// <summary>
    /// All eleven component types share first, firstRow and count. With first 0, firstRow 7 and
    /// count 5, for example, each list is read from position 0 into the rows that GetRows returns
    /// for 7 and 5.
    /// </summary>
    private protected override void WriteComponents(int first, int firstRow, int count)
    {
        // The index passed to GetRows counts from 0 for T1 to 10 for T11, matching the order of
        // the Argument calls. A type moved in one method must be moved in the other.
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
    }

    /// <summary>
    /// Clears all eleven lists at once, so none keeps values from before this call.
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
    }
}
