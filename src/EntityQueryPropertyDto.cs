/*
 * One property filter of an entity query: its name, its value, and whether matching uses Contains.
 */
namespace Lordetro.Em2s.Configuration.Common
{
    public class EntityQueryPropertyDto
    {
        public string Name { get; set; }

        public bool UseContainsOperator { get; set; }

        public object Value { get; set; }
    }
}
