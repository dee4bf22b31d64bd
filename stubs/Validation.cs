// Stand-in for the Em2s framework, which no registry serves: the validation errors that src calls.
namespace RallavikSystems.Em2s;

public enum ObjectValidationErrorType
{
    Error,
    Warning
}

public class ObjectValidationError
{
    public ObjectValidationError(ObjectValidationErrorType type, string message)
    {
        this.Type = type;
        this.Message = message;
    }

    public virtual ObjectValidationErrorType Type { get; }

    public string Message { get; }

    /// <summary>
    /// Error where any of the errors is one, else Warning.
    /// </summary>
    protected static ObjectValidationErrorType MostSevere(IEnumerable<ObjectValidationError> errors) =>
        errors?.Any(error => error?.Type == ObjectValidationErrorType.Error) == true
            ? ObjectValidationErrorType.Error
            : ObjectValidationErrorType.Warning;
}

public class PropertyObjectValidationError : ObjectValidationError
{
    public PropertyObjectValidationError(ObjectValidationErrorType type, string message, string propertyName,
        string displayName, object suggestedValue) : base(type, message)
    {
        this.PropertyName = propertyName;
        this.DisplayName = displayName;
        this.SuggestedValue = suggestedValue;
    }

    public string PropertyName { get; }

    public string DisplayName { get; }

    public object SuggestedValue { get; }
}

/// <summary>
/// Errors of an object held by a property; its type is the most severe of theirs.
/// </summary>
public class InnerObjectValidationError : ObjectValidationError
{
    public InnerObjectValidationError(IEnumerable<ObjectValidationError> errors, string objectName,
        string propertyName, string displayName) : base(default, null)
    {
        this.Errors = errors?.ToArray();
        this.ObjectName = objectName;
        this.PropertyName = propertyName;
        this.DisplayName = displayName;
    }

    public override ObjectValidationErrorType Type => MostSevere(this.Errors);

    public IReadOnlyList<ObjectValidationError> Errors { get; }

    public string ObjectName { get; }

    public string PropertyName { get; }

    public string DisplayName { get; }
}

/// <summary>
/// Errors of the elements of a collection property; its type is the most severe of theirs.
/// </summary>
public class CollectionValidationError : ObjectValidationError
{
    public CollectionValidationError(IEnumerable<CollectionElementValidationError> elements, string propertyName,
        string displayName) : base(default, null)
    {
        this.Errors = elements?.ToArray();
        this.PropertyName = propertyName;
        this.DisplayName = displayName;
    }

    public override ObjectValidationErrorType Type => MostSevere(this.Errors?.Select(element => element.Error));

    public IReadOnlyList<CollectionElementValidationError> Errors { get; }

    public string PropertyName { get; }

    public string DisplayName { get; }
}

public class CollectionElementValidationError
{
    public CollectionElementValidationError(int index, ObjectValidationError error)
    {
        this.Index = index;
        this.Error = error;
    }

    public int Index { get; }

    public ObjectValidationError Error { get; }
}
