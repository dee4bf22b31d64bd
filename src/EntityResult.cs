/*
 * Data-contract wrapper that pairs an entity with validation results. The second constructor
 * chains to the first, so both set Entity; ValidationResults stays null when only the entity is
 * given.
 */
using System.Runtime.Serialization;
using RallavikSystems.Em2s;

namespace Lordetro.Em2s.Configuration.Common;

[DataContract(Name = "EntityResult", Namespace = Consts.DataContractNamespace)]
public class EntityResult
{
    public EntityResult(EntityBase entity)
    {
        this.Entity = entity;
    }

    public EntityResult(EntityBase entity, ObjectValidationResultsDto validationResults) : this(entity)
    {
        this.ValidationResults = validationResults;
    }

    [DataMember]
    public IEntityBase Entity { get; set; }

    [DataMember]
    public ObjectValidationResultsDto ValidationResults { get; set; } = default!;
}
