namespace Lormezo.Models.Gltf;

using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

internal partial class GltfJsonContext : JsonSerializerContext, IJsonTypeInfoResolver
{
    private static JsonPropertyInfo[] GltfPbrMetallicRoughnessDtoPropInit(JsonSerializerOptions options)
    {
        // Two entries, one for each of the infoN blocks below; the count must be raised when a
        // member is added.
        var properties = new JsonPropertyInfo[2];

        var info0 = new JsonPropertyInfoValues<float[]>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(GltfPbrMetallicRoughnessDto),
            Converter = null,
            Getter = static obj => ((GltfPbrMetallicRoughnessDto)obj).BaseColorFactor,
            Setter = static (obj, value) => __set_GltfPbrMetallicRoughnessDto_BaseColorFactor((GltfPbrMetallicRoughnessDto)obj, value!),
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "BaseColorFactor",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(GltfPbrMetallicRoughnessDto).GetProperty("BaseColorFactor", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(float[]), global::System.Array.Empty<Type>(), null),
        };
        properties[0] = JsonMetadataServices.CreatePropertyInfo(options, info0);

        var info1 = new JsonPropertyInfoValues<GltfTextureInfoDto>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(GltfPbrMetallicRoughnessDto),
            Converter = null,
            Getter = static obj => ((GltfPbrMetallicRoughnessDto)obj).BaseColorTexture,
            Setter = static (obj, value) => __set_GltfPbrMetallicRoughnessDto_BaseColorTexture((GltfPbrMetallicRoughnessDto)obj, value!),
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "BaseColorTexture",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(GltfPbrMetallicRoughnessDto).GetProperty("BaseColorTexture", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(GltfTextureInfoDto), global::System.Array.Empty<Type>(), null),
        };
        properties[1] = JsonMetadataServices.CreatePropertyInfo(options, info1);

        return properties;
    }

    private void GltfPbrMetallicRoughnessDtoSerializeHandler(Utf8JsonWriter writer, GltfPbrMetallicRoughnessDto? value)
    {
        // A null material block is written as null, not as {}.
        if (value == null)
        {
            writer.WriteNullValue();
            return;
        }
        writer.WriteStartObject();
        // The JSON key comes from the PropName_baseColorFactor constant, not from the PropertyName
        // "BaseColorFactor" in the metadata above, so the fast-path writer and the metadata can
        // name the same member differently; any rename has to keep them in step.
        writer.WritePropertyName(PropName_baseColorFactor);
        // Both properties are written even when null; the array and texture handlers each write a
        // null themselves, so the object always has exactly these two keys.
        SingleArraySerializeHandler(writer, value.BaseColorFactor);
        writer.WritePropertyName(PropName_baseColorTexture);
        GltfTextureInfoDtoSerializeHandler(writer, value.BaseColorTexture);
        writer.WriteEndObject();
    }

    /// <summary>
    /// The <see cref="JsonTypeInfo"/> for <see cref="GltfPrimitiveDto"/>.
    /// </summary>
    public JsonTypeInfo<GltfPrimitiveDto> GltfPrimitiveDto => _GltfPrimitiveDto ??= (JsonTypeInfo<GltfPrimitiveDto>)Options.GetTypeInfo(typeof(GltfPrimitiveDto))!;

    private JsonTypeInfo<GltfPrimitiveDto> Create_GltfPrimitiveDto(JsonSerializerOptions options)
    {
        // When the options carry a runtime converter for this type, that converter wins and none
        // of the metadata below is built; only OriginatingResolver is still set on the result.
        if (!TryGetTypeInfoForRuntimeCustomConverter<GltfPrimitiveDto>(options, out JsonTypeInfo<GltfPrimitiveDto> jsonTypeInfo))
        {
            var objectInfo = new JsonObjectInfoValues<GltfPrimitiveDto>
            {
                ObjectCreator = static () => new GltfPrimitiveDto(),
                ObjectWithParameterizedConstructorCreator = null,
                PropertyMetadataInitializer = _ => GltfPrimitiveDtoPropInit(options),
                ConstructorParameterMetadataInitializer = null,
                ConstructorAttributeProviderFactory = static () => typeof(GltfPrimitiveDto).GetConstructor(global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, global::System.Array.Empty<Type>(), null),
                SerializeHandler = GltfPrimitiveDtoSerializeHandler,
                PolymorphismOptions = new JsonPolymorphismOptions(),
                TypeClassifierFactory = null
            };

            jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<GltfPrimitiveDto>(options, objectInfo);
            // A null here leaves number handling to the options instead of fixing it per type.
            jsonTypeInfo.NumberHandling = null;
        }

        // This is set on both paths, so type info taken from a runtime converter is tied to this
        // context as well.
        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }

    private static JsonPropertyInfo[] GltfPrimitiveDtoPropInit(JsonSerializerOptions options)
    {
        // The array size must match the number of infoN blocks filled in below; adding a member
        // without raising it throws an index error the first time the metadata is built.
        var properties = new JsonPropertyInfo[5];

        var info0 = new JsonPropertyInfoValues<Dictionary<string, int>>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(GltfPrimitiveDto),
            Converter = null,
            Getter = static obj => ((GltfPrimitiveDto)obj).Attributes,
            Setter = static (obj, value) => __set_GltfPrimitiveDto_Attributes((GltfPrimitiveDto)obj, value!),
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Attributes",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(GltfPrimitiveDto).GetProperty("Attributes", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(Dictionary<string, int>), global::System.Array.Empty<Type>(), null),
        };
        properties[0] = JsonMetadataServices.CreatePropertyInfo(options, info0);

        var info1 = new JsonPropertyInfoValues<int?>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(GltfPrimitiveDto),
            Converter = null,
            Getter = static obj => ((GltfPrimitiveDto)obj).Indices,
            Setter = static (obj, value) => __set_GltfPrimitiveDto_Indices((GltfPrimitiveDto)obj, value!),
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Indices",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(GltfPrimitiveDto).GetProperty("Indices", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(int?), global::System.Array.Empty<Type>(), null),
        };
        properties[1] = JsonMetadataServices.CreatePropertyInfo(options, info1);

        var info2 = new JsonPropertyInfoValues<int?>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(GltfPrimitiveDto),
            Converter = null,
            Getter = static obj => ((GltfPrimitiveDto)obj).Material,
            Setter = static (obj, value) => __set_GltfPrimitiveDto_Material((GltfPrimitiveDto)obj, value!),
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Material",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(GltfPrimitiveDto).GetProperty("Material", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(int?), global::System.Array.Empty<Type>(), null),
        };
        properties[2] = JsonMetadataServices.CreatePropertyInfo(options, info2);

        var info3 = new JsonPropertyInfoValues<int?>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(GltfPrimitiveDto),
            Converter = null,
            Getter = static obj => ((GltfPrimitiveDto)obj).Mode,
            Setter = static (obj, value) => __set_GltfPrimitiveDto_Mode((GltfPrimitiveDto)obj, value!),
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Mode",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(GltfPrimitiveDto).GetProperty("Mode", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(int?), global::System.Array.Empty<Type>(), null),
        };
        properties[3] = JsonMetadataServices.CreatePropertyInfo(options, info3);

        // Each morph target is a name-to-index map of the same shape as Attributes; the array
        // holds one map per target.
        var info4 = new JsonPropertyInfoValues<Dictionary<string, int>[]>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(GltfPrimitiveDto),
            Converter = null,
            Getter = static obj => ((GltfPrimitiveDto)obj).Targets,
            Setter = static (obj, value) => __set_GltfPrimitiveDto_Targets((GltfPrimitiveDto)obj, value!),
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Targets",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(GltfPrimitiveDto).GetProperty("Targets", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(Dictionary<string, int>[]), global::System.Array.Empty<Type>(), null),
        };
        properties[4] = JsonMetadataServices.CreatePropertyInfo(options, info4);

        return properties;
    }

    private void GltfPrimitiveDtoSerializeHandler(Utf8JsonWriter writer, GltfPrimitiveDto? value)
    {
        if (value == null)
        {
            writer.WriteNullValue();
            return;
        }
        writer.WriteStartObject();
        writer.WritePropertyName(PropName_attributes);
        // Attributes, indices, material, mode and targets are always written in that order, and a
        // null nullable member is written as an explicit JSON null rather than left out, because
        // this handler never checks IgnoreCondition or a default-value setting.
        DictionaryStringInt32SerializeHandler(writer, value.Attributes);
        writer.WritePropertyName(PropName_indices);
        // The nullable ints go through the NullableInt32 type info rather than a direct
        // WriteNumberValue, so a missing index buffer, material or mode comes out as null instead
        // of a number.
        JsonSerializer.Serialize(writer, value.Indices, NullableInt32);
        writer.WritePropertyName(PropName_material);
        JsonSerializer.Serialize(writer, value.Material, NullableInt32);
        writer.WritePropertyName(PropName_mode);
        JsonSerializer.Serialize(writer, value.Mode, NullableInt32);
        writer.WritePropertyName(PropName_targets);
        DictionaryStringInt32ArraySerializeHandler(writer, value.Targets);
        writer.WriteEndObject();
    }

    /// <summary>
    /// The <see cref="JsonTypeInfo"/> for arrays of <see cref="GltfPrimitiveDto"/>.
    /// </summary>
    public JsonTypeInfo<GltfPrimitiveDto[]> GltfPrimitiveDtoArray => _GltfPrimitiveDtoArray ??= (JsonTypeInfo<GltfPrimitiveDto[]>)Options.GetTypeInfo(typeof(GltfPrimitiveDto[]))!;

    private JsonTypeInfo<GltfPrimitiveDto[]> Create_GltfPrimitiveDtoArray(JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<GltfPrimitiveDto[]>(options, out JsonTypeInfo<GltfPrimitiveDto[]> jsonTypeInfo))
        {
            // ObjectCreator is null because an array cannot be grown in place; the library gathers
            // the elements first and then builds the array of the final length.
            var collectionInfo = new JsonCollectionInfoValues<GltfPrimitiveDto[]>
            {
                ObjectCreator = null,
                SerializeHandler = GltfPrimitiveDtoArraySerializeHandler,
                PolymorphismOptions = new JsonPolymorphismOptions(),
                TypeClassifierFactory = null
            };

            // CreateArrayInfo takes the element type, not the array type, as its type argument.
            jsonTypeInfo = JsonMetadataServices.CreateArrayInfo<GltfPrimitiveDto>(options, collectionInfo);
            jsonTypeInfo.NumberHandling = null;
        }

        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }

    private void GltfPrimitiveDtoArraySerializeHandler(Utf8JsonWriter writer, GltfPrimitiveDto[]? value)
    {
        // A null array is written as null rather than as [], so a reader can tell the two cases
        // apart.
        if (value == null)
        {
            writer.WriteNullValue();
            return;
        }
        writer.WriteStartArray();
        // Elements go to the primitive handler one by one, so a null entry inside the array is
        // written as a JSON null and the array keeps its length and order.
        for (int i = 0; i < value.Length; i++)
        {
            GltfPrimitiveDtoSerializeHandler(writer, value[i]);
        }

        writer.WriteEndArray();
    }

    /// <summary>
    /// The <see cref="JsonTypeInfo"/> for <see cref="GltfRootDto"/>.
    /// </summary>
    public JsonTypeInfo<GltfRootDto> GltfRootDto => _GltfRootDto ??= (JsonTypeInfo<GltfRootDto>)Options.GetTypeInfo(typeof(GltfRootDto))!;

    private JsonTypeInfo<GltfRootDto> Create_GltfRootDto(JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<GltfRootDto>(options, out JsonTypeInfo<GltfRootDto> jsonTypeInfo))
        {
            var objectInfo = new JsonObjectInfoValues<GltfRootDto>
            {
                ObjectCreator = static () => new GltfRootDto(),
                ObjectWithParameterizedConstructorCreator = null,
                PropertyMetadataInitializer = _ => GltfRootDtoPropInit(options),
                ConstructorParameterMetadataInitializer = null,
                ConstructorAttributeProviderFactory = static () => typeof(GltfRootDto).GetConstructor(global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, global::System.Array.Empty<Type>(), null),
                SerializeHandler = GltfRootDtoSerializeHandler,
                PolymorphismOptions = new JsonPolymorphismOptions(),
                TypeClassifierFactory = null
            };

            jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<GltfRootDto>(options, objectInfo);
            // As with the primitive, number handling is left to the options.
            jsonTypeInfo.NumberHandling = null;
        }

        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }
}
