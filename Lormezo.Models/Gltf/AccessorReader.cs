/*
 * Converts glTF accessor data from a binary buffer into float or unsigned integer arrays, checking
 * the accessor, its buffer view and its buffer against the specification's range, alignment and
 * usage rules. ReadFloats and ReadIntegers follow the same path: they check a per-use cache, call
 * Resolve to validate the accessor and find its exact byte range, charge the output size against a
 * shared budget, and then decode each component little-endian. Resolve calls GetBufferView, which
 * callers can also use directly for raw view bytes. The budget is set once from the file length
 * and only goes down; Charge lets callers spend it on storage they build themselves.
 */
using System.Buffers.Binary;
using System.Numerics;

namespace Lormezo.Models.Gltf;

/// <summary>
/// Reads the data of <see cref="Gltf.GltfRootDto"/> accessors, validating the limits and alignment rules
/// of the glTF 2.0 specification. Converted values are cached, so an accessor referenced by several
/// primitives is read and validated only once.
/// </summary>
internal sealed class AccessorReader
{
    /// <summary>
    /// Accessors can share bytes or have no buffer view at all, so the converted data can be far larger
    /// than the file. The converted data may exceed the file's size by at most this factor.
    /// </summary>
    public const int ConversionBudgetFactor = 16;

    /// <summary>
    /// These are the glTF componentType codes; GetComponentSize maps each to its byte size, and any
    /// other value counts as invalid.
    /// </summary>
    public const int Byte = 5120;
    public const int UnsignedByte = 5121;
    public const int Short = 5122;
    public const int UnsignedShort = 5123;
    public const int UnsignedInt = 5125;
    public const int Float = 5126;

    private readonly GltfRootDto _root;
    private readonly ReadOnlyMemory<byte> _buffer;
    /// <summary>
    /// The cache key includes the use because Resolve's checks depend on it, so the same accessor
    /// read for a different use is validated and charged again.
    /// </summary>
    private readonly Dictionary<(int Accessor, AccessorUse Use), float[]> _floats = [];
    private readonly Dictionary<(int Accessor, AccessorUse Use), IntegerAccessorData> _integers = [];
    /// <summary>
    /// This is shared by ReadFloats, ReadIntegers and external Charge calls. Charge refuses any
    /// request larger than what is left, so the value never goes negative.
    /// </summary>
    private long _remainingBudget;

    public AccessorReader(GltfRootDto root, ReadOnlyMemory<byte> buffer, long fileLength)
    {
        _root = root;
        _buffer = buffer;
        // A file length large enough to overflow when multiplied by 16 throws OverflowException
        // here instead of wrapping.
        _remainingBudget = checked(fileLength * ConversionBudgetFactor);
    }

    /// <summary>
    /// Returns the accessor's elements as components, each normalized according to the glTF specification.
    /// </summary>
    public float[] ReadFloats(int accessorIndex, AccessorUse use)
    {
        // A cache hit returns the same array instance without charging the budget again, so
        // callers must not modify it.
        if (_floats.TryGetValue((accessorIndex, use), out var cached))
        {
            return cached;
        }

        var accessor = Resolve(accessorIndex, use);
        var values = new float[ChargeValues(accessorIndex, accessor)];
        // An accessor without a buffer view has empty Data, so the array is returned as all zeros.
        if (!accessor.Data.IsEmpty)
        {
            var source = accessor.Data.Span;
            int componentSize = GetComponentSize(accessor.ComponentType);
            for (int element = 0; element < accessor.Count; element++)
            {
                // Components are tightly packed inside an element, but elements are Stride bytes
                // apart. For example, with a 16-byte stride and 4-byte floats, element 2 component
                // 1 starts at byte 36.
                int elementOffset = element * accessor.Stride;
                for (int component = 0; component < accessor.ComponentCount; component++)
                {
                    var bytes = source.Slice(elementOffset + (component * componentSize));
                    // Integer types are divided by their maximum value whatever the accessor's
                    // normalized flag says. The signed forms are clamped, so sbyte -128 gives -1
                    // instead of -128/127 ≈ -1.008.
                    float value = accessor.ComponentType switch
                    {
                        Float => BinaryPrimitives.ReadSingleLittleEndian(bytes),
                        Byte => MathF.Max((sbyte)bytes[0] / 127f, -1f),
                        UnsignedByte => bytes[0] / 255f,
                        Short => MathF.Max(BinaryPrimitives.ReadInt16LittleEndian(bytes) / 32767f, -1f),
                        UnsignedShort => BinaryPrimitives.ReadUInt16LittleEndian(bytes) / 65535f,
                        _ => throw new InvalidDataException($"accessors[{accessorIndex}]: component type {accessor.ComponentType} cannot be read as floats."),
                    };
                    // Only the Float branch can produce NaN or infinity, because the integer
                    // divisions are always finite.
                    if (!float.IsFinite(value))
                    {
                        throw new InvalidDataException($"accessors[{accessorIndex}]: element {element} has a value that is not finite.");
                    }
                    values[(element * accessor.ComponentCount) + component] = value;
                }
            }
        }

        _floats.Add((accessorIndex, use), values);
        return values;
    }

    /// <summary>
    /// Returns the accessor's elements as integers. Only unsigned component types can be read this way;
    /// they hold indices and joint indices.
    /// </summary>
    public IntegerAccessorData ReadIntegers(int accessorIndex, AccessorUse use)
    {
        if (_integers.TryGetValue((accessorIndex, use), out var cached))
        {
            return cached;
        }

        var accessor = Resolve(accessorIndex, use);
        // Integer output is charged at sizeof(float), which is the same 4 bytes as a uint.
        var values = new uint[ChargeValues(accessorIndex, accessor)];
        if (!accessor.Data.IsEmpty)
        {
            var source = accessor.Data.Span;
            int componentSize = GetComponentSize(accessor.ComponentType);
            for (int element = 0; element < accessor.Count; element++)
            {
                int elementOffset = element * accessor.Stride;
                for (int component = 0; component < accessor.ComponentCount; component++)
                {
                    var bytes = source.Slice(elementOffset + (component * componentSize));
                    // No bounds check against the count of vertices or joints happens here, so
                    // indices are returned exactly as stored.
                    values[(element * accessor.ComponentCount) + component] = accessor.ComponentType switch
                    {
                        UnsignedByte => bytes[0],
                        UnsignedShort => BinaryPrimitives.ReadUInt16LittleEndian(bytes),
                        UnsignedInt => BinaryPrimitives.ReadUInt32LittleEndian(bytes),
                        _ => throw new InvalidDataException($"accessors[{accessorIndex}]: component type {accessor.ComponentType} cannot be read as integers."),
                    };
                }
            }
        }

        var data = new IntegerAccessorData(values, accessor.ComponentType);
        _integers.Add((accessorIndex, use), data);
        return data;
    }

    /// <summary>
    /// Takes from the conversion budget for storage created outside the accessor cache. Throws
    /// <see cref="InvalidDataException"/> if the file has already spent its budget.
    /// </summary>
    public void Charge(long byteCount, string name)
    {
        // The check happens before subtracting, so a failed charge leaves the budget unchanged.
        if (byteCount > _remainingBudget)
        {
            throw new InvalidDataException($"{name}: the data converted from the file exceeds {ConversionBudgetFactor} times the file's size.");
        }

        _remainingBudget -= byteCount;
    }

    private int ChargeValues(int accessorIndex, ResolvedAccessor accessor)
    {
        // Count can reach int.MaxValue, so a MAT4 accessor can overflow int here; checked turns
        // that into OverflowException. Example: count 1000 of VEC3 gives 3000 values and charges
        // 12000 bytes.
        int valueCount = checked(accessor.Count * accessor.ComponentCount);
        // The cast to long keeps the byte count from overflowing int before it reaches Charge.
        Charge(valueCount * (long)sizeof(float), $"accessors[{accessorIndex}]");
        return valueCount;
    }

    /// <summary>
    /// Validates an accessor and its buffer view, and returns the exact byte range of the accessor's
    /// elements. Sparse accessors are rejected explicitly; accessors without a buffer view get an empty
    /// byte range.
    /// </summary>
    private ResolvedAccessor Resolve(int accessorIndex, AccessorUse? use)
    {
        var accessors = _root.Accessors ?? [];
        if (accessorIndex < 0 || accessorIndex >= accessors.Length)
        {
            throw new InvalidDataException($"Accessor index {accessorIndex} is out of range; the file has {accessors.Length} accessors.");
        }

        var dto = accessors[accessorIndex];
        var name = $"accessors[{accessorIndex}]";
        // Sparse accessors are rejected before any other field is read, so the rest of this method
        // can assume dense data.
        if (dto.Sparse != null)
        {
            throw new NotSupportedException($"{name}: sparse accessors are not supported.");
        }

        int componentType = dto.ComponentType ?? throw new InvalidDataException($"{name}: componentType is missing.");
        int componentSize = GetComponentSize(componentType);
        // Any code outside the six known types gets size 0 from GetComponentSize, and that size is
        // rejected here before it can be used in a modulo.
        if (componentSize == 0)
        {
            throw new InvalidDataException($"{name}: componentType {componentType} is not a glTF component type.");
        }

        int componentCount = dto.Type switch
        {
            "SCALAR" => 1,
            "VEC2" => 2,
            "VEC3" => 3,
            "VEC4" => 4,
            "MAT2" => 4,
            "MAT3" => 9,
            "MAT4" => 16,
            _ => throw new InvalidDataException($"{name}: type '{dto.Type}' is not a glTF accessor type."),
        };
        bool normalized = dto.Normalized == true;
        if (normalized && componentType is UnsignedInt or Float)
        {
            throw new InvalidDataException($"{name}: normalized is only allowed for byte and short component types.");
        }

        // Use-specific type checks run only when a use is given. Both public readers always pass
        // one.
        if (use != null)
        {
            CheckUse(name, use.Value, dto.Type, componentType, normalized);
        }

        long count = dto.Count ?? throw new InvalidDataException($"{name}: count is missing.");
        // Zero counts are rejected along with values that would not fit the int used for array
        // sizes.
        if (count is < 1 or > int.MaxValue)
        {
            throw new InvalidDataException($"{name}: count {count} is out of range.");
        }

        // This is the byte size of one element with no padding; for example, MAT4 of Float is 4 ×
        // 16 = 64 bytes.
        int elementByteLength = componentSize * componentCount;
        if (dto.BufferView == null)
        {
            if (dto.ByteOffset != null)
            {
                throw new InvalidDataException($"{name}: byteOffset is defined without a bufferView.");
            }

            // Stride is set to the element length only to fill the record; the readers never index
            // empty data.
            return new ResolvedAccessor(ReadOnlyMemory<byte>.Empty, (int)count, componentCount, componentType, elementByteLength);
        }

        var bufferViews = _root.BufferViews ?? [];
        int bufferViewIndex = dto.BufferView.Value;
        if (bufferViewIndex < 0 || bufferViewIndex >= bufferViews.Length)
        {
            throw new InvalidDataException($"{name}: bufferView {bufferViewIndex} is out of range.");
        }

        var view = GetBufferView(bufferViewIndex, out int? bufferViewStride);
        long accessorOffset = dto.ByteOffset ?? 0;
        long viewOffset = bufferViews[bufferViewIndex].ByteOffset ?? 0;
        // Alignment is checked both inside the view and from the start of the buffer. For example,
        // a view at offset 2 with an accessor offset of 4 passes the first test but fails the
        // second for 4-byte floats, because 6 % 4 = 2.
        if (accessorOffset < 0 || accessorOffset % componentSize != 0 || (viewOffset + accessorOffset) % componentSize != 0)
        {
            throw new InvalidDataException($"{name}: byteOffset {accessorOffset} is not aligned to its {componentSize}-byte components.");
        }

        // A view without byteStride means the elements are tightly packed, one element length
        // apart.
        int stride = bufferViewStride ?? elementByteLength;
        if (stride < elementByteLength)
        {
            throw new InvalidDataException($"{name}: the buffer view's byteStride {stride} is smaller than the {elementByteLength}-byte element.");
        }

        // For vertex attributes both the start and the stride must be multiples of 4, so each
        // element begins on a 4-byte boundary.
        if (use is AccessorUse.Position or AccessorUse.Normal or AccessorUse.TexCoord or AccessorUse.Joints or AccessorUse.Weights)
        {
            if ((viewOffset + accessorOffset) % 4 != 0 || stride % 4 != 0)
            {
                throw new InvalidDataException($"{name}: vertex attribute elements must start on 4-byte boundaries.");
            }
        }

        // The last element only needs its own bytes, not a full stride. For example, offset 8,
        // stride 20, count 3 and a 12-byte element end at 8 + 40 + 12 = 60.
        long end = checked(accessorOffset + (stride * (count - 1)) + elementByteLength);
        if (end > view.Length)
        {
            throw new InvalidDataException($"{name}: its elements end at byte {end}, past the {view.Length}-byte buffer view.");
        }

        // The int casts cannot truncate, because end is at most view.Length, which is itself an
        // int. The slice covers exactly the accessor's bytes, so later indexing stays inside it.
        return new ResolvedAccessor(view.Slice((int)accessorOffset, (int)(end - accessorOffset)), (int)count, componentCount, componentType, stride);
    }

    /// <summary>
    /// Returns the raw bytes of a buffer view after validating it against the buffers, along with its
    /// byte stride.
    /// </summary>
    public ReadOnlyMemory<byte> GetBufferView(int bufferViewIndex, out int? byteStride)
    {
        var bufferViews = _root.BufferViews ?? [];
        if (bufferViewIndex < 0 || bufferViewIndex >= bufferViews.Length)
        {
            throw new InvalidDataException($"Buffer view index {bufferViewIndex} is out of range; the file has {bufferViews.Length} buffer views.");
        }

        var bufferView = bufferViews[bufferViewIndex];
        var name = $"bufferViews[{bufferViewIndex}]";
        int? buffer = bufferView.Buffer;
        int bufferCount = _root.Buffers?.Length ?? 0;
        // A missing buffer index is rejected here too, because the pattern also matches null.
        if (buffer is null or < 0 || buffer >= bufferCount)
        {
            throw new InvalidDataException($"{name}: buffer {bufferView.Buffer} is out of range; the file has {bufferCount} buffers.");
        }

        long offset = bufferView.ByteOffset ?? 0;
        long length = bufferView.ByteLength ?? throw new InvalidDataException($"{name}: byteLength is missing.");
        // The length is taken from the buffer the view names.
        long bufferLength = _root.Buffers![buffer.Value].ByteLength!.Value;
        // The view must hold at least one byte and must fit within the byteLength declared by its
        // buffer; checked guards the sum against overflow.
        if (offset < 0 || length < 1 || checked(offset + length) > bufferLength)
        {
            throw new InvalidDataException($"{name}: bytes {offset} to {offset + length} are outside the {bufferLength}-byte buffer.");
        }

        byteStride = bufferView.ByteStride;
        if (byteStride is { } stride)
        {
            // This applies the glTF byteStride limits of 4 to 252 in steps of 4, so a stride such
            // as 6 or 256 is rejected.
            if (stride is < 4 or > 252 || stride % 4 != 0)
            {
                throw new InvalidDataException($"{name}: byteStride {stride} is not a multiple of 4 between 4 and 252.");
            }
        }

        // The returned memory is a view over the reader's buffer, not a copy.
        return _buffer.Slice((int)offset, (int)length);
    }

    private static void CheckUse(string name, AccessorUse use, string type, int componentType, bool normalized)
    {
        // This maps each use to the types and component types it accepts; any use not listed is
        // rejected. Joints and Indices must not be normalized, while unsigned integer texture
        // coordinates and weights must be.
        bool valid = use switch
        {
            AccessorUse.Position or AccessorUse.Normal or AccessorUse.TranslationOrScaleOutput =>
                type == "VEC3" && componentType == Float,
            AccessorUse.TexCoord =>
                type == "VEC2" && (componentType == Float || normalized && componentType is UnsignedByte or UnsignedShort),
            AccessorUse.Joints =>
                type == "VEC4" && !normalized && componentType is UnsignedByte or UnsignedShort,
            AccessorUse.Weights =>
                type == "VEC4" && (componentType == Float || normalized && componentType is UnsignedByte or UnsignedShort),
            AccessorUse.Indices =>
                type == "SCALAR" && !normalized && componentType is UnsignedByte or UnsignedShort or UnsignedInt,
            AccessorUse.InverseBindMatrices =>
                type == "MAT4" && componentType == Float,
            AccessorUse.AnimationInput =>
                type == "SCALAR" && componentType == Float,
            AccessorUse.RotationOutput =>
                type == "VEC4" && (componentType == Float || normalized && componentType is Byte or UnsignedByte or Short or UnsignedShort),
            _ => false,
        };
        if (!valid)
        {
            string normalization = normalized ? "normalized " : "";
            throw new InvalidDataException($"{name}: a {normalization}{type} of component type {componentType} cannot be used as {use}.");
        }
    }

    /// <summary>
    /// Returning 0 instead of throwing lets Resolve report which accessor has the unknown component
    /// type.
    /// </summary>
    private static int GetComponentSize(int componentType) =>
        componentType switch
        {
            Byte or UnsignedByte => 1,
            Short or UnsignedShort => 2,
            UnsignedInt or Float => 4,
            _ => 0,
        };

    /// <summary>
    /// Stride is the byte distance from one element's start to the next, and Data starts at the
    /// first element.
    /// </summary>
    private readonly record struct ResolvedAccessor(ReadOnlyMemory<byte> Data, int Count, int ComponentCount, int ComponentType, int Stride);
}
