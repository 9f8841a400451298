/*
 * Pairs a texture with the sampler settings used to read it.
 */
using Lormezo.Gpu;

namespace Lormezo.Models;

public sealed record ModelTexture(Texture Texture, SamplerConfig Sampler);
