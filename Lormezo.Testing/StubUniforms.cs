using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Lormezo.Testing;

/// <summary>
/// The bytes pushed across the four uniform slots.
///
/// An immutable snapshot, one per <see cref="StubDraw"/>, so what a draw recorded
/// is not changed by a later push through its command buffer.
/// </summary>
internal sealed class StubUniforms
{
	/// <summary>
	/// Uniform slots run from 0 to 3; With and Read throw for 4 or more, and Contains returns
	/// false.
	/// </summary>
	private const int SlotCount = 4;

	/// <summary>The snapshot with nothing pushed to any slot.</summary>
	public static readonly StubUniforms Empty = new StubUniforms(new byte[SlotCount][]);

	private readonly byte[][] _slots;

	private StubUniforms(byte[][] slots)
	{
		_slots = slots;
	}

	/// <summary>Returns a snapshot with <paramref name="data"/> in <paramref name="slot"/>.</summary>
	public StubUniforms With(uint slot, ReadOnlySpan<byte> data)
	{
		ArgumentOutOfRangeException.ThrowIfGreaterThanOrEqual(slot, (uint)SlotCount);

		// A shallow clone is enough: slot arrays are never written after creation, only replaced.
		var slots = (byte[][])_slots.Clone();
		// The bytes are copied, so a caller reusing its buffer cannot change the snapshot.
		slots[slot] = data.ToArray();
		return new StubUniforms(slots);
	}

	/// <summary>Returns true when something was pushed to <paramref name="slot"/>.</summary>
	public bool Contains(uint slot) => slot < (uint)SlotCount && _slots[slot] != null;

	/// <summary>
	/// Reads the block pushed to <paramref name="slot"/> as <typeparamref name="T"/>.
	/// </summary>
	public T Read<T>(uint slot, string stage)
		where T : unmanaged
	{
		ArgumentOutOfRangeException.ThrowIfGreaterThanOrEqual(slot, (uint)SlotCount);

		byte[]? data = _slots[slot];
		if (data == null)
		{
			throw new InvalidOperationException($"Nothing was pushed to {stage} uniform slot {slot}.");
		}

		// An exact size match is required; a 12-byte push read as a 16-byte struct throws instead
		// of reading past or short.
		if (data.Length != Unsafe.SizeOf<T>())
		{
			throw new InvalidOperationException(
				$"{stage} uniform slot {slot} holds {data.Length} bytes, " +
				$"but {typeof(T).Name} has {Unsafe.SizeOf<T>()}.");
		}

		return MemoryMarshal.Read<T>(data);
	}
}
