// Stand-in for the Em2s framework, which no registry serves: the model metadata that src calls.
using System.Reflection;
using System.Runtime.Serialization;

namespace RallavikSystems.Em2s.Metadata;

public interface IModelMetadata
{
    /// <summary>
    /// Null for a type that the model does not hold.
    /// </summary>
    TypeMetadata GetTypeMetadata(Type type);

    /// <summary>
    /// Null for a name that the model does not hold.
    /// </summary>
    TypeMetadata GetTypeMetadata(string dataContractFullName);
}

public class TypeMetadata
{
    public TypeMetadata(Type clrType, string dataContractFullName)
    {
        this.ClrType = clrType;
        this.DataContractFullName = dataContractFullName;
    }

    public Type ClrType { get; }

    /// <summary>
    /// The [DataContract]'s namespace and name, as "namespace:name".
    /// </summary>
    public string DataContractFullName { get; }
}

/// <summary>
/// The model's types, each named by its [DataContract]'s namespace and name.
/// </summary>
public class ModelMetadata : IModelMetadata
{
    private readonly Dictionary<Type, TypeMetadata> byType = new();
    private readonly Dictionary<string, TypeMetadata> byName = new();

    public ModelMetadata(params Type[] modelTypes)
    {
        foreach (var type in modelTypes)
        {
            var contract = type.GetCustomAttribute<DataContractAttribute>();
            var metadata = new TypeMetadata(type, $"{contract?.Namespace ?? type.Namespace}:{contract?.Name ?? type.Name}");
            this.byType.Add(type, metadata);
            this.byName.Add(metadata.DataContractFullName, metadata);
        }
    }

    public TypeMetadata GetTypeMetadata(Type type) => this.byType.GetValueOrDefault(type);

    public TypeMetadata GetTypeMetadata(string dataContractFullName) => this.byName.GetValueOrDefault(dataContractFullName);
}
