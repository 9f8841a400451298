using Microsoft.CodeAnalysis;

namespace Lormezo.Ecs.Generator;

public partial class QueryTermGenerator
{
    /// <summary>
    /// True when the class that derives directly from Query&lt;...&gt; on the way up from
    /// <paramref name="query"/> is declared in this compilation and its base, as written there,
    /// already fails: that base reports the error, once.
    /// </summary>
    private static bool IsReportedWhereWritten(INamedTypeSymbol query, Compilation compilation)
    {
        INamedTypeSymbol written = query;
        while (written.BaseType is { } baseType && !GeneratorSupport.IsQueryType(baseType))
        {
            written = baseType;
        }

        return SymbolEqualityComparer.Default.Equals(written.OriginalDefinition.ContainingAssembly, compilation.Assembly)
            && written.OriginalDefinition.BaseType is { } writtenBase
            && ExtractTerms(writtenBase, Location.None)?.Diagnostic is not null;
    }
}
