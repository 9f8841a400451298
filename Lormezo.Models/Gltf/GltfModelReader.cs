using System.Collections.Immutable;
using System.IO;
using System.Text.Json;

namespace Lormezo.Models.Gltf;

/// <summary>Reads a glTF 2.0 file, as a glTF binary (GLB) or an embedded glTF JSON, into a <see cref="ModelData" />.</summary>
/// <remarks>
/// <para>A glTF file can name an external buffer: the reader does not load it, and reports such a file as not supported.</para>
/// </remarks>
internal static class GltfModelReader
{
	/// <summary>
	/// Reads the glTF 2.0 file stored in <c>file</c>.
	/// </summary>
	/// <param name="file">The file to read. Its memory is read; it is not copied.</param>
	/// <returns>The decoded model.</returns>
	/// <exception cref="InvalidDataException">The file is not a valid glTF 2.0 file.</exception>
	/// <exception cref="NotSupportedException">
	/// The file uses a glTF feature that this reader does not support, such as an external buffer or a
	/// required extension.
	/// </exception>
	public static ModelData Read(ReadOnlyMemory<byte> file)
	{
		// A size or offset large enough to overflow while it is checked is reported as malformed.
		try
		{
			return ReadChecked(file);
		}
		catch (OverflowException exception)
		{
			throw new InvalidDataException("A size or offset in the file is too large.", exception);
		}
	}

	/// <summary>Reads a file whose sizes and offsets can be checked without overflow.</summary>
	/// <returns>The decoded model.</returns>
	private static ModelData ReadChecked(ReadOnlyMemory<byte> file)
	{
		// The GLB reader also accepts a plain JSON file, in which case the binary chunk is null.
		GlbChunks chunks = GlbReader.Read(file);
		GltfRootDto root = Deserialize(chunks.Json);

		// Null elements are rejected first, so every later reader can index these arrays without
		// checking for null.
		CheckElements(root);
		CheckAsset(root.Asset);

		string[]? required = root.ExtensionsRequired;
		if (required is { Length: > 0 })
		{
			throw new NotSupportedException("The file requires the extensions " + string.Join(", ", required) + ", which are not supported.");
		}

		// The buffer is read before any accessor, since every accessor reads its bytes from this
		// one slice.
		var buffer = GetBuffer(root, chunks.Binary);
		var accessors = new AccessorReader(root, buffer, file.Length);
		var nodeDtos = root.Nodes ?? [];
		// Parents are read before the order and the nodes, and the order step relies on each node
		// having at most one parent; without that check a node listed twice would be visited
		// twice.
		var parents = GltfNodeReader.ReadParents(nodeDtos);
		ImmutableArray<int> order = GltfNodeReader.ReadParentFirstOrder(nodeDtos, parents);
		var nodes = GltfNodeReader.ReadNodes(root, nodeDtos, parents);
		// Scenes are read after the nodes, so their walk can follow child lists whose indices
		// ReadParents has already checked and that have no cycle.
		var scenes = GltfNodeReader.ReadScenes(root.Scenes ?? [], nodes, parents, accessors);

		int? scene = root.Scene;
		// A scene index is optional; when it is absent the file names no default scene, and an
		// empty scene list is valid.
		if (scene is { } sceneIndex && (sceneIndex < 0 || sceneIndex >= scenes.Length))
		{
			throw new InvalidDataException($"scene {sceneIndex} is out of range; the file has {scenes.Length} scenes.");
		}

		var skins = GltfSkinReader.ReadSkins(root.Skins ?? [], nodeDtos.Length, accessors);
		var meshes = GltfMeshReader.ReadMeshes(root, accessors);
		// Meshes and skins must both be read before this check, which indexes each of them by a
		// node's index.
		CheckSkinnedNodes(nodes, meshes, skins);

		var materials = GltfMaterialReader.ReadMaterials(root);
		var images = GltfMaterialReader.ReadImages(root, materials, accessors);
		var animations = GltfAnimationReader.ReadAnimations(root.Animations ?? [], nodeDtos, nodes, accessors);
		return new ModelData(nodes, order, scenes, scene, meshes, materials, images, skins, animations);
	}

	/// <summary>Deserializes the glTF JSON.</summary>
	/// <returns>The decoded file.</returns>
	private static GltfRootDto Deserialize(ReadOnlyMemory<byte> json)
	{
		try
		{
			return JsonSerializer.Deserialize(json.Span, GltfJsonContext.Default.GltfRootDto)
				?? throw new InvalidDataException("The JSON chunk is null.");
		}
		catch (JsonException exception)
		{
			throw new InvalidDataException("The JSON chunk is not valid glTF JSON: " + exception.Message, exception);
		}
	}

	/// <summary>Reports the first null element of any of the arrays of objects.</summary>
	private static void CheckElements(GltfRootDto root)
	{
		CheckElements(root.Scenes, "scenes");
		CheckElements(root.Nodes, "nodes");
		CheckElements(root.Meshes, "meshes");
		CheckElements(root.Skins, "skins");
		CheckElements(root.Animations, "animations");
		CheckElements(root.Materials, "materials");
		CheckElements(root.Textures, "textures");
		CheckElements(root.Images, "images");
		CheckElements(root.Samplers, "samplers");
		CheckElements(root.Accessors, "accessors");
		CheckElements(root.BufferViews, "bufferViews");
		CheckElements(root.Buffers, "buffers");

		for (int mesh = 0; mesh < (root.Meshes?.Length ?? 0); mesh++)
		{
			CheckElements(root.Meshes![mesh].Primitives, $"meshes[{mesh}].primitives");
		}

		for (int animation = 0; animation < (root.Animations?.Length ?? 0); animation++)
		{
			CheckElements(root.Animations![animation].Channels, $"animations[{animation}].channels");
			CheckElements(root.Animations![animation].Samplers, $"animations[{animation}].samplers");
		}
	}

	/// <summary>Reports the first null element of an array of objects.</summary>
	private static void CheckElements<T>(T[]? elements, string name) where T : class
	{
		// IndexOf returns -1 when no element is null, so a missing array and an array with no null
		// both pass.
		int bad = elements is null ? -1 : System.Array.IndexOf(elements, null!);
		if (bad >= 0)
		{
			throw new InvalidDataException($"{name}[{bad}] is null.");
		}
	}

	/// <summary>Checks the asset of the file, and its versions.</summary>
	/// <exception cref="InvalidDataException">The file has no asset or no glTF 2.x version.</exception>
	/// <exception cref="NotSupportedException">The file is not a glTF 2.x file, or needs a later version of glTF.</exception>
	private static void CheckAsset(GltfAssetDto? asset)
	{
		string? version = asset?.Version;
		if (version is null)
		{
			throw new InvalidDataException("asset.version is missing.");
		}

		Version parsedVersion = ParseVersion(version, "asset.version");
		if (parsedVersion.Major != 2)
		{
			throw new NotSupportedException("asset.version is " + version + "; only glTF 2.x is supported.");
		}

		string? minVersion = asset!.MinVersion;
		if (minVersion is not null)
		{
			Version parsedMinVersion = ParseVersion(minVersion, "asset.minVersion");
			// Version compares major first and then minor, so 2.1 is greater than 2.0 and less
			// than 3.0.
			if (parsedMinVersion > parsedVersion)
			{
				throw new InvalidDataException($"asset.minVersion {minVersion} is greater than asset.version {version}.");
			}

			// A file may be 2.5, but if its minVersion is 2.1 or later then it cannot be read by a
			// 2.0 reader.
			if (parsedMinVersion > new Version(2, 0))
			{
				throw new NotSupportedException("asset.minVersion is " + minVersion + "; only files readable by glTF 2.0 are supported.");
			}
		}
	}

	/// <summary>Reads a version number of the form major.minor.</summary>
	/// <returns>The version.</returns>
	/// <exception cref="InvalidDataException">The text is not a version number.</exception>
	private static Version ParseVersion(string text, string name)
	{
		string[] parts = text.Split('.');
		// Both parts must be present: "2" and "2.0.1" are rejected, and so is "2.-1".
		if (parts.Length != 2 || !int.TryParse(parts[0], out int major) || !int.TryParse(parts[1], out int minor) || major < 0 || minor < 0)
		{
			throw new InvalidDataException(name + " '" + text + "' is not of the form major.minor.");
		}

		return new Version(major, minor);
	}

	/// <summary>Gets the buffer of the file: its buffer, if it has one, or an empty buffer.</summary>
	/// <returns>The buffer's bytes; empty if the file has no binary data.</returns>
	/// <remarks>The buffer of the file is its binary chunk; an external buffer is not loaded.</remarks>
	private static ReadOnlyMemory<byte> GetBuffer(GltfRootDto root, ReadOnlyMemory<byte>? binaryChunk)
	{
		var buffers = root.Buffers ?? [];
		if (buffers.Length == 0)
		{
			return ReadOnlyMemory<byte>.Empty;
		}

		if (buffers.Length > 1)
		{
			throw new NotSupportedException($"The file has {buffers.Length} buffers; only the GLB binary chunk is supported.");
		}

		var buffer = buffers[0];
		if (buffer.Uri is not null)
		{
			throw new NotSupportedException("buffers[0] has a uri; external and data URI buffers are not supported.");
		}

		// The length is a number read from the file, and is checked before its memory is sliced.
		if (buffer.ByteLength is not { } length)
		{
			throw new InvalidDataException("buffers[0]: byteLength is missing.");
		}

		// A zero length is rejected as well as a negative one, because a buffer that exists must
		// hold at least one byte.
		if (length < 1)
		{
			throw new InvalidDataException($"buffers[0]: byteLength {length} is out of range.");
		}

		if (binaryChunk is not { } data)
		{
			throw new InvalidDataException("buffers[0] refers to the GLB binary chunk, but the file has none.");
		}

		if (data.Length < length)
		{
			throw new InvalidDataException($"buffers[0] is {length} bytes, but the binary chunk has only {data.Length}.");
		}

		// The chunk may be longer than byteLength, by up to the GLB padding, and only the declared
		// bytes are exposed.
		return data.Slice(0, checked((int)length));
	}

	/// <summary>Checks that the vertices of a skinned node carry joints.</summary>
	/// <exception cref="InvalidDataException">A skinned node has a mesh with no JOINTS_0 and WEIGHTS_0, or with a joint its skin does not have.</exception>
	private static void CheckSkinnedNodes(ImmutableArray<ModelNode> nodes, ImmutableArray<MeshData> meshes, ImmutableArray<ModelSkin> skins)
	{
		for (int nodeIndex = 0; nodeIndex < nodes.Length; nodeIndex++)
		{
			var node = nodes[nodeIndex];
			// Nodes without a skin, or without a mesh, have nothing to check; ReadNodes has
			// already rejected a skin with no mesh.
			if (node?.Skin is not { } skinIndex || node.Mesh is not { } meshIndex)
			{
				continue;
			}

			foreach (var primitive in meshes[meshIndex].Primitives)
			{
				if (primitive.Skin is null)
				{
					throw new InvalidDataException($"nodes[{nodeIndex}]: has skin {skinIndex}, but a primitive of mesh {meshIndex} has no JOINTS_0 and WEIGHTS_0.");
				}

				// MaxJoint is the largest joint index the primitive's vertices use; joint N
				// requires at least N + 1 joints, so with 4 joints the largest valid value is 3.
				if (primitive.MaxJoint >= skins[skinIndex].Joints.Length)
				{
					throw new InvalidDataException($"nodes[{nodeIndex}]: mesh {meshIndex} uses joint {primitive.MaxJoint}, but skin {skinIndex} has {skins[skinIndex].Joints.Length} joints.");
				}
			}
		}
	}
}
