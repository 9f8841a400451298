/*
 * Reports an error when a struct that counts as a tag declares instance fields, and generates no
 * source. A cheap syntax filter picks struct and record declarations that have a base list.
 * Extract then resolves each one's symbol, keeps only tag structs, and lets just one partial
 * declaration per type report. Non-null results go to GeneratorSupport.Report.
 */
using System.Linq;
using System.Threading;

using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp.Syntax;

#nullable enable
namespace Lormezo.Ecs.Generator
{
    [Generator]
    public class TagGenerator : IIncrementalGenerator
    {
        public void Initialize(IncrementalGeneratorInitializationContext context)
        {
            // Record classes also pass this syntax check, so the TypeKind test in Extract is what
            // narrows the input to structs.
            IncrementalValuesProvider<DiagnosticInfo?> diagnostics = context.SyntaxProvider.CreateSyntaxProvider(
                (node, _) => node is TypeDeclarationSyntax declaration &&
                             declaration.BaseList != null &&
                             node is StructDeclarationSyntax or RecordDeclarationSyntax,
                (ctx, ct) => Extract(ctx, ct)).Where(result => result.HasValue);

            // The Where above drops null results, so Value is always present here.
            context.RegisterSourceOutput(diagnostics, (spc, diagnostic) => GeneratorSupport.Report(spc, diagnostic!.Value));
        }

        private static DiagnosticInfo? Extract(GeneratorSyntaxContext context, CancellationToken cancellationToken)
        {
            TypeDeclarationSyntax declaration = (TypeDeclarationSyntax)context.Node;
            if (context.SemanticModel.GetDeclaredSymbol(declaration, cancellationToken) is not INamedTypeSymbol symbol
                || symbol.TypeKind != TypeKind.Struct
                || !GeneratorSupport.IsTag(symbol))
            {
                return null;
            }

            // A partial struct has several declarations, and each reaches Extract. Only the first
            // one with a base list, in DeclaringSyntaxReferences order, goes on, so the diagnostic
            // is reported once per type.
            TypeDeclarationSyntax? partialDeclaration = symbol.DeclaringSyntaxReferences
                .Select(reference => reference.GetSyntax(cancellationToken))
                .OfType<TypeDeclarationSyntax>()
                .FirstOrDefault(candidate => candidate.BaseList != null);
            if (partialDeclaration != declaration)
            {
                return null;
            }

            // A tag has no column, so any instance field would be silently dropped — reject it up front. Methods and
            // properties stay allowed.
            if (symbol.GetMembers().Any(member => member is IFieldSymbol field && !member.IsStatic && !field.IsConst))
            {
                // Static fields and constants pass the check above. The error points at the type
                // name in the chosen declaration.
                return GeneratorSupport.CreateDiagnostic("PXECS013",
                    "The tag " + symbol.Name + " must have no instance fields, because a tag has no column and its data would be dropped.",
                    declaration.Identifier.GetLocation());
            }

            return null;
        }
    }
}
