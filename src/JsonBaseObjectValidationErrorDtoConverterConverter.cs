/*
 * Lets a Newtonsoft.Json generic converter pick the concrete validation error DTO to create from
 * the discriminator in the incoming JSON object.
 */
using System;
using Newtonsoft.Json.Linq;
using RallavikSystems.Em2s;

namespace Lordetro.Em2s.Configuration.Common
{
    public class JsonBaseObjectValidationErrorDtoConverterConverter : JsonGenericConverter<BaseObjectValidationErrorDto>
    {
        protected override BaseObjectValidationErrorDto Create(Type objectType, Newtonsoft.Json.Linq.JObject jObject)
        {
            // Both arguments must be non-null before the JSON is inspected.
            ArgumentValidation.IsNotNull(objectType, nameof(objectType));
            ArgumentValidation.IsNotNull(jObject, nameof(jObject));

            // The property is matched case-insensitively and read as an integer. The cast accepts
            // any integer, so a value outside the known cases yields a plain base DTO.
            var discriminator = (ObjectValidationErrorDtoDiscriminator)jObject.GetValue("discriminator", StringComparison.OrdinalIgnoreCase).Value<int>();
            switch (discriminator)
            {
                case ObjectValidationErrorDtoDiscriminator.Collection:
                    return new CollectionValidationErrorDto();
                case ObjectValidationErrorDtoDiscriminator.Property:
                    return new PropertyObjectValidationErrorDto();
                case ObjectValidationErrorDtoDiscriminator.InnerObject:
                    return new InnerObjectValidationErrorDto();
                case ObjectValidationErrorDtoDiscriminator.Object:
                    return new ObjectValidationErrorDto();
                default:
                    return new BaseObjectValidationErrorDto();
            }
        }
    }
}
