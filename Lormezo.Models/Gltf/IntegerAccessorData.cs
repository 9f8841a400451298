namespace Lormezo.Models.Gltf;

/// <summary>The values of an integer accessor, widened to <see cref="uint"/>, with the accessor's component type.</summary>
internal readonly record struct IntegerAccessorData(uint[] Values, int ComponentType);
