/*
 * Defines the common validation error DTO carrying severity type, display name and message, plus a
 * discriminator that each concrete subclass overrides with a fixed value. Newtonsoft.Json reads it
 * through JsonBaseObjectValidationErrorDtoConverterConverter, which instantiates the subclass
 * named by the discriminator. System.Text.Json writes it through
 * BaseObjectValidationErrorDtoConverter, which refuses to read and dispatches writes by runtime
 * type.
 */
using System;
using System.Runtime.Serialization;
using System.Text.Json;
using System.Text.Json.Serialization;
using RallavikSystems.Em2s;

namespace Lordetro.Em2s.Configuration.Common
{
    [DataContract(Name = "BaseObjectValidationErrorDto", Namespace = "http://schemas.fendavia.com/configuration/1.0.0")]
    [KnownType(typeof(ObjectValidationErrorDto))]
    [KnownType(typeof(InnerObjectValidationErrorDto))]
    [KnownType(typeof(PropertyObjectValidationErrorDto))]
    [KnownType(typeof(CollectionValidationErrorDto))]
    [Newtonsoft.Json.JsonConverter(typeof(JsonBaseObjectValidationErrorDtoConverterConverter))]
    [JsonConverter(typeof(BaseObjectValidationErrorDtoConverter))]
    public class BaseObjectValidationErrorDto
    {
        public BaseObjectValidationErrorDto()
        {
        }

        /// <summary>
        /// Copies only Type and Message from the domain error. DisplayName and the
        /// subclass-specific members are filled by the derived constructors, and a null error
        /// leaves every property at its default.
        /// </summary>
        public BaseObjectValidationErrorDto(ObjectValidationError validationError)
        {
            if (validationError != null)
            {
                Type = validationError.Type;
                Message = validationError.Message;
            }
        }

        /// <summary>
        /// Subclasses override only the getter, so a value assigned to Discriminator on a subclass
        /// instance is stored but never reported. Only a plain base instance returns what was set,
        /// otherwise the enum's default.
        /// </summary>
        [DataMember]
        public virtual ObjectValidationErrorDtoDiscriminator Discriminator { get; set; }

        [DataMember]
        public ObjectValidationErrorType Type { get; set; }

        [DataMember]
        public string DisplayName { get; set; }

        [DataMember]
        public string Message { get; set; }
    }

    public class BaseObjectValidationErrorDtoConverter : JsonConverter<BaseObjectValidationErrorDto>
    {
        public override BaseObjectValidationErrorDto Read(ref Utf8JsonReader reader, Type typeToConvert,
            JsonSerializerOptions options)
        {
            throw new NotSupportedException("Reading validation errors with this converter is not supported.");
        }

        public override void Write(Utf8JsonWriter writer, BaseObjectValidationErrorDto value,
            JsonSerializerOptions options)
        {
            // Each subclass case serializes with the matched subclass as the static type, so its
            // extra members such as PropertyName and Errors are written. Collection and
            // inner-object errors also derive from ObjectValidationErrorDto, so without their own
            // cases they would reach the default and be written with only the base members.
            switch (value)
            {
                case CollectionValidationErrorDto collectionError:
                    JsonSerializer.Serialize(writer, collectionError, options);
                    break;
                case PropertyObjectValidationErrorDto propertyError:
                    JsonSerializer.Serialize(writer, propertyError, options);
                    break;
                case InnerObjectValidationErrorDto innerObjectError:
                    JsonSerializer.Serialize(writer, innerObjectError, options);
                    break;
                default:
                    // The base type and plain object errors are written with the
                    // ObjectValidationErrorDto contract, which serializes them by that type and
                    // not by this converter; a base instance is first copied into a plain error.
                    JsonSerializer.Serialize(writer, value as ObjectValidationErrorDto ?? new ObjectValidationErrorDto { Type = value.Type, DisplayName = value.DisplayName, Message = value.Message }, typeof(ObjectValidationErrorDto), options);
                    break;
            }
        }
    }
}
