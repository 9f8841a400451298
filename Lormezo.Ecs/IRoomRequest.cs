namespace Lormezo.Ecs;

/// <summary>
/// Names the room and the archetype a request targets.
/// </summary>
internal interface IRoomRequest {
  /// <summary>
  /// Both members are getters only, so a request's target cannot be changed through this interface.
  /// </summary>
  int Room { get;}
  Archetype Archetype { get;}
}
