/*
 * Runs on the built application to map the health-check route and to hand database connection
 * settings to the shared stores, logging each step. It reads DatabaseSettings, registers six SQL
 * Server databases in IDbStore, each bound to its Dapper data worker type, and puts four more
 * settings into IDbSettingsStore with no worker. It resolves everything from app.Services, so it
 * needs the built container, and it returns the same app for chaining.
 */
namespace Lordaren.Apps.BackendApi.Startup;

using System;
using GallaTor.Data;
using GallaTor.Data.SqlServer;
using GallaTor.Web.Hosting;
using Lordaren.Arsoe.Data;
using Lordaren.Core.Data;
using Lordaren.Core.Security;
using Lordaren.Elevage.Data;
using Lordaren.InfraElevage.Data;
using Lordaren.Web.Api.Authentication;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

public static class ConfigureServices
{
    public static WebApplication ConfigureBackendApi(
        this WebApplication app)
    {
        ArgumentNullException.ThrowIfNull(app);

        ILoggerFactory loggerFactory = app.Services.GetRequiredService<ILoggerFactory>();
        ILogger logger = loggerFactory.CreateLogger(nameof(ConfigureBackendApi));

        logger.LogInformation("Begin BackendApi services configuration.");

        logger.LogInformation("Configuration : Setup HealthCheck endpoint");
        app.MapHealthChecks("/api/healthz");

        logger.LogInformation("Configuration : Setup databases");

        // Géneration des connexions chaines de connexion pour les bases de données
        IOptions<DatabaseSettings> databaseOption = app.Services.GetRequiredService<IOptions<DatabaseSettings>>();
        DatabaseSettings databaseSettings = databaseOption.Value;

        IOptions<SystemSettings> systemOption = app.Services.GetRequiredService<IOptions<SystemSettings>>();
        // Only the infrastructure database worker receives extra options, built from the system
        // settings.
        InfraElevageDBWorkerOptions infraElevageDBWorkerOptions = new(systemOption.Value);

        IDbStore store = app.Services.GetRequiredService<IDbStore>();

        // Each registration pairs a LordarenDatabases key with a SQL Server connection string
        // built from the matching setting and the Dapper worker type for that database.
        store.RegisterDB<InfraElevageDapperDataWorker>(LordarenDatabases.InfraElevage,
            new SqlServerConnectionString(databaseSettings.InfraElevage), infraElevageDBWorkerOptions);
        store.RegisterDB<ElevageDapperDataWorker>(LordarenDatabases.Elevage,
            new SqlServerConnectionString(databaseSettings.Elevage));
        store.RegisterDB<ArsoeIpgDapperDataWorker>(LordarenDatabases.ArsoeIpg,
            new SqlServerConnectionString(databaseSettings.ArsoeIpg));
        store.RegisterDB<ArsoeIpg2DapperDataWorker>(LordarenDatabases.ArsoeIpg2,
            new SqlServerConnectionString(databaseSettings.ArsoeIpg2));
        store.RegisterDB<ArsoeCpbDapperDataWorker>(LordarenDatabases.ArsoeCpb,
            new SqlServerConnectionString(databaseSettings.ArsoeCpb));
        store.RegisterDB<ArsoePerfDapperDataWorker>(LordarenDatabases.ArsoePerf,
            new SqlServerConnectionString(databaseSettings.ArsoePerf));

        IDbSettingsStore settingsStore = app.Services.GetRequiredService<IDbSettingsStore>();

        // These databases get their raw settings stored rather than a registered worker; the
        // OctagriProd key takes its value from the Octagri setting.
        settingsStore.StoreDbSettings(LordarenDatabases.EdeNew, databaseSettings.EdeNew);
        settingsStore.StoreDbSettings(LordarenDatabases.InterServicesNew, databaseSettings.InterServicesNew);
        settingsStore.StoreDbSettings(LordarenDatabases.OctagriProd, databaseSettings.Octagri);
        settingsStore.StoreDbSettings(LordarenDatabases.MuseCaia, databaseSettings.MuseCaia);

        logger.LogInformation("Finished BackendApi services configuration.");

        return app;
    }
}
