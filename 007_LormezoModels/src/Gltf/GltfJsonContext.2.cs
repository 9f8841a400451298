#pragma warning disable CS0162, CS0219, CS0414, CS1591, IL2026, IL2059, IL2067, IL2072, IL2075, IL3050

namespace Lormezo.Models.Gltf
{
    #nullable disable annotations
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Text.Json.SourceGeneration", "11.0.15.3018")]
    [global::System.Text.Json.Serialization.JsonSourceGenerationOptionsAttribute(PropertyNamingPolicy = global::System.Text.Json.Serialization.JsonKnownNamingPolicy.CamelCase, ReadCommentHandling = global::System.Text.Json.JsonCommentHandling.Disallow)]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Lormezo.Models.Gltf.GltfRootDto))]
    internal partial class GltfJsonContext : global::System.Text.Json.Serialization.JsonSerializerContext, global::System.Text.Json.Serialization.Metadata.IJsonTypeInfoResolver
    {
        private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] GltfAnimationTargetDtoPropInit(global::System.Text.Json.JsonSerializerOptions options)
        {
            // The array length must equal the number of infoN entries filled below. Adding a
            // property without growing this array throws an index error, and growing it without
            // filling a slot leaves a null entry.
            global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[2];
            
            var info0 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Nullable<int>>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Lormezo.Models.Gltf.GltfAnimationTargetDto),
                Converter = null,
                Getter = static obj => ((global::Lormezo.Models.Gltf.GltfAnimationTargetDto)obj).Node,
                Setter = static (obj, value) => __set_GltfAnimationTargetDto_Node((global::Lormezo.Models.Gltf.GltfAnimationTargetDto)obj, value),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Node",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Lormezo.Models.Gltf.GltfAnimationTargetDto).GetProperty("Node", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(global::System.Nullable<int>), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info0);
            var info1 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Lormezo.Models.Gltf.GltfAnimationTargetDto),
                Converter = null,
                Getter = static obj => ((global::Lormezo.Models.Gltf.GltfAnimationTargetDto)obj).Path,
                Setter = static (obj, value) => __set_GltfAnimationTargetDto_Path((global::Lormezo.Models.Gltf.GltfAnimationTargetDto)obj, value),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Path",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Lormezo.Models.Gltf.GltfAnimationTargetDto).GetProperty("Path", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[1] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info1);
            return properties;
        }

        private void GltfAnimationTargetDtoSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::Lormezo.Models.Gltf.GltfAnimationTargetDto value)
        {
            if (value is null)
            {
                // Returning right after the null literal keeps the writer from opening an object
                // for a missing target.
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();
            writer.WritePropertyName(PropName_node);
            // Node goes through the nullable Int32 metadata rather than a direct number write, so
            // a missing node index comes out as an explicit JSON null instead of the property
            // being left out. Readers of the output must accept "node": null.
            global::System.Text.Json.JsonSerializer.Serialize(writer, value.Node, NullableInt32);
            // WriteString with a null Path writes "path": null. No ignore condition is set, so the
            // key is always present.
            writer.WriteString(PropName_path, value.Path);
            writer.WriteEndObject();
        }

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Lormezo.Models.Gltf.GltfAssetDto> GltfAssetDto
        {
            // The first lookup through Options is cached in the backing field, and later reads
            // reuse it. Two threads racing here may each call GetTypeInfo once, and the last
            // assignment is kept.
            get => field ?? (field = (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Lormezo.Models.Gltf.GltfAssetDto>)Options.GetTypeInfo(typeof(global::Lormezo.Models.Gltf.GltfAssetDto)));
        }

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Lormezo.Models.Gltf.GltfAssetDto> Create_GltfAssetDto(global::System.Text.Json.JsonSerializerOptions options)
        {
            // If the options carry a runtime converter for this type, that converter's metadata
            // wins and none of the object info below is built. The resolver is still stamped on
            // whichever result comes back.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Lormezo.Models.Gltf.GltfAssetDto>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Lormezo.Models.Gltf.GltfAssetDto> jsonTypeInfo))
            {
                var objectInfo = new global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::Lormezo.Models.Gltf.GltfAssetDto>
                {
                    // A public or private parameterless constructor is required. All values arrive
                    // through the property setters, because no parameterized creator is given.
                    ObjectCreator = static () => new global::Lormezo.Models.Gltf.GltfAssetDto(),
                    ObjectWithParameterizedConstructorCreator = null,
                    PropertyMetadataInitializer = _ => GltfAssetDtoPropInit(options),
                    ConstructorParameterMetadataInitializer = null,
                    ConstructorAttributeProviderFactory = static () => typeof(global::Lormezo.Models.Gltf.GltfAssetDto).GetConstructor(global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, global::System.Array.Empty<global::System.Type>(), null),
                    SerializeHandler = GltfAssetDtoSerializeHandler,
                    PolymorphismOptions = new()
                };
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::Lormezo.Models.Gltf.GltfAssetDto>(options, objectInfo);
                // Null number handling means the option-level setting applies, so numbers stay
                // strict JSON numbers unless the options say otherwise.
                jsonTypeInfo.NumberHandling = null;
            }
            // This runs on both paths, so the returned metadata always reports this context as its
            // origin, even when a custom converter supplied it.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] GltfAssetDtoPropInit(global::System.Text.Json.JsonSerializerOptions options)
        {
            global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[2];
            
            var info0 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Lormezo.Models.Gltf.GltfAssetDto),
                Converter = null,
                Getter = static obj => ((global::Lormezo.Models.Gltf.GltfAssetDto)obj).Version,
                Setter = static (obj, value) => __set_GltfAssetDto_Version((global::Lormezo.Models.Gltf.GltfAssetDto)obj, value),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Version",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Lormezo.Models.Gltf.GltfAssetDto).GetProperty("Version", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info0);
            var info1 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Lormezo.Models.Gltf.GltfAssetDto),
                Converter = null,
                Getter = static obj => ((global::Lormezo.Models.Gltf.GltfAssetDto)obj).MinVersion,
                Setter = static (obj, value) => __set_GltfAssetDto_MinVersion((global::Lormezo.Models.Gltf.GltfAssetDto)obj, value),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "MinVersion",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Lormezo.Models.Gltf.GltfAssetDto).GetProperty("MinVersion", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[1] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info1);
            return properties;
        }

        private void GltfAssetDtoSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::Lormezo.Models.Gltf.GltfAssetDto value)
        {
            // A null DTO becomes a JSON null literal rather than an empty object, so a caller can
            // still tell "no asset" from "empty asset".
            if (value is null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();
            // Version is written before minVersion, in the same order as the property metadata.
            // Swapping them changes the output text, not its meaning.
            writer.WriteString(PropName_version, value.Version);
            writer.WriteString(PropName_minVersion, value.MinVersion);
            writer.WriteEndObject();
        }

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Lormezo.Models.Gltf.GltfBufferDto> GltfBufferDto
        {
            get => field ?? (field = (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Lormezo.Models.Gltf.GltfBufferDto>)Options.GetTypeInfo(typeof(global::Lormezo.Models.Gltf.GltfBufferDto)));
        }

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Lormezo.Models.Gltf.GltfBufferDto> Create_GltfBufferDto(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Lormezo.Models.Gltf.GltfBufferDto>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Lormezo.Models.Gltf.GltfBufferDto> jsonTypeInfo))
            {
                var objectInfo = new global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::Lormezo.Models.Gltf.GltfBufferDto>
                {
                    ObjectCreator = static () => new global::Lormezo.Models.Gltf.GltfBufferDto(),
                    ObjectWithParameterizedConstructorCreator = null,
                    PropertyMetadataInitializer = _ => GltfBufferDtoPropInit(options),
                    ConstructorParameterMetadataInitializer = null,
                    ConstructorAttributeProviderFactory = static () => typeof(global::Lormezo.Models.Gltf.GltfBufferDto).GetConstructor(global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, global::System.Array.Empty<global::System.Type>(), null),
                    SerializeHandler = GltfBufferDtoSerializeHandler,
                    PolymorphismOptions = new()
                };
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::Lormezo.Models.Gltf.GltfBufferDto>(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] GltfBufferDtoPropInit(global::System.Text.Json.JsonSerializerOptions options)
        {
            // Two entries: Uri and ByteLength, in that order. The indexes must stay in step with
            // the info0/info1 assignments.
            global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[2];
            
            var info0 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Lormezo.Models.Gltf.GltfBufferDto),
                Converter = null,
                Getter = static obj => ((global::Lormezo.Models.Gltf.GltfBufferDto)obj).Uri,
                Setter = static (obj, value) => __set_GltfBufferDto_Uri((global::Lormezo.Models.Gltf.GltfBufferDto)obj, value),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Uri",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Lormezo.Models.Gltf.GltfBufferDto).GetProperty("Uri", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info0);
            // Using a long allows byte lengths above Int32.MaxValue (2,147,483,647), for example a
            // 3 GB buffer of 3,221,225,472 bytes.
            var info1 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Nullable<long>>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Lormezo.Models.Gltf.GltfBufferDto),
                Converter = null,
                Getter = static obj => ((global::Lormezo.Models.Gltf.GltfBufferDto)obj).ByteLength,
                Setter = static (obj, value) => __set_GltfBufferDto_ByteLength((global::Lormezo.Models.Gltf.GltfBufferDto)obj, value),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "ByteLength",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Lormezo.Models.Gltf.GltfBufferDto).GetProperty("ByteLength", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(global::System.Nullable<long>), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[1] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info1);
            return properties;
        }

        private void GltfBufferDtoSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::Lormezo.Models.Gltf.GltfBufferDto value)
        {
            if (value is null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();
            writer.WriteString(PropName_uri, value.Uri);
            writer.WritePropertyName(PropName_byteLength);
            // ByteLength is a nullable Int64, so an unset length is written as "byteLength": null
            // rather than 0. Consumers cannot tell "unknown" from "absent" by the key alone.
            global::System.Text.Json.JsonSerializer.Serialize(writer, value.ByteLength, NullableInt64);
            writer.WriteEndObject();
        }

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Lormezo.Models.Gltf.GltfBufferDto[]> GltfBufferDtoArray
        {
            get => field ?? (field = (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Lormezo.Models.Gltf.GltfBufferDto[]>)Options.GetTypeInfo(typeof(global::Lormezo.Models.Gltf.GltfBufferDto[])));
        }

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Lormezo.Models.Gltf.GltfBufferDto[]> Create_GltfBufferDtoArray(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Lormezo.Models.Gltf.GltfBufferDto[]>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Lormezo.Models.Gltf.GltfBufferDto[]> jsonTypeInfo))
            {
                var collectionInfo = new global::System.Text.Json.Serialization.Metadata.JsonCollectionInfoValues<global::Lormezo.Models.Gltf.GltfBufferDto[]>
                {
                    // No creator is given, because arrays are built by the library from the
                    // collected elements during reads.
                    ObjectCreator = null,
                    SerializeHandler = GltfBufferDtoArraySerializeHandler,
                    PolymorphismOptions = new()
                };
                // Array metadata is composed from the element type, so deserializing each buffer
                // uses the GltfBufferDto metadata above.
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateArrayInfo<global::Lormezo.Models.Gltf.GltfBufferDto>(options, collectionInfo);
                jsonTypeInfo.NumberHandling = null;
            }
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        private void GltfBufferDtoArraySerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::Lormezo.Models.Gltf.GltfBufferDto[] value)
        {
            // A null array is written as null, and an empty array as [] with no elements.
            if (value is null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartArray();
            for (int i = 0; i < value.Length; i++)
            {
                // Elements are written in index order by the same object handler, so a null slot
                // inside the array becomes a JSON null rather than being skipped.
                GltfBufferDtoSerializeHandler(writer, value[i]);
            }

            writer.WriteEndArray();
        }

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Lormezo.Models.Gltf.GltfBufferViewDto> GltfBufferViewDto
        {
            get => field ?? (field = (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Lormezo.Models.Gltf.GltfBufferViewDto>)Options.GetTypeInfo(typeof(global::Lormezo.Models.Gltf.GltfBufferViewDto)));
        }

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Lormezo.Models.Gltf.GltfBufferViewDto> Create_GltfBufferViewDto(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Lormezo.Models.Gltf.GltfBufferViewDto>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Lormezo.Models.Gltf.GltfBufferViewDto> jsonTypeInfo))
            {
                var objectInfo = new global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::Lormezo.Models.Gltf.GltfBufferViewDto>
                {
                    ObjectCreator = static () => new global::Lormezo.Models.Gltf.GltfBufferViewDto(),
                    ObjectWithParameterizedConstructorCreator = null,
                    PropertyMetadataInitializer = _ => GltfBufferViewDtoPropInit(options),
                    ConstructorParameterMetadataInitializer = null,
                    ConstructorAttributeProviderFactory = static () => typeof(global::Lormezo.Models.Gltf.GltfBufferViewDto).GetConstructor(global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, global::System.Array.Empty<global::System.Type>(), null),
                    SerializeHandler = GltfBufferViewDtoSerializeHandler,
                    PolymorphismOptions = new()
                };
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::Lormezo.Models.Gltf.GltfBufferViewDto>(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] GltfBufferViewDtoPropInit(global::System.Text.Json.JsonSerializerOptions options)
        {
            // Four entries are filled below: Buffer, ByteOffset, ByteLength and ByteStride, at
            // indexes 0 to 3.
            global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[4];
            
            var info0 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Nullable<int>>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Lormezo.Models.Gltf.GltfBufferViewDto),
                Converter = null,
                Getter = static obj => ((global::Lormezo.Models.Gltf.GltfBufferViewDto)obj).Buffer,
                Setter = static (obj, value) => __set_GltfBufferViewDto_Buffer((global::Lormezo.Models.Gltf.GltfBufferViewDto)obj, value),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Buffer",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Lormezo.Models.Gltf.GltfBufferViewDto).GetProperty("Buffer", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(global::System.Nullable<int>), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info0);
            // Offset and length are both longs, so offset + length can exceed 2^31 without
            // overflowing here. For example, 2,000,000,000 + 500,000,000 = 2,500,000,000.
            var info1 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Nullable<long>>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Lormezo.Models.Gltf.GltfBufferViewDto),
                Converter = null,
                Getter = static obj => ((global::Lormezo.Models.Gltf.GltfBufferViewDto)obj).ByteOffset,
                Setter = static (obj, value) => __set_GltfBufferViewDto_ByteOffset((global::Lormezo.Models.Gltf.GltfBufferViewDto)obj, value),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "ByteOffset",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Lormezo.Models.Gltf.GltfBufferViewDto).GetProperty("ByteOffset", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(global::System.Nullable<long>), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[1] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info1);
            var info2 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Nullable<long>>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Lormezo.Models.Gltf.GltfBufferViewDto),
                Converter = null,
                Getter = static obj => ((global::Lormezo.Models.Gltf.GltfBufferViewDto)obj).ByteLength,
                Setter = static (obj, value) => __set_GltfBufferViewDto_ByteLength((global::Lormezo.Models.Gltf.GltfBufferViewDto)obj, value),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "ByteLength",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Lormezo.Models.Gltf.GltfBufferViewDto).GetProperty("ByteLength", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(global::System.Nullable<long>), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[2] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info2);
            // Stride stays an int. A value past Int32.MaxValue in the JSON fails to read rather
            // than being truncated.
            var info3 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Nullable<int>>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Lormezo.Models.Gltf.GltfBufferViewDto),
                Converter = null,
                Getter = static obj => ((global::Lormezo.Models.Gltf.GltfBufferViewDto)obj).ByteStride,
                Setter = static (obj, value) => __set_GltfBufferViewDto_ByteStride((global::Lormezo.Models.Gltf.GltfBufferViewDto)obj, value),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "ByteStride",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Lormezo.Models.Gltf.GltfBufferViewDto).GetProperty("ByteStride", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(global::System.Nullable<int>), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[3] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info3);
            return properties;
        }

        private void GltfBufferViewDtoSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::Lormezo.Models.Gltf.GltfBufferViewDto value)
        {
            if (value is null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();
            // All four view fields are nullable, and each one is always written as a key. An unset
            // field gives a JSON null, never an omitted property or a default of 0.
            writer.WritePropertyName(PropName_buffer);
            global::System.Text.Json.JsonSerializer.Serialize(writer, value.Buffer, NullableInt32);
            writer.WritePropertyName(PropName_byteOffset);
            global::System.Text.Json.JsonSerializer.Serialize(writer, value.ByteOffset, NullableInt64);
            writer.WritePropertyName(PropName_byteLength);
            global::System.Text.Json.JsonSerializer.Serialize(writer, value.ByteLength, NullableInt64);
            // Stride is written even when null, as "byteStride": null. No default is filled in.
            writer.WritePropertyName(PropName_byteStride);
            global::System.Text.Json.JsonSerializer.Serialize(writer, value.ByteStride, NullableInt32);
            // The object is closed only after all four properties, so the writer's nesting depth
            // returns to what it was before WriteStartObject.
            writer.WriteEndObject();
        }
    }
}
#nullable restore
#pragma warning restore CS0162, CS0219, CS0414, CS1591, IL2026, IL2059, IL2067, IL2072, IL2075, IL3050
