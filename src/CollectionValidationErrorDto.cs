/*
 * Carries a collection property's validation error together with one indexed error per failing
 * element. It reports the Collection discriminator so readers rebuild it as this type.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using RallavikSystems.Em2s;

namespace Lordetro.Em2s.Configuration.Common
{
    [DataContract(Name = "CollectionValidationErrorDto", Namespace = "http://schemas.fendavia.com/configuration/1.0.0")]
    public class CollectionValidationErrorDto : ObjectValidationErrorDto
    {
        public CollectionValidationErrorDto()
        {
        }

        public CollectionValidationErrorDto(CollectionValidationError validationError) : base(validationError)
        {
            if (validationError != null)
            {
                DisplayName = validationError.DisplayName;
                // PropertyName is camel-cased for the wire form and stays null when the source has
                // none.
                PropertyName = validationError.PropertyName?.ToCamelCase();
                // A null element list becomes an empty array, so a non-null source always yields
                // non-null Errors.
                Errors = validationError.Errors?.Select(e => e.ToDto()).ToArray() ??
                         Array.Empty<CollectionElementValidationErrorDto>();
            }
        }

        public override ObjectValidationErrorDtoDiscriminator Discriminator =>
            ObjectValidationErrorDtoDiscriminator.Collection;

        [DataMember]
        public string PropertyName { get; set; }

        [DataMember]
        public CollectionElementValidationErrorDto[] Errors { get; set; }
    }
}
