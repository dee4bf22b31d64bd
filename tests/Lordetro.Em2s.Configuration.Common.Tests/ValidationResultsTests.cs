/*
 * Checks the conversions of validation results. ToDto makes transfer objects with HasErrors and
 * HasWarnings flags, and ToServiceObject turns them back into service types. Results can also
 * travel inside an EntityResult through the entity serializer, and error DTOs written by
 * System.Text.Json are read by Newtonsoft.Json into their own derived types. Nested errors are
 * checked at each level, since inner and collection errors take their type from their children.
 */
using Newtonsoft.Json;
using RallavikSystems.Em2s;
using RallavikSystems.Em2s.Configuration;
using RallavikSystems.Em2s.Geography;
using static RallavikSystems.Em2s.ObjectValidationErrorType;

namespace Lordetro.Em2s.Configuration.Common.Tests;

public class ValidationResultsTests
{
    /// <summary>
    /// One error of each kind: a property warning, an inner error holding a warning, a collection
    /// error whose element at index 2 is an Error, and a plain warning. The set therefore has both
    /// severities, with the only Error two levels down.
    /// </summary>
    private static ObjectValidationResults Results(Guid id) => new(new ObjectBase { Id = id }, "North", new ObjectValidationError[]
    {
        new PropertyObjectValidationError(Warning, "Too long", "ShortName", "Short name", "Nor"),
        new InnerObjectValidationError(new[] { new ObjectValidationError(Warning, "No street") }, "Address", "HomeAddress", "Home address"),
        new CollectionValidationError(new[] { new CollectionElementValidationError(2, new ObjectValidationError(Error, "Empty")) }, "Lines", "Lines"),
        new ObjectValidationError(Warning, "Unused"),
    });

    [Fact]
    public void ResultsBecomeDtosAndComeBack()
    {
        var id = Guid.NewGuid();

        var dto = Results(id).ToDto();

        // HasErrors comes from the collection element's Error, and HasWarnings from the warnings.
        Assert.Equal((id, "North", true, true), (dto.ObjectId, dto.ObjectName, dto.HasErrors, dto.HasWarnings));
        var property = Assert.IsType<PropertyObjectValidationErrorDto>(dto.Errors[0]);
        // ToDto camel-cases the property name, from ShortName to shortName, but keeps the display
        // name as given.
        Assert.Equal(("shortName", "Short name", "Nor", "Too long", Warning), (property.PropertyName, property.DisplayName, property.SuggestedValue, property.Message, property.Type));
        var inner = Assert.IsType<InnerObjectValidationErrorDto>(dto.Errors[1]);
        Assert.Equal(("homeAddress", "Address", Warning), (inner.PropertyName, inner.ObjectName, inner.Type));
        Assert.Equal("No street", Assert.IsType<ObjectValidationErrorDto>(Assert.Single(inner.Errors)).Message);
        var collection = Assert.IsType<CollectionValidationErrorDto>(dto.Errors[2]);
        // The collection's type is Error, the most severe of its elements.
        Assert.Equal(("lines", Error), (collection.PropertyName, collection.Type));
        var element = Assert.Single(collection.Errors);
        Assert.Equal((2, "Empty"), (element.Index, element.Error.Message));
        Assert.IsType<ObjectValidationErrorDto>(dto.Errors[3]);

        var back = dto.ToServiceObject();

        Assert.Equal((id, "North"), (back.ObjectId, back.ObjectName));
        var backProperty = Assert.IsType<PropertyObjectValidationError>(back.Errors[0]);
        // The way back keeps shortName and does not restore ShortName.
        Assert.Equal(("shortName", "Nor", Warning), (backProperty.PropertyName, backProperty.SuggestedValue, backProperty.Type));
        var backInner = Assert.IsType<InnerObjectValidationError>(back.Errors[1]);
        Assert.Equal(("homeAddress", "No street"), (backInner.PropertyName, Assert.Single(backInner.Errors).Message));
        var backElement = Assert.Single(Assert.IsType<CollectionValidationError>(back.Errors[2]).Errors);
        Assert.Equal((2, Error), (backElement.Index, backElement.Error.Type));
        Assert.Equal("Unused", Assert.IsType<ObjectValidationError>(back.Errors[3]).Message);
    }

    [Fact]
    public void VersionResultsFlagErrorsAndWarningsFromObjectsAndVersion()
    {
        var warningsOnly = new ObjectValidationResults(new ObjectBase { Id = Guid.NewGuid() }, "South", new[] { new ObjectValidationError(Warning, "Unused") });

        var objectWarning = new ConfigurationVersionValidationResults(new[] { warningsOnly }, null).ToDto();
        var versionError = new ConfigurationVersionValidationResults(null, new[] { new ObjectValidationError(Error, "Cycle") }).ToDto();

        // An object's warnings alone set HasWarnings, and a version Error alone sets HasErrors
        // without HasWarnings; a null list on either side counts as none.
        Assert.Equal((false, true), (objectWarning.HasErrors, objectWarning.HasWarnings));
        Assert.Equal((true, false), (versionError.HasErrors, versionError.HasWarnings));
        var back = versionError.ToServiceObject();
        // Null object results come back as an empty list, not null.
        Assert.Empty(back.ObjectsResults);
        Assert.Equal("Cycle", Assert.Single(back.Errors).Message);
    }

    [Fact]
    public void AnEntityResultGivesTheResultsOfItsEntity()
    {
        var site = new Site { Id = Guid.NewGuid(), Name = "North" };
        var serializer = new Em2sEntitiesJsonSerializer(Site.Metadata, new TextGeometryServices());

        // The entity and its results DTO travel together through WriteJson and ReadJson, and then
        // become service results again.
        var read = serializer.ReadJson<EntityResult>(serializer.WriteJson(new EntityResult(site, Results(site.Id).ToDto())));
        var results = read.ConvertToObjectValidationResults();

        // All four errors survive in order, along with the suggested value and the collection
        // error's type.
        Assert.Equal((site.Id, "North", 4), (results.ObjectId, results.ObjectName, results.Errors.Count));
        Assert.Equal("Nor", Assert.IsType<PropertyObjectValidationError>(results.Errors[0]).SuggestedValue);
        Assert.IsType<CollectionValidationError>(results.Errors[2]);
        // Called on a null EntityResult, the extension gives null rather than throwing.
        Assert.Null(((EntityResult)null).ConvertToObjectValidationResults());
    }

    [Fact]
    public void ErrorsWrittenBySystemTextJsonAreReadBackByNewtonsoftInTheirOwnTypes()
    {
        var errors = Results(Guid.NewGuid()).ToDto().Errors;

        var json = System.Text.Json.JsonSerializer.Serialize(errors);

        // System.Text.Json with default options writes Pascal-case keys, while values such as
        // shortName stay as ToDto made them.
        Assert.Contains("\"PropertyName\":\"shortName\"", json);
        Assert.Contains("\"ObjectName\":\"Address\"", json);
        Assert.Contains("\"Index\":2", json);
        var read = JsonConvert.DeserializeObject<BaseObjectValidationErrorDto[]>(json);
        // Newtonsoft rebuilds each element as the same derived type, in the same order.
        Assert.Equal(errors.Select(e => e.GetType()), read.Select(e => e.GetType()));
        Assert.Equal("Nor", ((PropertyObjectValidationErrorDto)read[0]).SuggestedValue);
        Assert.IsType<ObjectValidationErrorDto>(Assert.Single(((InnerObjectValidationErrorDto)read[1]).Errors));
        Assert.Equal("Empty", Assert.Single(((CollectionValidationErrorDto)read[2]).Errors).Error.Message);
    }

    [Fact]
    public void AnUnknownDiscriminatorGivesTheBaseType()
    {
        // Discriminator 9 matches no derived type, so the base type is built; the lower-case
        // message key still fills Message.
        var read = JsonConvert.DeserializeObject<BaseObjectValidationErrorDto>("{\"discriminator\":9,\"message\":\"Odd\"}");

        Assert.Equal((typeof(BaseObjectValidationErrorDto), "Odd"), (read.GetType(), read.Message));
        Assert.Contains("\"Message\":\"Odd\"", System.Text.Json.JsonSerializer.Serialize(read));
    }
}
