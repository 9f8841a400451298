using System.Collections.Immutable;
using System.IO;
using System.Numerics;

namespace Lormezo.Models.Gltf;

/// <summary>Reads the nodes and the scenes of a glTF model, and the local transform stored with a node.</summary>
internal static class GltfNodeReader
{
	/// <summary>
	/// The largest relative difference between an element of a matrix a model stores with a node, and the
	/// same element of the matrix of the translation, the rotation and the scale it decomposes into.
	/// </summary>
	/// <remarks>
	/// The difference is measured against the largest magnitude of an element of the stored matrix, and at
	/// least against <c>1</c>, so for small values the tolerance is an absolute one.
	/// </remarks>
	private const float MatrixTolerance = 1e-4f;

	/// <summary>Reads the parent node of each node; <c>-1</c> is a node with no parent.</summary>
	/// <returns>The parent of each node.</returns>
	/// <exception cref="InvalidDataException">A node is a child of another node more than once, or its own child; a child index is out of range.</exception>
	public static int[] ReadParents(GltfNodeDto[] nodes)
	{
		var parents = new int[nodes.Length];
		Array.Fill(parents, -1);
		for (int parent = 0; parent < nodes.Length; parent++)
		{
			foreach (int child in nodes[parent].Children ?? [])
			{
				if (child < 0 || child >= nodes.Length)
				{
					throw new InvalidDataException($"nodes[{parent}]: child {child} is out of range.");
				}

				// The parent check catches a child listed under two parents, and also the same
				// child listed twice under one parent.
				if (parents[child] != -1 || child == parent)
				{
					throw new InvalidDataException($"nodes[{child}] has more than one parent, or is its own child.");
				}

				parents[child] = parent;
			}
		}

		return parents;
	}

	/// <summary>Reads the order of the nodes, with each node before its children.</summary>
	/// <returns>The order of the nodes, first to last.</returns>
	/// <exception cref="InvalidDataException">The hierarchy has a cycle, and so includes a node none of whose ancestors is a root.</exception>
	public static ImmutableArray<int> ReadParentFirstOrder(GltfNodeDto[] nodes, int[] parents)
	{
		// The builder's capacity equals the node count, so MoveToImmutable only succeeds after the
		// cycle check has shown the count is exact.
		var order = ImmutableArray.CreateBuilder<int>(nodes.Length);
		var pending = new Stack<int>();
		for (int node = 0; node < nodes.Length; node++)
		{
			if (parents[node] != -1)
			{
				continue;
			}

			pending.Push(node);
			while (pending.Count > 0)
			{
				int next = pending.Pop();
				order.Add(next);
				foreach (int child in nodes[next].Children ?? [])
				{
					// Children go onto a stack, so siblings are visited in reverse order; every
					// parent still comes before its children.
					pending.Push(child);
				}
			}
		}

		// Each node has at most one parent, so the walk from the roots reaches every node unless some nodes
		// form a closed loop, which no root reaches.
		if (order.Count != nodes.Length)
		{
			throw new InvalidDataException("The node hierarchy has a cycle.");
		}

		return order.MoveToImmutable();
	}

	/// <summary>Reads the nodes of a model, with their parents.</summary>
	/// <returns>The nodes, with their parents.</returns>
	/// <exception cref="InvalidDataException">A mesh or skin index is out of range, or a node with a skin has no mesh.</exception>
	public static ImmutableArray<ModelNode> ReadNodes(GltfRootDto root, GltfNodeDto[] nodeDtos, int[] parents)
	{
		int meshCount = root.Meshes?.Length ?? 0;
		int skinCount = root.Skins?.Length ?? 0;
		var nodes = ImmutableArray.CreateBuilder<ModelNode>(nodeDtos.Length);
		for (int index = 0; index < nodeDtos.Length; index++)
		{
			var node = nodeDtos[index];
			string name = $"nodes[{index}]";
			// A mesh index is only checked here for range; the mesh itself is read later.
			if (node.Mesh is { } mesh && (mesh < 0 || mesh >= meshCount))
			{
				throw new InvalidDataException($"{name}: mesh {mesh} is out of range.");
			}

			if (node.Skin is { } skin && (skin < 0 || skin >= skinCount))
			{
				throw new InvalidDataException($"{name}: skin {skin} is out of range.");
			}

			if (node.Skin is not null && node.Mesh is null)
			{
				throw new InvalidDataException(name + ": a node with a skin needs a mesh.");
			}

			int? parent = parents[index] == -1 ? null : parents[index];
			// The child list is copied, so the immutable node does not share the array that was
			// deserialized.
			nodes.Add(new ModelNode(node.Name ?? "", parent, (node.Children ?? []).ToArray().ToImmutableArray(), ReadTransform(node, name), node.Mesh, node.Skin));
		}

		return nodes.MoveToImmutable();
	}

	/// <summary>Reads the local transform of a node: its matrix, or its translation, rotation and scale.</summary>
	private static NodeTransform ReadTransform(GltfNodeDto node, string name)
	{
		if (node.Matrix is { } matrix)
		{
			if (node.Translation is not null || node.Rotation is not null || node.Scale is not null)
			{
				throw new InvalidDataException(name + ": a node with a matrix cannot also have translation, rotation or scale.");
			}

			if (matrix.Length != 16)
			{
				throw new InvalidDataException($"{name}: matrix has {matrix.Length} values instead of 16.");
			}

			var value = GltfValues.ReadMatrix(matrix, 0, name, "matrix");
			// Decompose can succeed on a matrix with shear and return the closest fit, so the
			// result is rebuilt and compared with the original below.
			if (!Matrix4x4.Decompose(value, out var scale, out var rotation, out var translation))
			{
				throw new InvalidDataException(name + ": matrix cannot be decomposed into translation, rotation and scale.");
			}

			// The rotation is normalized, so rounding in Decompose does not leave a quaternion
			// that is slightly off unit length.
			var decomposed = new NodeTransform(translation, Quaternion.Normalize(rotation), scale);
			// For example, with a translation of 1000 the scale is 1000, so an element may differ
			// by up to 0.1.
			if (!AreClose(decomposed.ToMatrix(), value, MatrixTolerance))
			{
				throw new InvalidDataException(name + ": matrix has shear or perspective, which cannot be decomposed into translation, rotation and scale.");
			}

			return decomposed;
		}

		var translationVector = node.Translation is { } translationValues ? ReadVector3(translationValues, name, "translation") : Vector3.Zero;
		var scaleVector = node.Scale is { } scaleValues ? ReadVector3(scaleValues, name, "scale") : Vector3.One;
		var rotationQuaternion = Quaternion.Identity;
		if (node.Rotation is { } rotationValues)
		{
			if (rotationValues.Length != 4)
			{
				throw new InvalidDataException($"{name}: rotation has {rotationValues.Length} values instead of 4.");
			}

			// The rotation must be finite and nonzero; any other length is scaled to unit length.
			rotationQuaternion = GltfValues.NormalizeRotation(new Vector4(rotationValues[0], rotationValues[1], rotationValues[2], rotationValues[3]), name);
		}

		return new NodeTransform(translationVector, rotationQuaternion, scaleVector);
	}

	/// <summary>Reads the scenes of a model, with the meshes each of them draws.</summary>
	/// <returns>The scenes.</returns>
	/// <exception cref="InvalidDataException">A scene lists an out-of-range node, or a node that is not a root of it.</exception>
	public static ImmutableArray<ModelScene> ReadScenes(GltfSceneDto[] sceneDtos, ImmutableArray<ModelNode> nodes, int[] parents, AccessorReader accessors)
	{
		var scenes = ImmutableArray.CreateBuilder<ModelScene>(sceneDtos.Length);
		for (int index = 0; index < sceneDtos.Length; index++)
		{
			int[] roots = sceneDtos[index].Nodes ?? [];
			foreach (int root in roots)
			{
				if (root < 0 || root >= parents.Length)
				{
					throw new InvalidDataException($"scenes[{index}]: node {root} is out of range.");
				}

				if (parents[root] != -1)
				{
					throw new InvalidDataException($"scenes[{index}]: node {root} is a root of the scene but has a parent.");
				}
			}

			scenes.Add(new ModelScene(sceneDtos[index].Name ?? "", roots.ToArray().ToImmutableArray(), CollectMeshNodes(nodes, roots, $"scenes[{index}]", accessors)));
		}

		return scenes.MoveToImmutable();
	}

	/// <summary>Collects the nodes a scene draws: the nodes with a mesh, from its roots and their children.</summary>
	/// <returns>The nodes with a mesh, in the order the scene draws them.</returns>
	private static ImmutableArray<int> CollectMeshNodes(ImmutableArray<ModelNode> nodes, int[] roots, string name, AccessorReader accessors)
	{
		var meshNodes = ImmutableArray.CreateBuilder<int>();
		var pending = new Stack<int>(roots);
		while (pending.Count > 0)
		{
			// Every node the walk visits is charged against the work budget of the file.
			accessors.Charge(4, name);
			int node = pending.Pop();
			// ReadScenes has checked the roots, and ReadParents has checked every child, so these
			// indices are in range; with no cycles each node is visited once per scene.
			if (nodes[node].Mesh is not null)
			{
				meshNodes.Add(node);
			}

			foreach (int child in nodes[node].Children)
			{
				pending.Push(child);
			}
		}

		return meshNodes.ToImmutable();
	}

	/// <summary>Reads a vector from a file, which must be three finite numbers.</summary>
	/// <returns>The vector.</returns>
	private static Vector3 ReadVector3(float[] values, string name, string property)
	{
		if (values.Length != 3 || !values.All(float.IsFinite))
		{
			throw new InvalidDataException(name + ": " + property + " must be 3 finite numbers.");
		}

		return new Vector3(values[0], values[1], values[2]);
	}

	/// <summary>Whether every element of two matrices is within a relative tolerance of the other's.</summary>
	/// <remarks>The tolerance is scaled by the largest magnitude of an element of <paramref name="b"/>, and by at least one.</remarks>
	private static bool AreClose(Matrix4x4 a, Matrix4x4 b, float tolerance)
	{
		var difference = a - b;
		float scale = 1;
		for (int row = 0; row < 4; row++)
		{
			for (int column = 0; column < 4; column++)
			{
				// The scale starts at 1, so a matrix whose elements are all small is compared
				// against an absolute tolerance rather than one close to zero.
				scale = MathF.Max(scale, MathF.Abs(b[row, column]));
			}
		}

		for (int row = 0; row < 4; row++)
		{
			for (int column = 0; column < 4; column++)
			{
				if (MathF.Abs(difference[row, column]) > tolerance * scale)
				{
					return false;
				}
			}
		}

		return true;
	}
}
