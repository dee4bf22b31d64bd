/*
 * Minimal serializable IObjectBase holding only a Guid Id; ToServiceObject wraps a result's
 * ObjectId in it.
 */
using System;
using System.Runtime.Serialization;
using RallavikSystems.Em2s;

namespace Lordetro.Em2s.Configuration.Common
{
    [DataContract(Name = "ObjectBase", Namespace = "http://schemas.fendavia.com/configuration/1.0.0")]
    public class ObjectBase : IObjectBase
    {
        [DataMember]
        public Guid Id { get; set; }
    }
}
