namespace Lormezo.Ecs;

/// <summary>
/// A system — code that runs against the world. Its single member <see cref="Update"/>
/// is the system's body and takes no arguments.
/// </summary>
public interface ISystem {
  /// <summary>
  /// Takes no arguments, so anything a system needs must reach it through its own fields.
  /// </summary>
  void Update();
}
