/*
 * Identifies a job by Guid; the parameterless constructor leaves Id as Guid.Empty.
 */
namespace Lordetro.Em2s.Configuration.Common;

public sealed class LongRunningJob
{
    public LongRunningJob()
    {
    }

    public LongRunningJob(Guid id)
    {
        this.Id = id;
    }

    public Guid Id { get; set; }
}
