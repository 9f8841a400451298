namespace Lormezo.Ecs;

/// <summary>
/// Reads a unique that was added to the world.
/// </summary>
/// <typeparam name="T">
/// The type of the unique.
/// </typeparam>
public sealed class Unique<T> : IUpdateScoped where T : class {
  private readonly T    _value;
  private          bool _isAvailable;

  internal Unique (CommandBuffer commands) {
    // The unique is resolved once when the system is built, so a missing unique fails at Add, not
    // during an update.
    _value = commands.World.GetUnique<T>();
    commands.AddUpdateScoped(this);
  }

  public T Value {
    get {
      return _isAvailable ? _value : Uniques.ThrowOutsideUpdate<T>();
    }
  }

  /// <summary>
  /// The buffer sets the world around an update and clears it with null, so Value works only inside
  /// Update.
  /// </summary>
  void IUpdateScoped.SetWorld (World? world) => _isAvailable = world != null;
}

/// <summary>
/// Reads a unique that was added to the world with a read-only type.
/// </summary>
/// <typeparam name="TReadOnly">
/// The read-only type.
/// </typeparam>
public sealed class ReadOnlyUnique<TReadOnly> : IUpdateScoped where TReadOnly : class {
  private readonly TReadOnly _value;
  private          bool      _isAvailable;

  internal ReadOnlyUnique (CommandBuffer commands) {
    _value = commands.World.GetReadOnlyUnique<TReadOnly>();
    commands.AddUpdateScoped(this);
  }

  /// <summary>
  /// Made with a world directly, it is available at once and never toggled, as it registers with no
  /// buffer.
  /// </summary>
  internal ReadOnlyUnique (World world) {
    _value        = world.GetReadOnlyUnique<TReadOnly>();
    _isAvailable  = true;
  }

  public TReadOnly Value {
    get {
      return _isAvailable ? _value : Uniques.ThrowOutsideUpdate<TReadOnly>();
    }
  }

  void IUpdateScoped.SetWorld (World? world) => _isAvailable = world != null;
}

internal static class Uniques {
  [System.Diagnostics.CodeAnalysis.DoesNotReturn]
  public static T ThrowOutsideUpdate<T>() {
    throw new System.InvalidOperationException(
        "A system reads its uniques only during its Update.");
  }
}
