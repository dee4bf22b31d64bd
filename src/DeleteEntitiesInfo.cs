/*
 * Carries the Guid ids, exposed as a data member.
 */
#nullable enable
using System.Runtime.Serialization;

namespace Lordetro.Em2s.Configuration.Common;

public class DeleteEntitiesInfo
{
    [DataMember]
    public IEnumerable<Guid> Ids { get; set; } = default!;
}
