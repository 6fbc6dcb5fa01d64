/*
 * Configures Swagger UI through a shared base, passing the version provider and DocExpansion.None
 * so operations start collapsed.
 */
namespace Lordaren.Apps.BackendApi.Swagger;

using Asp.Versioning.ApiExplorer;
using GallaTor.Web.Api.Swagger;
using Swashbuckle.AspNetCore.SwaggerUI;

public sealed class SwaggerUIBackendApiOptions : BaseConfigureSwaggerUIOptions
{
    public SwaggerUIBackendApiOptions(IApiVersionDescriptionProvider provider) :
        base(provider, DocExpansion.None)
    {

    }
}
