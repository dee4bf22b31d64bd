// Stand-in for the Em2s framework, which no registry serves: the geometry text services that src calls.
using NetTopologySuite.IO;

namespace RallavikSystems.Em2s.Geography;

/// <summary>
/// Reads and writes geometries as well-known text (WKT).
/// </summary>
public interface ITextGeometryServices
{
    WKTReader CreateReader();

    WKTWriter CreateWriter();
}

public class TextGeometryServices : ITextGeometryServices
{
    public WKTReader CreateReader() => new WKTReader();

    public WKTWriter CreateWriter() => new WKTWriter();
}
