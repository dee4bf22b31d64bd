/*
 * Data-contract DTO for a property validation error that copies the property name in camel case,
 * the display name and the suggested value, and reports the Property discriminator.
 */
using System.Runtime.Serialization;

namespace Lordetro.Em2s.Configuration.Common
{
	[DataContract(Name = "PropertyObjectValidationErrorDto",
		Namespace = Consts.DataContractNamespace)]
	public class PropertyObjectValidationErrorDto : ObjectValidationErrorDto
	{
		public PropertyObjectValidationErrorDto() { }

		public PropertyObjectValidationErrorDto(RallavikSystems.Em2s.PropertyObjectValidationError validationError) : base(validationError)
		{
			// With a null error, the values set below stay unset.
			if (validationError == null)
				return;
			// For example, "FirstName" becomes "firstName"; a null name stays null.
			PropertyName = validationError.PropertyName?.ToCamelCase();
			DisplayName = validationError.DisplayName;
			SuggestedValue = validationError.SuggestedValue;
		}

		public override ObjectValidationErrorDtoDiscriminator Discriminator
		{
			get { return ObjectValidationErrorDtoDiscriminator.Property; }
		}

		[DataMember]
		public string PropertyName { get; set; }

		[DataMember]
		public object SuggestedValue { get; set; }
	}
}
