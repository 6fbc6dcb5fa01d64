// Stand-in for the GallaTor framework's API module registration.
namespace GallaTor.Web.Api.Startup;

using Asp.Versioning;
using Carter;
using SharpGrip.FluentValidation.AutoValidation.Endpoints.Extensions;

public sealed class ApiModulesOptions
{
    public string BasePath { get; set; } = string.Empty;
    public bool RequireAuthorization { get; set; }
    public bool EnableApiVersionning { get; set; }
    public bool EnableOpenApi { get; set; }
    public bool EnableFluentAutoValidation { get; set; }
    public int DefaultApiVersion { get; set; }
}

public static class RegisterApiModulesExtensions
{
    public static IServiceCollection RegisterApiModules(this IServiceCollection services, ILoggerFactory loggerFactory,
        Action<ApiModulesOptions> configure, params string[] patterns)
    {
        ApiModulesOptions options = new();
        configure(options);

        Type[] modules = Assemblies.Matching(patterns).SelectMany(assembly => assembly.GetExportedTypes())
            .Where(type => !type.IsAbstract && typeof(ICarterModule).IsAssignableFrom(type))
            .ToArray();
        loggerFactory.CreateLogger(nameof(RegisterApiModules)).LogInformation("Found {Count} API modules", modules.Length);

        // MapCarter maps this one module, which maps the found ones inside its group.
        return services.AddCarter(configurator: carter => carter.WithEmptyModules().WithEmptyValidators())
            .AddSingleton<ICarterModule>(new ApiModulesGroup { Options = options, Modules = modules });
    }

    private sealed class ApiModulesGroup : ICarterModule
    {
        public required ApiModulesOptions Options { get; init; }

        public required Type[] Modules { get; init; }

        public void AddRoutes(IEndpointRouteBuilder app)
        {
            RouteGroupBuilder group = Options.EnableApiVersionning
                ? app.NewVersionedApi().MapGroup(Options.BasePath).HasApiVersion(Options.DefaultApiVersion)
                : app.MapGroup(Options.BasePath);
            if (Options.RequireAuthorization)
            {
                group.RequireAuthorization();
            }

            if (!Options.EnableOpenApi)
            {
                group.ExcludeFromDescription();
            }

            if (Options.EnableFluentAutoValidation)
            {
                group.AddFluentValidationAutoValidation();
            }

            foreach (Type module in Modules)
            {
                ((ICarterModule)Activator.CreateInstance(module)!).AddRoutes(group);
            }
        }
    }
}
