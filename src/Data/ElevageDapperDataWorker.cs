/*
 * A DataWorker with no members of its own, distinct only by its type.
 */
namespace Lordaren.Elevage.Data;

using GallaTor.Data;
using GallaTor.Data.SqlServer;

public sealed class ElevageDapperDataWorker(SqlServerConnectionString connectionString)
    : DataWorker(connectionString);
