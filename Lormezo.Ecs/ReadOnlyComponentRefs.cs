/*
 * Read-only counterpart of ComponentRefs, grouping two to eight references to struct components
 * that can be read without copying but never written through. Fields are ref readonly, so the
 * compiler rejects any assignment to an item or to its fields. Constructors take in parameters and
 * bind them by ref assignment; they are internal, so only this assembly builds these bundles. As
 * ref structs they live only on the stack and cannot outlive the storage their references point
 * into.
 */
namespace Lormezo.Ecs;

/// <summary>
/// Two-component read-only form; unlike ComponentRefs, neither field can be written through.
/// </summary>
public readonly ref struct ReadOnlyComponentRefs<T1, T2>
    where T1 : struct
    where T2 : struct
{
    /// <summary>
    /// Reading Item1.X goes through the reference without a copy, but calling a method on Item1
    /// that is not marked readonly runs against a defensive copy, so changes it makes are lost.
    /// </summary>
    public readonly ref readonly T1 Item1;
    public readonly ref readonly T2 Item2;

    /// <summary>
    /// An in argument may be a plain variable or a readonly reference. If an rvalue is passed, the
    /// compiler makes a temporary, and the bundle is then confined to the scope of that temporary.
    /// </summary>
    internal ReadOnlyComponentRefs(in T1 item1, in T2 item2)
    {
        Item1 = ref item1;
        Item2 = ref item2;
    }
}

/// <summary>
/// Three-component read-only form, with the same field and constructor rules as the two-component
/// one.
/// </summary>
public readonly ref struct ReadOnlyComponentRefs<T1, T2, T3>
    where T1 : struct
    where T2 : struct
    where T3 : struct
{
    public readonly ref readonly T1 Item1;
    public readonly ref readonly T2 Item2;
    public readonly ref readonly T3 Item3;

    internal ReadOnlyComponentRefs(in T1 item1, in T2 item2, in T3 item3)
    {
        Item1 = ref item1;
        Item2 = ref item2;
        Item3 = ref item3;
    }
}

/// <summary>
/// Four-component read-only form; each ItemN is bound from the Nth in argument.
/// </summary>
public readonly ref struct ReadOnlyComponentRefs<T1, T2, T3, T4>
    where T1 : struct
    where T2 : struct
    where T3 : struct
    where T4 : struct
{
    public readonly ref readonly T1 Item1;
    public readonly ref readonly T2 Item2;
    public readonly ref readonly T3 Item3;
    public readonly ref readonly T4 Item4;

    internal ReadOnlyComponentRefs(in T1 item1, in T2 item2, in T3 item3, in T4 item4)
    {
        Item1 = ref item1;
        Item2 = ref item2;
        Item3 = ref item3;
        Item4 = ref item4;
    }
}

/// <summary>
/// Five-component form of the read-only bundle, built by the lookup of the same arity.
/// </summary>
public readonly ref struct ReadOnlyComponentRefs<T1, T2, T3, T4, T5>
    where T1 : struct
    where T2 : struct
    where T3 : struct
    where T4 : struct
    where T5 : struct
{
    public readonly ref readonly T1 Item1;
    public readonly ref readonly T2 Item2;
    public readonly ref readonly T3 Item3;
    public readonly ref readonly T4 Item4;
    public readonly ref readonly T5 Item5;

    internal ReadOnlyComponentRefs(in T1 item1, in T2 item2, in T3 item3, in T4 item4, in T5 item5)
    {
        Item1 = ref item1;
        Item2 = ref item2;
        Item3 = ref item3;
        Item4 = ref item4;
        Item5 = ref item5;
    }
}

/// <summary>
/// Six-component form of the read-only bundle, built by the lookup of the same arity.
/// </summary>
public readonly ref struct ReadOnlyComponentRefs<T1, T2, T3, T4, T5, T6>
    where T1 : struct
    where T2 : struct
    where T3 : struct
    where T4 : struct
    where T5 : struct
    where T6 : struct
{
    public readonly ref readonly T1 Item1;
    public readonly ref readonly T2 Item2;
    public readonly ref readonly T3 Item3;
    public readonly ref readonly T4 Item4;
    public readonly ref readonly T5 Item5;
    public readonly ref readonly T6 Item6;

    internal ReadOnlyComponentRefs(in T1 item1, in T2 item2, in T3 item3, in T4 item4, in T5 item5, in T6 item6)
    {
        Item1 = ref item1;
        Item2 = ref item2;
        Item3 = ref item3;
        Item4 = ref item4;
        Item5 = ref item5;
        Item6 = ref item6;
    }
}

/// <summary>
/// Seven-component form of the read-only bundle, built by the lookup of the same arity.
/// </summary>
public readonly ref struct ReadOnlyComponentRefs<T1, T2, T3, T4, T5, T6, T7>
    where T1 : struct
    where T2 : struct
    where T3 : struct
    where T4 : struct
    where T5 : struct
    where T6 : struct
    where T7 : struct
{
    public readonly ref readonly T1 Item1;
    public readonly ref readonly T2 Item2;
    public readonly ref readonly T3 Item3;
    public readonly ref readonly T4 Item4;
    public readonly ref readonly T5 Item5;
    public readonly ref readonly T6 Item6;
    public readonly ref readonly T7 Item7;

    internal ReadOnlyComponentRefs(in T1 item1, in T2 item2, in T3 item3, in T4 item4, in T5 item5, in T6 item6, in T7 item7)
    {
        Item1 = ref item1;
        Item2 = ref item2;
        Item3 = ref item3;
        Item4 = ref item4;
        Item5 = ref item5;
        Item6 = ref item6;
        Item7 = ref item7;
    }
}

/// <summary>
/// Eight-component form of the read-only bundle, built by the lookup of the same arity.
/// </summary>
public readonly ref struct ReadOnlyComponentRefs<T1, T2, T3, T4, T5, T6, T7, T8>
    where T1 : struct
    where T2 : struct
    where T3 : struct
    where T4 : struct
    where T5 : struct
    where T6 : struct
    where T7 : struct
    where T8 : struct
{
    public readonly ref readonly T1 Item1;
    public readonly ref readonly T2 Item2;
    public readonly ref readonly T3 Item3;
    public readonly ref readonly T4 Item4;
    public readonly ref readonly T5 Item5;
    public readonly ref readonly T6 Item6;
    public readonly ref readonly T7 Item7;
    public readonly ref readonly T8 Item8;

    /// <summary>
    /// Binds each field to the matching in argument without copying. Arguments of the same type may
    /// refer to one component, since nothing here checks for aliasing.
    /// </summary>
    internal ReadOnlyComponentRefs(in T1 item1, in T2 item2, in T3 item3, in T4 item4, in T5 item5, in T6 item6, in T7 item7, in T8 item8)
    {
        Item1 = ref item1;
        Item2 = ref item2;
        Item3 = ref item3;
        Item4 = ref item4;
        Item5 = ref item5;
        Item6 = ref item6;
        Item7 = ref item7;
        Item8 = ref item8;
    }
}
