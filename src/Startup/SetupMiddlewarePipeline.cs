/*
 * Builds the request pipeline on the built application: optional HTTPS redirection from
 * WebServerSettings, exception handling, authentication then authorization, the Carter endpoints,
 * a middleware for failed requests and, in Development only, Swagger. Order matters because each
 * Use call wraps the ones added after it.
 */
namespace Lordaren.Apps.BackendApi.Startup;

using System;
using Carter;
using GallaTor.Web;
using GallaTor.Web.Api.Middlewares;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

public static class SetupMiddlewarePipeline
{
    public static WebApplication SetupMiddleware(
        this WebApplication app)
    {
        ILoggerFactory loggerFactory = app.Services.GetService<ILoggerFactory>()!;
        ILogger logger = loggerFactory.CreateLogger(nameof(SetupMiddleware));

        // Récupération des options de démarrage du server web
        IOptions<WebServerSettings> options = app.Services.GetRequiredService<IOptions<WebServerSettings>>();
        WebServerSettings webAppOptions = options.Value;

        logger.LogInformation("Begin setup middlewares");

        // When RedirectToHttps is false, plain HTTP requests are served as they are and only a
        // warning is logged.
        if (webAppOptions.RedirectToHttps)
        {
            logger.LogInformation("Middleware : Enable HTTPS redirection");
            app.UseHttpsRedirection();
        }
        else
        {
            logger.LogWarning("Middleware : HTTPS redirection is not set in configuration");
        }

        logger.LogInformation("Middleware : Use global exception handling");
        // The empty options delegate sets no path or handler, so handling rests on the
        // IExceptionHandler services registered at startup.
        app.UseExceptionHandler(options => { });

        logger.LogInformation("Middleware : Enable Authentication and Authorization");
        // Authentication must come first so the user is known when authorization checks run.
        app.UseAuthentication();
        app.UseAuthorization();

        logger.LogInformation("Middleware : Map Carter API endpoints");
        app.MapCarter();

        logger.LogInformation("Middleware : Use other middlewares");
        app.UseMiddleware<FailedRequestAsProblemMiddleware>();

        if (app.Environment.IsDevelopment())
        {
            logger.LogInformation("Middleware : Enable and configure Swagger");
            app.UseSwagger();
            app.UseSwaggerUI();
        }

        logger.LogInformation("Finished setup middlewares");

        return app;
    }
}
