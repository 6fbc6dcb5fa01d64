// Stand-in for the GallaTor framework's Mapster registration.
namespace GallaTor.Mapping.Startup;

using Mapster;
using MapsterMapper;

public static class RegisterMapperExtensions
{
    public static IServiceCollection RegisterMapper(this IServiceCollection services, ILoggerFactory loggerFactory,
        params string[] patterns)
    {
        TypeAdapterConfig config = new();
        int count = config.Scan(Assemblies.Matching(patterns)).Count;
        loggerFactory.CreateLogger(nameof(RegisterMapper)).LogInformation("Found {Count} mapping profiles", count);
        return services.AddSingleton(config).AddScoped<IMapper, ServiceMapper>();
    }
}
