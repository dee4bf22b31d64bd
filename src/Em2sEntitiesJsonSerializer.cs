/*
 * Reads and writes model entities as JSON with Json.NET, using one settings object built in the
 * constructor. Those settings write a $type name on objects, resolve names through the
 * metadata-aware binder, and chain converters for time spans, localizable strings, geometries and
 * a catch-all entity converter. The entity converter rebuilds arrays, entity collections, other
 * collections and $type-tagged objects. A nested contract resolver re-includes system fields,
 * swaps an entity reference's Instance property for its SerializedInstance, and lets setter-less
 * collection properties be filled through a matching field. The naming choice made at construction
 * sets both the JSON property names and the Instance name the resolver removes.
 */
namespace Lordetro.Em2s.Configuration.Common
{
	using Newtonsoft.Json;
	using Newtonsoft.Json.Linq;
	using Newtonsoft.Json.Serialization;
	using NetTopologySuite.Geometries;
	using RallavikSystems.Em2s;
	using RallavikSystems.Em2s.Metadata;
	using RallavikSystems.Em2s.Geography;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using System.Reflection;

	public class Em2sEntitiesJsonSerializer
	{
		/// <summary>
		/// String constants for property and class names
		/// </summary>
		private const string SerializedInstance = "SerializedInstance";
		/// <summary>
		/// Matched as a substring of a generic type definition's name, so any generic type whose
		/// definition name contains it is read as an entity collection.
		/// </summary>
		private const string EntityCollection = "EntityCollection";
		/// <summary>
		/// Built once and shared by ReadJson and the one-argument WriteJson; the overload that
		/// takes a TypeNameHandling builds its own copy instead.
		/// </summary>
		private readonly JsonSerializerSettings serializerSettings;
		private readonly IModelMetadata modelMetadata;
		private readonly ITextGeometryServices textGeometryServices;
		private readonly NamingStrategy namingStrategy;
		/// <summary>
		/// Either "instance" or "Instance"; it must match the name the naming strategy gives the
		/// Instance property, or the resolver cannot find that property on entity references.
		/// </summary>
		private readonly string instancePropertyName;
		/// <summary>
		/// The geometry converter claims any type assignable to one of these, so with Geometry
		/// listed every type deriving from Geometry is covered.
		/// </summary>
		private static readonly Type[] SupportedGeometryTypes =
		{
			typeof(LineString),
			typeof(MultiLineString),
			typeof(Point),
			typeof(MultiPoint),
			typeof(Polygon),
			typeof(MultiPolygon),
			typeof(LinearRing),
			typeof(Geometry),
			typeof(GeometryCollection)
		};

		public Em2sEntitiesJsonSerializer(IModelMetadata modelMetadata, ITextGeometryServices textGeometryServices, bool camelCasedProperties = true)
		{
			this.modelMetadata = modelMetadata;
			this.textGeometryServices = textGeometryServices;
			if (camelCasedProperties)
			{
				// Gives "instance".
				this.instancePropertyName = "Instance".ToCamelCase();
				// OverrideSpecifiedNames also runs names set by attributes through the strategy,
				// so explicit names get camel-cased too.
				this.namingStrategy = new CamelCaseNamingStrategy { OverrideSpecifiedNames = true };
			}
			else
			{
				this.instancePropertyName = "Instance";
				this.namingStrategy = new DefaultNamingStrategy { OverrideSpecifiedNames = true };
			}
			// Must run last: the settings read the metadata, geometry services, Instance name and
			// naming strategy assigned above.
			this.serializerSettings = this.GetJsonSerializerSettings();
		}

		/// <summary>
		/// Each call returns a new settings object with its own binder, resolver and converter
		/// instances. Json.NET uses the first converter whose CanConvert is true, and
		/// Em2sJsonConverter accepts every type, so it has to stay last or it would hide the
		/// others.
		/// </summary>
		public JsonSerializerSettings GetJsonSerializerSettings()
		{
			return new JsonSerializerSettings
			{
				TypeNameHandling = TypeNameHandling.Objects,
				SerializationBinder = new DataContractSerializationBinder(this.modelMetadata),
				ContractResolver = new Em2sContractResolver(this.instancePropertyName) { NamingStrategy = this.namingStrategy },
				Formatting = Formatting.None,
				Converters = new List<JsonConverter>
				{
					new TimeSpanConverter(),
					new LocalizableStringConverter(),
					new NetTopologyGeometryConverter(this.textGeometryServices, Em2sEntitiesJsonSerializer.SupportedGeometryTypes),
					new Em2sJsonConverter(this.modelMetadata),
				},
			};
		}

		/// <summary>
		/// Converts the specified JSON string to an object.
		/// </summary>
		/// <param name="json">JSON string</param>
		/// <typeparam name="T">Target type of deserialization</typeparam>
		/// <returns>Deserialized object from JSON string</returns>
		public T ReadJson<T>(string json) where T : class
		{
			// A null result, as from empty input, passes through the cast as null.
			return (T)this.ReadJson(typeof(T), json);
		}

		public object ReadJson(Type type, string json)
		{
			// Null, empty or whitespace-only input gives null without calling Json.NET.
			if (string.IsNullOrWhiteSpace(json))
				return null;
			return JsonConvert.DeserializeObject(json, type, this.serializerSettings);
		}

		/// <summary>
		/// Converts the specified object to a JSON string.
		/// </summary>
		/// <param name="value">Object to be serialized</param>
		/// <typeparam name="T">Base type of object to be serialized</typeparam>
		/// <returns>Serialized string</returns>
		public string WriteJson<T>(T value)
		{
			// A null value gives a null string, not the JSON text "null".
			if (value == null)
				return null;
			return JsonConvert.SerializeObject(value, this.serializerSettings);
		}

		/// <summary>
		/// Lets a caller pick how type names are written, for example None to leave out $type.
		/// </summary>
		public string WriteJson<T>(T value, TypeNameHandling typeNameHandling)
		{
			if (value == null)
				return null;
			// A fresh settings object, so the shared settings keep TypeNameHandling.Objects.
			var jsonSettings = this.GetJsonSerializerSettings();
			jsonSettings.TypeNameHandling = typeNameHandling;
			return JsonConvert.SerializeObject(value, jsonSettings);
		}

		#region Classes

		private class Em2sContractResolver : DefaultContractResolver
		{
			public Em2sContractResolver(string instancePropertyName)
			{
				this.instancePropertyName = instancePropertyName;
			}

			/// <summary>
			/// Compared with UnderlyingName, the CLR member name, so the match does not depend on
			/// camel casing.
			/// </summary>
			private static readonly HashSet<string> SystemProperties = new HashSet<string>
			{
				"DocumentId",
				"StartVersionId",
				"EndVersionId",
				"ReferencesIds",
				"UserId",
				"Conflicted",
			};

			protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
			{
				// Let the base class create all the properties
				var properties = base.CreateProperties(type, memberSerialization).ToList();

				//include le proprietà di sistema - consentendo la serializzione di queste proprietà da parte del client (Important update fields).
				foreach (var property in properties.Where(property => Em2sContractResolver.SystemProperties.Contains(property.UnderlyingName)))
				{
					// Clears any ignore flag the base resolver set, so these fields are read and
					// written.
					property.Ignored = false;
				}

				// Add an additional property (EntityReference "Instance" value) to entity references
				if (typeof(EntityReference).IsAssignableFrom(type))
				{
					var ps = ReflectionHelper.GetProperties(type);
					// Only references with a SerializedInstance property are changed. The Instance
					// property is found by its JSON name with Single, which throws when it is
					// missing, so instancePropertyName and the naming strategy must agree.
					if (ps.Any(p => p.Name == Em2sEntitiesJsonSerializer.SerializedInstance))
					{
						//remove EntityReference "Instance" property
						properties.Remove(properties.Single(p => p.PropertyName == this.instancePropertyName));

						var sp = ps.First(p => p.Name == Em2sEntitiesJsonSerializer.SerializedInstance);
						// Goes through the override below, and its JSON name comes from the naming
						// strategy, for example "serializedInstance" under camel case.
						var entityProperty = this.CreateProperty(sp, memberSerialization);
						properties.Add(entityProperty);
					}
				}

				return properties;
			}

			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				var prop = base.CreateProperty(member, memberSerialization);

				//if the json property isn't writable it means that the declaring property hasn't a setter
				if (!prop.Writable)
				{
					var property = member as PropertyInfo;

					//don't mess with fields - fields should not be affected, unless they are read only properties
					if (property != null)
					{
						// GetSetMethod(true) also finds non-public setters, so a property with a
						// private setter becomes writable.
						prop.Writable = property.GetSetMethod(true) != null;
						if (!prop.Writable && typeof(ICollection).IsAssignableFrom(property.PropertyType))
						{
							// The field must have the property's JSON name ignoring case. For
							// example, property Items with JSON name "items" matches a field
							// "items", but a field "_items" does not.
							var field = member.DeclaringType
								.GetRuntimeFields()
								.FirstOrDefault(x => x.Name.Equals(prop.PropertyName, StringComparison.OrdinalIgnoreCase));
							if (field != null && !field.IsDataMember())
							{
								// The property is replaced by one built on the field, so reads and
								// writes go through the field directly.
								prop = base.CreateProperty(field, memberSerialization);
								prop.Writable = true;
								prop.Readable = true;
								prop.Ignored = false;
							}
						}
					}
				}
				return prop;
			}

			private string instancePropertyName;
		}

		/// <summary>
		/// Convert EM2S entities
		/// </summary>
		private class Em2sJsonConverter : JsonConverter
		{
			/// <summary>
			/// A plain serializer without these converters, so values read through it never
			/// re-enter this converter.
			/// </summary>
			private readonly JsonSerializer defaultJsonSerializer;
			private readonly IModelMetadata modelMetadata;
			private readonly ISet<Type> genericListInterfaces;

			public Em2sJsonConverter(IModelMetadata modelMetadata)
			{
				this.defaultJsonSerializer = new JsonSerializer();
				this.modelMetadata = modelMetadata;
				// Generic interface definitions that List<T> implements, such as IList<>,
				// ICollection<> and IEnumerable<>.
				this.genericListInterfaces = new HashSet<Type>(from interfaceType in typeof(List<>).GetInterfaces() where interfaceType.IsGenericType select interfaceType.GetGenericTypeDefinition());
			}

			/// <summary>
			/// With CanWrite false Json.NET never writes through this converter, so writing uses
			/// the resolver's contracts.
			/// </summary>
			public override bool CanWrite => false;

			/// <summary>
			/// Claims every type not taken by an earlier converter, so every other read comes
			/// through ReadJson.
			/// </summary>
			public override bool CanConvert(Type objectType) => true;

			public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
			{
				//object may be serialized as value
				if (reader.TokenType == JsonToken.Null)
					return null;
				// Scalars, Guids, byte arrays and non-object tokens for an object target are read
				// by the plain serializer; an object token for an object target falls through to
				// the $type path.
				if (objectType.IsPrimitive || objectType.IsValueType || objectType == typeof(string) || objectType == typeof(Guid?) || objectType == typeof(Guid) || objectType == typeof(WcfNullable<Guid>) || objectType == typeof(byte[]) || (objectType == typeof(object) && reader.TokenType != JsonToken.StartObject))
					return this.defaultJsonSerializer.Deserialize(reader, objectType);

				//Collezione: si instanzia il tipo e si creano gli elementi
				if (reader.TokenType == JsonToken.StartArray)
				{
					var oGenericTypeDefinition = objectType.IsGenericType ? objectType.GetGenericTypeDefinition() : null;
					//Array
					if (objectType.IsArray)
					{
						var arrayElementsType = objectType.GetElementType();
						// Items are read into a List of the element type, then copied into an
						// array of exactly that length, for example int[] via List<int>.
						var tempCollection = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(arrayElementsType));
						serializer.Populate(reader, tempCollection);
						var arrayElements = Array.CreateInstance(arrayElementsType, tempCollection.Count);
						for (var i = 0; i < tempCollection.Count; i++)
							arrayElements.SetValue(tempCollection[i], i);

						return arrayElements;
					}
					else if (objectType.IsGenericType && oGenericTypeDefinition.Name.Contains(Em2sEntitiesJsonSerializer.EntityCollection))
					{
						// For example, EntityCollection<Customer> is first read as a
						// List<EntityReference<Customer>>.
						var entityType = objectType.GenericTypeArguments?.First();
						IList collection;
						if (entityType != null)
						{
							var type = typeof(EntityReference<>).MakeGenericType(entityType);
							collection = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(type));
						}
						else
						{
							collection = new List<EntityReference<EntityBase>>();
						}

						serializer.Populate(reader, collection);

						var entityCollection = ReflectionHelper.InstantiateOrGetUninitialized(objectType);

						// HACK: For collection not writable, if they contains EntityReferences(<getorsetter>), a property setter is unavailable and
						//       IList interface implementation is available only for certified collection derived classes
						//       so we need to use reflection to call Add method
						var addMethod = entityCollection.GetType().GetMethod("Add", BindingFlags.Instance | BindingFlags.Public);

						// The public instance Add found by reflection is called once per
						// reference, in array order. If there is more than one public Add
						// overload, GetMethod throws AmbiguousMatchException.
						foreach (IEntityReference item in collection)
						{
							addMethod.Invoke(entityCollection, new object[] { item });
						}
						return entityCollection;
					}
					else if (typeof(ICollection).IsAssignableFrom(objectType))
					{
						// Any other non-generic ICollection target is created and filled in place.
						var val = ReflectionHelper.InstantiateOrGetUninitialized(objectType);
						serializer.Populate(reader, val);
						return val;
					}
					else if (objectType.IsInterface && objectType.IsGenericType && this.genericListInterfaces.Contains(oGenericTypeDefinition))
					{
						// An interface such as IEnumerable<Order> is given a List<Order>.
						var listInterfaceGenericType = objectType.GenericTypeArguments.First();
						var list = Activator.CreateInstance(typeof(List<>).MakeGenericType(listInterfaceGenericType));
						serializer.Populate(reader, list);
						return list;
					}
				}

				// An array for any type not handled above reaches JObject.Load, which throws
				// because the token is not an object.
				var jObject = JObject.Load(reader);
				if (jObject == null)
					return null;
				if (!jObject.ContainsKey("$type"))
				{
					// Without $type only a concrete declared type can be created; abstract targets
					// are rejected.
					if (objectType.IsAbstract)
						throw new JsonReaderException("missing $type field from client call on a API endpoint expecting abstract");

					var val = ReflectionHelper.InstantiateOrGetUninitialized(objectType);
					serializer.Populate(jObject.CreateReader(), val);

					return val;
				}

				// The $type key is looked up ignoring case.
				var typeName = (string)jObject.GetValue("$type", StringComparison.OrdinalIgnoreCase);
				var meta = this.modelMetadata.GetTypeMetadata(typeName);

				// The metadata name is tried first, then the settings' binder with no assembly
				// name.
				var resolvedType = meta == null ? serializer.SerializationBinder.BindToType(null, typeName) : meta.ClrType;
				// For example, a declared EntityBase accepts a $type naming a subclass, but an
				// unrelated type is rejected.
				if (resolvedType == null || !objectType.IsAssignableFrom(resolvedType))
					throw new JsonSerializationException($"Type specified in JSON '{typeName}' is not compatible with '{objectType.FullName}'.");

				var obj = ReflectionHelper.InstantiateOrGetUninitialized(resolvedType);
				serializer.Populate(jObject.CreateReader(), obj);
				return obj;
			}

			/// <summary>
			/// Not called by Json.NET because CanWrite is false.
			/// </summary>
			public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
			{
				serializer.Serialize(writer, value);
			}
		}

		/// <summary>
		/// Reads and writes TimeSpan and TimeSpan? as ISO 8601 duration strings.
		/// </summary>
		private class TimeSpanConverter : JsonConverter
		{
			public override bool CanConvert(Type objectType)
			{
				return objectType == typeof(TimeSpan) || objectType == typeof(TimeSpan?);
			}

			public override object ReadJson(JsonReader reader, Type objectType,
				object existingValue, JsonSerializer serializer)
			{
				// A JSON null gives null, which leaves a TimeSpan? empty.
				if (reader.TokenType == JsonToken.Null) return null;
				return TimeSpanHelper.ParseFromIso8601Format(serializer.Deserialize<string>(reader));
			}

			public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
			{
				// Json.NET writes null values itself, so value here is always a boxed TimeSpan.
				var timespan = (TimeSpan)value;

				var text = TimeSpanHelper.ToStringIso8601Format(timespan);
				serializer.Serialize(writer, text);
			}
		}

		/// <summary>
		/// Reads and writes geometries as text through the geometry services.
		/// </summary>
		private class NetTopologyGeometryConverter : JsonConverter
		{
			private readonly ITextGeometryServices textGeometryServices;
			private readonly IEnumerable<Type> supportedTypes;

			public NetTopologyGeometryConverter(ITextGeometryServices textGeometryServices, IEnumerable<Type> supportedTypes)
			{
				this.textGeometryServices = textGeometryServices;
				this.supportedTypes = supportedTypes;
			}

			public override bool CanConvert(Type objectType)
			{
				return this.supportedTypes.Any(t => t.IsAssignableFrom(objectType));
			}

			public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
			{
				if (reader.TokenType == JsonToken.Null)
					return null;
				var text = serializer.Deserialize<string>(reader);
				// Empty text reads back as null, the counterpart of WriteJson writing an empty
				// string.
				if (string.IsNullOrEmpty(text))
					return null;
				// A new reader is created for each value.
				return this.textGeometryServices.CreateReader().Read(text);
			}

			public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
			{
				var geometry = value as Geometry;
				// A value that is not a Geometry is written as an empty string.
				if (geometry == null)
				{
					serializer.Serialize(writer, string.Empty);
					return;
				}

				var text = this.textGeometryServices.CreateWriter().Write(geometry);
				serializer.Serialize(writer, text);
			}
		}
		#endregion
	}
}
