using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using RallavikSystems.Em2s;

namespace Lordetro.Em2s.Configuration.Common
{
	/// <summary>
	/// Converte i tipi specializzare <typeparamref name="T"/> in JSON & viceversa
	/// </summary>
	/// <typeparam name="T">tipo di dato a cui applicare la conversione</typeparam>
	public abstract class JsonGenericConverter<T> : JsonConverter
	{
		/// <summary>
		/// Crea una nuova specializzazione di lavoro
		/// </summary>
		/// <param name="objectType">tipo di dato in fase di serializzazione</param>
		/// <param name="jObject">oggetto da serializzare</param>
		/// <returns>new specialized <typeparamref name="T"/></returns>
		protected abstract T Create(Type objectType, JObject jObject);

		/// <summary>
		/// If the value as <code>true</code> use <see cref="F:JsonConverter.WriteJson" /> method
		/// </summary>
		public override bool CanWrite => false;

		/// <summary>
		/// Determines whether this instance can convert the specified object type.
		/// </summary>
		/// <param name="objectType">Type of the object.</param>
		/// <returns>
		///   <c>true</c> if this instance can convert the specified object type; otherwise, <c>false</c>.
		/// </returns>
		public override bool CanConvert(Type objectType)
		{
			ArgumentValidation.IsNotNull(objectType, nameof(objectType));
			// Matches T and every type derived from or implementing it.
			return typeof(T).IsAssignableFrom(objectType);
		}

		/// <summary>
		/// Reads the JSON representation of the object.
		/// </summary>
		/// <param name="reader">The <see cref="JsonReader" /> to read from.</param>
		/// <param name="objectType">Type of the object.</param>
		/// <param name="existingValue">The existing value of object being read.</param>
		/// <param name="serializer">The calling serializer.</param>
		/// <returns>The object value.</returns>
		/// <exception cref="ArgumentNullException">reader or serializer is null</exception>
		/// <exception cref="ArgumentNullException">The specified type is not implemented</exception>
		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			ArgumentValidation.IsNotNull(reader, nameof(reader));
			ArgumentValidation.IsNotNull(serializer, nameof(serializer));
			// The whole object is buffered so Create can inspect it before Populate reads it
			// again. A JSON null or non-object token makes JObject.Load throw, so nulls are not
			// accepted here.
			var jsonObject = JObject.Load(reader);
			var instance = this.Create(objectType, jsonObject);
			if (instance == null)
				throw new ArgumentNullException("The specified type is not implemented");
			// Populate re-reads every property, including any that Create already used to choose
			// the instance.
			serializer.Populate(jsonObject.CreateReader(), instance);
			return instance;
		}

		/// <summary>
		/// Writes the JSON representation of the object.
		/// </summary>
		/// <param name="writer">The <see cref="JsonWriter" /> to write to.</param>
		/// <param name="value">The value.</param>
		/// <param name="serializer">The calling serializer.</param>
		/// <exception cref="ArgumentNullException">serializer is null</exception>
		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			ArgumentValidation.IsNotNull(serializer, nameof(serializer));
			// Reached only if a subclass turns CanWrite back on.
			serializer.Serialize(writer, value);
		}
	}
}
