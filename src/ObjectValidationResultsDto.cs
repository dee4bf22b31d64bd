/*
 * Serializable validation outcome for one object: its id, names and error DTOs, with error and
 * warning flags derived from the errors' severities.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using RallavikSystems.Em2s;
using RallavikSystems.Em2s.Configuration;

namespace Lordetro.Em2s.Configuration.Common
{
    [DataContract(Name = "ObjectValidationResultsDto", Namespace = "http://schemas.fendavia.com/configuration/1.0.0")]
    public class ObjectValidationResultsDto
    {
        public ObjectValidationResultsDto(ObjectValidationResults result)
        {
            if (result != null)
            {
                ObjectId = result.ObjectId;
                ObjectName = result.ObjectName;
                ParentName = result.ParentName;
                // A null error list becomes an empty array; each error keeps its concrete DTO
                // subclass through ToDto.
                Errors = result.Errors?.Select(e => e.ToDto()).ToArray() ?? Array.Empty<BaseObjectValidationErrorDto>();
            }
        }

        [DataMember]
        public Guid ObjectId { get; set; }

        [DataMember]
        public string ObjectName { get; set; }

        [DataMember]
        public BaseObjectValidationErrorDto[] Errors { get; set; }


        [DataMember]
        public bool HasErrors
        {
            // True when any error has Error severity; a null Errors array gives false.
            get { return Errors?.Any(error => error.Type == ObjectValidationErrorType.Error) == true; }
            // The empty setter discards any assigned or deserialized value, so the flag always
            // reflects the current Errors.
            internal set { }
        }

        [DataMember]
        public bool HasWarnings
        {
            get { return Errors?.Any(error => error.Type == ObjectValidationErrorType.Warning) == true; }
            internal set { }
        }

        [DataMember]
        public string ParentName { get; set; }
    }
}
