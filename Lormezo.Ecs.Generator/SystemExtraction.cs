/*
 * Record structs holding what a system extraction yields: a registration to emit, a diagnostic to
 * report, or neither.
 */
using System.Collections.Immutable;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Operations;
using Lormezo.DependencyInjection.Generator;

namespace Lormezo.Ecs.Generator;

internal readonly record struct SystemRegistration(string InterceptsLocationAttribute, string SystemType,
    EquatableArray<string> ConstructorArguments);

/// <summary>
/// Diagnostic defaults to null, so a successful result needs only the registration.
/// </summary>
internal readonly record struct SystemExtraction(SystemRegistration? Registration,
    DiagnosticInfo? Diagnostic = null);
