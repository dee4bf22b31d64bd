/*
 * Camel-cases a string with one shared Json.NET strategy, for example turning "Instance" into
 * "instance".
 */
using Newtonsoft.Json.Serialization;

namespace Lordetro.Em2s.Configuration.Common
{
    public static class StringExtensions
    {
        public static string ToCamelCase(this string str) =>
            StringExtensions.NamingStrategy.GetPropertyName(str, false);

        private static readonly CamelCaseNamingStrategy NamingStrategy = new CamelCaseNamingStrategy();
    }
}
