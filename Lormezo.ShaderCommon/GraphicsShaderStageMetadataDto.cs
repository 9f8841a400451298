namespace Lormezo.ShaderCommon;

/// <summary>
/// What a compiled graphics shader stage declares; the vertex stage adds its own inputs.
/// </summary>
public record GraphicsShaderStageMetadataDto;
