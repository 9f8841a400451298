using Lormezo;
using Lormezo.Ecs;
using Lormezo.Input;
using Lormezo.Messages;
using Lormezo.Testing;
using XdlSharp;

// A tiny game on the headless test stand-ins: a walker steps right each frame the right arrow key is
// held, and a second system reports each step it reads from the messages.
var builder = TestApp.CreateBuilder();
builder.AddEcs();
builder.AddMessages<Stepped>();
builder.AddSystem<Spawn>();
builder.AddSystem<Walk>();
builder.AddSystem<Report>();

using var app = builder.Build();
var input = app.Services.GetRequiredService<TestInput>();

for (var frame = 1; frame <= 5; frame++)
{
    // Queued input is applied at the top of the next frame.
    if (frame == 2)
    {
        input.KeyDown(Scancode.SDL_SCANCODE_RIGHT);
    }
    else if (frame == 5)
    {
        input.KeyUp(Scancode.SDL_SCANCODE_RIGHT);
    }

    app.RunFrame();
}

var submitted = app.Services.GetRequiredService<StubGpuDevice>().SubmittedCommandBuffers;
Console.WriteLine($"The stub GPU device received {submitted.Count} command buffers, one a frame.");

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
