namespace Lormezo.RenderOrchestration;

/// <summary>
/// Code that draws a frame with its parameters, outside the system scheduler; it is skipped while a
/// window is minimized.
/// </summary>
public interface IRenderer<TParameters>;
