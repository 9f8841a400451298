using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.Operations;
using Lormezo.DependencyInjection.Generator;

namespace Lormezo.Ecs.Generator;

[Generator]
public partial class QueryTermGenerator : IIncrementalGenerator
{
    private const string ExtensionsName = "Lormezo.Ecs.EcsServiceCollectionExtensions";
    private const string BuilderName    = "Lormezo.Ecs.SystemBuilder";

    public void Initialize(IncrementalGeneratorInitializationContext context)
    {
        IncrementalValuesProvider<TermExtraction?> extractions = context.SyntaxProvider
            .CreateSyntaxProvider((node, _) => IsCandidate(node), Extract)
            .Where(e => e.HasValue);

        context.RegisterSourceOutput(extractions.Collect(), (spc, results) =>
        {
            SortedSet<string> lines = new(System.StringComparer.Ordinal);

            foreach (TermExtraction? result in results)
            {
                TermExtraction extraction = result!.Value;

                if (extraction.Diagnostic is { } diagnostic)
                {
                    GeneratorSupport.Report(spc, diagnostic);
                    continue;
                }

                foreach (TermRegistration reg in extraction.Registrations)
                {
                    lines.Add(
                        $"global::Lormezo.Ecs.QueryTerms.{reg.Method}<{reg.Component}>();");
                }
            }

            if (lines.Count > 0)
            {
                spc.AddSource("QueryTerms.g.cs", Generate(lines));
            }
        });
    }

    // ---- Pipeline ----------------------------------------------------------

    // Queries reach the generator through Query<T>()/AddQuery<T>()/AddSystem<T>() generic names
    // or through class declarations with a base list. The semantic model decides the rest.
    private static bool IsCandidate(SyntaxNode node) => node switch
    {
        GenericNameSyntax { Identifier.Text: "AddQuery" or "AddSystem" or "Query" }    => true,
        ClassDeclarationSyntax { BaseList: not null }                                  => true,
        _                                                                              => false
    };

    private static TermExtraction? Extract(GeneratorSyntaxContext context,
                                           System.Threading.CancellationToken cancellationToken)
    {
        // A non-generic class deriving from a query type.
        if (context.Node is ClassDeclarationSyntax classDeclaration)
        {
            if (context.SemanticModel.GetDeclaredSymbol(classDeclaration, cancellationToken)
                    is not INamedTypeSymbol { IsGenericType: false } query ||
                query.BaseType is not { } queryBase || GeneratorSupport.IsQueryType(queryBase) ||
                GeneratorSupport.GetQueryBase(queryBase) is not { } baseQuery)
            {
                return null;
            }

            TermExtraction? extraction = ExtractTerms(baseQuery, classDeclaration.Identifier.GetLocation());

            // Malformed queries reported where they are written are skipped here.
            return extraction?.Diagnostic is not null && IsReportedWhereWritten(query, context.SemanticModel.Compilation)
                ? null
                : extraction;
        }

        GenericNameSyntax  node   = (GenericNameSyntax)context.Node;
        ISymbol?           symbol = context.SemanticModel.GetSymbolInfo(node, cancellationToken).Symbol;

        switch (symbol)
        {
        // A query type named directly, as in `Query<...>`.
        case INamedTypeSymbol queryType when GeneratorSupport.IsQueryType(queryType):
            return ExtractTerms(queryType, node.GetLocation());

        // `SystemBuilder.Query<...>()`.
        case IMethodSymbol { Name: "Query", TypeArguments.Length: 1 } systemQuery
            when systemQuery.ContainingType.ToDisplayString() == BuilderName:
            return ExtractClosedQueries(systemQuery.TypeArguments, context.SemanticModel.Compilation, node.GetLocation());

        // `servicesBuilder.AddQuery<Stack<...>>()`.
        case IMethodSymbol { Name: "AddQuery", TypeArguments.Length: 1 } addQuery
            when addQuery.ContainingType.ToDisplayString() == ExtensionsName:
            return ExtractClosedQueries(addQuery.TypeArguments, context.SemanticModel.Compilation, node.GetLocation());

        // `servicesBuilder.AddSystem<...>()`, unless it appears inside `nameof(...)`.
        case IMethodSymbol { Name: "AddSystem", TypeArguments.Length: 1 } addSystem
            when addSystem.ContainingType.ToDisplayString() == ExtensionsName
                    && addSystem.TypeArguments[0] is INamedTypeSymbol system
                    && !node.Ancestors().OfType<InvocationExpressionSyntax>().Any(invocation =>
                        context.SemanticModel.GetOperation(invocation, cancellationToken)
                            is INameOfOperation):
            return ExtractConstructorQueries(system, context.SemanticModel.Compilation, node.GetLocation());
        }

        return null;
    }

    private static TermExtraction? ExtractClosedQueries(IEnumerable<ITypeSymbol> types,
        Compilation compilation, Location location)
    {
        List<TermRegistration> registrations = new();

        foreach (ITypeSymbol type in types)
        {
            if (type is INamedTypeSymbol { IsGenericType: true } candidate &&
                !GeneratorSupport.ContainsTypeParameter(candidate) &&
                !GeneratorSupport.IsQueryType(candidate) &&
                GeneratorSupport.GetQueryBase(candidate) is { } query)
            {
                TermExtraction? extraction = ExtractTerms(query, location);
                if (extraction?.Diagnostic is not null)
                {
                    if (IsReportedWhereWritten(candidate, compilation))
                    {
                        continue;
                    }

                    return extraction;
                }

                registrations.AddRange(extraction!.Value.Registrations);
            }
        }

        return registrations.Count == 0
            ? null
            : new TermExtraction(new EquatableArray<TermRegistration>(ImmutableCollectionsMarshal.AsImmutableArray(registrations.ToArray())));
    }

    private static TermExtraction? ExtractConstructorQueries(INamedTypeSymbol system,
        Compilation compilation, Location location)
    {
        IMethodSymbol[] constructors = system.InstanceConstructors
            .Where(constructor => compilation.IsSymbolAccessibleWithin(constructor, compilation.Assembly))
            .ToArray();
        if (GeneratorSupport.ContainsTypeParameter(system) || constructors.Length != 1)
        {
            return null;
        }

        List<TermRegistration> registrations = new();
        List<ITypeSymbol> nonGenericArguments = new();
        foreach (IParameterSymbol parameter in constructors[0].Parameters)
        {
            if (parameter.OriginalDefinition.Type is INamedTypeSymbol { } parameterType &&
                GeneratorSupport.ContainsTypeParameter(parameterType) &&
                parameter.Type is INamedTypeSymbol { } resolvedType && GeneratorSupport.IsQueryType(resolvedType))
            {
                TermExtraction? extraction = ExtractTerms(resolvedType, location);
                if (extraction?.Diagnostic is not null)
                {
                    // When the definition belongs to this compilation and its own parameter
                    // type already fails, the diagnostic belongs to that definition.
                    if (SymbolEqualityComparer.Default.Equals(system.OriginalDefinition.ContainingAssembly,
                            compilation.Assembly)
                        && ExtractTerms(parameterType, location)?.Diagnostic is not null)
                    {
                        continue;
                    }

                    return extraction;
                }

                registrations.AddRange(extraction!.Value.Registrations);
            }
            else
            {
                nonGenericArguments.Add(parameter.Type);
            }
        }

        TermExtraction? nestedExtraction = ExtractClosedQueries(nonGenericArguments, compilation, location);
        if (nestedExtraction?.Diagnostic is not null)
        {
            return nestedExtraction;
        }

        if (nestedExtraction is { } nested)
        {
            registrations.AddRange(nested.Registrations);
        }

        return registrations.Count == 0
            ? null
            : new TermExtraction(new EquatableArray<TermRegistration>(ImmutableCollectionsMarshal.AsImmutableArray(registrations.ToArray())));
    }

    private static TermExtraction? ExtractTerms(INamedTypeSymbol query, Location location)
    {
        string name = query.ToDisplayString(SymbolDisplayFormat.CSharpErrorMessageFormat);

        List<TermRegistration> registrations = new();
        List<string>           seen          = new();

        foreach (ITypeSymbol type in query.TypeArguments)
        {
            // Type arguments still open on a type parameter are skipped.
            if (GeneratorSupport.ContainsTypeParameter(type))
            {
                continue;
            }

            SpanKind kind = GeneratorSupport.ClassifySpan(type, out ITypeSymbol componentType);
            string   display = type.ToDisplayString(SymbolDisplayFormat.CSharpErrorMessageFormat);

            switch (kind)
            {
            case SpanKind.Entities:
                continue;

            case SpanKind.Tag:
                return Fail("PXECS002", $"{name} reads {componentType.Name}, a tag, which has no data. "
                                        + $"Filter on it with IWith<{componentType.Name}> or IWithout<{componentType.Name}> instead.", location);

            case SpanKind.Invalid:
                return Fail("PXECS002", $"The type argument {display} of {name} must be Span<T> or ReadOnlySpan<T> of a struct component that is not a ref struct, such a span in Optional<...>, or ReadOnlySpan<Entity>.", location);
            }

            string qualified = componentType.ToDisplayString(SymbolDisplayFormat.FullyQualifiedFormat);

            if (seen.Contains(qualified))
            {
                return Fail("PXECS003", $"{name} reads {componentType.Name} in more than one span.", location);
            }

            seen.Add(qualified);

            string method = kind switch
                            {
                                SpanKind.Span => "RegisterSpan",
                                SpanKind.ReadOnlySpan => "RegisterReadOnlySpan",
                                SpanKind.OptionalSpan => "RegisterOptionalSpan",
                                _ => "RegisterOptionalReadOnlySpan"
                            };

            registrations.Add(new TermRegistration(method, qualified));
        }

        return new TermExtraction(new EquatableArray<TermRegistration>(ImmutableCollectionsMarshal.AsImmutableArray(registrations.ToArray())));
    }

    private static TermExtraction Fail(string id, string message, Location location) =>
        new(new EquatableArray<TermRegistration>(ImmutableArray<TermRegistration>.Empty),
            GeneratorSupport.CreateDiagnostic(id, message, location));

    // ---- Output ------------------------------------------------------------

    private static string Generate(IEnumerable<string> lines)
    {
        System.Text.StringBuilder builder = new();

        builder.AppendLine("// <auto-generated/>");
        builder.AppendLine("#nullable enable");
        builder.AppendLine();
        builder.AppendLine("namespace Lormezo.Ecs.Generated");
        builder.AppendLine("{");
        builder.AppendLine("    [global::System.Runtime.CompilerServices.CompilerGenerated]");
        builder.AppendLine("    internal static class QueryTermRegistration");
        builder.AppendLine("    {");
        builder.AppendLine("        [global::System.Runtime.CompilerServices.ModuleInitializer]");
        builder.AppendLine("        internal static void Register()");
        builder.AppendLine("        {");

        foreach (string line in lines)
        {
            builder.AppendLine("            " + line);
        }

        builder.AppendLine("        }");
        builder.AppendLine("    }");
        builder.AppendLine("}");

        return builder.ToString();
    }
}
