// Stand-in for the Em2s framework, which no registry serves: the validation results that src calls.
namespace RallavikSystems.Em2s.Configuration;

public class ObjectValidationResults
{
    public ObjectValidationResults(IObjectBase validatedObject, string objectName, IEnumerable<ObjectValidationError> errors)
    {
        this.ObjectId = validatedObject.Id;
        this.ObjectName = objectName;
        this.Errors = errors?.ToArray();
    }

    public ObjectValidationResults(IEntityBase entity, IEnumerable<ObjectValidationError> errors)
        : this(entity, entity.Name, errors)
    {
    }

    public Guid ObjectId { get; }

    public string ObjectName { get; }

    public string ParentName { get; set; }

    public IReadOnlyList<ObjectValidationError> Errors { get; }
}

public class ConfigurationVersionValidationResults
{
    public ConfigurationVersionValidationResults(IEnumerable<ObjectValidationResults> objectsResults,
        IEnumerable<ObjectValidationError> errors)
    {
        this.ObjectsResults = objectsResults?.ToArray();
        this.Errors = errors?.ToArray();
    }

    public IReadOnlyList<ObjectValidationResults> ObjectsResults { get; }

    public IReadOnlyList<ObjectValidationError> Errors { get; }
}
