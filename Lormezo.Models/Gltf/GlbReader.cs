using System.Buffers.Binary;

namespace Lormezo.Models.Gltf;

/// <summary>Reads the header and chunk layout of a glTF 2.0 GLB container.</summary>
internal static class GlbReader
{
    private const uint Magic = 0x46546C67;
    private const uint JsonChunkType = 0x4E4F534A;
    private const uint BinaryChunkType = 0x004E4942;
    /// <summary>
    /// Magic, version and total length, each a little-endian uint32.
    /// </summary>
    private const int HeaderLength = 12;
    /// <summary>
    /// Chunk length followed by chunk type, both little-endian uint32.
    /// </summary>
    private const int ChunkHeaderLength = 8;

    /// <summary>Reads chunk bytes forward over memory borrowed from the caller and never copies them: the memory stays valid only as long as the caller's buffer does. Every chunk is checked against the file size before its bytes are taken; nothing else is interpreted.</summary>
    public static GlbChunks Read(ReadOnlyMemory<byte> data)
    {
        ReadOnlySpan<byte> span = data.Span;

        if (span.Length < HeaderLength)
        {
            throw new InvalidDataException($"The file has {span.Length} bytes, fewer than the {HeaderLength}-byte GLB header.");
        }

        uint magic = BinaryPrimitives.ReadUInt32LittleEndian(span);
        uint version = BinaryPrimitives.ReadUInt32LittleEndian(span[4..]);
        uint declaredLength = BinaryPrimitives.ReadUInt32LittleEndian(span[8..]);

        // A file without the GLB magic is read as plain glTF JSON, which has no binary chunk.
        if (magic != Magic)
        {
            return new GlbChunks(data, null);
        }

        if (version != 2u)
        {
            throw new InvalidDataException($"The GLB container version is {version}; only version 2 is supported.");
        }

        // The declared length must match exactly; trailing bytes after the last chunk are rejected
        // rather than ignored.
        if (declaredLength != (uint)span.Length)
        {
            throw new InvalidDataException($"The GLB header declares {declaredLength} bytes, but the file has {span.Length}.");
        }

        ReadOnlyMemory<byte>? json = null;
        ReadOnlyMemory<byte>? binary = null;
        int chunkIndex = 0;
        int offset = HeaderLength;

        // The loop ends only when offset lands exactly on the end, because each chunk length is
        // bounded by the remaining bytes.
        while (offset < span.Length)
        {
            if (span.Length - offset < ChunkHeaderLength)
            {
                throw new InvalidDataException($"GLB chunk {chunkIndex} has a truncated header.");
            }

            uint declared = BinaryPrimitives.ReadUInt32LittleEndian(span[offset..]);
            uint chunkType = BinaryPrimitives.ReadUInt32LittleEndian(span[(offset + 4)..]);
            int dataStart = offset + ChunkHeaderLength;

            // Comparing against the remaining bytes as uint avoids overflow in offset plus
            // declared; a length above int.MaxValue is rejected here before the int cast below.
            if (declared > (uint)(span.Length - dataStart))
            {
                throw new InvalidDataException($"GLB chunk {chunkIndex} declares {declared} bytes, more than the file holds.");
            }

            // Because every length is a multiple of 4, each following chunk header stays 4-byte
            // aligned.
            if (declared % 4u is not 0u)
            {
                throw new InvalidDataException($"GLB chunk {chunkIndex} is {declared} bytes long, which is not a multiple of 4.");
            }

            ReadOnlyMemory<byte> chunk = data.Slice(dataStart, (int)declared);

            // The first chunk must be JSON; a file with only the header and no chunks skips the
            // loop and fails the null check below.
            if (chunkIndex is 0)
            {
                if (chunkType is not JsonChunkType)
                {
                    throw new InvalidDataException("The first GLB chunk is not the JSON chunk.");
                }

                json = chunk;
            }
            else if (chunkType is BinaryChunkType)
            {
                // Only the second chunk may hold the binary; anywhere else it is not part of the stream.
                if (chunkIndex is not 1)
                {
                    throw new InvalidDataException($"GLB chunk {chunkIndex} is a binary chunk; the binary chunk must be the second chunk.");
                }

                binary = chunk;
            }
            else if (chunkType is JsonChunkType)
            {
                throw new InvalidDataException($"GLB chunk {chunkIndex} is a second JSON chunk.");
            }

            // Anything else is a custom chunk and skipped: the spec lets consumers ignore chunk types they do not know.
            offset = dataStart + (int)declared;
            chunkIndex++;
        }

        // A JSON chunk of zero bytes still passes here; only its absence is rejected.
        if (json is null)
        {
            throw new InvalidDataException("The GLB file has no JSON chunk.");
        }

        return new GlbChunks(json.Value, binary);
    }
}

/// <summary>The chunks of a GLB container: the JSON and the optional binary-buffer chunk.</summary>
internal readonly record struct GlbChunks(ReadOnlyMemory<byte> Json, ReadOnlyMemory<byte>? Binary);
