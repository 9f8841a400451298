using Lormezo;
using Lormezo.App;
using Lormezo.Ecs;
using Lormezo.Input;
using Lormezo.Messages;
using XdlSharp;

// The walker game, which examples/HeadlessWalker runs too: a walker steps right each frame the right
// arrow key is held, and a second system reports each step it reads from the messages.
static class WalkerGame
{
    /// <summary>
    /// Adds the ECS, the step messages and the game's three systems.
    /// </summary>
    public static void AddWalkerGame(this LormezoAppBuilder builder)
    {
        builder.AddEcs();
        builder.AddMessages<Stepped>();
        builder.AddSystem<Spawn>();
        builder.AddSystem<Walk>();
        builder.AddSystem<Report>();
    }
}

record struct Position(int X);

record struct Stepped(int X);

sealed class Walkers : Query<Span<Position>>;

sealed class WalkerSpawner : Spawner<Position>;

sealed class Spawn(WalkerSpawner spawner) : ISystem
{
    private bool _spawned;

    public void Update()
    {
        if (!_spawned)
        {
            spawner.Spawn(new Position(0));
            _spawned = true;
        }
    }
}

sealed class Walk : ISystem, IAfter<Spawn>
{
    private readonly Walkers _walkers;
    private readonly MessageWriter<Stepped> _stepped;
    private bool _held;

    public Walk(Walkers walkers, KeyboardService keyboard, MessageWriter<Stepped> stepped)
    {
        _walkers = walkers;
        _stepped = stepped;
        keyboard.KeyDown += e => _held |= e.Scancode == Scancode.SDL_SCANCODE_RIGHT;
        keyboard.KeyUp += e => _held &= e.Scancode != Scancode.SDL_SCANCODE_RIGHT;
    }

    public void Update()
    {
        foreach (var columns in _walkers)
        {
            var positions = columns.Item1;

            for (var i = 0; _held && i < positions.Length; i++)
            {
                positions[i].X++;
                _stepped.Write(new Stepped(positions[i].X));
            }
        }
    }
}

sealed class Report(MessageReader<Stepped> stepped, FrameClock clock) : ISystem, IAfter<Walk>
{
    public void Update()
    {
        var what = stepped.TryRead(out var step) ? $"stepped to x = {step.X}" : "standing";
        Console.WriteLine($"frame {clock.FrameNumber} at {clock.ElapsedSeconds:0.000} s: {what}");
    }
}
