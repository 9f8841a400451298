namespace Lormezo.Ui;

/// <summary>
/// The state a view shows; one system or updatable writes it.
/// </summary>
public interface IUiViewModel;
