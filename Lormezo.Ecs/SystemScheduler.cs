namespace Lormezo.Ecs;

using System;
using System.Collections.Generic;
using Lormezo.Collections;

public sealed class SystemScheduler : IUpdatable {
  private readonly World     _world;
  private readonly FastList<SystemEntry> _entries = new(4);
  private          bool                  _planIsStale;

  /// <summary>
  /// The last order reserved. The first one is 1.
  /// </summary>
  private static long s_lastOrder;

  public SystemScheduler (World world) {
    _world = world;
  }

  /// <summary>
  /// Adds a system to run once per update. It runs in the order declared with
  /// IAfter and IBefore, calls between the added systems, or, without any, in
  /// the order the calls happened.
  /// </summary>
  /// <typeparam name="TSystem">
  /// The type of the system.
  /// </typeparam>
  /// <param name="system">
  /// The system.
  /// </param>
  /// <returns>
  /// <paramref name="system"/>.
  /// </returns>
  public TSystem Add<TSystem>(TSystem system) where TSystem : class, ISystem {
    return Add(_ => system, ReserveOrder());
  }

  /// <summary>
  /// Adds the system that <paramref name="create"/> makes. The builder it
  /// gets tracks the system's dependencies and lets it add more systems.
  /// </summary>
  /// <typeparam name="TSystem">
  /// The type of the system.
  /// </typeparam>
  /// <param name="create">
  /// Makes the system.
  /// </param>
  /// <returns>
  /// The system it makes.
  /// </returns>
  public TSystem Add<TSystem>(System.Func<SystemBuilder, TSystem> create)
      where TSystem : class, ISystem {
    return Add(create, ReserveOrder());
  }

  /// <summary>
  /// Reserves the next registration order, in thread-safe manner.
  /// </summary>
  /// <returns>
  /// The order.
  /// </returns>
  public static long ReserveOrder() => System.Threading.Interlocked.Increment(ref s_lastOrder);

  /// <summary>
  /// Adds the system that <paramref name="create"/> makes, at an order
  /// reserved before. A collection reserves the order of its own place first,
  /// so systems it adds before and after a scheduler keep their places.
  /// </summary>
  /// <typeparam name="TSystem">
  /// The type of the system.
  /// </typeparam>
  /// <param name="create">
  /// Makes the system.
  /// </param>
  /// <param name="order">
  /// The reserved order.
  /// </param>
  /// <returns>
  /// The system it makes.
  /// </returns>
  public TSystem Add<TSystem>(System.Func<SystemBuilder, TSystem> create, long order)
      where TSystem : class, ISystem {
    // The builder is closed even when create throws, so a half-made system leaves no open builder
    // behind; its contract and commands are read only after it is closed.
    SystemBuilder builder = new(_world);
    TSystem       system;

    try {
      system = create(builder);
    } finally {
      builder.Close();
    }

    SystemOrderDescription declared = new();

    if (system is IAfter after) {
      after.DescribeAfter(declared);
    }

    if (system is IBefore before) {
      before.DescribeBefore(declared);
    }

    // The entry keeps the reserved order, not its place in the list, so Plan can sort entries
    // added out of order back into reservation order.
    _entries.Add(new SystemEntry(system, order, declared, builder.Contract, builder.Commands));
    _planIsStale = true;

    return system;
  }

  /// <summary>
  /// Removes a system, so it does not run anymore. Does nothing when the
  /// scheduler does not hold it.
  /// </summary>
  /// <param name="system">
  /// The system.
  /// </param>
  public void Remove(object system) {
    ReadOnlySpan<SystemEntry> entries = _entries.AsReadOnlySpan();

    for (int i = 0; i < entries.Length; i++) {
      SystemEntry entry = entries[i];

      if (!ReferenceEquals(entry.System, system)) {
        continue;
      }

      // Only marked here, since Update may be iterating the list; Plan drops the entry before the
      // next update runs.
      entry.Removed   = true;
      _planIsStale    = true;

      return;
    }
  }

  public void Update () {
    if (_planIsStale) {
      Plan();
    }

    int count = _entries.Length;
    int start = 0; // The first system whose commands are not applied yet.

    // The count is read once before the loop, so systems added or removed during an update wait
    // for the next plan.
    for (int i = 0; i < count; i++) {
      SystemEntry entry = _entries[i];

      // Commands recorded by the systems since the last sync are applied before this one runs, so
      // it reads their changes; start then moves here, so this system's own commands wait for the
      // next sync.
      if (entry.SyncBefore) {
        ApplyCommands(start, i);
        start = i;
      }

      entry.Commands.IsRecording = true;

      try {
        entry.System.Update();
      } catch {
        // The update failed, so the sync at the end does not run. Drop what
        // this system and the ones before it recorded, so their commands do
        // not run in the next update.
        for (int s = start; s <= i; s++) {
          // Everything from start through i was recorded but not applied, since the sync before
          // start already applied the rest.
          _entries[s].Commands.Discard();
        }

        throw;
      } finally {
        entry.Commands.IsRecording = false;
      }
    }

    // The sync at the end: a system reads everything the ones before it made.
    ApplyCommands(start, count);
  }

  private void ApplyCommands(int start, int end) {
    // i is declared outside the loop so the finally block knows which buffer threw.
    int i = start;

    try {
      for (; i < end; i++) {
        _entries[i].Commands.Apply();
      }
    } finally {
      // A command threw, so the ones after it are dropped, not run here.
      for (int j = i + 1; j < end; j++) {
        _entries[j].Commands.Discard();
      }
    }
  }

  /// <summary>
  /// Orders the systems, so each one sees the changes of the ones before it.
  /// </summary>
  private void Plan () {
    // Removed entries are compacted in place, keeping the survivors' relative order.
    int keep = 0;

    for (int i = 0; i < _entries.Length; i++) {
      SystemEntry entry = _entries[i];

      if (!entry.Removed) {
        _entries[keep++] = entry;
      }
    }

    // Clears the tail so the dropped entries and their systems are no longer referenced.
    _entries.AsSpan().Slice(keep).Clear();
    _entries.Resize(keep);

    // Registration order comes first, so the declared sort below breaks ties by it.
    _entries.AsSpan().Sort(static (left, right) => left.Order.CompareTo(right.Order));
    SortByDeclaredOrder();

    HashSet<int> changedSoFar = new();
    bool         destroyedSoFar = false;

    ReadOnlySpan<SystemEntry> entries = _entries.AsReadOnlySpan();

    for (int i = 0; i < entries.Length; i++) {
      SystemEntry    entry    = entries[i];
      SystemContract contract = entry.Contract;

      // A sync is needed when an earlier system since the last sync changed a component this one
      // touches, or destroyed entities while this one touches any component. A system that touches
      // nothing never needs a sync for destruction.
      entry.SyncBefore = (destroyedSoFar && contract.Touched.Count > 0)
                      || changedSoFar.Overlaps(contract.Touched);

      if (entry.SyncBefore) {
        // After a sync, changes made before it are already applied, so only later changes count.
        changedSoFar.Clear();
        destroyedSoFar = false;
      }

      changedSoFar.UnionWith(contract.Changed);
      destroyedSoFar |= contract.Destroys;
    }

    _planIsStale = false;
  }

  /// <summary>
  /// Orders the systems by their declared IAfter and IBefore. With none
  /// declared, nothing moves.
  /// </summary>
  private void SortByDeclaredOrder () {
    ReadOnlySpan<SystemEntry> entries = _entries.AsReadOnlySpan();
    int                       count    = entries.Length;
    List<int>[]               predecessors = new List<int>[count];
    List<int>[]               successors   = new List<int>[count];
    int[]                     waiting      = new int[count];
    bool                      declared     = false;

    for (int i = 0; i < count; i++) {
      predecessors[i] = new List<int>();
      successors[i]   = new List<int>();
    }

    // Makes earlier run before later.
    void Precede (int earlier, int later) {
      predecessors[later].Add(earlier);
      successors[earlier].Add(later);
      waiting[later]++;
      declared = true;
    }

    for (int index = 0; index < count; index++) {
      // A system is later than the ones IAfter<...> names.
      foreach (System.Type after in entries[index].After) {
        for (int other = 0; other < count; other++) {
          // IsInstanceOfType matches subclasses and interfaces too, so one declaration may order
          // this system against several.
          if ((other != index) && after.IsInstanceOfType(entries[other].System)) {
            Precede(other, index);
          }
        }
      }

      // A system is earlier than the ones IBefore<...> names.
      foreach (System.Type before in entries[index].Before) {
        for (int other = 0; other < count; other++) {
          if ((other != index) && before.IsInstanceOfType(entries[other].System)) {
            Precede(index, other);
          }
        }
      }
    }

    // Without declarations the sort from registration order is kept as it is, avoiding the copy.
    if (!declared) {
      // No declared order, so the systems keep the order they were added in.
      return;
    }

    SystemEntry[] sorted = new SystemEntry[count];
    bool[]        placed = new bool[count];

    for (int place = 0; place < count; place++) {
      // The first unplaced system with no unplaced system before it. Among
      // those, the first added, as Sort left them.
      int chosen = -1;

      // Scanning from index 0 picks the lowest registered order among ready systems, so the result
      // is stable.
      for (int candidate = 0; candidate < count; candidate++) {
        if (!placed[candidate] && waiting[candidate] == 0) {
          chosen = candidate;
          break;
        }
      }

      // No ready system while some are unplaced means the remaining ones form a cycle.
      if (chosen < 0) {
        throw new System.InvalidOperationException(DescribeCycle(entries, predecessors, placed));
      }

      placed[chosen]  = true;
      sorted[place]   = entries[chosen];

      foreach (int later in successors[chosen]) {
        waiting[later]--;
      }
    }

    sorted.CopyTo(_entries.AsSpan());
  }

  /// <summary>
  /// Describes the cycle some systems form: each one is before the next, and
  /// the last is before the first, so none of them can run first.
  /// </summary>
  private static string DescribeCycle(ReadOnlySpan<SystemEntry> entries,
                                      List<int>[]               predecessors,
                                      bool[]                    placed) {
    // Every unplaced system is before another unplaced one, so following the
    // unplaced predecessors from any of them leads into a cycle.
    List<int> walk    = new();
    int       current = System.Array.IndexOf(placed, false);

    while (!walk.Contains(current)) {
      walk.Add(current);
      // First always finds one: an unplaced system waits only on unplaced predecessors, since
      // placing decrements waiting.
      current = System.Linq.Enumerable.First(predecessors[current], predecessor => !placed[predecessor]);
    }

    int start = walk.IndexOf(current);

    List<int> cycle = walk[start..];
    cycle.Reverse(); // The walk goes against the order, so flip it.
    // The first name is repeated at the end, so the message reads as a closed loop, as in A -> B
    // -> A.
    cycle.Add(cycle[0]);

    string[] names = new string[cycle.Count];

    for (int i = 0; i < cycle.Count; i++) {
      names[i] = entries[cycle[i]].System.GetType().Name;
    }

    return $"The systems' {nameof(IAfter<ISystem>)}<...> and {nameof(IBefore<ISystem>)}<...> "
         + $"form a cycle, so none of them can run first: {string.Join(" -> ", names)}.";
  }

  private sealed class SystemEntry {
    public SystemEntry (
        ISystem                         system,
        long                            order,
        SystemOrderDescription          declared,
        SystemContract                  contract,
        CommandBuffer                   commands) {
      System = system;
      Order  = order;
      After  = declared.After;
      Before = declared.Before;

      Contract = contract;
      Commands = commands;
    }

    public ISystem System {
      get;
    }

    /// <summary>
    /// The order of the system's registration: 1, 2, 3, ...
    /// </summary>
    public long Order {
      get;
    }

    /// <summary>
    /// The types of the systems this system must run after.
    /// </summary>
    public IReadOnlyList<System.Type> After {
      get;
    }

    /// <summary>
    /// The types of the systems that must run after this one.
    /// </summary>
    public IReadOnlyList<System.Type> Before {
      get;
    }

    /// <summary>
    /// The components the system's lookups and enumerators read.
    /// </summary>
    public SystemContract Contract {
      get;
    }

    /// <summary>
    /// Runs this system's commands at a sync point.
    /// </summary>
    public CommandBuffer Commands {
      get;
    }

    /// <summary>
    /// A command buffer's commands sync before this system.
    /// </summary>
    public bool SyncBefore {
      get;
      set;
    }

    /// <summary>
    /// The system was removed, so it does not run anymore.
    /// </summary>
    public bool Removed {
      get;
      set;
    }
  }

  private sealed class SystemOrderDescription : IOrderDescription {
    public List<System.Type> After {
      get;
    } = new();

    public List<System.Type> Before {
      get;
    } = new();

    void IOrderDescription.After<T> () {
      After.Add(typeof(T));
    }

    void IOrderDescription.Before<T> () {
      Before.Add(typeof(T));
    }
  }
}
