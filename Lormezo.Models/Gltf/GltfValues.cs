using System.IO;
using System.Numerics;

namespace Lormezo.Models.Gltf;

/// <summary>Converts the numbers a glTF file stores into the values and checks of the model.</summary>
internal static class GltfValues
{
	/// <summary>The shortest vector or quaternion that is normalised without losing its direction.</summary>
	public const float MinimumLength = 1e-12f;

	/// <summary>Reads a rotation a file stores, and checks it.</summary>
	/// <returns>The unit quaternion the rotation is closest to.</returns>
	/// <exception cref="InvalidDataException">The rotation has zero length or a value that is not finite.</exception>
	public static Quaternion NormalizeRotation(Vector4 value, string name)
	{
		if (!float.IsFinite(value.X) || !float.IsFinite(value.Y) || !float.IsFinite(value.Z) || !float.IsFinite(value.W))
		{
			throw new InvalidDataException(name + ": a rotation is not finite.");
		}

		var normalized = Normalize(value, name, "a rotation");
		return new Quaternion(normalized.X, normalized.Y, normalized.Z, normalized.W);
	}

	/// <summary>Reads a vector of four numbers, and checks it.</summary>
	/// <returns>The unit vector in the direction of <paramref name="value"/>.</returns>
	/// <exception cref="InvalidDataException">The vector has zero length.</exception>
	public static Vector4 Normalize(Vector4 value, string name, string what)
	{
		// The squares and the sum are computed in double precision, so that the length of a vector of
		// single-precision components cannot overflow to infinity.
		double length = Math.Sqrt((double)value.X * value.X + (double)value.Y * value.Y + (double)value.Z * value.Z + (double)value.W * value.W);
		// The vector is normalized in double precision before the narrowing casts, so every
		// component of the result is at most 1 in magnitude.
		if (length < MinimumLength)
		{
			throw new InvalidDataException(name + ": " + what + " has zero length.");
		}

		return new Vector4((float)(value.X / length), (float)(value.Y / length), (float)(value.Z / length), (float)(value.W / length));
	}

	/// <summary>Reads a four by four matrix a glTF file stores as sixteen values in column-major order.</summary>
	/// <returns>The matrix.</returns>
	/// <exception cref="InvalidDataException">There are fewer than sixteen values in <paramref name="values"/> from <paramref name="offset"/>, or a value is not finite.</exception>
	public static Matrix4x4 ReadMatrix(float[] values, int offset, string name, string property)
	{
		// The check is written as a subtraction, so offset + 16 is never computed and cannot
		// overflow.
		if (values.Length - offset < 16)
		{
			throw new InvalidDataException(name + ": " + property + " has fewer than 16 values.");
		}

		for (int index = 0; index < 16; index++)
		{
			if (!float.IsFinite(values[offset + index]))
			{
				throw new InvalidDataException(name + ": " + property + " has a value that is not finite.");
			}
		}

		// Reading the values in row order into Matrix4x4 gives the transpose of the glTF
		// column-major matrix, which matches the row-vector convention of System.Numerics.
		return new Matrix4x4(
			values[offset], values[offset + 1], values[offset + 2], values[offset + 3],
			values[offset + 4], values[offset + 5], values[offset + 6], values[offset + 7],
			values[offset + 8], values[offset + 9], values[offset + 10], values[offset + 11],
			values[offset + 12], values[offset + 13], values[offset + 14], values[offset + 15]);
	}
}
