/*
 * Serializable outcome of one job poll: its state, typed result, progress and error text. The full
 * constructor throws on an enum value that is not defined or on a null progress; the parameterless
 * constructor leaves every member at its default.
 */
using System.Runtime.Serialization;
using RallavikSystems.Em2s;

namespace Lordetro.Em2s.Configuration.Common;

[DataContract(Name = "LongRunningJobResults", Namespace = Consts.DataContractNamespace)]
public class LongRunningJobResults<T>
{
    public LongRunningJobResults()
    {
    }

    public LongRunningJobResults(LongRunningOperationState state, T result, Exception exception, LongRunningJobProgress progress)
    {
        ArgumentValidation.IsDefined(state, "state");
        ArgumentValidation.IsNotNull(progress, "progress");

        this.State = state;
        this.Results = result;
        this.Progress = progress;

        // Only the exception's ToString text is kept, so the message and stack trace travel as a
        // plain string; with no exception, Error stays null.
        if (exception != null)
        {
            this.Error = exception.ToString();
        }
    }

    [DataMember]
    public LongRunningJobProgress Progress { get; set; }

    [DataMember]
    public LongRunningOperationState State { get; set; }

    [DataMember]
    public T Results { get; set; }

    [DataMember]
    public string Error { get; set; }
}
