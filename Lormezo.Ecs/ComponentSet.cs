namespace Lormezo.Ecs;

/// <summary>
/// The component ids of an archetype, sorted and distinct. Sets with the same ids are equal, so a
/// set is a dictionary key.
/// </summary>
internal sealed class ComponentSet : IEquatable<ComponentSet>
{
    private readonly int[] _ids;

    private ComponentSet(int[] ids)
    {
        _ids = ids;
    }

    public ReadOnlySpan<int> Ids => _ids;

    public static ComponentSet From(IEnumerable<int> ids) => new([.. ids.Distinct().Order()]);

    /// <summary>
    /// The place of the id in <see cref="Ids"/>, or -1 when the set lacks it.
    /// </summary>
    public int IndexOf(int id) => Math.Max(Array.BinarySearch(_ids, id), -1);

    public ComponentSet With(int id) => From([.. _ids, id]);

    public ComponentSet Without(int id) => new([.. _ids.Where(other => other != id)]);

    public bool ContainsAll(ComponentSet other) => other._ids.All(id => IndexOf(id) != -1);

    public bool ContainsAny(ComponentSet other) => other._ids.Any(id => IndexOf(id) != -1);

    public bool Equals(ComponentSet? other) => other is not null && _ids.AsSpan().SequenceEqual(other._ids);

    public override bool Equals(object? obj) => Equals(obj as ComponentSet);

    public override int GetHashCode()
    {
        var hash = new HashCode();

        foreach (var id in _ids)
        {
            hash.Add(id);
        }

        return hash.ToHashCode();
    }
}
