namespace Lormezo.DependencyInjection.Generator;

/// <summary>
/// Describes the resolution behavior for a service request: required,
/// optional, or a collection of zero or more registrations.
/// </summary>
enum ServiceResolutionKind
{
    /// <summary>
    /// Resolve the service; a matching registration must exist.
    /// </summary>
    Required = 0,

    /// <summary>
    /// Resolve the service; a matching registration may be missing.
    /// </summary>
    Optional = 1,

    /// <summary>
    /// Resolve all matching registrations of the service.
    /// </summary>
    Collection = 2,
}
