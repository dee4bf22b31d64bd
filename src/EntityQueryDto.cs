/*
 * Mutable query parameters: data-contract names, optional parent, version, entity and reference
 * ids, a references-information flag and EntityQueryPropertyDto items.
 */
namespace Lordetro.Em2s.Configuration.Common;

public class EntityQueryDto
{
    public string[] DataContractFullNames { get; set; }

    public Guid? ParentId { get; set; }

    public int? VersionId { get; set; }

    public Guid? EntityId { get; set; }
    public Guid? ReferenceId { get; set; }
    public bool IncludeEntityReferencesInformation { get; set; }

    public EntityQueryPropertyDto[] Properties { get; set; }
}
