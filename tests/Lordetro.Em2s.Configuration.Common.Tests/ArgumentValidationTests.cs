/*
 * Checks that each ArgumentValidation guard returns quietly, or passes its value through, on valid
 * input. It also checks that a guard throws ArgumentException on a bad value and
 * ArgumentNullException on a missing one. The cases pin down edges a caller may not expect: which
 * nulls pass, which empty values count as missing, and that bounds are inclusive.
 */
namespace Lordetro.Em2s.Configuration.Common.Tests;

public class ArgumentValidationTests
{
    /// <summary>
    /// Its members are 1 and 2, so both 0 and 3 are undefined values.
    /// </summary>
    private enum Color
    {
        Red = 1,
        Blue = 2
    }

    [Fact]
    public void ValidValuesPass()
    {
        ArgumentValidation.ContainsNoneNull(new[] { "a" }, "names");
        Assert.Equal("a", ArgumentValidation.CheckNotNull("a", "name"));
        ArgumentValidation.IsNotNull(new object(), "value");
        ArgumentValidation.AllItemsAreNotNull(new[] { "a" }, "names");
        ArgumentValidation.IsValidId(1, "id");
        ArgumentValidation.IsValidId((int?)1, "id");
        ArgumentValidation.IsValidId(1L, "id");
        ArgumentValidation.IsValidId((long?)1, "id");
        ArgumentValidation.IsValidId(Guid.NewGuid(), "id");
        // A null Guid? passes, while a null int? or long? fails below; for Guids only Guid.Empty,
        // bare or nullable, is rejected.
        ArgumentValidation.IsValidId((Guid?)null, "id");
        // Null does not count as white space here; IsNotNullOrWhiteSpace is the guard that rejects
        // it.
        ArgumentValidation.IsNotWhiteSpace(null, "text");
        ArgumentValidation.IsNotNullOrWhiteSpace("a", "text");
        // The bound is inclusive: 5 against a minimum of 5 passes, while 4 fails below.
        ArgumentValidation.IsGreaterOrEqualThan(5, 5, "count");
        ArgumentValidation.IsDefined(Color.Blue, "color");
        // A single space is not empty, and an empty string throws ArgumentNullException rather
        // than ArgumentException.
        ArgumentValidation.IsNotNullOrEmpty(" ", "text");
        ArgumentValidation.IsValidGuid(Guid.NewGuid(), "id");
        Assert.Equal("a", ArgumentValidation.PassThroughNonNull("a"));
    }

    [Fact]
    public void InvalidValuesThrowArgumentException()
    {
        Assert.Throws<ArgumentException>(() => ArgumentValidation.IsValidId(0, "id"));
        Assert.Throws<ArgumentException>(() => ArgumentValidation.IsValidId((int?)null, "id"));
        Assert.Throws<ArgumentException>(() => ArgumentValidation.IsValidId(-1L, "id"));
        Assert.Throws<ArgumentException>(() => ArgumentValidation.IsValidId((long?)null, "id"));
        Assert.Throws<ArgumentException>(() => ArgumentValidation.IsValidId(Guid.Empty, "id"));
        Assert.Throws<ArgumentException>(() => ArgumentValidation.IsValidId((Guid?)Guid.Empty, "id"));
        Assert.Throws<ArgumentException>(() => ArgumentValidation.IsNotWhiteSpace("  ", "text"));
        Assert.Throws<ArgumentException>(() => ArgumentValidation.IsNotNullOrWhiteSpace(null, "text"));
        Assert.Throws<ArgumentException>(() => ArgumentValidation.IsGreaterOrEqualThan(4, 5, "count"));
        // (Color)3 casts without error but matches no member, so IsDefined rejects it.
        Assert.Throws<ArgumentException>(() => ArgumentValidation.IsDefined((Color)3, "color"));
        Assert.Throws<ArgumentException>(() => ArgumentValidation.IsValidGuid(Guid.Empty, "id"));
    }

    [Fact]
    public void MissingValuesThrowArgumentNullException()
    {
        var error = Assert.Throws<ArgumentNullException>(() => ArgumentValidation.ContainsNoneNull<string>(null, "names"));
        // The message quotes the parameter name.
        Assert.Contains("'names'", error.Message);
        Assert.Throws<ArgumentNullException>(() => ArgumentValidation.ContainsNoneNull(new[] { "a", null }, "names"));
        Assert.Throws<ArgumentNullException>(() => ArgumentValidation.CheckNotNull<string>(null, "name"));
        Assert.Throws<ArgumentNullException>(() => ArgumentValidation.IsNotNull(null, "value"));
        Assert.Throws<ArgumentNullException>(() => ArgumentValidation.AllItemsAreNotNull(new[] { "a", null }, "names"));
        Assert.Throws<ArgumentNullException>(() => ArgumentValidation.IsNotNullOrEmpty("", "text"));
        Assert.Throws<ArgumentNullException>(() => ArgumentValidation.PassThroughNonNull<string>(null));
    }
}
