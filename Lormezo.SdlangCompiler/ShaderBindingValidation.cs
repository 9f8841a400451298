/*
 * Declares records for a shader's reflected stage, binding layout, thread counts and resource
 * bindings, plus two message-only exceptions for compilation and binding-validation failures.
 */
using Lormezo.ShaderCommon;
using System;
using System.Collections.Generic;

namespace Lormezo.SdlangCompiler;

record struct ResourceBinding(
    string Name,
    ResourceType Type,
    int Space,
    int Index);

/// <summary>
/// Bindings is a List, so its contents can still change even though the record is immutable.
/// </summary>
sealed record ShaderReflection(
    ShaderStageDto Stage,
    ShaderBindingLayout BindingLayout,
    uint ThreadCountX,
    uint ThreadCountY,
    uint ThreadCountZ,
    List<ResourceBinding> Bindings);

public class ShaderCompilationException(string message) : Exception(message);
public class ShaderBindingValidationException(string message) : Exception(message);
