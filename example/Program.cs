// One short example of the library in use, as a back end would call it.
using System.Runtime.Serialization;
using System.Text.Json;
using Lordetro.Em2s.Configuration.Common;
using Microsoft.Extensions.Logging.Abstractions;
using NetTopologySuite.Geometries;
using RallavikSystems.Em2s;
using RallavikSystems.Em2s.Configuration;
using RallavikSystems.Em2s.Geography;
using RallavikSystems.Em2s.Metadata;

// A long-running job that reports progress, polled until it finishes.
using (var queue = new LongRunningQueue(NullLogger<LongRunningQueue>.Instance))
{
    var job = queue.Execute(context =>
    {
        for (var step = 1; step <= 3; step++)
        {
            // The value is a percentage: step 1 gives 100/3 = 33.33…, step 2 gives 66.66… and step
            // 3 gives 100. The m literal keeps the division in decimal, and the ":0" format below
            // prints 33, 67 and 100.
            context.Progress.Report(step * 100m / 3, $"Importing site {step} of 3");
            Thread.Sleep(200);
        }

        // The body returns object, and Wait<string> below gives it back typed as the Results of
        // LongRunningJobResults<string>.
        return (object)"3 sites imported";
    });

    LongRunningJobResults<string> results;
    do
    {
        // Each Wait gives the job's state with its last reported progress. The loop ends on
        // Finished, or on Fault, which is also what an unknown id gives.
        results = queue.Wait<string>(job.Id);
        Console.WriteLine($"{results.State}: {results.Progress.Value:0}% {results.Progress.Operation}");
    }
    while (results.State == LongRunningOperationState.Running);

    Console.WriteLine($"Result: {results.Results}");
}

// An entity with a reference to another, written as JSON and read back.
var site = new Site { Id = Guid.NewGuid(), Name = "North", Location = new Point(7.6, 45.1) };
var pump = new Pump { Id = Guid.NewGuid(), Name = "Pump 1", Site = new EntityReference<Site> { Instance = site } };
// The metadata must hold both Site and Pump, since the written $type names come from it and are
// checked against it on reading.
var serializer = new Em2sEntitiesJsonSerializer(new ModelMetadata(typeof(Site), typeof(Pump)), new TextGeometryServices());
var json = serializer.WriteJson(new EntityResult(pump));
Console.WriteLine();
Console.WriteLine(json);
// Reading rebuilds the entity as a Pump from its $type, so the cast holds, and the reference comes
// back with its Instance filled.
var readPump = (Pump)serializer.ReadJson<EntityResult>(json).Entity;
Console.WriteLine($"Read back: {readPump.GetType().Name} '{readPump.Name}' at {readPump.Site.Instance.GetType().Name} '{readPump.Site.Instance.Name}' {readPump.Site.Instance.Location}");

// The pump's validation results as transfer objects, in System.Text.Json.
var validation = new ObjectValidationResults(pump, new[]
{
    new PropertyObjectValidationError(ObjectValidationErrorType.Error, "The flow must be positive.", "Flow", "Flow", 1),
    new ObjectValidationError(ObjectValidationErrorType.Warning, "The pump has no maintenance plan."),
}).ToDto();
Console.WriteLine();
// The Web defaults give camel-cased keys; the one Error and one Warning make both HasErrors and
// HasWarnings true on the DTO.
Console.WriteLine(JsonSerializer.Serialize(validation, new JsonSerializerOptions(JsonSerializerDefaults.Web) { WriteIndented = true }));

[DataContract(Name = "Site", Namespace = "http://example.test/plant")]
public class Site : EntityBase
{
    [DataMember]
    public Point Location { get; set; }
}

[DataContract(Name = "Pump", Namespace = "http://example.test/plant")]
public class Pump : EntityBase
{
    [DataMember]
    public EntityReference<Site> Site { get; set; }
}
