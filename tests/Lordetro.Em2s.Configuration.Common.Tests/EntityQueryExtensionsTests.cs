/*
 * Checks ConvertToEntityQuery and ConvertToEntityCriteria, which map EntityCriteria to
 * EntityQueryDto and back. On the way out each CLR type becomes its data-contract full name
 * through the model metadata, and the way back reverses it. Empty filters stay null rather than
 * empty, and a name the metadata lacks is refused.
 */
using RallavikSystems.Em2s;

namespace Lordetro.Em2s.Configuration.Common.Tests;

public class EntityQueryExtensionsTests
{
    [Fact]
    public void CriteriaRoundTripThroughAQuery()
    {
        var criteria = new EntityCriteria
        {
            VersionId = 3,
            EntityId = Guid.NewGuid(),
            ReferenceId = Guid.NewGuid(),
            IncludeEntityReferencesInformation = true,
            ParentCriteria = new EntityParentCriteria { ParentId = Guid.NewGuid() },
        };
        criteria.Types.Add(typeof(Site));
        criteria.Types.Add(typeof(Device));
        criteria.Properties.Add(new EntityPropertyCriteria("Name", EntityPropertyOperatorCriteria.Contains, "Nor"));
        criteria.Properties.Add(new EntityPropertyCriteria("Level", EntityPropertyOperatorCriteria.Equal, 2));

        var query = criteria.ConvertToEntityQuery(Site.Metadata);
        // The names keep the order in which the types were added.
        Assert.Equal(new[] { "http://example.test/model:Site", "http://example.test/model:Device" }, query.DataContractFullNames);
        Assert.Equal(criteria.ParentCriteria.ParentId, query.ParentId);
        // Contains maps to UseContainsOperator true and Equal to false, in the order of the
        // properties.
        Assert.Equal(new[] { true, false }, query.Properties.Select(p => p.UseContainsOperator));

        var back = query.ConvertToEntityCriteria(Site.Metadata);
        Assert.Equal((3, criteria.EntityId, criteria.ReferenceId, true), (back.VersionId, back.EntityId, back.ReferenceId, back.IncludeEntityReferencesInformation));
        Assert.Equal(criteria.ParentCriteria.ParentId, back.ParentCriteria.ParentId);
        // The types come back from their names through the same metadata.
        Assert.Equal(criteria.Types, back.Types);
        Assert.Equal(
            criteria.Properties.Select(p => (p.Name, p.Operator, p.Value)),
            back.Properties.Select(p => (p.Name, p.Operator, p.Value)));
    }

    [Fact]
    public void EmptyFiltersStayUnset()
    {
        var query = new EntityCriteria().ConvertToEntityQuery(Site.Metadata);

        // Empty Types and Properties give null rather than empty arrays, and a missing
        // ParentCriteria stays null after the round trip.
        Assert.Null(query.DataContractFullNames);
        Assert.Null(query.Properties);
        Assert.Null(query.ConvertToEntityCriteria(Site.Metadata).ParentCriteria);
    }

    [Fact]
    public void AnUnknownDataContractNameIsRejected()
    {
        var query = new EntityQueryDto { DataContractFullNames = new[] { "http://example.test/model:Valve" } };

        // Valve is not in the metadata, which holds only Site and Device; the error message names
        // the unknown name.
        var error = Assert.Throws<ArgumentException>(() => query.ConvertToEntityCriteria(Site.Metadata));
        Assert.Contains("http://example.test/model:Valve", error.Message);
    }
}
