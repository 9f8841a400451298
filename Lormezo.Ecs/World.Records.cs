namespace Lormezo.Ecs;

public sealed partial class World {
  /// <summary>
  /// The record of an alive entity.
  /// </summary>
  private ref EntityRecord GetRecord (Entity entity) {
    if (!IsAlive(entity)) {
      ThrowNotAlive(entity);
    }

    return ref _records[entity.Index];
  }
}
