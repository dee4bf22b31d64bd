/*
 * Maps validation results between domain objects and DTOs. The ToDto overloads go outward,
 * choosing the DTO subclass from the domain error's runtime type. ToServiceObject, ToClientObject
 * and ConvertToObjectValidationErrors come back, choosing the domain type from the DTO's
 * discriminator and recursing through nested inner-object and collection errors. Most outward
 * conversions turn a null input into null, while ToServiceObject, ToClientObject and
 * ConvertToObjectValidationErrors require a non-null DTO.
 */
using System;
using System.Linq;
using RallavikSystems.Em2s;
using RallavikSystems.Em2s.Configuration;

namespace Lordetro.Em2s.Configuration.Common
{
    public static class ObjectValidationErrorExtensions
    {
        public static BaseObjectValidationErrorDto ToDto(this ObjectValidationError validationError)
        {
            // Any error not matching a listed subtype, including a plain ObjectValidationError,
            // becomes an ObjectValidationErrorDto that keeps just Type and Message.
            switch (validationError)
            {
                case null:
                    return null;
                case CollectionValidationError collectionError:
                    return new CollectionValidationErrorDto(collectionError);
                case PropertyObjectValidationError propertyError:
                    return new PropertyObjectValidationErrorDto(propertyError);
                case InnerObjectValidationError innerObjectError:
                    return new InnerObjectValidationErrorDto(innerObjectError);
                default:
                    return new ObjectValidationErrorDto(validationError);
            }
        }

        public static ObjectValidationResultsDto ToDto(this ObjectValidationResults results)
        {
            if (results != null)
            {
                return new ObjectValidationResultsDto(results);
            }

            return null;
        }

        public static ConfigurationVersionValidationResultsDto ToDto(
            this ConfigurationVersionValidationResults results)
        {
            if (results != null)
            {
                return new ConfigurationVersionValidationResultsDto(results);
            }

            return null;
        }

        public static ObjectValidationResults ToServiceObject(
            this ObjectValidationResultsDto objectValidationResultsDto)
        {
            // Only ObjectId is carried back, wrapped in an ObjectBase. ParentName is not passed,
            // and a null Errors array is passed on as null.
            var objectBase = new ObjectBase {Id = objectValidationResultsDto.ObjectId};

            // Select is deferred, so each DTO error is converted when the results enumerate the
            // sequence, not here.
            var errors = objectValidationResultsDto.Errors?
                .Select(p => p.ConvertToObjectValidationErrors());

            return new ObjectValidationResults(objectBase, objectValidationResultsDto.ObjectName, errors);
        }

        public static ConfigurationVersionValidationResults ToServiceObject(
            this ConfigurationVersionValidationResultsDto results)
        {
            var objectsResults = results.ObjectsResults?
                .Select(p => p.ToServiceObject());

            // Null lists here become empty sequences, unlike the per-object overload above.
            objectsResults ??= Array.Empty<ObjectValidationResults>();

            var errors = results.Errors?
                .Select(p => p.ConvertToObjectValidationErrors());

            errors ??= Array.Empty<ObjectValidationError>();

            return new ConfigurationVersionValidationResults(objectsResults, errors);
        }

        public static CollectionElementValidationErrorDto ToDto(
            this CollectionElementValidationError elementValidationError)
        {
            var dto = new CollectionElementValidationErrorDto();
            if (elementValidationError != null)
            {
                dto.Index = elementValidationError.Index;
                // A null inner Error converts to null through the null case of ToDto; a null
                // element gives an index of 0 and a null Error.
                dto.Error = elementValidationError.Error.ToDto();
            }

            return dto;
        }

        public static CollectionElementValidationError ToClientObject(
            this CollectionElementValidationErrorDto elementValidationErrorDto)
        {
            return new CollectionElementValidationError(elementValidationErrorDto.Index,
                elementValidationErrorDto.Error?.ConvertToObjectValidationErrors());
        }

        public static ObjectValidationError ConvertToObjectValidationErrors(
            this BaseObjectValidationErrorDto validationErrorDto)
        {
            // Dispatch uses the Discriminator value, not the runtime type, so the two must agree.
            // A Collection discriminator on an instance that is not a CollectionValidationErrorDto
            // makes the as-cast null, and the member access then throws NullReferenceException.
            switch (validationErrorDto.Discriminator)
            {
                case ObjectValidationErrorDtoDiscriminator.Collection:
                    var collection = validationErrorDto as CollectionValidationErrorDto;
                    return new CollectionValidationError(
                        collection.Errors.Select(p => p.ToClientObject()),
                        collection.PropertyName, collection.DisplayName);
                case ObjectValidationErrorDtoDiscriminator.Property:
                    var property = validationErrorDto as PropertyObjectValidationErrorDto;
                    return new PropertyObjectValidationError(property.Type, property.Message, property.PropertyName,
                        property.DisplayName, property.SuggestedValue);
                case ObjectValidationErrorDtoDiscriminator.InnerObject:
                    var innerObject = validationErrorDto as InnerObjectValidationErrorDto;
                    return new InnerObjectValidationError(
                        innerObject.Errors.Select(p => p.ConvertToObjectValidationErrors()).ToArray(), null,
                        innerObject.PropertyName, innerObject.DisplayName);
                case ObjectValidationErrorDtoDiscriminator.Object:
                default:
                    // Any unmatched discriminator, including the default value on a plain base
                    // DTO, yields a plain error that drops DisplayName.
                    return new ObjectValidationError(validationErrorDto.Type, validationErrorDto.Message);
            }
        }

        public static ObjectValidationResults ConvertToObjectValidationResults(this EntityResult entityResult)
        {
            if (entityResult != null)
            {
                // The DTO errors of the entity's validation results are converted back one by one,
                // lazily; a null EntityResult gives null.
                return new ObjectValidationResults(entityResult.Entity,
                    entityResult.ValidationResults.Errors
                        .Select(p => p.ConvertToObjectValidationErrors()));
            }

            return null;
        }
    }
}
