// Stand-in for the GallaTor framework's exception handlers and middlewares.
namespace GallaTor.Web.Api.Middlewares;

using global::FluentValidation;
using global::FluentValidation.Results;
using Microsoft.AspNetCore.Diagnostics;

public sealed class GlobalExceptionLoggingMiddleware(ILogger<GlobalExceptionLoggingMiddleware> logger) : IExceptionHandler
{
    public ValueTask<bool> TryHandleAsync(HttpContext httpContext, Exception exception, CancellationToken cancellationToken)
    {
        logger.LogError(exception, "Unhandled exception");
        return ValueTask.FromResult(false);
    }
}

public sealed class ValidationExceptionHandlingMiddleware : IExceptionHandler
{
    public async ValueTask<bool> TryHandleAsync(HttpContext httpContext, Exception exception, CancellationToken cancellationToken)
    {
        if (exception is not ValidationException validationException)
        {
            return false;
        }

        await Results.ValidationProblem(new ValidationResult(validationException.Errors).ToDictionary())
            .ExecuteAsync(httpContext);
        return true;
    }
}

public sealed class GlobalExceptionHandlingMiddleware : IExceptionHandler
{
    public async ValueTask<bool> TryHandleAsync(HttpContext httpContext, Exception exception, CancellationToken cancellationToken)
    {
        await Results.Problem(statusCode: StatusCodes.Status500InternalServerError).ExecuteAsync(httpContext);
        return true;
    }
}

public sealed class FailedRequestAsProblemMiddleware : IMiddleware
{
    public async Task InvokeAsync(HttpContext context, RequestDelegate next)
    {
        await next(context);

        // A failed response that wrote nothing gets a problem body with its status.
        if (context.Response.StatusCode >= StatusCodes.Status400BadRequest && !context.Response.HasStarted)
        {
            await Results.Problem(statusCode: context.Response.StatusCode).ExecuteAsync(context);
        }
    }
}
