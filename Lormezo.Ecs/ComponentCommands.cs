namespace Lormezo.Ecs;

using System.Runtime.CompilerServices;

/// <summary>
/// Adds or replaces a component once pending commands sync.
/// </summary>
/// <typeparam name="T">
/// The component type.
/// </typeparam>
public sealed class ComponentAdder<T> : IRecordedCommands where T : struct {

  readonly CommandBuffer       _commands;

  readonly ChunkedList<Entity> _entities = new ();

  readonly ChunkedList<T>      _values = new ();

  internal ComponentAdder (CommandBuffer commands) {
    _commands = commands;
    commands.AddSource(this);
  }

  /// <summary>
  /// Sets the component the entity will get once commands sync.
  /// </summary>
  /// <param name="entity">The entity to update.</param>
  /// <param name="component">The component value to use from now on.</param>
  public void Add (Entity entity, T component) {
    _commands.ThrowIfNotRecording();

    _values.Add(component);
    // Entities and values are appended together, so index i in each refers to the same command.
    _commands.Record(this, _entities.Add(entity));
  }

  void IRecordedCommands.Apply (World world, int first, int count) {
    for (int i = first; i < first + count; i++) {
      Entity entity = _entities[i];

      // The entity may have been destroyed since the command was recorded; such commands are
      // skipped.
      if (!world.IsAlive(entity)) {
        continue;
      }

      // Adding a component already present would throw, so an existing one is overwritten instead.
      if (world.Has<T>(entity)) {
        world.Get<T>(entity) = _values[i];
      } else {
        world.Add(entity, _values[i]);
      }
    }
  }

  void IRecordedCommands.Clear () {
    _entities.Clear();
    _values.Clear();
  }
}

/// <summary>
/// Removes a component once pending commands sync.
/// </summary>
/// <typeparam name="T">
/// The component type.
/// </typeparam>
public sealed class ComponentRemover<T> : IRecordedCommands
    where T : struct {

  readonly CommandBuffer       _commands;

  readonly ChunkedList<Entity> _entities = new ();

  internal ComponentRemover (CommandBuffer commands) {
    _commands = commands;
    commands.AddSource(this);
  }

  /// <summary>
  /// Queues a component to remove from an entity once pending commands sync.
  /// </summary>
  /// <param name="entity">The entity to remove the component from.</param>
  public void Remove (Entity entity) {
    _commands.ThrowIfNotRecording();

    _commands.Record(this, _entities.Add(entity));
  }

  void IRecordedCommands.Apply (World world, int first, int count) {
    for (int i = first; i < first + count; i++) {
      Entity entity = _entities[i];

      // Skips dead entities and ones whose component is already gone, so duplicate removals do not
      // throw.
      if (world.IsAlive(entity) && world.Has<T>(entity)) {
        world.Remove<T>(entity);
      }
    }
  }

  void IRecordedCommands.Clear () => _entities.Clear();
}

/// <summary>
/// Destroys entities once pending commands sync.
/// </summary>
public sealed class EntityDestroyer : IRecordedCommands {

  readonly CommandBuffer       _commands;

  readonly ChunkedList<Entity> _entities = new ();

  internal EntityDestroyer (CommandBuffer commands) {
    _commands = commands;
    commands.AddSource(this);
  }

  /// <summary>
  /// Queues an entity to destroy once pending commands sync.
  /// </summary>
  /// <param name="entity">The entity to destroy.</param>
  public void Destroy (Entity entity) {
    _commands.ThrowIfNotRecording();

    _commands.Record(this, _entities.Add(entity));
  }

  void IRecordedCommands.Apply (World world, int first, int count) {
    for (int i = first; i < first + count; i++) {
      Entity entity = _entities[i];

      // Destroying the same entity twice is harmless, as the second finds it no longer alive.
      if (world.IsAlive(entity)) {
        world.Destroy(entity);
      }
    }
  }

  void IRecordedCommands.Clear () => _entities.Clear();
}
