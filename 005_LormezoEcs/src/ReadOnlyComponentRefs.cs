namespace Lormezo.Ecs;

/// <summary>
/// Bundle of read-only references to one entity's components; as a ref struct it cannot be boxed or
/// stored on the heap, so it never outlives the call that produced it.
/// </summary>
public readonly ref struct ReadOnlyComponentRefs<T1, T2>
    where T1 : struct
    where T2 : struct
{
    public readonly ref readonly T1 Item1;
    public readonly ref readonly T2 Item2;
}

/// <summary>
/// Three-component form of the read-only bundle; each field reads the component in place without
/// copying it.
/// </summary>
public readonly ref struct ReadOnlyComponentRefs<T1, T2, T3>
    where T1 : struct
    where T2 : struct
    where T3 : struct
{
    public readonly ref readonly T1 Item1;
    public readonly ref readonly T2 Item2;
    public readonly ref readonly T3 Item3;
}

/// <summary>
/// Four-component form; callers can read through these references but never assign through them.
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
}
