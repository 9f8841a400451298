/*
 * Vertex-stage metadata record; unset, both system-value flags default to false.
 */
namespace Lormezo.ShaderCommon;

public record GraphicsVertexShaderStageMetadataDto : GraphicsShaderStageMetadataDto
{
    public ShaderSystemValueInputs SystemValueInputs { get; init; }
}
