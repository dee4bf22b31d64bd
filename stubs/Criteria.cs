// Stand-in for the Em2s framework, which no registry serves: the entity search criteria that src calls.
namespace RallavikSystems.Em2s;

public class EntityCriteria
{
    public int? VersionId { get; set; }

    public Guid? EntityId { get; set; }

    public Guid? ReferenceId { get; set; }

    public bool IncludeEntityReferencesInformation { get; set; }

    public EntityParentCriteria ParentCriteria { get; set; }

    public ICollection<Type> Types { get; } = new List<Type>();

    public ICollection<EntityPropertyCriteria> Properties { get; } = new List<EntityPropertyCriteria>();
}

public class EntityParentCriteria
{
    public Guid ParentId { get; set; }
}

public class EntityPropertyCriteria
{
    public EntityPropertyCriteria(string name, EntityPropertyOperatorCriteria @operator, object value)
    {
        this.Name = name;
        this.Operator = @operator;
        this.Value = value;
    }

    public string Name { get; }

    public EntityPropertyOperatorCriteria Operator { get; }

    public object Value { get; }
}

public enum EntityPropertyOperatorCriteria
{
    Equal,
    Contains
}
