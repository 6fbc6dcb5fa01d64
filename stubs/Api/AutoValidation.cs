// Stand-in for SharpGrip's FluentValidation endpoint auto-validation, which no registry here serves.
namespace SharpGrip.FluentValidation.AutoValidation.Endpoints.Extensions;

using global::FluentValidation;
using global::FluentValidation.Results;

public interface IFluentValidationAutoValidationResultFactory
{
    IResult CreateResult(EndpointFilterInvocationContext context, ValidationResult validationResult);
}

public sealed class AutoValidationConfiguration(IServiceCollection services)
{
    public void OverrideDefaultResultFactoryWith<TResultFactory>()
        where TResultFactory : class, IFluentValidationAutoValidationResultFactory =>
        services.AddSingleton<IFluentValidationAutoValidationResultFactory, TResultFactory>();
}

public static class AutoValidationExtensions
{
    public static IServiceCollection AddFluentValidationAutoValidation(
        this IServiceCollection services, Action<AutoValidationConfiguration> configure)
    {
        configure(new AutoValidationConfiguration(services));
        return services;
    }

    // An argument that fails its IValidator<T> gets the result factory's answer instead of the endpoint.
    public static RouteGroupBuilder AddFluentValidationAutoValidation(this RouteGroupBuilder builder) =>
        builder.AddEndpointFilter(async (context, next) =>
        {
            IServiceProvider services = context.HttpContext.RequestServices;
            foreach (object? argument in context.Arguments)
            {
                if (argument is not null
                    && services.GetService(typeof(IValidator<>).MakeGenericType(argument.GetType())) is IValidator validator
                    && await validator.ValidateAsync(new ValidationContext<object>(argument)) is { IsValid: false } result)
                {
                    // This stub registers no default result factory, so this throws unless
                    // OverrideDefaultResultFactoryWith was called; SharpGrip's own library falls
                    // back to its default factory.
                    return services.GetRequiredService<IFluentValidationAutoValidationResultFactory>().CreateResult(context, result);
                }
            }

            return await next(context);
        });
}
