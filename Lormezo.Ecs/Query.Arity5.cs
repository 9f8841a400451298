/*
 * Five-term query: the base Enumerate does the enumerating, while this class fixes the Columns
 * shape to T1 through T5 and describes the terms.
 */
namespace Lormezo.Ecs;

/// <summary>Query over the archetypes matching its terms.</summary>
public class Query<T1, T2, T3, T4, T5> : Query where T1 : allows ref struct where T2 : allows ref struct where T3 : allows ref struct where T4 : allows ref struct where T5 : allows ref struct
{
    /// <summary>Enumerate archetype columns.</summary>
    public ColumnsEnumerator<Columns<T1, T2, T3, T4, T5>> GetEnumerator() => Enumerate<Columns<T1, T2, T3, T4, T5>>();

    /// <summary>
    /// Each of the five terms is described once, T1 first and T5 last.
    /// </summary>
    private protected override void DescribeTerms(QueryDescription description) { DescribeTerm<T1>(description); DescribeTerm<T2>(description); DescribeTerm<T3>(description); DescribeTerm<T4>(description); DescribeTerm<T5>(description); }
}
