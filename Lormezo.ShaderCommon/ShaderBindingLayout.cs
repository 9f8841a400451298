namespace Lormezo.ShaderCommon;

/// <summary>
/// How a shader's resources are laid out in binding spaces.
/// </summary>
public sealed record ShaderBindingLayout;
