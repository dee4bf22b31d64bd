/*
 * Gives a running job its progress sink and rejects a null sink at construction through
 * ArgumentValidation.IsNotNull.
 */
using RallavikSystems.Em2s;

namespace Lordetro.Em2s.Configuration.Common;

internal sealed class LongRunningJobContext : ILongRunningOperationContext
{
    public LongRunningJobContext(IProgress progress)
    {
        ArgumentValidation.IsNotNull(progress, nameof(progress));
        this.Progress = progress;
    }

    public IProgress Progress { get; }
}
