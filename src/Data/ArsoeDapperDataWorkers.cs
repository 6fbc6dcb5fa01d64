/*
 * Four workers that add nothing to DataWorker except a distinct type. The tests expect the store
 * key ArsoeIpg to give an ArsoeIpgDapperDataWorker, and likewise for the other three.
 */
namespace Lordaren.Arsoe.Data;

using GallaTor.Data;
using GallaTor.Data.SqlServer;

public sealed class ArsoeIpgDapperDataWorker(SqlServerConnectionString connectionString)
    : DataWorker(connectionString);

public sealed class ArsoeIpg2DapperDataWorker(SqlServerConnectionString connectionString)
    : DataWorker(connectionString);

public sealed class ArsoeCpbDapperDataWorker(SqlServerConnectionString connectionString)
    : DataWorker(connectionString);

public sealed class ArsoePerfDapperDataWorker(SqlServerConnectionString connectionString)
    : DataWorker(connectionString);
