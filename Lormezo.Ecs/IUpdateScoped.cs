namespace Lormezo.Ecs;

/// <summary>
/// Internal link from an update-scoped service to the <see cref="World"/> it is bound to,
/// set through <see cref="SetWorld"/>.
/// </summary>
internal interface IUpdateScoped {
  /// <summary>
  /// Internal, so only the engine binds a service to its World; outside code cannot rebind it.
  /// </summary>
  void SetWorld(World? world);
}
