using Lormezo.App;
using Lormezo.Gpu;
using Lormezo.Headless;

// The walker game of examples/Walker as an app of its own. With LORMEZO_HEADLESS=1 it renders offscreen
// on SDL's GPU device and runs a command from standard input each frame, until a quit command or the
// end of the input.
var builder = new LormezoAppBuilder();
builder.AddHeadlessSupport();
builder.UseGpu();
builder.AddWalkerGame();

using var app = builder.Build();
app.Run();
