/*
 * Enumerates the roles glTF accessor data can play: vertex attributes, indices, skinning matrices
 * and animation keyframes.
 */
using System.Collections.Immutable;

namespace Lormezo.Models.Gltf;

internal enum AccessorUse
{
    Position,

    Normal,

    TexCoord,

    Joints,

    Weights,

    Indices,

    InverseBindMatrices,

    AnimationInput,

    /// <summary>The outputs of translation or scale.</summary>
    TranslationOrScaleOutput,

    RotationOutput,
}
