using System;
using System.Collections.Immutable;

using XdlSharp;

using Lormezo.Gpu;

namespace Lormezo.Testing;

/// <summary>
/// Slot-overwrite semantics for stub render-pass bindings, shared by the
/// sampler, vertex-storage and fragment-storage bind sites. Binding a run of
/// resources at a base slot replaces exactly the slots it names
/// (<c>slot + i</c>): later binds with different bases contribute unrelated
/// slots, and binding at a slot replaces whatever was bound there — which is the
/// contract a headless report of "which resource was bound where" must honour.
/// </summary>
internal static class StubBindings
{
    /// <summary>
    /// Example: three textures at slot 2 fill slots 2, 3 and 4; a later single bind at slot 3
    /// replaces only slot 3.
    /// </summary>
    internal static ImmutableDictionary<uint, StubSamplerBinding> BindSamplers(
        ImmutableDictionary<uint, StubSamplerBinding> bound,
        uint slot,
        ReadOnlySpan<Texture> textures,
        Sampler sampler)
    {
        for (int i = 0; i < textures.Length; i++)
        {
            // SetItem returns a new dictionary, so earlier snapshots of the bindings stay
            // unchanged.
            bound = bound.SetItem(slot + (uint)i, new StubSamplerBinding(textures[i], sampler));
        }
        return bound;
    }

    internal static ImmutableDictionary<uint, T> Bind<T>(
        ImmutableDictionary<uint, T> bound,
        uint slot,
        ReadOnlySpan<T> resources)
    {
        for (int i = 0; i < resources.Length; i++)
        {
            bound = bound.SetItem(slot + (uint)i, resources[i]);
        }
        return bound;
    }
}
