/*
 * Starts the backend API. A Serilog logger is built first, so the same instance logs both the
 * service registrations and the running host. Settings sections are bound as options, and services
 * are registered through a builder that carries that logger. The built app is then configured,
 * given its middleware and run.
 */
using GallaTor.Web;
using GallaTor.Web.Hosting;
using Lordaren.Apps.BackendApi.Startup;
using Lordaren.Core.Data;
using Lordaren.Core.Security;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using Serilog.Extensions.Logging;

LoggerConfiguration loggerConfiguration = new();
loggerConfiguration.SerilogConfigureForBackendApi(LogEventLevel.Information);
Logger logger = loggerConfiguration.CreateLogger();

WebApplicationBuilder applicationBuilder = WebApplication.CreateBuilder(args);
ConfigurationManager configuration = applicationBuilder.Configuration;
applicationBuilder.Services.AddSerilog(logger, dispose: true)
    .Configure<DatabaseSettings>(configuration.GetSection("DatabaseSettings"))
    .Configure<SystemSettings>(configuration.GetSection("SystemSettings"))
    .Configure<WebServerSettings>(configuration.GetSection("WebServerSettings"));

LoggedWebApplicationBuilder builder = new(applicationBuilder, new SerilogLoggerFactory(logger));
builder.RegisterServicesForBackendApi();

WebApplication app = applicationBuilder.Build();
app.ConfigureBackendApi();
app.SetupMiddleware();
app.Run();
