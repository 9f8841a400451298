namespace Lormezo.Ecs;

/// <summary>
/// The commands one system's writers record during its update, applied together at a sync point.
/// Every handle its builder made shares it.
/// </summary>
internal sealed class CommandBuffer {
  private readonly List<IRecordedCommands> _sources      = new();
  private readonly List<IUpdateScoped>     _updateScoped = new();
  private readonly List<IRoomRequest>      _roomRequests = new();
  private readonly FastList<Run>           _runs         = new();
  private          bool                    _isRecording;

  public CommandBuffer (World world) {
    World = world;
  }

  public World World { get; }

  /// <summary>
  /// True while the system updates. The update-scoped handles get the world for that time and
  /// null afterward.
  /// </summary>
  public bool IsRecording {
    get => _isRecording;
    set {
      _isRecording = value;

      foreach (IUpdateScoped scoped in _updateScoped) {
        scoped.SetWorld(value ? World : null);
      }
    }
  }

  public void AddSource (IRecordedCommands source) => _sources.Add(source);

  public void AddUpdateScoped (IUpdateScoped scoped) => _updateScoped.Add(scoped);

  /// <summary>
  /// Records the source's command at <paramref name="index"/>. Commands of one source recorded one
  /// after another form one run, applied in one call.
  /// </summary>
  public void Record (IRecordedCommands source, int index) {
    if (_runs.Length > 0) {
      ref Run last = ref _runs[^1];

      if (ReferenceEquals(last.Source, source) && (last.First + last.Count == index)) {
        last.Count++;
        return;
      }
    }

    _runs.Add(new Run { Source = source, First = index, Count = 1 });
  }

  public void RequestRoom (IRoomRequest request) => _roomRequests.Add(request);

  public void ThrowIfNotRecording () {
    if (!_isRecording) {
      throw new InvalidOperationException(
          "A system's writers record commands only during its Update.");
    }
  }

  /// <summary>
  /// Makes the requested room, then applies the runs in the order they were recorded. The buffer
  /// is empty afterward, even when a command throws.
  /// </summary>
  public void Apply () {
    int applied = 0;

    try {
      foreach (IRoomRequest request in _roomRequests) {
        World.EnsureRoom(request.Archetype, request.Room);
      }

      for (; applied < _runs.Length; applied++) {
        Run run = _runs[applied];

        run.Source.Apply(World, run.First, run.Count);
      }
    } finally {
      // A run threw, so it and the ones after it are dropped as Discard drops them.
      DiscardFrom(applied);
    }
  }

  /// <summary>
  /// Drops every recorded command without applying it.
  /// </summary>
  public void Discard () => DiscardFrom(0);

  private void DiscardFrom (int first) {
    for (int i = first; i < _runs.Length; i++) {
      Run run = _runs[i];

      for (int index = run.First; index < run.First + run.Count; index++) {
        run.Source.Discard(World, index);
      }
    }

    _runs.Resize(0);
    _roomRequests.Clear();

    foreach (IRecordedCommands source in _sources) {
      source.Clear();
    }
  }

  /// <summary>
  /// Commands First to First + Count - 1 of one source.
  /// </summary>
  private struct Run {
    public IRecordedCommands Source;
    public int               First;
    public int               Count;
  }
}

/// <summary>
/// A writer whose commands a <see cref="CommandBuffer"/> records by index and applies in runs.
/// </summary>
internal interface IRecordedCommands {
  void Apply (World world, int first, int count);

  /// <summary>
  /// Empties the writer once its commands are applied or dropped.
  /// </summary>
  void Clear ();

  /// <summary>
  /// Drops the command at <paramref name="index"/> without applying it. Only a command that holds
  /// something, such as a reserved entity, has anything to release.
  /// </summary>
  void Discard (World world, int index) {
  }
}
