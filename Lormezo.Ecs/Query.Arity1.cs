namespace Lormezo.Ecs;

/// <summary>Query over the archetypes matching its terms.</summary>
public class Query<T1> : Query where T1 : allows ref struct
{
    /// <summary>Enumerate archetype columns.</summary>
    public ColumnsEnumerator<Columns<T1>> GetEnumerator() => Enumerate<Columns<T1>>();

    /// <summary>
    /// The single term T1 is the whole query description.
    /// </summary>
    private protected override void DescribeTerms(QueryDescription description) => DescribeTerm<T1>(description);
}
