/*
 * Records spawns of entities into one archetype and writes them in a batch when a command buffer
 * applies its commands. Describe gathers the spawned components from the generated
 * DescribeArguments and from any IWith tags. SpawnerDescription rejects Entity, tags as arguments,
 * data in IWith, IWithout and duplicates. Initialize binds the buffer and layout before any
 * recording. RecordSpawn reserves an entity and stores it in a chunked list. Apply then adds count
 * rows, copies the entities and components into them and sets the world records, and Clear resets
 * the spawner for the next recording.
 */
namespace Lormezo.Ecs;

internal sealed class SpawnerIds : StaticTypeIdMap<SpawnerIds>;

internal sealed class SpawnerId<TSpawner> : StaticTypeIdMap<SpawnerIds, TSpawner>;

internal sealed class SpawnerLayout
{
    public SpawnerLayout(Archetype archetype, int[] columns)
    {
        Archetype = archetype;
        Columns   = columns;
    }

    // The arguments' columns, in their order.
    public Archetype Archetype { get; }
    public int[]     Columns   { get; }
}

internal sealed class SpawnerDescription : IFilterDescription
{
    private readonly string            _subject;
    private readonly List<int> _ids   = [];
    private readonly List<ColumnType>  _types = [];

    public SpawnerDescription(string subject)
    {
        _subject = subject;
    }

    /// <summary>
    /// Ids and Types run in parallel because each Add appends to both. Arguments come first, then
    /// IWith tags, since Describe calls DescribeArguments before DescribeWith.
    /// </summary>
    public IReadOnlyList<int>       Ids           => _ids;
    public IReadOnlyList<ColumnType> Types         => _types;
    /// <summary>
    /// Counts only Spawn arguments. Tags from IWith appear in Ids but not in this count.
    /// </summary>
    public int                       ArgumentCount { get; private set; }

    public void Argument<T>() where T : struct
    {
        if (typeof(T) == typeof(Entity))
        {
            throw new InvalidOperationException(_subject +
                " takes Entity, which is not a component. Spawn returns the entity.");
        }

        if (ColumnType<T>.Instance.IsTag)
        {
            throw new InvalidOperationException(
                $"{_subject} takes {StaticTypeIdMap<ComponentTypes, T>.Name}, a tag, which has no data. " +
                $"Use IWith<{StaticTypeIdMap<ComponentTypes, T>.Name}> instead.");
        }

        Add<T>();
        ArgumentCount++;
    }

    public void With<T>() where T : struct
    {
        if (!ColumnType<T>.Instance.IsTag)
        {
            throw new InvalidOperationException(
                _subject + " names " + StaticTypeIdMap<ComponentTypes, T>.Name + " in IWith<...>, but it has " +
                "data. Name it in Spawner<...>, whose Spawn takes its value.");
        }

        Add<T>();
    }

    public void Without<T>() where T : struct => throw new InvalidOperationException(
        _subject + " implements IWithout<...>, which a spawner has no use for.");

    private void Add<T>() where T : struct
    {
        var id = StaticTypeIdMap<ComponentTypes, T>.Id;

        if (_ids.Contains(id))
        {
            throw new InvalidOperationException(
                _subject + " names " + StaticTypeIdMap<ComponentTypes, T>.Name + " more than once.");
        }

        _ids.Add(id);
        _types.Add(ColumnType<T>.Instance);
    }
}

public abstract class Spawner : IRecordedCommands, IRoomRequest
{
    private readonly ChunkedList<Entity> _entities = new();
    private          CommandBuffer?    _commands;
    private          SpawnerLayout?   _layout;
    /// <summary>
    /// Room requested in the current recording. Zero means no request has been made yet, and Clear
    /// sets it back to zero.
    /// </summary>
    private          int                 _room;

    internal SpawnerLayout Layout => _layout!;

    // Implemented by the code the generator writes.
    private protected abstract void DescribeArguments(SpawnerDescription description);
    private protected abstract void WriteComponents(int first, int firstRow, int count);
    private protected abstract void ClearComponents();

    private protected Spawner()
    {
    }

    private CommandBuffer Commands => _commands ?? throw new InvalidOperationException(
        "The spawner " + GetType().Name + " was created with new. Get it through a system's constructor.");

    internal SpawnerDescription Describe()
    {
        var description = new SpawnerDescription("The spawner " + GetType().Name);

        // Described by the implementation the generator writes.
        DescribeArguments(description);

        if (this is IWith with)
        {
            with.DescribeWith(description);
        }

        if (this is IWithout without)
        {
            without.DescribeWithout(description);
        }

        return description;
    }

    internal void Initialize(CommandBuffer commands, SpawnerLayout layout)
    {
        _commands = commands;
        _layout   = layout;

        commands.AddSource(this);
    }

    // Asks the buffer for room for count more spawns; the request is made once per
    // recording and grows with each call.
    public void EnsureRoomFor(int count)
    {
        ArgumentOutOfRangeException.ThrowIfNegative(count);

        var commands = Commands;
        commands.ThrowIfNotRecording();

        if (count == 0)
        {
            return;
        }

        // Only the first nonzero call in a recording registers this spawner, and later calls only
        // grow _room, which the buffer reads through IRoomRequest.Room. For example,
        // EnsureRoomFor(3) followed by EnsureRoomFor(2) makes one request and leaves Room at 5.
        if (_room == 0)
        {
            commands.RequestRoom(this);
        }

        // checked throws OverflowException rather than wrapping to a negative room.
        _room = checked(_room + count);
    }

    private protected Entity RecordSpawn()
    {
        var commands = Commands;
        commands.ThrowIfNotRecording();

        var entity = commands.World.Reserve();

        // The entity's position in _entities is recorded, and Apply and Discard use it to find the
        // entity again.
        commands.Record(this, _entities.Add(entity));

        return entity;
    }

    private protected Span<T> GetRows<T>(int argument, int firstRow, int count) where T : struct =>
        _layout!.Archetype.GetColumn<T>(_layout.Columns[argument]).GetRows(firstRow, count);

    // One run at a time, since the recorded items need not be stored contiguously.
    private protected static void CopyRuns<T>(ChunkedList<T> items, int first, Span<T> rows)
    {
        for (var copied = 0; copied < rows.Length;)
        {
            // GetRun returns at most the remaining length starting at first + copied. For example,
            // five items split three and two across chunks take two passes.
            var run = items.GetRun(first + copied, rows.Length - copied);

            run.CopyTo(rows.Slice(copied));
            copied += run.Length;
        }
    }

    void IRecordedCommands.Apply(World world, int first, int count)
    {
        // Rows are added first so GetEntities and the generated WriteComponents write into rows
        // start to start + count - 1, and records are set only after those rows hold their data.
        var start = world.AddSpawnedRows(_layout!.Archetype, count);

        CopyRuns(_entities, first, _layout.Archetype.GetEntities(start, count));

        WriteComponents(first, start, count);

        world.SetSpawnedRecords(_layout.Archetype, start, count);
    }

    /// <summary>
    /// A discarded spawn returns its reserved entity to the world instead of adding a row.
    /// </summary>
    void IRecordedCommands.Discard(World world, int index) => world.ReleaseReservation(_entities[index]);

    void IRecordedCommands.Clear()
    {
        _entities.Clear();
        ClearComponents();
        _room = 0;
    }

    int IRoomRequest.Room => _room;

    Archetype IRoomRequest.Archetype => _layout!.Archetype;
}

// What a system's methods promise.
internal sealed class SystemContract
{
    public bool             Destroys { get; set; }

    // Components the system replaces or removes.
    public HashSet<int> Touched { get; } = [];

    // Components its spawners bring in already filled with a value.
    public HashSet<int> Changed { get; } = [];
}
