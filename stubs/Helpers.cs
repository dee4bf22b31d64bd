// Stand-in for the Em2s framework, which no registry serves: the helpers that src calls.
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Xml;

namespace RallavikSystems.Em2s;

public static class TimeSpanHelper
{
    /// <summary>
    /// Reads an ISO 8601 duration such as PT1H30M.
    /// </summary>
    public static TimeSpan ParseFromIso8601Format(string text) => XmlConvert.ToTimeSpan(text);

    public static string ToStringIso8601Format(TimeSpan value) => XmlConvert.ToString(value);
}

public static class StringHelper
{
    public static string FormatCurrentCulture(string format, params object[] args) =>
        string.Format(CultureInfo.CurrentCulture, format, args);
}

public static class EnumerableExtensions
{
    public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
    {
        foreach (var item in source)
        {
            action(item);
        }
    }
}

public static class ReflectionHelper
{
    private const BindingFlags InstanceMembers = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    public static IEnumerable<PropertyInfo> GetProperties(Type type) => type.GetProperties(InstanceMembers);

    /// <summary>
    /// Calls the parameterless constructor where there is one, else gives an uninitialized object.
    /// </summary>
    public static object InstantiateOrGetUninitialized(Type type)
    {
        var constructor = type.GetConstructor(InstanceMembers, Type.EmptyTypes);
        return constructor != null ? constructor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(type);
    }

    /// <summary>
    /// Resolves an assembly-qualified name, or a full name in the loaded assemblies.
    /// </summary>
    public static Type GetType(string name, bool throwOnError)
    {
        var type = Type.GetType(name, false) ?? AppDomain.CurrentDomain.GetAssemblies()
            .Select(assembly => assembly.GetType(name, false))
            .FirstOrDefault(found => found != null);
        if (type == null && throwOnError)
        {
            throw new TypeLoadException($"Type '{name}' was not found.");
        }

        return type;
    }

    public static bool IsDataMember(this MemberInfo member) => member.IsDefined(typeof(DataMemberAttribute), true);
}
