/*
 * Data contract carrying one configuration version id, serialized under the explicit member name
 * configurationVersionId.
 */
using System.Runtime.Serialization;

namespace Lordetro.Em2s.Configuration.Common
{
    [DataContract(Name = "DefaultSimulationSettingsDto", Namespace = "http://schemas.fendavia.com/configuration/1.0.0")]
    public class DefaultSimulationSettingsDto
    {
        [DataMember(Name = "configurationVersionId")]
        public int ConfigurationVersionId { get; set; }
    }
}
