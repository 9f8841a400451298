namespace Lormezo.Input;

/// <summary>
/// Lets any part of the app, such as a quit key or a console command, ask the app to quit; the app
/// reads <see cref="IsQuitRequested"/> to end its run.
/// </summary>
public sealed class AppControl
{
    private volatile bool _quitRequested;

    public bool IsQuitRequested => _quitRequested;

    public void RequestQuit() => _quitRequested = true;
}
