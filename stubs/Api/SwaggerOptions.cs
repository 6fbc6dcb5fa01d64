// Stand-in for the GallaTor framework's Swagger option bases.
namespace GallaTor.Web.Api.Swagger;

using Asp.Versioning.ApiExplorer;
using Microsoft.Extensions.Options;
using Microsoft.OpenApi;
using Swashbuckle.AspNetCore.SwaggerGen;
using Swashbuckle.AspNetCore.SwaggerUI;

// One document for each API version, named by its group name.
public abstract class BaseConfigureSwaggerGenOptions(IApiVersionDescriptionProvider provider, string title,
    string description, string contactName, string contactEmail, bool includeXmlComments) : IConfigureOptions<SwaggerGenOptions>
{
    public void Configure(SwaggerGenOptions options)
    {
        foreach (ApiVersionDescription version in provider.ApiVersionDescriptions)
        {
            options.SwaggerDoc(version.GroupName, new OpenApiInfo
            {
                Title = title,
                Description = description,
                Version = version.ApiVersion.ToString(),
                Contact = new OpenApiContact { Name = contactName, Email = contactEmail }
            });
        }

        if (includeXmlComments)
        {
            options.IncludeXmlComments(Path.ChangeExtension(GetType().Assembly.Location, ".xml"));
        }
    }
}

public abstract class BaseConfigureSwaggerUIOptions(IApiVersionDescriptionProvider provider, DocExpansion docExpansion)
    : IConfigureOptions<SwaggerUIOptions>
{
    public void Configure(SwaggerUIOptions options)
    {
        foreach (ApiVersionDescription version in provider.ApiVersionDescriptions)
        {
            options.SwaggerEndpoint($"/swagger/{version.GroupName}/swagger.json", version.GroupName);
        }

        options.DocExpansion(docExpansion);
    }
}
