/*
 * Winding and alpha mode enums, plus an interface for loading a model from a path.
 */
namespace Lormezo.Models;

public enum Winding
{
    CounterClockwise,

    Clockwise,

    Mixed,
}

public enum AlphaMode
{
    Opaque,

    Mask,

    Blend,
}

public interface IModelLoader
{
    Model Load(ReadOnlySpan<char> path);
}
