namespace Lormezo.ShaderCommon;

/// <summary>
/// The pipeline stage a shader is compiled for.
/// </summary>
public enum ShaderStageDto
{
    Vertex,
    Fragment,
    Compute,
}
