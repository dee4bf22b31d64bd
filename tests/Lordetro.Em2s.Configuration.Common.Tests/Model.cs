using System.Runtime.Serialization;
using NetTopologySuite.Geometries;
using RallavikSystems.Em2s;
using RallavikSystems.Em2s.Metadata;

namespace Lordetro.Em2s.Configuration.Common.Tests;

/// <summary>
/// The caller's model: two entity types, one referencing the other.
/// </summary>
[DataContract(Name = "Site", Namespace = "http://example.test/model")]
public class Site : EntityBase
{
    public static readonly IModelMetadata Metadata = new ModelMetadata(typeof(Site), typeof(Device));

    [DataMember]
    public Point Location { get; set; }

    [DataMember]
    public TimeSpan OpeningTime { get; set; }

    [DataMember]
    public LocalizableString Title { get; set; }

    [DataMember]
    public int[] Levels { get; set; }

    [DataMember]
    public List<string> Tags { get; set; }

    /// <summary>
    /// A collection of Device references; since Device.Site points back to a Site, references can
    /// nest.
    /// </summary>
    [DataMember]
    public EntityCollection<Device> Devices { get; set; }
}

[DataContract(Name = "Device", Namespace = "http://example.test/model")]
public class Device : EntityBase
{
    [DataMember]
    public EntityReference<Site> Site { get; set; }
}
