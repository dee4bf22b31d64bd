namespace Lordetro.Em2s.Configuration.Common
{
    using System;
    using Newtonsoft.Json;
	using RallavikSystems.Em2s;

	/// <summary>
    /// Convertitore della classe <see cref="LocalizableString"/>
    /// </summary>
    public class LocalizableStringConverter : JsonConverter
    {
        /// <summary>
        /// Determina se la classe instanza può essere convertita
        /// </summary>
        /// <param name="objectType">Tipo di oggetto</param>
        /// <returns>True se è in grado convertirlo, false se non è in grado convertirlo</returns>
        public override bool CanConvert(Type objectType)
        {
            // Exact match only, so types derived from LocalizableString are not handled here.
            return objectType == typeof(LocalizableString);
        }

		/// <summary>
		/// Reads the JSON representation of the object.
		/// </summary>
		/// <param name="reader">The <see cref="JsonReader"/> to read from.</param>
		/// <param name="objectType">Object type of reading value</param>
		/// <param name="existingValue">The value.</param>
		/// <param name="serializer">The calling serializer.</param>
		/// <returns>The deserialized object</returns>
		/// <exception cref="ArgumentNullException"><paramref name="serializer"/> is <see langword="null"/>.</exception>
		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            ArgumentValidation.IsNotNull(serializer, nameof(serializer));
            // The value must be a plain JSON string, and it is turned back into the object by
            // FromString.
            return LocalizableString.FromString(serializer.Deserialize<string>(reader));
        }

		/// <summary>
		/// Writes the JSON representation of the object.
		/// </summary>
		/// <param name="writer">The <see cref="JsonWriter"/> to write to.</param>
		/// <param name="value">The value.</param>
		/// <param name="serializer">The calling serializer.</param>
		/// <exception cref="ArgumentNullException"><paramref name="serializer"/> is <see langword="null"/>.</exception>
		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            ArgumentValidation.IsNotNull(serializer, nameof(serializer));
            // Writes only Value as a plain string, so the JSON holds no object wrapper. A null
            // instance writes JSON null.
            serializer.Serialize(writer, ((LocalizableString)value)?.Value);
        }
    }
}
