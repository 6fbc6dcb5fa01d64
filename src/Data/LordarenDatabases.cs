/*
 * Names the service's databases: the constants are keys for the data-worker and settings stores,
 * and DatabaseSettings binds one connection string per database from configuration, each empty
 * when not set.
 */
namespace Lordaren.Core.Data;

public static class LordarenDatabases
{
    public const string InfraElevage = nameof(InfraElevage);
    public const string Elevage = nameof(Elevage);
    public const string ArsoeIpg = nameof(ArsoeIpg);
    public const string ArsoeIpg2 = nameof(ArsoeIpg2);
    public const string ArsoeCpb = nameof(ArsoeCpb);
    public const string ArsoePerf = nameof(ArsoePerf);
    public const string EdeNew = nameof(EdeNew);
    public const string InterServicesNew = nameof(InterServicesNew);
    /// <summary>
    /// The key is OctagriProd but the DatabaseSettings property is Octagri; the tests expect the
    /// Octagri setting to be stored under this key.
    /// </summary>
    public const string OctagriProd = nameof(OctagriProd);
    public const string MuseCaia = nameof(MuseCaia);
}

public sealed class DatabaseSettings
{
    public string InfraElevage { get; set; } = string.Empty;
    public string Elevage { get; set; } = string.Empty;
    public string ArsoeIpg { get; set; } = string.Empty;
    public string ArsoeIpg2 { get; set; } = string.Empty;
    public string ArsoeCpb { get; set; } = string.Empty;
    public string ArsoePerf { get; set; } = string.Empty;
    public string EdeNew { get; set; } = string.Empty;
    public string InterServicesNew { get; set; } = string.Empty;
    public string Octagri { get; set; } = string.Empty;
    public string MuseCaia { get; set; } = string.Empty;
}
