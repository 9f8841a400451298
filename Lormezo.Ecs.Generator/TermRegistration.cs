/*
 * A method name and component name pair, compared by value.
 */
namespace Lormezo.Ecs.Generator;

internal readonly record struct TermRegistration(string Method, string Component);
