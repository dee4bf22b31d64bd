using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Linq;
using System.Reflection;
using RallavikSystems.Em2s;
using RallavikSystems.Em2s.Metadata;

namespace Lordetro.Em2s.Configuration.Common
{
    /// <summary>
    /// Binder for DataContractSerializer
    /// </summary>
    internal class DataContractSerializationBinder : ISerializationBinder
    {
        private readonly IModelMetadata modelMetadata;

        /// <summary>
        /// Create a new instance of <see cref="DataContractSerializationBinder"/>
        /// </summary>
        public DataContractSerializationBinder(IModelMetadata modelMetadata)
        {
            this.modelMetadata = modelMetadata;
        }

        /// <summary>
        /// Bind a type to a name
        /// </summary>
        /// <param name="serializedType">
        /// Type of the serialized.
        /// </param>
        public void BindToName(Type serializedType, out string assemblyName, out string typeName)
        {
	        // Model types are written by data-contract name with no assembly, so readers resolve
	        // them through the metadata. All other types get their full name plus the short
	        // assembly name.
	        var tm = modelMetadata.GetTypeMetadata(serializedType);
			if (tm != null)
	        {
		        typeName = tm.DataContractFullName;
		        assemblyName = null;
	        }
	        else
	        {
		        typeName = serializedType.FullName;
		        assemblyName = serializedType.Assembly.GetName().Name;
			}
        }

        /// <summary>
        /// Bind a name to a type
        /// </summary>
        /// <returns>Resoltved type of name</returns>
        public Type BindToType(string assemblyName, string typeName)
        {
	        // A metadata match takes priority over any CLR type of the same name.
	        var tm = modelMetadata.GetTypeMetadata(typeName);
			if (tm != null)
				return tm.ClrType;

	        var type = string.IsNullOrEmpty(assemblyName)
		        ? ReflectionHelper.GetType(typeName, true)
		        : ReflectionHelper.GetType(typeName + ", " + assemblyName, true);
	        // Outside the model, only value types, strings, and types from this library or the
	        // EntityBase assembly are accepted, and only if every generic argument passes the same
	        // test. A List<> from the core library is refused.
	        if (!IsKnownType(type))
		        throw new JsonSerializationException($"Type '{typeName}' is neither in the model nor in this library or its framework.");
	        return type;
        }

        /// <summary>
        /// A type outside the model is known only in this library or its framework, and only over
        /// known types or plain values.
        /// </summary>
        private bool IsKnownType(Type type) =>
	        type.IsValueType || type == typeof(string) || modelMetadata.GetTypeMetadata(type) != null
	        || ((type.Assembly == typeof(DataContractSerializationBinder).Assembly || type.Assembly == typeof(EntityBase).Assembly)
		        && type.GenericTypeArguments.All(IsKnownType));
    }
}
