namespace Lormezo.Ecs;

/// <summary>
/// A query term whose component an archetype may lack, as in <c>Optional&lt;Span&lt;T&gt;&gt;</c>.
/// The default is empty: the archetype being enumerated has no such component.
/// </summary>
public readonly ref struct Optional<TSpan> where TSpan : allows ref struct
{
    private readonly TSpan _value;

    internal Optional(TSpan value)
    {
        _value   = value;
        HasValue = true;
    }

    /// <summary>
    /// Whether the archetype being enumerated has the component.
    /// </summary>
    public bool HasValue { get; }

    /// <summary>
    /// The component's span; throws when the archetype lacks the component.
    /// </summary>
    public TSpan Value => HasValue
        ? _value
        : throw new InvalidOperationException("The optional component is absent from these entities. Check HasValue first.");
}
