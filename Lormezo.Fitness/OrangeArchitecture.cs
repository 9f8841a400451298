using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Lormezo.Ecs;
using Lormezo.Messages;
using Lormezo.RenderOrchestration;
using Lormezo.Ui;

namespace Lormezo.Fitness;

/// <summary>
/// Project-independent checks on how the application is divided: what a view or a renderer may take, who writes
/// the world and the view models, what components and the vocabulary hold, where types live and how systems order.
/// They read only types, so they run in a test without a window or a device.
/// </summary>
public static class OrangeArchitecture
{
    private static readonly Assembly EcsAssembly = typeof(World).Assembly;
    private static readonly Assembly MessagesAssembly = typeof(MessageWriter<>).Assembly;

    /// <summary>The kinds of code which run outside the system scheduler.</summary>
    private static readonly Type[] OutsideSystemTypes = [typeof(IUpdatable), typeof(IRenderer<>)];

    public static FitnessReport Evaluate(OrangeArchitectureOptions options)
    {
        return new FitnessReport(
        [
            new FitnessResult("Orange ViewsReadOnlyTheirViewModel", ViewsReadOnlyTheirViewModel(options)),
            new FitnessResult("Orange RenderersReadNoMessages", RenderersReadNoMessages(options)),
            new FitnessResult("Orange OutsideSystemsTakeNoWritingQueries", OutsideSystemsTakeNoWritingQueries(options)),
            new FitnessResult("Orange OutsideSystemsTakeNoWritableUniques", OutsideSystemsTakeNoWritableUniques(options)),
            new FitnessResult("Orange ViewModelsHaveOneWriter", ViewModelsHaveOneWriter(options)),
            new FitnessResult("Orange VocabularyHoldsOnlyPrimitives", VocabularyHoldsOnlyPrimitives(options)),
            new FitnessResult("Orange ComponentsHoldNoReferences", ComponentsHoldNoReferences(options)),
            new FitnessResult("Orange TypesAreInNamedNamespaces", TypesAreInNamedNamespaces(options)),
            new FitnessResult("Orange SharedComponentsHaveADeclaredOrder", SharedComponentsHaveADeclaredOrder(options))
        ]);
    }

    /// <summary>
    /// Every populated namespace is one orange-architecture.md names, or one listed in ExtraNamespaces with a reason.
    /// A listed namespace must also hold types.
    /// </summary>
    public static IReadOnlyList<string> TypesAreInNamedNamespaces(OrangeArchitectureOptions options)
    {
        // Ordinal comparison keeps namespaces differing only in case apart.
        var extra = options.ExtraNamespaces.Select(added => added.Namespace).ToHashSet(StringComparer.Ordinal);
        // Types with no namespace collect under the empty string and are reported as "(global)".
        var populated = options.Assemblies.SelectMany(TypeGraph.DeclaredTypes).Select(type => type.Namespace ?? string.Empty).ToHashSet(StringComparer.Ordinal);

        var unnamed = populated
            .Where(ns => !options.IsNamed(ns) && !extra.Contains(ns))
            .Order(StringComparer.Ordinal)
            .Select(static ns => (ns.Length == 0 ? "(global)" : ns)
                + ": not a namespace orange-architecture.md names; move its types, or list it in ExtraNamespaces with why none of the named ones fits")
            .ToList();

        unnamed.AddRange(
            from added in options.ExtraNamespaces
            where string.IsNullOrWhiteSpace(added.Justification)
            select added.Namespace + ": listed in ExtraNamespaces without a reason");

        // A listed namespace that holds no types is reported as stale, even when it also has a
        // reason.
        unnamed.AddRange(
            from added in options.ExtraNamespaces
            where !populated.Contains(added.Namespace)
            select added.Namespace + ": listed in ExtraNamespaces but holds no types");

        return unnamed;
    }

    /// <summary>What one system writes, reads or only filters by, resolved against every other system.</summary>
    private enum AccessKind { Read, Filter, Write, StructuralWrite }

    private readonly record struct Access(Type State, bool IsUnique, AccessKind Kind,
        Type[] Required, Type[] Excluded, Type[]? Spawned);

    /// <summary>
    /// Two systems which touch the same state and can meet the same entities, at least one of them writing it,
    /// name their order with IAfter or IBefore; otherwise the sequence of AddSystem calls decides it.
    /// </summary>
    public static IReadOnlyList<string> SharedComponentsHaveADeclaredOrder(OrangeArchitectureOptions options)
    {
        // Open generic systems are skipped because their accesses have unbound arguments; sorting
        // by FullName keeps the report's order stable across runs.
        var systems = Classes(options).Where(type => typeof(ISystem).IsAssignableFrom(type) && !type.IsGenericTypeDefinition).OrderBy(type => type.FullName, StringComparer.Ordinal).ToArray();

        // Each system's accesses come from every type reachable from its constructor parameters,
        // so a query or unique nested in a generic argument counts as well as a direct one.
        var accesses = systems.ToDictionary(system => system, system => TypeGraph.Constructors(system).SelectMany(constructor => constructor.GetParameters()).SelectMany(parameter => TypeGraph.Expand(parameter.ParameterType)).SelectMany(Accesses).ToArray());

        // The declared order, closed under transitivity, both ways: A IBefore B is B on A's later list.
        var later = Later(systems);

        var unordered = new List<string>();

        for (var first = 0; first < systems.Length; first++)
        {
            // Starting at first + 1 visits each unordered pair once, so a pair is reported once
            // and a system is never paired with itself.
            for (var second = first + 1; second < systems.Length; second++)
            {
                var one = systems[first];
                var other = systems[second];

                // The pair is reported under the written state's name; when both write, the first
                // system's state is used, and Distinct folds the duplicates that arise when
                // several of its accesses meet.
                var shared = accesses[one].SelectMany(mine => accesses[other].Where(theirs => Meet(mine, theirs))
                        .Select(theirs => Name(mine.Kind is AccessKind.Write or AccessKind.StructuralWrite ? mine.State : theirs.State)))
                    .Distinct().Order(StringComparer.Ordinal).ToArray();

                // Only an order in either direction is needed; a missing edge both ways is what
                // makes the AddSystem sequence decide.
                if (shared.Length == 0 || later[one].Contains(other) || later[other].Contains(one))
                {
                    continue;
                }

                unordered.Add($"{one.FullName} and {other.FullName}: share {string.Join(", ", shared)}, which at least one"
                    + " of them writes, and neither is ordered after the other with IAfter or IBefore, so the order of"
                    + " AddSystem calls decides");
            }
        }

        return unordered;
    }

    private static IEnumerable<Access> Accesses(Type type)
    {
        // A query writes its Span terms, reads the others, and only filters by its With and Without components.
        if (type.IsClass && type != typeof(Query) && BaseTypes(type).Contains(typeof(Query)))
        {
            var terms = QueryArguments(type);

            var with = FilterArguments(type, typeof(IWith));
            var without = FilterArguments(type, typeof(IWithout));

            // One Entity opens a system to every entity, so it adds no order, and is not a borrow either.
            var required = terms.Where(term => !IsOptional(term)).Select(Unwrap).Where(component => component != typeof(Entity)).Concat(with).ToArray();

            // Entity is dropped from the terms too, so two queries that share only Entity never
            // meet.
            return terms.Select(term => (State: Unwrap(term), Kind: IsWritingTerm(term) ? AccessKind.Write : AccessKind.Read))
                .Where(term => term.State != typeof(Entity))
                .Concat(with.Concat(without).Select(filter => (State: filter, Kind: AccessKind.Filter)))
                .Select(term => new Access(term.State, false, term.Kind, required, without, null));
        }

        // A spawner adds entities with its type arguments and its With components, so it writes all of them structurally.
        var spawner = BaseTypes(type).FirstOrDefault(
            candidate => candidate.IsGenericType && candidate.BaseType == typeof(Spawner));

        if (spawner is not null)
        {
            var spawned = spawner.GetGenericArguments().Concat(FilterArguments(type, typeof(IWith))).ToArray();

            // Spawned doubles as Required, so a spawner is disjoint from another spawner that adds
            // a component this one does not.
            return [.. spawned.Select(component => new Access(component, false, AccessKind.StructuralWrite, spawned, [], spawned))];
        }

        // Past the query and spawner cases, only closed generic types from the Ecs assembly can
        // carry an access; anything else a constructor takes adds nothing.
        if (!type.IsGenericType || type.Assembly != EcsAssembly)
        {
            return [];
        }

        var definition = type.GetGenericTypeDefinition();
        var arguments = type.GetGenericArguments();

        // The lookups are matched by name prefix, so every arity of ComponentLookup and
        // ReadOnlyComponentLookup is covered without naming each definition.
        AccessKind? known = definition == typeof(ComponentAdder<>) || definition == typeof(ComponentRemover<>)
            ? AccessKind.StructuralWrite
            : definition == typeof(Unique<>) || definition.Name.StartsWith("ComponentLookup`", StringComparison.Ordinal)
                ? AccessKind.Write
                : definition == typeof(ReadOnlyUnique<>) || definition.Name.StartsWith("ReadOnlyComponentLookup`", StringComparison.Ordinal)
                    ? AccessKind.Read
                    : null;

        if (known is not { } kind)
        {
            return [];
        }

        bool isUnique = definition == typeof(Unique<>) || definition == typeof(ReadOnlyUnique<>);

        return [.. arguments.Select(argument => new Access(argument, isUnique, kind, [], [], null))];
    }

    /// <summary>Whether two systems' accesses can match the same entity, and whether one of them writes what the other also touches.</summary>
    private static bool Meet(Access one, Access other)
    {
        // One unique has one storage, queried under its concrete type whichever view this system holds.
        bool sameState = one.IsUnique == other.IsUnique
            && (!one.IsUnique ? one.State == other.State
                : one.Kind == other.Kind ? one.State == other.State
                : (one.Kind == AccessKind.Write ? other : one).State.IsAssignableFrom((one.Kind == AccessKind.Write ? one : other).State));

        // A With and a Without of one type choose disjoint entities, and so do a spawner and a query requiring
        // a component the spawner does not add.
        bool disjoint = one.Required.Intersect(other.Excluded).Any() || other.Required.Intersect(one.Excluded).Any()
            || (one.Spawned is { } spawnedByOne && other.Required.Except(spawnedByOne).Any())
            || (other.Spawned is { } spawnedByOther && one.Required.Except(spawnedByOther).Any());

        // The orders themselves are in Later.
        return sameState && (AffectsState(one, other) || AffectsState(other, one)) && !disjoint;

        static bool AffectsState(Access writer, Access reader)
        {
            // A filter only decides which entities match, so a plain write does not affect it,
            // while a structural write changes which entities a filter selects.
            return writer.Kind == AccessKind.StructuralWrite || (writer.Kind == AccessKind.Write && reader.Kind != AccessKind.Filter);
        }
    }

    /// <summary>Which other systems are ordered after each one, through the declared order's transitive closure.</summary>
    private static Dictionary<Type, HashSet<Type>> Later(Type[] systems)
    {
        // The declared order, as edges from each system to the systems it names.
        var next = systems.ToDictionary(system => system,
            system => systems.Where(other => other != system && (FilterArguments(system, typeof(IBefore)).Any(target => target.IsAssignableFrom(other))
                || FilterArguments(other, typeof(IAfter)).Any(target => target.IsAssignableFrom(system)))).ToArray());

        return systems.ToDictionary(system => system, system =>
        {
            var later = new HashSet<Type>();
            // A depth-first walk from each system; HashSet.Add returning false stops revisits, so
            // a cycle in the declared order still ends. A system reachable from itself ends up in
            // its own later set.
            var frontier = new Stack<Type>([system]);

            while (frontier.TryPop(out var current))
            {
                foreach (var target in next[current])
                {
                    if (later.Add(target))
                    {
                        frontier.Push(target);
                    }
                }
            }

            return later;
        });
    }

    /// <summary>The type arguments of the generic interfaces of the given kind which the type implements.</summary>
    private static Type[] FilterArguments(Type type, Type kind) =>
    [
        .. type.GetInterfaces()
            .Where(candidate => candidate.IsGenericType && kind.IsAssignableFrom(candidate))
            .SelectMany(candidate => candidate.GetGenericArguments()).Distinct()
    ];

    /// <summary>Whether a Query term is optional, so not required of a matching entity.</summary>
    private static bool IsOptional(Type term) => term.IsGenericType && term.GetGenericTypeDefinition() == typeof(Optional<>);

    /// <summary>
    /// The recursion strips nested wrappers, so Optional&lt;Span&lt;T&gt;&gt; unwraps to T.
    /// </summary>
    private static Type Unwrap(Type type) => type.IsGenericType && (type.GetGenericTypeDefinition() == typeof(Span<>)
        || type.GetGenericTypeDefinition() == typeof(ReadOnlySpan<>) || type.GetGenericTypeDefinition() == typeof(Optional<>)) ? Unwrap(type.GetGenericArguments()[0]) : type;

    /// <summary>
    /// A view shows the state its view model publishes, so it takes no system, reaches no world state and reads
    /// or writes no message.
    /// </summary>
    public static IReadOnlyList<string> ViewsReadOnlyTheirViewModel(OrangeArchitectureOptions options) =>
        ConstructorViolations(Classes(options).Where(type => typeof(UiView).IsAssignableFrom(type)), type =>
        {
            if (typeof(ISystem).IsAssignableFrom(type))
            {
                return "a view calls its view model, not a system";
            }

            if (IsWorldAccess(type))
            {
                return "a view reads the world only through its view model";
            }

            return IsMessageAccess(type) ? "a view reads and writes no message, the system that writes its view model does" : null;
        });

    /// <summary>
    /// Rendering is skipped while a window is minimized, so a renderer reads no message; only a MessageWriter
    /// is allowed. A separate updatable reads the message and keeps what the renderer draws.
    /// </summary>
    public static IReadOnlyList<string> RenderersReadNoMessages(OrangeArchitectureOptions options) =>
        ConstructorViolations(Classes(options).Where(type => TypeGraph.Implements(type, typeof(IRenderer<>))), type =>
            IsMessageAccess(type) && (!type.IsGenericType || type.GetGenericTypeDefinition() != typeof(MessageWriter<>))
                ? "a renderer reads no message, because Lormezo skips rendering while a window is minimized;"
                    + " a separate updatable reads it and keeps what the renderer draws"
                : null);

    /// <summary>
    /// An IUpdatable and an IRenderer<TParameters> run a query outside the scheduler, so a query term which
    /// writes has nothing which orders it against a system's own.
    /// They take ReadOnlySpan terms, so only a system writes the world.
    /// </summary>
    public static IReadOnlyList<string> OutsideSystemsTakeNoWritingQueries(OrangeArchitectureOptions options) =>
        ConstructorViolations(Classes(options).Where(type => !typeof(ISystem).IsAssignableFrom(type)
            && OutsideSystemTypes.Any(participant => TypeGraph.Implements(type, participant))), type =>
        {
            var term = QueryArguments(type).FirstOrDefault(IsWritingTerm);

            return term is null ? null : $"it writes through {Name(term)}; code outside systems reads the world, so take a ReadOnlySpan";
        });

    /// <summary>
    /// Code outside systems, and views, take no Unique<TComponent>, nor a unique a system writes, because nothing
    /// orders their writes against a system's own; they read through ReadOnlyUnique<TComponent>.
    /// </summary>
    public static IReadOnlyList<string> OutsideSystemsTakeNoWritableUniques(OrangeArchitectureOptions options)
    {
        static bool isWritableUnique(Type type) => type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Unique<>);

        var systemTakes = Classes(options).Where(type => typeof(ISystem).IsAssignableFrom(type))
            .SelectMany(TypeGraph.Constructors)
            .SelectMany(constructor => constructor.GetParameters())
            .SelectMany(parameter => TypeGraph.Expand(parameter.ParameterType)).Where(isWritableUnique);

        // A unique type a system takes through Unique counts as writable; an outside class or view
        // that takes that type directly, not through ReadOnlyUnique, is reported.
        var writableUniques = systemTakes.Select(unique => unique.GetGenericArguments()[0]).ToHashSet();

        return [.. ConstructorViolations(Classes(options).Where(type => !typeof(ISystem).IsAssignableFrom(type)
                && OutsideSystemTypes.Any(participant => TypeGraph.Implements(type, participant))),
            type => isWritableUnique(type) || writableUniques.Contains(type)
                ? "it writes a unique; code outside systems reads a unique through the ReadOnlyUnique of its read-only type"
                : null),
        .. ConstructorViolations(Classes(options).Where(type => typeof(UiView).IsAssignableFrom(type)),
            type => writableUniques.Contains(type)
                ? "it writes a unique; code outside systems reads a unique through the ReadOnlyUnique of its read-only type"
                : null)];
    }

    /// <summary>
    /// A view model is taken by at most one system or IUpdatable, the one which writes it.
    /// </summary>
    public static IReadOnlyList<string> ViewModelsHaveOneWriter(OrangeArchitectureOptions options)
    {
        var updatables = Classes(options).Where(type => typeof(ISystem).IsAssignableFrom(type) || typeof(IUpdatable).IsAssignableFrom(type)).ToArray();
        var problems = new List<string>();

        foreach (var viewModel in Classes(options).Where(type => !type.IsGenericTypeDefinition && typeof(IUiViewModel).IsAssignableFrom(type)))
        {
            var writers = updatables.Where(writer => TypeGraph.Constructors(writer).SelectMany(constructor => constructor.GetParameters())
                .Any(parameter => parameter.ParameterType != typeof(object) && parameter.ParameterType.IsAssignableFrom(viewModel))).ToArray();

            // A view model with no writer passes; only two or more are reported.
            if (writers.Length > 1)
            {
                problems.Add($"{viewModel.FullName}: {writers.Length} systems or updatables take it"
                    + $" ({string.Join(", ", writers.Select(writer => writer.Name))}); one of them writes each view model");
            }
        }

        return problems;
    }

    /// <summary>
    /// The vocabulary namespace holds only enums, read-only record structs and static classes of constant values.
    /// </summary>
    public static IReadOnlyList<string> VocabularyHoldsOnlyPrimitives(OrangeArchitectureOptions options) => [
        .. options.Assemblies.SelectMany(TypeGraph.DeclaredTypes)
            .Where(type => OrangeArchitectureOptions.IsWithin(type.Namespace ?? string.Empty, options.VocabularyNamespace))
            .Where(type => !type.IsEnum && !TypeGraph.IsReadOnlyRecordStruct(type) && !IsConstants(type))
            .Select(type => $"{type.FullName}: {options.VocabularyNamespace} holds only enums, read-only record structs and static classes"
                + " of constant values; move it to the namespace that names it")
    ];

    /// <summary>
    /// A static class of constant values: one with no method and no property, whose every field is a literal or
    /// a static readonly one of a value type or string.
    /// </summary>
    private static bool IsConstants(Type type) => TypeGraph.IsStatic(type)
        && !TypeGraph.DeclaredMethods(type).Any() && !TypeGraph.DeclaredProperties(type).Any()
        && TypeGraph.DeclaredFields(type).All(field => field.IsLiteral || (field.IsStatic && field.IsInitOnly
            && (field.FieldType.IsValueType || field.FieldType == typeof(string))));

    /// <summary>
    /// A reference a component holds is shared with whatever code reads the component, so a component holds
    /// values or ids only. The check walks every component in the project and reports each field path which
    /// reaches a reference.
    /// </summary>
    public static IReadOnlyList<string> ComponentsHoldNoReferences(OrangeArchitectureOptions options) => [
        .. ComponentTypes(options).SelectMany(component =>
            ReferenceFields(component, component.Name).Select(found => $"{component.FullName}: {found.Path} holds a reference, {Name(found.Type)},"
                + " which code reading the component can change; hold values or ids")),
    ];

    /// <summary>
    /// Every value type an Ecs generic type is instantiated with in the project's signatures and base types,
    /// unwrapped from Span, ReadOnlySpan and Optional, other than Entity.
    /// </summary>
    private static IEnumerable<Type> ComponentTypes(OrangeArchitectureOptions options) => options.Assemblies.SelectMany(TypeGraph.DeclaredTypes)
        .SelectMany(type => TypeGraph.SignatureTypes(type).Concat(BaseTypes(type))).Where(type => type.IsGenericType && type.Assembly == EcsAssembly)
        .SelectMany(type => type.GetGenericArguments()).Select(Unwrap)
        .Where(type => type.IsValueType && !type.IsByRefLike && !type.IsGenericParameter && type != typeof(Entity)).Distinct();

    /// <summary>
    /// Every instance field path of a value type which reaches a reference, with the reference's type.
    /// Strings and pointers pass, and fields of other value types are walked into.
    /// </summary>
    private static IEnumerable<(string Path, Type Type)> ReferenceFields(Type type, string path)
    {
        foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
        {
            var fieldType = field.FieldType;

            // A property's backing field is reported under the property's name.
            var fieldPath = path + "." + (field.Name.StartsWith('<') ? field.Name[1..field.Name.IndexOf('>')] : field.Name);

            if (fieldType == typeof(string) || fieldType.IsPointer || fieldType.IsFunctionPointer)
            {
                continue;
            }

            if (!fieldType.IsValueType)
            {
                yield return (fieldPath, fieldType);
            }
            else if (!fieldType.IsPrimitive && fieldType != type)
            {
                foreach (var nested in ReferenceFields(fieldType, fieldPath))
                {
                    yield return nested;
                }
            }
        }
    }

    private static IReadOnlyList<string> ConstructorViolations(IEnumerable<Type> types, Func<Type, string?> reason) =>
    [
        .. types.SelectMany(TypeGraph.Constructors).SelectMany(constructor =>
            constructor.GetParameters().SelectMany(parameter => TypeGraph.Expand(parameter.ParameterType).Select(reason).OfType<string>().Take(1)
                .Select(why => $"{TypeGraph.Describe(constructor.DeclaringType!)}: constructor takes {Name(parameter.ParameterType)}"
                    + $" through {parameter.Name}; {why}"))),
    ];

    private static bool IsWorldAccess(Type type)
    {
        // Any class in or deriving from an Ecs assembly class counts as world access, so queries,
        // spawners and the world itself are all caught.
        return type.IsClass && BaseTypes(type).Any(candidate => candidate.Assembly == EcsAssembly);
    }

    private static bool IsMessageAccess(Type type)
    {
        return type.IsClass && type.Assembly == MessagesAssembly;
    }

    private static Type[] QueryArguments(Type type)
    {
        return BaseTypes(type)
            .FirstOrDefault(candidate => candidate.IsGenericType && candidate.BaseType == typeof(Query))
            ?.GetGenericArguments() ?? [];
    }

    /// <summary>True for Span<TComponent> and Optional<Span<TComponent>>, the terms a query writes through.</summary>
    private static bool IsWritingTerm(Type term) =>
        term.IsGenericType
        && (term.GetGenericTypeDefinition() == typeof(Span<>)
            || (term.GetGenericTypeDefinition() == typeof(Optional<>) && IsWritingTerm(term.GetGenericArguments()[0])));

    private static IEnumerable<Type> BaseTypes(Type type)
    {
        for (var current = type; current is not null; current = current.BaseType)
        {
            yield return current;
        }
    }

    private static string Name(Type type)
    {
        var mark = type.Name.IndexOf('`');

        // A non-generic type keeps its name as is; generic ones are written with their arguments,
        // e.g. Unique`1 over Health as "Unique<Health>".
        return !type.IsGenericType || mark < 0 ? type.Name
            : $"{type.Name[..mark]}<{string.Join(", ", type.GetGenericArguments().Select(Name))}>";
    }

    private static IEnumerable<Type> Classes(OrangeArchitectureOptions options)
    {
        // Abstract classes are left out because they are never constructed on their own; their
        // concrete subclasses are checked instead.
        return options.Assemblies.SelectMany(TypeGraph.DeclaredTypes)
            .Where(type => type.IsClass && !type.IsAbstract);
    }
}
