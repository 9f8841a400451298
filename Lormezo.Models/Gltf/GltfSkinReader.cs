using System.Collections.Immutable;
using System.IO;
using System.Numerics;
using System.Runtime.CompilerServices;

namespace Lormezo.Models.Gltf;

/// <summary>Reads the joints and inverse bind matrices of the skins of a glTF model.</summary>
internal static class GltfSkinReader
{
	/// <summary>
	/// The largest difference between an element of an inverse bind matrix that is not affine and the
	/// element of an affine one: the fourth row of an affine matrix is <c>0 0 0 1</c>.
	/// </summary>
	private const float AffineTolerance = 1e-5f;

	/// <summary>Reads the skins of a model.</summary>
	/// <returns>The skins, in the order the file lists them.</returns>
	/// <exception cref="InvalidDataException">A skin has no joints, a joint index is out of range or listed twice, a skeleton index is out of range, or an inverse bind matrix is not affine.</exception>
	public static ImmutableArray<ModelSkin> ReadSkins(GltfSkinDto[] skinDtos, int nodeCount, AccessorReader accessors)
	{
		var skins = ImmutableArray.CreateBuilder<ModelSkin>(skinDtos.Length);
		for (int index = 0; index < skinDtos.Length; index++)
		{
			var skin = skinDtos[index];
			string name = $"skins[{index}]";
			var joints = skin.Joints ?? [];
			if (joints.Length == 0)
			{
				throw new InvalidDataException(name + ": joints is empty.");
			}

			var seen = new HashSet<int>();
			foreach (int joint in joints)
			{
				if (joint < 0 || joint >= nodeCount)
				{
					throw new InvalidDataException($"{name}: joint {joint} is out of range.");
				}

				// HashSet.Add returns false for a joint that is already present, which is how a
				// repeat is found.
				if (!seen.Add(joint))
				{
					throw new InvalidDataException($"{name}: joint {joint} is listed twice.");
				}
			}

			if (skin.Skeleton is { } skeleton && (skeleton < 0 || skeleton >= nodeCount))
			{
				throw new InvalidDataException($"{name}: skeleton {skeleton} is out of range.");
			}

			// The matrices of each skin are charged against the work budget of the file.
			accessors.Charge((long)joints.Length * System.Runtime.CompilerServices.Unsafe.SizeOf<Matrix4x4>(), name);
			var matrices = ImmutableArray.CreateBuilder<Matrix4x4>(joints.Length);
			if (skin.InverseBindMatrices is { } accessor)
			{
				var values = accessors.ReadFloats(accessor, AccessorUse.InverseBindMatrices);
				// Any extra matrices in the accessor are ignored; each joint takes the matrix at
				// its own index, times 16 floats.
				if (values.Length / 16 < joints.Length)
				{
					throw new InvalidDataException($"{name}: inverseBindMatrices has {values.Length / 16} matrices for {joints.Length} joints.");
				}

				for (int joint = 0; joint < joints.Length; joint++)
				{
					var matrix = GltfValues.ReadMatrix(values, joint * 16, name, $"inverseBindMatrices[{joint}]");
					// The Matrix4x4 is built in column-major order, so M14, M24 and M34 hold the
					// last row of the glTF matrix.
					if (MathF.Abs(matrix.M14) > AffineTolerance || MathF.Abs(matrix.M24) > AffineTolerance || MathF.Abs(matrix.M34) > AffineTolerance || MathF.Abs(matrix.M44 - 1) > AffineTolerance)
					{
						throw new InvalidDataException($"{name}: inverseBindMatrices[{joint}] is not affine.");
					}

					matrices.Add(matrix);
				}
			}
			else
			{
				// A skin with no inverse bind matrices uses the identity for each joint.
				for (int joint = 0; joint < joints.Length; joint++)
				{
					matrices.Add(Matrix4x4.Identity);
				}
			}

			skins.Add(new ModelSkin(skin.Name ?? "", joints.ToArray().ToImmutableArray(), matrices.MoveToImmutable(), skin.Skeleton));
		}

		return skins.MoveToImmutable();
	}
}
