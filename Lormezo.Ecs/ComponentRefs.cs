/*
 * Groups two to eight writable references to struct components into one stack-only value, so a
 * caller can read and assign several components through Item1 to ItemN without copying them out.
 * Each arity is its own readonly ref struct whose fields are readonly ref fields: a reference
 * cannot be rebound after construction, but the component it points at can be written through it.
 * The constructors are internal, so only code in this assembly creates a bundle. Being a ref
 * struct, a bundle cannot be boxed, kept in a class field or captured by a lambda, so it never
 * outlives the storage it points into.
 */
namespace Lormezo.Ecs;

/// <summary>
/// Two-component form, the smallest arity; Item1 and Item2 are bound independently, so they may
/// point into different storage.
/// </summary>
public readonly ref struct ComponentRefs<T1, T2>
    where T1 : struct
    where T2 : struct
{
    /// <summary>
    /// Readonly applies to the reference, not the target: assigning Item1 = value overwrites the
    /// component in place, but Item1 can never be made to refer to other storage.
    /// </summary>
    public readonly ref T1 Item1;
    public readonly ref T2 Item2;

    /// <summary>
    /// Ref assignment stores the caller's references, so no component is copied; the compiler's
    /// ref-safety rules keep the bundle from being used past the lifetime of item1 and item2.
    /// </summary>
    internal ComponentRefs(ref T1 item1, ref T2 item2)
    {
        Item1 = ref item1;
        Item2 = ref item2;
    }
}

/// <summary>
/// Three-component form, with the same layout and binding rules as the two-component bundle plus
/// one more field.
/// </summary>
public readonly ref struct ComponentRefs<T1, T2, T3>
    where T1 : struct
    where T2 : struct
    where T3 : struct
{
    public readonly ref T1 Item1;
    public readonly ref T2 Item2;
    public readonly ref T3 Item3;

    internal ComponentRefs(ref T1 item1, ref T2 item2, ref T3 item3)
    {
        Item1 = ref item1;
        Item2 = ref item2;
        Item3 = ref item3;
    }
}

/// <summary>
/// Four-component form; each ItemN comes from the Nth constructor argument.
/// </summary>
public readonly ref struct ComponentRefs<T1, T2, T3, T4>
    where T1 : struct
    where T2 : struct
    where T3 : struct
    where T4 : struct
{
    public readonly ref T1 Item1;
    public readonly ref T2 Item2;
    public readonly ref T3 Item3;
    public readonly ref T4 Item4;

    internal ComponentRefs(ref T1 item1, ref T2 item2, ref T3 item3, ref T4 item4)
    {
        Item1 = ref item1;
        Item2 = ref item2;
        Item3 = ref item3;
        Item4 = ref item4;
    }
}

/// <summary>
/// Five-component form of the writable bundle, built by the lookup of the same arity.
/// </summary>
public readonly ref struct ComponentRefs<T1, T2, T3, T4, T5>
    where T1 : struct
    where T2 : struct
    where T3 : struct
    where T4 : struct
    where T5 : struct
{
    public readonly ref T1 Item1;
    public readonly ref T2 Item2;
    public readonly ref T3 Item3;
    public readonly ref T4 Item4;
    public readonly ref T5 Item5;

    internal ComponentRefs(ref T1 item1, ref T2 item2, ref T3 item3, ref T4 item4, ref T5 item5)
    {
        Item1 = ref item1;
        Item2 = ref item2;
        Item3 = ref item3;
        Item4 = ref item4;
        Item5 = ref item5;
    }
}

/// <summary>
/// Six-component form of the writable bundle, built by the lookup of the same arity.
/// </summary>
public readonly ref struct ComponentRefs<T1, T2, T3, T4, T5, T6>
    where T1 : struct
    where T2 : struct
    where T3 : struct
    where T4 : struct
    where T5 : struct
    where T6 : struct
{
    public readonly ref T1 Item1;
    public readonly ref T2 Item2;
    public readonly ref T3 Item3;
    public readonly ref T4 Item4;
    public readonly ref T5 Item5;
    public readonly ref T6 Item6;

    internal ComponentRefs(ref T1 item1, ref T2 item2, ref T3 item3, ref T4 item4, ref T5 item5, ref T6 item6)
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
/// Seven-component form of the writable bundle, built by the lookup of the same arity.
/// </summary>
public readonly ref struct ComponentRefs<T1, T2, T3, T4, T5, T6, T7>
    where T1 : struct
    where T2 : struct
    where T3 : struct
    where T4 : struct
    where T5 : struct
    where T6 : struct
    where T7 : struct
{
    public readonly ref T1 Item1;
    public readonly ref T2 Item2;
    public readonly ref T3 Item3;
    public readonly ref T4 Item4;
    public readonly ref T5 Item5;
    public readonly ref T6 Item6;
    public readonly ref T7 Item7;

    internal ComponentRefs(ref T1 item1, ref T2 item2, ref T3 item3, ref T4 item4, ref T5 item5, ref T6 item6, ref T7 item7)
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
/// Eight-component form of the writable bundle, built by the lookup of the same arity.
/// </summary>
public readonly ref struct ComponentRefs<T1, T2, T3, T4, T5, T6, T7, T8>
    where T1 : struct
    where T2 : struct
    where T3 : struct
    where T4 : struct
    where T5 : struct
    where T6 : struct
    where T7 : struct
    where T8 : struct
{
    public readonly ref T1 Item1;
    public readonly ref T2 Item2;
    public readonly ref T3 Item3;
    public readonly ref T4 Item4;
    public readonly ref T5 Item5;
    public readonly ref T6 Item6;
    public readonly ref T7 Item7;
    public readonly ref T8 Item8;

    /// <summary>
    /// Each ItemN is bound from the Nth argument, and nothing here checks that the eight references
    /// are distinct, so two items of the same type may alias one component.
    /// </summary>
    internal ComponentRefs(ref T1 item1, ref T2 item2, ref T3 item3, ref T4 item4, ref T5 item5, ref T6 item6, ref T7 item7, ref T8 item8)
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
