namespace Lormezo.Ecs;

/// <summary>Query over the archetypes matching its terms.</summary>
public class Query<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10> : Query where T1 : allows ref struct where T2 : allows ref struct where T3 : allows ref struct where T4 : allows ref struct where T5 : allows ref struct where T6 : allows ref struct where T7 : allows ref struct where T8 : allows ref struct where T9 : allows ref struct where T10 : allows ref struct
{
    /// <summary>Enumerate archetype columns.</summary>
    public ColumnsEnumerator<Columns<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10>> GetEnumerator() => Enumerate<Columns<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10>>();

    /// <summary>
    /// Terms are described in type-parameter order, matching the order of the Columns type
    /// parameters; reordering these calls breaks that match, and each of the ten is required.
    /// </summary>
    private protected override void DescribeTerms(QueryDescription description) { DescribeTerm<T1>(description); DescribeTerm<T2>(description); DescribeTerm<T3>(description); DescribeTerm<T4>(description); DescribeTerm<T5>(description); DescribeTerm<T6>(description); DescribeTerm<T7>(description); DescribeTerm<T8>(description); DescribeTerm<T9>(description); DescribeTerm<T10>(description); }
}
