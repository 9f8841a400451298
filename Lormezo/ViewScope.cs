namespace Lormezo;

/// <summary>
/// Names one window's view of the app, so input and rendering reach the window they are meant for;
/// <c>default</c> is the main window's.
/// </summary>
public readonly record struct ViewScope(int Id);
