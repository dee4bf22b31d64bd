/*
 * Pairs a collection element's index with the DTO of its validation error.
 */
using RallavikSystems.Em2s;

namespace Lordetro.Em2s.Configuration.Common
{
    public class CollectionElementValidationErrorDto
    {
        public int Index { get; set; }

        public BaseObjectValidationErrorDto Error { get; set; }
    }
}
