/*
 * Adds bearer-token validation from the "Jwt" configuration section. The section is read when the
 * bearer options are first built, not when this method runs, so configuration added after this
 * call still applies.
 */
namespace Lordaren.Web.Api.Authentication.Jwt;

using System.Text;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.IdentityModel.Tokens;

public static class RegisterJwt
{
    // Tokens must match the "Jwt" section's issuer, audience and HMAC-SHA256 key, and not be expired.
    public static IServiceCollection RegisterJwtServices(this IServiceCollection services)
    {
        ArgumentNullException.ThrowIfNull(services);

        services.AddOptions<JwtBearerOptions>(JwtBearerDefaults.AuthenticationScheme)
            .Configure<IConfiguration>((options, configuration) =>
            {
                IConfigurationSection jwt = configuration.GetSection("Jwt");
                // Only HMAC-SHA256 signatures are accepted. A missing Key makes GetBytes throw
                // when the options are built.
                options.TokenValidationParameters = new TokenValidationParameters
                {
                    ValidIssuer = jwt["Issuer"],
                    ValidAudience = jwt["Audience"],
                    IssuerSigningKey = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(jwt["Key"]!)),
                    ValidAlgorithms = [SecurityAlgorithms.HmacSha256]
                };
            });

        return services;
    }
}
