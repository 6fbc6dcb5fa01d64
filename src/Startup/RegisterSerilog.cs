/*
 * Extends a Serilog configuration for this API: events gain log-context properties and the
 * HttpContext property from HttpContextEnricher, events from ExceptionHandlerMiddleware are
 * dropped, and the rest go to the console and to an OpenTelemetry gRPC exporter, each at or above
 * minLevel.
 */
namespace Lordaren.Apps.BackendApi.Startup;

using System;
using GallaTor.Logging.Serilog;
using Lordaren.Apps.BackendApi.Logging;
using Microsoft.AspNetCore.Diagnostics;
using Serilog;
using Serilog.Events;
using Serilog.Sinks.OpenTelemetry;

public static class RegisterSerilog
{
    public static void SerilogConfigureForBackendApi(
    this LoggerConfiguration loggerConfiguration,
    LogEventLevel minLevel)
    {
        // The console template prints the enricher's {HttpContext} string between the level and
        // the message.
        loggerConfiguration
            .Enrich.FromLogContext()
            .Enrich.With<HttpContextEnricher>()
            .Filter.ExcludeLoggerOfType<ExceptionHandlerMiddleware>()
            .WriteTo.Console(
                restrictedToMinimumLevel: minLevel,
                outputTemplate: "[{Timestamp:yyyy-MM-dd HH:mm:ss} {Level:u3}] {HttpContext} {Message:lj}{NewLine}{Exception}")
            .WriteTo.OpenTelemetry(
                endpoint: "http://localhost:4317",
                protocol: OtlpProtocol.Grpc,
                restrictedToMinimumLevel: minLevel);

    }
}
