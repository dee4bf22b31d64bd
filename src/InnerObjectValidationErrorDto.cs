/*
 * Carries validation errors found inside a nested object held by a property. It keeps the property
 * and object names and the nested errors as further DTOs, which may themselves be nested.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using RallavikSystems.Em2s;

namespace Lordetro.Em2s.Configuration.Common
{
    [DataContract(Name = "InnerObjectValidationErrorDto", Namespace = "http://schemas.fendavia.com/configuration/1.0.0")]
    public class InnerObjectValidationErrorDto : ObjectValidationErrorDto
    {
        public InnerObjectValidationErrorDto()
        {
        }

        public InnerObjectValidationErrorDto(InnerObjectValidationError validationError) : base(validationError)
        {
            if (validationError != null)
            {
                // The property name is camel-cased; a null name stays null.
                PropertyName = validationError.PropertyName?.ToCamelCase();
                DisplayName = validationError.DisplayName;
                ObjectName = validationError.ObjectName;
                // Nested errors are converted with ToDto, so each keeps its concrete subclass; a
                // null list becomes an empty array.
                Errors = validationError.Errors?.Select(e => e.ToDto()).ToArray() ??
                         Array.Empty<BaseObjectValidationErrorDto>();
            }
        }

        public override ObjectValidationErrorDtoDiscriminator Discriminator =>
            ObjectValidationErrorDtoDiscriminator.InnerObject;

        [DataMember]
        public string PropertyName { get; set; }

        [DataMember]
        public string ObjectName { get; set; }

        [DataMember]
        public BaseObjectValidationErrorDto[] Errors { get; set; }
    }
}
