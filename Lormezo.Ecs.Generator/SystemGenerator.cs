using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.Operations;
using Lormezo.DependencyInjection.Generator;
using ISymbol = Microsoft.CodeAnalysis.ISymbol;
using static Lormezo.Ecs.Generator.GeneratorSupport;

namespace Lormezo.Ecs.Generator
{
	/// <summary>
	/// Generates the interceptors for the <c>AddSystem&lt;TSystem&gt;()</c> calls. Each one registers <c>TSystem</c> as a
	/// singleton created through the <c>SystemScheduler</c>, with the queries, spawners and lookups its constructor takes
	/// built by the scheduler's builder, and its other arguments taken from the service provider.
	/// </summary>
	[Generator]
	public class SystemGenerator : IIncrementalGenerator
	{
		private const string ExtensionsName = "Lormezo.Ecs.EcsServiceCollectionExtensions";
		private const string SystemName = "Lormezo.Ecs.ISystem";

		private static readonly Dictionary<string, (int Minimum, int Maximum)> BuilderMethods = new()
		{
			["ComponentAdder"] = (1, 1),
			["ComponentRemover"] = (1, 1),
			["ComponentLookup"] = (1, 8),
			["ReadOnlyComponentLookup"] = (1, 8),
			["Unique"] = (1, 1),
			["ReadOnlyUnique"] = (1, 1)
		};

		private static readonly SymbolDisplayFormat TypeFormat = SymbolDisplayFormat.FullyQualifiedFormat;

		public void Initialize(IncrementalGeneratorInitializationContext context)
		{
			IncrementalValuesProvider<SystemExtraction?> extractions = context
				.SyntaxProvider
				.CreateSyntaxProvider(
					static (node, _) => IsCandidate(node),
					static (ctx, ct) => Extract(ctx, ct))
				.Where(static result => result is not null);

			context.RegisterSourceOutput(extractions.Collect(), static (spc, results) =>
			{
				List<SystemRegistration> registrations = new();
				foreach (SystemExtraction? result in results)
				{
					if (result!.Value.Diagnostic is { } diagnostic)
					{
						Report(spc, diagnostic);
						continue;
					}

					registrations.Add(result.Value.Registration!.Value);
				}

				if (registrations.Count > 0)
					spc.AddSource("SystemInterceptors.g.cs", Generate(registrations));
			});
		}

		// Syntax-only filter, so that the semantic model is created only for named usages of 'AddSystem'.
		private static bool IsCandidate(SyntaxNode node)
		{
			if (node is not InvocationExpressionSyntax invocation)
				return IsMethodGroupCandidate(node);

			SimpleNameSyntax? name = invocation.Expression switch
			{
				MemberAccessExpressionSyntax memberAccess => memberAccess.Name,
				MemberBindingExpressionSyntax memberBinding => memberBinding.Name,
				SimpleNameSyntax simpleName => simpleName,
				_ => null
			};

			return name is GenericNameSyntax { Identifier.Text: "AddSystem" };
		}

		// Catching 'AddSystem<TSystem>' used without being called, so that it can be reported rather than left to throw.
		private static bool IsMethodGroupCandidate(SyntaxNode node)
		{
			if (node.Parent is MemberBindingExpressionSyntax || node.Parent is MemberAccessExpressionSyntax { Name: var parentName } && parentName == node)
				return false;

			SimpleNameSyntax? name = node switch
			{
				MemberAccessExpressionSyntax memberAccess => memberAccess.Name,
				SimpleNameSyntax simpleName => simpleName,
				_ => null
			};

			bool invoked = node.Parent is InvocationExpressionSyntax { Expression: var expression } && expression == node;
			return name?.Identifier.Text == "AddSystem" && !invoked;
		}

		private static SystemExtraction? Extract(GeneratorSyntaxContext context, CancellationToken cancellationToken)
		{
			if (context.Node is not InvocationExpressionSyntax invocation)
				return ExtractMethodGroup(context, cancellationToken);

			SymbolInfo symbolInfo = context.SemanticModel.GetSymbolInfo(invocation, cancellationToken);
			if ((symbolInfo.Symbol ?? symbolInfo.CandidateSymbols.FirstOrDefault()) is not IMethodSymbol method)
				return null;

			if (method.Name != "AddSystem" || method.ContainingType?.ToDisplayString() != ExtensionsName)
				return null;

			ITypeSymbol system = method.TypeArguments[0];
			if (system is not ITypeParameterSymbol && !system.AllInterfaces.Any(implemented => implemented.ToDisplayString() == SystemName))
				return null;

			string systemName = system.ToDisplayString(SymbolDisplayFormat.CSharpErrorMessageFormat);
			string systemDisplay = $"AddSystem<{systemName}>()";

			Compilation compilation = context.SemanticModel.Compilation;
			if (system is not INamedTypeSymbol namedSystem || system.IsAbstract || ContainsTypeParameter(system) || !compilation.IsSymbolAccessibleWithin(namedSystem, compilation.Assembly) || IsInFileLocalType(namedSystem))
				return Fail("PXECS010", $"{systemDisplay} requires a concrete class without type parameters, accessible anywhere in its assembly.", invocation);

			//A system that also implements IUpdatable would be updated twice per frame: once as an IUpdatable and
			//once through the 'SystemScheduler' this registration wires it to.
			if (namedSystem.AllInterfaces.Any(implemented => implemented.ToDisplayString() == "Lormezo.IUpdatable"))
				return Fail("PXECS014", $"{systemName} implements IUpdatable, so it would update twice per frame: once as an IUpdatable and once through the SystemScheduler. Remove IUpdatable.", invocation);

			IMethodSymbol[] constructors = namedSystem.InstanceConstructors
				.Where(constructor => compilation.IsSymbolAccessibleWithin(constructor, compilation.Assembly))
				.ToArray();

			if (constructors.Length != 1)
				return Fail("PXECS011", $"{systemDisplay} requires {systemName} to have exactly one public or internal constructor.", invocation);

			IParameterSymbol? byRef = constructors[0].Parameters.FirstOrDefault(parameter => parameter.RefKind is not RefKind.None and not RefKind.In);
			if (byRef is not null)
				return Fail("PXECS012", $"The constructor of {systemName} takes {byRef.Name} by reference, but its arguments are created for the call.", invocation);

			List<string> arguments = new();
			foreach (IParameterSymbol parameter in constructors[0].Parameters)
			{
				if (CreateArgument(parameter, compilation, invocation, out string argument) is { } failure)
					return failure;

				arguments.Add(argument);
			}

			InterceptableLocation? location = context.SemanticModel.GetInterceptableLocation(invocation, cancellationToken);
			if (location is null)
				return Fail("PXECS015", $"{systemDisplay} cannot be intercepted where it is called, so it would throw. Call it as a method of its receiver.", invocation);

			return new SystemExtraction(new SystemRegistration(location.GetInterceptsLocationAttributeSyntax(), system.ToDisplayString(TypeFormat), new EquatableArray<string>(ImmutableCollectionsMarshal.AsImmutableArray(arguments.ToArray()))), null);
		}

		//A method group, which is not an invocation, so it falls outside the generator's own interceptor and would throw
		//when called.
		private static SystemExtraction? ExtractMethodGroup(GeneratorSyntaxContext context, CancellationToken cancellationToken)
		{
			SyntaxNode node = context.Node;
			if (context.SemanticModel.GetSymbolInfo(node, cancellationToken).Symbol is not IMethodSymbol symbol)
				return null;

			if (symbol.TypeArguments.Length != 1)
				return null;

			//Inside nameof(...) the method group is only named, never called.
			if (node.Ancestors(ascendOutOfTrivia: true)
				.OfType<InvocationExpressionSyntax>()
				.Any(ancestor => context.SemanticModel.GetOperation(ancestor, cancellationToken) is INameOfOperation))
				return null;

			if (symbol.Name == "AddSystem" && symbol.ContainingType?.ToDisplayString() == ExtensionsName)
			{
				string typeName = symbol.TypeArguments[0].ToDisplayString(SymbolDisplayFormat.CSharpErrorMessageFormat);
				return Fail("PXECS015", $"AddSystem<{typeName}>() is used as a method group, which cannot be intercepted, so it would throw. Call it directly.", node);
			}

			return null;
		}

		private static SystemExtraction? CreateArgument(IParameterSymbol parameter, Compilation compilation, InvocationExpressionSyntax invocation, out string argument)
		{
			ITypeSymbol type = parameter.Type;
			string typeName = type.ToDisplayString(SymbolDisplayFormat.CSharpErrorMessageFormat);
			argument = "";

			if (IsQuery(type))
			{
				SystemExtraction? failure = ValidateQuery((INamedTypeSymbol)type, typeName, compilation, invocation);
				argument = $"builder.Query<{type.ToDisplayString(TypeFormat)}>()";
				return failure;
			}

			if (IsSpawner(type))
			{
				SystemExtraction? failure = ValidateSpawner((INamedTypeSymbol)type, typeName, compilation, invocation);
				argument = $"builder.Spawner<{type.ToDisplayString(TypeFormat)}>()";
				return failure;
			}

			string? builderCall = GetBuilderCall(type);
			if (builderCall is not null)
			{
				ITypeSymbol? repeated = GetRepeated(((INamedTypeSymbol)type).TypeArguments);
				if (repeated is not null)
					return Fail("PXECS008", $"The lookup {typeName} names {repeated.Name} more than once.", invocation);

				argument = builderCall;
				return null;
			}

			argument = CreateServiceArgument(parameter);
			return null;
		}

		private static SystemExtraction? ValidateQuery(INamedTypeSymbol query, string queryName, Compilation compilation, InvocationExpressionSyntax invocation)
		{
			if (query.TypeKind != TypeKind.Class || query.IsAbstract || ContainsTypeParameter(query) || IsInFileLocalType(query) || !compilation.IsSymbolAccessibleWithin(query, compilation.Assembly) || !query.InstanceConstructors.Any(constructor => constructor.Parameters.IsEmpty && constructor.DeclaredAccessibility == Accessibility.Public))
				return Fail("PXECS001", $"The query {queryName} must be a non-abstract class without type parameters, accessible anywhere in its assembly, with a public parameterless constructor.", invocation);

			List<string> requiredComponents = new();
			List<string> optionalComponents = new();
			foreach (ITypeSymbol argument in GetQueryBase(query).TypeArguments)
			{
				switch (ClassifySpan(argument, out ITypeSymbol? element))
				{
					case SpanKind.Span:
					case SpanKind.ReadOnlySpan:
						requiredComponents.Add(element!.ToDisplayString(TypeFormat));
						break;
					case SpanKind.OptionalSpan:
					case SpanKind.OptionalReadOnlySpan:
						optionalComponents.Add(element!.ToDisplayString(TypeFormat));
						break;
				}
			}

			requiredComponents.AddRange(GetFilters(query, "Lormezo.Ecs.IWith<"));

			if (requiredComponents.Count == 0)
				return Fail("PXECS004", $"The query {queryName} must require at least one component through Span<T>, ReadOnlySpan<T> or IWith<...>.", invocation);

			string? contradiction = GetFilters(query, "Lormezo.Ecs.IWithout<").FirstOrDefault(requiredComponents.Contains);
			if (contradiction is not null)
				return Fail("PXECS005", $"The query {queryName} both requires and excludes {contradiction}, so it matches no entity.", invocation);

			string? doubled = GetFilters(query, "Lormezo.Ecs.IWith<").Concat(GetFilters(query, "Lormezo.Ecs.IWithout<")).FirstOrDefault(optionalComponents.Contains);
			if (doubled is not null)
				return Fail("PXECS016", $"The query {queryName} reads {doubled} as optional, which its IWith<...> or IWithout<...> also names, so it is always present or always absent.", invocation);

			return null;
		}

		private static SystemExtraction? ValidateSpawner(INamedTypeSymbol spawner, string spawnerName, Compilation compilation, InvocationExpressionSyntax invocation)
		{
			if (spawner.TypeKind != TypeKind.Class || spawner.IsAbstract || ContainsTypeParameter(spawner) || IsInFileLocalType(spawner) || !compilation.IsSymbolAccessibleWithin(spawner, compilation.Assembly) || !spawner.InstanceConstructors.Any(constructor => constructor.Parameters.IsEmpty && constructor.DeclaredAccessibility == Accessibility.Public))
				return Fail("PXECS006", $"The spawner {spawnerName} must be a non-abstract class without type parameters, accessible anywhere in its assembly, with a public parameterless constructor.", invocation);

			List<ITypeSymbol> typeComponents = new();
			foreach (ITypeSymbol argument in GetSpawnerBase(spawner).TypeArguments)
			{
				if (argument.ToDisplayString() == "Lormezo.Ecs.Entity")
					return Fail("PXECS007", $"The spawner {spawnerName} takes Entity, which is not a component. Spawn returns the entity.", invocation);

				if (IsTag(argument))
					return Fail("PXECS007", $"The spawner {spawnerName} takes {argument.Name}, a tag, which has no data. Use IWith<{argument.Name}> instead.", invocation);

				typeComponents.Add(argument);
			}

			foreach (ITypeSymbol argument in GetFilterTypes(spawner, "Lormezo.Ecs.IWith<"))
			{
				if (!IsTag(argument))
					return Fail("PXECS009", $"The spawner {spawnerName} names {argument.Name} in IWith<...>, but it has data. Name it in Spawner<...>, whose Spawn takes its value.", invocation);

				typeComponents.Add(argument);
			}

			if (GetFilterTypes(spawner, "Lormezo.Ecs.IWithout<").Any())
				return Fail("PXECS009", $"The spawner {spawnerName} implements IWithout<...>, which a spawner has no use for.", invocation);

			if (GetRepeated(typeComponents) is { } repeated)
				return Fail("PXECS008", $"The spawner {spawnerName} names {repeated.Name} more than once.", invocation);

			return null;
		}

		private static ITypeSymbol? GetRepeated(IEnumerable<ITypeSymbol> types) => types
			.GroupBy(type => type, SymbolEqualityComparer.Default)
			.FirstOrDefault(group => group.Count() > 1)
			?.Key as ITypeSymbol;

		private static bool IsQuery(ITypeSymbol type) => type is INamedTypeSymbol named && GetQueryBase(named) is not null;

		private static bool IsSpawner(ITypeSymbol type) => type is INamedTypeSymbol named && GetSpawnerBase(named) is not null;

		private static string? GetBuilderCall(ITypeSymbol type)
		{
			if (type.ToDisplayString() == "Lormezo.Ecs.EntityDestroyer")
				return "builder.EntityDestroyer()";

			if (type is not INamedTypeSymbol { IsGenericType: true } named || named.ContainingNamespace.ToDisplayString() != "Lormezo.Ecs" || !BuilderMethods.TryGetValue(named.Name, out (int minimum, int maximum) arity) || named.Arity < arity.minimum || named.Arity > arity.maximum)
				return null;

			return $"builder.{named.Name}<{string.Join(", ", named.TypeArguments.Select(argument => argument.ToDisplayString(TypeFormat)))}>()";
		}

		private static IEnumerable<ITypeSymbol> GetFilterTypes(INamedTypeSymbol type, string prefix) =>
			type.AllInterfaces
				.Where(implemented => implemented.IsGenericType && implemented.ConstructedFrom.ToDisplayString().StartsWith(prefix))
				.SelectMany(implemented => implemented.TypeArguments);

		private static List<string> GetFilters(INamedTypeSymbol type, string prefix) =>
			GetFilterTypes(type, prefix).Select(argument => argument.ToDisplayString(TypeFormat)).ToList();

		private static string CreateServiceArgument(IParameterSymbol parameter)
		{
			ITypeSymbol type = parameter.Type;
			if (type is INamedTypeSymbol { IsGenericType: true } named && named.ConstructedFrom.SpecialType == SpecialType.System_Collections_Generic_IEnumerable_T)
				return $"sp.GetServices<{named.TypeArguments[0].WithNullableAnnotation(NullableAnnotation.NotAnnotated).ToDisplayString(TypeFormat)}>()";

			string name = type.WithNullableAnnotation(NullableAnnotation.NotAnnotated).ToDisplayString(TypeFormat);
			return !type.IsReferenceType || parameter.NullableAnnotation != NullableAnnotation.Annotated ? $"sp.GetRequiredService<{name}>()" : $"sp.GetService<{name}>()";
		}

		private static bool IsInFileLocalType(INamedTypeSymbol type) => type.IsFileLocal || type.ContainingType is not null && IsInFileLocalType(type.ContainingType);

		private static SystemExtraction Fail(string id, string message, SyntaxNode node) =>
			new(null, CreateDiagnostic(id, message, node.GetLocation()));

		private static string Generate(List<SystemRegistration> registrations)
		{
			StringBuilder source = new();

			source.AppendLine("// <auto-generated/>");
			source.AppendLine("#nullable enable");
			source.AppendLine();

			source.AppendLine("namespace System.Runtime.CompilerServices");
			source.AppendLine("{");
			source.AppendLine("#pragma warning disable CS9113");
			source.AppendLine("    [global::System.Runtime.CompilerServices.CompilerGenerated]");
			source.AppendLine("    [global::System.AttributeUsage(global::System.AttributeTargets.Method, AllowMultiple = true)]");
			source.AppendLine("    file sealed class InterceptsLocationAttribute(int version, string data) : global::System.Attribute;");
			source.AppendLine("#pragma warning restore CS9113");
			source.AppendLine("}");
			source.AppendLine();

			source.AppendLine("namespace Lormezo.Ecs.Generated");
			source.AppendLine("{");
			source.AppendLine("    [global::System.Runtime.CompilerServices.CompilerGenerated]");
			source.AppendLine("    file static class SystemInterceptors");
			source.AppendLine("    {");

			for (int index = 0; index < registrations.Count; index++)
			{
				SystemRegistration registration = registrations[index];
				string factoryName = $"AddSystem_{index}";
				if (index > 0)
					source.AppendLine();

				string systemType = registration.SystemType;
				string arguments = string.Join(", ", registration.ConstructorArguments);

				source.AppendLine($"        {registration.InterceptsLocationAttribute}");
				source.AppendLine($"        public static void {factoryName}<TSystem>(this global::Lormezo.DependencyInjection.ServiceCollection services) where TSystem : class, global::Lormezo.Ecs.ISystem");
				source.AppendLine("        {");
				source.AppendLine("            long order = global::Lormezo.Ecs.SystemScheduler.ReserveOrder();");
				source.AppendLine($"            services.AddSingleton<{systemType}>(sp => sp.GetRequiredService<global::Lormezo.Ecs.SystemScheduler>().Add(builder => new {systemType}({arguments}), order));");
				source.AppendLine("        }");
			}

			source.AppendLine("    }");
			source.AppendLine("}");

			return source.ToString();
		}
	}
}
