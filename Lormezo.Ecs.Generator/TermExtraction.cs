/*
 * Pairs extracted term registrations with an optional diagnostic, compared element by element.
 */
using Lormezo.DependencyInjection.Generator;

namespace Lormezo.Ecs.Generator;

internal readonly record struct TermExtraction(EquatableArray<TermRegistration> Registrations,
    DiagnosticInfo? Diagnostic = null);
