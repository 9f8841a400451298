/*
 * Holds a diagnostic's id, message, file and span as plain values.
 */
namespace Lormezo.Ecs.Generator;

internal readonly record struct DiagnosticInfo(
    string Id,
    string Message,
    string FilePath,
    int Line,
    int Column,
    int EndLine,
    int EndColumn);
