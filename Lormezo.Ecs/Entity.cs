namespace Lormezo.Ecs;

/// <summary>
/// A handle to an entity of a <see cref="World"/>: the index of its record and the version the
/// record had when the entity was made. Once the entity is destroyed its index is reused with a
/// higher version, so the old handle is no longer alive. Version 0 is never alive, so
/// <c>default</c> names no entity.
/// </summary>
public readonly record struct Entity
{
    internal Entity(int index, int version)
    {
        Index   = index;
        Version = version;
    }

    public int Index   { get; }
    public int Version { get; }

    public override string ToString() => $"Entity {Index} (version {Version})";
}
