/*
 * Lists the kinds of validation error DTO, one value each.
 */
using RallavikSystems.Em2s;

namespace Lordetro.Em2s.Configuration.Common
{
	public enum ObjectValidationErrorDtoDiscriminator
	{
		Object,
		Collection,
		Property,
		InnerObject
	}
}
