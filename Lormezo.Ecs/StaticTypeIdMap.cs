namespace Lormezo.Ecs;

/// <summary>
/// A map of types to dense ids, from 0, one counter per <typeparamref name="TMap"/>.
/// </summary>
internal abstract class StaticTypeIdMap<TMap>
{
    private static int s_count;

    /// <summary>
    /// Takes the next id of the map, in thread-safe manner.
    /// </summary>
    internal static int Next() => Interlocked.Increment(ref s_count) - 1;
}

/// <summary>
/// The id of <typeparamref name="T"/> in the map <typeparamref name="TMap"/>, taken on first use.
/// </summary>
internal abstract class StaticTypeIdMap<TMap, T>
{
    public static readonly int Id = StaticTypeIdMap<TMap>.Next();

    /// <summary>
    /// The type's name, for error messages.
    /// </summary>
    public static string Name => typeof(T).Name;
}

internal sealed class ComponentTypes : StaticTypeIdMap<ComponentTypes>;

internal sealed class QueryIds : StaticTypeIdMap<QueryIds>;
