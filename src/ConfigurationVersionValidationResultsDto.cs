/*
 * Wraps a whole configuration version's validation outcome: per-object results plus errors not
 * tied to one object, with summary flags computed from both.
 */
using System.Linq;
using RallavikSystems.Em2s;
using RallavikSystems.Em2s.Configuration;

namespace Lordetro.Em2s.Configuration.Common
{
    public class ConfigurationVersionValidationResultsDto
    {
        public ConfigurationVersionValidationResultsDto(ConfigurationVersionValidationResults results)
        {
            if (results != null)
            {
                // Unlike the other DTO constructors, a null source list is kept as null rather
                // than replaced with an empty array.
                ObjectsResults = results.ObjectsResults?.Select(r => r.ToDto()).ToArray();
                Errors = results.Errors?.Select(r => r.ToDto()).ToArray();
            }
        }

        public ObjectValidationResultsDto[] ObjectsResults { get; set; }

        public BaseObjectValidationErrorDto[] Errors { get; set; }

        public bool HasErrors
        {
            get
            {
                // A flag is true if any object result reports it or any top-level error has that
                // severity; null arrays count as none.
                return ObjectsResults?.Any(objectResults => objectResults.HasErrors) == true ||
                       Errors?.Any(error => error.Type == ObjectValidationErrorType.Error) == true;
            }
        }

        public bool HasWarnings
        {
            get
            {
                return ObjectsResults?.Any(objectResults => objectResults.HasWarnings) == true ||
                       Errors?.Any(error => error.Type == ObjectValidationErrorType.Warning) == true;
            }
        }
    }
}
