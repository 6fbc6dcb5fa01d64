// Stand-in for the GallaTor framework's SqlServerConnectionString.
namespace GallaTor.Data.SqlServer;

public sealed record SqlServerConnectionString(string Value);
