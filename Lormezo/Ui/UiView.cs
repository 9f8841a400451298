namespace Lormezo.Ui;

/// <summary>
/// The base class of a view, which shows the state its <see cref="IUiViewModel"/> publishes.
/// </summary>
public abstract class UiView;
