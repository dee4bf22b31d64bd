/*
 * Round-trips the test model through Em2sEntitiesJsonSerializer with Site.Metadata. The written
 * $type is the model's "namespace:name", a Point becomes WKT text, a TimeSpan an ISO 8601 duration
 * and a LocalizableString its plain text. DocumentId is written even though EntityBase does not
 * mark it as a data member. Reading checks each $type against the type asked for.
 */
using NetTopologySuite.Geometries;
using Newtonsoft.Json;
using RallavikSystems.Em2s;
using RallavikSystems.Em2s.Geography;

namespace Lordetro.Em2s.Configuration.Common.Tests;

public class Em2sEntitiesJsonSerializerTests
{
    /// <summary>
    /// Keys are camel-cased unless told otherwise; false keeps the members' own names.
    /// </summary>
    private static Em2sEntitiesJsonSerializer Serializer(bool camelCasedProperties = true) =>
        new(Site.Metadata, new TextGeometryServices(), camelCasedProperties);

    private static Site NewSite() => new()
    {
        Id = Guid.NewGuid(),
        Name = "North",
        DocumentId = Guid.NewGuid(),
        Location = new Point(1, 2),
        OpeningTime = new TimeSpan(1, 30, 0),
        Title = LocalizableString.FromString("North site"),
        Levels = new[] { 1, 2 },
        Tags = new List<string> { "a", "b" },
    };

    [Fact]
    public void AnEntityRoundTripsThroughItsBaseType()
    {
        var site = NewSite();
        var serializer = Serializer();

        // Written as EntityBase, so only the $type tells ReadJson<EntityBase> to build a Site.
        var json = serializer.WriteJson<EntityBase>(site);

        Assert.Contains("\"$type\":\"http://example.test/model:Site\"", json);
        Assert.Contains("\"location\":\"POINT (1 2)\"", json);
        // 1 h 30 min is written as PT1H30M.
        Assert.Contains("\"openingTime\":\"PT1H30M\"", json);
        Assert.Contains("\"title\":\"North site\"", json);
        Assert.Contains($"\"documentId\":\"{site.DocumentId}\"", json);
        var read = Assert.IsType<Site>(serializer.ReadJson<EntityBase>(json));
        Assert.Equal(site.Id, read.Id);
        Assert.Equal("North", read.Name);
        Assert.Equal(site.DocumentId, read.DocumentId);
        Assert.Equal(site.Location, read.Location);
        Assert.Equal(site.OpeningTime, read.OpeningTime);
        Assert.Equal("North site", read.Title.Value);
        Assert.Equal(site.Levels, read.Levels);
        Assert.Equal(site.Tags, read.Tags);
    }

    [Fact]
    public void ReferencesKeepTheirInstanceAndCollectionsTheirElements()
    {
        var site = NewSite();
        var device = new Device { Id = Guid.NewGuid(), Name = "Pump", Site = new EntityReference<Site> { Instance = site } };
        var holder = NewSite();
        // Nests two levels: holder lists a device reference, and that device references another
        // site.
        holder.Devices = new EntityCollection<Device> { new EntityReference<Device> { Instance = device } };
        var serializer = Serializer();

        var read = serializer.ReadJson<Site>(serializer.WriteJson(holder));

        var reference = Assert.Single(read.Devices);
        // The reference gets back its Id and its full Instance, whose own reference again carries
        // the site's Instance.
        Assert.Equal(device.Id, reference.Id);
        Assert.Equal("Pump", reference.Instance.Name);
        Assert.Equal(site.Id, reference.Instance.Site.Id);
        Assert.Equal("North", reference.Instance.Site.Instance.Name);
    }

    [Fact]
    public void WithoutCamelCaseTheMembersKeepTheirOwnNames()
    {
        var site = NewSite();
        var device = new Device { Id = Guid.NewGuid(), Site = new EntityReference<Site> { Instance = site } };

        var json = Serializer(camelCasedProperties: false).WriteJson(device);

        // With camel case off, the reference and its Instance keep Pascal-case keys, and no
        // lower-case name key appears from either entity.
        Assert.Contains("\"Site\":{", json);
        Assert.Contains("\"Instance\":{", json);
        Assert.Contains($"\"DocumentId\":\"{site.DocumentId}\"", json);
        Assert.DoesNotContain("\"name\"", json);
    }

    [Fact]
    public void ATypeTheTargetCannotHoldIsRejected()
    {
        var serializer = Serializer();

        // JSON with no $type is a reader error; a Device's $type read as a Site, or a $type naming
        // a type outside the model, is a serialization error.
        Assert.Throws<JsonReaderException>(() => serializer.ReadJson<EntityBase>("{\"name\":\"North\"}"));
        var deviceJson = serializer.WriteJson(new Device { Id = Guid.NewGuid() });
        Assert.Throws<JsonSerializationException>(() => serializer.ReadJson<Site>(deviceJson));
        Assert.Throws<JsonSerializationException>(() => serializer.ReadJson<EntityQueryDto>("{\"properties\":[{\"value\":{\"$type\":\"System.UriBuilder\"}}]}"));
    }
}
