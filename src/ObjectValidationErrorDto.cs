/*
 * Concrete DTO for a plain validation error with only the base members. Collection and
 * inner-object error DTOs derive from it, and it reports the Object discriminator.
 */
using System.Runtime.Serialization;
using RallavikSystems.Em2s;

namespace Lordetro.Em2s.Configuration.Common
{
    [DataContract(Name = "ObjectValidationErrorDto", Namespace = "http://schemas.fendavia.com/configuration/1.0.0")]
    public class ObjectValidationErrorDto : BaseObjectValidationErrorDto
    {
        public ObjectValidationErrorDto()
        {
        }

        public ObjectValidationErrorDto(ObjectValidationError validationError) : base(validationError)
        {
        }

        public override ObjectValidationErrorDtoDiscriminator Discriminator => ObjectValidationErrorDtoDiscriminator.Object;
    }
}
