/*
 * Unlike the other workers, this one takes a second constructor argument, an options object
 * wrapping SystemSettings, and exposes it so code holding the worker can reach those settings.
 */
namespace Lordaren.InfraElevage.Data;

using GallaTor.Data;
using GallaTor.Data.SqlServer;
using Lordaren.Core.Security;

public sealed class InfraElevageDBWorkerOptions(SystemSettings systemSettings)
{
    public SystemSettings SystemSettings { get; } = systemSettings;
}

public sealed class InfraElevageDapperDataWorker(
    SqlServerConnectionString connectionString,
    InfraElevageDBWorkerOptions options) : DataWorker(connectionString)
{
    public InfraElevageDBWorkerOptions Options { get; } = options;
}
