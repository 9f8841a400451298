/*
 * Turns the parsed glTF root into engine material records, then gathers the encoded image bytes
 * those records point at. ReadMaterials must run first. It validates each base color texture chain
 * (material, texture, image index, optional sampler) and stores only the resolved image index.
 * ReadImages later uses that index without checking its range again. ReadImages reads each
 * referenced image once from its buffer view, checks its header, and caps the total pixel count
 * over distinct byte ranges.
 */
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Runtime.InteropServices;

using Lormezo.Gpu;

namespace Lormezo.Models.Gltf;

/// <summary>The materials, textures, samplers and images of the file.</summary>
internal static class GltfMaterialReader
{
    // --- Materials --------------------------------------------------------

    /// <summary>Reads the materials, keeping only the textures of the base color.</summary>
    public static ImmutableArray<MaterialData> ReadMaterials(GltfRootDto root)
    {
        // Absent arrays become empty, so a file with no materials gives an empty result, and any
        // texture or sampler index then fails the range checks.
        GltfMaterialDto[] materials = root.Materials ?? [];
        GltfTextureDto[] textures = root.Textures ?? [];
        GltfSamplerDto[] samplers = root.Samplers ?? [];
        // Only the count of images is needed here; their contents are read in ReadImages.
        int imageCount = root.Images?.Length ?? 0;

        // The capacity equals the material count, which MoveToImmutable at the end requires, so
        // every material must add exactly one entry.
        ImmutableArray<MaterialData>.Builder builder = ImmutableArray.CreateBuilder<MaterialData>(materials.Length);
        for (int materialIndex = 0; materialIndex < materials.Length; materialIndex++)
        {
            GltfMaterialDto material = materials[materialIndex];
            // Prefix for error messages, e.g. "materials[2]", so a failure names the material by
            // position.
            string name = $"materials[{materialIndex}]";

            // The base color multiplies the texel; opaque white gives the normal color.
            LinearColor baseColorFactor = new(1f, 1f, 1f, 1f);
            float[]? factor = material.PbrMetallicRoughness?.BaseColorFactor;
            if (factor != null)
            {
                // Comparisons with NaN are false, so NaN components are refused along with values
                // outside 0..1 and factors of 3 or 5 numbers.
                if (factor.Length != 4 || !factor.All(value => value >= 0 && value <= 1))
                {
                    throw new InvalidDataException($"{name}: baseColorFactor must be 4 numbers between 0 and 1.");
                }
                baseColorFactor = new LinearColor(factor[0], factor[1], factor[2], factor[3]);
            }

            int? baseColorImage = null;
            // The default is kept when there is no base color texture or when the texture names no
            // sampler.
            SamplerConfig sampler = GltfSamplers.Default;
            GltfTextureInfoDto? info = material.PbrMetallicRoughness?.BaseColorTexture;
            if (info != null)
            {
                // Checks run in the order material, texture, image, sampler, so the first bad link
                // in the chain is the one reported.
                if (info.Index is not int textureIndex)
                {
                    throw new InvalidDataException($"{name}: baseColorTexture.index is missing.");
                }
                if (textureIndex < 0 || textureIndex >= textures.Length)
                {
                    throw new InvalidDataException($"{name}: texture {textureIndex} is out of range.");
                }
                // A missing texCoord counts as set 0; any other set is refused because the mesh
                // reader builds vertices from TEXCOORD_0 only.
                if ((info.TexCoord ?? 0) != 0)
                {
                    throw new NotSupportedException($"{name}: baseColorTexture uses TEXCOORD_{info.TexCoord}; only TEXCOORD_0 is supported.");
                }
                GltfTextureDto texture = textures[textureIndex];
                if (texture.Source is not int imageIndex)
                {
                    throw new NotSupportedException($"textures[{textureIndex}] has no source; textures defined only by extensions are not supported.");
                }
                // Checked against the image count so that ReadImages can index its images array
                // without another range check.
                if (imageIndex < 0 || imageIndex >= imageCount)
                {
                    throw new InvalidDataException($"textures[{textureIndex}]: source {imageIndex} is out of range.");
                }
                if (texture.Sampler is int samplerIndex)
                {
                    if (samplerIndex < 0 || samplerIndex >= samplers.Length)
                    {
                        throw new InvalidDataException($"textures[{textureIndex}]: sampler {samplerIndex} is out of range.");
                    }
                    // The sampler's position string is passed along to label errors raised while
                    // converting it.
                    sampler = GltfSamplers.ToSamplerConfig(samplers[samplerIndex], $"samplers[{samplerIndex}]");
                }
                baseColorImage = imageIndex;
            }

            // A missing alphaMode means opaque; any other string is an error, not a fallback.
            AlphaMode alphaMode = material.AlphaMode switch
            {
                null or "OPAQUE" => AlphaMode.Opaque,
                "MASK" => AlphaMode.Mask,
                "BLEND" => AlphaMode.Blend,
                _ => throw new InvalidDataException($"{name}: alphaMode '{material.AlphaMode}' is not OPAQUE, MASK or BLEND.")
            };

            float alphaCutoff = material.AlphaCutoff ?? 0.5f;
            // Only non-finite and negative cutoffs are refused; there is no upper limit, and a
            // material that is not MASK still carries the value, 0.5 by default.
            if (!float.IsFinite(alphaCutoff) || alphaCutoff < 0)
            {
                throw new InvalidDataException($"{name}: alphaCutoff {alphaCutoff} is out of range.");
            }

            // A missing name becomes the empty string and a missing doubleSided becomes false.
            builder.Add(new MaterialData(material.Name ?? "", baseColorFactor, baseColorImage, sampler, alphaMode, alphaCutoff, material.DoubleSided ?? false));
        }

        return builder.MoveToImmutable();
    }

    // --- Images -----------------------------------------------------------

    /// <summary>Reads the images that the base colors of the <paramref name="materials"/> use.</summary>
    public static ImmutableArray<ReadOnlyMemory<byte>> ReadImages(GltfRootDto root, ImmutableArray<MaterialData> materials, AccessorReader accessors)
    {
        GltfImageDto[] images = root.Images ?? [];
        // One slot per image, in file order; slots for images that no material uses stay empty in
        // the result.
        var bytes = new ReadOnlyMemory<byte>[images.Length];
        // ReadOnlyMemory equality compares the underlying object, start and length, so two images
        // over the same bytes count their pixels once.
        var distinct = new HashSet<ReadOnlyMemory<byte>>();
        long pixels = 0;
        foreach (MaterialData material in materials)
        {
            // A non-empty slot means an earlier material already read this image, so each image is
            // read and checked only once.
            if (material.BaseColorImage is not int imageIndex || !bytes[imageIndex].IsEmpty)
            {
                continue;
            }
            GltfImageDto image = images[imageIndex];
            if (image.Uri != null)
            {
                throw new NotSupportedException($"images[{imageIndex}] has a uri; external and data URI images are not supported.");
            }
            if (image.BufferView is not int bufferView)
            {
                throw new InvalidDataException($"images[{imageIndex}] has neither a uri nor a bufferView.");
            }
            if (image.MimeType is not ("image/png" or "image/jpeg"))
            {
                throw new NotSupportedException($"images[{imageIndex}]: mimeType '{image.MimeType}' is not supported; only image/png and image/jpeg are.");
            }
            // The out value of GetBufferView is not needed here.
            ReadOnlyMemory<byte> data = accessors.GetBufferView(bufferView, out _);
            // The header check yields the width and height, and the position string labels its
            // errors.
            var (width, height) = ImageHeader.Check(data.Span, image.MimeType, $"images[{imageIndex}]");
            if (distinct.Add(data))
            {
                // The sum is kept in a long so that large sizes, e.g. 50000 × 50000 = 2.5e9, do
                // not overflow before the comparison with the limit.
                pixels += (long)width * height;
                if (pixels > ImageHeader.MaxTotalPixels)
                {
                    throw new InvalidDataException($"images[{imageIndex}]: the images together have more than {ImageHeader.MaxTotalPixels} pixels.");
                }
            }
            bytes[imageIndex] = data;
        }
        // Copies the slots into an immutable array whose indices match the file's image indices.
        return [.. bytes];
    }
}
