// Stand-in for the GallaTor framework's database stores.
namespace GallaTor.Data;

using GallaTor.Data.SqlServer;

public abstract class DataWorker(SqlServerConnectionString connectionString)
{
    public SqlServerConnectionString ConnectionString { get; } = connectionString;
}

public interface IDbStore
{
    void RegisterDB<TWorker>(string key, SqlServerConnectionString connectionString, object? workerOptions = null)
        where TWorker : DataWorker;

    DataWorker GetDB(string key);
}

public interface IDbSettingsStore
{
    void StoreDbSettings(string key, string settings);

    string GetDbSettings(string key);
}

public sealed class DbStores : IDbStore, IDbSettingsStore
{
    private readonly Dictionary<string, DataWorker> _workers = [];
    private readonly Dictionary<string, string> _settings = [];

    public void RegisterDB<TWorker>(string key, SqlServerConnectionString connectionString, object? workerOptions = null)
        where TWorker : DataWorker =>
        _workers[key] = (TWorker)Activator.CreateInstance(typeof(TWorker),
            workerOptions is null ? [connectionString] : [connectionString, workerOptions])!;

    public DataWorker GetDB(string key) => _workers[key];

    public void StoreDbSettings(string key, string settings) => _settings[key] = settings;

    public string GetDbSettings(string key) => _settings[key];
}
