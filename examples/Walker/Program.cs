using Lormezo.Testing;
using XdlSharp;

// A tiny game on the headless test stand-ins: a walker steps right each frame the right arrow key is
// held, and a second system reports each step it reads from the messages.
var builder = TestApp.CreateBuilder();
builder.AddWalkerGame();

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
