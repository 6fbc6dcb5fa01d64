// Stand-in for the GallaTor framework's JWT authentication registration.
namespace GallaTor.Web.Api.Authentication.Jwt;

using Microsoft.AspNetCore.Authentication.JwtBearer;

public static class JwtAuthentication
{
    public static IServiceCollection AddJwtAuthentication(this IServiceCollection services)
    {
        services.AddAuthentication(JwtBearerDefaults.AuthenticationScheme).AddJwtBearer();
        return services;
    }
}
