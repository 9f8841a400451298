using System.Reflection;
using System.Runtime.CompilerServices;

namespace Lormezo.Fitness;

/// <summary>
/// The reflection the checks read a game through: its own types, and what each type declares and names.
/// </summary>
internal static class TypeGraph
{
    private const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Static | BindingFlags.Instance
        | BindingFlags.Public | BindingFlags.NonPublic;

    /// <summary>
    /// The assembly's own types; the compiler's, such as &lt;PrivateImplementationDetails&gt;, closure classes
    /// and the attributes it embeds, are left out along with the types nested in them.
    /// </summary>
    public static IEnumerable<Type> DeclaredTypes(Assembly assembly) =>
        assembly.GetTypes().Where(type => !IsGenerated(type));

    private static bool IsGenerated(Type type) =>
        type.IsDefined(typeof(CompilerGeneratedAttribute), false) || (type.DeclaringType is { } outer && IsGenerated(outer));

    /// <summary>The instance constructors, public and not.</summary>
    public static ConstructorInfo[] Constructors(Type type) =>
        type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

    /// <summary>
    /// The type, then its element types and generic arguments, recursively, each once.
    /// </summary>
    public static IEnumerable<Type> Expand(Type type) => ExpandInto(type, []);

    private static IEnumerable<Type> ExpandInto(Type type, HashSet<Type> seen) => !seen.Add(type) ? [] :
        [type, .. (type.HasElementType ? [type.GetElementType()!] : type.GetGenericArguments()).SelectMany(inner => ExpandInto(inner, seen))];

    /// <summary>
    /// Whether the type is or implements the contract; an open generic interface such as IRenderer&lt;&gt; matches
    /// any of its instances.
    /// </summary>
    public static bool Implements(Type type, Type contract) => contract.IsGenericTypeDefinition
        ? type.GetInterfaces().Any(candidate => candidate.IsGenericType && candidate.GetGenericTypeDefinition() == contract)
        : contract.IsAssignableFrom(type);

    /// <summary>The type's full name as C# writes it, e.g. "Game.Ui.ListView&lt;T&gt;".</summary>
    public static string Describe(Type type)
    {
        var mark = type.Name.IndexOf('`');
        var name = mark < 0 ? type.Name : $"{type.Name[..mark]}<{string.Join(", ", type.GetGenericArguments().Select(Describe))}>";

        return type.IsGenericParameter ? name
            : type.DeclaringType is { } outer ? $"{Describe(outer)}.{name}"
            : type.Namespace is { } ns ? $"{ns}.{name}" : name;
    }

    /// <summary>
    /// The base type, the interfaces, and the types of the declared fields, properties, constructor and method
    /// parameters and returns, expanded: where the components a type uses are found.
    /// </summary>
    public static IEnumerable<Type> SignatureTypes(Type type) =>
        new[] { type.BaseType }.OfType<Type>().Concat(type.GetInterfaces())
            .Concat(DeclaredFields(type).Select(field => field.FieldType))
            .Concat(DeclaredProperties(type).Select(property => property.PropertyType))
            .Concat(Constructors(type).Concat<MethodBase>(DeclaredMethods(type)).SelectMany(method => method.GetParameters())
                .Select(parameter => parameter.ParameterType))
            .Concat(DeclaredMethods(type).Select(method => method.ReturnType))
            .SelectMany(Expand).Distinct();

    /// <summary>A record struct declared readonly.</summary>
    public static bool IsReadOnlyRecordStruct(Type type) =>
        type.IsValueType && type.IsDefined(typeof(IsReadOnlyAttribute), false)
        && type.GetMethod("PrintMembers", BindingFlags.Instance | BindingFlags.NonPublic) is { } print
        && print.IsDefined(typeof(CompilerGeneratedAttribute), false);

    /// <summary>A static class, which the runtime sees as abstract and sealed.</summary>
    public static bool IsStatic(Type type) => type.IsClass && type.IsAbstract && type.IsSealed;

    /// <summary>The declared methods, static and instance, public and not, without property accessors and the compiler's own.</summary>
    public static IEnumerable<MethodInfo> DeclaredMethods(Type type) => type.GetMethods(Declared)
        .Where(method => !method.IsSpecialName && !method.IsDefined(typeof(CompilerGeneratedAttribute), false));

    /// <summary>The declared properties, static and instance, public and not.</summary>
    public static PropertyInfo[] DeclaredProperties(Type type) => type.GetProperties(Declared);

    /// <summary>The declared fields, static and instance, public and not.</summary>
    public static FieldInfo[] DeclaredFields(Type type) => type.GetFields(Declared);
}
