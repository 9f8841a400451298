namespace Lormezo.Ecs;

/// <summary>
/// Implemented by column-bundle types that are built from an <see cref="Archetype"/>.
/// </summary>
public interface IColumns<TSelf> where TSelf : IColumns<TSelf>, allows ref struct {
  /// <summary>
  /// Creates a bundle from an archetype. Internal so outside code never calls this factory.
  /// </summary>
  internal static abstract TSelf Create(Archetype archetype);
}
