/*
 * Enumerates the kinds of call being intercepted: singleton or transient registrations in four
 * variants each, a built callback, and enumerable service queries.
 */
namespace Lormezo.DependencyInjection.Generator;

enum InterceptionKind
{
    // Add Service Kinds
    AddSingleton,
    AddSingletonWithAlias,
    AddSingletonInstanceFactory,
    AddSingletonFactory,

    AddTransient,
    AddTransientWithAlias,
    AddTransientInstanceFactory,
    AddTransientFactory,

    OnBuilt,

    // Query Service Kinds
    GetRequiredServiceEnumerable,
    GetServiceEnumerable
}
