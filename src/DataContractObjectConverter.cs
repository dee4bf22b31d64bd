using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using RallavikSystems.Em2s;

namespace Lordetro.Em2s.Configuration.Common
{
    /// <summary>
    /// Convertisce un oggetto che implementa il <see cref="DataContractAttribute"/> in tipo JSON & viceversa
    /// </summary>
    public class DataContractObjectConverter : JsonConverter
    {
	    private readonly Dictionary<string, Type> types;


	    /// <summary>
        /// Instanzia un nuovo conertitore di tipo <see cref="DataContractObjectConverter"/>
        /// </summary>
        /// <param name="assemblies">Una serie di assembly dove i tipi verrano cercati.</param>
        public DataContractObjectConverter(params Assembly[] assemblies)
        {
	        // Keyed by full name, ignoring case. When several types share a name across assemblies
	        // or differ only in case, the first in assembly order wins instead of ToDictionary
	        // throwing on the duplicate key.
	        types = assemblies
		        .SelectMany(ass => ass.GetTypes())
		        .GroupBy(p => p.FullName, StringComparer.OrdinalIgnoreCase)
		        .ToDictionary(g => g.Key, g => g.First(), StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Writes the JSON representation of the object.
        /// </summary>
        /// <param name="writer">The <see cref="JsonWriter" /> to write to.</param>
        /// <param name="value">The value.</param>
        /// <param name="serializer">The calling serializer.</param>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
	        using (var ms = new MemoryStream())
	        {
		        var js = new DataContractJsonSerializer(value.GetType());
		        js.WriteObject(ms, value);
		        // The output is parsed back into a JObject only so "$type" can be appended.
		        // JObject.Add throws if the data-contract output already has a "$type" member.
		        var obj = JsonConvert.DeserializeObject<JObject>(Encoding.UTF8.GetString(ms.ToArray()));
		        obj.Add("$type", value.GetType().FullName);
				serializer.Serialize(writer, obj);
			}
        }

        /// <summary>
        /// Reads the JSON representation of the object.
        /// </summary>
        /// <param name="reader">The <see cref="JsonReader" /> to read from.</param>
        /// <param name="objectType">Type of the object.</param>
        /// <param name="existingValue">The existing value of object being read.</param>
        /// <param name="serializer">The calling serializer.</param>
        /// <returns>
        /// The object value.
        /// </returns>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
	        var json = serializer.Deserialize<JObject>(reader);
			if (json == null)
				return null;

	        var typeName = json.GetValue("$type")?.Value<string>();
	        if (string.IsNullOrWhiteSpace(typeName))
		        throw new ConfigurationErrorsException("Type not found in entity to deserialize");

	        // Only types from the assemblies given to the constructor can be named in "$type", so
	        // a payload cannot pick an arbitrary CLR type.
	        if (!this.types.TryGetValue(typeName, out var type))
		        throw new ConfigurationErrorsException($"Type {typeName} not found in assemblies");

	        // The named type must fit the requested type and carry DataContractAttribute, the same
	        // test used for writing.
	        if (!objectType.IsAssignableFrom(type) || !this.CanConvert(type))
		        throw new ConfigurationErrorsException($"Type {typeName} is not compatible with {objectType.FullName}");

	        // The JObject, "$type" included, is written back to UTF-8 text because
	        // DataContractJsonSerializer reads only from a stream.
	        var ser = JsonConvert.SerializeObject(json);
	        var jsonSerializer = new DataContractJsonSerializer(type);
	        using (var ms = new MemoryStream(Encoding.UTF8.GetBytes(ser)))
		        return jsonSerializer.ReadObject(ms);
        }

        /// <summary>
        /// Determines whether this instance can convert the specified object type.
        /// </summary>
        /// <param name="objectType">Type of the object.</param>
        /// <returns>
        /// 	<c>true</c> if this instance can convert the specified object type; otherwise, <c>false</c>.
        /// </returns>
        public override bool CanConvert(Type objectType)
        {
			//performs the conversion only if the object implements the DataContract Attribute
			//otherwise the classic serialization will be used
	        return objectType.GetCustomAttributes<DataContractAttribute>().Any();
        }
	}
}
