/*
 * Buffers spawn requests for entities with fourteen, fifteen or sixteen components, keeping one
 * ChunkedList per component type. Spawn asks the base Spawner for an entity through RecordSpawn,
 * then appends each argument to its list, so the lists grow in step and position i in every list
 * belongs to the i-th buffered spawn. The base class drives three overrides. DescribeArguments
 * reports the component types in order. WriteComponents copies a run of buffered values from each
 * list into the rows that GetRows returns for that component's column. ClearComponents empties all
 * lists. The zero-based column index passed to GetRows for Tk is k - 1, which matches the position
 * Tk has in DescribeArguments, so the two orders are kept in step. The three classes differ only
 * in arity.
 */
using Lormezo.Collections;

namespace Lormezo.Ecs;

/// <summary>
/// Fourteen-component spawner. Its buffered state is the fourteen lists below, plus whatever
/// RecordSpawn tracks in the base class.
/// </summary>
public class Spawner<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14> : Spawner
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
  where T14 : struct {
  /// <summary>
  /// One list per type argument, all created empty. Every list gets exactly one Add per Spawn, so
  /// their lengths stay equal between clears.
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
  private readonly ChunkedList<T14> _components14 = new();

  /// <summary>
  /// Components arrive as in parameters, so large structs are passed by reference into the call.
  /// They are appended in type order, and the returned entity is the one RecordSpawn produced.
  /// </summary>
  public Entity Spawn(in T1 component1, in T2 component2, in T3 component3, in T4 component4,
    in T5 component5, in T6 component6, in T7 component7, in T8 component8, in T9 component9,
    in T10 component10, in T11 component11, in T12 component12, in T13 component13,
    in T14 component14) {
    // RecordSpawn runs before any list is touched, so if it throws, no component is appended and
    // the lists keep equal lengths.
    var entity = RecordSpawn();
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
    // Last append; at this point every list has grown by exactly one since the call began.
    _components14.Add(component14);
    return entity;
  }

  /// <summary>
  /// Reports T1 to T14 in order. Position k - 1 in this sequence is the column index
  /// WriteComponents later passes to GetRows for Tk, so reordering the calls here means reordering
  /// there too.
  /// </summary>
  private protected override void DescribeArguments(SpawnerDescription description) {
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
    description.Argument<T14>();
  }

  /// <summary>
  /// All fourteen columns get the same three numbers, so every copy covers the same rows and reads
  /// the same list positions. For example, first 3, firstRow 10 and count 4 asks each column for 4
  /// rows starting at row 10 and has CopyRuns read that column's list from index 3.
  /// </summary>
  private protected override void WriteComponents(int first, int firstRow, int count) {
    CopyRuns(_components1, first, this.GetRows<T1>(0, firstRow, count));
    CopyRuns(_components2, first, this.GetRows<T2>(1, firstRow, count));
    CopyRuns(_components3, first, this.GetRows<T3>(2, firstRow, count));
    CopyRuns(_components4, first, this.GetRows<T4>(3, firstRow, count));
    CopyRuns(_components5, first, this.GetRows<T5>(4, firstRow, count));
    CopyRuns(_components6, first, this.GetRows<T6>(5, firstRow, count));
    CopyRuns(_components7, first, this.GetRows<T7>(6, firstRow, count));
    CopyRuns(_components8, first, this.GetRows<T8>(7, firstRow, count));
    CopyRuns(_components9, first, this.GetRows<T9>(8, firstRow, count));
    CopyRuns(_components10, first, this.GetRows<T10>(9, firstRow, count));
    CopyRuns(_components11, first, this.GetRows<T11>(10, firstRow, count));
    CopyRuns(_components12, first, this.GetRows<T12>(11, firstRow, count));
    CopyRuns(_components13, first, this.GetRows<T13>(12, firstRow, count));
    // Column 13 is the fourteenth and last, matching T14's zero-based position in
    // DescribeArguments.
    CopyRuns(_components14, first, this.GetRows<T14>(13, firstRow, count));
  }

  /// <summary>
  /// Empties all fourteen lists together, so their lengths stay equal (zero) for the next round of
  /// Spawn calls. Any state RecordSpawn keeps in the base is not touched here.
  /// </summary>
  private protected override void ClearComponents() {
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
    _components14.Clear();
  }
}

/// <summary>
/// Fifteen-component spawner, identical to the fourteen-component one except for T15 and its list.
/// </summary>
public class Spawner<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15> : Spawner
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
  where T14 : struct
  where T15 : struct {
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
  private readonly ChunkedList<T14> _components14 = new();
  /// <summary>
  /// List for T15, filled by the fifteenth Spawn argument and copied to column 14.
  /// </summary>
  private readonly ChunkedList<T15> _components15 = new();

  public Entity Spawn(in T1 component1, in T2 component2, in T3 component3, in T4 component4,
    in T5 component5, in T6 component6, in T7 component7, in T8 component8, in T9 component9,
    in T10 component10, in T11 component11, in T12 component12, in T13 component13,
    in T14 component14, in T15 component15) {
    // The entity is obtained first, then one value is appended per list, so the list positions
    // line up with the order in which spawns were recorded.
    var entity = RecordSpawn();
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
    _components14.Add(component14);
    _components15.Add(component15);
    return entity;
  }

  /// <summary>
  /// Reports T1 to T15 in the same order used for the column indices in WriteComponents.
  /// </summary>
  private protected override void DescribeArguments(SpawnerDescription description) {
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
    description.Argument<T14>();
    description.Argument<T15>();
  }

  /// <summary>
  /// Copies the same range from each of the fifteen lists; the first argument of GetRows runs 0 to
  /// 14, one step behind the type number.
  /// </summary>
  private protected override void WriteComponents(int first, int firstRow, int count) {
    CopyRuns(_components1, first, this.GetRows<T1>(0, firstRow, count));
    CopyRuns(_components2, first, this.GetRows<T2>(1, firstRow, count));
    CopyRuns(_components3, first, this.GetRows<T3>(2, firstRow, count));
    CopyRuns(_components4, first, this.GetRows<T4>(3, firstRow, count));
    CopyRuns(_components5, first, this.GetRows<T5>(4, firstRow, count));
    CopyRuns(_components6, first, this.GetRows<T6>(5, firstRow, count));
    CopyRuns(_components7, first, this.GetRows<T7>(6, firstRow, count));
    CopyRuns(_components8, first, this.GetRows<T8>(7, firstRow, count));
    CopyRuns(_components9, first, this.GetRows<T9>(8, firstRow, count));
    CopyRuns(_components10, first, this.GetRows<T10>(9, firstRow, count));
    CopyRuns(_components11, first, this.GetRows<T11>(10, firstRow, count));
    CopyRuns(_components12, first, this.GetRows<T12>(11, firstRow, count));
    CopyRuns(_components13, first, this.GetRows<T13>(12, firstRow, count));
    CopyRuns(_components14, first, this.GetRows<T14>(13, firstRow, count));
    // T15 goes to column 14, the last one described.
    CopyRuns(_components15, first, this.GetRows<T15>(14, firstRow, count));
  }

  /// <summary>
  /// Clears all fifteen lists so that their lengths stay equal across rounds.
  /// </summary>
  private protected override void ClearComponents() {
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
    _components14.Clear();
    _components15.Clear();
  }
}

/// <summary>
/// Sixteen-component spawner, the largest arity here; it follows the same buffering and copy scheme
/// with sixteen parallel lists.
/// </summary>
public class Spawner<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16> : Spawner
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
  where T14 : struct
  where T15 : struct
  where T16 : struct {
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
  private readonly ChunkedList<T14> _components14 = new();
  private readonly ChunkedList<T15> _components15 = new();
  /// <summary>
  /// Sixteenth list, for T16; like the others it starts empty and grows by one per Spawn.
  /// </summary>
  private readonly ChunkedList<T16> _components16 = new();

  public Entity Spawn(in T1 component1, in T2 component2, in T3 component3, in T4 component4,
    in T5 component5, in T6 component6, in T7 component7, in T8 component8, in T9 component9,
    in T10 component10, in T11 component11, in T12 component12, in T13 component13,
    in T14 component14, in T15 component15, in T16 component16) {
    // Same order as the smaller arities: RecordSpawn first, then sixteen appends, then the entity
    // is returned.
    var entity = RecordSpawn();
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
    _components14.Add(component14);
    _components15.Add(component15);
    _components16.Add(component16);
    return entity;
  }

  /// <summary>
  /// Sixteen Argument calls. Their order fixes the column index each type is given in
  /// WriteComponents below.
  /// </summary>
  private protected override void DescribeArguments(SpawnerDescription description) {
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
    description.Argument<T14>();
    description.Argument<T15>();
    description.Argument<T16>();
  }

  /// <summary>
  /// Sixteen copies with identical first, firstRow and count, so one buffered spawn fills the same
  /// row in all sixteen columns.
  /// </summary>
  private protected override void WriteComponents(int first, int firstRow, int count) {
    CopyRuns(_components1, first, this.GetRows<T1>(0, firstRow, count));
    CopyRuns(_components2, first, this.GetRows<T2>(1, firstRow, count));
    CopyRuns(_components3, first, this.GetRows<T3>(2, firstRow, count));
    CopyRuns(_components4, first, this.GetRows<T4>(3, firstRow, count));
    CopyRuns(_components5, first, this.GetRows<T5>(4, firstRow, count));
    CopyRuns(_components6, first, this.GetRows<T6>(5, firstRow, count));
    CopyRuns(_components7, first, this.GetRows<T7>(6, firstRow, count));
    CopyRuns(_components8, first, this.GetRows<T8>(7, firstRow, count));
    CopyRuns(_components9, first, this.GetRows<T9>(8, firstRow, count));
    CopyRuns(_components10, first, this.GetRows<T10>(9, firstRow, count));
    CopyRuns(_components11, first, this.GetRows<T11>(10, firstRow, count));
    CopyRuns(_components12, first, this.GetRows<T12>(11, firstRow, count));
    CopyRuns(_components13, first, this.GetRows<T13>(12, firstRow, count));
    CopyRuns(_components14, first, this.GetRows<T14>(13, firstRow, count));
    CopyRuns(_components15, first, this.GetRows<T15>(14, firstRow, count));
    // Column 15 is the last zero-based index for sixteen components.
    CopyRuns(_components16, first, this.GetRows<T16>(15, firstRow, count));
  }

  /// <summary>
  /// Clears every list, so the next Spawn appends at index 0 in all sixteen.
  /// </summary>
  private protected override void ClearComponents() {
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
    _components14.Clear();
    _components15.Clear();
    _components16.Clear();
  }
}
