/*
 * Declares the eleven- and twelve-term queries, each a Query subclass that supplies the two
 * arity-specific parts the base class uses. The first is an enumerator over the Columns view of
 * the same arity, obtained from the base's Enumerate. The second is a DescribeTerms override that
 * registers each type parameter with the QueryDescription in declaration order.
 */
namespace Lormezo.Ecs;

/// <summary>
/// Its type parameters match those of the eleven-term Columns view it enumerates, in the same
/// order.
/// </summary>
public class Query<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> : Query
    where T1 : allows ref struct
    where T2 : allows ref struct
    where T3 : allows ref struct
    where T4 : allows ref struct
    where T5 : allows ref struct
    where T6 : allows ref struct
    where T7 : allows ref struct
    where T8 : allows ref struct
    where T9 : allows ref struct
    where T10 : allows ref struct
    where T11 : allows ref struct
{
    /// <summary>
    /// Named GetEnumerator so that foreach over a query can bind to it by pattern. Each element is
    /// the eleven-term Columns view.
    /// </summary>
    public ColumnsEnumerator<Columns<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11>> GetEnumerator() => Enumerate<Columns<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11>>();

    /// <summary>
    /// private protected, so only subclasses in this assembly can override it.
    /// </summary>
    private protected override void DescribeTerms(QueryDescription description)
    {
        // Terms are described in declaration order, T1 first.
        DescribeTerm<T1>(description);
        DescribeTerm<T2>(description);
        DescribeTerm<T3>(description);
        DescribeTerm<T4>(description);
        DescribeTerm<T5>(description);
        DescribeTerm<T6>(description);
        DescribeTerm<T7>(description);
        DescribeTerm<T8>(description);
        DescribeTerm<T9>(description);
        DescribeTerm<T10>(description);
        DescribeTerm<T11>(description);
    }
}

/// <summary>
/// Twelve-term query, built the same way as the eleven-term form.
/// </summary>
public class Query<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12> : Query
    where T1 : allows ref struct
    where T2 : allows ref struct
    where T3 : allows ref struct
    where T4 : allows ref struct
    where T5 : allows ref struct
    where T6 : allows ref struct
    where T7 : allows ref struct
    where T8 : allows ref struct
    where T9 : allows ref struct
    where T10 : allows ref struct
    where T11 : allows ref struct
    where T12 : allows ref struct
{
    /// <summary>
    /// Yields the twelve-term Columns view for each element.
    /// </summary>
    public ColumnsEnumerator<Columns<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12>> GetEnumerator() => Enumerate<Columns<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12>>();

    private protected override void DescribeTerms(QueryDescription description)
    {
        // Registers all twelve terms, T1 first and T12 last.
        DescribeTerm<T1>(description);
        DescribeTerm<T2>(description);
        DescribeTerm<T3>(description);
        DescribeTerm<T4>(description);
        DescribeTerm<T5>(description);
        DescribeTerm<T6>(description);
        DescribeTerm<T7>(description);
        DescribeTerm<T8>(description);
        DescribeTerm<T9>(description);
        DescribeTerm<T10>(description);
        DescribeTerm<T11>(description);
        DescribeTerm<T12>(description);
    }
}
