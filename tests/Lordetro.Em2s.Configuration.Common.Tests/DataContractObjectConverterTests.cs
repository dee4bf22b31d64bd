/*
 * Checks DataContractObjectConverter. Writing adds a $type with the full CLR name beside
 * camel-cased members, and reading needs a $type naming a type that is found and that the target
 * can hold.
 */
using System.Configuration;
using Newtonsoft.Json;

namespace Lordetro.Em2s.Configuration.Common.Tests;

public class DataContractObjectConverterTests
{
    private static readonly DataContractObjectConverter Converter = new(typeof(DefaultSimulationSettingsDto).Assembly);

    [Fact]
    public void ADataContractObjectRoundTripsWithItsType()
    {
        var json = JsonConvert.SerializeObject(new DefaultSimulationSettingsDto { ConfigurationVersionId = 7 }, Converter);

        Assert.Contains("\"configurationVersionId\":7", json);
        Assert.Contains("\"$type\":\"Lordetro.Em2s.Configuration.Common.DefaultSimulationSettingsDto\"", json);
        var read = JsonConvert.DeserializeObject<DefaultSimulationSettingsDto>(json, Converter);
        Assert.Equal(7, read.ConfigurationVersionId);
    }

    [Theory]
    [InlineData("{\"configurationVersionId\":7}")]
    [InlineData("{\"$type\":\"Elsewhere.SettingsDto\"}")]
    [InlineData("{\"$type\":\"Lordetro.Em2s.Configuration.Common.ObjectBase\"}")]
    public void AMissingUnknownOrIncompatibleTypeIsAConfigurationError(string json)
    {
        // The three cases are: no $type, a type name that is not found, and a type that is not a
        // DefaultSimulationSettingsDto.
        Assert.Throws<ConfigurationErrorsException>(() => JsonConvert.DeserializeObject<DefaultSimulationSettingsDto>(json, Converter));
    }
}
