namespace Lormezo;

/// <summary>
/// Something that runs once a frame. Every activated service that implements it is run by
/// <see cref="Core.Updates.UpdateRunner"/>, in ascending <see cref="UpdateOrder"/>.
/// </summary>
public interface IUpdatable
{
    /// <summary>
    /// Where this runs in the frame; lower runs first, and equal orders run in activation order.
    /// </summary>
    int UpdateOrder => 0;

    /// <summary>
    /// Runs this frame's work.
    /// </summary>
    void Update();
}
