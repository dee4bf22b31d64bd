/*
 * Serializable progress snapshot holding a decimal value and an operation text. Both have private
 * setters, so code sets them only through the constructor.
 */
using System.Runtime.Serialization;

namespace Lordetro.Em2s.Configuration.Common;

[DataContract(Name = "LongRunningJobProgress", Namespace = Consts.DataContractNamespace)]
public sealed class LongRunningJobProgress
{
    public LongRunningJobProgress(decimal value, string operation)
    {
        this.Value = value;
        this.Operation = operation;
    }

    [DataMember]
    public decimal Value { get; private set; }

    [DataMember]
    public string Operation { get; private set; }
}
