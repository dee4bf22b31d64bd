/*
 * Mutable request data: a required data-contract full name, an optional parent id, a
 * save-after-create flag and optional naming fields.
 */
#nullable enable
namespace Lordetro.Em2s.Configuration.Common;

public class CreateObjectInfo
{
    public string DataContractFullName { get; set; } = default!;
    public Guid? ParentId { get; set; }
    public bool SaveEntityAfterCreate { get; set; }
    public string? EntityName { get; set; }
    public string? OwnerDataContractFullName { get; set; }
    public string? MemberName { get; set; }
}
