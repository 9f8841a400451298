using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Lormezo.DependencyInjection;

namespace Lormezo.Ecs;

/// <summary>
/// Registration-time declaration of query signatures and lookup access.
/// </summary>
public sealed class SystemBuilder
{
    private readonly World _world;
    private bool _closed;

    /// <summary>
    /// Collects the component ids and flags declared through this builder. It is read after
    /// registration to check and order systems.
    /// </summary>
    internal SystemContract Contract { get; } = new();

    internal SystemBuilder(World world)
    {
        _world = world;
        // One buffer is created per builder, and every adder, remover, spawner, destroyer, unique
        // and lookup made by this builder shares it.
        Commands = new CommandBuffer(world);
    }

    internal CommandBuffer Commands { get; }

    /// <summary>
    /// Creates a cached query and reserves its required, optional and excluded components
    /// for graph validation.
    /// </summary>
    public TQuery Query<TQuery>()
        where TQuery : Query, new()
    {
        ThrowIfClosed();

        var query = _world.Query<TQuery>();
        // Excluded components are recorded as touched as well as required and optional ones, so
        // the contract covers every component the query's filter reads, not only those it yields.
        AddAll(Contract.Touched, query.State.Required);
        AddAll(Contract.Touched, query.State.Optional);
        AddAll(Contract.Touched, query.State.Excluded);
        return query;
    }

    /// <summary>
    /// Creates an atomic entity-level component adder and reserves its structural signature.
    /// </summary>
    public ComponentAdder<T> ComponentAdder<T>()
        where T : struct
    {
        ThrowIfClosed();
        // An adder records its component in Changed rather than Touched, so it is declared as a
        // structural change and not as a read or write of existing data.
        Contract.Changed.Add(StaticTypeIdMap<ComponentTypes, T>.Id);
        return new ComponentAdder<T>(Commands);
    }

    /// <summary>
    /// Creates an atomic entity-level component remover and reserves its structural signature.
    /// </summary>
    public ComponentRemover<T> ComponentRemover<T>()
        where T : struct
    {
        ThrowIfClosed();
        // A remover records the same set as an adder, so adding and removing one component type
        // produce the same structural footprint.
        Contract.Changed.Add(StaticTypeIdMap<ComponentTypes, T>.Id);
        return new ComponentRemover<T>(Commands);
    }

    /// <summary>
    /// Creates a single-component mutator lookup and reserves the exclusive write for graph validation.
    /// </summary>
    public ComponentLookup<T> ComponentLookup<T>()
        where T : struct =>
        new(AddLookup(typeof(ComponentLookup<T>),
            StaticTypeIdMap<ComponentTypes, T>.Id));

    /// <summary>
    /// Creates a single-component read lookup and reserves the shared read for graph validation.
    /// </summary>
    public ReadOnlyComponentLookup<T> ReadOnlyComponentLookup<T>()
        where T : struct =>
        new(AddLookup(typeof(ReadOnlyComponentLookup<T>),
            StaticTypeIdMap<ComponentTypes, T>.Id));

    /// <summary>
    /// Creates a class-unique writer.
    /// </summary>
    public Unique<T> Unique<T>()
        where T : class
    {
        // Uniques add nothing to the contract. Only the closed check and the shared CommandBuffer
        // apply.
        ThrowIfClosed();
        return new Unique<T>(Commands);
    }

    /// <summary>
    /// Creates a class-unique read.
    /// </summary>
    public ReadOnlyUnique<TReadOnly> ReadOnlyUnique<TReadOnly>()
        where TReadOnly : class
    {
        ThrowIfClosed();
        return new ReadOnlyUnique<TReadOnly>(Commands);
    }

    /// <summary>
    /// Creates an entity destroyer.
    /// </summary>
    public EntityDestroyer EntityDestroyer()
    {
        ThrowIfClosed();
        // Destroying entities is a single flag rather than a set of components, because a
        // destroyer is not tied to any component type.
        Contract.Destroys = true;
        return new EntityDestroyer(Commands);
    }

    /// <summary>
    /// Creates typed spawner instructions and reserves the spawned bundle type for graph validation.
    /// </summary>
    public TSpawner Spawner<TSpawner>()
        where TSpawner : Spawner, new()
    {
        ThrowIfClosed();

        var spawner = new TSpawner();
        // The spawner is created before its layout is resolved because GetSpawnerLayout takes the
        // instance. It is initialized only after its archetype components are in Changed, so a
        // spawner is never handed out without its structural footprint recorded.
        var layout = _world.GetSpawnerLayout<TSpawner>(spawner);
        // Every component in the spawned archetype counts as a structural change, since spawning
        // adds entities carrying all of them.
        AddAll(Contract.Changed, layout.Archetype.Components);
        spawner.Initialize(Commands, layout);
        return spawner;
    }

    /// <summary>
    /// After this, every factory method throws. Handles created earlier keep their CommandBuffer
    /// and can still be used.
    /// </summary>
    internal void Close() => _closed = true;

    /// <summary>
    /// Shared by every lookup overload. It rejects a closed builder and duplicate components, then
    /// records each component id in Touched. The caller's span is only read and never kept.
    /// </summary>
    private CommandBuffer AddLookup(System.Type lookup, params System.ReadOnlySpan<int> componentIds)
    {
        ThrowIfClosed();
        for (var i = 0; i < componentIds.Length; i++)
        {
            // A component id that already appears earlier in the span rejects the whole lookup
            // before anything reaches the contract, so a failed call leaves Touched unchanged. For
            // ids [4, 9, 4] the check fails at i = 2, and the message names the third generic
            // argument, because span positions match the lookup's type arguments one to one.
            if (componentIds[..i].Contains(componentIds[i]))
            {
                var arguments = lookup.GetGenericArguments();
                // Builds a readable signature from the reflected generic type, which would
                // otherwise print with a backtick and arity, such as ComponentLookup`2. The prefix
                // before the backtick is combined with the argument names, giving something like
                // ComponentLookup<Position, Velocity>.
                var signature = lookup.Name[..lookup.Name.IndexOf('`')] + "<" +
                    string.Join(", ", arguments.Select(argument => argument.Name)) + ">";
                throw new System.InvalidOperationException($"The lookup {signature} names {arguments[i].Name} more than once.");
            }
        }

        // Ids are added only after the whole span has passed the duplicate check, so the contract
        // never holds part of a rejected lookup.
        foreach (var id in componentIds)
        {
            Contract.Touched.Add(id);
        }

        return Commands;
    }

    /// <summary>
    /// Every factory method calls this first, so no declaration lands in the contract or creates a
    /// handle once Close has run.
    /// </summary>
    private void ThrowIfClosed()
    {
        if (_closed)
        {
            throw new System.InvalidOperationException("A SystemBuilder creates queries, lookups and writers only while its system is added.");
        }
    }

    /// <summary>
    /// Merges ids into the set. Repeated ids collapse because the target is a HashSet, so declaring
    /// the same query twice changes nothing.
    /// </summary>
    private static void AddAll(HashSet<int> target, ComponentSet components)
    {
        foreach (var id in components.Ids)
        {
            target.Add(id);
        }
    }
    /// <summary>
    /// Creates a two-component mutator lookup and reserves its exclusive writes for graph validation.
    /// </summary>
    public ComponentLookup<
            T1,
            T2
        > ComponentLookup<T1,
            T2>() where T1 : struct
        where T2 : struct
    {
        var lookupType = typeof(ComponentLookup<T1, T2>);
        // The ids are listed in the same order as the type arguments, so a duplicate reported by
        // AddLookup names the matching generic argument.
        System.Span<int> ids = stackalloc int[]{ StaticTypeIdMap<ComponentTypes, T1>.Id,
StaticTypeIdMap<ComponentTypes, T2>.Id}; return new (AddLookup(lookupType, ids));
    }
    /// <summary>
    /// Creates a three-component mutator lookup and reserves its exclusive writes for graph validation.
    /// </summary>
    public ComponentLookup<
            T1,
            T2,
            T3
        > ComponentLookup<T1,
            T2,
            T3>() where T1 : struct
        where T2 : struct
        where T3 : struct
    {
        var lookupType = typeof(ComponentLookup<T1, T2, T3>);
        System.Span<int> ids = stackalloc int[]{ StaticTypeIdMap<ComponentTypes, T1>.Id,
StaticTypeIdMap<ComponentTypes, T2>.Id,
StaticTypeIdMap<ComponentTypes, T3>.Id}; return new (AddLookup(lookupType, ids));
    }
    /// <summary>
    /// Creates a four-component mutator lookup and reserves its exclusive writes for graph validation.
    /// </summary>
    public ComponentLookup<
            T1,
            T2,
            T3,
            T4
        > ComponentLookup<T1,
            T2,
            T3,
            T4>() where T1 : struct
        where T2 : struct
        where T3 : struct
        where T4 : struct
    {
        var lookupType = typeof(ComponentLookup<T1, T2, T3, T4>);
        System.Span<int> ids = stackalloc int[]{ StaticTypeIdMap<ComponentTypes, T1>.Id,
StaticTypeIdMap<ComponentTypes, T2>.Id,
StaticTypeIdMap<ComponentTypes, T3>.Id,
StaticTypeIdMap<ComponentTypes, T4>.Id}; return new (AddLookup(lookupType, ids));
    }
    /// <summary>
    /// Creates a five-component mutator lookup and reserves its exclusive writes for graph validation.
    /// </summary>
    public ComponentLookup<
            T1,
            T2,
            T3,
            T4,
            T5
        > ComponentLookup<T1,
            T2,
            T3,
            T4,
            T5>() where T1 : struct
        where T2 : struct
        where T3 : struct
        where T4 : struct
        where T5 : struct
    {
        var lookupType = typeof(ComponentLookup<T1, T2, T3, T4, T5>);
        System.Span<int> ids = stackalloc int[]{ StaticTypeIdMap<ComponentTypes, T1>.Id,
StaticTypeIdMap<ComponentTypes, T2>.Id,
StaticTypeIdMap<ComponentTypes, T3>.Id,
StaticTypeIdMap<ComponentTypes, T4>.Id,
StaticTypeIdMap<ComponentTypes, T5>.Id}; return new (AddLookup(lookupType, ids));
    }
    /// <summary>
    /// Creates a six-component mutator lookup and reserves its exclusive writes for graph validation.
    /// </summary>
    public ComponentLookup<
            T1,
            T2,
            T3,
            T4,
            T5,
            T6
        > ComponentLookup<T1,
            T2,
            T3,
            T4,
            T5,
            T6>() where T1 : struct
        where T2 : struct
        where T3 : struct
        where T4 : struct
        where T5 : struct
        where T6 : struct
    {
        var lookupType = typeof(ComponentLookup<T1, T2, T3, T4, T5, T6>);
        System.Span<int> ids = stackalloc int[]{ StaticTypeIdMap<ComponentTypes, T1>.Id,
StaticTypeIdMap<ComponentTypes, T2>.Id,
StaticTypeIdMap<ComponentTypes, T3>.Id,
StaticTypeIdMap<ComponentTypes, T4>.Id,
StaticTypeIdMap<ComponentTypes, T5>.Id,
StaticTypeIdMap<ComponentTypes, T6>.Id}; return new (AddLookup(lookupType, ids));
    }
    /// <summary>
    /// Creates a seven-component mutator lookup and reserves its exclusive writes for graph validation.
    /// </summary>
    public ComponentLookup<
            T1,
            T2,
            T3,
            T4,
            T5,
            T6,
            T7
        > ComponentLookup<T1,
            T2,
            T3,
            T4,
            T5,
            T6,
            T7>() where T1 : struct
        where T2 : struct
        where T3 : struct
        where T4 : struct
        where T5 : struct
        where T6 : struct
        where T7 : struct
    {
        var lookupType = typeof(ComponentLookup<T1, T2, T3, T4, T5, T6, T7>);
        System.Span<int> ids = stackalloc int[]{ StaticTypeIdMap<ComponentTypes, T1>.Id,
StaticTypeIdMap<ComponentTypes, T2>.Id,
StaticTypeIdMap<ComponentTypes, T3>.Id,
StaticTypeIdMap<ComponentTypes, T4>.Id,
StaticTypeIdMap<ComponentTypes, T5>.Id,
StaticTypeIdMap<ComponentTypes, T6>.Id,
StaticTypeIdMap<ComponentTypes, T7>.Id}; return new (AddLookup(lookupType, ids));
    }
    /// <summary>
    /// Creates a eight-component mutator lookup and reserves its exclusive writes for graph validation.
    /// </summary>
    public ComponentLookup<
            T1,
            T2,
            T3,
            T4,
            T5,
            T6,
            T7,
            T8
        > ComponentLookup<T1,
            T2,
            T3,
            T4,
            T5,
            T6,
            T7,
            T8>() where T1 : struct
        where T2 : struct
        where T3 : struct
        where T4 : struct
        where T5 : struct
        where T6 : struct
        where T7 : struct
        where T8 : struct
    {
        var lookupType = typeof(ComponentLookup<T1, T2, T3, T4, T5, T6, T7, T8>);
        System.Span<int> ids = stackalloc int[]{ StaticTypeIdMap<ComponentTypes, T1>.Id,
StaticTypeIdMap<ComponentTypes, T2>.Id,
StaticTypeIdMap<ComponentTypes, T3>.Id,
StaticTypeIdMap<ComponentTypes, T4>.Id,
StaticTypeIdMap<ComponentTypes, T5>.Id,
StaticTypeIdMap<ComponentTypes, T6>.Id,
StaticTypeIdMap<ComponentTypes, T7>.Id,
StaticTypeIdMap<ComponentTypes, T8>.Id}; return new (AddLookup(lookupType, ids));
    }
    /// <summary>
    /// Creates a two-component read lookup and reserves its shared reads for graph validation.
    /// </summary>
    public ReadOnlyComponentLookup<
            T1,
            T2
        > ReadOnlyComponentLookup<T1,
            T2>() where T1 : struct
        where T2 : struct
    {
        var lookupType = typeof(ReadOnlyComponentLookup<T1, T2>);
        System.Span<int> ids = stackalloc int[]{ StaticTypeIdMap<ComponentTypes, T1>.Id,
StaticTypeIdMap<ComponentTypes, T2>.Id}; return new (AddLookup(lookupType, ids));
    }
    /// <summary>
    /// Creates a three-component read lookup and reserves its shared reads for graph validation.
    /// </summary>
    public ReadOnlyComponentLookup<
            T1,
            T2,
            T3
        > ReadOnlyComponentLookup<T1,
            T2,
            T3>() where T1 : struct
        where T2 : struct
        where T3 : struct
    {
        var lookupType = typeof(ReadOnlyComponentLookup<T1, T2, T3>);
        System.Span<int> ids = stackalloc int[]{ StaticTypeIdMap<ComponentTypes, T1>.Id,
StaticTypeIdMap<ComponentTypes, T2>.Id,
StaticTypeIdMap<ComponentTypes, T3>.Id}; return new (AddLookup(lookupType, ids));
    }
    /// <summary>
    /// Creates a four-component read lookup and reserves its shared reads for graph validation.
    /// </summary>
    public ReadOnlyComponentLookup<
            T1,
            T2,
            T3,
            T4
        > ReadOnlyComponentLookup<T1,
            T2,
            T3,
            T4>() where T1 : struct
        where T2 : struct
        where T3 : struct
        where T4 : struct
    {
        var lookupType = typeof(ReadOnlyComponentLookup<T1, T2, T3, T4>);
        System.Span<int> ids = stackalloc int[]{ StaticTypeIdMap<ComponentTypes, T1>.Id,
StaticTypeIdMap<ComponentTypes, T2>.Id,
StaticTypeIdMap<ComponentTypes, T3>.Id,
StaticTypeIdMap<ComponentTypes, T4>.Id}; return new (AddLookup(lookupType, ids));
    }
    /// <summary>
    /// Creates a five-component read lookup and reserves its shared reads for graph validation.
    /// </summary>
    public ReadOnlyComponentLookup<
            T1,
            T2,
            T3,
            T4,
            T5
        > ReadOnlyComponentLookup<T1,
            T2,
            T3,
            T4,
            T5>() where T1 : struct
        where T2 : struct
        where T3 : struct
        where T4 : struct
        where T5 : struct
    {
        var lookupType = typeof(ReadOnlyComponentLookup<T1, T2, T3, T4, T5>);
        System.Span<int> ids = stackalloc int[]{ StaticTypeIdMap<ComponentTypes, T1>.Id,
StaticTypeIdMap<ComponentTypes, T2>.Id,
StaticTypeIdMap<ComponentTypes, T3>.Id,
StaticTypeIdMap<ComponentTypes, T4>.Id,
StaticTypeIdMap<ComponentTypes, T5>.Id}; return new (AddLookup(lookupType, ids));
    }
    /// <summary>
    /// Creates a six-component read lookup and reserves its shared reads for graph validation.
    /// </summary>
    public ReadOnlyComponentLookup<
            T1,
            T2,
            T3,
            T4,
            T5,
            T6
        > ReadOnlyComponentLookup<T1,
            T2,
            T3,
            T4,
            T5,
            T6>() where T1 : struct
        where T2 : struct
        where T3 : struct
        where T4 : struct
        where T5 : struct
        where T6 : struct
    {
        var lookupType = typeof(ReadOnlyComponentLookup<T1, T2, T3, T4, T5, T6>);
        System.Span<int> ids = stackalloc int[]{ StaticTypeIdMap<ComponentTypes, T1>.Id,
StaticTypeIdMap<ComponentTypes, T2>.Id,
StaticTypeIdMap<ComponentTypes, T3>.Id,
StaticTypeIdMap<ComponentTypes, T4>.Id,
StaticTypeIdMap<ComponentTypes, T5>.Id,
StaticTypeIdMap<ComponentTypes, T6>.Id}; return new (AddLookup(lookupType, ids));
    }
    /// <summary>
    /// Creates a seven-component read lookup and reserves its shared reads for graph validation.
    /// </summary>
    public ReadOnlyComponentLookup<
            T1,
            T2,
            T3,
            T4,
            T5,
            T6,
            T7
        > ReadOnlyComponentLookup<T1,
            T2,
            T3,
            T4,
            T5,
            T6,
            T7>() where T1 : struct
        where T2 : struct
        where T3 : struct
        where T4 : struct
        where T5 : struct
        where T6 : struct
        where T7 : struct
    {
        var lookupType = typeof(ReadOnlyComponentLookup<T1, T2, T3, T4, T5, T6, T7>);
        System.Span<int> ids = stackalloc int[]{ StaticTypeIdMap<ComponentTypes, T1>.Id,
StaticTypeIdMap<ComponentTypes, T2>.Id,
StaticTypeIdMap<ComponentTypes, T3>.Id,
StaticTypeIdMap<ComponentTypes, T4>.Id,
StaticTypeIdMap<ComponentTypes, T5>.Id,
StaticTypeIdMap<ComponentTypes, T6>.Id,
StaticTypeIdMap<ComponentTypes, T7>.Id}; return new (AddLookup(lookupType, ids));
    }
    /// <summary>
    /// Creates a eight-component read lookup and reserves its shared reads for graph validation.
    /// </summary>
    public ReadOnlyComponentLookup<
            T1,
            T2,
            T3,
            T4,
            T5,
            T6,
            T7,
            T8
        > ReadOnlyComponentLookup<T1,
            T2,
            T3,
            T4,
            T5,
            T6,
            T7,
            T8>() where T1 : struct
        where T2 : struct
        where T3 : struct
        where T4 : struct
        where T5 : struct
        where T6 : struct
        where T7 : struct
        where T8 : struct
    {
        var lookupType = typeof(ReadOnlyComponentLookup<T1, T2, T3, T4, T5, T6, T7, T8>);
        System.Span<int> ids = stackalloc int[]{ StaticTypeIdMap<ComponentTypes, T1>.Id,
StaticTypeIdMap<ComponentTypes, T2>.Id,
StaticTypeIdMap<ComponentTypes, T3>.Id,
StaticTypeIdMap<ComponentTypes, T4>.Id,
StaticTypeIdMap<ComponentTypes, T5>.Id,
StaticTypeIdMap<ComponentTypes, T6>.Id,
StaticTypeIdMap<ComponentTypes, T7>.Id,
StaticTypeIdMap<ComponentTypes, T8>.Id}; return new (AddLookup(lookupType, ids));
    }
}
