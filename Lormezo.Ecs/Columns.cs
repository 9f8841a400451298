/*
 * Gives query iteration a per-archetype view with one typed accessor per query term, in arities
 * one to twelve. Each struct stores only the archetype. Count forwards that archetype's count, and
 * every ItemN and Deconstruct output is built on demand by handing the archetype to
 * QueryTerm<TN>.Instance.Create, so no column is kept between reads. A view can only be built
 * through the explicit static IColumns<TSelf>.Create, which lets code generic over the view type
 * make one from an archetype. Being ref structs, the views live only on the stack, and every type
 * parameter allows ref struct, so a term may itself produce a stack-only type.
 */
namespace Lormezo.Ecs;

/// <summary>
/// Single-term view with no Deconstruct, so callers read Item1 directly. The interface is given the
/// struct itself as its type argument, which lets the static Create return this exact view type to
/// generic callers.
/// </summary>
public readonly ref struct Columns<T1> : IColumns<Columns<T1>>
    where T1 : allows ref struct
{
    /// <summary>
    /// The view's only state. Count and each ItemN read through it at the moment they are called
    /// rather than capturing anything at construction.
    /// </summary>
    private readonly Archetype _archetype;

    /// <summary>
    /// Private, so outside code cannot build a view directly and goes through the static Create
    /// below. The archetype is stored without any check, so whatever the caller passes is what
    /// every member later uses.
    /// </summary>
    private Columns(Archetype archetype)
    {
        _archetype = archetype;
    }

    /// <summary>
    /// Forwarded on each read and not cached, so it reports the archetype's count at the time of
    /// the call. It is one count for the whole view, not one per column.
    /// </summary>
    public int Count => _archetype.Count;

    /// <summary>
    /// Each read calls Create again, so two reads of Item1 give values from two separate calls.
    /// Keep the result in a local when it is used many times in a loop body.
    /// </summary>
    public T1 Item1 => QueryTerm<T1>.Instance.Create(_archetype);

    /// <summary>
    /// Explicit static interface implementation. It can only be reached through the IColumns
    /// constraint, as TColumns.Create(archetype) inside a method generic over TColumns, and not as
    /// Columns&lt;T1&gt;.Create on the type itself.
    /// </summary>
    static Columns<T1> IColumns<Columns<T1>>.Create(Archetype archetype)
        => new(archetype);
}

/// <summary>
/// Two-term view. It adds Deconstruct so a loop body can write var (a, b) = columns and get both
/// columns from one call.
/// </summary>
public readonly ref struct Columns<T1, T2> : IColumns<Columns<T1, T2>>
    where T1 : allows ref struct
    where T2 : allows ref struct
{
    /// <summary>
    /// Shared by Count, both items and Deconstruct, so all of them describe the same archetype.
    /// </summary>
    private readonly Archetype _archetype;

    private Columns(Archetype archetype)
    {
        _archetype = archetype;
    }

    /// <summary>
    /// Same forwarding as the one-term form. It does not depend on T1 or T2.
    /// </summary>
    public int Count => _archetype.Count;

    /// <summary>
    /// Item1 and Item2 are independent: each uses only its own type parameter's term, so reading
    /// Item2 never creates Item1.
    /// </summary>
    public T1 Item1 => QueryTerm<T1>.Instance.Create(_archetype);
    public T2 Item2 => QueryTerm<T2>.Instance.Create(_archetype);

    /// <summary>
    /// Fills each output with the same Create call its ItemN property makes, in parameter order. If
    /// a Create throws, the outputs after it are not created and the exception reaches the caller.
    /// </summary>
    public void Deconstruct(
        out T1 item1,
        out T2 item2
    )
    {
        // T1 is created first. Any side effects of the terms' Create calls happen in this order.
        item1 = QueryTerm<T1>.Instance.Create(_archetype);
        item2 = QueryTerm<T2>.Instance.Create(_archetype);
    }

    /// <summary>
    /// Lets the base enumeration build this view for each archetype without knowing how many terms
    /// it has.
    /// </summary>
    static Columns<T1, T2> IColumns<Columns<T1, T2>>.Create(Archetype archetype)
        => new(archetype);
}

/// <summary>
/// Three-term view. For example, with Columns&lt;A, B, C&gt; over an archetype that holds 5
/// entities, Count is 5, and one deconstruction makes three Create calls, A then B then C.
/// </summary>
public readonly ref struct Columns<T1, T2, T3> : IColumns<Columns<T1, T2, T3>>
    where T1 : allows ref struct
    where T2 : allows ref struct
    where T3 : allows ref struct
{
    /// <summary>
    /// Shared by all three accessors and Count.
    /// </summary>
    private readonly Archetype _archetype;

    private Columns(Archetype archetype)
    {
        _archetype = archetype;
    }

    /// <summary>
    /// Forwarded without caching, as in the smaller arities.
    /// </summary>
    public int Count => _archetype.Count;

    /// <summary>
    /// Each accessor builds its column afresh from the archetype. Reading Item3 twice makes two
    /// Create calls on the T3 term.
    /// </summary>
    public T1 Item1 => QueryTerm<T1>.Instance.Create(_archetype);
    public T2 Item2 => QueryTerm<T2>.Instance.Create(_archetype);
    public T3 Item3 => QueryTerm<T3>.Instance.Create(_archetype);

    /// <summary>
    /// Three outputs, created once each in order, T1 first.
    /// </summary>
    public void Deconstruct(
        out T1 item1,
        out T2 item2,
        out T3 item3
    )
    {
        item1 = QueryTerm<T1>.Instance.Create(_archetype);
        item2 = QueryTerm<T2>.Instance.Create(_archetype);
        item3 = QueryTerm<T3>.Instance.Create(_archetype);
    }

    /// <summary>
    /// Only reachable through the IColumns constraint.
    /// </summary>
    static Columns<T1, T2, T3> IColumns<Columns<T1, T2, T3>>.Create(Archetype archetype)
        => new(archetype);
}

/// <summary>
/// Four-term view. Its members follow the same pattern as the smaller arities: one stored archetype
/// and one Create call per accessed term.
/// </summary>
public readonly ref struct Columns<T1, T2, T3, T4> : IColumns<Columns<T1, T2, T3, T4>>
    where T1 : allows ref struct
    where T2 : allows ref struct
    where T3 : allows ref struct
    where T4 : allows ref struct
{
    private readonly Archetype _archetype;

    private Columns(Archetype archetype)
    {
        _archetype = archetype;
    }

    /// <summary>
    /// The count is for the archetype, not for any single column.
    /// </summary>
    public int Count => _archetype.Count;

    public T1 Item1 => QueryTerm<T1>.Instance.Create(_archetype);
    public T2 Item2 => QueryTerm<T2>.Instance.Create(_archetype);
    public T3 Item3 => QueryTerm<T3>.Instance.Create(_archetype);
    public T4 Item4 => QueryTerm<T4>.Instance.Create(_archetype);

    /// <summary>
    /// Four Create calls per deconstruction, one per term, in parameter order.
    /// </summary>
    public void Deconstruct(
        out T1 item1,
        out T2 item2,
        out T3 item3,
        out T4 item4
    )
    {
        item1 = QueryTerm<T1>.Instance.Create(_archetype);
        item2 = QueryTerm<T2>.Instance.Create(_archetype);
        item3 = QueryTerm<T3>.Instance.Create(_archetype);
        item4 = QueryTerm<T4>.Instance.Create(_archetype);
    }

    /// <summary>
    /// The construction path used by generic enumeration for this arity.
    /// </summary>
    static Columns<T1, T2, T3, T4> IColumns<Columns<T1, T2, T3, T4>>.Create(Archetype archetype)
        => new(archetype);
}

/// <summary>
/// Five-term view. Deconstructing it costs five Create calls, while reading ItemN costs one call
/// per read.
/// </summary>
public readonly ref struct Columns<T1, T2, T3, T4, T5> : IColumns<Columns<T1, T2, T3, T4, T5>>
    where T1 : allows ref struct
    where T2 : allows ref struct
    where T3 : allows ref struct
    where T4 : allows ref struct
    where T5 : allows ref struct
{
    private readonly Archetype _archetype;

    private Columns(Archetype archetype)
    {
        _archetype = archetype;
    }

    /// <summary>
    /// Read live from the archetype on each access.
    /// </summary>
    public int Count => _archetype.Count;

    public T1 Item1 => QueryTerm<T1>.Instance.Create(_archetype);
    public T2 Item2 => QueryTerm<T2>.Instance.Create(_archetype);
    public T3 Item3 => QueryTerm<T3>.Instance.Create(_archetype);
    public T4 Item4 => QueryTerm<T4>.Instance.Create(_archetype);
    public T5 Item5 => QueryTerm<T5>.Instance.Create(_archetype);

    /// <summary>
    /// Outputs are produced in parameter order. An exception from an earlier term stops the later
    /// ones from being created.
    /// </summary>
    public void Deconstruct(
        out T1 item1,
        out T2 item2,
        out T3 item3,
        out T4 item4,
        out T5 item5
    )
    {
        item1 = QueryTerm<T1>.Instance.Create(_archetype);
        item2 = QueryTerm<T2>.Instance.Create(_archetype);
        item3 = QueryTerm<T3>.Instance.Create(_archetype);
        item4 = QueryTerm<T4>.Instance.Create(_archetype);
        item5 = QueryTerm<T5>.Instance.Create(_archetype);
    }

    static Columns<T1, T2, T3, T4, T5> IColumns<Columns<T1, T2, T3, T4, T5>>.Create(Archetype archetype)
        => new(archetype);
}

/// <summary>
/// Six-term view. It has the same layout as the smaller forms, with one more accessor and one more
/// output.
/// </summary>
public readonly ref struct Columns<T1, T2, T3, T4, T5, T6> : IColumns<Columns<T1, T2, T3, T4, T5, T6>>
    where T1 : allows ref struct
    where T2 : allows ref struct
    where T3 : allows ref struct
    where T4 : allows ref struct
    where T5 : allows ref struct
    where T6 : allows ref struct
{
    private readonly Archetype _archetype;

    private Columns(Archetype archetype)
    {
        _archetype = archetype;
    }

    /// <summary>
    /// Forwarded on every read and not stored.
    /// </summary>
    public int Count => _archetype.Count;

    public T1 Item1 => QueryTerm<T1>.Instance.Create(_archetype);
    public T2 Item2 => QueryTerm<T2>.Instance.Create(_archetype);
    public T3 Item3 => QueryTerm<T3>.Instance.Create(_archetype);
    public T4 Item4 => QueryTerm<T4>.Instance.Create(_archetype);
    public T5 Item5 => QueryTerm<T5>.Instance.Create(_archetype);
    public T6 Item6 => QueryTerm<T6>.Instance.Create(_archetype);

    /// <summary>
    /// Six outputs, one Create call each, T1 to T6.
    /// </summary>
    public void Deconstruct(
        out T1 item1,
        out T2 item2,
        out T3 item3,
        out T4 item4,
        out T5 item5,
        out T6 item6
    )
    {
        item1 = QueryTerm<T1>.Instance.Create(_archetype);
        item2 = QueryTerm<T2>.Instance.Create(_archetype);
        item3 = QueryTerm<T3>.Instance.Create(_archetype);
        item4 = QueryTerm<T4>.Instance.Create(_archetype);
        item5 = QueryTerm<T5>.Instance.Create(_archetype);
        item6 = QueryTerm<T6>.Instance.Create(_archetype);
    }

    static Columns<T1, T2, T3, T4, T5, T6> IColumns<Columns<T1, T2, T3, T4, T5, T6>>.Create(Archetype archetype)
        => new(archetype);
}

/// <summary>
/// Seven-term view. Each ItemN still depends only on its own term and the shared archetype.
/// </summary>
public readonly ref struct Columns<T1, T2, T3, T4, T5, T6, T7> : IColumns<Columns<T1, T2, T3, T4, T5, T6, T7>>
    where T1 : allows ref struct
    where T2 : allows ref struct
    where T3 : allows ref struct
    where T4 : allows ref struct
    where T5 : allows ref struct
    where T6 : allows ref struct
    where T7 : allows ref struct
{
    private readonly Archetype _archetype;

    private Columns(Archetype archetype)
    {
        _archetype = archetype;
    }

    /// <summary>
    /// Reflects the archetype's count when called.
    /// </summary>
    public int Count => _archetype.Count;

    public T1 Item1 => QueryTerm<T1>.Instance.Create(_archetype);
    public T2 Item2 => QueryTerm<T2>.Instance.Create(_archetype);
    public T3 Item3 => QueryTerm<T3>.Instance.Create(_archetype);
    public T4 Item4 => QueryTerm<T4>.Instance.Create(_archetype);
    public T5 Item5 => QueryTerm<T5>.Instance.Create(_archetype);
    public T6 Item6 => QueryTerm<T6>.Instance.Create(_archetype);
    public T7 Item7 => QueryTerm<T7>.Instance.Create(_archetype);

    /// <summary>
    /// Seven outputs, created in order T1 to T7, one Create call per term.
    /// </summary>
    public void Deconstruct(
        out T1 item1,
        out T2 item2,
        out T3 item3,
        out T4 item4,
        out T5 item5,
        out T6 item6,
        out T7 item7
    )
    {
        item1 = QueryTerm<T1>.Instance.Create(_archetype);
        item2 = QueryTerm<T2>.Instance.Create(_archetype);
        item3 = QueryTerm<T3>.Instance.Create(_archetype);
        item4 = QueryTerm<T4>.Instance.Create(_archetype);
        item5 = QueryTerm<T5>.Instance.Create(_archetype);
        item6 = QueryTerm<T6>.Instance.Create(_archetype);
        item7 = QueryTerm<T7>.Instance.Create(_archetype);
    }

    static Columns<T1, T2, T3, T4, T5, T6, T7> IColumns<Columns<T1, T2, T3, T4, T5, T6, T7>>.Create(Archetype archetype)
        => new(archetype);
}

/// <summary>
/// Eight-term view. Only the number of accessors and outputs differs from the smaller arities.
/// </summary>
public readonly ref struct Columns<T1, T2, T3, T4, T5, T6, T7, T8> : IColumns<Columns<T1, T2, T3, T4, T5, T6, T7, T8>>
    where T1 : allows ref struct
    where T2 : allows ref struct
    where T3 : allows ref struct
    where T4 : allows ref struct
    where T5 : allows ref struct
    where T6 : allows ref struct
    where T7 : allows ref struct
    where T8 : allows ref struct
{
    private readonly Archetype _archetype;

    private Columns(Archetype archetype)
    {
        _archetype = archetype;
    }

    /// <summary>
    /// Count of the archetype, not of any column.
    /// </summary>
    public int Count => _archetype.Count;

    public T1 Item1 => QueryTerm<T1>.Instance.Create(_archetype);
    public T2 Item2 => QueryTerm<T2>.Instance.Create(_archetype);
    public T3 Item3 => QueryTerm<T3>.Instance.Create(_archetype);
    public T4 Item4 => QueryTerm<T4>.Instance.Create(_archetype);
    public T5 Item5 => QueryTerm<T5>.Instance.Create(_archetype);
    public T6 Item6 => QueryTerm<T6>.Instance.Create(_archetype);
    public T7 Item7 => QueryTerm<T7>.Instance.Create(_archetype);
    public T8 Item8 => QueryTerm<T8>.Instance.Create(_archetype);

    /// <summary>
    /// Eight outputs, filled in order, one Create call per term.
    /// </summary>
    public void Deconstruct(
        out T1 item1,
        out T2 item2,
        out T3 item3,
        out T4 item4,
        out T5 item5,
        out T6 item6,
        out T7 item7,
        out T8 item8
    )
    {
        item1 = QueryTerm<T1>.Instance.Create(_archetype);
        item2 = QueryTerm<T2>.Instance.Create(_archetype);
        item3 = QueryTerm<T3>.Instance.Create(_archetype);
        item4 = QueryTerm<T4>.Instance.Create(_archetype);
        item5 = QueryTerm<T5>.Instance.Create(_archetype);
        item6 = QueryTerm<T6>.Instance.Create(_archetype);
        item7 = QueryTerm<T7>.Instance.Create(_archetype);
        item8 = QueryTerm<T8>.Instance.Create(_archetype);
    }

    static Columns<T1, T2, T3, T4, T5, T6, T7, T8> IColumns<Columns<T1, T2, T3, T4, T5, T6, T7, T8>>.Create(Archetype archetype)
        => new(archetype);
}

/// <summary>
/// Nine-term view. Reading every ItemN once costs the same nine Create calls as one deconstruction.
/// </summary>
public readonly ref struct Columns<T1, T2, T3, T4, T5, T6, T7, T8, T9> : IColumns<Columns<T1, T2, T3, T4, T5, T6, T7, T8, T9>>
    where T1 : allows ref struct
    where T2 : allows ref struct
    where T3 : allows ref struct
    where T4 : allows ref struct
    where T5 : allows ref struct
    where T6 : allows ref struct
    where T7 : allows ref struct
    where T8 : allows ref struct
    where T9 : allows ref struct
{
    private readonly Archetype _archetype;

    private Columns(Archetype archetype)
    {
        _archetype = archetype;
    }

    /// <summary>
    /// Forwarded live, as in every arity.
    /// </summary>
    public int Count => _archetype.Count;

    public T1 Item1 => QueryTerm<T1>.Instance.Create(_archetype);
    public T2 Item2 => QueryTerm<T2>.Instance.Create(_archetype);
    public T3 Item3 => QueryTerm<T3>.Instance.Create(_archetype);
    public T4 Item4 => QueryTerm<T4>.Instance.Create(_archetype);
    public T5 Item5 => QueryTerm<T5>.Instance.Create(_archetype);
    public T6 Item6 => QueryTerm<T6>.Instance.Create(_archetype);
    public T7 Item7 => QueryTerm<T7>.Instance.Create(_archetype);
    public T8 Item8 => QueryTerm<T8>.Instance.Create(_archetype);
    public T9 Item9 => QueryTerm<T9>.Instance.Create(_archetype);

    /// <summary>
    /// Nine outputs, T1 first and T9 last.
    /// </summary>
    public void Deconstruct(
        out T1 item1,
        out T2 item2,
        out T3 item3,
        out T4 item4,
        out T5 item5,
        out T6 item6,
        out T7 item7,
        out T8 item8,
        out T9 item9
    )
    {
        item1 = QueryTerm<T1>.Instance.Create(_archetype);
        item2 = QueryTerm<T2>.Instance.Create(_archetype);
        item3 = QueryTerm<T3>.Instance.Create(_archetype);
        item4 = QueryTerm<T4>.Instance.Create(_archetype);
        item5 = QueryTerm<T5>.Instance.Create(_archetype);
        item6 = QueryTerm<T6>.Instance.Create(_archetype);
        item7 = QueryTerm<T7>.Instance.Create(_archetype);
        item8 = QueryTerm<T8>.Instance.Create(_archetype);
        item9 = QueryTerm<T9>.Instance.Create(_archetype);
    }

    static Columns<T1, T2, T3, T4, T5, T6, T7, T8, T9> IColumns<Columns<T1, T2, T3, T4, T5, T6, T7, T8, T9>>.Create(Archetype archetype)
        => new(archetype);
}

/// <summary>
/// Ten-term view. Its members follow the same pattern as the smaller arities.
/// </summary>
public readonly ref struct Columns<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10> : IColumns<Columns<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10>>
    where T1 : allows ref struct
    where T2 : allows ref struct
    where T3 : allows ref struct
    where T4 : allows ref struct
    where T5 : allows ref struct
    where T6 : allows ref struct
    where T7 : allows ref struct
    where T8 : allows ref struct
    where T9 : allows ref struct
    where T10 : allows ref struct
{
    private readonly Archetype _archetype;

    private Columns(Archetype archetype)
    {
        _archetype = archetype;
    }

    /// <summary>
    /// Read from the archetype at call time.
    /// </summary>
    public int Count => _archetype.Count;

    public T1 Item1 => QueryTerm<T1>.Instance.Create(_archetype);
    public T2 Item2 => QueryTerm<T2>.Instance.Create(_archetype);
    public T3 Item3 => QueryTerm<T3>.Instance.Create(_archetype);
    public T4 Item4 => QueryTerm<T4>.Instance.Create(_archetype);
    public T5 Item5 => QueryTerm<T5>.Instance.Create(_archetype);
    public T6 Item6 => QueryTerm<T6>.Instance.Create(_archetype);
    public T7 Item7 => QueryTerm<T7>.Instance.Create(_archetype);
    public T8 Item8 => QueryTerm<T8>.Instance.Create(_archetype);
    public T9 Item9 => QueryTerm<T9>.Instance.Create(_archetype);
    public T10 Item10 => QueryTerm<T10>.Instance.Create(_archetype);

    /// <summary>
    /// Ten outputs, created strictly in parameter order.
    /// </summary>
    public void Deconstruct(
        out T1 item1,
        out T2 item2,
        out T3 item3,
        out T4 item4,
        out T5 item5,
        out T6 item6,
        out T7 item7,
        out T8 item8,
        out T9 item9,
        out T10 item10
    )
    {
        item1 = QueryTerm<T1>.Instance.Create(_archetype);
        item2 = QueryTerm<T2>.Instance.Create(_archetype);
        item3 = QueryTerm<T3>.Instance.Create(_archetype);
        item4 = QueryTerm<T4>.Instance.Create(_archetype);
        item5 = QueryTerm<T5>.Instance.Create(_archetype);
        item6 = QueryTerm<T6>.Instance.Create(_archetype);
        item7 = QueryTerm<T7>.Instance.Create(_archetype);
        item8 = QueryTerm<T8>.Instance.Create(_archetype);
        item9 = QueryTerm<T9>.Instance.Create(_archetype);
        item10 = QueryTerm<T10>.Instance.Create(_archetype);
    }

    static Columns<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10> IColumns<Columns<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10>>.Create(Archetype archetype)
        => new(archetype);
}

/// <summary>
/// Eleven-term view, the element type that the eleven-term query enumerates.
/// </summary>
public readonly ref struct Columns<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> : IColumns<Columns<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11>>
    where T1 : allows ref struct
    where T2 : allows ref struct
    where T3 : allows ref struct
    where T4 : allows ref struct
    where T5 : allows ref struct
    where T6 : allows ref struct
    where T7 : allows ref struct
    where T8 : allows ref struct
    where T9 : allows ref struct
    where T10 : allows ref struct
    where T11 : allows ref struct
{
    private readonly Archetype _archetype;

    private Columns(Archetype archetype)
    {
        _archetype = archetype;
    }

    /// <summary>
    /// Read from the archetype on each access.
    /// </summary>
    public int Count => _archetype.Count;

    public T1 Item1 => QueryTerm<T1>.Instance.Create(_archetype);
    public T2 Item2 => QueryTerm<T2>.Instance.Create(_archetype);
    public T3 Item3 => QueryTerm<T3>.Instance.Create(_archetype);
    public T4 Item4 => QueryTerm<T4>.Instance.Create(_archetype);
    public T5 Item5 => QueryTerm<T5>.Instance.Create(_archetype);
    public T6 Item6 => QueryTerm<T6>.Instance.Create(_archetype);
    public T7 Item7 => QueryTerm<T7>.Instance.Create(_archetype);
    public T8 Item8 => QueryTerm<T8>.Instance.Create(_archetype);
    public T9 Item9 => QueryTerm<T9>.Instance.Create(_archetype);
    public T10 Item10 => QueryTerm<T10>.Instance.Create(_archetype);
    public T11 Item11 => QueryTerm<T11>.Instance.Create(_archetype);

    /// <summary>
    /// Eleven outputs, one Create call each, T1 to T11.
    /// </summary>
    public void Deconstruct(
        out T1 item1,
        out T2 item2,
        out T3 item3,
        out T4 item4,
        out T5 item5,
        out T6 item6,
        out T7 item7,
        out T8 item8,
        out T9 item9,
        out T10 item10,
        out T11 item11
    )
    {
        item1 = QueryTerm<T1>.Instance.Create(_archetype);
        item2 = QueryTerm<T2>.Instance.Create(_archetype);
        item3 = QueryTerm<T3>.Instance.Create(_archetype);
        item4 = QueryTerm<T4>.Instance.Create(_archetype);
        item5 = QueryTerm<T5>.Instance.Create(_archetype);
        item6 = QueryTerm<T6>.Instance.Create(_archetype);
        item7 = QueryTerm<T7>.Instance.Create(_archetype);
        item8 = QueryTerm<T8>.Instance.Create(_archetype);
        item9 = QueryTerm<T9>.Instance.Create(_archetype);
        item10 = QueryTerm<T10>.Instance.Create(_archetype);
        item11 = QueryTerm<T11>.Instance.Create(_archetype);
    }

    /// <summary>
    /// Reached by the eleven-term query's enumeration through the IColumns constraint.
    /// </summary>
    static Columns<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> IColumns<Columns<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11>>.Create(Archetype archetype)
        => new(archetype);
}

/// <summary>
/// Twelve-term column view, the element type that the twelve-term query enumerates. It follows the
/// same rules as the eleven-term form.
/// </summary>
public readonly ref struct Columns<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12> : IColumns<Columns<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12>>
    where T1 : allows ref struct
    where T2 : allows ref struct
    where T3 : allows ref struct
    where T4 : allows ref struct
    where T5 : allows ref struct
    where T6 : allows ref struct
    where T7 : allows ref struct
    where T8 : allows ref struct
    where T9 : allows ref struct
    where T10 : allows ref struct
    where T11 : allows ref struct
    where T12 : allows ref struct
{
    /// <summary>
    /// Shared by Count, all twelve items and Deconstruct.
    /// </summary>
    private readonly Archetype _archetype;

    private Columns(Archetype archetype)
    {
        _archetype = archetype;
    }

    /// <summary>
    /// Forwarded on each read, as in the smaller forms.
    /// </summary>
    public int Count => _archetype.Count;

    /// <summary>
    /// Each of the twelve accessors calls Create on every read. Prefer Deconstruct when most of the
    /// columns are needed.
    /// </summary>
    public T1 Item1 => QueryTerm<T1>.Instance.Create(_archetype);
    public T2 Item2 => QueryTerm<T2>.Instance.Create(_archetype);
    public T3 Item3 => QueryTerm<T3>.Instance.Create(_archetype);
    public T4 Item4 => QueryTerm<T4>.Instance.Create(_archetype);
    public T5 Item5 => QueryTerm<T5>.Instance.Create(_archetype);
    public T6 Item6 => QueryTerm<T6>.Instance.Create(_archetype);
    public T7 Item7 => QueryTerm<T7>.Instance.Create(_archetype);
    public T8 Item8 => QueryTerm<T8>.Instance.Create(_archetype);
    public T9 Item9 => QueryTerm<T9>.Instance.Create(_archetype);
    public T10 Item10 => QueryTerm<T10>.Instance.Create(_archetype);
    public T11 Item11 => QueryTerm<T11>.Instance.Create(_archetype);
    public T12 Item12 => QueryTerm<T12>.Instance.Create(_archetype);

    /// <summary>
    /// Creates each of the twelve columns once, in order T1 to T12.
    /// </summary>
    public void Deconstruct(
        out T1 item1,
        out T2 item2,
        out T3 item3,
        out T4 item4,
        out T5 item5,
        out T6 item6,
        out T7 item7,
        out T8 item8,
        out T9 item9,
        out T10 item10,
        out T11 item11,
        out T12 item12
    )
    {
        item1 = QueryTerm<T1>.Instance.Create(_archetype);
        item2 = QueryTerm<T2>.Instance.Create(_archetype);
        item3 = QueryTerm<T3>.Instance.Create(_archetype);
        item4 = QueryTerm<T4>.Instance.Create(_archetype);
        item5 = QueryTerm<T5>.Instance.Create(_archetype);
        item6 = QueryTerm<T6>.Instance.Create(_archetype);
        item7 = QueryTerm<T7>.Instance.Create(_archetype);
        item8 = QueryTerm<T8>.Instance.Create(_archetype);
        item9 = QueryTerm<T9>.Instance.Create(_archetype);
        item10 = QueryTerm<T10>.Instance.Create(_archetype);
        item11 = QueryTerm<T11>.Instance.Create(_archetype);
        item12 = QueryTerm<T12>.Instance.Create(_archetype);
    }

    /// <summary>
    /// The largest view this file defines. It is reachable only through the IColumns constraint.
    /// </summary>
    static Columns<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12> IColumns<Columns<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12>>.Create(Archetype archetype)
        => new(archetype);
}
