namespace Lormezo.Ecs;

/// <summary>Query over the archetypes matching its terms.</summary>
public class Query<T1, T2> : Query where T1 : allows ref struct where T2 : allows ref struct
{
    /// <summary>Enumerate archetype columns.</summary>
    public ColumnsEnumerator<Columns<T1, T2>> GetEnumerator() => Enumerate<Columns<T1, T2>>();

    /// <summary>
    /// Terms are described in type-parameter order, matching the order of Columns&lt;T1, T2&gt;.
    /// </summary>
    private protected override void DescribeTerms(QueryDescription description) { DescribeTerm<T1>(description); DescribeTerm<T2>(description); }
}
