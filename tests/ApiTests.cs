/*
 * Integration tests that run Program in memory through WebApplicationFactory. They check database
 * registration, HTTPS redirection, per-request logging, problem responses, JWT authentication,
 * header versioning, validation, the MediatR pipeline and Swagger. One ApiFactory is shared by the
 * whole class as an xUnit class fixture, so its captured console output grows across tests and
 * assertions look for single lines in it. Tests needing other settings derive their own host with
 * WithWebHostBuilder.
 */
namespace Lordaren.Apps.BackendApi.Tests;

using System.Net;
using System.Net.Http.Json;
using System.Text;
using GallaTor.Data;
using Lordaren.Core.Data;
using Lordaren.Core.Security;
using Lordaren.InfraElevage.Data;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Tokens;
using Xunit;

// Program's service, in Development, its console kept.
public sealed class ApiFactory : WebApplicationFactory<Program>
{
    /// <summary>
    /// Output's initializer has already run here, and the host is built later, so console log lines
    /// from startup and from every request land in Output.
    /// </summary>
    public ApiFactory() => Console.SetOut(Output);

    public StringWriter Output { get; } = new();
}

public sealed class ApiTests(ApiFactory factory) : IClassFixture<ApiFactory>
{
    /// <summary>
    /// Signs an HMAC-SHA256 token for the host's configured Issuer and Audience, using key, or the
    /// configured Key when key is null; a token signed with any other key must be refused.
    /// </summary>
    private HttpClient Client(string? key = null)
    {
        IConfiguration jwt = factory.Services.GetRequiredService<IConfiguration>().GetSection("Jwt");
        HttpClient client = factory.CreateClient();
        client.DefaultRequestHeaders.Authorization = new("Bearer", new JsonWebTokenHandler().CreateToken(new SecurityTokenDescriptor
        {
            Issuer = jwt["Issuer"],
            Audience = jwt["Audience"],
            SigningCredentials = new(new SymmetricSecurityKey(Encoding.UTF8.GetBytes(key ?? jwt["Key"]!)), SecurityAlgorithms.HmacSha256)
        }));
        return client;
    }

    [Fact]
    public async Task HealthCheckAnswersWithoutToken() =>
        Assert.Equal("Healthy", await factory.CreateClient().GetStringAsync("/api/healthz"));

    [Fact]
    public void DatabasesAreRegisteredFromSettings()
    {
        using WebApplicationFactory<Program> configured = factory.WithWebHostBuilder(builder =>
            builder.UseSetting("DatabaseSettings:Octagri", "Database=Octagri2"));
        // The derived host has its own service provider, so the store read here reflects the
        // Octagri override.
        IServiceProvider services = configured.Services;
        IDbStore store = services.GetRequiredService<IDbStore>();

        foreach (string key in new[] { LordarenDatabases.InfraElevage, LordarenDatabases.Elevage, LordarenDatabases.ArsoeIpg,
            LordarenDatabases.ArsoeIpg2, LordarenDatabases.ArsoeCpb, LordarenDatabases.ArsoePerf })
        {
            // For example, ArsoeIpg must give an ArsoeIpgDapperDataWorker whose connection string
            // ends in Database=ArsoeIpg.
            Assert.Equal(key + "DapperDataWorker", store.GetDB(key).GetType().Name);
            Assert.EndsWith("Database=" + key, store.GetDB(key).ConnectionString.Value);
        }

        // Same, not Equal: the worker must hold the very instance bound for
        // IOptions<SystemSettings>.
        Assert.Same(services.GetRequiredService<IOptions<SystemSettings>>().Value,
            ((InfraElevageDapperDataWorker)store.GetDB(LordarenDatabases.InfraElevage)).Options.SystemSettings);
        Assert.Equal("Database=Octagri2", services.GetRequiredService<IDbSettingsStore>().GetDbSettings(LordarenDatabases.OctagriProd));
    }

    [Fact]
    public async Task HttpsRedirectionFollowsWebServerSettings()
    {
        using WebApplicationFactory<Program> redirecting = factory.WithWebHostBuilder(builder => builder
            .UseSetting("WebServerSettings:RedirectToHttps", "true")
            .UseSetting("https_port", "5001"));

        // Redirects are not followed, so the redirect response itself is checked; https_port
        // supplies the port seen in Location.
        HttpResponseMessage response = await redirecting.CreateClient(new() { AllowAutoRedirect = false }).GetAsync("/api/healthz");

        Assert.Equal(HttpStatusCode.TemporaryRedirect, response.StatusCode);
        Assert.Equal("https://localhost:5001/api/healthz", response.Headers.Location!.ToString());
    }

    [Fact]
    public async Task LogLinesCarryTheSummaryOfTheirRequestOnly()
    {
        // One request has a query and one does not. With the bracket right after each path, the
        // assertions expect each request's lines to carry its own path and query only.
        await Client().GetAsync("/api/ping?x=1");
        await Client().GetAsync("/api/ping");
        string output = factory.Output.ToString();

        Assert.Contains(" HTTP GET /api/ping?x=1 ] ", output);
        Assert.Contains(" HTTP GET /api/ping ] ", output);
        Assert.Contains(" INF]  Begin registering 'BackendApi' services", output);
    }

    [Fact]
    public async Task UnmatchedRouteAnswersProblem()
    {
        HttpResponseMessage response = await factory.CreateClient().GetAsync("/nowhere");

        Assert.Equal(HttpStatusCode.NotFound, response.StatusCode);
        Assert.Equal("application/problem+json", response.Content.Headers.ContentType!.MediaType);
    }

    [Fact]
    public async Task ThrowingEndpointAnswersProblemAndIsLoggedOnce()
    {
        HttpResponseMessage response = await Client().GetAsync("/api/throw");

        // A single error line naming the path is expected, so no later handler may log the
        // exception again, and the 500 body must not contain its message.
        Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
        Assert.DoesNotContain("boom", await response.Content.ReadAsStringAsync());
        Assert.Single(factory.Output.ToString().Split('\n'), line => line.Contains(" ERR] ") && line.Contains("/api/throw"));

        using WebApplicationFactory<Program> keyless = factory.WithWebHostBuilder(builder => builder.UseSetting("Jwt:Key", ""));
        // Even a host whose Jwt:Key is overridden to an empty value must answer with a problem
        // body.
        Assert.Equal("application/problem+json", (await keyless.CreateClient().GetAsync("/api/healthz")).Content.Headers.ContentType!.MediaType);
    }

    [Fact]
    public async Task ModulesRequireATokenSignedWithTheConfiguredKey()
    {
        Assert.Equal(HttpStatusCode.Unauthorized, (await factory.CreateClient().GetAsync("/api/ping")).StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await Client().GetAsync("/api/ping")).StatusCode);
        // Thirty-two 'k' characters give a 256-bit key, long enough for HMAC-SHA256 but not the
        // configured one, so the signature check fails with 401.
        Assert.Equal(HttpStatusCode.Unauthorized, (await Client(new string('k', 32)).GetAsync("/api/ping")).StatusCode);
    }

    [Theory]
    [InlineData("1.0", HttpStatusCode.OK)]
    [InlineData("2.0", HttpStatusCode.BadRequest)]
    public async Task ApiVersionIsReadFromTheHeader(string version, HttpStatusCode expected)
    {
        HttpClient client = Client();
        // The version is read from the X-Api-Version header; 2.0 matches no endpoint and is
        // refused with 400.
        client.DefaultRequestHeaders.Add("X-Api-Version", version);

        Assert.Equal(expected, (await client.GetAsync("/api/ping")).StatusCode);
    }

    [Fact]
    public async Task InvalidBodyIsAnsweredBeforeTheEndpointRuns()
    {
        // Farm("") breaks FarmValidator's NotEmpty rule, so an error keyed by Name is expected
        // instead of the endpoint's echo, which only the valid farm gets.
        HttpResponseMessage invalid = await Client().PostAsJsonAsync("/api/farms", new Farm(""));

        Assert.Contains("\"Name\":[", await invalid.Content.ReadAsStringAsync());
        Assert.Equal("ferme", await (await Client().PostAsJsonAsync("/api/farms", new Farm("ferme"))).Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task MediatRRequestIsValidatedThenHandledWithRepositoryAndMapper()
    {
        // %20 decodes to one space, which NotEmpty rejects, so validation fails before FarmHandler
        // runs.
        HttpResponseMessage invalid = await Client().GetAsync("/api/farms/%20");

        Assert.Equal(HttpStatusCode.BadRequest, invalid.StatusCode);
        Assert.Contains("\"Name\":[", await invalid.Content.ReadAsStringAsync());
        // FarmRepository returns Farm("ferme"), and FarmProfile uppercases its name into Label,
        // written in camel case.
        Assert.Equal("{\"label\":\"FERME\"}", await Client().GetStringAsync("/api/farms/ferme"));
    }

    [Fact]
    public async Task SwaggerDocumentsTheApiInDevelopment()
    {
        HttpClient client = factory.CreateClient();
        string document = await client.GetStringAsync("/swagger/v1.0/swagger.json");
        string ui = await client.GetStringAsync("/swagger/index.js");

        Assert.Contains("\"title\": \"Elevage Backend API\"", document);
        Assert.Contains("\"/api/ping\": {", document);
        Assert.Contains("\"url\":\"/swagger/v1.0/swagger.json\"", ui);
        Assert.Contains("\"docExpansion\":\"none\"", ui);
    }

    [Fact]
    public async Task SwaggerIsHiddenInProduction()
    {
        using WebApplicationFactory<Program> production = factory.WithWebHostBuilder(builder => builder.UseEnvironment("Production"));

        // Only the environment differs from the default host, so the 404 shows Swagger is not
        // mapped in Production.
        Assert.Equal(HttpStatusCode.NotFound, (await production.CreateClient().GetAsync("/swagger/v1.0/swagger.json")).StatusCode);
    }
}
