/*
 * Supplies a fixed title, description, contact details and XML-comment inclusion to a shared base
 * that configures Swagger generation, passing on the API version description provider taken from
 * the container.
 */
namespace Lordaren.Apps.BackendApi.Swagger;

using Asp.Versioning.ApiExplorer;

public sealed class SwaggerGenBackendApiOptions : GallaTor.Web.Api.Swagger.BaseConfigureSwaggerGenOptions
{
    public SwaggerGenBackendApiOptions(IApiVersionDescriptionProvider provider)
        : base(
            provider: provider,
            title: "Elevage Backend API",
            description: "API de backend du service Elevage de l'Office Rural Exemple.",
            contactName: "Jean DUPONT",
            contactEmail: "jean.dupont@office-rural.example",
            includeXmlComments: true)
    {

    }
}
