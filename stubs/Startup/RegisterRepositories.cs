// Stand-in for the GallaTor framework's repository registration.
namespace GallaTor.Domain.Startup;

using GallaTor.Data;

public static class RegisterRepositoriesExtensions
{
    public static IServiceCollection RegisterRepositories(this IServiceCollection services, ILoggerFactory loggerFactory,
        params string[] patterns)
    {
        Type[] repositories = Assemblies.Matching(patterns).SelectMany(assembly => assembly.GetTypes())
            .Where(type => type.IsClass && !type.IsAbstract && type.Name.EndsWith("Repository"))
            .ToArray();
        foreach (Type repository in repositories)
        {
            foreach (Type contract in repository.GetInterfaces())
            {
                services.AddScoped(contract, repository);
            }
        }

        loggerFactory.CreateLogger(nameof(RegisterRepositories)).LogInformation("Found {Count} repositories", repositories.Length);
        DbStores stores = new();
        return services.AddSingleton<IDbStore>(stores).AddSingleton<IDbSettingsStore>(stores);
    }
}
