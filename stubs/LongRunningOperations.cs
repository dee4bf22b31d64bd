// Stand-in for the Em2s framework, which no registry serves: the long-running operation types that src calls.
namespace RallavikSystems.Em2s;

public interface IProgress
{
    void Report(decimal? value, string operation);
}

/// <summary>
/// Keeps the last progress reported; a null value leaves Value as it was.
/// </summary>
public class Progress : IProgress
{
    public decimal Value { get; private set; }

    public string Operation { get; private set; }

    public virtual void Report(decimal? value, string operation)
    {
        if (value.HasValue)
        {
            this.Value = value.Value;
        }

        this.Operation = operation;
    }
}

public interface ILongRunningOperationContext
{
    IProgress Progress { get; }
}

public enum LongRunningOperationState
{
    Running,
    Finished,
    Fault
}
