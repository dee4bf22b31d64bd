// Stand-in for the Em2s framework, which no registry serves: the entity base types that src calls.
using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace RallavikSystems.Em2s;

public interface IObjectBase
{
    Guid Id { get; }
}

public interface IEntityBase : IObjectBase
{
    string Name { get; }
}

/// <summary>
/// Base of the model's entities; the system properties are not data members, so only a serializer
/// that asks for them writes them.
/// </summary>
[DataContract]
public abstract class EntityBase : IEntityBase
{
    [DataMember]
    public Guid Id { get; set; }

    [DataMember]
    public string Name { get; set; }

    public Guid DocumentId { get; set; }

    public int StartVersionId { get; set; }

    public int? EndVersionId { get; set; }

    public Guid[] ReferencesIds { get; set; }

    public string UserId { get; set; }

    public bool Conflicted { get; set; }
}

public interface IEntityReference
{
}

public class EntityReference : IEntityReference
{
    public Guid Id { get; set; }
}

public class EntityReference<T> : EntityReference where T : EntityBase
{
    private T instance;

    /// <summary>
    /// The referenced entity; setting it also sets the referenced Id.
    /// </summary>
    public T Instance
    {
        get => this.instance;
        set
        {
            this.instance = value;
            if (value != null)
            {
                this.Id = value.Id;
            }
        }
    }
}

/// <summary>
/// References to entities of one type; Add is its only public Add.
/// </summary>
public class EntityCollection<T> : Collection<EntityReference<T>> where T : EntityBase
{
}

/// <summary>
/// A nullable value as the services send it; the serializer only compares types against it.
/// </summary>
public sealed class WcfNullable<T> where T : struct
{
}

public sealed class LocalizableString
{
    private LocalizableString(string value)
    {
        this.Value = value;
    }

    public string Value { get; }

    public static LocalizableString FromString(string value) => value == null ? null : new LocalizableString(value);
}
