/*
 * Drives small games through the ECS. Each test registers systems, either through AddSystem or by
 * handing Run systems to the SystemScheduler, then steps the UpdateRunner and reads the world back
 * through the Placed query, which Build always registers. The tests check the order that IAfter
 * and registration give, that a writer's changes reach later systems in the same update, and that
 * a throwing system's spawns are dropped. They also check how a destroyed entity's index is reused
 * and which mistakes raise InvalidOperationException.
 */
using Lormezo.Core.Updates;
using Lormezo.DependencyInjection;

namespace Lormezo.Ecs.Tests;

public record struct Position(int X, int Y);
public record struct Velocity(int X, int Y);
public record struct Boost(int Factor);
public struct Mover : ITag;
public struct Frozen : ITag;

/// <summary>
/// Matches entities that carry Mover but not Frozen. Position is written and Velocity read, while
/// Boost may be absent, in which case that group's Boost column has no value.
/// </summary>
public sealed class Movers : Query<Span<Position>, ReadOnlySpan<Velocity>, Optional<ReadOnlySpan<Boost>>>, IWith<Mover>, IWithout<Frozen>;
/// <summary>
/// Has no tag filter, so it lists every entity with a Position along with its Entity handle;
/// Describe uses it to show the whole world.
/// </summary>
public sealed class Placed : Query<ReadOnlySpan<Entity>, ReadOnlySpan<Position>, Optional<ReadOnlySpan<Velocity>>, Optional<ReadOnlySpan<Boost>>>;
/// <summary>
/// Requires and excludes Position at once, so registering it makes Build fail.
/// </summary>
public sealed class Contradiction : Query<ReadOnlySpan<Position>>, IWithout<Position>;
/// <summary>
/// Through IWith, what this spawner makes also carries Mover, so Movers matches those entities
/// until Frozen is added.
/// </summary>
public sealed class MoverSpawner : Spawner<Position, Velocity>, IWith<Mover>;

public sealed class Game
{
    public List<Entity> Spawned { get; } = [];
    public int Moved { get; set; }
}

public interface ISettings
{
    int Speed { get; }
}

public sealed class Settings : ISettings
{
    public int Speed => 2;
}

public sealed class Spawning(MoverSpawner spawner, ComponentAdder<Boost> boosts, ComponentAdder<Frozen> freezes,
    ReadOnlyUnique<ISettings> settings, Unique<Game> game) : ISystem
{
    public void Update()
    {
        for (var i = 0; i < 3; i++)
        {
            // Three movers at (0,0), (0,1) and (0,2), each with velocity (2,0) from
            // Settings.Speed.
            game.Value.Spawned.Add(spawner.Spawn(new Position(0, i), new Velocity(settings.Value.Speed, 0)));
        }

        // Entity 0 gets Boost 3, and entity 2 gets Frozen, which takes it out of Movers.
        boosts.Add(game.Value.Spawned[0], new Boost(3));
        freezes.Add(game.Value.Spawned[2], default);
    }
}

public sealed class Moving(Movers movers, Unique<Game> game) : ISystem, IAfter<Spawning>
{
    public void Update()
    {
        foreach (var (positions, velocities, boosts) in movers)
        {
            for (var i = 0; i < positions.Length; i++)
            {
                // With no Boost column the factor is 1. Entity 0 moves 2 × 3 = 6, entity 1 moves
                // 2, and entity 2 is skipped, giving Moved = 2.
                positions[i].X += velocities[i].X * (boosts.HasValue ? boosts.Value[i].Factor : 1);
                game.Value.Moved++;
            }
        }
    }
}

public sealed class Cleanup(ComponentLookup<Position> positions, ComponentRemover<Velocity> velocities,
    EntityDestroyer destroyer, Unique<Game> game) : ISystem, IAfter<Moving>
{
    public void Update()
    {
        // Runs after Moving, so entity 2 keeps X = 0 and only its Y becomes 9.
        positions[game.Value.Spawned[2]].Y = 9;
        velocities.Remove(game.Value.Spawned[0]);
        destroyer.Destroy(game.Value.Spawned[1]);
    }
}

public sealed class Egg : ISystem, IAfter<Hen>
{
    public void Update()
    {
    }
}

public sealed class Hen : ISystem, IAfter<Egg>
{
    public void Update()
    {
    }
}

/// <summary>
/// A system that hands its handle, or a tuple of handles, to an action.
/// </summary>
public sealed class Run<T>(T handle, Action<T> update) : ISystem
{
    public void Update() => update(handle);
}

public class EcsTests
{
    private static (ServiceProvider Provider, UpdateRunner Updates) Build(Action<ServiceCollection>? add = null)
    {
        var services = new ServiceCollection();
        services.AddEcs();
        services.AddQuery<Placed>();
        add?.Invoke(services);
        var provider = services.BuildServiceProvider();
        return (provider, provider.GetRequiredService<UpdateRunner>());
    }

    private static List<string> Describe(Placed placed)
    {
        var described = new List<string>();
        foreach (var (entities, positions, velocities, boosts) in placed)
        {
            for (var i = 0; i < entities.Length; i++)
            {
                // Each line holds index v version, the position, and which optional columns the
                // entity's group has.
                described.Add($"{entities[i].Index}v{entities[i].Version} {positions[i].X},{positions[i].Y}"
                    + (velocities.HasValue ? " velocity" : "") + (boosts.HasValue ? " boost" : ""));
            }
        }

        // Sorted so the result does not depend on the order in which groups come.
        described.Sort(StringComparer.Ordinal);
        return described;
    }

    private static int Count(Movers movers)
    {
        var count = 0;
        // Sums the row counts of every group the query yields.
        foreach (var columns in movers)
        {
            count += columns.Count;
        }

        return count;
    }

    [Fact]
    public void GameUpdatesThroughItsSystems()
    {
        var game = new Game();
        var (provider, updates) = Build(services =>
        {
            services.AddUnique(game);
            services.AddUnique<Settings, ISettings>(new Settings());
            // Added last to first: IAfter orders them.
            services.AddSystem<Cleanup>();
            services.AddSystem<Moving>();
            services.AddSystem<Spawning>();
        });
        var placed = provider.GetRequiredService<Placed>();

        updates.Update();

        // The boosted mover lost its velocity, the plain one was destroyed, and the frozen one did not move.
        Assert.Equal(2, game.Moved);
        Assert.Equal(["0v1 6,0 boost", "2v1 0,9 velocity"], Describe(placed));
        // Each pass of this loop runs while the query is open, so Update must throw rather than
        // run the systems. The world still holds entities, so the body runs at least once.
        foreach (var _ in placed)
        {
            var error = Assert.Throws<InvalidOperationException>(updates.Update);
            Assert.Contains("not allowed while a query runs", error.Message);
        }
    }

    [Fact]
    public void ReaderAfterWriterSeesItsChangesAtTheSyncBetweenThem()
    {
        var (provider, updates) = Build();
        var scheduler = provider.GetRequiredService<SystemScheduler>();
        var seen = new List<int>();
        // The systems run in the order added: reader, spawner, reader. The first update sees 0,
        // then 1, because the second reader sees the spawn at the sync before it. The second
        // update then sees 1 and 2.
        scheduler.Add(builder => new Run<Movers>(builder.Query<Movers>(), movers => seen.Add(Count(movers))));
        // default gives Position (0,0) and Velocity (0,0), and the spawner's Mover tag still lets
        // Movers count the entity.
        scheduler.Add(builder => new Run<MoverSpawner>(builder.Spawner<MoverSpawner>(), spawner => spawner.Spawn(default, default)));
        scheduler.Add(builder => new Run<Movers>(builder.Query<Movers>(), movers => seen.Add(Count(movers))));

        updates.Update();
        updates.Update();

        Assert.Equal([0, 1, 1, 2], seen);
    }

    [Fact]
    public void CycleInDeclaredOrderNamesItsSystems()
    {
        var (provider, updates) = Build();
        var scheduler = provider.GetRequiredService<SystemScheduler>();
        scheduler.Add(new Egg());
        scheduler.Add(new Hen());

        // The cycle is found when Update orders the systems, not when they are added.
        var error = Assert.Throws<InvalidOperationException>(updates.Update);

        Assert.Contains("Hen -> Egg -> Hen", error.Message);
    }

    [Fact]
    public void ThrowingSystemDiscardsWhatItRecorded()
    {
        var (provider, updates) = Build();
        var fail = true;
        // The spawn is recorded before the throw, and none of it is applied after the failed
        // update.
        provider.GetRequiredService<SystemScheduler>().Add(builder => new Run<MoverSpawner>(builder.Spawner<MoverSpawner>(), spawner =>
        {
            spawner.Spawn(new Position(1, 1), default);
            if (fail)
            {
                throw new InvalidOperationException("failed");
            }
        }));

        Assert.Throws<InvalidOperationException>(updates.Update);
        fail = false;
        updates.Update();

        // The discarded spawn released its entity, whose index is reused with a new version.
        Assert.Equal(["0v2 1,1 velocity"], Describe(provider.GetRequiredService<Placed>()));
    }

    [Fact]
    public void DestroyedEntityIsNotAliveAndItsIndexIsReusedWithNewVersion()
    {
        var (provider, updates) = Build();
        var spawned = new List<Entity>();
        var alive = new List<bool>();
        // Each update first records, for every entity spawned so far, whether it still has a
        // Position. It then spawns when nothing was spawned yet or the last record is false, and
        // otherwise destroys the first entity.
        provider.GetRequiredService<SystemScheduler>().Add(builder => new Run<(MoverSpawner Spawner, EntityDestroyer Destroyer, ReadOnlyComponentLookup<Position> Positions)>(
            (builder.Spawner<MoverSpawner>(), builder.EntityDestroyer(), builder.ReadOnlyComponentLookup<Position>()), handles =>
            {
                alive.AddRange(spawned.Select(handles.Positions.Has));
                if (spawned.Count == 0 || alive[^1] == false)
                {
                    spawned.Add(handles.Spawner.Spawn(default, default));
                }
                else
                {
                    handles.Destroyer.Destroy(spawned[0]);
                }
            }));

        // Trace: update 1 spawns A. Update 2 records true and destroys A. Update 3 records false
        // and spawns B. Update 4 records false for A and true for B.
        for (var i = 0; i < 4; i++)
        {
            updates.Update();
        }

        Assert.Equal([true, false, false, true], alive);
        // B takes A's index with a version one higher.
        Assert.Equal((spawned[0].Index, spawned[0].Version + 1), (spawned[1].Index, spawned[1].Version));
    }

    [Fact]
    public void QueryRequiringAndExcludingOneComponentIsRejected()
    {
        // The contradiction surfaces inside Build, before any update runs.
        var error = Assert.Throws<InvalidOperationException>(() => Build(services => services.AddQuery<Contradiction>()));

        Assert.Contains("both requires and excludes", error.Message);
    }
}
