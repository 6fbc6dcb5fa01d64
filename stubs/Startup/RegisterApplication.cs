// Stand-in for the GallaTor framework's validator and MediatR registration.
namespace GallaTor.Application.Startup;

using FluentValidation;
using FluentValidation.Results;
using MediatR;

public static class RegisterApplicationExtensions
{
    public static IServiceCollection RegisterFluentValidators(this IServiceCollection services, ILoggerFactory loggerFactory,
        params string[] patterns)
    {
        int count = services.Count;
        AssemblyScanner.FindValidatorsInAssemblies(Assemblies.Matching(patterns))
            .ForEach(validator => services.AddScoped(validator.InterfaceType, validator.ValidatorType));
        loggerFactory.CreateLogger(nameof(RegisterFluentValidators)).LogInformation("Found {Count} validators", services.Count - count);
        return services;
    }

    // With validateRequests, a request failing its IValidator<T>s throws ValidationException.
    public static IServiceCollection RegisterMediatR(this IServiceCollection services, ILoggerFactory loggerFactory,
        bool validateRequests, params string[] patterns)
    {
        services.AddMediatR(configuration =>
        {
            configuration.RegisterServicesFromAssemblies(Assemblies.Matching(patterns));
            if (validateRequests)
            {
                configuration.AddOpenBehavior(typeof(ValidationBehavior<,>));
            }
        });

        int count = services.Count(descriptor => descriptor.ServiceType.Name.StartsWith(nameof(IRequestHandler<>)));
        loggerFactory.CreateLogger(nameof(RegisterMediatR)).LogInformation("Found {Count} request handlers", count);
        return services;
    }

    private sealed class ValidationBehavior<TRequest, TResponse>(IEnumerable<IValidator<TRequest>> validators)
        : IPipelineBehavior<TRequest, TResponse> where TRequest : notnull
    {
        public async Task<TResponse> Handle(TRequest request, RequestHandlerDelegate<TResponse> next,
            CancellationToken cancellationToken)
        {
            ValidationResult[] results = await Task.WhenAll(validators.Select(validator => validator.ValidateAsync(request, cancellationToken)));
            ValidationFailure[] failures = results.SelectMany(result => result.Errors).ToArray();
            return failures.Length > 0 ? throw new ValidationException(failures) : await next();
        }
    }
}
