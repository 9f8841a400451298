/*
 * Immutable value-equality pair of flags for vertex and instance ID use.
 */
namespace Lormezo.ShaderCommon;

public readonly record struct ShaderSystemValueInputs(
    bool UsesVertexId,
    bool UsesInstanceId);
