/*
 * Converts between the domain EntityCriteria and the serializable EntityQueryDto in both
 * directions, using the model metadata to translate CLR types into DataContract full names and
 * back. Scalars are copied directly, and the parent is flattened to a nullable ParentId. Property
 * filters reduce their operator to a Contains flag.
 */
using System;
using System.Linq;
using RallavikSystems.Em2s;
using RallavikSystems.Em2s.Metadata;

namespace Lordetro.Em2s.Configuration.Common
{
    public static class EntityQueryExtensions
    {
        public static EntityQueryDto ConvertToEntityQuery(this EntityCriteria entityCriteria, IModelMetadata modelMetadata)
        {
            var query = new EntityQueryDto { 
                VersionId = entityCriteria.VersionId,
                EntityId = entityCriteria.EntityId,
                ReferenceId = entityCriteria.ReferenceId,
                IncludeEntityReferencesInformation = entityCriteria.IncludeEntityReferencesInformation
            };

            // Without parent criteria ParentId is left unset, which ConvertToEntityCriteria reads
            // back as no parent filter.
            if (entityCriteria.ParentCriteria != null)
            {
                query.ParentId = entityCriteria.ParentCriteria.ParentId;
            }

            // Null or empty type and property lists leave the matching query arrays unset instead
            // of empty.
            if (entityCriteria.Types?.Count > 0)
            {
                query.DataContractFullNames = entityCriteria.Types.Select(type => modelMetadata.GetTypeMetadata(type).DataContractFullName).ToArray();
            }

            if (entityCriteria.Properties?.Count > 0)
            {
                var properties = from p in entityCriteria.Properties
                             select new EntityQueryPropertyDto
                             {
                                 Name = p.Name,
                                 UseContainsOperator = p.Operator.Equals(EntityPropertyOperatorCriteria.Contains),
                                 Value = p.Value
                             };

                query.Properties = properties.ToArray();
            }

            return query;
        }

        public static EntityCriteria ConvertToEntityCriteria(this EntityQueryDto query, IModelMetadata modelMetadata)
        {
            var criteria = new EntityCriteria
            {
                VersionId = query.VersionId,
                EntityId = query.EntityId,
                ReferenceId = query.ReferenceId,
                IncludeEntityReferencesInformation = query.IncludeEntityReferencesInformation
            };

            if (query.ParentId.HasValue)
            {
                criteria.ParentCriteria = new EntityParentCriteria { ParentId = query.ParentId.Value };
            }

            if (query.DataContractFullNames?.Length > 0)
            {
                foreach (var dataContractFullName in query.DataContractFullNames)
                {
                    var typeMetadata = modelMetadata.GetTypeMetadata(dataContractFullName);
                    // An unknown DataContract name aborts the whole conversion with
                    // ArgumentException rather than skipping the type.
                    if (typeMetadata == null)
                    {
                        throw new ArgumentException(StringHelper.FormatCurrentCulture(
                            "No type exists with the specified full DataContract '{0}'", dataContractFullName));
                    }

                    criteria.Types.Add(typeMetadata.ClrType);
                }
            }

            if (query.Properties?.Length > 0)
            {
                // Each DTO filter is rebuilt with Contains when the flag is set and the operator's
                // default value otherwise, then appended to the criteria's existing list.
                query.Properties
                    .Select(p => new EntityPropertyCriteria(p.Name,
                        p.UseContainsOperator ? EntityPropertyOperatorCriteria.Contains : default, p.Value))
                    .ForEach(p => criteria.Properties.Add(p));
            }

            return criteria;
        }
    }
}
