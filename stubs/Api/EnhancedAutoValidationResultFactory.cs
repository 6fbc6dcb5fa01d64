// Stand-in for the GallaTor framework's EnhancedAutoValidationResultFactory.
namespace GallaTor.Web.Api.FluentValidation;

using global::FluentValidation.Results;
using SharpGrip.FluentValidation.AutoValidation.Endpoints.Extensions;

public sealed class EnhancedAutoValidationResultFactory : IFluentValidationAutoValidationResultFactory
{
    public IResult CreateResult(EndpointFilterInvocationContext context, ValidationResult validationResult) =>
        Results.ValidationProblem(validationResult.ToDictionary());
}
