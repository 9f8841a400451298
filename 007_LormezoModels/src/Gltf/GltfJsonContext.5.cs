using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
namespace Lormezo.Models.Gltf
{
    [JsonSerializable(typeof(GltfRootDto))]
    [JsonSourceGenerationOptions(PropertyNamingPolicy = JsonKnownNamingPolicy.CamelCase, ReadCommentHandling = JsonCommentHandling.Disallow)]
    internal partial class GltfJsonContext :
        JsonSerializerContext

    {
        /// <summary>
        /// Builds the property metadata that reading uses for the four sampler fields. The array
        /// slots must match the number of infoN blocks, four here.
        /// </summary>
        private static JsonPropertyInfo[] GltfSamplerDtoPropInit(JsonSerializerOptions options)
        {
            JsonPropertyInfo[] properties = new JsonPropertyInfo[4];


            // Names come from the CLR properties. The context's camel-case policy turns
            // "MagFilter" into "magFilter" because JsonPropertyName is left null.
            var info0 = new JsonPropertyInfoValues<int?>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(GltfSamplerDto),
                Converter = null,
                Getter = static obj => ((GltfSamplerDto)obj).MagFilter,
                Setter = static (obj, value) => __set_GltfSamplerDto_MagFilter((GltfSamplerDto)obj, value),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "MagFilter",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(GltfSamplerDto).GetProperty("MagFilter", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(int?), global::System.Array.Empty<Type>(),null),
            };

            properties[0] = JsonMetadataServices.CreatePropertyInfo(options, info0);

            var info1 = new JsonPropertyInfoValues<int?>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(GltfSamplerDto),
                Converter = null,
                Getter = static obj => ((GltfSamplerDto)obj).MinFilter,
                Setter = static (obj, value) => __set_GltfSamplerDto_MinFilter((GltfSamplerDto)obj, value),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "MinFilter",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(GltfSamplerDto).GetProperty("MinFilter", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(int?), global::System.Array.Empty<Type>(),null),
            };

            properties[1] = JsonMetadataServices.CreatePropertyInfo(options, info1);

            var info2 = new JsonPropertyInfoValues<int?>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(GltfSamplerDto),
                Converter = null,
                Getter = static obj => ((GltfSamplerDto)obj).WrapS,
                Setter = static (obj, value) => __set_GltfSamplerDto_WrapS((GltfSamplerDto)obj, value),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "WrapS",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(GltfSamplerDto).GetProperty("WrapS", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(int?), global::System.Array.Empty<Type>(),null),
            };

            properties[2] = JsonMetadataServices.CreatePropertyInfo(options, info2);

            var info3 = new JsonPropertyInfoValues<int?>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(GltfSamplerDto),
                Converter = null,
                Getter = static obj => ((GltfSamplerDto)obj).WrapT,
                Setter = static (obj, value) => __set_GltfSamplerDto_WrapT((GltfSamplerDto)obj, value),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "WrapT",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(GltfSamplerDto).GetProperty("WrapT", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(int?), global::System.Array.Empty<Type>(),null),
            };

            properties[3] = JsonMetadataServices.CreatePropertyInfo(options, info3);
            return properties;
        }

        private void GltfSamplerDtoSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, GltfSamplerDto value)
        {
            // Serializing a null sampler writes a JSON null rather than an empty object, so an
            // array slot that holds null round-trips as null.
            if (value is null)
            {
                writer.WriteNullValue();
                return;
            }

            // The four sampler fields are always written in this fixed order, even when null, so
            // an unset filter or wrap mode appears as an explicit JSON null instead of being
            // omitted.
            writer.WriteStartObject();
            writer.WritePropertyName(PropName_magFilter);
            // Each nullable int goes through the shared NullableInt32 type info, which writes null
            // when no value is set and the number otherwise.
            global::System.Text.Json.JsonSerializer.Serialize(writer, ((GltfSamplerDto)value).MagFilter, NullableInt32);
            writer.WritePropertyName(PropName_minFilter);
            global::System.Text.Json.JsonSerializer.Serialize(writer, ((GltfSamplerDto)value).MinFilter, NullableInt32);
            writer.WritePropertyName(PropName_wrapS);
            global::System.Text.Json.JsonSerializer.Serialize(writer, ((GltfSamplerDto)value).WrapS, NullableInt32);
            writer.WritePropertyName(PropName_wrapT);
            global::System.Text.Json.JsonSerializer.Serialize(writer, ((GltfSamplerDto)value).WrapT, NullableInt32);
            writer.WriteEndObject();
        }
        public JsonTypeInfo<GltfSamplerDto[]> GltfSamplerDtoArray
        {
            // The type info is resolved once through Options and then cached in the field.
            // Concurrent first calls may each resolve it, and the last write is kept.
            get => _GltfSamplerDtoArray ??= (JsonTypeInfo<GltfSamplerDto[]>)Options.GetTypeInfo(typeof(GltfSamplerDto[]));
        }

        private JsonTypeInfo<GltfSamplerDto[]> Create_GltfSamplerDtoArray(JsonSerializerOptions options)
        {
            // A converter supplied at run time for this type takes precedence. The generated
            // metadata is built only when none is found.
            if (!TryGetTypeInfoForRuntimeCustomConverter<GltfSamplerDto[]>(options, out JsonTypeInfo<GltfSamplerDto[]> jsonTypeInfo))
            {
                var collectionInfo = new JsonCollectionInfoValues<GltfSamplerDto[]>
                {
                    ObjectCreator = null,
                    SerializeHandler = GltfSamplerDtoArraySerializeHandler,
                    PolymorphismOptions = new JsonPolymorphismOptions(),
                    TypeClassifierFactory = null
                };

                jsonTypeInfo = JsonMetadataServices.CreateArrayInfo<GltfSamplerDto>(options, collectionInfo);
                // Leaving NumberHandling null means the options' number handling applies, and that
                // does not read numbers from strings by default.
                jsonTypeInfo.NumberHandling = null;
            }

            // Marks this context as the source of the type info, whichever branch produced it.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
        private void GltfSamplerDtoArraySerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::Lormezo.Models.Gltf.GltfSamplerDto[] value)
        {
            // A null array is written as JSON null, not as an empty array, so the two stay
            // distinct on output.
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartArray();
            // Each element goes straight to the sampler handler without going through the
            // serializer, and that handler writes null elements as null.
            foreach (GltfSamplerDto element in value)
            {
                GltfSamplerDtoSerializeHandler(writer, element);
            }

            writer.WriteEndArray();
        }
        public JsonTypeInfo<GltfSceneDto> GltfSceneDto
        {
            // Cached lazily, like the sampler array info, so the options resolver is asked only on
            // first use.
            get => _GltfSceneDto ??= (JsonTypeInfo<GltfSceneDto>)Options.GetTypeInfo(typeof(GltfSceneDto));
        }

        /// <summary>
        /// Builds scene metadata using a parameterless constructor, so reading creates an empty
        /// scene and then sets the properties one at a time.
        /// </summary>
        private JsonTypeInfo<GltfSceneDto> Create_GltfSceneDto(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<GltfSceneDto>(options, out JsonTypeInfo<GltfSceneDto> jsonTypeInfo))
            {
                var objectInfo = new JsonObjectInfoValues<GltfSceneDto>
                {
                    ObjectCreator = static () => new GltfSceneDto(),
                    ObjectWithParameterizedConstructorCreator = null,
                    PropertyMetadataInitializer = _ => GltfSceneDtoPropInit(options),
                    ConstructorParameterMetadataInitializer = null,
                    ConstructorAttributeProviderFactory = static () => typeof(GltfSceneDto).GetConstructor(global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic,null,global::System.Array.Empty<Type>(),null),
                    SerializeHandler = GltfSceneDtoSerializeHandler,
                    PolymorphismOptions = new JsonPolymorphismOptions(),
                    TypeClassifierFactory = null
                };

                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
        /// <summary>
        /// Two properties, Name and Nodes. Resizing this array without adding a matching info block
        /// leaves a null slot.
        /// </summary>
        private static JsonPropertyInfo[] GltfSceneDtoPropInit(JsonSerializerOptions options)
        {
            JsonPropertyInfo[] properties = new JsonPropertyInfo[2];

            var info0 = new JsonPropertyInfoValues<string?>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(GltfSceneDto),
                Converter = null,
                Getter = static obj => ((GltfSceneDto)obj).Name,
                Setter = static (obj, value) => __set_GltfSceneDto_Name((GltfSceneDto)obj, value!),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Name",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(GltfSceneDto).GetProperty("Name", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(string), global::System.Array.Empty<Type>(),null),
            };

            properties[0] = JsonMetadataServices.CreatePropertyInfo(options, info0);

            var info1 = new JsonPropertyInfoValues<int[]?>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(GltfSceneDto),
                Converter = null,
                Getter = static obj => ((GltfSceneDto)obj).Nodes,
                Setter = static (obj, value) => __set_GltfSceneDto_Nodes((GltfSceneDto)obj, value!),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Nodes",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(GltfSceneDto).GetProperty("Nodes", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(int[]), global::System.Array.Empty<Type>(),null),
            };

            properties[1] = JsonMetadataServices.CreatePropertyInfo(options, info1);
            return properties;
        }

        /// <summary>
        /// Writes a scene with both keys always present, for example {"name":null,"nodes":[0,1]}.
        /// </summary>
        private void GltfSceneDtoSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, GltfSceneDto value)
        {
            if (value is null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();
            // WriteString writes a JSON null when Name is null, so a scene without a name still
            // gets a "name" key with a null value.
            writer.WriteString(PropName_name, ((GltfSceneDto)value).Name);
            writer.WritePropertyName(PropName_nodes);
            // Nodes goes through the shared int-array handler, so a null node list is handled
            // there instead of being checked in this method.
            Int32ArraySerializeHandler(writer, ((GltfSceneDto)value).Nodes);
            writer.WriteEndObject();
        }
        public JsonTypeInfo<GltfSceneDto[]> GltfSceneDtoArray
        {
            get => _GltfSceneDtoArray ??= (JsonTypeInfo<GltfSceneDto[]>)Options.GetTypeInfo(typeof(GltfSceneDto[]));
        }

        /// <summary>
        /// The array info reuses the element handler, so its output is the same as serializing each
        /// scene on its own.
        /// </summary>
        private JsonTypeInfo<GltfSceneDto[]> Create_GltfSceneDtoArray(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<GltfSceneDto[]>(options, out JsonTypeInfo<GltfSceneDto[]> jsonTypeInfo))
            {
                var collectionInfo = new JsonCollectionInfoValues<GltfSceneDto[]>
                {
                    ObjectCreator = null,
                    SerializeHandler = GltfSceneDtoArraySerializeHandler,
                    PolymorphismOptions = new JsonPolymorphismOptions(),
                    TypeClassifierFactory = null
                };

                jsonTypeInfo = JsonMetadataServices.CreateArrayInfo<GltfSceneDto>(options, collectionInfo);
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
        private void GltfSceneDtoArraySerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::Lormezo.Models.Gltf.GltfSceneDto[] value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartArray();
            // Elements are written in array order, so index positions that other objects refer to
            // are kept.
            foreach (GltfSceneDto element in value)
            {
                GltfSceneDtoSerializeHandler(writer, element);
            }

            writer.WriteEndArray();
        }
        public JsonTypeInfo<GltfSkinDto> GltfSkinDto
        {
            get => _GltfSkinDto ??= (JsonTypeInfo<GltfSkinDto>)Options.GetTypeInfo(typeof(GltfSkinDto));
        }

        /// <summary>
        /// Skin metadata follows the same pattern as scenes, a parameterless constructor and lazy
        /// property setup.
        /// </summary>
        private JsonTypeInfo<GltfSkinDto> Create_GltfSkinDto(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<GltfSkinDto>(options, out JsonTypeInfo<GltfSkinDto> jsonTypeInfo))
            {
                var objectInfo = new JsonObjectInfoValues<GltfSkinDto>
                {
                    ObjectCreator = static () => new GltfSkinDto(),
                    ObjectWithParameterizedConstructorCreator = null,
                    PropertyMetadataInitializer = _ => GltfSkinDtoPropInit(options),
                    ConstructorParameterMetadataInitializer = null,
                    ConstructorAttributeProviderFactory = static () => typeof(GltfSkinDto).GetConstructor(global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic,null,global::System.Array.Empty<Type>(),null),
                    SerializeHandler = GltfSkinDtoSerializeHandler,
                    PolymorphismOptions = new JsonPolymorphismOptions(),
                    TypeClassifierFactory = null
                };

                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
        /// <summary>
        /// Four skin properties, Name, InverseBindMatrices, Skeleton and Joints, in the order the
        /// writer emits them.
        /// </summary>
        private static JsonPropertyInfo[] GltfSkinDtoPropInit(JsonSerializerOptions options)
        {
            JsonPropertyInfo[] properties = new JsonPropertyInfo[4];

            var info0 = new JsonPropertyInfoValues<string?>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(GltfSkinDto),
                Converter = null,
                Getter = static obj => ((GltfSkinDto)obj).Name,
                Setter = static (obj, value) => __set_GltfSkinDto_Name((GltfSkinDto)obj, value!),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Name",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(GltfSkinDto).GetProperty("Name", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(string), global::System.Array.Empty<Type>(),null),
            };

            properties[0] = JsonMetadataServices.CreatePropertyInfo(options, info0);

            var info1 = new JsonPropertyInfoValues<int?>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(GltfSkinDto),
                Converter = null,
                Getter = static obj => ((GltfSkinDto)obj).InverseBindMatrices,
                Setter = static (obj, value) => __set_GltfSkinDto_InverseBindMatrices((GltfSkinDto)obj, value),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "InverseBindMatrices",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(GltfSkinDto).GetProperty("InverseBindMatrices", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(int?), global::System.Array.Empty<Type>(),null),
            };

            properties[1] = JsonMetadataServices.CreatePropertyInfo(options, info1);

            var info2 = new JsonPropertyInfoValues<int?>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(GltfSkinDto),
                Converter = null,
                Getter = static obj => ((GltfSkinDto)obj).Skeleton,
                Setter = static (obj, value) => __set_GltfSkinDto_Skeleton((GltfSkinDto)obj, value),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Skeleton",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(GltfSkinDto).GetProperty("Skeleton", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(int?), global::System.Array.Empty<Type>(),null),
            };

            properties[2] = JsonMetadataServices.CreatePropertyInfo(options, info2);

            var info3 = new JsonPropertyInfoValues<int[]?>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(GltfSkinDto),
                Converter = null,
                Getter = static obj => ((GltfSkinDto)obj).Joints,
                Setter = static (obj, value) => __set_GltfSkinDto_Joints((GltfSkinDto)obj, value!),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Joints",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(GltfSkinDto).GetProperty("Joints", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(int[]), global::System.Array.Empty<Type>(),null),
            };

            properties[3] = JsonMetadataServices.CreatePropertyInfo(options, info3);
            return properties;
        }

        /// <summary>
        /// Writes a skin with all four keys in a fixed order, for example
        /// {"name":"a","inverseBindMatrices":3,"skeleton":null,"joints":[1,2]}.
        /// </summary>
        private void GltfSkinDtoSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, GltfSkinDto value)
        {
            if (value is null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();
            // As with scenes, a null skin name is written as a null "name" value, and the key is
            // never dropped.
            writer.WriteString(PropName_name, ((GltfSkinDto)value).Name);
            writer.WritePropertyName(PropName_inverseBindMatrices);
            // InverseBindMatrices and Skeleton are nullable ints, so a missing value is written as
            // null and 0 stays a real value distinct from absent.
            global::System.Text.Json.JsonSerializer.Serialize(writer, ((GltfSkinDto)value).InverseBindMatrices, NullableInt32);
            writer.WritePropertyName(PropName_skeleton);
            global::System.Text.Json.JsonSerializer.Serialize(writer, ((GltfSkinDto)value).Skeleton, NullableInt32);
            writer.WritePropertyName(PropName_joints);
            // Joints uses the same int-array handler as scene nodes, so both index lists share one
            // writing path.
            Int32ArraySerializeHandler(writer, ((GltfSkinDto)value).Joints);
            writer.WriteEndObject();
        }
        public JsonTypeInfo<GltfSkinDto[]> GltfSkinDtoArray
        {
            // Same lazy caching as the other array infos, resolved through Options on first
            // access.
            get => _GltfSkinDtoArray ??= (JsonTypeInfo<GltfSkinDto[]>)Options.GetTypeInfo(typeof(GltfSkinDto[]));
        }
    }
}
