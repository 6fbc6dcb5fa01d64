/*
 * Registers the services the backend API needs on the builder's service collection, logging each
 * step. Repositories, mapper profiles, validators, MediatR handlers and API modules are found by
 * scanning assemblies that match the given name patterns. API versioning reads the version from
 * the URL segment or a header. Swagger generation is added only in Development. SetupMiddleware
 * relies on what is registered here: the exception handlers, FailedRequestAsProblemMiddleware,
 * authentication and authorization.
 */
namespace Lordaren.Apps.BackendApi.Startup;

using System;
using Asp.Versioning;
using GallaTor.Application.Startup;
using GallaTor.Domain.Startup;
using GallaTor.Mapping.Startup;
using GallaTor.Web.Api.Authentication.Jwt;
using GallaTor.Web.Api.Middlewares;
using GallaTor.Web.Api.Startup;
using GallaTor.Web.Hosting;
using Lordaren.Web.Api.Authentication.Jwt;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using SharpGrip.FluentValidation.AutoValidation.Endpoints.Extensions;

public static class RegisterServices
{
    public static void RegisterServicesForBackendApi(
        this LoggedWebApplicationBuilder builder)
    {
        ArgumentNullException.ThrowIfNull(builder);

        ILoggerFactory loggerFactory = builder.LoggerFactory;
        ILogger logger = loggerFactory.CreateLogger(nameof(RegisterServicesForBackendApi));

        IWebHostEnvironment environment = builder.ApplicationBuilder.Environment;
        ConfigurationManager configuration = builder.ApplicationBuilder.Configuration;
        IServiceCollection services = builder.ApplicationBuilder.Services;

        logger.LogInformation("Begin registering 'BackendApi' services");

        logger.LogInformation("WebAppServices : Adding Global Exception Handlers");
        // ASP.NET Core calls IExceptionHandler implementations in registration order and stops at
        // the first that returns true, so this order decides which handler sees each exception
        // first.
        services
            .AddExceptionHandler<GlobalExceptionLoggingMiddleware>()
            .AddExceptionHandler<ValidationExceptionHandlingMiddleware>()
            .AddExceptionHandler<GlobalExceptionHandlingMiddleware>();

        logger.LogInformation("WebAppServices : Adding Other Middlewares");
        // Registered in the container for the UseMiddleware call in SetupMiddleware, with one
        // instance per request scope.
        services.AddScoped<FailedRequestAsProblemMiddleware>();

        logger.LogInformation("WebAppServices : Adding Repositories");
        // The same two assembly patterns go to each scanning registration below; API modules use
        // only the second.
        services.RegisterRepositories(loggerFactory, "GallaTor.*.dll", "Lordaren.*.dll");

        logger.LogInformation("WebAppServices : Configuring JWT Authentication");
        services.AddJwtAuthentication();
        services.RegisterJwtServices();

        logger.LogInformation("WebAppServices : Adding Autorization");
        services.AddAuthorization();

        logger.LogInformation("WebAppServices : Adding HealthChecks");
        services.AddHealthChecks();

        logger.LogInformation("WebAppServices : Adding Mapper Profiles");
        services.RegisterMapper(loggerFactory, "GallaTor.*.dll", "Lordaren.*.dll");

        logger.LogInformation("WebAppServices : Adding Fluent Validators");
        services.RegisterFluentValidators(loggerFactory, "GallaTor.*.dll", "Lordaren.*.dll");

        logger.LogInformation("WebAppServices : Adding MediatR");
        services.RegisterMediatR(loggerFactory, true, "GallaTor.*.dll", "Lordaren.*.dll");

        logger.LogInformation("WebAppServices : Adding API Modules");
        // Module routes go under "api", require authorization and are versioned with a default of
        // 1, with OpenAPI and automatic FluentValidation enabled.
        services.RegisterApiModules(loggerFactory, options =>
        {
            options.BasePath = "api";
            options.RequireAuthorization = true;
            options.EnableApiVersionning = true;
            options.EnableOpenApi = true;
            options.EnableFluentAutoValidation = true;
            options.DefaultApiVersion = 1;
        }, "Lordaren.*.dll");

        logger.LogInformation("WebAppServices : Adding API Explorer");
        services.AddEndpointsApiExplorer();

        logger.LogInformation("WebAppServices : Adding API Versionning");
        // Requests without a version fall back to 1.0; otherwise the version comes from the route
        // segment or the X-Api-Version header, and ReportApiVersions lists the supported versions
        // in response headers.
        services.AddApiVersioning(options =>
        {
            options.DefaultApiVersion = new ApiVersion(1, 0);
            options.ReportApiVersions = true;
            options.AssumeDefaultVersionWhenUnspecified = true;
            options.ApiVersionReader = ApiVersionReader.Combine(
                new UrlSegmentApiVersionReader(),
                new HeaderApiVersionReader("X-Api-Version")
            );
        }).AddApiExplorer(setup =>
        {
            // Groups documents as "v" plus major and minor version, e.g. version 1.0 gives "v1.0", and
            // replaces the version parameter in routes.
            setup.GroupNameFormat = "'v'VV";
            setup.SubstituteApiVersionInUrl = true;
        });

        logger.LogInformation("WebAppServices : Adding API Endpoints AutoValidation");

        // Endpoint validation failures are turned into results by the custom factory instead of
        // the library default.
        services.AddFluentValidationAutoValidation(config =>
        {
            config.OverrideDefaultResultFactoryWith<GallaTor.Web.Api.FluentValidation.EnhancedAutoValidationResultFactory>();
        });

        if (environment.IsDevelopment())
        {
            logger.LogInformation("WebAppServices : Adding Swagger and SwaggerGenerator");
            // The options classes are registered as IConfigureOptions, so the container applies
            // them when SwaggerGenOptions and SwaggerUIOptions are resolved. They need
            // IApiVersionDescriptionProvider, which AddApiExplorer above supplies.
            services.AddTransient<
                        Microsoft.Extensions.Options.IConfigureOptions<
                            Swashbuckle.AspNetCore.SwaggerGen.SwaggerGenOptions
                        >,
                        Swagger.SwaggerGenBackendApiOptions>();

            services.AddTransient<
                        Microsoft.Extensions.Options.IConfigureOptions<
                            Swashbuckle.AspNetCore.SwaggerUI.SwaggerUIOptions
                        >,
                        Swagger.SwaggerUIBackendApiOptions>();

            services.AddEndpointsApiExplorer();
            services.AddSwaggerGen();

        }

        logger.LogInformation("Finished registering 'BackendApi' Services");

    }
}
