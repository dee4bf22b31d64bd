/*
 * Immutable nested results: each dependency has a Guid id, a name and two lists of string-id
 * entries, each with a type and a deletion-prevention flag that defaults to false.
 */
namespace Lordetro.Em2s.Configuration.Common;

public record EntityDependenciesResult(IReadOnlyCollection<EntityDependencyResult> Dependencies);

public record EntityDependencyResult(Guid Id, string Name, IReadOnlyCollection<EntityDependencyAdditionalResult> Entities, IReadOnlyCollection<EntityDependencyAdditionalResult> Others);

public record EntityDependencyAdditionalResult(string Id, string Name, string DependencyType, bool PreventDeletion = false);
