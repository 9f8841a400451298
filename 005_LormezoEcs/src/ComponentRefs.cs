namespace Lormezo.Ecs;

/// <summary>
/// Bundle of writable references to one entity's components; writes through Item1 and Item2 land
/// directly in component storage.
/// </summary>
public readonly ref struct ComponentRefs<T1, T2>
    where T1 : struct
    where T2 : struct
{
    public readonly ref T1 Item1;
    public readonly ref T2 Item2;
}

/// <summary>
/// Three-component form; as a ref struct it stays on the stack and cannot be captured by lambdas or
/// async methods.
/// </summary>
public readonly ref struct ComponentRefs<T1, T2, T3>
    where T1 : struct
    where T2 : struct
    where T3 : struct
{
    public readonly ref T1 Item1;
    public readonly ref T2 Item2;
    public readonly ref T3 Item3;
}

/// <summary>
/// Four-component form of the writable bundle; the readonly modifier fixes which slot each field
/// points to, not the component value.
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
}
