#nullable enable
using System.Diagnostics.CodeAnalysis;

namespace Lordetro
{
    /// <summary>
    /// Class for commun code to check method arguments.
    /// </summary>
    public static class ArgumentValidation
    {
        /// <summary>
        /// Checks that a collection is not null and contains no null value.
        /// </summary>
        /// <typeparam name="T">The value type.</typeparam>
        /// <param name="values">The value to check.</param>
        /// <param name="parameterName">The parameter name.</param>
        public static void ContainsNoneNull<T>(IEnumerable<T> values, string parameterName)
        {
            IsNotNull(values, parameterName);
            foreach (var value in values)
            {
                // The exception's message slot receives the text here, so ParamName is the full
                // sentence rather than the parameter name.
                if (value == null) throw new ArgumentNullException($"The specified collection '{parameterName}' contains null value.");
            }
        }

        /// <summary>
        /// Checks that a value is not null. If non-null, return that value. When non-null, can be used as func in an expression.
        /// </summary>
        /// <typeparam name="T">The value type.</typeparam>
        /// <param name="value">The value to check.</param>
        /// <param name="parameterName">The parameter name.</param>
        /// <returns>The <paramref name="value"/> argument.</returns>
        [return: NotNull]
        public static T CheckNotNull<T>(T value, string parameterName)
        {
            // For value types this comparison is never true, so only reference and nullable values
            // can fail.
            if (value == null)
            {
                throw new ArgumentNullException($"The specified parameter '{parameterName}' is null.");
            }

            return value;
        }

        /// <summary>
        /// Checks that a value is not null.
        /// </summary>
        /// <param name="value">The value to check.</param>
        /// <param name="parameterName">The parameter name.</param>
        public static void IsNotNull([NotNull] object? value, string parameterName)
        {
            if (value == null)
            {
                throw new ArgumentNullException($"The specified parameter '{parameterName}' is null.");
            }
        }

        /// <summary>
        /// Checks that all items of a collection are not null.
        /// </summary>
        /// <typeparam name="T">The type of items of the collection.</typeparam>
        /// <param name="collection">The collection to check.</param>
        /// <param name="parameterName">The parameter name.</param>
        public static void AllItemsAreNotNull<T>(IEnumerable<T>? collection, string parameterName) where T : class
        {
            // A null collection and a collection holding a null both raise the same "is null"
            // message.
            if (collection == null || collection.Any(i => i == null))
            {
                throw new ArgumentNullException($"The specified parameter '{parameterName}' is null.");
            }
        }

        /// <summary>
        /// Checks that a value is valid in order to be used as an Id (?? type).
        /// </summary>
        /// <param name="id">The value to check.</param>
        /// <param name="parameterName">The parameter name.</param>
        public static void IsValidId(int id, string parameterName)
        {
            // Zero and negative ids are rejected; 1 is the smallest accepted id.
            if (id <= 0)
            {
                throw new ArgumentException($"The specified parameter '{parameterName}' is not valid.");
            }
        }

        /// <summary>
        /// Checks that a value is valid in order to be used as an Id (?? type).
        /// </summary>
        /// <param name="id">The value to check.</param>
        /// <param name="parameterName">The parameter name.</param>
        public static void IsValidId(int? id, string parameterName)
        {
            // Unlike the nullable Guid overload, a null int id is rejected.
            if (id is null || id <= 0)
            {
                throw new ArgumentException($"The specified parameter '{parameterName}' is not valid.");
            }
        }

        /// <summary>
        /// Checks that a value is valid in order to be used as an Id (?? type).
        /// </summary>
        /// <param name="id">The value to check.</param>
        /// <param name="parameterName">The parameter name.</param>
        public static void IsValidId(long id, string parameterName)
        {
            if (id <= 0)
            {
                throw new ArgumentException($"The specified parameter '{parameterName}' is not valid.");
            }
        }

        /// <summary>
        /// Checks that a value is valid in order to be used as an Id (?? type).
        /// </summary>
        /// <param name="id">The value to check.</param>
        /// <param name="parameterName">The parameter name.</param>
        public static void IsValidId(long? id, string parameterName)
        {
            // Unlike the nullable Guid overload, a null long id is rejected.
            if (id is null || id <= 0)
            {
                throw new ArgumentException($"The specified parameter '{parameterName}' is not valid.");
            }
        }

        /// <summary>
        /// Checks that a value is valid in order to be used as an Id (?? type).
        /// </summary>
        /// <param name="id">The value to check.</param>
        /// <param name="parameterName">The parameter name.</param>
        public static void IsValidId(Guid id, string parameterName)
        {
            if (id == Guid.Empty)
            {
                throw new ArgumentException($"The specified parameter '{parameterName}' is not valid.");
            }
        }

        /// <summary>
        /// Checks that a value is valid in order to be used as an Id (?? type).
        /// </summary>
        /// <param name="id">The value to check.</param>
        /// <param name="parameterName">The parameter name.</param>
        public static void IsValidId(Guid? id, string parameterName)
        {
            // A null Guid passes; only a present Guid.Empty is rejected.
            if (id != null && id.Value == Guid.Empty)
            {
                throw new ArgumentException($"The specified parameter '{parameterName}' is not valid.");
            }
        }

        /// <summary>
        /// Checks that a string value is not empty.
        /// </summary>
        /// <param name="value">The value to check.</param>
        /// <param name="parameterName">The parameter name.</param>
        public static void IsNotWhiteSpace(string? value, string parameterName)
        {
            // Null passes; only empty or all-whitespace text is rejected, e.g. "  " fails but null
            // does not.
            if (value != null && value.Trim().Length == 0)
            {
                throw new ArgumentException($"The specified parameter '{parameterName}' is not valid.");
            }
        }

        /// <summary>
        /// Checks that a string value is not null or empty.
        /// </summary>
        /// <param name="value">The value to check.</param>
        /// <param name="parameterName">The parameter name.</param>
        public static void IsNotNullOrWhiteSpace(string? value, string parameterName)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                throw new ArgumentException($"The specified parameter '{parameterName}' is not valid.");
            }
        }

        /// <summary>
        /// Checks that a value is greater than or equal to a certain reference.
        /// </summary>
        /// <typeparam name="T">The value type.</typeparam>
        /// <param name="value">The value to check.</param>
        /// <param name="reference">The reference value.</param>
        /// <param name="parameterName">The parameter name.</param>
        public static void IsGreaterOrEqualThan<T>(T value, T reference, string parameterName) where T : IComparable
        {
            // Equal values pass; e.g. value 5 with reference 5 is accepted, 4 is not.
            if (value.CompareTo(reference) < 0)
            {
                throw new ArgumentException($"The specified parameter '{parameterName}' is not valid.");
            }
        }

        /// <summary>
        /// Checks that a enumerated value has a valid value.
        /// </summary>
        /// <param name="value">The value to check.</param>
        /// <param name="parameterName">The parameter name.</param>
        public static void IsDefined(Enum value, string parameterName)
        {
            // A combined flags value with no single named member, such as 3 when only 1 and 2 are
            // named, fails this check.
            if (value != null && !Enum.IsDefined(value.GetType(), value))
            {
                throw new ArgumentException($"The specified parameter '{parameterName}' is not valid.");
            }
        }

        /// <summary>
        /// Checks that a string value is not null or empty.
        /// </summary>
        /// <param name="value">The value to check.</param>
        /// <param name="parameterName">The parameter name.</param>
        public static void IsNotNullOrEmpty([ValidatedNotNull] string? value, string parameterName)
        {
            // Whitespace-only text such as " " passes; only null and "" fail.
            if (string.IsNullOrEmpty(value))
            {
                throw new ArgumentNullException($"The specified parameter '{parameterName}' is null.");
            }
        }

        /// <summary>
        /// Checks that a <see cref="Guid"/> value is valid.
        /// </summary>
        /// <param name="value">The value to check.</param>
        /// <param name="parameterName">The parameter name.</param>
        public static void IsValidGuid(Guid value, string parameterName)
        {
            if (value == Guid.Empty)
            {
                throw new ArgumentException($"Invalid guid value '{value}' for  '{parameterName}'.");
            }
        }

        /// <summary>
        /// Returns its argument unchanged so it can be used inline within an expression.
        /// </summary>
        [return: NotNull]
        public static TValue PassThroughNonNull<TValue>([ValidatedNotNull] TValue value)
        {
            if (value is null)
            {
                throw new ArgumentNullException("value");
            }

            return value;
        }

        /// <summary>
        /// Marker the parameter carries to signal it was checked for null; it has no behavior.
        /// </summary>
        [AttributeUsage(AttributeTargets.Parameter)]
        sealed class ValidatedNotNullAttribute : Attribute
        {
            public ValidatedNotNullAttribute()
            {
            }
        }
    }
}
